/*
 * Runs the pre-race charge sequence. StartPrepare arms it, ApplyPrepareStageBar takes hold input
 * each frame, and Update starts a countdown and then a short main-runner window. Update raises
 * PrepareEventHandler first with isMainRunner false, then with isMainRunner true and the current
 * PrepareState. State changes go through SetState, which raises PrepareStateEventHandler; the
 * nested particle manager listens to that event to start and stop the hold and release effects.
 * MRStart must run before Reset or the flash calls, because all of them use the manager that
 * MRStart creates.
 */
using System;

using CALVINEX;
using UnityEngine;

public class MRPrepareGame : MonoBehaviour
{
    private const float PREPARETIME = 0;

    #region Event MREventHandler
    public event MREventHandler PrepareEventHandler;
    #endregion

    #region state event MRPrepareStateEventHandler

    public event MRPrepareStateEventHandler PrepareStateEventHandler;

    #endregion

    #region Attribute

    private PrepareState _state = PrepareState.Prepare_NoAffect;

    public PrepareState State
    {
        get
        {
            return _state;
        }
    }

    /// <summary>
    /// Upper clamp for _currentStageBar; at increaseSpeed 2.5, a bar held from 0 reaches 7 after
    /// 2.8 seconds of accumulated input time.
    /// </summary>
    private float _prepareStage = 7f;
    public float PrepareStage
    {
        get
        {
            return _prepareStage;
        }
    }
    /// <summary>
    /// Eight values rising from 0 to 1 in steps of about 0.143; the getter returns the array
    /// itself, so callers can change its entries.
    /// </summary>
    private float[] _barTextureTimeValue = new float[] { 0, 0.1428f, 0.2857f, 0.4285f, 0.5714f, 0.7142f, 0.8571f, 1f };

    public float[] BarTextureTimeValue
    {
        get
        {
            return _barTextureTimeValue;
        }
    }
    //準備時間
    private float _prepareTime = 0f;

    /// <summary>
    /// Update subtracts frame time from this while the countdown is active. Reset leaves it at 0,
    /// so it goes negative on the first active frame (0 - 0.016 = -0.016) and the main-runner
    /// window opens at once.
    /// </summary>
    public float PrepareTime
    {
        get
        {
            return _prepareTime;
        }
    }

    //準備時間中當前時間
    private float _currentStageBar;

    /// <summary>
    /// Charge level kept in [0, _prepareStage]; ApplyPrepareStageBar raises it while holding and
    /// drains it after release.
    /// </summary>
    public float CurrentStageBar
    {
        get
        {
            return _currentStageBar;
        }
    }

    //箭條增加速度
    public float increaseSpeed = 2.5f;
    //箭條減少速度
    public float decreaseSpeed = 2.5f;
    //是否在顯示數字
    private bool _active = false;

    /// <summary>
    /// True from the frame Update starts the countdown until the main-runner window closes;
    /// ApplyPrepareStageBar only moves the bar while this is true.
    /// </summary>
    public bool ActiveCountDown
    {
        get
        {
            return _active;
        }
    }
    //是否在顯示 mainrunner
    private bool _mainRunnerActive = false;

    public bool ActiveMainRunner
    {
        get
        {
            return _mainRunnerActive;
        }
    }

    public float mainRunnerActiveTime = 1;
    /// <summary>
    /// Seconds left in the main-runner window; Update sets it to 0.5 and closes the window when it
    /// drops below 0.
    /// </summary>
    private float _mainRunnerActiveTime = 0f;

    //是否開始
    private bool _start = false;

    public bool StartGame
    {
        get
        {
            return _start;
        }
    }

    private bool _hold = false;
    /// <summary>
    /// Last hold input accepted by ApplyPrepareStageBar; Update reads it both to start the
    /// countdown and to end the main-runner window on release.
    /// </summary>
    public bool Hold
    {
        get
        {
            return _hold;
        }
    }

    private bool _cover = false;
    /// <summary>
    /// While true, ApplyPrepareStageBar returns before doing anything, including recording _hold,
    /// so Update cannot start the countdown.
    /// </summary>
    public bool Cover
    {
        get
        {
            return _cover;
        }
    }


    //Go 停頓時間
    private float _goStayTime = 0;
    /// <summary>
    /// Set to 1 second when the main-runner window opens, then counted down by Update to 0 or just
    /// below.
    /// </summary>
    public float GoStayTime
    {
        get
        {
            return _goStayTime;
        }
    }


    //觸控的一瞬間就會變成true,只有FSM BeginReadyGo 會檢查
    private bool _holdOnce = false;
    public bool HoldOnce
    {
        get
        {
            return _holdOnce;
        }
    }

