/*
 * Controls one fire ball of the boss fire storm skill, which flies toward a local target and can
 * be destroyed by a click or tap before it reaches the player. StartNow shows the ball and arms a
 * timer, after which MoveAnimaiton starts an iTween move. While the ball is visible, each MRUpdate
 * checks desktop clicks and runs an OBB test against the player's body. A hit plays the storm's
 * shared bomb effect, ends the ball through MoveComplete and hurts the player at most once per
 * storm hurt flag. On handheld devices, touch events from the multi-touch manager feed the same
 * raycast check. _isDisappear gates bounds, collisions, restarts and destruction, and MRReset
 * returns everything to the hidden state.
 */
using UnityEngine;
using CALVINEX;

public delegate void HandleAttackFinish();


public class MRFireStormController : MRSkillController
{
    
    private Transform _camera;
    MRCounter _counter;
    ParticleSystem[] attackParticles;
    public HandleAttackFinish onHandleAttackFinish;

    Transform boss;
    BoxCollider box;
    MRRunner runner;

    private MRRunnerController _runnerController;
    /// <summary>
    /// Flight duration in seconds before scaling by rate.
    /// </summary>
    float movetime = 6;
    /// <summary>
    /// Target in the parent's local space, because the tween uses islocal.
    /// </summary>
    Vector3 fireballTargetPos = new Vector3(0f, 0f, 0f);

    private GameObject _fireballParticle;
    private ParticleSystem _smokeParticle;
    private GameObject _mousePos;
    private MRRunnerController_MultiTouch _multiTouch;
    private MRSkillFireStorm _storm;

    /// <summary>
    /// Starts true so the first StartNow can launch the ball.
    /// </summary>
    bool _isDisappear = true;
    private bool _needTapEffect;
    private bool _controlTap;
    private bool _isStart;

    Bounds _tempFireBallBounds = new Bounds();
    public Bounds fireballBounds
    {
        get
        {
            if (_isDisappear)
            {
                // A hidden ball reports a zero-size box at the world origin instead of its
                // collider's size.
                _tempFireBallBounds.center = Vector3.zero;
                _tempFireBallBounds.size = Vector3.zero;
                return _tempFireBallBounds;
            }
            else
            {
                _tempFireBallBounds.center = transform.position;
                _tempFireBallBounds.size = box.bounds.size;
                return _tempFireBallBounds;
            }
        }
    }

    public void setBoss(Transform _boss)
    {
        boss = _boss;
    }

    public bool NeedTapEffect
    {
        // A hit or tap destroy later clears only _needTapEffect, so tap positions keep being
        // refreshed without the effect.
        set { _controlTap = _needTapEffect = value; }
    }

    public bool ControlTap
    {
        get { return _controlTap; }
    }

