/*
 * Moves a tsunami wave along a track as its own MRRunner and reacts when a runner touches one of
 * its trigger pairs. StartNow places it on trackId after ForwardLength with speed fixed at 20.
 * NPCs that touch it are hurt for their full HPMax while the hurt budget lasts and afterwards only
 * jump; touching the player shrinks the wave and starts a one-second timer, after which MRUpdate
 * parks it below the scene. MRStart must run before anything else, since it creates the runner,
 * colliders and tween.
 */
using UnityEngine;
using CALVINEX;
using System;

public class MRTsunamiController : MRSkillController
{
    public int trackId;
    public int id;

    private int _totalCount;
    private int _hurtCount;

    private TweenScale _tweenScale;
    private BoxCollider box;
    private BoxCollider disappearBox;

    private MRScene _scene;
    private MRRunner _runner;

    private bool _running;
	public Bounds tsunamiBounds
	{
		get { return box.bounds; }
	}

	public Bounds disappearBounds
	{
		get { return disappearBox.bounds; }
	}
    private float _forwardLength;
    public MRRunner Runner
    {
        get { return _runner; }
		set { _runner = value; }
    }
    private float _dispearTime;

    private MRTsunamiTriggerPair _mainPair;
    private MRTsunamiTriggerPair _pair;

    public StageObjectType type;
    private StageObjectInfo _info;

    //需要变化
    private Vector3 _disappearPos;
    private float _speed = 20;

    public bool IsRunning
    {
        get { return _running; }
    }

    public int HurtCount
    {
        // Sets both the remaining and the total budget; Reset restores the remaining count from
        // the total.
        set { _hurtCount = _totalCount = value; }
    }
    public float DisappearTime
    {
        set { _dispearTime = value; }
    }
    public float ForwardLength
    {
        get { return _forwardLength; }
        set { _forwardLength = value; }
    }

    public override void MRStart()
    {
        _scene = MRScene.Instance;
        UnityEngine.Object prefabObj = Singleton<CALVINEX.MRAssetManager>.Instance.Load("Skill_Tsunami");
        if (prefabObj == null)
        {
            prefabObj = Singleton<CALVINEX.MRAssetManager>.Instance.Load("Skill_Tsunami");
        }
        GameObject prefab = prefabObj as GameObject;
        GameObject go = GameObject.Instantiate<GameObject>(prefab);
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;

        _runner = gameObject.AddComponent<MRRunner>();
        _runner.MRStart(_scene);
        _runner.CanBeAttacked = false;

        _tweenScale = GetComponentInChildren<TweenScale>();
        box = GetComponentInChildren<BoxCollider>();
        disappearBox = gameObject.AddComponent<BoxCollider>();
        // The added collider copies the wave box shifted 10 units forward along local z and is
        // exposed as disappearBounds.
        disappearBox.center = box.center + 10 * Vector3.forward;
        disappearBox.size = box.size;
        _forwardLength = 0;
        // Removing before adding keeps onTsunamiHitted subscribed once even if MRStart runs again.
        handleTsunamiHitted -= onTsunamiHitted;
        handleTsunamiHitted += onTsunamiHitted;
        Reset();
    }

    public HandleTsunamiHitted handleTsunamiHitted;
    private bool _hurtFromLeft;
    public void CollidedWithTrigger(MRTsunamiTriggerPair pair)	//碰触到海水
    {
        _pair = pair;
        // Only runners with a player or NPC controller raise the event, and only while the wave
        // runs; the pair is stored first so the handler can read it.
        if (pair.runner.GetController() != null || pair.runner.GetNpcController() != null)
        {
            if (handleTsunamiHitted != null && IsRunning)
            {
                handleTsunamiHitted();
            }
        }
    }

    public void Reset()
    {
        _runner.gameObject.SetActive(true);
        _runner.Reset(_scene.GetTrackLine(2));
        _running = false;

        gameObject.transform.position = new Vector3(0, -100, 0);
        _dispearTime = 0;
        _hurtCount = _totalCount;
        _tweenScale.PlayForward();
        _tweenScale.ResetToBeginning();
        // The pair from the last contact is re-enabled and forgotten.
        if (_pair != null)
        {
            _pair.enabled = true;
            _pair = null;
        }
    }

    public void StartNow()
    {
        // Ignored while running, so repeated calls don't restart the wave mid-run.
        if (!_running)
        {
            _runner.Reset(_scene.GetTrackLine(trackId));
            _runner.ForwardInTrackLine(_runner.MoveUtility, _runner.TrackLine, _forwardLength, true);

            _runner.Speed = _speed;
            // Equal min and max hold the runner at a constant 20.
            _runner.MinSpeed = _runner.MaxSpeed = _speed; //单车是1 海浪是20 似乎是会从一个速度提升到另一个速度，这时会有加速度
            _running = true;
            _runner.ApplySpeed();
            _tweenScale.ResetToBeginning();
            _tweenScale.PlayForward();
        }
    }

    private void onTsunamiHitted()
    {
        // Contacts count only while the race is in progress.
        if (_scene.State == MRRaceState.InRace)
        {
            if (_pair.runner.GetNpcController() != null)
            {
				if (_pair.runner.GetNpcController().IsInvincible)
				{
					return;
				}

                // Defending NPCs are hurt without using the budget; others spend one unit each
                // until it reaches zero, after which contact only makes them jump. The second Hurt
                // argument is true for track ids above 2.
                if (_pair.runner.GetNpcController().IsDefend) //如果是防御状态
                {
                    _pair.runner.GetNpcController().Hurt(0, _pair.runner.TrackLine.trackId > 2 ? true : false, _pair.runner.GetNpcController().HPMax, true, 1);
                }
                else if (_hurtCount > 0)
                {
                    _hurtCount--;
                    _pair.runner.GetNpcController().Hurt(0, _pair.runner.TrackLine.trackId > 2 ? true : false, _pair.runner.GetNpcController().HPMax, true, 1);
                }
                else if (_hurtCount <= 0)
                {
                    _pair.runner.GetNpcController().OnJump();
                }

            }
            else if (_pair.runner.GetController() != null)
            {
                // The first player pair is remembered so MRUpdate can re-enable it when the wave
                // disappears one second later.
                if (_mainPair == null)
                {
                    _mainPair = _pair;
                }
                _tweenScale.PlayReverse();
                _dispearTime = 1;
            }
        }
    }

    public override void MRUpdate()
    {
        if (_running)
        {
            if (_runner)
            {
                // Speed is reapplied every frame while running.
                _runner.ApplySpeed();
            }
            if (_dispearTime > 0)
            {
                _dispearTime -= Time.deltaTime;
                if (_dispearTime <= 0)
                {
                    _running = false;
                    gameObject.transform.position = new Vector3(0, -100, 0);
					_mainPair.enabled = true;
                }
            }

        }
    }
}