    //Table 2.2

    #region Particle

    public class PrepareGameParticleMgr
    {
        /// <summary>
        /// Hold and release effect instances plus the scene's tutorial release object; the particle
        /// systems under each are collected once, in the constructor.
        /// </summary>
        private GameObject _tutorialRelease;
        private ParticleSystem[] _tutorialReleaseFX;
        private GameObject _goHold;
        private ParticleSystem[] _goHoldFX;
        private GameObject _goRelease;
        private ParticleSystem[] _goReleaseFX;
        private MRPrepareGame _prepareGame;

        /// <summary>
        /// Instantiates both effect prefabs under the main camera: hold at offset (0.1, -0.06, 0),
        /// release at the camera origin. It then subscribes to state changes and calls Reset so the
        /// camera effects start stopped and the tutorial object hidden.
        /// </summary>
        public PrepareGameParticleMgr(MRPrepareGame prepareGame)
        {
            _prepareGame = prepareGame;

            var goHoldPrefab = Singleton<MRAssetManager>.Instance.Load("GO_Hold_On") as GameObject;
            _goHold = GameObject.Instantiate(goHoldPrefab) as GameObject;
            _goHold.transform.parent = MRScene.Instance.MainCamera.transform;
            _goHold.transform.localPosition = new Vector3(0.1f, -0.06f, 0f);
            _goHold.transform.localRotation = Quaternion.identity;
            _goHoldFX = _goHold.GetComponentsInChildren<ParticleSystem>();

            var goReleasePrefab = Singleton<MRAssetManager>.Instance.Load("GO_Hold_Off") as GameObject;
            _goRelease = GameObject.Instantiate(goReleasePrefab) as GameObject;
            _goRelease.transform.parent = _goHold.transform.parent;
            _goRelease.transform.localPosition = Vector3.zero;
            _goRelease.transform.localRotation = Quaternion.identity;
            _goReleaseFX = _goRelease.GetComponentsInChildren<ParticleSystem>();

            _tutorialRelease = MRScene.Instance.SceneGUI.TutorialRelease;
            _tutorialReleaseFX = _tutorialRelease.GetComponentsInChildren<ParticleSystem>();

            _prepareGame.PrepareStateEventHandler += this.HandlePrepareStateEventHandler;
            Reset();
        }

        /// <summary>
        /// Both checks run on each transition. Entering Prepare_NoAffect plays the hold effect, and
        /// leaving it stops that effect. Entering Prepare_Stagger shows the tutorial object and
        /// plays the release and tutorial effects; leaving it hides the object and stops the
        /// release effect. One transition can therefore end one effect and start another.
        /// </summary>
        private void HandlePrepareStateEventHandler(object obj, MRPrepareStateEventArg arg)
        {

            if (arg._currentState == PrepareState.Prepare_NoAffect)
            {
                foreach (ParticleSystem ps in _goHoldFX)
                {
                    ps.Play();
                }
            }
            else if (arg._oldState == PrepareState.Prepare_NoAffect)
            {
                foreach (ParticleSystem ps in _goHoldFX)
                {
                    ps.Stop();
                    // Clear after Stop removes particles already emitted, so the effect vanishes
                    // at once instead of fading out.
                    ps.Clear();
                }
            }

            if (arg._currentState == PrepareState.Prepare_Stagger) //greeght時顯示
            {
                MRHelper.MRShowController(_tutorialRelease);
                foreach (ParticleSystem ps in _goReleaseFX)
                {
                    ps.Play();
                }

                foreach (ParticleSystem ps in _tutorialReleaseFX)
                {
                    ps.Play();
                }
            }
            else if (arg._oldState == PrepareState.Prepare_Stagger)
            {
                MRHelper.MRHideController(_tutorialRelease);
                foreach (ParticleSystem ps in _goReleaseFX)
                {
                    ps.Stop();
                    ps.Clear();
                }
            }
        }

        /// <summary>
        /// Stops and clears both camera effects and hides the tutorial object.
        /// </summary>
        public void Reset()
        {
            foreach (ParticleSystem ps in _goHoldFX)
            {
                ps.Stop();
                ps.Clear();
            }
            foreach (ParticleSystem ps in _goReleaseFX)
            {
                ps.Stop();
                ps.Clear();
            }
            MRHelper.MRHideController(_tutorialRelease);
        }

        /// <summary>
        /// Plays the hold effect directly, without going through a state change.
        /// </summary>
        public void StartFlash()
        {
            foreach (ParticleSystem ps in _goHoldFX)
            {
                ps.Play();
            }
        }

