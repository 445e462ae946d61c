/*
 * Drives one of a pair of spiked balls, left or right by isLeftHand, that cross the track from the
 * side, warn, sprint and shove lanes. It reports hits, damage and disappearance through the three
 * hand-rocket delegates. MRStart caches child objects by name, freezes the animator and adds a
 * disabled box collider. StartAsSummon then places the ball _startDistance to its side, starts the
 * attack animation and flames, and advances it along its own track. MRUpdate does not call the
 * public movement steps; it only syncs speed, counts down the hit state and relights flames after
 * preparing. Lanes locked by moveBall are kept in two lists so handleDead, Reset and
 * UnlockTrackLine can release them.
 */
using UnityEngine;
using System.Collections.Generic;
using CALVINEX;

public class MRNPCController_BallSpike : MRNPCControllerBase
{
    public bool isLeftHand;
    /// <summary>
    /// Length in seconds of one sprint burst in MoveInCross, and the start point of its cosine
    /// easing.
    /// </summary>
    const float SPRINTTIMEMAX = 0.5f;
    GameObject _npcPrefab;
    /// <summary>
    /// Countdown for the hit state. handleHitted only sets isHit while hitTime still holds its
    /// reset value 0.13, so a new hit during a countdown does not restart it.
    /// </summary>
    float hitTime = 0.13f;
    bool isHit;
    ParticleSystem[] fireEffect;
    GameObject _warning;
    bool _isWarning = false;
    /// <summary>
    /// Set once per life in MRUpdate when CheckSameRow first passes; Reset clears it.
    /// </summary>
    bool hasSyncSpeed = false;
    GameObject _destroyFX;
    GameObject _transBall;
    public ParticleSystem[] _destroyPar;
    public HandRocketHitted handRocketHitted;
    public HandRocketDamaged handRocketDamaged;
    public HandRocketDispear handRocketDispear;

    /// <summary>
    /// The rocket trigger pair disabled on collision; Reset re-enables it and drops the reference.
    /// </summary>
    private MRRocketTriggerPair _pair;
    
    /// <summary>
    /// Lanes locked by moveBall, kept by the hand that locked them, so they can be unlocked later.
    /// </summary>
    List<MRTrackLine> leftTrackLine = new List<MRTrackLine>();
    List<MRTrackLine> rightTrackLine = new List<MRTrackLine>();

    public float moveRatio = 1.5f;
    /// <summary>
    /// Multiplier on forwardLength in ForwardInLine; MRUpdate pins it to 1 once speed syncs.
    /// </summary>
    float forwardInLineRatio = 1f;
    BoxCollider box;
    TweenPosition _tweenPos;

    /// <summary>
    /// Sideways local offset given at summon. MoveInCross compares x against _startSprintDistance
    /// to start a sprint.
    /// </summary>
    float _startDistance = 15f;
    float _startSprintDistance = 2f;
	/// <summary>
	/// Seconds left before the flames relight once _isPrepare is set.
	/// </summary>
	float _animatorPrepareTime = 0.7f;
	private float _crossSpeed;
    /// <summary>
    /// Reused by rocketBounds so the getter fills one stored value instead of building a new one.
    /// </summary>
    private Bounds _tempRocketBounds = new Bounds();

    public float CrossSpeed
	{
		set { _crossSpeed = value; }
	}
    /// <summary>
    /// Centred on this transform's position rather than on the collider's centre, with the size of
    /// the box collider's world bounds.
    /// </summary>
    public Bounds rocketBounds { 
        get { _tempRocketBounds.center = transform.position; _tempRocketBounds.size = box.bounds.size; return _tempRocketBounds;} 
    }
    bool _isSprint;
    bool _isPrepare;
    public override void MRStart()
    {
        base.MRStart();
        var wind = MRHelper.FindInChildren(gameObject, "GO_Boss02_SpikeBallFlames", false);
        _npcPrefab = MRHelper.FindInChildren(gameObject, "A_Npc_Ball_Spike(Clone)", true);
        // 火焰特效
        fireEffect = wind.GetComponentsInChildren<ParticleSystem>();
        _transBall = MRHelper.FindInChildren(gameObject, "Trans_Ball", true);
        _warning = MRHelper.FindInChildren(gameObject, "Npc_Warning", true);
        _destroyFX = MRHelper.FindInChildren(gameObject, "POS_DestroyFX", true);
        _tweenPos = gameObject.GetComponentInChildren<TweenPosition>();
        _tweenPos.enabled = false;
        hasSyncSpeed = false;
        _needAutoApplySpeed = false;
        // Animator speed 0 freezes the animation until StartAsSummon sets it back to 1.
        _animator.speed = 0;
        gameObject.AddComponent<BoxCollider>();
        // GetComponentInChildren checks this object before its children, so box is a collider on
        // the root; it stays disabled here.
        box = GetComponentInChildren<BoxCollider>();
        box.enabled = false;
        // Each lane change unlocks the lane the runner holds when the event runs; see
        // RunnerLaneChanged.
        _runner.laneChanged += RunnerLaneChanged;
    }

