/*
 * Runs a track hazard that warns the main runner and then strikes a lane, in a mode chosen by
 * CurMode. Mode -1 plays an Animator attack, modes 0 and 1 tween a shadow in before a thrown-rock
 * clip, and mode 2 rolls a rock as its own MRRunner. MRStart must run before startSkill or
 * trackSkill. After that, Update advances shared timers: leftTime leads to executeSkill,
 * _tentacleTime gates repeats while _count stays positive, and _waitForFinish ends the sequence
 * through onHandleAttackFinish. Reset unlocks every targeted track and hides the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MRSkillTentacle : MonoBehaviour
{
    /// <summary>
    /// Final wait before onHandleAttackFinish once the last -1 cycle has started; the throw paths
    /// use 3 seconds instead.
    /// </summary>
    private const float WaitForFinish = 0.75f;

    private const string ROCKSKILL1 = "TrkHaz_Rock_attack_01";
    private const string ROCKSKILL2 = "TrkHaz_Rock_attack_02";
    /// <summary>
    /// Starting warning length in seconds, copied into _warningTime by MRStart and Reset.
    /// </summary>
    public float waringTime = 1f;
    /// <summary>
    /// Upper bound on each warning countdown; LeftTimeChange lowers it in steps of 0.1 down to 0.6.
    /// </summary>
    public float preLeftTime = 1f;
    /// <summary>
    /// Counts down in startSkillAgain, and reaching zero fires executeSkill.
    /// </summary>
    public float leftTime; // 倒石计时器
    public float effectPlayTime = 3f;
    /// <summary>
    /// Cap that stopSkill puts on leftTime when the runner leaves the targeted lane, so the strike
    /// comes sooner instead of being cancelled.
    /// </summary>
    public float attackDelayTime = 0.6f;    
    private float _warningTime = 1f;       // 主角转道时预警时间
    private float _shadowTime = 0.4f;       // 石碑影消失时间
    private float _delayTime = 0.5f;        // NPC发动技能后等待时间
    /// <summary>
    /// Only -1 lets executeSkill hurt the runner directly; other values leave damage to
    /// checkHurtRunner.
    /// </summary>
    private int _skillMode = -1;            //  技能特效类型
    /// <summary>
    /// Selects the branch in startSkill, executeSkill, skillEffect and EndSkillEffect: -1, 0, 1 or
    /// 2.
    /// </summary>
    private int _curMode = -1;              // 当前技能类型
    private int _targetLine = -1;            // 打击道路的id

    /// <summary>
    /// Copied into _isLock by Reset.
    /// </summary>
    private bool _lockTarget = true;        // 是否锁道路
    private bool _stopParticle;             // 停止发射特效
    private int _count;                     // 发射次数
    private bool _startDelay;                // 是否进行延迟
    /// <summary>
    /// While set, a lane change by the runner shortens the pending strike through stopSkill.
    /// </summary>
    private bool _isLock = true;            // 是否锁石碑
    /// <summary>
    /// When set, checkHurtRunner can deal collision damage, startTrackSkill can start delayed
    /// attacks, and onAnimalAttackFinish only hides the shadow.
    /// </summary>
    private bool _useSkillCondition;
    private int _skillIndex;                // 技能的index
    /// <summary>
    /// Set after the final strike, which enables the _waitForFinish countdown.
    /// </summary>
    private bool isTimeFinish = true;       // 计时器是否完成
    private GameObject _skillTarget;        // 技能目标

    private ParticleSystem[] waringParticles;   // 扔石特效
    private ParticleSystem[] attackParticles;   // 打击特效
    private ParticleSystem attackShadowPar;   // 打击特效
    /// <summary>
    /// Every lane this instance has targeted, so Reset can clear isLock on all of them.
    /// </summary>
    private List<MRTrackLine> _trackLineGroup = new List<MRTrackLine>();

    private bool isActive;                  // 该触手是否激活
    /// <summary>
    /// Seconds left after the final strike before onHandleAttackFinish; it only counts down once
    /// isTimeFinish is true.
    /// </summary>
    private float _waitForFinish = 0.75f;
    /// <summary>
    /// Lifetime of a mode 2 roll; EndSkillEffect hides the object when it runs out.
    /// </summary>
    private float _rockRollTime = 5f;
    /// <summary>
    /// Added to the forward distance passed to StartRoll.
    /// </summary>
    private float _offset = 10f; 

    private Animator _tentacleAnimator;     // 触手动画
    private Animation _tentacleAnimation;   // 动画对象
    private AnimationEventManager _animalEventMgr; // 动画事件
    /// <summary>
    /// Half of _tentacleTime; when the countdown reaches it, the target track is unlocked.
    /// </summary>
    private float _tentacleLockTime;        // 触手锁道路时间
    private float _tentacleTime;            // 静默时间,等待下一次攻击
    private GameObject tentacle;            // 触手
    private GameObject _shadow;
    private GameObject _effectGame;
    private GameObject _attackEffectGame;
    private GameObject _attackEffectShadow; // 打击特效
    private MRRunnerController _controller;
    [System.NonSerialized]
    public HandleAttackFinish onHandleAttackFinish;

    private MRTrackLine _track;
    private MRMoveUtility _utility;
    private MRTrackSpline _spline;          // 扔石头特效产生的道路
    private float _dropPosition;
    private BoxCollider _box;               // 碰撞盒(講岩石视作盒子碰撞)
    private MRRunner _runner;
    private MRNPCControllerBase _npcController;

    private bool _inSkillEffect;                      // 判定技能开始
    private Bounds _tempRockBounds = new Bounds();

    public bool LockTarget { set { _lockTarget = value; } } // 锁定移动目标
    public bool UseSkillCondition { set {_useSkillCondition = value;} }
    public int SkillMode { get { return _skillMode;}  set { _skillMode = value; } }
    public int CurMode { get { return _curMode; } set { _curMode = value; } }
    public GameObject Tentacle   //获得物体
    {
        get
        {
            return tentacle;
        }
    }
    public GameObject Shadow
    {
        get
        {
            return _shadow;
        }
        set
        {
            _shadow = value;
        }
    }
    public GameObject EffectGame
    {
        get
        {
            return _effectGame;
        }
        set
        {
            _effectGame = value;
        }
    }

    public GameObject AttackEffectGame
    {
        get
        {
            return _attackEffectGame;
        }
        set
        {
            _attackEffectGame = value;
        }
    }

    public MRRunner Runner
    {
        get { return _runner; }
        set { _runner = value; }
    }

    public MRNPCControllerBase NpcController
    {
        set { _npcController = value; }
    }

	public BoxCollider Box{ set { _box = value; } }
	/// <summary>
	/// Box for CheckCollision, centred on this transform and sized to the collider's world bounds;
	/// it reuses one field and needs Box to be set first.
	/// </summary>
	public Bounds RockBounds{
		get{ 
			_tempRockBounds.center = transform.position;
			_tempRockBounds.size = _box.bounds.size;
			return _tempRockBounds;
		}
	}

	
    public int SkillIndex
    {
        set { _skillIndex = value; }
    }

	/// <summary>
	/// One-time setup that caches child effects, freezes the Animator at speed 0 until a strike,
	/// configures both legacy clips and hooks up the event handlers.
	/// </summary>
	public void MRStart()
    {
        this._utility = new MRMoveUtility(this.transform, Vector3.zero, 2);

        // 扔石特效
        this._effectGame = MRHelper.FindInChildren(this.gameObject, "GO_PFX_CharacterFall", false);
        this.waringParticles = this._effectGame.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in waringParticles)
        {
            particle.Stop();
        }

        // 打击特效
        this._attackEffectGame = MRHelper.FindInChildren(this.gameObject, "Rock_Break", false); 
        this.attackParticles = this._attackEffectGame.GetComponentsInChildren<ParticleSystem>();
        // The ground-slam effect may be absent, and endShadowAnimation checks for null before
        // using it.
        _attackEffectShadow = MRHelper.FindInChildren(this.gameObject, "Boss03_GroundSlam", true);
        if (_attackEffectShadow != null)
        { 
            this.attackShadowPar = _attackEffectShadow.GetComponent<ParticleSystem>();
        }


        // 触手动画
        tentacle = MRHelper.FindInChildren(this.gameObject, "A_Skill_Tentacle", false);
        _tentacleAnimator = tentacle.GetComponentInChildren<Animator>();

        if (_tentacleAnimator != null)
        {
            _tentacleAnimator.speed = 0;
            _animalEventMgr = _tentacleAnimator.GetComponent<AnimationEventManager>();
            // 攻击结束
            _animalEventMgr.animationDatas[0].onHandleEventTime += new HandleEventTime(onAnimalAttackFinish);
        }

        {
            // Unity calls a method named PlayEvents on the animated object when ROCKSKILL1 reaches
            // 0.5 seconds.
            AnimationEvent evt;
            evt = new AnimationEvent();
            evt.functionName = "PlayEvents";
            evt.time = 0.5f;
            this._tentacleAnimation = tentacle.GetComponentInChildren<Animation>();
            if (this._tentacleAnimation != null)
            {
                this._tentacleAnimation[ROCKSKILL1].layer = 0;
                this._tentacleAnimation[ROCKSKILL1].wrapMode = WrapMode.Loop;
                this._tentacleAnimation[ROCKSKILL1].clip.AddEvent(evt);

                // ClampForever holds the roll clip's last frame instead of stopping it.
                this._tentacleAnimation[ROCKSKILL2].layer = 1;
                this._tentacleAnimation[ROCKSKILL2].wrapMode = WrapMode.ClampForever;
            }

            this._controller = MRScene.Instance.GetMainRunnerController();
            // Removing the handler before adding it keeps a single subscription even if MRStart
            // runs again.
            this._controller.StateChanged -= new MRRunnerStateChangedEventHandler(RunnerStateChangedEventHandler);
            this._controller.StateChanged += new MRRunnerStateChangedEventHandler(RunnerStateChangedEventHandler);
            tentacle.GetComponentInChildren<MRAnimationEffect>().Events -= BreakRockEvent;
            tentacle.GetComponentInChildren<MRAnimationEffect>().Events += BreakRockEvent;
            this._warningTime = this.waringTime;
        }
    }

    /// <summary>
    /// Called when the Animator attack ends. With _useSkillCondition set it only hides the shadow;
    /// otherwise it clears the attack flag, refreezes the Animator and hides the tentacle.
    /// </summary>
    public void onAnimalAttackFinish()
    {
        if (_useSkillCondition)
        {
            if (_shadow != null && _shadow.activeSelf)
            {
                _shadow.SetActive(false);
            }

            return;
        }
        this._tentacleAnimator.SetBool("Attack_New", false);     // 攻击
        this._tentacleAnimator.speed = 0; // 避免动画端无法显示
        if (tentacle.activeSelf)
        {
            tentacle.SetActive(false);
        }
    }

    /// <summary>
    /// Starts one warning-and-strike cycle on the lane the main runner is on now. A skillCount of 0
    /// keeps the current _count, which is how startSkillAgain repeats. The -1, 0 and 1 paths
    /// decrement _count, and a result of zero or less marks the final cycle. Example:
    /// startSkill(target, 3) gives three strikes, and startSkillAgain issues the last two.
    /// </summary>
    public void startSkill(GameObject skillTarget, int skillCount = 0)
    { 
        if (!tentacle.activeSelf)
        {
            tentacle.SetActive(true);
        }
 
        if (skillCount != 0)
        {
            this._count = skillCount;
        }

        // The target lane is looked up fresh from the runner's current track id.
        this._track = MRScene.Instance.GetTrackLine(this._controller.Runner.TrackLine.trackId);

        switch (_curMode)
        {
            case -1:
                if (!this._trackLineGroup.Contains(_track))
                {
                    this._trackLineGroup.Add(_track);
                }
                this._spline = this._track.TrackSpline;
                this._skillTarget = skillTarget;
                this._dropPosition = 0f;
                this._count--;

                foreach (ParticleSystem particle in waringParticles)
                {
                    particle.Play();
                }

                this._controller.showWarning();

                this.isActive = true;

                // Clamp then step down. With waringTime 1 and preLeftTime 1, leftTime is 1 and
                // _warningTime drops to 0, so the next call clamps it back to 1. The warning is
                // therefore never longer than preLeftTime.
                if (_warningTime < 1f )
                {
                    _warningTime = 1f;   
                }

                this.leftTime = (_warningTime < preLeftTime) ? _warningTime : preLeftTime;
                _warningTime --;
                this.isTimeFinish = false;
                if (this._count <= 0)
                {
                    this._waitForFinish = WaitForFinish;
                }
                break;
            case 0:
            case 1:
                this.StartThrow(skillTarget);
                break;

            case 2:
                // The roll is placed ahead by the main runner's Distance, minus the NPC's
                // SkillCloseDistance, plus _offset (10).
                this.StartRoll(this._npcController.trackId, this._controller.Distance() - this._npcController.SkillCloseDistance + this._offset);
                break;
        }
	}

    /// <summary>
    /// Shortens future warnings: preLeftTime goes 1.0, 0.9, 0.8, 0.7, then holds at 0.6.
    /// </summary>
    public void LeftTimeChange()
    { 
        preLeftTime -= 0.1f;
        preLeftTime = (preLeftTime > 0.6f) ? preLeftTime : 0.6f;
    }

    /// <summary>
    /// Arms a delayed attack on the given track; startTrackSkill performs it once the NPC
    /// controller reports that the matching skill is ready.
    /// </summary>
    public void trackSkill(GameObject skillTarget, int trackId)
    {
        this._skillTarget = skillTarget;
        this._targetLine = trackId;
        this._startDelay = true;

        this._track = MRScene.Instance.GetTrackLine(this._targetLine);
        this._spline = this._track.TrackSpline;
    }

    /// <summary>
    /// For modes 0 and 1 this only starts the warning countdown. The lane comes from the runner's
    /// current track, replacing the one trackSkill looked up, and _count is not decremented here.
    /// </summary>
    private void delayTrackSkill()
    {
        if (!tentacle.activeSelf)
        {
            tentacle.SetActive(true);
        }
        switch (_curMode)
        {
            case 0:
            case 1:
                this._track = this._controller.Runner.TrackLine;

                this.isActive = true;
                this.leftTime = (_warningTime < preLeftTime) ? _warningTime : preLeftTime;
                this.isTimeFinish = false;
                if (this._count <= 0)
                {
                    this._waitForFinish = 3f;
                }
                break;

            case 2:
                this.StartRoll(this._npcController.trackId, this._controller.Distance() - this._npcController.SkillCloseDistance + this._offset);
                break;
        }
    }

    /// <summary>
    /// Polled every frame, and all five conditions must hold. Clearing EffectSkill and _startDelay
    /// means one trackSkill call produces at most one start.
    /// </summary>
    private void startTrackSkill()
    {
        if (_useSkillCondition && _npcController.SkillIndex == _skillIndex && _startDelay && _npcController.EffectSkill && _npcController.ExecuteEffect)
        {
            _npcController.EffectSkill = false;
            _startDelay = false;
            this.delayTrackSkill();
        }
    }

    /// <summary>
    /// Rewinds the throw clip to a paused first frame, hides the break effect and starts the
    /// warning countdown on _track. The shadow tween and the clip playback follow from skillEffect.
    /// Clearing the NPC's ExecuteEffect flag blocks startTrackSkill until that flag is set again.
    /// </summary>
    private void StartThrow(GameObject skillTarget)
    {
        _tentacleAnimation[ROCKSKILL1].time = 0;
        _tentacleAnimation[ROCKSKILL1].speed = 0;

        foreach (ParticleSystem particle in attackParticles)
        {
            particle.Stop();
        }
        this._attackEffectGame.SetActive(false);
        

        if (!this._trackLineGroup.Contains(_track))
        {
            this._trackLineGroup.Add(_track);
        }

        this._spline = this._track.TrackSpline;
        this._skillTarget = skillTarget;
        this._dropPosition = 0f;
        this._count--;

        this._controller.showWarning();

        this.isActive = true;

        this.leftTime = (_warningTime < preLeftTime) ? _warningTime : preLeftTime;
        this.isTimeFinish = false;

        if (this._count <= 0)
        {
            this._waitForFinish = 3f;
        }

        this._npcController.ExecuteEffect = false;

    }

    /// <summary>
    /// Launches the rolling rock once per effect, since _inSkillEffect blocks later calls until
    /// Reset or the roll timer clears it. The rock runner is placed on the track, moved forward,
    /// and held at a constant speed 5 above the NPC's: an NPC speed of 20 gives min, max and
    /// current speed 25.
    /// </summary>
    public void StartRoll(int trackId, float forwardLength)
    {
        if (!this._inSkillEffect)
        {
            this._tentacleAnimation[ROCKSKILL2].time = 0;

            this._npcController.ExecuteEffect = false;
            this.gameObject.SetActive(true);
            this._tentacleAnimation[ROCKSKILL2].speed = 1;
            this._tentacleAnimation[ROCKSKILL2].time = 0;
            this._tentacleAnimation.Play(ROCKSKILL2);

            this._runner.Reset(MRScene.Instance.GetTrackLine(trackId));
            this._runner.ForwardInTrackLine(this._runner.MoveUtility, this._runner.TrackLine, forwardLength, true);
            this._runner.Speed = this._npcController.Runner.Speed + 5f;
            this._runner.MinSpeed = this._runner.MaxSpeed = this._npcController.Runner.Speed + 5f;

            this._track = this._runner.TrackLine;
            this._inSkillEffect = true;

            this._runner.ApplySpeed();
        }
    }

    /// <summary>
    /// Runs only after the final strike. When about _waitForFinish seconds have passed, the warning
    /// particles stop and onHandleAttackFinish is raised once, because the timer then stays at or
    /// below zero.
    /// </summary>
    private void waitForSkillFinish()
    {
        if (this.isTimeFinish && this._waitForFinish > 0f)
        {
            this._waitForFinish -= Time.deltaTime;
            if (this._waitForFinish <= 0f)
            {
                foreach (ParticleSystem particle in waringParticles)
                {
                    particle.Stop();
                }
                // 结束该技能
                if (onHandleAttackFinish != null)
                {
                    onHandleAttackFinish();
                }
            }
        }
    }

    /// <summary>
    /// Each cycle has two phases. First leftTime counts to zero and triggers executeSkill. On the
    /// following frames leftTime is no longer positive, so _tentacleTime runs down instead,
    /// unlocking the track at its halfway mark and starting the next cycle with skillCount 0 if
    /// strikes remain.
    /// </summary>
    private void startSkillAgain()
    {
        if (this.leftTime > 0 && !this.isTimeFinish)
        {
            this.leftTime -= Time.deltaTime;
            if (this.leftTime <= 0f)
            {
                this.executeSkill();
                // Marking the skill finished hands control to waitForSkillFinish.
                if (this._count <= 0)
                {
                    this.isTimeFinish = true;
                    this.isActive = false;
                }
            }
        }
        else if (this._tentacleTime > 0)
        {
            this._tentacleTime -=  Time.deltaTime;

            if (this._track != null && this._track.isLock)
            {
                 // 静止运动
                if ( this._tentacleTime <= this._tentacleLockTime || this._tentacleTime <= 0)
                {
                    this._track.isLock = false;
                }
               
            }

            if (this._tentacleTime <= 0 && this._count > 0)
            {
                this.startSkill(this._skillTarget, 0);
            }
            
        }
    }

    /// <summary>
    /// Pulls the strike forward instead of cancelling it: leftTime 0.9 becomes attackDelayTime (0.6
    /// by default), while 0.3 stays 0.3.
    /// </summary>
    private void stopSkill()
    {
        this._dropPosition = 0f;
        this.leftTime = (this.leftTime > this.attackDelayTime) ? this.attackDelayTime : this.leftTime;
    }

    private void executeSkill()
    {
        // Direct damage applies only for _skillMode -1, and only if the runner is still on the
        // targeted lane at the moment of the strike.
        if (isActive && _controller.isRender && MRScene.Instance.State == MRRaceState.InRace && _track.trackId == this._controller.Runner.TrackLine.trackId && _skillMode == -1)
        {
            this._controller.MainHurtEvent(null);
        }

        switch (_curMode)
        {
            case -1:
                this._tentacleAnimator.speed = 1; // 获得攻击
                this._tentacleAnimator.SetBool("Attack_New", true);     // 攻击
                this._animalEventMgr.startEventCheck("Base Layer.Tentacle_Attack");       // 增加自动檢查模式,以防動畫結束後沒有回調
                // The repeat delay is the current Animator state's length divided by speed 1, and
                // the track unlocks halfway through it.
                this._tentacleTime = this._tentacleAnimator.GetCurrentAnimatorStateInfo(0).length / this._tentacleAnimator.speed;
               this._tentacleLockTime = 0.5f * this._tentacleTime;
                break;
            case 1:
                break;
            case 2:
                this._tentacleAnimation[ROCKSKILL2].speed = 1;
                this._tentacleAnimation[ROCKSKILL2].time = 0;
                this._tentacleAnimation.Play(ROCKSKILL2);
                break;
        }

        this._inSkillEffect = true;

        foreach (ParticleSystem particle in waringParticles)
        {
            particle.Stop();
            particle.Clear();
        }

        // In mode 1 skillEffect turns the break effect on instead, after the shadow delay.
        if (_curMode != 1 && !this._attackEffectGame.activeSelf)
        {
            this._attackEffectGame.SetActive(true);
        }

        this._dropPosition = 0;

        MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hammer, MRScene.Instance.MainCamera.gameObject);
    }


    private void onRockRollEnd()
    {
        if (tentacle.activeSelf)
        {
            tentacle.SetActive(false);
        }
        tentacle.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Modes -1, 0 and 1 place this object on the target track at the main runner's move length, so
    /// it keeps pace with the runner. In modes 0 and 1 the shadow is shown at the NPC and tweened
    /// in while the skill is active. Once isActive is cleared, _shadowTime (0.4 seconds after
    /// endShadowAnimation) delays replaying the throw clip.
    /// </summary>
    private void skillEffect()
    {
        switch (_curMode)
        {
            case -1:
                    this.transform.position = MRHelper.getTrackPositionByLength(this._track.trackId, 0, this._controller.Runner.MoveUtility.moveLength);
                break;

            case 0:
            case 1:
                if (this.isActive)
                {
                    this.transform.position = MRHelper.getTrackPositionByLength(this._track.trackId, 0, this._controller.Runner.MoveUtility.moveLength);
                   
                    if (this._shadow != null && !this._shadow.activeSelf)
                    {
                        this._shadow.SetActive(true);
                        this._shadow.transform.position = this._npcController.transform.position;
                        this.shadowAnimation();
                    }
                }
                else
                {
                    this.transform.position = MRHelper.getTrackPositionByLength(this._track.trackId, 0, this._controller.Runner.MoveUtility.moveLength);
                    if (this._shadow != null && this._shadowTime > 0)
                    {
                        this._shadowTime -= Time.deltaTime;

                        if (this._shadowTime <= 0f)
                        {
                            this._tentacleAnimation[ROCKSKILL1].speed = 1f;
                            this._tentacleAnimation[ROCKSKILL1].time = 0f;
                            this._tentacleAnimation.Play(ROCKSKILL1);
                            if (!this._attackEffectGame.activeSelf)
                            {
                                this._attackEffectGame.SetActive(true);
                            }
                        }
                    }                    
                }
                break;

            case 2:
                if (this._inSkillEffect && tentacle.activeSelf )
                { 
                    // Mode 2 reapplies the fixed roll speed each frame while the roll is showing.
                    this._runner.ApplySpeed();
                }
                break;
        }
    }

    /// <summary>
    /// Countdowns advance by Time.deltaTime here, and none run while the object is inactive,
    /// because Unity skips Update then.
    /// </summary>
    private void Update()
    {
        this.skillEffect();
        this.waitForSkillFinish();
        this.startSkillAgain();
        this.trackChangedEvent();
        this.startTrackSkill();
        this.checkHurtRunner();
        this.EndSkillEffect();
    }

    /// <summary>
    /// Returns the skill to its hidden idle state. It stops effects and tweens, rewinds both clips,
    /// zeroes the timers, restores _warningTime from waringTime and _isLock from LockTarget, and
    /// unlocks every track in _trackLineGroup. isTimeFinish is left false, so no finish callback
    /// fires until a new final strike.
    /// </summary>
    public void Reset()
    {
        foreach (ParticleSystem particle in waringParticles)
        {
            particle.Stop();
            particle.Clear();
        }

        isTimeFinish = false;
        isActive = false;

        _isLock = this._lockTarget;
        this._delayTime = 0.5f;
        this._startDelay = false;
        if (_track != null)
        {
            this._track.isLock = false;
        }

        foreach (MRTrackLine track in this._trackLineGroup)
        {
            track.isLock = false;
        }

        if (this._tentacleAnimator != null)
        {
            this._tentacleAnimator.speed = 0; // 避免动画端无法显示
        }

        if (this._tentacleAnimation != null)
        {
            this._tentacleAnimation[ROCKSKILL1].speed = 0;
            this._tentacleAnimation[ROCKSKILL1].time = 0;
            this._tentacleAnimation[ROCKSKILL2].speed = 0;
            this._tentacleAnimation[ROCKSKILL2].time = 0;
            this._tentacleAnimation.Stop();
        }

        this._inSkillEffect = false;
        this._dropPosition = 0f;
        this.leftTime = 0f;
        this._tentacleTime = 0f;
        this._rockRollTime = 5;
        this._shadowTime = 0f;

        this._stopParticle = false;
        _warningTime = this.waringTime;
        this.gameObject.transform.localPosition = Vector3.zero;
        tentacle.transform.localPosition = Vector3.zero;
        if (tentacle.activeSelf)
        {
            tentacle.SetActive(false);
        }

        if (this._shadow != null)
        {
			iTween.Stop (this._shadow);
            if (this._shadow.activeSelf)
            {
                this._shadow.SetActive(false);
            }
        }

        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Collision damage for modes 1 and 2 when _useSkillCondition is set and the rock overlaps the
    /// runner on the same lane. Mode 1 waits until the throw clip is past 70%, and mode 2 spares a
    /// jumping runner. MainHurtEvent is called on every frame these conditions hold.
    /// </summary>
    private void checkHurtRunner()
    {
        if (_useSkillCondition && _inSkillEffect && CheckCollision() && _controller.isRender && MRScene.Instance.State == MRRaceState.InRace && _track.trackId == this._controller.Runner.TrackLine.trackId)
        {
            switch (_curMode)
            {
                case 1:
                    if (_tentacleAnimation[ROCKSKILL1].normalizedTime > .7f)
                    {
                        _controller.MainHurtEvent(_npcController.Runner);
                        MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hammer, MRScene.Instance.MainCamera.gameObject);
                    }
                    break;
                case 2:

                    if (_controller.State != MRRunnerState.RS_Jump && _controller.State != MRRunnerState.RS_Jump_High)
                    {
                        _controller.MainHurtEvent(_npcController.Runner);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Returns false without a controller or collider; otherwise tests the runner's body bounds
    /// against RockBounds as oriented boxes.
    /// </summary>
    private bool CheckCollision()
    {
        if (_controller == null || _box == null)
        {
            return false;
        }

		return MRHelper.IntersectsOBB (_controller.Runner.bodyBounds,_controller.Runner.transform,this.transform, RockBounds, false, 0f);
    }

    /// <summary>
    /// Mode 1 hides the tentacle when the throw clip stops, or once the clip is past 70% and an
    /// attack particle has played for 0.5 seconds. Mode 2 counts _rockRollTime (5 seconds) down
    /// while the roll clip plays, then ends the effect and hides this object.
    /// </summary>
    private void EndSkillEffect()
    {
        if (_curMode == 1)
        {
            if (_inSkillEffect && this.gameObject.activeSelf)
            {
                if (!_tentacleAnimation.IsPlaying(ROCKSKILL1))
                {
                    _tentacleAnimation[ROCKSKILL1].time = 0;
                    _tentacleAnimation[ROCKSKILL1].speed = 0;

                    if (tentacle.activeSelf)
                    {
                        tentacle.SetActive(false);
                    }
                }

                if (_tentacleAnimation[ROCKSKILL1].normalizedTime > .7f)
                {
                    foreach (ParticleSystem particle in attackParticles)
                    {
                        if (particle.isPlaying && particle.time >= 0.5f)
                        {
                            if (tentacle.activeSelf)
                            {
                                tentacle.SetActive(false);
                            }
                        }
                    }
                }
            }


        }
        else if (_curMode == 2)
        {
            if (_inSkillEffect && _tentacleAnimation.IsPlaying(ROCKSKILL2) && tentacle.activeSelf && _rockRollTime > 0)
            {
                _rockRollTime -= Time.deltaTime;
                if (_rockRollTime <= 0)
                {
                    _inSkillEffect = false;
                    _tentacleAnimation[ROCKSKILL2].time = 0;
                    _tentacleAnimation[ROCKSKILL2].speed = 0;
                    gameObject.SetActive(false);
                    gameObject.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Slides the shadow to its parent's origin over 0.15 seconds; iTween then calls
    /// endShadowAnimation on this object by name.
    /// </summary>
    private void shadowAnimation()
    {
        iTween.MoveTo(this._shadow, iTween.Hash("easeType", iTween.EaseType.linear, "time", 0.15f, "delay", 0,
                "position", Vector3.zero, "islocal", true, "onComplete", "endShadowAnimation", "onCompleteTarget", this.gameObject));
    }

    /// <summary>
    /// Sets up the throw once the shadow lands. It pauses the clip at its start, makes the clip
    /// length the repeat delay with the lock released halfway, and arms the 0.4-second _shadowTime.
    /// It also swaps the warning for the break and ground-slam effects and marks the effect live
    /// for collision checks.
    /// </summary>
    private void endShadowAnimation()
    {
        this._tentacleAnimation[ROCKSKILL1].speed = 0f;
        this._tentacleAnimation[ROCKSKILL1].time = 0f;
        this._tentacleTime = this._tentacleAnimation[ROCKSKILL1].length;
        this._tentacleLockTime = 0.5f * this._tentacleTime;

        this._shadowTime = 0.4f;

        this._inSkillEffect = true;

        foreach (ParticleSystem particle in waringParticles)
        {
            particle.Stop();
            particle.Clear();
        }
        this._shadow.SetActive(false);
        if (!this._attackEffectGame.activeSelf)
        {
            this._attackEffectGame.SetActive(true);
        }

        if (this._attackEffectShadow != null)
        foreach (ParticleSystem particle in this._attackEffectShadow.GetComponentsInChildren<ParticleSystem>())
        {
            particle.Stop();
            particle.Play();
        }
        this._dropPosition = 0;
    }

    /// <summary>
    /// Reacts when a left or right move starts; trackChangedEvent handles the lane change itself
    /// each frame.
    /// </summary>
    private void RunnerStateChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
    {
        if (evt.currentState == MRRunnerState.RS_MoveLeft || evt.currentState == MRRunnerState.RS_MoveRight)
        {
            this._controller.hideWarning();
            if (this.isActive && this._isLock)
            {
                this.stopSkill();
            }
        }
    }

    /// <summary>
    /// While the runner is off the targeted lane, the warning stays hidden and stopSkill reapplies
    /// the same cap each frame. Returning to the lane turns locking back on.
    /// </summary>
    private void trackChangedEvent()
    {

        if (this.isActive && this._track != null && this._track.trackId != this._controller.Runner.TrackLine.trackId)
        {
            this._controller.hideWarning();
            if (this._isLock)
            {
                this.stopSkill();
            }

        }
        else if (this.isActive && this._track != null && this._track.trackId == this._controller.Runner.TrackLine.trackId && !this._isLock)
        {
            this._isLock = true;
        }
    }

    /// <summary>
    /// Raised by the tentacle's MRAnimationEffect; it restarts the break particles from the
    /// beginning and hides the warning.
    /// </summary>
    public void BreakRockEvent()
    {
        foreach (ParticleSystem particle in attackParticles)
        {
            particle.Stop();
            particle.Play();
        }
        this._controller.hideWarning();
    }
}