        /// <summary>
        /// Same teardown as Reset, reached through MRPrepareGame.EndFlash.
        /// </summary>
        public void EndFlash()
        {
            foreach (ParticleSystem ps in _goHoldFX)
            {
                ps.Stop();
                ps.Clear();
            }
            foreach (ParticleSystem ps in _goReleaseFX)
            {
                ps.Stop();
                ps.Clear();
            }
            MRHelper.MRHideController(_tutorialRelease);
        }
    }

    /// <summary>
    /// Created in MRStart; Reset, StartFlash and EndFlash all dereference it.
    /// </summary>
    private PrepareGameParticleMgr _particleMgr;

    #endregion

    #endregion

    #region Function

    /// <summary>
    /// Builds the particle manager before calling Reset, because Reset uses it.
    /// </summary>
    public void MRStart()
    {
        _particleMgr = new PrepareGameParticleMgr(this);
        Reset();
    }

    /// <summary>
    /// Called with the frame time and the current hold input. For example, time 0.1 at
    /// increaseSpeed 2.5 adds 0.25 to the bar, clamped to [0, 7], and releasing removes time *
    /// decreaseSpeed the same way. The bar moves only while the countdown is active.
    /// </summary>
    public void ApplyPrepareStageBar(float time, bool hold)
    {
        if (_cover)
            return;

        if (_active)
        {
            if (hold)
            {
                _currentStageBar += time * increaseSpeed;
                _currentStageBar = Mathf.Clamp(_currentStageBar, 0, _prepareStage);

                SetCurrentStage(hold);
                // Stays true until Reset, even after the player releases.
                _holdOnce = true;
            }
            else
            {
                if (_currentStageBar > 0)
                {
                    _currentStageBar -= time * decreaseSpeed;
                    _currentStageBar = Mathf.Clamp(_currentStageBar, 0, _prepareStage);
                }

                SetCurrentStage(hold);
            }
        }

        // Recorded even before the countdown is active, which is what lets Update begin the
        // countdown on the first held frame after StartPrepare.
        _hold = hold;
    }

    public void SetCover(bool cover)
    {
        _cover = cover;
    }

    /// <summary>
    /// Raises PrepareStateEventHandler, with old and new states, only on an actual change; the
    /// handler subscribed by the particle manager built in MRStart must already exist.
    /// </summary>
    private void SetState(PrepareState state)
    {
        if (_state != state)
        {
            MRPrepareStateEventArg arg = new MRPrepareStateEventArg();
            arg._oldState = _state;
            _state = state;
            arg._currentState = _state;
            PrepareStateEventHandler(this, arg);
        }
    }

    /// <summary>
    /// Requests Prepare_NoAffect whatever the hold input is; SetState turns a repeated request into
    /// no event.
    /// </summary>
    private void SetCurrentStage(bool isHolding)
    {
        SetState(PrepareState.Prepare_NoAffect);
    }

    public void StartFlash()
    {
        _particleMgr.StartFlash();
    }

    public void EndFlash()
    {
        _particleMgr.EndFlash();
    }

    /// <summary>
    /// Armed by StartPrepare outside boss battles and cleared by Update once the countdown starts;
    /// Reset does not touch it.
    /// </summary>
    private bool _startPrepare = false;

    public bool Preparing
    {
        get
        {
            return _startPrepare;
        }
    }