    /// <summary>
    /// Disables the trigger pair that was hit so it cannot fire again, keeps it for Reset, and
    /// reports the hand through handRocketHitted.
    /// </summary>
    public void CollidedWithRocketTrigger(MRRocketTriggerPair pair)
    {
        _pair = pair;
        _pair.enabled = false;

        if (handRocketHitted != null)
        {
            handRocketHitted(isLeftHand);
        }
    }

    /// <summary>
    /// Turns the ball model to face across the track: +90° about y for the left ball, -90° for the
    /// right.
    /// </summary>
    public void RotatePrefab()
    {
        if (isLeftHand)
            _npcPrefab.transform.localEulerAngles = new Vector3(0, 90, 0);
        else
            _npcPrefab.transform.localEulerAngles = new Vector3(0, -90, 0);
    }

    public override void StartAsSummon(int id, float forwardLength, bool jump = false, float rate = 1)
    {
        // The jump and rate arguments are ignored; the base always gets false and 1.
        base.StartAsSummon(id, forwardLength, false, 1f);
        _animator.speed = 1;
        if (isLeftHand)
            _animator.Play("BallSpike_Attack_Left");
        else
            _animator.Play("BallSpike_Attack_Right");

        foreach (var particle in fireEffect)
        {
            particle.Play();
        }

        _destroyPar = _destroyFX.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in _destroyPar)
        {
            particle.Stop();
        }