    public override void MRStart()
    {
        _runnerController = MRScene.Instance.GetMainRunnerController();
        runner = _runnerController.Runner;
        box = GetComponentInChildren<BoxCollider>();
        _camera = MRScene.Instance.MainCamera.transform;
        _counter = MRScene.Instance.Counter;
        attackParticles = gameObject.GetComponentsInChildren<ParticleSystem>();
        _fireballParticle = MRHelper.FindInChildren(this.gameObject, "Fireball_MainFlare");
        _smokeParticle = MRHelper.FindInChildren(this.gameObject, "PFX_FireBallSprites").GetComponentInChildren<ParticleSystem>();
        // boss must be assigned through setBoss before MRStart, because its MRSkillFireStorm is
        // read here.
        _storm = boss.gameObject.GetComponent<MRSkillFireStorm>();
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            _multiTouch = _runnerController.gameObject.GetComponent<MRRunnerController_MultiTouch>();
            // Removing before adding keeps a repeated MRStart from registering the handler twice.
            _multiTouch.MultiManger.touchDown -= touchDown;
            _multiTouch.MultiManger.touchDown += touchDown;
            // Touch moves go to the same handler, so dragging a finger across the ball also
            // destroys it.
            _multiTouch.MultiManger.touchMoved -= touchDown;
            _multiTouch.MultiManger.touchMoved += touchDown;
        }
    }

    public void MRReset()
    {
        _isDisappear = true;
        _isStart = false;
        _needTapEffect = false;
        _controlTap = false;
        box.enabled = false;
        _fireballParticle.SetActive(false);
        iTween.Stop(this.gameObject);

        this.StopAllCoroutines();

        foreach (ParticleSystem p in attackParticles)
        {
            p.enableEmission = false;
        }
    }

    public override void MRUpdate()
    {
        if (!_isDisappear)
        {
            // If the click destroys the ball, fireballBounds turns empty for the collision test
            // that follows in the same frame.
            checkDestroy();
            if (checkCollision())
            {
                var bomb = _storm._bombParticle;
                bomb.gameObject.transform.position = this.transform.position;
                bomb.Stop();
                bomb.Play();

                MoveComplete();
                // runner hit
                if (!_storm._isHurt)
                {
                    _storm._isHurt = true;
                    _runnerController.Hurt(MRRunnerState.RS_HurtFromLeft_Huge,runner);
                    // The player gets a five-second recovery window after the huge hurt.
                    _runnerController.RecoverTime = 5f;
                    _runnerController.IsRecover = false;
                    _runnerController.IsHurtedRecover = true;
                }
                _needTapEffect = false;
            }
        }
        if (_controlTap && _isStart)
        {
            _counter.RefeshTapPosition(gameObject.transform.position, _needTapEffect);
        }
    }

    private bool checkCollision()
    {
        if (runner == null)
        {
            return false;
        }
        return MRHelper.IntersectsOBB(
            runner.bodyBounds, runner.transform,
            transform, fireballBounds, false);
    }

    public void StartNow(Transform _transform, float _time, float rate = 1.0f)
    {
        // Calls while the ball is visible are ignored.
        if (_isDisappear)
        {
            _fireballParticle.SetActive(true);
            _isDisappear = false;
            box.enabled = true;
            boss = _transform;
            // The move begins after _time seconds; with movetime 6 and rate 0.5 the flight lasts 3
            // seconds.
            MRTimerEvent.SetTimer(this,_time,delegate { MoveAnimaiton(rate); });
            foreach (ParticleSystem p in attackParticles)
            {
                if (!p.isPlaying)
                {
                    p.Play();
                }
                p.enableEmission = true;
                p.loop = true;
            }
        }
    }

    private void MoveAnimaiton(float rate = 1.0f)
    {
        _isStart = true;
        // No completion callback is given, so arriving at the target does not call MoveComplete;
        // only the collision path does.
        iTween.MoveTo(this.gameObject, iTween.Hash("time", movetime*rate, "easeType", iTween.EaseType.easeOutQuint, "position", fireballTargetPos, "islocal", true));
    }

    private void MoveComplete()
    {
        _isDisappear = true;
        // Both the hit path and the tap path raise the destroyed count, but only this path calls
        // endSkill.
        boss.GetComponent<MRSkillFireStorm>().hasDestroyFireball++;
        boss.GetComponent<MRSkillFireStorm>().endSkill();
        box.enabled = false;
        _fireballParticle.SetActive(false);
        _smokeParticle.enableEmission = false;
    }

    private void checkDestroy()
    {
        Vector3 _mousePos = Vector3.zero;
        // Desktop uses the mouse here, while handheld devices get the touch subscriptions from
        // MRStart.
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            if (Input.GetMouseButtonDown(0))
            {
                _mousePos = Input.mousePosition;
                checkClickDown(_mousePos);
            }
        }
    }

    private void checkClickDown(Vector3 Pos)
    {
        Ray ray = _camera.GetComponent<Camera>().ScreenPointToRay(Pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            // Matching on the name and parent makes only this ball react to its own effect object,
            // and !_isDisappear prevents a second count.
            if (hit.transform.name == "Boss01_FireBall_Big" && hit.transform.parent.gameObject == this.gameObject && !_isDisappear)
            {
                _isDisappear = true;
                iTween.Stop(this.gameObject);
                boss.GetComponent<MRSkillFireStorm>().hasDestroyFireball++;
                var _bombParticle = boss.gameObject.GetComponent<MRSkillFireStorm>()._bombParticle;
                _bombParticle.gameObject.transform.position = this.transform.position;
                _bombParticle.Stop();
                _bombParticle.Play();
                box.enabled = false;
                _fireballParticle.SetActive(false);
                _smokeParticle.enableEmission = false;
                _needTapEffect = false;
            }
        }
    }

    void touchDown(object sender, MRMultiTouchEventArg arg)
    {
        var pos = arg.touchInfo.currentPosition;
        Vector3 _mousePos = pos;
        checkClickDown(_mousePos);
    }
}