    //Table 1.1
    public void StartPrepare()
    {
        //Mini boss GO解決
        if (MRScene.Instance.GamePlayType == MRGamePlayType.BossBattle)
        {
            // Boss battles skip the countdown: a main-runner event with Prepare_DashHeavery goes
            // out at once and input is uncovered. _startPrepare stays false, so Update never
            // starts the countdown.
            MRPrepareEventArgs ee = new MRPrepareEventArgs();
            ee.isMainRunner = true;
            ee.prepareState = PrepareState.Prepare_DashHeavery;
            PrepareEventHandler(this, ee);

            _cover = false;
        }
        else
        {
            _startPrepare = true;
            // Outside the tutorial and the cutscene, collect, time-attack and special modes, and
            // also for tutorial rank 2, the power item pop-up opens and the pause button hides.
            // _cover stays true, so hold input is ignored until SetCover(false) is called.
            if ((MRScene.Instance.GamePlayType != MRGamePlayType.Tutorial &&
                            MRScene.Instance.CurrentLevel.Mode != MRMode.TutorialCutscene &&
                            MRScene.Instance.CurrentLevel.Mode != MRMode.Collect &&
                            MRScene.Instance.CurrentLevel.Mode != MRMode.TimeAttack &&
                            MRScene.Instance.CurrentLevel.Mode != MRMode.Special) ||
                            (MRScene.Instance.CurrentLevel.Rank == 2 && MRScene.Instance.GamePlayType == MRGamePlayType.Tutorial)
                            )
            {
                MRScene.Instance.SceneGUI.uiManager.openPopUI(MRUIType.UIBuyPowerItem, 0, true);
                MRScene.Instance.SetHideMiniMap(false);
                MRUICommonInGame commonUI = (MRScene.Instance.SceneGUI.uiManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame);

                MRHelper.MRHideController(commonUI.Pausebutton);
                _cover = true;
                Debug.Log("Open perk when game start");
            }
            else
            {
                // Remaining cases uncover input immediately and let the common UI decide whether
                // to show its pause control.
                MRUICommonInGame commonUI = (MRScene.Instance.SceneGUI.uiManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame);
                commonUI.CheckShowStartPause();
                _cover = false;

                #region TutorialCutscene 的時候，要讓UI 能手動控制 Real Particle Playing

                // Cutscene levels and rank 1 tutorials also start the hold effect right away.
                if (MRScene.Instance.CurrentLevel.Mode == MRMode.TutorialCutscene || (MRScene.Instance.CurrentLevel.Rank == 1 && MRScene.Instance.CurrentLevel.RaceType == MRGamePlayType.Tutorial))
                {
                    StartFlash();
                }



                #endregion
            }
        }

    }


    /// <summary>
    /// Writes the fields directly rather than through SetState, so no state event is raised. _cover
    /// becomes true, blocking input until StartPrepare or SetCover clears it.
    /// </summary>
    public void Reset()
    {
        _state = PrepareState.Prepare_NoAffect;

        _prepareTime = 0f;

        _currentStageBar = 0;

        _active = false;

        _mainRunnerActive = false;

        _mainRunnerActiveTime = 0;

        _start = false;

        _hold = false;

        _cover = true;

        _goStayTime = 0;

        _holdOnce = false;

        _particleMgr.Reset();
    }


    //新的 prepare 

    void Update()
    {
        //Table 4.1
        if (_startPrepare && _hold)
        {
            // Runs once, because clearing _startPrepare keeps later held frames from restarting
            // the countdown and the charge sound.
            _startPrepare = false;
            _active = true;
            MRScene.Instance.SceneGUI.StartCountDown();
            MRAudioManager.Instance.playSound(SoundType.Sound_Level_Charge, MRScene.Instance.MainCamera.gameObject);
        }

        //Table 5
        if (_active && !_mainRunnerActive)
        {
            // With _prepareTime at 0 from Reset, this fires on the first active frame. It opens a
            // 0.5 s main-runner window and a 1 s GO stay and raises the non-main-runner event.
            _prepareTime -= Time.deltaTime;
            if (_prepareTime < 0)
            {
                _mainRunnerActive = true;
                _mainRunnerActiveTime = 0.5f;
                _goStayTime = 1f;
                MRPrepareEventArgs e = new MRPrepareEventArgs();
                e.isMainRunner = false;
                PrepareEventHandler(this, e);
            }

        }

        //Table 6
        if (_mainRunnerActive)
        {
            _mainRunnerActiveTime -= Time.deltaTime;
            // Releasing ends the window early with a main-runner event that carries the current
            // state. Setting the timer to 0 keeps the expiry check below from sending a second
            // event in the same frame.
            if (!_hold)
            {
                MRPrepareEventArgs e = new MRPrepareEventArgs();
                e.isMainRunner = true;
                e.prepareState = _state;
                PrepareEventHandler(this, e);

                _mainRunnerActive = false;
                _mainRunnerActiveTime = 0;
                _active = false;
            }

            // Holding through the window sends the same event once the 0.5 s runs out, for example
            // after 32 frames of 0.016 s (0.5 - 0.512 = -0.012).
            if (_mainRunnerActiveTime < 0)
            {
                MRPrepareEventArgs e = new MRPrepareEventArgs();
                e.isMainRunner = true;
                e.prepareState = _state;
                PrepareEventHandler(this, e);

                _mainRunnerActive = false;
                _mainRunnerActiveTime = 0;
                _active = false;
            }
        }

        // Counts down separately from the other phases and stops once it reaches 0 or slightly
        // below.
        if (_goStayTime > 0)
        {
            _goStayTime -= Time.deltaTime;
        }

    }




    #endregion
}
