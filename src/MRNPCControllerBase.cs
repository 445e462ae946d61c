/*
 * Base behavior for a lane-running enemy NPC. MRStart builds the render object, caches the scene,
 * the main runner and child effects, then calls Reset, which leaves the NPC idle until OnTriggered
 * or StartAsSummon puts it on a track and arms a start delay. Each unpaused frame, Update calls
 * MRUpdate; once checkDelayShow has set the NPC running, MRUpdate applies speed and counts down
 * the hurt, defend, disappear, damage-over-time and skill-delay timers. It also adjusts speed
 * against the main runner. Hurt only records a pending hit: MRUpdate subtracts HP, and when the
 * hurt timer expires, handleHitted and handleDead award gold, score and pickups. Many hooks are
 * virtual and empty here for subclasses to fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;

public class MRNPCControllerBase : MRTriggerReactor, ISkillUser
{
	public static float _comboCoinrate = 1.0f;
	public static float _comboScorerate = 10.0f;
	
	/// <summary>
	/// Seconds the NPC holds closeSpeed after coming within MOVECLOSEDISTANCE of the main runner,
	/// before changeMaxSpeed restores MaxSpeed. Reset and every applied hit restore this value.
	/// </summary>
	protected const float SPEEDBACKTIME = 2.0f;
	/// <summary>
	/// Values CheckCoinAddition stores into _coinAddition: true gives 2, false gives 1.
	/// </summary>
	private const int MaxAddition = 2;
	private const int DefaultAddition = 1;
	
	private const float ATTACKBDISTANCE = 30.0f;
	/// <summary>
	/// Throw distance for the first pickup spawned by GeneratePickupChaser. Each further pickup in
	/// the same call adds 1, up to ADJUSTDISTANCE.
	/// </summary>
	private const float PICKUPITEMDISTANCE = 3.0f;
	private const float ADJUSTDISTANCE = 10.0f;
	/// <summary>
	/// Base pickup chaser speed. In Special mode, the item's DeltaIncreaseSpeed is added once per
	/// NPC level above 1.
	/// </summary>
	private const float PICKUPITEMSPEED = 25.0f;
	
	/// <summary>
	/// Normalized time in the jump state. The fallback AnimationEventManager clears NPC_Jump here,
	/// and changeMaxSpeed waits until the main runner's jump animation passes it.
	/// </summary>
	protected const float RUNNERJUMPTIME = 0.2f;
	/// <summary>
	/// MOVECLOSEDISTANCE and JUMPCLOSEDISTANCE are track-length gaps to the main runner used in
	/// changeMaxSpeed. JUMPATTACKDISTANCE is a world-space distance used by CheckJumpAttack.
	/// </summary>
	protected const float MOVECLOSEDISTANCE = 6.0f;
	protected const float JUMPCLOSEDISTANCE = 6.0f;
	protected const float JUMPATTACKDISTANCE = 5.0f;
	
	/// <summary>
	/// Goods id of the extra pickup spawned in handleDead when the main runner's IsCoinAttack is
	/// set.
	/// </summary>
	private const int ExtraCoinID = 133;
    protected SkillManager skillMgr = null;
    
	public int trackId;
	public int id, actionMode;
	public int npcType;
	
	protected bool _isExtraTrack = false;
	protected GameObject _extraCenterPosition = null;
	protected int[] _extraTrackID = null;
	
	/// <summary>
	/// DispearTime (2.5 by default) is copied into _dispearTime whenever the NPC is marked dead.
	/// The speeds are pushed into _runner at trigger, hit and defend time.
	/// </summary>
	public float speed, MaxSpeed, closeSpeed, hurtedSpeed, moveSpeed, escapeSpeed, delayTime, waitTime, rewardTime, reduceTime, DispearTime = 2.5f;
	public int _npcLevel = 1;
	protected float _speedBackTime = SPEEDBACKTIME;
	public bool isSprint;
	public int HPMax = 1;
	public int HP = 1;
	public float _additionscore = 1;
	
	/// <summary>
	/// Main runner's strength. It is the HP loss for non-skill hits that carry no explicit damage.
	/// </summary>
	private int _strength = 1;
	
	private bool _canDirectAttack = true;
	/// <summary>
	/// _deadOffset is the track-length lead over the main runner that retires the NPC in
	/// checkDisappearBeforePlay. _crossOffset is the x gap used by checkDisappearCross. _slowRate
	/// scales speed while the main runner dashes behind the NPC.
	/// </summary>
	private float _deadOffset = 5.0f;
	private float _crossOffset = 30.0f;
	private float _slowOffset = 2.0f;
	private float _slowRate = 0.9f;
	/// <summary>
	/// Start-delay countdown. The -1 set by Reset means idle; checkDelayShow starts the NPC running
	/// when the value drops below zero.
	/// </summary>
	protected float _delayTime;
	
	protected MRScene _scene;
	protected MRRunner _runner;
	protected MRRunnerController _mainRunnerController;
	protected MRRunner _mainRunner;
	protected bool _running = false;
	protected Animator _animator;
	protected List<Animation> _animation = null;
	protected AnimationEventManager _animationEventManager = null;
	/// <summary>
	/// Track length the runner is advanced by when OnTriggered places it on its track.
	/// </summary>
	protected float _forwardLength = 0.0f;
	protected MRCounter _counter;
	protected MRTrigger _trigger;
	
	public GameObject MoveInDirection =null;
	public GameObject MoveInLine = null;
	
	public float _dispearTime = 0.0f;
	public StageObjectType type;
	protected StageObjectInfo _info;
	protected GameObject _npcRender;
	
	private MRMeshFadeIn _meshFadeIn = null;
	protected ParticleSystem[] _smokeAppear = null;
    protected bool _isHurted = false;
    protected bool _isClose = false;
    protected bool _isChangeSpeed = false;
    /// <summary>
    /// Child objects named Npc_Targeted, shown while the main runner is in position to hit this
    /// NPC.
    /// </summary>
    protected List<GameObject> _npcTargetedGroup = null;

    // Hurt
    private float _hurtTimeLeft;
    private GameObject _shadow = null;
    private Collider _collider = null;
    protected bool _hurtFromLeft = false;
	/// <summary>
	/// Set to _damage on every applied hit. If the hit drives HP below zero, it is recomputed as HP
	/// + _damage.
	/// </summary>
	public int HPDamage =0;
	private int _damage = 0;
	private bool _isSkill = false;
    protected bool _isdead = false;
    /// <summary>
    /// Seconds left after a hit during which syncNpcSpeed copies the main runner's speed.
    /// handleHitted sets it to AttackDefendTime.
    /// </summary>
    protected float _defendTime = 0.0f;

    protected bool _isDefend = false;
    protected bool _isInvincible = false;

    protected bool _isJumpFollow = false;
    protected bool _isFollowState = false;
    protected bool _isFollowTransform = false;
	public float StartDistance =0;
    
    protected DropInfoMgr mDropInfoMgr;
    
    /// <summary>
    /// Static, so every NPC shares it. It counts kills in the special-cased no-gold level, and any
    /// NPC's Reset zeroes it.
    /// </summary>
    private static int hasdropNum =0;
    
    public float AttackDefendTime = 1.0f;
    protected bool _isFinishFollow = true;
     
    public bool justForSummon = false;
	private float _holdAttacktime;
	public bool hasTwoLife = false;
	
	public int _comboNum =0;
	public AppearType npcAppearType =AppearType.normal;
	
	/// <summary>
	/// Damage-over-time state. _curDOTTime counts down and _preDOTTime holds the last whole second
	/// crossed, so CheckDOTDamage ticks once per second boundary.
	/// </summary>
	protected bool _isDOT = false;
    protected float _DOTTime = 0.0f;
    protected float _curDOTTime = 0.0f;
    protected int _preDOTTime = 0;
    protected int _DOTDamage = 0;
    private ParticleSystem[] _fireDamageParticle = null;
    
    /// <summary>
    /// Set when changeMaxSpeed starts a skill animation. After _skillDelayTime elapses, MRUpdate
    /// turns off _needAutoApplySpeed.
    /// </summary>
    protected bool _needDelay = false;
    /// <summary>
    /// Name of the animator bool set true when the skill-close condition fires in changeMaxSpeed.
    /// </summary>
    protected string _startState = null;
    protected bool _needAutoApplySpeed = true;
    
    public Vector3 StartPoint = Vector3.zero;
    public Vector3 StartRotation = Vector3.zero;
    
    /// <summary>
    /// Number of kills in the special-cased level that award no gold, tracked by hasdropNum.
    /// </summary>
    private int nodropNum = 3;
    
    public bool _canBeAttacked = true;
    
    /// <summary>
    /// Track-length gap at which a pending skill-close (_isSkillClose) fires; zero disables it.
    /// </summary>
    protected float _skillCloseDistance = 0.0f;
    protected bool _isSkillClose = false;
    protected bool _effectSkill = false;
    protected bool _executeEffect = false;
    /// <summary>
    /// Score awarded on death: the info's Score for the listed types and 0 for any other type.
    /// handleDead scales it by _additionscore.
    /// </summary>
    public int BoaReward {
        get {
            int addScore = 0;
        
            switch (type)
            {
                case StageObjectType.NPC_FlyBoar:
                case StageObjectType.NPC_Boar:
				case StageObjectType.NPC_SummonBoar:
                case StageObjectType.NPC_Gino_Shoes:
                case StageObjectType.NPC_Gino_Armor:
                case StageObjectType.Npc_Ball_Spike:
                case StageObjectType.Npc_Sand_Monster:
				case StageObjectType.Npc_Rocker:
                case StageObjectType.Npc_Rocky:
                case StageObjectType.Npc_Rugg:
				case StageObjectType.NPC_Boar_Blue:
				case StageObjectType.NPC_Boar_Lightning:
				case StageObjectType.NPC_Boar_Gold:
				case StageObjectType.NPC_WhirlWind_01:
                case StageObjectType.NPC_WhirlWind_02:
                case StageObjectType.Npc_Coin_Drop:
                    addScore = _info.Score;
                    break;
            }
            return addScore;
        }
    }
    
    public virtual void doSkillAnimation(MRSkillType skillType) {
    }
    
    public virtual void doSkillFinish(MRSkillType skillType) {
    }
    
    public virtual float Distance() {
        return 0.0f;
    }
    
	public MRTrigger Trigger {
		get { return _trigger; }
		set { _trigger = value;}	
	}
	
	public bool IsExtraTrack {
		get { return _isExtraTrack;}
	}
	
	public int[] ExtraTrackID {
		get { return _extraTrackID;}
	}
	
	public bool IsHurted {
		get { return _isHurted; }
	}
	
	public MRRunner Runner {
		get { return _runner; }
	}
	
	public bool IsRunning {
		get { return _running; }
	}
	
	public bool IsDead {
		get { return _isdead; }
	}
	
	public bool IsInvincible{
		get { return _isInvincible; }
		set { _isInvincible = value; }
	}
	
	
	public bool IsDefend {
		get { return _isDefend; }
		set { _isDefend = value; }
	}
	
	public bool IsJumpFollow {
		get { return _isJumpFollow; }
		set { _isJumpFollow = value; }
	}
	
	public bool IsFollowState {
		get { return _isFollowState; }
	}
	
	public int Damage {
		get { return _damage; }
	}
	
	public bool IsSkill {
		get { return _isSkill; }
	}
	
	public bool CanDirectAttack {
		get { return _canDirectAttack; }
		set { _canDirectAttack = value;}
	}
	
	public float ForwardLength {
		set { _forwardLength = value;}
	}
	
	public bool IsClose {
		set { _isClose = value; }
	}
	
	public float SpeedBackTime {
		set { _speedBackTime = value; }
	}
	
	public float SkillCloseDistance {
		get { return _skillCloseDistance; }
		set { _skillCloseDistance = value;}
	}
	
	public bool EffectSkill {
		get { return _effectSkill; }
		set { _effectSkill = value; }
	}
	
	public int SkillMode{
		get { return _skillMode; }
		set { _skillMode = value;}
	}
	public int CurMode{
		get { return _curMode; }
		set { _curMode = value;}
	}
	public int[] AllMode{
		get { return _allMode; }
		set { _allMode = value;}
	}
	
	public bool ExecuteEffect {
		get { return _executeEffect; }
		set { _executeEffect = value; }
	}
	
    protected int _skillMode = -1;
    protected int _curMode = -1;
    protected int _skillIndex = 0;
    public int SkillIndex {
        get { return _skillIndex; }
    }
    protected int[] _allMode = null;
    /// <summary>
    /// Seconds between the skill start animation and disabling automatic speed. Reset restores 0.5.
    /// </summary>
    protected float _skillDelayTime = 0.5f;
    
    
    public bool NeedAutoApplySpeed {
        set{ _needAutoApplySpeed = value;}
    }
    
    public int CoinAddition {
        get{ return _coinAddition;}
    }
    
    public bool IsDot {
        get{ return _isDOT;}
    }
    
    /// <summary>
    /// Multiplier on the dropped item count in handleDead: 1 by default and 2 after
    /// CheckCoinAddition(true). Each gold award sets it back to 1.
    /// </summary>
    private int _coinAddition = 1;
    
    /// <summary>
    /// Amount passed to the main runner's IncreaseChargeTime on each kill. MRStart reads it for
    /// this type and _npcLevel.
    /// </summary>
    protected float _recoverMonsterSkillTime = 1f;
    /// <summary>
    /// Must run before the NPC is used. It loads the type's prefab, then falls back to the
    /// CrossNPCInfoMgr prefab for npcType, then tries the type's prefab once more. It instantiates
    /// the result under this transform at zero offset and caches components and scene references.
    /// Reset runs last because it iterates _npcTargetedGroup and _animation and uses _runner,
    /// _scene and _shadow, all filled above.
    /// </summary>
    public virtual void MRStart()
    {
        _info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
        var obj = Singleton<CALVINEX.MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
        if (obj == null)
		{
			obj = Singleton<CALVINEX.MRAssetManager>.Instance.Load(CrossNPCInfoMgr.Instance._infos[npcType].prefab) as GameObject;
			if (obj == null)
			{
				obj = Singleton<CALVINEX.MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
			}
		}

		_npcRender = (GameObject)GameObject.Instantiate(obj);

        {
            _npcRender.transform.parent = transform;
            _npcRender.transform.localPosition = Vector3.zero;
            _npcRender.transform.localRotation = Quaternion.identity;
            if (!_npcRender.activeSelf) { _npcRender.SetActive(true); }
        }

        mDropInfoMgr = DropInfoMgr.Instance;


        _runner = GetComponent<MRRunner>();

        
        _animator = GetComponentInChildren<Animator>();

		_animationEventManager = GetComponentInChildren<AnimationEventManager>();
		
		// When no child AnimationEventManager exists, a one-entry manager is added so the jump
		// state clears NPC_Jump through OnJumpOver at RUNNERJUMPTIME. A manager found on a child
		// keeps its own data, and OnJumpOver is not hooked to it.
		if(_animationEventManager == null)
		{
			_animationEventManager = this.gameObject.AddComponent<AnimationEventManager>();
			_animationEventManager.animationDatas = new AnimationEventData[1];
			_animationEventManager.animationDatas[0] = new AnimationEventData();
			_animationEventManager.animationDatas[0].stateName = "Base Layer.Jump";
			_animationEventManager.animationDatas[0].eventNormalizedTime = RUNNERJUMPTIME;
			_animationEventManager.animationDatas[0].onHandleEventTime += OnJumpOver;
		}

        _animation = new List<Animation>();
        foreach (var v in gameObject.GetComponentsInChildren<Animation>())
        {
            _animation.Add(v);
        }

        _scene = MRScene.Instance;
        _counter = _scene.Counter;
		_mainRunnerController = _scene.GetMainRunnerController();
		_mainRunner = _scene.GetMainRunnerController().Runner;
		_strength = _scene.GetMainRunnerController().Strength;
       
		_npcTargetedGroup = new List<GameObject>();
		// Passing true includes inactive children, so markers that start hidden are still
		// collected.
		foreach(var v in gameObject.GetComponentsInChildren<Transform>(true))
		{
			if (v.name == "Npc_Targeted")
			{
				_npcTargetedGroup.Add(v.gameObject);
			}
		}

        _meshFadeIn = GetComponentInChildren<MRMeshFadeIn>();

		{
            var gameObj = MRHelper.FindInChildren(gameObject, "PFX_Npc_SmokeAppear");
            if (gameObj != null)
            {
                _smokeAppear = gameObj.GetComponentsInChildren<ParticleSystem>();
            }
	        _shadow = MRHelper.FindInChildren(gameObject, "DotShadow_Mesh");
            if(MRHelper.FindInChildren(gameObject, "PFX_NPC_Fire") != null)
                _fireDamageParticle = MRHelper.FindInChildren(gameObject, "PFX_NPC_Fire").GetComponentsInChildren<ParticleSystem>();
            _recoverMonsterSkillTime =NpcInfoMgr.GetInstance().GetInfoByType(type,_npcLevel).RecoverMonsterSkillTime;
            // Removing each handler before adding it keeps a single subscription if MRStart runs
            // more than once.
            _scene.RaceEventHandler -= new MREventHandler(SceneStateChangedEventHandler);
            _scene.RaceEventHandler += new MREventHandler(SceneStateChangedEventHandler);
            _mainRunner.GetController().StateChanged -= RunnerStateChangedEventHandler;
            _mainRunner.GetController().StateChanged += RunnerStateChangedEventHandler;
            Reset();
		}
	}

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "NPC");
    }
    
    /// <summary>
    /// Records a pending hit rather than applying it. MRUpdate subtracts HP on its next running
    /// frame and calls handleHitted once _hurtTimeLeft drops below zero. The delay is divided by
    /// the main runner's LevelSpeedRate: a delay of 0.5 at rate 2 gives 0.25 s. Invincible NPCs
    /// ignore the call completely. Non-skill hits also pin the runner's speed and speed limits to
    /// hurtedSpeed.
    /// </summary>
    public virtual void Hurt(float delay, bool fromLeft, int damage = 0, bool isSkill = false,float additionscore = 1)
    {
    	
        if (!_isInvincible)
        {
            _isHurted = true;
            _hurtTimeLeft = (delay / _mainRunner.GetController().LevelSpeedRate);
            _hurtFromLeft = fromLeft;
            _damage = damage;
            _isSkill = isSkill;
            _additionscore = additionscore;
            if(!isSkill)
            {
	            _runner.Speed = hurtedSpeed;
	            _runner.MaxSpeed = _runner.MinSpeed = hurtedSpeed;
            }
        }
    }

    public virtual void RandomReset()
    {
        Reset();
    }

    /// <summary>
    /// Returns the NPC to an idle, not-running state on trackId. It moves the NPC to y = -100,
    /// restores HP to HPMax and clears hit, skill, close-speed and damage-over-time state. It also
    /// stops smoke, markers, legacy animations and coroutines, which cancels pending
    /// GeneratePickupChaser spawns. _delayTime of -1 keeps checkDelayShow from starting the NPC
    /// until a trigger or summon sets a delay.
    /// </summary>
    public virtual void Reset()
    {
		_runner.gameObject.SetActive(true);
		
		if (_shadow != null) {
			_shadow.SetActive(true);
		}		
        _runner.Reset(_scene.GetTrackLine(trackId));
        _running = false;
        _isdead = false;
        _hurtTimeLeft = 0;

        gameObject.transform.position = new Vector3(0.0f, -100.0f, 0.0f);

        _delayTime = -1;
        HP = HPMax;
        _damage = 0;
        _isSkill = false;
        _dispearTime = 0;
        _isHurted = false;
        _isClose = false;
        _speedBackTime = SPEEDBACKTIME;
        _isChangeSpeed = false;
        // hasdropNum is static, so resetting any NPC restarts the no-gold count for all of them.
        hasdropNum = 0;
        _needDelay = false;
        _skillDelayTime = 0.5f;
        _isSkillClose = false;
        _effectSkill = false;
        _executeEffect = false;
        _skillIndex = 0;
        
      	ResetDOTDamage();
      	
		if (_smokeAppear != null)
        {
			foreach(var v in _smokeAppear) 
            {
                v.Stop();
                v.Clear();
            }
        }
        
        foreach(var v in _npcTargetedGroup)
        {
            if(v.activeSelf)
                v.SetActive(false);             
        }
        
        foreach(var v in _animation)
        {
               v.Stop();
        }
       StopAllCoroutines();
       
       
    }

    /// <summary>
    /// Starts an idle NPC when its stage trigger fires. Special mode resets first, so a retrigger
    /// restarts the NPC. Summon-only NPCs never start from triggers, and an NPC already running is
    /// left as it is. Running begins only after delayTime, through checkDelayShow.
    /// </summary>
    public override void OnTriggered()
    {
    	
        if(_scene.CurrentLevel.Mode	==	MRMode.Special)
		{
			Reset();
		}
        
        if (justForSummon)
            return;
        if (!_running)
        {
           
			// These three types skip the appear effect and OnNPCSelfTrigger. actionMode 0 restarts
			// their animations in place. Mode 1 restarts them, advances on the fly-fish move
			// utility, then snaps to MoveInDirection. Mode 2 stops them and does the same move.
			// Any other value only sets the delay and speed.
			if(type == StageObjectType.NPC_Cross || type == StageObjectType.Npc_Fly_Fish || type == StageObjectType.Npc_Wood_Barrel)
			{
				_delayTime = delayTime;
				_runner.Speed = speed;
				_runner.MaxSpeed = _runner.MinSpeed = speed;
				_runner.ResetCross();
				
				switch(actionMode){
					case 0:
						foreach(var v in _animation)
				    	{
				    			v.Stop();
				           		v.Play();
				    	}
						break;
					
					case 1:
						
						foreach(var v in _animation)
				    	{
				    			v.Stop();
				           		v.Play();
				    	}
						_runner.ForwardInTrackLine (_runner.MoveUtilityFlyFish, _runner.TrackLine, _forwardLength, true);
						transform.position = MoveInDirection.transform.position;
						break;
					
					case 2:
						foreach(var v in _animation)
				    	{
				    		
				           		v.Stop();
				    	}
				    	
						_runner.ForwardInTrackLine (_runner.MoveUtilityFlyFish, _runner.TrackLine, _forwardLength, true);
						
				     	transform.position = MoveInDirection.transform.position;
						break;
				}
			}
			
			else{
            // All other types play the appear effect, then the runner is reset onto trackId and
            // advanced by _forwardLength before its speed is fixed.
            AppearAnimation();    
            
			_delayTime = delayTime;
            OnNPCSelfTrigger();

			_runner.Reset(_scene.GetTrackLine(trackId));
            _runner.ForwardInTrackLine(_runner.MoveUtility, _runner.TrackLine, _forwardLength, true);
            
            _runner.Speed = speed;	
			_runner.MaxSpeed = _runner.MinSpeed = speed;

			}
		
        }
    }
    
    protected virtual void OnNPCSelfTrigger()
    {
    
    }
    
    /// <summary>
    /// down and up set an animator bool for 0.45 s; normal plays the smoke particles, if there are
    /// any.
    /// </summary>
    private void AppearAnimation()
    {

        switch (npcAppearType)
        {
            case AppearType.down:
                ChangeAnimation("NPC_AppearDown", 0.45f);			
                break;	
            case AppearType.up:	
                ChangeAnimation("NPC_AppearUp", 0.45f);				
                break;	
            case AppearType.normal:	
                if (_smokeAppear != null)
                {
	                foreach (var v in _smokeAppear)
	                {
	                    v.Play();
	                }
                }
                break;	
        }
    }

    /// <summary>
    /// Sets the animator bool and clears it after duration seconds through MRTimerEvent, so the
    /// bool acts as a one-shot trigger.
    /// </summary>
    private void ChangeAnimation(string name, float duration)
    {
        _animator.SetBool(name, true);
        MRTimerEvent.SetTimer(this, duration, delegate()
        {
            _animator.SetBool(name, false);
        });
    }
    
    /// <summary>
    /// Acts only if the event manager has a Base Layer.Jump entry. NPC_Jump is cleared later by the
    /// RUNNERJUMPTIME event, which happens only when OnJumpOver was hooked in MRStart.
    /// </summary>
    public virtual void OnJump()
    {
		foreach (var animationData in _animationEventManager.animationDatas)
		{
			if(animationData.stateName == "Base Layer.Jump")
			{
				_animator.SetBool("NPC_Jump", true);
				_animationEventManager.startEventCheck("Base Layer.Jump");
			}
		}
    }
    private void OnJumpOver()
    {
		_animator.SetBool("NPC_Jump", false);
    }


    /// <summary>
    /// Starts or restarts damage over time for time seconds at damage per tick, and restarts the
    /// fire particles. MRUpdate drives the ticks through CheckDOTDamage.
    /// </summary>
    public virtual void OnDOTDamage(float time, int damage)
    {
        _isDOT = true;
        _DOTTime = time;
        _curDOTTime = time;
        _preDOTTime = (int)time;
        _DOTDamage = damage;
        if(_fireDamageParticle != null)
        {
            foreach (var v in _fireDamageParticle) 
            {
                v.Stop();
                v.Play();
            }
        }
    }
    
    /// <summary>
    /// Ticks whenever the countdown falls below the last whole second recorded. With time 3.0,
    /// ticks happen as it passes below 3, 2, 1 and 0, four in all. With 2.5, _preDOTTime starts at
    /// 2, so three ticks occur. Each tick goes through Hurt with delay 0 and isSkill true, so
    /// runner speed is untouched and a damage of 0 removes no HP.
    /// </summary>
    private void CheckDOTDamage()
    {
        if (_isDOT && _curDOTTime > 0.0f)
        {
            _curDOTTime -= Time.deltaTime;
            if(_preDOTTime > _curDOTTime)
            {
                _preDOTTime = (int)_curDOTTime;
                // Tracks 2 and above report the hit as coming from the left.
                Hurt(0, trackId >= 2 ? true : false, _DOTDamage, true);
            }
            if (_curDOTTime <= 0.0f)
            {
                ResetDOTDamage();
            }
        }
    }
    private void ResetDOTDamage()
    {
        _isDOT = false;
        _DOTTime = 0.0f;
        _curDOTTime = 0.0f;
        _preDOTTime = 0;
        if(_fireDamageParticle != null)
        {
            foreach (var v in _fireDamageParticle) 
            {
                v.Stop();
                v.Clear();
            }
        }
    }
	
    
    public virtual void StartSprint()
    {
        
    }

	public virtual void StartAnimation()
	{
	}
	
    /// <summary>
    /// Places a summoned NPC on track id, advanced by forwardLength. It starts on the next running
    /// check because _delayTime is 0. Speed is speed * (2 - rate): rate 1 keeps speed, and rate 0.5
    /// gives 1.5 times speed.
    /// </summary>
    public virtual void StartAsSummon(int id, float forwardLength, bool jump = false, float rate = 1.0f)
    {
        if (_meshFadeIn != null) { _meshFadeIn.Finish(); }
        _running = false;
        trackId = id;
        Reset();
        _runner.ForwardInTrackLine(_runner.MoveUtility, _runner.TrackLine, forwardLength, true);
        _runner.Speed = speed*(2.0f - rate);
        _runner.MaxSpeed = _runner.MinSpeed = speed*(2.0f - rate);
        _delayTime = 0;
    }

    /// <summary>
    /// actionMode 0 or 1 shifts one lane left or right by one TrackWidth, if that lane exists. Mode
    /// 2 moves straight to trigger.trackId across |difference| lane widths; for example, track 3 to
    /// 1 covers 2 widths. The last Move argument is true for the left move and for a target with a
    /// lower track id. Other modes are ignored.
    /// </summary>
    public virtual void CollidedWithTrigger(MRChangeLaneTrigger trigger)
    {
        if (trigger.actionMode <= 1)
        {
            if (trigger.toLeft)
            {
                var left = _scene.GetLeftLine(_runner.TrackLine);
                if (left!=null) _runner.Move(left, moveSpeed, _scene.TrackWidth, true);
            }
            else
            {
                var right = _scene.GetRightLine(_runner.TrackLine);
                if (right!=null) _runner.Move(right, moveSpeed, _scene.TrackWidth, false);
            }
        }
        else if (trigger.actionMode == 2)
        {
            var line = _scene.GetTrackLine(trigger.trackId);
            if (line!=null) _runner.Move(line, moveSpeed, Mathf.Abs(_runner.TrackLine.trackId - line.trackId) * _scene.TrackWidth, line.trackId < _runner.TrackLine.trackId ? true : false);
        }
    }
    
    /// <summary>
    /// Per-frame logic that runs only while running, not in follow state and not in SkyMode.
    /// checkDelayShow runs outside that block so a waiting NPC can start. Order matters: damage is
    /// applied before handleHitted, and checkDisappearBeforePlay sets Speed before changeMaxSpeed
    /// adjusts it.
    /// </summary>
    protected virtual void MRUpdate()
    {
        if (_scene != null)
        {
            if (_scene.GamePause)
            {
                return;
            }
        }
        if (_runner == null) { return; }
        if (_running && !_isFollowState&&_scene.State!= MRRaceState.SkyMode)
        {
            checkNeedShowHitWaring();
			CheckDOTDamage();
            if(_needAutoApplySpeed)
	            _runner.ApplySpeed();
            
			// The hit is applied on the first frame after Hurt. Because _isHurted is cleared below
			// while HP stays positive, each Hurt call removes HP once. Skill hits remove only
			// their explicit damage; other hits remove damage or, if it is 0, the main runner's
			// strength.
			if (_hurtTimeLeft >= 0)
            {
                if (_isHurted && HP > 0)
                {
					_strength = _scene.GetMainRunnerController().Strength;
					float attackAddition = _scene.GetMainRunnerController().AttackAddition;
					_holdAttacktime = _scene.GetMainRunnerController().HoldAttackTime;
					
					_counter.showDamageLabel();
					
					if(_isSkill)
					{
                        if (_damage != 0)
                            HP -= _damage;
                    }
                    else
                    {
						if (_damage != 0)
							HP -= _damage;
						else HP -= _strength;
                    }	
					
					HPDamage = _damage;
					// Example: with HP 2 and damage 5, HP becomes -3, so HPDamage = -3 + 5 = 2 and
					// HP is set to 0.
					if(HP < 0)
					{
						HPDamage =  HP +_damage;
						HP = 0;
					}
					
					_speedBackTime = SPEEDBACKTIME;				
					
				}
                _hurtTimeLeft -= Time.deltaTime;
                if (_hurtTimeLeft < 0)
                {
                    handleHitted();
					_mainRunner.GetController().SetLevelSpeed(1.0f);
                }
            }
			// A killed NPC keeps _isHurted true, so CheckAttack, CheckJumpAttack and
			// checkDisappearBeforePlay stop acting on it.
			if (HP > 0)
			{
				_isHurted = false;												
			}
            // After a hit, the NPC matches the main runner's speed for AttackDefendTime seconds,
            // then switches to escapeSpeed if it is still alive.
            if (_defendTime > 0)
            {
                syncNpcSpeed();
                _defendTime -= Time.deltaTime;
                if (_defendTime <= 0)
                {
                    _defendTime = 0;
                    if (HP > 0)
                    {
						_runner.Speed = escapeSpeed;
						_runner.MaxSpeed = _runner.MinSpeed = escapeSpeed;
                    }
                }
            }
            checkDisappearBeforePlay();
            if (_dispearTime > 0)
            {
                _dispearTime -= Time.deltaTime;
                if (_dispearTime <= 0)
                {
                    _dispearTime = 0;
                    handleDispear();
                }
            }			
			// Speed rules relative to the main runner are suspended while the NPC is dead or the
			// main runner is in RS_Dash3.
			if(!_isdead && _mainRunnerController.State!= MRRunnerState.RS_Dash3)
			{
            	changeMaxSpeed();
			}
            // Counts down the closeSpeed hold; changeMaxSpeed restores MaxSpeed once it reaches
            // zero.
            if (_isClose && _speedBackTime >= 0)
            {
                _speedBackTime -= Time.deltaTime;
            }
            if (_needDelay && _skillDelayTime >0.0f)
            {
                _skillDelayTime -= Time.deltaTime;
                if (_skillDelayTime <= 0.0f)
                {
                    _needDelay = false;
                    _needAutoApplySpeed = false;
                }
            }
        }
        checkDelayShow();
    }

	/// <summary>
	/// Before the NPC is close, a pending skill-close fires within _skillCloseDistance, switching
	/// to MaxSpeed and starting the skill animation with a delay. Coming within MOVECLOSEDISTANCE
	/// of the main runner along the track switches to a nonzero closeSpeed and sets _isClose. Once
	/// close and unhurt, MaxSpeed returns after _speedBackTime reaches zero; -1 prevents this. At
	/// MaxSpeed in a different lane from the main runner, the NPC drops back to closeSpeed.
	/// </summary>
	protected virtual void changeMaxSpeed()
	{
		float deltaDis;
		if(_mainRunner != null ||_runner != null)
		{
			if (_isClose == false)
			{
                if(_skillCloseDistance!= 0.0f && _isSkillClose && (Mathf.Abs(_mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) < _skillCloseDistance) )
                {
                    _isSkillClose = false;
                    _runner.MaxSpeed = _runner.Speed = MaxSpeed;
					if(!_isdead  && skillMgr != null &&skillMgr.UseSkillCondition)
					{
						_needDelay = true;
					    skillMgr.IsSkillCondition = skillMgr.UseSkillCondition;
						_animator.SetBool(_startState,true);
					}
                }
                
				if((Mathf.Abs(_mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) < MOVECLOSEDISTANCE)
					&& (_runner.MaxSpeed != closeSpeed) && (closeSpeed != 0))
				{
					_runner.MaxSpeed = _runner.Speed = closeSpeed;
					_isClose = true;
				}
			}
			else if(!_isHurted && _isClose && ((_runner.Speed != MaxSpeed) && (_speedBackTime <= 0) && (_speedBackTime != -1)))
			{
				if(_runner.Speed != MaxSpeed && (MaxSpeed != 0))
				{
					_runner.MaxSpeed = _runner.Speed = MaxSpeed;
				}
				
			}
			else if(!_isHurted && _isClose && ((_runner.Speed == MaxSpeed) && (_mainRunner.TrackLine.trackId != _runner.TrackLine.trackId)))
			{
				_runner.MaxSpeed = _runner.Speed = closeSpeed;
			}
		}
		

		if(_mainRunner != null ||_runner != null)
		{
			// While close, in the same lane, with the main runner past RUNNERJUMPTIME in a jump: a
			// main-runner lead above 1 and below 6 restores MaxSpeed. A lead of 0 to 1 copies the
			// main runner's speed and adds 1 s to the hold. That happens once per reset, because
			// _isChangeSpeed stays set.
			if(!_isHurted && _isClose && !_isChangeSpeed && (_mainRunner.TrackLine.trackId == _runner.TrackLine.trackId))
			{
                if (_mainRunnerController.State == MRRunnerState.RS_Jump || _mainRunnerController.State == MRRunnerState.RS_Jump_High)
                {
					if (_mainRunnerController.RunnerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > RUNNERJUMPTIME)
					{
			    		deltaDis = _mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength;
			    		if(deltaDis > 1.0f && (deltaDis < JUMPCLOSEDISTANCE) && (_runner.Speed != MaxSpeed))
			    		{
			    			_runner.Speed = MaxSpeed;
			    		}
			    		else if ((deltaDis >= 0.0f) && (deltaDis <= 1.0f))
			    		{
			    			_speedBackTime += 1.0f;
			    			_runner.Speed = _mainRunner.Speed;
			                _isChangeSpeed = true;
			    		}
		            }
				}																			
			}
		}
	}
	
	/// <summary>
	/// For a live, unhurt NPC, Speed is set to MaxSpeed each frame, or to 0.9 of it while the main
	/// runner dashes (RS_Dash3) behind the NPC. An NPC more than _deadOffset (5) ahead of the main
	/// runner along the track is marked dead without handleDead, so no reward, and it disappears
	/// after DispearTime.
	/// </summary>
	protected virtual void checkDisappearBeforePlay()
	{
		if(_mainRunner != null ||_runner != null)
		{
			if(!_isHurted && !_isdead)
			{
		        if(_mainRunnerController.State == MRRunnerState.RS_Dash3 && _mainRunner.MoveUtility.moveLength < _runner.MoveUtility.moveLength)
		        {		        	
					_runner.Speed = _slowRate * _runner.MaxSpeed;									
		        }else{
					_runner.Speed = _runner.MaxSpeed;
				}
				
				if(_mainRunner.MoveUtility.moveLength + _deadOffset < _runner.MoveUtility.moveLength)
				{
					_runner.IsDead = _isdead = true;
					_dispearTime = DispearTime;
				}
			}
		}
	}

	/// <summary>
	/// Marks the NPC dead when the x gap between the main runner's body bounds max and this
	/// runner's body bounds min exceeds _crossOffset (30). Disappearance is scheduled without
	/// calling handleDead.
	/// </summary>
	protected void checkDisappearCross()
	{
		if(_mainRunner != null ||_runner != null)
		{
			if(!_isHurted && !_isdead)
			{
				var max = _mainRunner.bodyBounds.max;
				if(System.Math.Abs(max.x - _runner.bodyBounds.min.x) > _crossOffset)
				{
					_runner.IsDead = _isdead = true;
					_dispearTime = DispearTime;
				}
			}
		}
	}
    /// <summary>
    /// Runs once when the hurt timer expires. It starts the defend period; at HP 0 or below, it
    /// also marks the runner dead, awards the kill through handleDead and schedules disappearance.
    /// </summary>
    protected virtual void handleHitted()
    {   
        _defendTime = AttackDefendTime;
        if (HP <= 0)
        {
            _runner.IsDead = _isdead = true;
            handleDead();
			_dispearTime = DispearTime;
        }
    }

    /// <summary>
    /// Kill rewards. Gold is item.count * _coinAddition, plus a charge bonus, plus ExtraAddition.
    /// The bonus is 3, 2, 1 or 0, from the main runner's hold time against the ChargeTime_Step
    /// thresholds, highest first. For example, count 2, addition 1, bonus 2 and extra 0 give 5. The
    /// hurt-direction animation, score, kill count, camera effect and Time Attack bonus time
    /// follow.
    /// </summary>
    protected virtual void handleDead()
    {
		_counter.AttackCombo();
		_counter.CalculateNpcCount();

        
        var item = mDropInfoMgr.GetDropItem(_info.DropId, MRScene.Instance.Counter.CurrentCombo);
        
		int add = 0;
				
		if(_holdAttacktime > _mainRunnerController.ChargeTime_Step_3)
		{
			add = 3;
		}
		else if(_holdAttacktime > _mainRunnerController.ChargeTime_Step_2)
		{
			add = 2;
		}
		else if(_holdAttacktime > _mainRunnerController.ChargeTime_Step_1)
		{
			add = 1;
		}else{
			add = 0;
		}
		
        // In this one campaign level, the first nodropNum (3) kills counted across all NPCs give
        // no gold. Npc_Coin_Drop never awards gold here.
        if (MRScene.Instance.CurrentLevel == CampaignInfoMgr.GetInstance().Chapters[1].Levels[1] && hasdropNum < nodropNum)
        {
            hasdropNum++;
        }   
        else if (type != StageObjectType.Npc_Coin_Drop)
        {
			_counter.AddGold(transform.position, item.count * _coinAddition + add + _mainRunnerController.ExtraAddition);
			_mainRunnerController.pickUpCoinEffect();
            CheckCoinAddition(false);
            _comboNum = 0;
			_mainRunner.GetController().pickUpEffect();
        }
		
        if (_hurtFromLeft)
        {
            _animator.SetBool("NPC_Hurt_FromLeft", true);
        }
        else
        {
            _animator.SetBool("NPC_Hurt_FromRight", true);
        }

        // Score is BoaReward times the hit's score multiplier, truncated: Score 10 at 1.5 gives
        // 15.
        _scene.Counter.CalculateScore((int)(this.BoaReward * _additionscore), transform);
        _scene.Counter.addKillObjectCount(_info.finishModeType);
        _scene.npcHitCameraEffect();
        if (_scene.CurrentLevel.Mode	==	MRMode.TimeAttack && _scene.State == MRRaceState.InRace)
        {
            _scene.Counter.addLeftTimeAttack(rewardTime);
        }

        if (_shadow != null) {
            _shadow.SetActive(false);
        }
        
        ResetDOTDamage();
        
        // The extra pickup is spawned only for non-skill kills while the main runner has
        // IsCoinAttack set.
        if (!_isSkill &&!_isDOT&& _mainRunnerController.IsCoinAttack)
        {
            StartCoroutine(GeneratePickupChaser(1, ExtraCoinID));
        }
        _mainRunnerController.IncreaseChargeTime(_recoverMonsterSkillTime);
    }

    /// <summary>
    /// Deactivates the whole object, which also halts Update, and clears _running. Reset
    /// reactivates it through _runner's GameObject.
    /// </summary>
    protected virtual void handleDispear()
    {
		gameObject.SetActive(false);
		gameObject.transform.localPosition =  Vector3.zero;
        _running = false;
    }

    /// <summary>
    /// Shows every Npc_Targeted marker while CheckAttack or CheckJumpAttack holds, playing the
    /// hit-notice sound once for each marker turned on; otherwise hides them.
    /// </summary>
    protected virtual void checkNeedShowHitWaring()
    {
		if (_npcTargetedGroup.Count <= 0)
		{
			return;
		}
		if (CheckAttack() || CheckJumpAttack())
		{
			foreach(var v in _npcTargetedGroup)
			{
				if(!v.activeSelf)
				{
					v.SetActive(true);
					MRAudioManager.Instance.playSound(SoundType.Sound_Level_HitNotice, _scene.MainCamera.gameObject);
				}
			}
		}
		else
		{
			foreach(var v in _npcTargetedGroup)
			{
				if(v.activeSelf)
				{
					v.SetActive(false);
				}
			}
		}
    }

    /// <summary>
    /// Counts the start delay down only outside follow state and SkyMode. On the frame it drops
    /// below zero, the NPC starts running and speed is applied; the -1 from Reset leaves it idle.
    /// </summary>
    protected virtual void checkDelayShow()
    {
		if(!_isFollowState&&_scene.State!= MRRaceState.SkyMode)
		{
			
			if (_delayTime >= 0)
			{
			    _delayTime -= Time.deltaTime;
			    if (_delayTime < 0)
			    {
			        _running = true;
			        if (_runner != null && _needAutoApplySpeed)
			        {
			            _runner.ApplySpeed();
			        }
			    }
				
			}
		}
    }

    protected virtual void syncNpcSpeed()
    {
		_runner.Speed = _mainRunner.Speed;
    }

    /// <summary>
    /// True when a running, unhurt, non-defending NPC is in reach of the main runner's attack.
    /// Lanes qualify at a difference of exactly 1, of 2 with IsLongPunch, or of 0 or 1 during
    /// RS_BladeStorm. The gap along the track must also be under half the sum of the hit and body
    /// depths.
    /// </summary>
    public bool CheckAttack()
    {
		if (_mainRunner == null || _runner == null)
		{
			return false;
		}
		if (_running && !_isHurted && !_isDefend)
		{
			if (Mathf.Abs(_mainRunner.TrackLine.trackId - _runner.TrackLine.trackId) == 1 
				|| (Mathf.Abs(_mainRunner.TrackLine.trackId - _runner.TrackLine.trackId) == 2 && _scene.GetMainRunnerController().IsLongPunch)
                || (Mathf.Abs(_mainRunner.TrackLine.trackId - _runner.TrackLine.trackId) <= 1 &&_scene.GetMainRunnerController().State == MRRunnerState.RS_BladeStorm)
			)
			{
				// Example: a hit box 2 deep and a body 4 deep give a threshold of 3 track units.
				if (Mathf.Abs(_mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <  0.5f * (_mainRunner.hitBounds.size.z + _runner.bodyBounds.size.z))
				{
					return true;
				}
				return false;
			}
		}
		// Reached only when the lane rules above failed. A lane match that failed the distance
		// test has already returned false. The gap is still measured from this NPC's runner.
		if (_isExtraTrack && _extraTrackID != null && _running && !_isHurted && !_isDefend)
		{
			for (int i = 0; i < _extraTrackID.Length; ++i)
			{
				if (Mathf.Abs(_mainRunner.TrackLine.trackId - _extraTrackID[i]) == 1 
					|| (Mathf.Abs(_mainRunner.TrackLine.trackId - _extraTrackID[i]) == 2 && _scene.GetMainRunnerController().IsLongPunch)
                    || (Mathf.Abs(_mainRunner.TrackLine.trackId - _extraTrackID[i]) <= 1 &&_scene.GetMainRunnerController().State == MRRunnerState.RS_BladeStorm)
				)
				{
					if (Mathf.Abs(_mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <  0.5f * (_mainRunner.hitBounds.size.z + _runner.bodyBounds.size.z))
					{
						return true;
					}
				}
			}
		}
		return false;
    }

	/// <summary>
	/// Unlike CheckAttack, this ignores _running and uses world-space distance. It is true in the
	/// same lane within JUMPATTACKDISTANCE (5) of this runner, or on an extra track within 5 of
	/// ExtraCenterPosition.
	/// </summary>
	public bool CheckJumpAttack()
	{
		if (_mainRunner == null || _runner == null)
		{
			return false;
		}
		if (!_isHurted && !_isDefend)
		{
			if (_mainRunner.TrackLine.trackId == _runner.TrackLine.trackId)
			{
				if (Vector3.Distance(_mainRunner.transform.position, _runner.transform.position) < JUMPATTACKDISTANCE)
				{
					return true;
				}
			}
			else if (_isExtraTrack && _extraTrackID != null && !_isHurted && !_isDefend)
			{
				for (int i = 0; i < _extraTrackID.Length; ++i)
				{
					if (_mainRunner.TrackLine.trackId == _extraTrackID[i] && Vector3.Distance(_mainRunner.transform.position, ExtraCenterPosition.transform.position) < JUMPATTACKDISTANCE)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public virtual GameObject ExtraCenterPosition {
		get{ return _extraCenterPosition;}
	}
	
    public void CheckCoinAddition(bool add)
    {
        if (add)
        {
            _coinAddition = MaxAddition;
        }
        else
        {
            _coinAddition = DefaultAddition;
        }
    }
    
    /// <summary>
    /// Spawns one drop, since itemsNum is 1. The index is 4 only when the first roll of 0 to 9
    /// returns 9, a 1-in-10 chance. Otherwise a second roll picks 0 to 3, because Random.Range's
    /// int upper bound is exclusive. Time Attack mode always drops candropMeatID instead.
    /// </summary>
    public void CheckThrowDropItem(bool drop)
    {
        if(drop)
        {
            int[] candropItemIds= new int[5]{1012,1013,1014,1015,1011};
            int candropMeatID=1001;
            int maxMeat=1;
            var itemsNum = 1;
            for(int i=0,havenum=0; i<itemsNum;i++)
            {
                var num =Random.Range(0,2*candropItemIds.Length);
                if(num == 2*candropItemIds.Length-1)
                {
                    num = candropItemIds.Length -1;
                }
                else
                {
                    num =Random.Range(0,candropItemIds.Length -1);
                }
                
                var candropitem = new DropItem();
                if(havenum< maxMeat && _scene.CurrentLevel.Mode	!=	MRMode.TimeAttack)
                {                
                    candropitem =mDropInfoMgr.GetDropItem(candropItemIds[num],1);                
                }else {                
                candropitem = mDropInfoMgr.GetDropItem(candropMeatID,1);                                ;}
                   StartCoroutine(GeneratePickupChaser(1, candropitem.goodsid));
                   
            }
            
        }
    }
    
	/// <summary>
	/// Spawns amount pickup chasers from this NPC, 0.1 s apart. The throw distance starts at 3 and
	/// grows by 1 per pickup, up to 10. In Special mode the speed is 25 plus DeltaIncreaseSpeed per
	/// NPC level above 1; for example, delta 2 at level 3 gives 29. Every chaser is registered in
	/// the scene's PickupChaser list.
	/// </summary>
	protected IEnumerator GeneratePickupChaser(int amount, int goodsid)
	{
		int i = 0;
		float AdjDistance = PICKUPITEMDISTANCE;
		var info = StageObjectInfoMgr.GetInstance().GetInfoById(goodsid);
		while (i < amount)
		{
			var chaser = MRPickupChaser.GeneratePrefab(transform, info.Type);
            if (_scene.CurrentLevel.Mode == MRMode.Special)
            {
                chaser.speed = PICKUPITEMSPEED + info.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
            }
            else
            {
			    chaser.speed = PICKUPITEMSPEED;
            }
            if (_scene.CurrentLevel.Mode == MRMode.Campaign || _scene.CurrentLevel.Mode  == MRMode.Challenge)
            {
                // Rank 2 campaign or challenge levels pass the NPC's track line to Throw until the
                // skill tutorial is complete; every other case passes null.
                if (_scene.CurrentLevel.Rank == 2 && !(Singleton<MRData>.Instance.UserProfile.TutorialProfile.completeSkillTutorial))
                    chaser.Throw(_runner, _runner.TrackLine, AdjDistance, null);
                else 
                    chaser.Throw(_runner, null, AdjDistance, null);
            }
            else
                chaser.Throw(_runner, null, AdjDistance, null);
			
            if (chaser != null)
            {
                MRScene.Instance.PickupChaser.Add(chaser);
            }
			
			yield return new WaitForSeconds(0.1f);
			++i;
			if (AdjDistance < ADJUSTDISTANCE) ++AdjDistance;
		}
	}

	public virtual bool CheckAttackTrack(int targetTrack)
	{
		return false;
	}

	public virtual void ChangeMotionState()
	{
		
	}

	public virtual void ChangeFollowState(string state)
	{
		
	}
	
	public virtual void ChangeFollowInDirection(Vector3 direction)
	{
	}
	
	public virtual void ChangeBackFollow()
	{
	}
    
    /// <summary>
    /// Skips all logic while the scene is paused, then delegates to the overridable MRUpdate.
    /// </summary>
    void Update()
    {
        if (_scene != null)
        {
            if (_scene.GamePause || _scene.Paused)
            {
                return;
            }
        }
        MRUpdate();
    }

	private void RunnerStateChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
	{
		if ((evt.currentState == MRRunnerState.RS_Attack_Behind) && (_runner.TrackLine.trackId == _mainRunner.TrackLine.trackId))
		{
			float deltaDis = _mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength;
			if (deltaDis < ATTACKBDISTANCE && deltaDis > 0.0)
			{
				
			}
		}
	}
	
	/// <summary>
	/// Only the switch into SkyMode is forwarded to ChangeStateBySceneMode. Race events must carry
	/// MRRaceStateEventArgs, because the cast result is used without a null check.
	/// </summary>
	void SceneStateChangedEventHandler(object sender, MREventArgs evt)
	{
		MRRaceStateEventArgs tempEvt = evt as MRRaceStateEventArgs;
		if(tempEvt.currentState == MRRaceState.SkyMode)
		{
			ChangeStateBySceneMode(tempEvt.currentState);
		}
	}

	protected virtual void ChangeStateBySceneMode(MRRaceState raceState)
	{

	}
	
    /// <summary>
    /// Detaches the scene race handler added in MRStart.
    /// </summary>
    void OnDestroy()
    {
		if (_scene != null)
		{
            _scene.RaceEventHandler -= new MREventHandler(SceneStateChangedEventHandler);
		}
    }
}
