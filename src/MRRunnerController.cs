/*
 * Holds the per-runner state for a MonoBehaviour runner controller: health and hurt timing,
 * defence and bonus rates, movement, jump, dash and attack tuning, render and effect objects, and
 * skill charging. Most members are fields whose defaults come from initializers or constants,
 * exposed through properties that read or write them directly with no checks. A few accessors
 * compute instead. HPMax scales the stored maximum by the scene's special-mode health increment,
 * and HoldAttackTime multiplies the base hold time by a settable rate. The clearHurdleNum setter
 * forwards each positive increase to a counter before storing the new total.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Signature that StateChanged handlers must match: the sending object plus an
/// MRRunnerStateChangedEventArgs.
/// </summary>
public delegate void MRRunnerStateChangedEventHandler(object sender, MRRunnerStateChangedEventArgs e);

public partial class MRRunnerController: MonoBehaviour, IComparable, ISkillUser
{
	public const float ORIGINSPEED = 1f;

	private int _ID;
	private GameObject _allCrlObj;
	private int[] _clearFlags;

	private float _timeFlag;
	private float _levelSpeedRate = 1.0f;

	private bool _conflictFlag;
	private bool _hurted;
	private int _speedupTimes;
	private int _hurtedTime;
	private int _clearHurdleNum;
	private float _stateTime;

	const int _defaultAnimatorParameterStayTick = 2;
	/// <summary>
	/// Public, so Unity serializes it and a value set on the component in the Inspector replaces
	/// the default of zero when the object loads.
	/// </summary>
	public int HP;
	/// <summary>
	/// Raw, unscaled maximum. Read it through HPMax, which scales it in special mode, and write it
	/// through HPMax's setter, which stores the value unscaled.
	/// </summary>
	protected int _maxHP;
	private int _hurtHugeValue;
	private const int HURTNORMALVALUE = -10;
	private float _hurtHugeTimeValue;
	protected bool _isDead;
	/// <summary>
	/// Public and serialized like HP, and also exposed through RecoverTime, so both the Inspector
	/// and that property can change it.
	/// </summary>
	public float _recoverTime;
	private const float RECOVERTIME = 3.5f;
	private float _hurtNormalTimeValue = 1.0f;
	private bool _isRecover = true;
	private bool _ishurtedRecover;
	private bool _tutorialHurt;
	private bool _isGhost;

	private const float HURTEFFECTRANGEMIN = 0.08f;
	private const float HURTEFFECTRANGEMAX = 0.1f;
	private const float HURTEFFECTBLINKTIME = 1f;
	private float _hurtedEffectFactor = 1.0f;
	private bool _effectChange = true;
	/// <summary>
	/// These lists and the others initialized at declaration are never null when the component
	/// starts. They begin empty until filled.
	/// </summary>
	protected List<SkinnedMeshRenderer> _skinMeshRender = new List<SkinnedMeshRenderer>();
	protected List<Mesh> _mesh = new List<Mesh>();
	private bool _isRender = true;

	private int _isHitDefence;
	private bool _isDefence;
	private int _hitDefenceRate;
	private bool _isTalentHitDefence;
	private int _unDeadRate;
	private int _hitShield;
	private int _coinAdditionRate;
	private int _dropRandomItemRate;
	private int _comboAddition = 1;
	private int _extraAddition;
	private float _extraExp = 1.0f;

	protected MRRunnerFX _runnerFX;
	protected MRRunner _runner;
	private GameObject _rotateObj;
	protected bool _isLookFromBack;
	private bool _isForward = true;

	private AnimatorStateInfo _animatorStateInfo;
	/// <summary>
	/// Starts empty. RunnerAnimator reads index 0, so that property throws
	/// ArgumentOutOfRangeException until at least one Animator has been added.
	/// </summary>
	private List<Animator> _animators = new List<Animator>();
	private float _aniSpeed = 1.0f;

	protected MRRunnerState _state;
	protected MRInputState _inputState;
	protected bool _otherControlState;

	protected MRScene _scene;
	protected MRPrepareGame _prepareGame;
	public bool isMainRunner;
	public bool isAI;
    protected bool _startAffect;
	private float _startAffectTime;
	
	private const float ACC_SPEED = 8f;
	private const float MOVE_TRACK_SPEED = 10f;
	private const float MOVE_SPECIAL_SPEED = 1f;
	private const float MOVE_SPECIAL_SPEED_MAX = 8f;
	private const float MOVE_SKY_OFFSET_X = 0f;
	private const float MOVE_SKY_OFFSET_Y = 0f;
	private const float MOVE_SKY_DISTANCE = 3f;
	private const float MOVE_SKY_DISTANCE_MIN = 0.6f;
	private const float MOVE_SKY_DISTANCE_RATE= 1f;
	private const float MOVE_SKY_SPEED = 0.1f;
	private const float MOVE_SKY_SPEED_MAX = 0.1f;
	private const float MOVE_SKY_SPEED_MIN = 0.1f;
	private const float MOVE_SKY_SPEED_ADD = 1f;
	private float _skyModeCameraBorder = 50f;
	
	private Vector3 _minSkyPosition = Vector3.zero;
	private Vector3 _maxSkyPosition = Vector3.zero;
	private float _currentMoveSkySpeed;
	protected Vector3 _skyScreenStartPosition = Vector3.zero;

	
	private MRPowerController _powerController;
	protected RunnerInfo _runnerInfo;
	private MonsterLevelInfo _monsterLevelInfo;
	private StaminaBaseInfo _staminaLevelInfo;
	private RunnerActionInfos _actionInfos;
	
	protected bool _isHolding;
	private float _reachTime;
	
	private float _normalSpeed;
	private float _normalAcc;
	
	private float _moveSpeed;
	private const float RATE0_SPEED = 1f;
	private const float RATE2_SPEED = 0.7f;
	private const float RATE3_SPEED = 1.5f;
	private const float RATE0_MOVESPEED = 1f;
	private const float RATE1_MOVESPEED = 0.5f;
	private const float RATE_NOSPEED = 0f;
	private float _talentMoveSpeedRate = 1.0f;
	private float _talentDashSpeedRate = 1.0f;
	
	private const float JUMPNOATTACKTIME = 0.5f;
	private const float JUMPATTACKTIME = 0.8f;
	private const float REJUMPTIME = 0.15f;
	private const float JUMPAVOIDMIN = 0.1f;
	private const float JUMPAVOIDMAX = 1.1f;
	private const float JUMPENDTIME = 0.05f;
	private const float JUMPMOVETIME = 0.6f;
	private float _jumpSpeedRate = 1.0f;
	private float _jumpEndTime = JUMPENDTIME;

	
	private float _recoverSpeedRate = 1.0f;

	
	private float _dashCD;
	
	protected bool _releaseInput = true;
	
	private bool _canMove;
	private bool _canJumpMove;
	
	protected bool _isGiant;
	private MRMonsterProfile _monsterProfile;
	
	private MRPowerupType[] _powerupType;
	private float _intervalDash;
	private int _dashCount;
	private bool _dashCountDown;
	private const float ATTACKFDISTANCE = 5f;
	private const float ATTACKBSPEEDFACTOR = 1.5f;
	private const float ATTACKFSPEEDFACTOR = 1.5f;
	private const float ATTACKBLASTTIME = 0.7f;
	private const float ATTACKB_H_TIME = 2f;
	private const float ATTACKFLASTTIME = 0.7f;
	private const float ATTACKF_H_TIME = 2f;
	private float _attackBDistance = ATTACKFDISTANCE;
	
	
	private bool _isEnergyDash;
	private float _energyDashSpeed = 1.8f;
	private float _energySlowSpeed = 0.75f;
	private float _chargeSpeed = 0.75f;

	private bool _isBreakDash;
	private float _dashTime;
	private const float _collisionFromBackTime = 0.36630002f;
	private const float _collisionFromFrontTime = 0.46620002f;
	private float _dashTimeRate = 1.0f;
	private float _energyRecoverRate = 1.0f;
	
	private int _longPunch;
	private const float HURTWAITTIME = 0.5f;
	private const float STARTHURTTIME = 0.265f;
	private bool _isLongPunch;
	private int _punchAttackRange = 1;
	private int _trackAttackRange = 1;
	private bool _needRevise;
	private MRCounter _counter;
	private bool _oneHitKills;
	private bool _attackBF;
	private float _hurtStayTime;
	public bool runnervacuumed;

	/// <summary>
	/// Unlike the uppercase constants around it, this is a mutable protected field, so a derived
	/// class can assign a different value.
	/// </summary>
	protected float HOLDATTACKTIME = 0.025f;
	protected bool _isHoldAttack;
	protected bool _isAttack;
	/// <summary>
	/// Read externally through HoldAttackTime, which multiplies this by _holdTimeRate rather than
	/// returning it as stored.
	/// </summary>
	protected float _holdAttackTime;

	protected int _extraStrength = 0;
	protected bool _changeStrength;
	protected bool _fullStrength;
	protected int normalStrength = 1;
	protected int _strength = 1;
	/// <summary>
	/// Defaults to 1.0, so HoldAttackTime equals the raw _holdAttackTime until HoldTimeRate is
	/// assigned.
	/// </summary>
	protected float _holdTimeRate = 1.0f;
	protected float _attackAddition = 1.0f;

	protected List<Material> _originalMaterial = new List<Material>();
	protected List<Material> _changeMaterial = new List<Material>();
	
	protected float[] _chargeLevel;
	protected GameObject _skillMagicShield;
	protected SkinnedMeshRenderer _magicShieldRender;
	
	protected Material _holdAttackEffect;
	protected Material _otherAttackEffect;

	protected MRCharacterMaterial _characterMaterial;

	protected bool _coinAttack;
	protected bool _autoSmash;
	protected bool _autoJump;
	protected bool _isAutoJump;
	protected bool _autoPick;
	protected int _autoPickCount;
	private int _pickupRange = 1;
	private List<StageObjectType> _canCatchedPickups = new List<StageObjectType>();

	protected Transform _transform;
	
	protected GameObject _pickupMask;
	protected SkinnedMeshRenderer _pickupmaskRender;
	protected float _pickupEffectTime;
	protected ParticleSystem[] _pickupCoinParticle;
	protected ParticleSystem[] _pickupCoinFlyParticle;
	
	protected GameObject _head;
	private float _heightOnHead = 1f;
	private float _defaultHeadHeight;
	private List<MRHeadStateInfo> _stateOnHeadInfos = new List<MRHeadStateInfo>();
	
	protected GameObject _chargeMask;
	protected SkinnedMeshRenderer _chargemaskRender;
	
	/// <summary>
	/// Keyed by string. Lookups with a key that was never added throw KeyNotFoundException through
	/// the indexer, so TryGetValue or ContainsKey is needed for optional entries.
	/// </summary>
	protected Dictionary<string, MRMeshRenderEffect> _meshRenderEffectGroup = new Dictionary<string, MRMeshRenderEffect>();
	protected MRMeshRenderEffect _chargeRenderEffect = new MRMeshRenderEffect();
	protected MRMeshRenderEffect _pickupRenderEffect = new MRMeshRenderEffect();

	private Color _defaultColor;

	/// <summary>
	/// These two public floats are serialized by Unity, so values on the component in the Inspector
	/// override the 0.5 initializers.
	/// </summary>
	public float fadeOutEffectDelayTime = 0.5f;
	public float fadeOutAnimationDelayTime = 0.5f;

	private float _endRunTime = 5.0f;
	private float _runOutSpeed = 0.2f;

	private bool _isRelayBaton;
	private float _relayBatonTime;
	private const float RELAYBATONTIME = 3.0f;
	private bool _needRelayBaton;
	
	private bool _isDropFromTop;
	private float _dropFromTopTime;
	private const float DROPFROMTOPTIME = 1f;
	
	private bool _runOutAndChange;
	private float _runOutChangeTime;
	private const float RUNOUTCHANGETIME = 1.5f;
	
	private bool _isSpeedUpDropDown;
	protected bool _isAddExtraStrength;
	private Vector3 _oldPosition;
	private Quaternion _oldRotation;
	

	private int _randomSkillIndex;
	private List<int> _randomSkillIndexList = new List<int>();
	protected bool _useChargeLogic;
	private GameObject _transformEquip;

	private AnimationEventManager _animationEventMgr;
	private ParticleSystem[] fallParticles;	
	private Vector3 _offsetMonsterPos = new Vector3(0f,0f,0f);
	public Vector3 _offsetFinger = new Vector3(0f, 3f, 0f);
	private Vector3 _monsterJumpToTarget;
	
	private bool _jumpToBird;
	private bool _isJumpDown;
	private bool _isJumpFromBird;
	private bool _isStillJumpDown;
	/// <summary>
	/// The jump-to-bird and fly tuning values below are public and serialized, so each can be tuned
	/// per component in the Inspector and the initializers are only defaults.
	/// </summary>
	public float _jumpToBirdDuration = 0.35f;
	public float _jumpFromBirdDuration = 0.15f;
	public float _jumpUpHeight = 2.0f;
	public float _jumpDownHeight = 5.0f;
	public float _jumpDownLength = 5.0f;
	public float _offsetDistance = 0.1f;
	public float _offsetDown = 2f;
	public float _birdFlySpeed = 2.0f;
	public Vector3 _offsetSpine = new Vector3(0,0.5f,0);
	private MRRunner _birdRunner;
	private MRNPCControllerBase _birdController;
	private bool _flyWithBird;
	protected List<MRNPCControllerBase> _followNPCControllers = new List<MRNPCControllerBase>();

	private MRWarningTip _warningTip;
	private SkillManager _skillMgr;

    public MRHurdleController _hurdleController;

	private float _hurtPreTimeLeft;
	
	private MRRunnerState _hurtLevel = MRRunnerState.RS_Count;
	private MRRunner _hurtFrom;
	private MRRunnerController _hurtingController;

	private float _stateDuration;
	private MRRunnerState _nextState;
	private MRMikaPPController _ppController;
	

	protected MRDashController _dashController;
	
	private GameObject likerunner;
	private MRRunnerModelInfo _runnerModelInfo;
	private UnityEngine.GameObject fallEffect;

	private MRRunnerStateChangedEventHandler lm;
	/// <summary>
	/// Static, so one callback is shared by every runner controller instance rather than held per
	/// runner.
	/// </summary>
	private static TimerEventCallback _timerEventCallback;
	private float HoldSkillTime = 0.5f;
	/// <summary>
	/// Static as well: assigning it changes the rate for all runner controllers at once, while
	/// HoldSkillTime just above stays per instance.
	/// </summary>
	private static float HoldSkillRate = 0.8f;
	private float ChargeSkillTime = 10.0f;
	/// <summary>
	/// None is the first member and so the enum's default value, which is why _chargeSkillState
	/// starts as None without an initializer.
	/// </summary>
	public enum ChargeSkillState
	{
		None,
		Charge,
		Full,
		Cast
	}


	protected ChargeSkillState _chargeSkillState;
	protected MRRunnerFX.SkillRing _skillRing;
	protected bool _isChargeSkill;

	private float _curChargeTime;
	private Ray clickMonsterRay;
	private RaycastHit clickMonsterHit; 
	
	/// <summary>
	/// The event is backed by a private delegate field. Handlers added here are invoked only where
	/// that field is raised (ChangeState), and they receive the runner and its old and new state.
	/// </summary>
	public event MRRunnerStateChangedEventHandler StateChanged {add    { lm += value; } remove { lm -= value; }}
	
	public int ID {set{_ID = value;} get{return _ID;}}
	public GameObject AllCrlObj {get{return _allCrlObj;}}
	public Transform Trans {get{return _transform;}}
	/// <summary>
	/// Getter requires _scene and its CurrentLevel to be set, since both are dereferenced on every
	/// read.
	/// </summary>
	public int HPMax
	{
		get
		{
			// In Special mode the stored maximum is scaled and then truncated toward zero by the
			// int cast. For example, _maxHP 100 with HealthIncrement 1.5 gives 150, and _maxHP 75
			// with 1.25 gives 93.75, read as 93.
			if(_scene.CurrentLevel.Mode == MRMode.Special)
			{
				return (int)(_maxHP * _scene.SpecialData.MonsterData.HealthIncrement);
			}

			return _maxHP;
		}

		// Stores the value as given, so in Special mode reading HPMax right after setting it can
		// return a different, scaled number.
		set{_maxHP = value;}
	}
	public bool IsGiant{get{return _isGiant;}}
	public float AttackAddition {get{return _attackAddition;}}
	public int ExtraStrength {set{_extraStrength = value;}}
	public float RunnerMoveSpeed{get{return _moveSpeed;}}
	public SkillManager SkillMgr {get { return _skillMgr; } }
	public bool isRender { get { return _isRender; } }
	public int SpeedUpTimes {get{return _speedupTimes;}}
	public bool IsHurted {get{return _hurted;}}
	public float HurtNormalReduceTime {set{_hurtNormalTimeValue = value;}}
	public bool ISHOLD{get{return _isHolding;}}
	public bool IsHoldAttack{get{return _isHoldAttack;}}
	public bool ReleaseInput {get{return _releaseInput;}}
	public bool IsChargeSkill{get{return _isChargeSkill;}}
	public bool CanMove{get{return _canMove;}}
	
	public float HurtStayTime {get{return _hurtStayTime;} set{_hurtStayTime = value;}}
	public float DashCD {get{return _dashCD;}}
	public bool AttackBF {get{return _attackBF;}}
	
	public MRRunner Runner {get{return _runner;}}
	/// <summary>
	/// Always returns the first Animator in _animators. Others in the list are not reached through
	/// this property.
	/// </summary>
	public Animator RunnerAnimator {get{return _animators[0];}}
	public float AniSpeed {get{return _aniSpeed;}}
	public float DashTime {get{return _dashTime;} set{_dashTime = value;}}
	public float EnergyDashSpeed {get {return _energyDashSpeed;}}
	public float EnergySlowSpeed {get {return _energySlowSpeed;}}
	public bool IsEnergyDash {get{return _isEnergyDash;}}
	public bool IsBreakDash {get{return _isBreakDash;} set{_isBreakDash = value;}}
	public float DashTimeRate {get{return _dashTimeRate;} set{_dashTimeRate = value;}}
	
	public bool IsRecover { get { return _isRecover; } set { _isRecover = value; } }
	public bool IsHurtedRecover { get { return _ishurtedRecover; } set { _ishurtedRecover = value; } }
	public bool IsGhost { get { return _isGhost; } set { _isGhost = value; } }
	public float RecoverTime {get{return _recoverTime;} set{_recoverTime = value;}}
	public float ReachTime { get{ return _reachTime; } set{ _reachTime = value; } }
	
	public float JumpSpeedRate {get{return _jumpSpeedRate;} set{_jumpSpeedRate = value;}}
	public float RecoverSpeedRate {get{return _recoverSpeedRate;} set{_recoverSpeedRate = value;}}
	
	public MRRunnerState State { get { return _state; } set { _state = value; } }
	public RunnerInfo Info { get { return _runnerInfo; } set { _runnerInfo = value; } }
	public float TimeFlag {get{return _timeFlag;} set{_timeFlag = value;}}
	public float LevelSpeedRate {get{return _levelSpeedRate;} set{_levelSpeedRate = value;}}
	public MRRunnerFX RunnerFX { get { return _runnerFX; } }
	
	/// <summary>
	/// Scaled on every read. For example, a base of 0.5 with HoldTimeRate set to 1.6 reads as 0.8.
	/// </summary>
	public float HoldAttackTime{ get{ return _holdAttackTime * _holdTimeRate; } }
	/// <summary>
	/// These three instance properties only expose the constants below, which rise from 0.33 to
	/// 0.80 to 1.50 and do not change per runner.
	/// </summary>
	public float ChargeTime_Step_1{ get{ return ChargeTime1; } }
	public float ChargeTime_Step_2{ get{ return ChargeTime2; } }
	public float ChargeTime_Step_3{ get{ return ChargeTime3; } }

	private const float ChargeTime1 = 0.33f;
	private const float ChargeTime2 = 0.80f;
	private const float ChargeTime3 = 1.50f;

	public float HoldTimeRate{ set{ _holdTimeRate = value; } }
	
	/// <summary>
	/// Auto-properties with no initializer, so every Disable flag starts false until something sets
	/// it.
	/// </summary>
	public bool DisableBargeLeft { get; set; }
	public bool DisableBargeRight { get; set; }
	public bool DisableBargeFront { get; set; }
	public bool DisableBargeBack { get; set; }
	public bool DisableMoveLeft { get; set; }
	public bool DisableMoveRight { get; set; }
	public bool DisableCharegeAttack { get; set; }
	public bool StartAffect { get { return _startAffect; } }
	/// <summary>
	/// Returns the same _skillMgr field as SkillMgr above. The two differ only in capitalization.
	/// </summary>
	public SkillManager skillMgr { get { return this._skillMgr; } }
	public int hurtedTime { get { return _hurtedTime; } set { _hurtedTime = value; } }
	public int clearHurdleNum { get { return _clearHurdleNum; } 
		set {
			// Only a positive difference is reported. Going from 5 to 8 calls SaveHurdleNum(3),
			// while going from 8 to 6 reports nothing and still stores 6. _counter must be set
			// before any increase is assigned.
			if(value - _clearHurdleNum > 0)
			{
				_counter.SaveHurdleNum( value - _clearHurdleNum );
			}
			_clearHurdleNum = value;
		} }
	public float AttackBDistance {get{return _attackBDistance;} set{_attackBDistance = value;}}

	public int LongPunch {get{return _longPunch;} set{_longPunch = value;}}
	public bool IsLongPunch {get{return _isLongPunch;} set{_isLongPunch = value;}}
	public int IsHitDefence {get{return _isHitDefence;} set{_isHitDefence = value;}}
	public bool IsDefence {get{return _isDefence;}}
	/// <summary>
	/// Write-only from outside. The rate it sets has no getter here.
	/// </summary>
	public int HitDefenceRate {set{_hitDefenceRate = value;}}
	public int HitShield {get{return _hitShield;} set{_hitShield = value;}}
	public int UndeadRate {set{_unDeadRate = value;}}
	public int CoinAdditionRate {set{_coinAdditionRate = value;}}
	public int DropRandomItemRate {set{_dropRandomItemRate = value;}}
	public int ComboAddition {get {return _comboAddition;} set{_comboAddition = value;}}
	public int ExtraAddition {get {return _extraAddition;} set{_extraAddition = value;}}
	public float ExtraExp {get{return _extraExp;} set{_extraExp = value;}}

	public int Strength{get{return _strength;}}
	
	public bool IsAttack {set{_isAttack = value;}}
	public bool ChangeStrength {get{return _changeStrength;} set{_changeStrength = value;}}
	public bool FullStrength {get{return _fullStrength;} set{_fullStrength = value;}}

	public GameObject RotateObj{get{return _rotateObj;}}
	public bool IsForward{get {return _isForward;}}

	/// <summary>
	/// Hands back the head GameObject itself rather than a Transform, so callers reach position
	/// data through its transform.
	/// </summary>
	public GameObject HeadTransform 
	{
		get{return _head;}
	}

	/// <summary>
	/// Defaults to 1 and is read-only here, so any change to it has to come from inside the class.
	/// </summary>
	public float HeightOnHead {get{return _heightOnHead;}}
	public bool IsAddExtraStrength {
		get{ return _isAddExtraStrength;}
		set{ _isAddExtraStrength = value;}
	}

	public MRRunnerModelInfo RunnerModelInfo
	{
		get
		{
			return _runnerModelInfo;
		}

		set
		{
			_runnerModelInfo = value;
		}
	}


	public bool NeedRelayBaton
	{
		get
		{
			return _needRelayBaton;
		}

		set
		{
			_needRelayBaton = value;
		}
	}

	/// <summary>
	/// Returns the live list, not a copy, so callers that add or remove entries change the runner's
	/// own state.
	/// </summary>
	public List<MRHeadStateInfo> StateOnHeadInfos {get{return _stateOnHeadInfos;}}
	
	private Vector2 _ringMeshVec = Vector2.zero;
	/// <summary>
	/// The maximum starts at one on both axes, while the mesh and cast vectors start at zero.
	/// </summary>
	private Vector2 _ringCastVecMax = new Vector2(1f, 1f);
	private Vector2 _ringCastVec = Vector2.zero;
	
	/// <summary>
	/// Read-only here. Outside code can see the run-out-and-change flag but cannot set it.
	/// </summary>
	public bool RunOutAndChange
	{
		get
		{
			return _runOutAndChange;
		}
	}

	/// <summary>
	/// Starts at 1 and has no setter, so the range can only be changed from inside the class.
	/// </summary>
	public int PickupRange
	{ 
		get
		{
			return  _pickupRange;
		}
	}

	public bool IsCoinAttack
	{
		get
		{
			return _coinAttack;
		}
	}

	public bool AutoSmash
	{
		get
		{
			return _autoSmash;
		}
		set
		{
			_autoSmash = value;
		}
	}

	public bool AutoJump
	{
		get
		{
			return _autoJump;
		}
		set
		{
			_autoJump = value;
		}
	}
	
	public bool AutoPick
	{
		get
		{
			return _autoPick;
		}
		set
		{
			_autoPick = value;
		}
	}
	
	public int AutoPickCount
	{
		get
		{
			return _autoPickCount;
		}
		set
		{
			_autoPickCount = value;
		}
	}

	/// <summary>
	/// Defaults to 1.0, and TalentDashSpeedRate below does the same. Both hold whatever value is
	/// assigned, with no range check.
	/// </summary>
	public float TalentMoveSpeedRate
	{
		get
		{
			return _talentMoveSpeedRate;
		}
		set
		{
			_talentMoveSpeedRate = value;
		}
	}
	
	public float TalentDashSpeedRate
	{
		get
		{
			return _talentDashSpeedRate;
		}
		set
		{
			_talentDashSpeedRate = value;
		}
	}
	
	/// <summary>
	/// Defaults to 1.0 like the other rates and is stored unchecked, so a zero or negative value is
	/// kept as given.
	/// </summary>
	public float EnergyRecoverRate
	{
		get
		{
			return _energyRecoverRate;
		}
		set
		{
			_energyRecoverRate = value;
		}
	}
}
