/*
 * Moves one runner along a track spline each frame: forward speed with acceleration and clamping,
 * sideways lane changes, fixed-length step moves, and crossing behaviour for some NPC types.
 * MRStart must run before anything else, because it caches the scene and builds the MRMoveUtility
 * objects that every movement method writes through. Each ApplySpeed call computes a forward
 * length from speed, affectors and rates, then advances along TrackLine, either directly or
 * through npcSpeedMode. For the main runner it then notifies camera, boss-battle and hand hooks,
 * adds the length to Distance, and calls applyMove to continue any pending lane change. A lane
 * change starts in Move, is eased in applyMove, and completes in MoveInTrackLine, which swaps
 * TrackLine and raises laneChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MRRunner : MonoBehaviour
{
    //当前速度
    private float _maxSpeed;
    private float _minSpeed;
    /// <summary>
    /// Forward speed in units per second, before any multipliers. Crossing NPCs also scale their
    /// own value by 0.01 and use it as a per-frame sideways step.
    /// </summary>
    public float _speed = 0f;
    /// <summary>
    /// Added only to the cap in ApplySpeed, so it raises the reachable top speed without changing
    /// MaxSpeed or the ForwardLength cap.
    /// </summary>
    private float _specialModeSpeed = 0f;
    /// <summary>
    /// Sideways speed as passed to Move, before rateMoveSpeed scaling. applyMove uses it as the
    /// reference for its easing threshold and deceleration.
    /// </summary>
    private float _normalMoveSpeed;
    //横移速度
    private float _moveSpeed = 0f;
    /// <summary>
    /// Direction of the pending lane change. GetMoveFromCenter subtracts the change's progress when
    /// this is true and adds it otherwise.
    /// </summary>
    private bool _moveToLeft = false;

    //仅用于Step Mode
    private Quaternion _rotation = Quaternion.identity;
    /// <summary>
    /// Compared against _npcController.waitTime in CrossLine. While waitTime is at or above this
    /// value, the crossing step is re-set at the start of the sprint.
    /// </summary>
    private const float SPRINTTIMEMAX = 0.5f;
    private const float SPRINTTIMEHALF = 0.3f;
    private const float SPRINTTIMEEND = 0.1f;
    /// <summary>
    /// In ForwardInLine and ForwardInTrackLine this times deltaTime is the Slerp fraction: 5 × 0.02
    /// turns 0.1 of the remaining angle per frame. In GetForWardPosi it is a maximum number of
    /// degrees per frame for RotateTowards.
    /// </summary>
    private const float ROTATION_STEP_ANGLE = 5;
    private MRScene _scene;
    private LevelInfo level;
    private MRMode mode;
    private bool _isFinish = false;

    /// <summary>
    /// 真人模式下用于自动吸金币
    /// </summary>
    private Bounds _coinCatcherBounds;//为跑步者添加吸符范围的索引
    /// <summary>
    /// 增加自动吸取的长宽高值
    /// </summary>
    private Bounds _autoPickBounds;

    //加速度
    private float _acc;
    /// <summary>
    /// When non-null, the runner is treated as an NPC: ApplySpeed routes movement through
    /// npcSpeedMode, and MRStart uses its trackId as the starting lane.
    /// </summary>
    private MRNPCControllerBase _npcController;
    //主跑者
    private MRRunner _mainRunner;
    //横移长度
    private float _moveLengthLeft;
    /// <summary>
    /// Total sideways length of the current lane change. _moveLengthLeft counts down from it to 0
    /// in applyMove.
    /// </summary>
    private float _moveLength = 0f;
    /// <summary>
    /// Per-frame displacement of a crossing NPC: x is sideways, y is the downward drop in
    /// actionMode 2, and z is forward in actionMode 0.
    /// </summary>
    private Vector3 _crossMoveLength = Vector3.zero;
    //运动工具
    private MRMoveUtility _moveUtility;
    /// <summary>
    /// Second utility, driving _npcController.MoveInLine. It is only created when that object
    /// exists, and it is used by actionModes 1 and 2.
    /// </summary>
    private MRMoveUtility _moveUtilityFlyFish;
    //跑道
    private MRTrackLine _trackLine;
    //移动到的跑道
    private MRTrackLine _moveToLine;
    //跑者模型
    private SkinnedMeshRenderer _render;
    /// <summary>
    /// Fallback for RunnerBounds when no child SkinnedMeshRenderer has a non-zero size on all three
    /// axes.
    /// </summary>
    private BoxCollider box;
    //跑动距离
    private float _distance;
    /// <summary>
    /// Offset added to the centre object's position in CenterPos. It is not added when an Equipment
    /// hip transform is used.
    /// </summary>
    private Vector3 _centerVec = new Vector3(0f, 1.5f, 0);
    //用于确定位置的物体是否为自己
    private bool _useCenter = true;
    //如果不是的话，就是主角
    private GameObject _otherCenter;

    /// <summary>
    /// Baseline step speed. _stepDistance is reset to rateMoveSpeed × this value, so with a rate of
    /// 1 a step advances 25 units per second.
    /// </summary>
    private float _normalStepDistance = 25f;
    private float _stepDistance = 25f;
    /// <summary>
    /// Step state read by MoveDistance: 0 is none, 1 steps forward, 2 steps back, -2 walks back
    /// until _totalDistance returns to 0.
    /// </summary>
    private int _stepMode = 0;
    /// <summary>
    /// Length of one step in MoveDistance. It is also the threshold ResetCross compares against the
    /// main runner's _totalDistance.
    /// </summary>
    public float MaxMoveDistance = 2.5f;
    /// <summary>
    /// Progress inside the current step. It is set back to 0 when the step completes.
    /// </summary>
    private float moveDistance = 0f;
    /// <summary>
    /// Net offset built up by steps: positive after forward steps, negative after back steps.
    /// ResetCross reads the main runner's value.
    /// </summary>
    public float _totalDistance = 0f;
    /// <summary>
    /// Net count of completed steps, +1 per forward step and -1 per back step. Mode -2 uses its
    /// sign to choose a direction.
    /// </summary>
    private int _stepCount = 0;
    //加速影响
    private float _speedAffector = 1f;
    /// <summary>
    /// Extra multiplier on the forward length in ApplySpeed and npcSpeedMode, but not in
    /// ForwardLength.
    /// </summary>
    private float _rateSpeed = 1f;
    /// <summary>
    /// Scales sideways speed in Move and the step speed in Reset, NormalDistance and MoveDistance
    /// mode -2.
    /// </summary>
    private float _rateMoveSpeed = 1f;
    private MRBossBattle _bossBattle = null;
    /// <summary>
    /// Invoked with each frame's forward length, and only for the MainRunner-tagged runner.
    /// </summary>
    public HandForwardInLine handForwardInLine;

    //是否可以被攻击
    private bool _canBeAttacked=true;
    public bool CanBeAttacked
    {
        get { return _canBeAttacked; }
        set { _canBeAttacked = value; }
    }
    //横行时的长宽高
    private Bounds _bodyBounds;

    /// <summary>
    /// Only the size of this and the other Bounds fields is used; the getters always place the box
    /// at CenterPos or transform.position.
    /// </summary>
    private Bounds _hitBounds;

    /// <summary>
    /// Serialized, so its size can come from the inspector. GiantRunner overwrites the size at
    /// runtime.
    /// </summary>
    [SerializeField]
    private Bounds _pickupBounds;

    private Bounds _triggerBounds;


    #region 巨人
    //正常情况下的大小
    private Vector3 _normalSize;
    //巨人状态下的大小
    private Vector3 _giantSize;
    #endregion
    //主角的模型
    private GameObject _logicRunnerMain;
    private Bounds _logicBounds;

    /// <summary>
    /// Adds up the movelength arguments passed to MoveInTrackLine and goes back to 0 once it
    /// reaches _moveLength.
    /// </summary>
    private float _totalMoveLength;
    /// <summary>
    /// When true, ApplySpeed returns at once, so neither forward distance nor a pending lane change
    /// advances that frame.
    /// </summary>
    public bool _stop;
    private MRRunnerEquipment _equipment;
    /// <summary>
    /// Set before the child search, so Equipment searches only once; a missing component is not
    /// looked up again on later reads.
    /// </summary>
    private bool _equip;

    /// <summary>
    /// Scales forward length: 0.85 in a tutorial cutscene, 0.92 in a normal-mode tutorial race, and
    /// 1 otherwise.
    /// </summary>
    private float _tutorialSpeed=1f;

    public MRRunnerEquipment Equipment
    {
        get
        {
            // Lazy lookup: only the first read with no component assigned searches the children.
            if (_equipment == null && !_equip)
            {
                _equip = true;
                _equipment = gameObject.GetComponentInChildren<MRRunnerEquipment>();
            }
            return _equipment;
        }
        set { _equipment = value; }
    }

    public MRMoveUtility MoveUtility
    {
        get { return _moveUtility; }
        set { _moveUtility = value; }
    }

    public MRMoveUtility MoveUtilityFlyFish
    {
        get { return _moveUtilityFlyFish; }
    }

    public MRMoveLogic MoveLogic
    {
        get { return _moveUtility.moveLogic; }
        set { _moveUtility.moveLogic = value; }
    }

    public float Distance
    {
        get { return _distance; }
    }

    public float SpeedAffector
    {
        get { return _speedAffector; }
        set { _speedAffector = value; }
    }
    public float SpecialModeSpeed
    {
        get { return _specialModeSpeed; }
        set { _specialModeSpeed = value; }
    }

    public MRTrackLine TrackLine
    {
        get { return _trackLine; }
        // Besides storing the lane, the setter copies its StartPoint into both utilities'
        // startPosition. ForwardInLine and GetForWardPosi add that offset to spline positions.
        set
        {
            _trackLine = value;
            if (_moveUtility != null)
                _moveUtility.startPosition = _trackLine.StartPoint;
            if (_moveUtilityFlyFish != null)
                _moveUtilityFlyFish.startPosition = _trackLine.StartPoint;
        }
    }

    public MRTrackLine MoveToTrackLine
    {
        get { return _moveToLine; }
    }

    public bool UseCenter
    {
        get
        {
            return _useCenter;
        }
        set 
        {
            _useCenter = value;
        }
    }

    /// <summary>
    /// Checked in order: the Equipment hip position, then OtherCenter plus _centerVec when
    /// UseCenter is false, then this transform plus _centerVec.
    /// </summary>
    public Vector3 CenterPos
    {
        get
        {
            if (Equipment != null)
            {
                return Equipment._hipcrl.transform.position;
            }
            if (!_useCenter)
            {
                return _otherCenter.transform.position + _centerVec;
            }
            else
            {
                return transform.position + _centerVec;
            }
        }
    }

    /// <summary>
    /// Unlike CenterPos, this ignores Equipment and returns only OtherCenter or this transform.
    /// </summary>
    public Transform CenterTransform
    {
        get
        {
            if (!_useCenter)
            {
                return _otherCenter.transform;
            }
            else
            {
                return transform;
            }
        }
    }

    public Vector3 CenterVector
    {
        get
        {
            return _centerVec;
        }
        set
        {
            _centerVec = value;
        }
    }
	
    public GameObject OtherCenter
    {
        get
        {
            return _otherCenter;
        }
        set
        {
            _otherCenter = value;
        }
    }

    /// <summary>
    /// Scratch values for the Bounds getters. Bounds is a struct, so each getter returns a copy and
    /// callers cannot change these fields through it.
    /// </summary>
    private Bounds _tempBodyBound = new Bounds();
    private Bounds _tempHitBounds = new Bounds();
    private Bounds _tempPickupBounds = new Bounds();
    private Bounds _tempTriggerBounds = new Bounds();
    private Bounds _tempRunnerBounds = new Bounds();

    /// <summary>
    /// The set value supplies only the size. The getter always recentres it on the current
    /// CenterPos, so a centre given on set is discarded.
    /// </summary>
    public Bounds bodyBounds
    {
        get
        {
            _tempBodyBound.center = CenterPos;
            _tempBodyBound.size = _bodyBounds.size;
            return _tempBodyBound;
        }
        set
        {
            _bodyBounds = value;
        }
    }

    public Bounds hitBounds
    {
        get
        {
            _tempHitBounds.center = CenterPos;
            _tempHitBounds.size = _hitBounds.size;
            return _tempHitBounds;
        }
        set
        {
            _hitBounds = value;
        }
    }

    public Bounds pickupBounds
    {
        get
        {
            _tempPickupBounds.center = CenterPos;
            _tempPickupBounds.size = _pickupBounds.size;
            return _tempPickupBounds;
        }
        set
        {
            _pickupBounds = value;
        }
    }

    public Vector3 NormalSize
    {
        set
        {
            _normalSize = value;
        }
    }

    public Vector3 GiantSize
    {
        set
        {
            _giantSize = value;
        }
    }

    /// <summary>
    /// Centred on transform.position rather than CenterPos, unlike body, hit and pickup bounds.
    /// </summary>
    public Bounds triggerBounds
    {
        get
        {
            _tempTriggerBounds.center = transform.position;
            _tempTriggerBounds.size = _triggerBounds.size;
            return _tempTriggerBounds;
        }
        set
        {
            _triggerBounds = value;
        }
    }

    public MRRunnerType runnerType;

    /// <summary>
    /// Uses the first child SkinnedMeshRenderer whose bounds are non-zero on all three axes, cached
    /// in _render. If none qualifies, it uses the child BoxCollider's size centred on this
    /// transform.
    /// </summary>
    public Bounds RunnerBounds
    {
        get
        {
            if (_render == null)
            {
                SkinnedMeshRenderer[] rs = GetComponentsInChildren<SkinnedMeshRenderer>();

                foreach (SkinnedMeshRenderer rr in rs)
                {
                    // A renderer whose bounds are flat on any axis is skipped, because it cannot
                    // give a usable volume.
                    if (rr.bounds.size.x != 0
                        && rr.bounds.size.y != 0
                        && rr.bounds.size.z != 0)
                    {
                        _render = rr;
                        break;
                    }
                }
            }
            if (_render == null)
            {
                if (box == null)
                {
                    box = GetComponentInChildren<BoxCollider>();
                }
                _tempRunnerBounds.center = transform.position;
                _tempRunnerBounds.size = box.bounds.size;
                return _tempRunnerBounds;
            }
            else
            {
                return _render.bounds;
            }
        }
    }

	/// <summary>
	/// Backing delegate for the laneChanged event accessors; LaneChanged invokes it.
	/// </summary>
	private MRLaneChangedEventHandler ll = null;

    public event MRLaneChangedEventHandler laneChanged
    {
        add
        {
            ll += value;
        }
        remove
        {
            ll -= value;
        }
    }

    public Bounds CoinCatcherBounds
    {
        get
        {
            return _coinCatcherBounds;
        }
        set
        {
            _coinCatcherBounds = value;
        }
    }

    public Bounds AutoPickBounds
    {
        get
        {
            return _autoPickBounds;
        }
        set
        {
            _autoPickBounds = value;
        }
    }

    private bool _isDead = false;

    public bool IsDead
    {
        get { return _isDead; }
        set { _isDead = value; }
    }

    public int StepMode
    {
        get { return _stepMode; }
        set { _stepMode = value; }
    }


    public int StepCount
    {
        get { return _stepCount; }
    }

    public float StepDistance
    {
        get { return _stepDistance; }
        set { _stepDistance = value; }
    }

    /// <summary>
    /// Step speed a runner would get from Reset with the current rateMoveSpeed, e.g. 1.2 × 25 = 30.
    /// </summary>
    public float NormalDistance
    {
        get { return rateMoveSpeed * _normalStepDistance; }
    }

    /// <summary>
    /// Draws hit (yellow), pickup (blue) and body (green) boxes at CenterPos in the Unity editor's
    /// scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(CenterPos, _hitBounds.size);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(CenterPos, _pickupBounds.size);
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(CenterPos, _bodyBounds.size);
    }

    /// <summary>
    /// Repeats the renderer pick used by RunnerBounds. _render is not cleared first, so if no child
    /// qualifies the previously cached renderer stays.
    /// </summary>
    public void ReselectBounds()
    {
        SkinnedMeshRenderer[] rs = GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (SkinnedMeshRenderer rr in rs)
        {
            if (rr.bounds.size.x != 0
                && rr.bounds.size.y != 0
                && rr.bounds.size.z != 0)
            {
                _render = rr;
                break;
            }
        }
    }

    /// <summary>
    /// Must run before ApplySpeed, Reset or any ForwardIn call, because it creates _moveUtility and
    /// caches _scene, which those methods dereference.
    /// </summary>
    public void MRStart(MRScene scene)
    {
        _scene = scene;
        LevelInfo level=scene.CurrentLevel;
        MRMode mode = level.Mode;
        // Only the tutorial cases change _tutorialSpeed; every other mode leaves the initial 1.
        if (mode == MRMode.TutorialCutscene)
        {
            _tutorialSpeed = 0.85f;
        }
        else if (mode == MRMode.Normal)
        {
            if (level.RaceType == MRGamePlayType.Tutorial)
            {
                _tutorialSpeed = 0.92f;
            }
        }
        _npcController = gameObject.GetComponent<MRNPCControllerBase>();
        MRRunnerController cl = gameObject.GetComponent<MRRunnerController>();
        if (_npcController != null)
        {
            // NPCs start on their controller's trackId; any other runner starts on lane 2. Both
            // start with a zero position offset.
            _moveUtility = new MRMoveUtility(transform, Vector3.zero, _npcController.trackId);
        }
        else
        {
            _moveUtility = new MRMoveUtility(transform, Vector3.zero, 2);
        }
        if ((_npcController != null) && (_npcController.MoveInLine != null))
        {
            // The fly-fish utility drives MoveInLine's transform rather than this runner's, and
            // always uses lane 2.
            _moveUtilityFlyFish = new MRMoveUtility(_npcController.MoveInLine.transform, Vector3.zero, 2);
        }

        // Same first non-flat renderer pick as RunnerBounds, done up front so the first bounds
        // read does not search.
        SkinnedMeshRenderer[] rs = GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (SkinnedMeshRenderer rr in rs)
        {
            if (rr.bounds.size.x != 0
                && rr.bounds.size.y != 0
                && rr.bounds.size.z != 0)
            {
                _render = rr;
                break;
            }
        }
    }

    public float MoveLengthLeft
    {
        get { return _moveLengthLeft; }
    }

    public float MoveSpeed
    {
        get { return _moveSpeed; }
        private set { _moveSpeed = value; }
    }

    /// <summary>
    /// 获取跑者距离跑道中心线的长度
    /// 左侧为负，右侧为正
    /// </summary>
    /// <returns></returns>
    public float GetMoveFromCenter()
    {
        // Returns 0 until MRStart has set _scene and a lane has been assigned.
        if (_scene == null || TrackLine == null)
        {
            return 0;
        }
        float offset = _scene.GetOffsetFromCenter(TrackLine);
        // During a lane change, progress so far is _moveLength - _moveLengthLeft: a change of 2 to
        // the right with 0.5 left adds 1.5 to the lane's offset.
        if (_moveToLine != null)
        {
            if (_moveToLeft)
            {
                offset -= (_moveLength - _moveLengthLeft);
            }
            else
            {
                offset += (_moveLength - _moveLengthLeft);
            }
        }
        return offset;
    }

	/// <summary>
	/// Starts a lane change of the given length. Reset calls Move(null, 0, 0, false) to clear one,
	/// because applyMove does nothing while the sideways speed is 0.
	/// </summary>
	public void Move(MRTrackLine targetLine, float moveSpeed, float length, bool toLeft)
	{
	    // Only the main runner during a race tells its controller the sideways rate. applyMove
	    // sends 1 when the change finishes.
	    if (MRScene.Instance != null && MRScene.Instance.State == MRRaceState.InRace && gameObject.tag == "MainRunner")
	    {
	        MRScene.Instance.GetMainRunnerController().MoveSpeed(rateMoveSpeed);
            
	    }
		_normalMoveSpeed = moveSpeed;
        // Scaled speed, e.g. moveSpeed 10 with rateMoveSpeed 1.5 gives 15. _normalMoveSpeed keeps
        // the unscaled value for applyMove's threshold.
        _moveSpeed = rateMoveSpeed * _normalMoveSpeed;
		_moveLength = length;
		_moveLengthLeft = length;
		_moveToLeft = toLeft;
		_moveToLine = targetLine;
	}

    public float rateSpeed
    {
        get { return _rateSpeed; }
        set { _rateSpeed = value; }
    }
    /// <summary>
    /// Multiplies sideways speed in Move and the step speed in Reset, NormalDistance and
    /// MoveDistance.
    /// </summary>
    public float rateMoveSpeed
    {
        get { return _rateMoveSpeed; }
        set { _rateMoveSpeed = value; }
    }

    /// <summary>
    /// 当前速度
    /// </summary>
	public float Speed
	{
		get { return _speed; }
		set 
        {
            // Assigning outside the range widens it instead of clamping. With min 5 and max 10,
            // setting 12 makes the max 12. Only one side can change per assignment.
            _speed = value;
            if (_speed < _minSpeed)
            {
                _minSpeed = _speed;
            }
            else if (_speed > _maxSpeed)
            {
                _maxSpeed = _speed;
            }
        }
	}

    /// <summary>
    /// 最高速度
    /// </summary>
    public float MaxSpeed
	{
		get{return _maxSpeed;}
		set{_maxSpeed = value;}
	}

    /// <summary>
    /// 最低速度
    /// </summary>
    public float MinSpeed
	{
		get{return _minSpeed;}
		set{_minSpeed = value;}
	}

    /// <summary>
    /// 加速度
    /// </summary>
	public float Acceleration
	{
		get{return _acc;}
		set{_acc = value;}
	}

    /// <summary>
    /// 旋转信息
    /// </summary>
	public Quaternion Rotation
	{
		get{return _rotation;}
		set{_rotation = value;}
	}

    /// <summary>
    /// 跑者是否到达终点
    /// </summary>
    public bool IsFinish
    {
        get { return _isFinish; }
        set { _isFinish = value; }
    }

	/// <summary>
	/// 根据当前速度和偏移时间获取向前移动的长度
	/// </summary>
	public float ForwardLength
	{
		// Reading this advances _speed by acceleration, so each read in a frame accelerates again.
		// It caps at _maxSpeed without _specialModeSpeed and skips the rate and tutorial factors
		// used by ApplySpeed.
		get
		{

			// Speed accelerates only while below the cap and decelerates only while above the
			// floor; the clamp then trims any overshoot. Speed 9.9, max 10, acc 20, dt 0.02 gives
			// 10.3, clamped to 10.
			if(_acc >= 0 && _speed < _maxSpeed
			   || _acc <= 0 && _speed > _minSpeed)
			{
				_speed += _acc * Time.deltaTime;
			}
			_speed = Mathf.Clamp(_speed, _minSpeed, _maxSpeed);
			return _speed * SpeedAffector * Time.deltaTime;
        }
	}

    /// <summary>
    /// Searches every controller in the scene on each call and returns null if none owns this
    /// runner. ApplySpeed may call it several times in one frame.
    /// </summary>
    public MRRunnerController GetController()
    {
        MRRunnerController[] ms = MRScene.Instance.GetRunnerControllers();
        foreach (MRRunnerController m in ms)
        {
            if (m.Runner == this)
            {
                return m;
            }
        }
        return null;
    }

    public MRNPCControllerBase GetNpcController()
    {
        return _npcController;
    }

    /// <summary>
    /// Cached after the first call. ResetCross relies on this call to fill _mainRunner before
    /// reading that field directly.
    /// </summary>
    public MRRunner GetMainRunner()
    {
        if (_mainRunner == null)
        {
            _mainRunner = MRScene.Instance.GetMainRunnerController().Runner;
        }
        return _mainRunner;
    }

    /// <summary>
    /// Swaps only the pickup box size. NormalSize and GiantSize must be set first, or the size
    /// becomes a zero vector.
    /// </summary>
    public void GiantRunner(bool giant)
    {
        if (giant)
        {
            _pickupBounds.size = _giantSize;
        }
        else
        {
            _pickupBounds.size = _normalSize;
        }
    }

    /// <summary>
    /// Per-frame driver: it updates speed, advances the runner along its lane, runs the main-runner
    /// hooks, adds to Distance, and then advances any lane change.
    /// </summary>
    public void ApplySpeed()
    {
        if (_stop == true)
        {
            return;
        }
        // The cap here includes _specialModeSpeed. With max 10, special 2 and positive
        // acceleration, speed can climb to 12.
        if(_acc >= 0 && _speed < (_maxSpeed + _specialModeSpeed)
			   || _acc <= 0 && _speed > _minSpeed)
        {
			_speed += _acc * Time.deltaTime;
		}
        _speed = Mathf.Clamp(_speed, _minSpeed, (_maxSpeed + _specialModeSpeed));
        // Example: speed 10, affector 1, dt 0.02, rate 1, tutorial 0.92 gives 0.184 units this
        // frame.
        float forwardLength = _speed * SpeedAffector * Time.deltaTime * _rateSpeed * _tutorialSpeed;
        //尽量保证主角向前，抄传统模式
        if (_npcController != null)
        {
            npcSpeedMode(forwardLength);
        }
        else
        {
            // In a backward scene the main runner's length is negated, so it travels toward the
            // lane's start. NPCs handle direction in npcSpeedMode.
            if (!_scene.IsForward && GetController() != null && GetController().isMainRunner)
            {
                forwardLength = -forwardLength;
            }
            ForwardInTrackLine(_moveUtility, TrackLine, forwardLength);
        }
        bool isRunnerForward = false;
		if (this.gameObject.tag == "MainRunner") 
		{
	        if (_scene.CurrentLevel.Mode == MRMode.Special)
	        {
	            // Past SpecialFadeDistance the fade-in and track check repeat every frame. Past
	            // SpecialMaxDistance the runner, camera and trigger zones are reset and Reset sets
	            // _distance to 0, so the run loops.
	            if (_distance > _scene.SpecialFadeDistance
	                && _scene.State == MRRaceState.InRace)
	            {

	                MRScene.Instance.FadeInOut.SpecialFadeIn();
	                _trackLine.TrackSpline.CheckCurTrack(this.gameObject.transform.position.z);
	            }
	            if (_distance > _scene.SpecialMaxDistance)
	            {
	                MRScene.Instance.FadeInOut.SpecialFadeOut();
	                _trackLine.TrackSpline.Reset();
	                _trackLine.TrackSpline.AddConfirmTracks(false);
	                Reset(_trackLine);
	                MRCameraManager.Instance.Reset();
	                _scene.ResetTriggerDataZone();
	                _scene.CheckSpecialLevelUp();
	            }
	        }
	        if (!(isRunnerForward))
	        {
	            // The camera follows only a main runner whose controller is not AI-driven.
	            if (!GetController().isAI)
	            {
	                MRCameraManager.Instance.ForwardInLine(forwardLength);
	            }
	        }
	        if (MRScene.Instance.GamePlayType == MRGamePlayType.BossBattle)
	        {
	            // On the first boss-battle frame the reference is only fetched, so the boss battle
	            // receives forward lengths from the next frame on.
	            if (_bossBattle == null)
	            {
	                _bossBattle = MRScene.Instance.GamePlay as MRBossBattle;
	            }
	            else
	            {
	                _bossBattle.ForwardInLine(forwardLength);
	            }
	        }
            if (handForwardInLine != null)
            {
                handForwardInLine(forwardLength);
            }
        }
       
		
        // Distance accumulates the signed length, so it decreases while the main runner moves
        // backward.
        _distance += forwardLength;
		// Lane-change progress is advanced after the forward move each frame.
		applyMove();
    }

    /// <summary>
    /// Crossing, fly-fish and barrel NPCs ignore their own forward length. They use the main
    /// runner's speed with this runner's factors, so they keep pace: main speed 20, dt 0.02 and all
    /// factors 1 give 0.4.
    /// </summary>
    void npcSpeedMode(float forwardLength)
    {
        if (_npcController.type == StageObjectType.NPC_Cross || _npcController.type == StageObjectType.Npc_Fly_Fish || _npcController.type == StageObjectType.Npc_Wood_Barrel)
        {
            if (!_scene.IsForward)
            {
                forwardLength = -GetMainRunner().Speed * SpeedAffector * Time.deltaTime * _rateSpeed * _tutorialSpeed;
            }
            else
            {
                forwardLength = GetMainRunner().Speed * SpeedAffector * Time.deltaTime * _rateSpeed * _tutorialSpeed;
            }
            // Sideways and sprint motion is applied first. In actionModes 1 and 2 the fly-fish
            // utility then moves along the lane, and this transform snaps to MoveInDirection's
            // position.
            CrossLine(_moveUtility);
            switch (_npcController.actionMode)
            {
                case 0:
                    break;
                case 1:
                    ForwardInTrackLine(_moveUtilityFlyFish, TrackLine, forwardLength);
                    transform.position = _npcController.MoveInDirection.transform.position;
                    break;
                case 2:
                    ForwardInTrackLine(_moveUtilityFlyFish, TrackLine, forwardLength);
                    transform.position = _npcController.MoveInDirection.transform.position;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // All other NPC types advance their own _moveUtility, like the main runner, but are
            // never negated for backward scenes.
            ForwardInTrackLine(_moveUtility, TrackLine, forwardLength);
        }
    }

	public void applyMove()
	{
		float length = 0;
		// Zero sideways speed means no lane change is active. Move(null, 0, 0, false) uses this to
		// cancel one.
		if(_moveSpeed != 0)
		{
			// The speed is cut only while it is at least half the starting scaled speed, so it
			// never eases far below half. The cut is 8·(1 − sin(π·left/4)): 0 when 2 units remain
			// and close to 8 when almost none remain.
			if(_moveSpeed >= .5f * _rateMoveSpeed * _normalMoveSpeed)
			{
				_moveSpeed -= (8 * (1 - Mathf.Sin(0.25f * _moveLengthLeft * Mathf.PI)) * (Time.deltaTime < 0.02f ? 0.02f : Time.deltaTime)) * _rateMoveSpeed * _normalMoveSpeed;
			}
			// deltaTime is floored at 0.02, so short frames still move a full 0.02-second step.
			// Speed 10 with affector 1 gives 10 × 2 × 0.02 = 0.4.
			length = _moveSpeed * 2 * SpeedAffector * (Time.deltaTime < 0.02f ? 0.02f : Time.deltaTime);

			// On the final frame the step is cut to exactly what remains. Speed then goes to 0,
			// which stops later calls, and the main runner's controller gets rate 1 back.
			if(_moveLengthLeft <= length)
			{
				length = _moveLengthLeft;
				_moveLengthLeft = 0;
				MoveSpeed = 0;
                if (this.gameObject.tag == "MainRunner")
                {
                    MRScene.Instance.GetMainRunnerController().MoveSpeed(1f);
                }
			}
			else
			{
				_moveLengthLeft -= length;
			}
			// Passes cumulative progress (total minus remaining), not this frame's step.
			// MoveInTrackLine completes the change when the argument reaches _moveLength.
			MoveInTrackLine(_moveUtility, _moveLength - _moveLengthLeft);
            if (this.gameObject.tag == "MainRunner")
            {
                // A change wider than one track width uses the camera's two-lane movement; shorter
                // ones use MoveInLine.
                if (_moveLength > (MRScene.Instance.TrackWidth))
                {
                    MRCameraManager.Instance.MoveTwoLine(_moveLength - _moveLengthLeft, _moveToLeft);
                }
                else
                {
                    MRCameraManager.Instance.MoveInLine(_moveLength - _moveLengthLeft, _moveToLeft);
                }
            }
		}
	}

    /// <summary>
    /// The affector is lowered only when the runner is not already slowed and this is not an
    /// explosion. A recovery coroutine starts on every call, so the first overlapping timer to
    /// finish puts the affector back to 1.
    /// </summary>
    public void SlowZone(float affect, bool isExplode, float slowTime)
    {
        if (_speedAffector == 1f && !isExplode)
        {
            _speedAffector = affect;
        }
        StartCoroutine(SlowDownRecover(slowTime));
    }

    /// <summary>
    /// 自动恢复
    /// </summary>
    /// <returns></returns>
    IEnumerator SlowDownRecover(float time)
    {
        yield return new WaitForSeconds(time);
        _speedAffector = 1f;
    }

    /// <summary>
    /// Returns the runner to a lane's start, clearing lane change, step state, finish, death, slow
    /// and distance. It also raises laneChanged with the same lane as old and new.
    /// </summary>
    public void Reset(MRTrackLine trackLine)
    {
        if (_moveUtility != null)
        {
            _moveUtility.Reset();
            
        }
        if (_moveUtilityFlyFish != null)
        {
            _moveUtilityFlyFish.ResetFlyFish();
        }
        TrackLine = trackLine;
        _moveToLine = null;
        _totalDistance = 0;
        _stepMode = 0;
        _stepCount = 0;
        _stepDistance = rateMoveSpeed * _normalStepDistance;
        // A main runner in a backward scene is placed at the lane's end and advanced by the full
        // lane length, with rotation snapped through needDelta false.
        if (!MRScene.Instance.IsForward && GetController() != null && GetController().isMainRunner)
        {
            this.transform.position = trackLine.EndPoint;
            if (_moveUtility != null)
            {
                ForwardInTrackLine(_moveUtility, trackLine, trackLine.Length, false);
            }
        }
        else
        {
            MRRunnerController c = GetController();
            // Other runners are placed across x by lane, two units apart: trackId 0 gives -4, 2
            // gives 0, and 4 gives 4.
            this.transform.position = (c != null ? new Vector3((float)(c.Info._trackId - 2) * 2, 0, 0) : Vector3.zero);

        }
        // Clears any pending lane change. For the main runner during a race this also sends the
        // current rate to its controller.
        Move(null, 0, 0, false);
        IsFinish = false;
        LaneChanged(TrackLine, TrackLine);
        SpeedAffector = 1f;
        _distance = 0;
        _isDead = false;
    }

    /// <summary>
    /// Positions a crossing NPC for its actionMode. It needs _npcController, and modes 1 and 2 need
    /// MoveInLine, MoveInDirection and the main runner's MoveUtility.
    /// </summary>
    public void ResetCross()
    {
        _moveUtility.ResetFlyFish();
        _moveUtility.adjustPosition = new Vector3(_npcController.StartDistance, 0f, 0f);
        transform.localEulerAngles = _npcController.StartRotation;
        if (_npcController.actionMode == 0)
        {
            // actionMode 0 starts sideways relative to the main runner's local x, at the
            // controller's start height.
            transform.localPosition=new Vector3(_npcController.StartPoint.x+GetMainRunner().transform.localPosition.x,_npcController.StartPoint.y,0f);
            // Facing straight ahead, the NPC heads toward the other side and its yaw is set to
            // atan(x/z) in degrees. _speed 100 gives x = -1 for a positive start x; main speed 20
            // gives z = 0.1, so the yaw is about -84.3°.
            if (transform.localEulerAngles.y == 0f)
            {
                if (_npcController.StartPoint.x > 0f)
                {
                    _crossMoveLength.x = -_speed*0.01f;
                }
                else
                {
                    _crossMoveLength.x = _speed*0.01f;
                }
                _crossMoveLength.z = MRScene.Instance.GetMainRunnerController().Runner.Speed*0.5f*0.01f;
                transform.localEulerAngles = new Vector3(0f, 180f*Mathf.Atan(_crossMoveLength.x/_crossMoveLength.z)/Mathf.PI,0f);
            }
            else
            {
                // With a preset yaw, the step _speed × 0.01 is split along that facing into x and
                // z parts.
                _crossMoveLength.x = Mathf.Sin(Mathf.PI * transform.localEulerAngles.y / 180)*_speed*0.01f;
                _crossMoveLength.z = Mathf.Cos(Mathf.PI * transform.localEulerAngles.y / 180) * _speed * 0.01f;
            }
        }
        else if (_npcController.actionMode == 1)
        {
            // The NPC is placed on its own lane at the main runner's travelled length, and
            // MoveInLine is synced to it.
            transform.position = MRHelper.getTrackPositionByLength(_trackLine.trackId, GetMainRunner().MoveUtility.moveLength, 0f);
            _npcController.MoveInLine.transform.localPosition = transform.localPosition;
            _npcController.ForwardLength = GetMainRunner().MoveUtility.moveLength;

            // Start point when the main runner's step offset is on the same side as StartPoint.z.
            // With MaxMoveDistance 2.5, an offset of 5 gives 0; an offset of 3 with StartPoint.z 4
            // gives 2; otherwise StartPoint.z.
            if (Mathf.Sign(_mainRunner._totalDistance) == Mathf.Sign(_npcController.StartPoint.z))
            {
                if (Mathf.Abs(_mainRunner._totalDistance) >= 2 * MaxMoveDistance)
                {
                    _moveUtility.startPoint = 0;
                }
                else if ((Mathf.Abs(_mainRunner._totalDistance) >= MaxMoveDistance) && (Mathf.Abs(_npcController.StartPoint.z) > MaxMoveDistance))
                {
                    _moveUtility.startPoint = 0.5f * _npcController.StartPoint.z;
                }
                else
                {
                    _moveUtility.startPoint = _npcController.StartPoint.z;
                }
            }
            else
            {
                _moveUtility.startPoint = _npcController.StartPoint.z;
            }


            // Setting waitTime to 0.5, equal to SPRINTTIMEMAX, makes CrossLine re-set the sideways
            // step on the first sprint frame.
            _npcController.waitTime = 0.5f;
            _npcController.isSprint = false;
            _crossMoveLength.x = _speed * 0.01f;
            // Facing straight ahead, the NPC turns -90° or 90° depending on its start side and is
            // placed StartDistance away on that side.
            if (transform.localEulerAngles.y == 0f)
            {
                if (_npcController.StartPoint.x > 0f)
                {
                    _crossMoveLength.x = -_speed * 0.01f;
                    transform.localEulerAngles = new Vector3(0, -90, 0);
                    _npcController.MoveInDirection.transform.localPosition = new Vector3(-_npcController.StartDistance, _npcController.StartPoint.y, 0f);
                    transform.position = _npcController.MoveInDirection.transform.position;
                }
                else
                {
                    _crossMoveLength.x = _speed * 0.01f;
                    transform.localEulerAngles = new Vector3(0, 90, 0);
                    _npcController.MoveInDirection.transform.localPosition = new Vector3(_npcController.StartDistance, _npcController.StartPoint.y, 0);
                    transform.position = _npcController.MoveInDirection.transform.position;
                }
                // The applied turn is recorded in the utility so it can be reused.
                _moveUtility.adjustRotation = transform.localRotation;
                _crossMoveLength.z = MRScene.Instance.GetMainRunnerController().Runner.Speed;
            }
        }
        else if (_npcController.actionMode == 2)
        {
            transform.position = MRHelper.getTrackPositionByLength(_trackLine.trackId, GetMainRunner().MoveUtility.moveLength, 0f);
            _npcController.MoveInLine.transform.localPosition = transform.localPosition;
            _npcController.ForwardLength = GetMainRunner().MoveUtility.moveLength;
            if (Mathf.Sign(_mainRunner._totalDistance) == Mathf.Sign(_npcController.StartPoint.z))
            {
                if (Mathf.Abs(_mainRunner._totalDistance) >= 2 * MaxMoveDistance)
                {
                    _moveUtility.startPoint = 0;
                }
                else if ((Mathf.Abs(_mainRunner._totalDistance) >= MaxMoveDistance) && (Mathf.Abs(_npcController.StartPoint.z) > MaxMoveDistance))
                {
                    _moveUtility.startPoint = 0.5f * _npcController.StartPoint.z;
                }
                else
                {
                    _moveUtility.startPoint = _npcController.StartPoint.z;
                }
            }
            else
            {
                _moveUtility.startPoint = _npcController.StartPoint.z;
            }


            _npcController.waitTime = 0.5f;
            _npcController.isSprint = false;
            if (transform.localEulerAngles.y == 0f)
            {
                if (_npcController.StartPoint.x > 0f)
                {
                    _crossMoveLength.x = -_speed*0.01f;
                    transform.localEulerAngles = new Vector3(0, -90, 0);
                    _npcController.MoveInDirection.transform.localPosition = new Vector3(-_npcController.StartDistance,
                        _npcController.StartPoint.y, 0f);
                    transform.position = _npcController.MoveInDirection.transform.position;
                }
                else
                {
                    _crossMoveLength.x = _speed*0.01f;
                    transform.localEulerAngles = new Vector3(0, 90, 0);
                    _npcController.MoveInDirection.transform.localPosition = new Vector3(_npcController.StartDistance,
                        _npcController.StartPoint.y, 0);
                    transform.position = _npcController.MoveInDirection.transform.position;
                }
                _moveUtility.adjustRotation = transform.localRotation;
                // actionMode 2 also sets a vertical step, which CrossLine uses for the drop.
                _crossMoveLength.y = _speed*0.01f;
                _crossMoveLength.z = MRScene.Instance.GetMainRunnerController().Runner.Speed;
            }
        }
    }

    /// <summary>
    /// Walks along a spline's segments, carrying leftover length. Index 3 with 0.8 carried plus 1.0
    /// new gives 1.8; a 1.2 segment moves to index 4 with 0.6 left. The walk stops at VertexCount,
    /// and going backward stops at index 0, where length may stay negative.
    /// </summary>
    public void ForwardInLine(MRMoveUtility utility, MRTrackSpline spline, float forwardLength)
    {
        // Step-mode movement is added here, so steps follow the spline like normal running.
        forwardLength = MoveDistance(forwardLength);
        utility.moveLength += forwardLength;
        int index = utility.splineIndex;
        float length = utility.forwardLength + forwardLength;
        float subLength = spline.GetSubLength(index);
        while (length >= subLength && index < spline.VertexCount)
        {
            index++;
            length -= subLength;
            subLength = spline.GetSubLength(index);
        }

        while (length < 0 && index < spline.VertexCount && index > 0)
        {
            index--;
            length = spline.GetSubLength(index) + length;
            subLength = spline.GetSubLength(index);
        }
        Quaternion rotation = spline.GetOrientation(index);
        Vector3 position = spline.GetPosition(index) + utility.startPosition;
        utility.forwardLength = length;

        if (Time.deltaTime != 0)
        {
            utility.transform.rotation = Quaternion.Slerp(
                    utility.transform.rotation,
                    rotation,
                    ROTATION_STEP_ANGLE * Time.deltaTime
                );
        }

        utility.transform.position = rotation * (utility.forwardLength * Vector3.forward) + position;
        utility.splineIndex = index;
    }

    /// <summary>
    /// Same segment walk as ForwardInLine, but positions come straight from the lane without
    /// startPosition. It also records frameLength, copies rotation to trackTransform and calls
    /// SetTrackPosition with the lane id.
    /// </summary>
    public void ForwardInTrackLine(MRMoveUtility utility, MRTrackLine spline, float forwardLength, bool needDelta = true)
    {

        forwardLength = MoveDistance(forwardLength);
        utility.moveLength += forwardLength;
        utility.frameLength = forwardLength;
        int index = utility.splineIndex;
        float length = utility.forwardLength + forwardLength;
        float subLength = spline.GetSubLength(index);
        while (length >= subLength && index < spline.VertexCount)
        {
            index++;
            length -= subLength;
            subLength = spline.GetSubLength(index);
        }

        while (length < 0 && index < spline.VertexCount && index > 0)
        {
            index--;
            length = spline.GetSubLength(index) + length;
            subLength = spline.GetSubLength(index);
        }
        Quaternion rotation = spline.GetOrientation(index);
        Vector3 position = spline.GetPosition(index);
        utility.forwardLength = length;

        // When deltaTime is 0 rotation is left alone, but position is still written.
        if (Time.deltaTime != 0)
        {
            if (!needDelta)
            {
                utility.transform.rotation = rotation;
            }
            else
            {
                utility.transform.rotation = Quaternion.Slerp(
                        utility.transform.rotation,
                        rotation,
                        ROTATION_STEP_ANGLE * Time.deltaTime
                    );
            }
			utility.trackTransform.rotation = utility.transform.rotation;
		}
        
        utility.transform.position = rotation * (utility.forwardLength * Vector3.forward) + position;
        utility.SetTrackPosition(spline.trackId);
        utility.splineIndex = index;
    }

    /// <summary>
    /// Applies per-frame sideways or vertical motion for crossing NPCs, chosen by actionMode.
    /// Nothing moves while deltaTime is 0.
    /// </summary>
    public void CrossLine(MRMoveUtility utility)
    {
        if (Time.deltaTime == 0)
        {
            return;
        }
        //NPC横穿
        switch (_npcController.actionMode)
        {
            case 0:
                // A fixed displacement per frame, not scaled by deltaTime.
                utility.transform.position += _crossMoveLength;
                break;
            case 1:
                //判断是否开始移动，距离为3
                //------------------处理距离为3-----------------------------------//
                if (!(_npcController.isSprint))
                {
                    Vector3 _npcPosition = transform.position;
                    int laneId;
                    if (_trackLine.trackId < 2) laneId = 0; else laneId = 1;
                    // Looks 3 units from a point beside the fly-fish utility: right for lanes 0
                    // and 1, left otherwise. The width is 7 − 2·|trackId − 2|: 3 for lanes 0 and
                    // 4, 5 for lanes 1 and 3, and 7 for lane 2.
                    if (Vector3.Distance(_npcPosition,GetMovePositionFlyFish(laneId!=0,7-2*Mathf.Abs(_trackLine.trackId-2)))<=3)
                    {
                        _npcController.isSprint = true;
                    }
                }
                //------------------处理距离为3-----------------------------------//

                if (_npcController.isSprint && (_npcController.waitTime>0f))
                {
                    if (_npcController.waitTime >= SPRINTTIMEMAX)
                    {
                        if (_npcController.StartPoint.x > 0)
                        {
                            _crossMoveLength.x = -_speed * 0.01f;
                        }
                        else
                        {
                            _crossMoveLength.x = _speed * 0.01f;
                        }
                    }
                    _npcController.StartSprint();
                    utility.adjustPosition -= new Vector3(2 * _crossMoveLength.x * (1 - Mathf.Abs(Mathf.Cos(2 * Mathf.PI * (0.5f - _npcController.waitTime)))), 0, 0);
                    _npcController.MoveInDirection.transform.localPosition = new Vector3(utility.adjustPosition.x, 0, 0);
                }
                else
                {
                    // Once waitTime is negative, a step smaller than _speed × 0.01 is restored.
                    // The step then grows by a deltaTime fraction each frame: 1 becomes 1.02 at dt
                    // 0.02.
                    if (Mathf.Abs(_crossMoveLength.x) < _speed * 0.01f && _npcController.waitTime < 0f)
                    {
                        if (_npcController.StartPoint.x > 0)
                        {
                            _crossMoveLength.x = -_speed * 0.01f;
                        }
                        else
                        {
                            _crossMoveLength.x = _speed * 0.01f;
                        }
                    }

                    utility.adjustPosition += new Vector3(_crossMoveLength.x, 0f, 0f);
                    if (_npcController.waitTime < 0f)
                    {
                        _crossMoveLength.x += Time.deltaTime * _crossMoveLength.x;
                    }
                    _npcController.MoveInDirection.transform.localPosition = new Vector3(utility.adjustPosition.x, 0, 0);
                }
                break;
            case 2:
                // actionMode 2 triggers once, when the NPC is at or below the main runner's
                // height.
                if (transform.position.y <= _mainRunner.transform.position.y && !_npcController.isSprint)
                {
                    _npcController.isSprint = true;
                    _npcController.StartAnimation();
                }
                if (_npcController.isSprint && (_npcController.waitTime > 0f))
                {
                    if (_npcController.waitTime >= SPRINTTIMEMAX)
                    {
                        _crossMoveLength.y = _speed*0.01f;
                    }
                    _npcController.StartSprint();
                }
                else
                {
                    // While waiting, the drop step grows by 2·dt of itself each frame, and
                    // MoveInDirection is clamped so it never goes below the main runner's height.
                    if (_npcController.waitTime > 0f)
                    {
                        _crossMoveLength.y += 2 * Time.deltaTime * _crossMoveLength.y;
                        _npcController.MoveInDirection.transform.localPosition -= new Vector3(0, _crossMoveLength.y, 0f);
                        if (_npcController.MoveInDirection.transform.position.y < _mainRunner.transform.position.y)
                        {
                            _npcController.MoveInDirection.transform.position = new Vector3(_npcController.MoveInDirection.transform.position.x, _mainRunner.transform.position.y,
                                _npcController.MoveInDirection.transform.position.z);
                        }
                    }
                    else
                    {
                        // After the wait, motion switches to sideways, accelerating the same way
                        // as mode 1.
                        _crossMoveLength.x += Time.deltaTime * _crossMoveLength.x;
                        _npcController.MoveInDirection.transform.localPosition += new Vector3(_crossMoveLength.x, 0f, 0f);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Computes where the utility would be after forwardLength without moving it. It still writes
    /// utility.forwardLength and turns utility.transform toward the target, but leaves splineIndex
    /// and position unchanged.
    /// </summary>
    public Vector3 GetForWardPosi(MRMoveUtility utility, MRTrackSpline spline, float forwardLength)
    {
        int index = utility.splineIndex;
        float length = utility.forwardLength + forwardLength;
        float subLength = spline.GetSubLength(index);
        while (length >= subLength && index < spline.VertexCount)
        {
            index++;
            length -= subLength;
            subLength = spline.GetSubLength(index);
        }

        while (length < 0 && index < spline.VertexCount && index > 0)
        {
            index--;
            length = spline.GetSubLength(index) + length;
            subLength = spline.GetSubLength(index);
        }
        Quaternion rotation = spline.GetOrientation(index);
        Vector3 position = spline.GetPosition(index) + utility.startPosition;
        utility.forwardLength = length;

        if (Time.deltaTime != 0)
        {
            utility.transform.rotation = Quaternion.RotateTowards(
                    utility.transform.rotation,
                    rotation,
                    ROTATION_STEP_ANGLE * Time.deltaTime
                );
        }
        return rotation * (utility.forwardLength * Vector3.forward) + position;
    }

    /// <summary>
    /// Turns the facing-forward vector 90° about up and applies only its x part. Facing +z with
    /// moveLength 1 to the right shifts x by +1.
    /// </summary>
    public void MoveInLine(MRMoveUtility utility, float moveLength, bool toLeft)
    {
        Quaternion angle = Quaternion.AngleAxis(90, Vector3.up);
        Vector3 position = utility.transform.rotation * ((toLeft ? -moveLength : moveLength) * Vector3.forward);
        Vector3 move = angle * position;
        Vector3 p = utility.transform.position;
        p.x += move.x;
        utility.transform.position = p;
    }

    /// <summary>
    /// Moves trackTransform toward the target lane by GetMoveVector scaled by movelength. When
    /// movelength reaches _moveLength, it swaps lanes, raises laneChanged and updates the move
    /// logic's track position.
    /// </summary>
    public void MoveInTrackLine(MRMoveUtility utility, float movelength)
    {
        _totalMoveLength += movelength;
        if (_totalMoveLength >= _moveLength)
        {
            _totalMoveLength = 0;
        }
        int index = utility.splineIndex;
        if (_moveToLine != null)
        {
            Vector3 position = utility.moveLogic.GetMoveVector(_trackLine.trackId, _moveToLine.trackId);
            Vector3 p = utility.trackTransform.position; 
            p += position * movelength;
            utility.trackTransform.position = p;
        }

        if (movelength >= _moveLength && movelength != 0)
        {
			MRTrackLine oldLane = TrackLine;
			MRTrackLine newLane = _moveToLine;
            // The setter runs before the event, so listeners already see the new lane's
            // startPosition.
            TrackLine = _moveToLine;
            _moveToLine = null;

			LaneChanged(oldLane, newLane);
            utility.moveLogic.SetTrackPosition(_trackLine.trackId);
            
        }
    }
    //考虑跑道变短
    public Vector3 GetMovePosition(bool toLeft, float width)
    {
        Quaternion angle = Quaternion.AngleAxis(90, Vector3.up);
        Vector3 position = new Vector3(toLeft ? -width : width, 0, 0);
        // The offset is along world x from trackTransform and ignores the runner's facing.
        return _moveUtility.trackTransform.position + position;
    }
    //飞鱼
    public Vector3 GetMovePositionFlyFish(bool toLeft, float width)
    {
        Quaternion angle = Quaternion.AngleAxis(90, Vector3.up);
        Vector3 position = new Vector3(toLeft ? -width : width , 0 , 0);
        return _moveUtilityFlyFish.transform.position + position;

    }
    public Vector3 GetBackPosition(float length)
    {
        // Point the given length behind the runner, along its current facing.
        Vector3 position = _moveUtility.transform.rotation * (length * Vector3.back);
        return _moveUtility.transform.position + position;
    }
    //计算移动的距离
    public float MoveDistance(float forwardLength)
    {
        if (_stepMode == 1)
        {
            // The camera's step counter is bumped only when it equals this runner's count, so it
            // moves once per step.
            if (_scene.CameraTrad.StepCount == _stepCount)
            {
                _scene.CameraTrad.StepCount += 1;
            }
            float movedis = _stepDistance * Time.deltaTime;
            moveDistance += movedis;
            if (moveDistance >= MaxMoveDistance)
            {
                _totalDistance += (MaxMoveDistance - (moveDistance - movedis));
                forwardLength += (MaxMoveDistance - (moveDistance - movedis));
                moveDistance = 0;
                _stepMode = 0;
                _stepCount++;
            }
            else
            {
                _totalDistance += movedis;
                forwardLength += movedis;
            }
        }
        else if (_stepMode == 2)
        {
            if (_scene.CameraTrad.StepCount == _stepCount)
            {
                _scene.CameraTrad.StepCount -= 1;
            }
            float movedis = _stepDistance * Time.deltaTime;
            moveDistance -= movedis;
            if (moveDistance < -MaxMoveDistance)
            {
                _totalDistance -= (MaxMoveDistance + (moveDistance + movedis));
                forwardLength -= (MaxMoveDistance + (moveDistance + movedis));
                moveDistance = 0;
                _stepMode = 0;
                _stepCount--;
            }
            else
            {
                _totalDistance -= movedis;
                forwardLength -= movedis;
            }
        }
        else if (_stepMode == -2)
        {
            // Walks back toward zero net offset in the direction set by _stepCount's sign. When it
            // crosses zero it clamps, clears step state and resets the step speed.
            if (_stepCount > 0)
            {
                _totalDistance -= _stepDistance* Time.deltaTime;
                forwardLength -= _stepDistance*Time.deltaTime;
                if (_totalDistance <= 0)
                {
                    _totalDistance = 0;
                    _stepMode = 0;
                    _stepCount = 0;
                    _stepDistance = _rateMoveSpeed * _normalStepDistance;
                }
            }
            else if (_stepCount < 0)
            {
                _totalDistance += _stepDistance * Time.deltaTime;
                forwardLength += _stepDistance * Time.deltaTime;
                if (_totalDistance >= 0)
                {
                    _totalDistance = 0;
                    _stepMode = 0;
                    _stepCount = 0;
                    _stepDistance = _rateMoveSpeed * _normalStepDistance;
                }
            }
        }
        return forwardLength;
    }

	/// <summary>
	/// Raises laneChanged with this runner as sender. Nothing happens without subscribers.
	/// </summary>
	private void LaneChanged(MRTrackLine oldLane, MRTrackLine newLane)
	{
		if(ll != null)
		{
			MRLaneChangedEventArgs args = new MRLaneChangedEventArgs();
			args.oldLane = oldLane;
			args.newLane = newLane;
			ll(this, args);
		}
	}

    public int GetSplineIndex()
    { 
        return _moveUtility.splineIndex;
    }

    public int GetSplineFlyFishIndex()
    {
        return _moveUtilityFlyFish.splineIndex;
    }

    /// <summary>
    /// Snaps the runner to a spline vertex with zero carried length and sets Distance to the
    /// spline's distance at that vertex.
    /// </summary>
    public void ResetToSplineIndex(int index, MRTrackSpline spline)
    {
        Vector3 position = spline.GetPosition(index);
        Quaternion rotation = spline.GetOrientation(index);
        _moveUtility.transform.position = position;
        _moveUtility.transform.localRotation = rotation;
        _moveUtility.splineIndex = index;
        _moveUtility.moveLength = 0;
        _moveUtility.forwardLength = 0;
        _distance = spline.GetDistance(index);
    }

    /// <summary>
    /// Fly-fish variant: writes the utility's adjustPosition and adjustRotation instead of a
    /// transform, but also overwrites this runner's Distance.
    /// </summary>
    public void ResetToSplineFlyFishIndex(int index, MRTrackSpline spline)
    {
        Vector3 position = spline.GetPosition(index);
        Quaternion rotation = spline.GetOrientation(index);
        _moveUtilityFlyFish.adjustPosition = position;
        _moveUtilityFlyFish.adjustRotation = rotation;
        _moveUtilityFlyFish.splineIndex = index;
        _moveUtilityFlyFish.moveLength = 0;
        _moveUtilityFlyFish.forwardLength = 0;
        _distance = spline.GetDistance(index);
    }
}