		if (isLeftHand)
			transform.localPosition = _startDistance * Vector3.left;
		else
			transform.localPosition = _startDistance * Vector3.right;
		// Advances along the ball's own track to the main runner's Distance plus StepCount ×
		// MaxMoveDistance. For example, 100 + 3 × 2 = 106.
		_runner.ForwardInTrackLine(_runner.MoveUtilityFlyFish, _runner.TrackLine, (_mainRunner.Distance + _mainRunner.StepCount * _mainRunner.MaxMoveDistance), true);
    }

    /// <summary>
    /// Returns the ball to its unspawned state before the base Reset. It stops flames and warning,
    /// rewinds the tween and inner ball, and restores timers. It also re-enables any stored trigger
    /// pair and releases every locked lane, including the main runner's current one.
    /// </summary>
    public override void Reset()
    {
        if(fireEffect != null)
        {
            foreach (var particle in fireEffect)
            {
                particle.Stop();
            }
        }
        _isWarning = false;
        // This check also covers _tweenPos, since both are assigned only in MRStart.
        if(_warning != null)
        {
            ParticleSystem[] par = _warning.GetComponentsInChildren<ParticleSystem>();
            foreach (var p in par)
            {
                p.Stop();
            }
            _warning.SetActive(false);
            _tweenPos.enabled = false;
            _tweenPos.value = _tweenPos.from;
        }
        _isSprint = false;
        isHit = false;
        hitTime = 0.13f;
        _isPrepare = false;
        _animatorPrepareTime = 0.7f;
        hasSyncSpeed = false;
        if (_transBall != null) _transBall.transform.localPosition = Vector3.zero;
        if(_pair != null)
        {
            _pair.enabled = true;
            _pair = null;
        }
        _mainRunner.TrackLine.isLock = false;
        UnlockTrackLine();
        base.Reset();
    }

    protected override void MRUpdate()
    {
        base.MRUpdate();
        // Fires once per life: when the ball is running and the main runner's moveLength is behind
        // the ball's own, the forward ratio is pinned to 1.
        if(!hasSyncSpeed && _running && CheckSameRow())
        {
            forwardInLineRatio = 1f;
            hasSyncSpeed = true;
        }

        // The hit state lasts 0.13 s, after which hitTime is restored so handleHitted can start
        // another.
        if (isHit)
        {
            hitTime -= Time.deltaTime;
            if (hitTime < 0)
            {
                hitTime = 0.13f;
                isHit = false;
            }
        }
		// When the prepare time runs out, the flames that Reset and the death paths stopped are
		// played again.
		if (_isPrepare && _animatorPrepareTime > 0f)
		{
            _animatorPrepareTime -= Time.deltaTime;
            if (_animatorPrepareTime <= 0f)
            {
                _isPrepare = false;
                foreach (var particle in fireEffect)
                {
                    particle.Play();
                }
            }
        }
    }

    /// <summary>
    /// True only when the main runner's moveLength is less than this ball's fly-fish moveLength.
    /// For example, 40 against 42 gives true, and equal values give false.
    /// </summary>
    bool CheckSameRow()
    {
        Bounds bds = _runner.bodyBounds;
        if (_mainRunner.MoveUtility.moveLength < _runner.MoveUtilityFlyFish.moveLength)
        {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Runs the base disappearance, then reports the hand through handRocketDispear.
    /// </summary>
    protected override void handleDispear()
    {
        base.handleDispear();
        if (handRocketDispear != null)
        {
            handRocketDispear(isLeftHand);
        }
    }

    /// <summary>
    /// Unlocks only the lanes this ball's own hand locked, then stops the flames. The lists stay
    /// filled until Reset empties them through UnlockTrackLine.
    /// </summary>
    protected override void handleDead()
    {
        if(isLeftHand)
        {
            foreach (var line in leftTrackLine)
            {
                line.isLock = false;
            }
        }
        else
        {
            foreach (var line in rightTrackLine)
            {
                line.isLock = false;
            }
        }
        if (fireEffect != null)
        {
            foreach (var particle in fireEffect)
            {
                particle.Stop();
            }
        }
    }

    /// <summary>
    /// Sets HP to 0 and the disappear timer to the full DispearTime, then silences flames and
    /// warning and rewinds the tween and inner ball. Unlike deadRightNow it skips handleDead, so
    /// locked lanes stay locked.
    /// </summary>
    public void ResetDead()
    {
        HP = 0;
        _dispearTime = DispearTime;
        if (fireEffect != null)
        {
            foreach (var particle in fireEffect)
            {
                particle.Stop();
            }
        }
        _isWarning = false;
        ParticleSystem[] par = _warning.GetComponentsInChildren<ParticleSystem>();
        foreach (var p in par)
        {
            p.Stop();
        }
        _warning.SetActive(false);
        _tweenPos.enabled = false;
        _tweenPos.value = _tweenPos.from;
        _transBall.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Moves only while running, scaling the step by forwardInLineRatio and applying it at once.
    /// </summary>
    public void ForwardInLine(float forwardLength)
    {
        if (_running)
        {
            _runner.ForwardInTrackLine(_runner.MoveUtilityFlyFish, _runner.TrackLine, forwardLength * forwardInLineRatio, true);
            _runner.applyMove();
        }
    }

    public void MoveInCross()
    {
        // waitTime counts down a sprint burst. When it runs out, the sprint flag clears, so later
        // calls only move the ball inward.
        if (waitTime > 0)
        {
            waitTime -= Time.deltaTime;
            if(waitTime <= 0)
            {
                _isSprint = false;
            }
        }
        if (isLeftHand)
        {
            
            if(_isSprint && waitTime > 0)
            {
                // During a burst the ball is pushed back outward at _crossSpeed × (1 − |cos(2π(0.5
                // − waitTime))|). That factor is 0 at waitTime 0.5, 1 at 0.25 and 0 again at 0,
                // giving a half-wave of recoil over SPRINTTIMEMAX.
                transform.localPosition += _crossSpeed * (1 - Mathf.Abs(Mathf.Cos(Mathf.PI * 2 * (0.5f - waitTime)))) * Vector3.left * Time.deltaTime;
            }
            else
            {
                transform.localPosition += _crossSpeed * Vector3.right * Time.deltaTime;
                if (_isSprint)
                {
                    Vector3 pos = transform.localPosition;
                    // For the left ball, which starts at x = -15, a sprinting ball starts its
                    // burst once x passes -2.
                    if (pos.x > -_startSprintDistance)
                    {
                        waitTime = SPRINTTIMEMAX;
                    }
                }
            }
        }
        else
        {
            
            if(_isSprint && waitTime > 0)
            {
                transform.localPosition += _crossSpeed * (1 - Mathf.Abs(Mathf.Cos(Mathf.PI * 2 * (0.5f - waitTime)))) * Vector3.right * Time.deltaTime;
            }
            else
            {
                transform.localPosition += _crossSpeed * Vector3.left * Time.deltaTime;
                if (_isSprint)
                {
                    // Mirror of the left case: starting at x = +15, the burst starts once x drops
                    // below +2.
                    if (transform.localPosition.x < _startSprintDistance)
                    {
                        waitTime = SPRINTTIMEMAX;
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the base hit handling, a surviving ball enters the hit state only if no countdown is
    /// running. The warning is always cancelled and the inner ball re-centred before
    /// handRocketDamaged reports the hand.
    /// </summary>
    protected override void handleHitted()
    {
        base.handleHitted();
        if(HP > 0 && hitTime == 0.13f)
        {
            isHit = true;
        }
        _isWarning = false;
        ParticleSystem[] par = _warning.GetComponentsInChildren<ParticleSystem>();
        foreach (var p in par)
        {
            p.Stop();
        }
        _warning.SetActive(false);
        _tweenPos.enabled = false;
        _tweenPos.value = _tweenPos.from;
        _transBall.transform.localPosition = Vector3.zero;
        if (handRocketDamaged != null)
        {
            handRocketDamaged(isLeftHand);
        }
    }

    /// <summary>
    /// Shoves the ball one lane toward the other side: the right ball to the lane on its left, the
    /// left ball to the lane on its right. It locks that lane and records it under its hand. With
    /// no such lane nothing moves or locks, but the warning is still cleared.
    /// </summary>
    public void moveBall()
    {
        if(!isLeftHand)
        {
            MRTrackLine targetLine = _scene.GetLeftLine(_runner.TrackLine);
            if(targetLine != null)
            {
                _runner.Move(targetLine, moveSpeed, _scene.TrackWidth, true);
                targetLine.isLock = true;
                rightTrackLine.Add(targetLine);
            }
        }
        else
        {
            MRTrackLine targetLine = _scene.GetRightLine(_runner.TrackLine);
            if (targetLine != null)
            {
                _runner.Move(targetLine, moveSpeed, _scene.TrackWidth, false);
                targetLine.isLock = true;
                leftTrackLine.Add(targetLine);
            }
        }
        _isWarning = false;
        ParticleSystem[] par = _warning.GetComponentsInChildren<ParticleSystem>();
        foreach (var p in par)
        {
            p.Stop();
        }
        _warning.SetActive(false);
        _tweenPos.enabled = false;
        _tweenPos.value = _tweenPos.from;
        _transBall.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Works only while no warning is showing. It restarts the warning particles, turns the ball to
    /// face across the track over one second with iTween, and plays the position tween forward.
    /// </summary>
    public void Warning()
    {
        if (!_isWarning)
        {
            _isWarning = true;

            _warning.SetActive(true);
            ParticleSystem[] par = _warning.GetComponentsInChildren<ParticleSystem>();
            foreach (var p in par)
            {
                p.Stop();
                p.Play();
            }
            Vector3 pos;
            if (isLeftHand)
                pos = new Vector3(0, 90, 0);
            else
                pos = new Vector3(0, -90, 0);
            iTween.RotateTo(gameObject, iTween.Hash("rotation", pos, "time", 1f, "islocal", true));
            _tweenPos.PlayForward();
        }
    }

    /// <summary>
    /// Slides the inner ball outward by RUNNERJUMPTIME units per second; the warning-clearing paths
    /// put it back at zero.
    /// </summary>
    public void TransBall()
    {
        if (isLeftHand)
            _transBall.transform.localPosition += RUNNERJUMPTIME * Vector3.left * Time.deltaTime;
        else
            _transBall.transform.localPosition += RUNNERJUMPTIME * Vector3.right * Time.deltaTime;
    }

    /// <summary>
    /// Kills at once: HP 0, then handleDead releases this hand's lanes and stops the flames, then
    /// the disappear timer is set to full.
    /// </summary>
    public void deadRightNow()
    {
        HP = 0;
        handleDead();
        _dispearTime = DispearTime;
    }

    /// <summary>
    /// Releases lanes from both lists whatever the hand, then empties them; a lane recorded twice
    /// is simply unlocked twice.
    /// </summary>
    void UnlockTrackLine()
    {
        foreach (var line in leftTrackLine)
        {
            line.isLock = false;
        }
        foreach (var line in rightTrackLine)
        {
            line.isLock = false;
        }
        leftTrackLine.Clear();
        rightTrackLine.Clear();
    }

    void RunnerLaneChanged(object sender, MRLaneChangedEventArgs arg)
    {
        _runner.TrackLine.isLock = false;
    }
}
