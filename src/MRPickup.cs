/*
 * Runs one collectible on a track lane. Setup loads its prefab and an optional level-up variant,
 * which starts hidden; Enabled switches the object and its child particles on and off, and
 * PickupBounds gives a box for catch checks. Fixed pickups go through MRStart and then Reset.
 * Random pickups first need SetRandomItemsInfo; RandomInitPickup then rolls whether the pickup
 * appears, its type, lane, distance, motion and height. Update flies a caught pickup toward the
 * paired runner or moves a triggered one along its line, and Picked scores it and plays an effect
 * on the runner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CALVINEX;

/// <summary>
/// Reacts to its trigger through the OnTriggered override. Placement, scoring and motion all share
/// the fields below.
/// </summary>
public class MRPickup : MRTriggerReactor
{
	/// <summary>
	/// CheckCollisionWithObj hides the pickup when a hurdle or obstacle on the same lane lies
	/// within this world distance.
	/// </summary>
	private const float ColliderObjDistance = 2f;
    /// <summary>
    /// Half-width of the blocked window around an existing length. The loop runs j from -2 to 2, so
    /// length 40 blocks 38 through 42.
    /// </summary>
    private const int RANDOMDELTARANGE = 2;
    /// <summary>
    /// Height a random pickup gets when it floats. A height of 0 means it sits on the ground.
    /// </summary>
    private const float HEIGHTMAX = 3f;
    /// <summary>
    /// Base forward speed of a moving pickup. EndPushSpeedUp restores it.
    /// </summary>
    private const float NORMALSPEED = 30f;
    /// <summary>
    /// Speed factor used while the paired runner is in RS_Dash3, so 30 × 0.9 gives 27 units per
    /// second.
    /// </summary>
    private const float SLOWRATE = 0.9f;

    public MRTrigger trigger;
    /// <summary>
    /// Supplies the runner that applyFly homes in on and the controller whose state Update reads.
    /// </summary>
    public MRRunnerPickupPair pair;

    /// <summary>
    /// Type used by fixed setup. Random setup overwrites it with the rolled type.
    /// </summary>
    public StageObjectType pickupType = StageObjectType.PICKUP_Coin_01;
    /// <summary>
    /// Value that Reset and random placement pass to Enabled. Random placement sets it false for
    /// moving pickups, so they stay hidden until OnTriggered.
    /// </summary>
    public bool enableOnStartup = true;

    /// <summary>
    /// Filled by SetRandomItemsInfo and exposed through RandomItems.
    /// </summary>
    List<int> _randomItems = new List<int>();

    /// <summary>
    /// Parallel lists: index i gives the length and the lane of one existing placement.
    /// SetRandomPositionInGame keeps new positions away from these.
    /// </summary>
    private List<int> _pickupLengths = new List<int>();
    private List<int> _pickupTracks = new List<int>();
    /// <summary>
    /// Child particle systems gathered after the prefab is instantiated. The list is cleared before
    /// each refill so entries don't pile up.
    /// </summary>
    private List<ParticleSystem> _pickupFX = new List<ParticleSystem>();
    
    public int _isChaser = -1;  //0追踪者，1冲刺者
    /// <summary>
    /// Forward speed in use. PushSpeedUp replaces it.
    /// </summary>
    private float _speed = NORMALSPEED;  
    private float _slowSpeedRate = 1f;  //减速
    /// <summary>
    /// Set for Shield pickups. It makes reset code loop the idle clip.
    /// </summary>
    private bool _isIdle; 
    /// <summary>
    /// True when a random pickup is meant to travel along its lane after being triggered.
    /// </summary>
    private bool _isMove;
    /// <summary>
    /// Chooses between fixed setup and random setup in MRStart and Reset.
    /// </summary>
    private bool _isRandom;
    /// <summary>
    /// Random settings copied in by SetRandomItemsInfo. Candidate lengths run from the minimum up
    /// to, but not including, the maximum.
    /// </summary>
    private int lengthRangeMin;
    private int lengthRangeMax;
    private int trackCount;
    private float randomRate;
    private int randomID;

	private string _jumpNPCAnimation = "Pickup_JumpNPC_01";
	private string _jumpAnimation = "Pickup_Jump_01";
	private string _idleAnimation = "Pickup_Idle";

	private Transform _originalTransform = null;
	private ParticleSystem[] _pickupBodyFX = null;
	/// <summary>
	/// Cached from the scene in MRStart and createViewInObjectZone. Picked needs it set first.
	/// </summary>
	private MRCounter mMRCounter = null;

    private StageObjectInfo _info;
    private GameObject _pickupPrefab;
    private GameObject _levelUpPickupPrefab;

    /// <summary>
    /// Backing flag for Enabled. The setter compares against it, so only real changes do work.
    /// </summary>
    private bool _enablePickup;
    /// <summary>
    /// Set after createViewInObjectZone, telling checkNeedRebackToZone to return the prefab to the
    /// scene zone.
    /// </summary>
    private bool _needBackToZone;
    /// <summary>
    /// Only its size is used. PickupBounds replaces the center with CenterPos on every read.
    /// </summary>
    private Bounds _pickupBounds;
    private bool _canCatched = true;

	/// <summary>
	/// A zero vector means "not recorded", and Reset then skips the restore. A real position at the
	/// origin is therefore treated as unset.
	/// </summary>
	private Vector3 _startPosition = Vector3.zero;
	private Vector3 _trackPosition = Vector3.zero;
	
    /// <summary>
    /// Scratch value that PickupBounds rebuilds on each read.
    /// </summary>
    private Bounds _tempPickupBounds;

    public bool CanCatched
    {
        // Seeded from the info's CanCatched during setup. Outside code may override it later.
        get { return _canCatched; }
        set { _canCatched = value; }
    }

    public bool IsCatched
    {
        get { return _isCatched; }
        set { _isCatched = value; }
    }

    public Animation PickupJumpAnimation
    {
        get { return _pickupJumpAniamtion; }
    }

    public bool IsRandom
    {
        set { _isRandom = value; }
    }

    public List<int> RandomItems
    {
        get { return _randomItems; }
        set { _randomItems = value; }
    }

    /// <summary>
    /// Picks the visible body: the normal container if its prefab is active, else the level-up
    /// container, else the root raised by _height. Each case adds 1 unit of height, so a root at y
    /// 0 with _height 3 gives y 4.
    /// </summary>
    public Vector3 CenterPos
    {
        get {
            if (_coinContainer != null && _pickupPrefab.activeSelf)
                return _coinContainer.transform.position + new Vector3(0f, 1f , 0f);
            else if (_levelUpCoinContainer != null && _levelUpPickupPrefab.activeSelf)
                return _levelUpCoinContainer.transform.position + new Vector3(0f, 1f,0f);
            else
                return transform.position + new Vector3(0f, 1f + _height,0f);
        }
    }

    public Transform CenterTransform
    {
        get { return transform; }
    }

    public bool Enabled
    {
        get
        {
            return _enablePickup;
        }
        // Acts only on a real change. Turning on activates the object before playing particles;
        // turning off stops the particles before deactivating. Setting the same value again only
        // stores the flag.
        set
        {
            if (value && !_enablePickup)
            {
                gameObject.SetActive(value);
                // The list is only checked for null. The particles are looked up again from all
                // children, so both prefabs' effects are included.
                if (_pickupFX != null)
                {
                    ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem p in particles)
                    {
						p.Play();
                    }
                }
            }
            else if (!value && _enablePickup)
            {
                if (_pickupFX != null)
                {
                    ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem p in particles)
                    {
                        p.Stop();
                    }
                }
                gameObject.SetActive(value);
            }
            _enablePickup = value;
        }
    }

    public Bounds PickupBounds
    {
        // Returns a box of the stored size centered on CenterPos, for example size (1,1,2) around
        // the lifted container.
        get { 
            _tempPickupBounds.center = CenterPos;
            _tempPickupBounds.size = _pickupBounds.size;
            return _tempPickupBounds;
        }
        set { _pickupBounds = value; }
    }

    public StageObjectInfo Info
    {
        get { return _info; }
    }

    /// <summary>
    /// Fixed path: look up the info, instantiate the prefab (and the hidden level-up prefab) under
    /// this transform, gather particles, set default bounds, find the Animation, snap chasers to
    /// their line, find the containers, build the curves, set up the tweens, then Reset. The random
    /// path hands everything to RandomInitPickup.
    /// </summary>
    public void MRStart()
    {
        // Cached before either branch because Picked depends on it.
        mMRCounter = MRScene.Instance.Counter;
        if (!_isRandom)
        {
            _info = StageObjectInfoMgr.GetInstance().GetInfoByType(pickupType);
            _canCatched = _info.CanCatched;
			GameObject prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
			if(prefab == null){
				if(pickupType == StageObjectType.RandomSign){
					prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
				}
				else{
					prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
				}
			}

            if(pickupType == StageObjectType.Shield){
                _isIdle = true;
            }
			
			_pickupPrefab = GameObject.Instantiate(prefab) as GameObject;
            _pickupPrefab.transform.parent = transform;
			
			if(_info.LevelUpPrefab != null){
				GameObject levelupprefab = Singleton<MRAssetManager>.Instance.Load(_info.LevelUpPrefab) as GameObject;
				if(levelupprefab == null){
					if(pickupType == StageObjectType.RandomSign){
						levelupprefab = Singleton<MRAssetManager>.Instance.Load(_info.LevelUpPrefab) as GameObject;
					}
					else{
						levelupprefab = Singleton<MRAssetManager>.Instance.Load(_info.LevelUpPrefab) as GameObject;
					}
				}
				
				_levelUpPickupPrefab = GameObject.Instantiate(levelupprefab) as GameObject;
				_levelUpPickupPrefab.transform.parent = transform;
				_levelUpPickupPrefab.SetActive(false);
			}
			
			_pickupFX.Clear();
            ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in particles)
            {
                _pickupFX.Add(p);
            }
            // Local box centered half a unit up, 1 wide, 1 tall and 2 deep.
            _pickupBounds = new Bounds(new Vector3(0, 0.5f, 0), new Vector3(1, 1, 2));
            _pickupJumpAniamtion = _pickupPrefab.GetComponentInChildren<Animation>();
            // Only chasers (value 0) are snapped to their track line here.
            if (_isChaser == 0)
            {
            	InitForward();
            }
            
            _coinContainer = _pickupPrefab.FindInChildren("PickupContainer");
            if(_levelUpPickupPrefab != null)
            {
              	_levelUpCoinContainer = _levelUpPickupPrefab.FindInChildren("PickupContainer");
				
            }
			_pickupCoin = gameObject.FindInChildren("Trk_Pickup_Coin_LOD0", false);
			
			// Values 0, then 0.5 at half time, then 0: an arc that starts and ends at the tween's
			// origin. flyHighEffect uses it for ground pickups.
			_animationCurve = new AnimationCurve();
			_animationCurve.AddKey(0, 0);
			_animationCurve.AddKey(0.5f, 0.5f);
			_animationCurve.AddKey(1.0f, 0);
			
			// Values 1, then 1.2, then 0. flyHighEffect uses this curve when _height is not zero.
			_animationCurveHigh = new AnimationCurve();
			_animationCurveHigh.AddKey(0, 1);
			_animationCurveHigh.AddKey(0.5f, 1.2f);
			_animationCurveHigh.AddKey(1.0f, 0);
			
						
			// Float coins keep the container where it is. Other types lift it to _height and get a
			// tween, created disabled only if none exists. flyHighEffect replaces its endpoints
			// later.
			if(_coinContainer != null && pickupType != StageObjectType.PICKUP_Coin_Float)
			{
				_coinContainer.transform.localPosition = new Vector3(0,_height,0);
				_tweenPosition = _coinContainer.GetComponent<TweenPosition>();
				if( _tweenPosition == null)
				{
	            	_tweenPosition = _coinContainer.AddComponent<TweenPosition>();
					_tweenPosition.from = Vector3.zero;
					_tweenPosition.to = Vector3.up;
					_tweenPosition.duration = 0.5f;
					_tweenPosition.ignoreTimeScale = false;
					_tweenPosition.animationCurve = _animationCurve;
					_tweenPosition.enabled = false;
					
				}
			}
			
			if(_levelUpCoinContainer != null)
			{
				_levelUpCoinContainer.transform.localPosition = new Vector3(0,_height,0);
				_levelUpTweenPosition = _levelUpCoinContainer.GetComponent<TweenPosition>();
				if( _levelUpTweenPosition == null)
				{
	            	_levelUpTweenPosition = _levelUpCoinContainer.AddComponent<TweenPosition>();
					_levelUpTweenPosition.from = Vector3.zero;
					_levelUpTweenPosition.to = Vector3.up;
					_levelUpTweenPosition.duration = 0.5f;
					_levelUpTweenPosition.ignoreTimeScale = false;
					_levelUpTweenPosition.animationCurve = _animationCurve;
					_levelUpTweenPosition.enabled = false;
				}
			}
			
            // Applies the enable state, the saved positions and the idle clip.
            Reset();
        }
        else
        {
            RandomInitPickup();
        }
    }

    /// <summary>
    /// Builds the move utility and spline for lane _trackid and passes them, with this object's z,
    /// to MRHelper.ForwardInTrackLine. It then records the utility's local position and the world
    /// position for Reset. With no track line, _utility keeps its earlier value.
    /// </summary>
    private void InitForward()
    {
        MRTrackLine trackline = MRScene.Instance.GetTrackLine(_trackid);
        if (trackline != null)
        {
            _utility = new MRMoveUtility(this.transform, trackline.StartPoint, _trackid);
            _spline = trackline.TrackSpline;
            MRHelper.ForwardInTrackLine(_utility, trackline, transform.position.z);
        }
		
		if (_utility != null)
			_startPosition = _utility.transform.localPosition;
		_trackPosition = transform.position;
    }

    public int _trackid;
    private int _trackLength;
    private MRTrackSpline _spline;
    private MRMoveUtility _utility;
    /// <summary>
    /// Only in Special mode. It checks hurdles first, then obstacles; the first one on the same
    /// lane within 2 units deactivates the object and ends the check. It calls SetActive directly,
    /// so the Enabled flag stays unchanged.
    /// </summary>
    public void CheckCollisionWithObj()
    {
        if (MRScene.Instance.CurrentLevel.Mode == MRMode.Special)
        {
            foreach (MRHurdleController hurdle in MRScene.Instance.GetHurdles())
            {
                if (_trackid == hurdle.TrackId)
                {
                    if (Vector3.Distance(this.transform.position, hurdle.transform.position) <= ColliderObjDistance)
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                }
            }

            foreach (MRObstacleController obstacle in MRScene.Instance.GetObstacles())
            {
                if (_trackid == obstacle.TrackId)
                {
                    if (Vector3.Distance(this.transform.position, obstacle.transform.position) <= ColliderObjDistance)
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                }
            }
        }
    }
	
	
	/// <summary>
	/// Set by random placement and read by OnTriggered and Update.
	/// </summary>
	private MRTrackLine _trackLine;  //记录pickup的轨道
    public float _height;
    /// <summary>
    /// Set only by OnTriggered. Picking, failed rolls and placement clear it.
    /// </summary>
    private bool _canMove  ;
    /// <summary>
    /// Only moving pickups react. In Special mode they first reset, which re-rolls random ones. A
    /// PickupRandom trigger then shows the pickup and advances it by triggerLength × 2 −
    /// _trackLength, floored at 0. With 30 and 45 that is 15; with 30 and 70 it is −10, which
    /// becomes 0.
    /// </summary>
    public override void OnTriggered()
    {
        if (!_isMove)
        {
            return;
        }
        if (MRScene.Instance.CurrentLevel.Mode == MRMode.Special)
        {
            RandomReset();
        }
        if (trigger.triggerType == TriggerType.PickupRandom)
        {
            Enabled = true;
            _canMove = true;
            gameObject.SetActive(true);
            float distance = trigger.triggerLength * 2 - _trackLength ;
            if (distance < 0)
            {
                distance = 0;
            }
            MRHelper.ForwardInTrackLine(_utility, _trackLine, distance,true);
        }
    }

    private void RandomInitPickup()
    {
        // A roll at or under randomRate makes the pickup appear; with rate 0.3, a roll of 0.25
        // shows it and 0.6 hides it. A second roll picks the type through RandomItemInfoMgr for
        // randomID.
        float ranPickup = UnityEngine.Random.Range(0f, 1f);
        if (ranPickup <= randomRate)
        {
            gameObject.SetActive(true);

            if (_pickupPrefab != null)
            {
                // Removes the previous roll's visuals so a re-roll does not stack prefabs under
                // this transform.
                DestroyObject(_pickupPrefab);
            }
            if (_levelUpPickupPrefab != null)
            {
                DestroyObject(_levelUpPickupPrefab);
            }
            float pickupRate = UnityEngine.Random.Range(0f,1f);
            int type = RandomItemInfoMgr.Instance.GetTypeByRate(randomID, pickupRate);
            pickupType = (StageObjectType)type;
            _info = StageObjectInfoMgr.GetInstance().GetInfoByType((StageObjectType)type);
            _canCatched = _info.CanCatched;
			GameObject prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
			if(prefab == null){
				if(pickupType == StageObjectType.RandomSign){ 
					prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
				}
				else{
					prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
				}
			}
			
            if(pickupType == StageObjectType.Shield){
                _isIdle = true;
            }
			
			_pickupPrefab = GameObject.Instantiate(prefab) as GameObject;
            _pickupPrefab.transform.parent = transform;
            _pickupFX.Clear();
			ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem p in particles)
			{
			    _pickupFX.Add(p);
			}
            _pickupBounds = new Bounds(new Vector3(0, 0.5f, 0), new Vector3(1, 1, 2));
            _pickupJumpAniamtion = _pickupPrefab.GetComponentInChildren<Animation>();
            if(_info.LevelUpPrefab != null){
				GameObject levelupprefab = Singleton<MRAssetManager>.Instance.Load(_info.LevelUpPrefab) as GameObject;
				if(levelupprefab == null){
					if(pickupType == StageObjectType.RandomSign){ 
						levelupprefab = Singleton<MRAssetManager>.Instance.Load(_info.LevelUpPrefab) as GameObject;
					}
					else{
						levelupprefab = Singleton<MRAssetManager>.Instance.Load(_info.LevelUpPrefab) as GameObject;
					}
				}
				
				_levelUpPickupPrefab = GameObject.Instantiate(levelupprefab) as GameObject;
				_levelUpPickupPrefab.transform.parent = transform;
				_levelUpPickupPrefab.SetActive(false);
			}
			
                   
            // Must run before the containers are looked up. It decides _height, which the steps
            // below apply.
            SetRandomPositionInGame();
            
            _coinContainer = _pickupPrefab.FindInChildren("PickupContainer");
            if(_levelUpPickupPrefab != null)
            {
                _levelUpCoinContainer = _levelUpPickupPrefab.FindInChildren("PickupContainer");
            }
			_pickupCoin = gameObject.FindInChildren("Trk_Pickup_Coin_LOD0", false);
			
			if(_coinContainer != null && pickupType != StageObjectType.PICKUP_Coin_Float)
			{
				// The container's own Animation stays enabled only on the ground and is disabled
				// for floating pickups.
				if(_coinContainer.GetComponent<Animation>() != null)
				{
					if(_height != 0)
						_coinContainer.GetComponent<Animation>().enabled = false;
					else
						_coinContainer.GetComponent<Animation>().enabled = true;
				}

				_coinContainer.transform.localPosition = new Vector3(0, _height, 0);
				_tweenPosition = _coinContainer.GetComponent<TweenPosition>();
				if(_tweenPosition == null)
				{
					_tweenPosition = _coinContainer.AddComponent<TweenPosition>();
					_tweenPosition.from = Vector3.zero;
					_tweenPosition.to = Vector3.up;
					_tweenPosition.duration = 0.5f;
					_tweenPosition.ignoreTimeScale = false;
					_tweenPosition.animationCurve = _animationCurve;
					_tweenPosition.enabled = false;
				}
			}
			
			if(_levelUpCoinContainer != null)
			{
				_levelUpCoinContainer.transform.localPosition = new Vector3(0,_height,0);
				_levelUpTweenPosition = _levelUpCoinContainer.GetComponent<TweenPosition>();
				if( _levelUpTweenPosition == null)
				{
	            	_levelUpTweenPosition = _levelUpCoinContainer.AddComponent<TweenPosition>();
					_levelUpTweenPosition.from = Vector3.zero;
					_levelUpTweenPosition.to = Vector3.up;
					_levelUpTweenPosition.duration = 0.5f;
					_levelUpTweenPosition.ignoreTimeScale = false;
					_levelUpTweenPosition.animationCurve = _animationCurve;
					_levelUpTweenPosition.enabled = false;
				}
			}
        }
        else
        {
            // A failed roll clears every motion flag and hides the pickup, so Update skips it.
            Enabled = false;
            _isMove = false;
            _canMove = false;
            _isPush = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Copies the arrays into lists, pairing lengthInfos and trackInfos by index; trackInfos must
    /// be at least as long as lengthInfos. Call this before a random setup or reset, because the
    /// roll reads these values.
    /// </summary>
    public void SetRandomItemsInfo(int[] lengthInfos, int[] trackInfos, int randomMin, int randomMax, int count, int[] randomItems, float rate, int ID)
    {
        _pickupLengths.Clear();
        _pickupTracks.Clear();
        _randomItems.Clear();

        for (int i = 0; i < lengthInfos.Length; i++)
        {
            _pickupLengths.Add(lengthInfos[i]);
            _pickupTracks.Add(trackInfos[i]);
        }
        for (int i = 0; i < randomItems.Length; i++)
        {
            _randomItems.Add(randomItems[i]);
        }
        lengthRangeMin = randomMin;
        lengthRangeMax = randomMax;
        trackCount = count;
        randomRate = rate;
        randomID = ID;
    }

    private void SetRandomPositionInGame()
    {
		
        List<int> scores = new List<int>();
        List<int> dels = new List<int>();
        int tempCount = 0;
        int maxCount = 0;
        // Three lanes give Range(1,4), so lane 1 to 3; five lanes give lane 0 to 4. Any other
        // count leaves both bounds at 0, giving lane 0.
        if (trackCount == 3)
        {
            tempCount = 1;
            maxCount = tempCount + trackCount;
        }
        else if (trackCount == 5)
        {
            tempCount = 0;
            maxCount = tempCount + trackCount;
        }
        scores.Clear();
        dels.Clear();
        _trackid = UnityEngine.Random.Range(tempCount, maxCount);

		// Existing entries on the chosen lane that lie strictly inside the range block their ±2
		// window. With min 10, max 20 and an entry at 14, lengths 12 to 16 are blocked.
		for (int i = 0; i < _pickupLengths.Count; i++)
		{
		    if (_pickupTracks[i] == _trackid)
		    {
		        if (_pickupLengths[i] > lengthRangeMin && _pickupLengths[i] < lengthRangeMax)
		        {
		            for (int j = -RANDOMDELTARANGE; j < RANDOMDELTARANGE+1; j++)
		            {
		                dels.Add(_pickupLengths[i] + j);
		            }
		        }
		    }
		}
		// The free lengths left in that example are 10, 11, 17, 18 and 19. If none is free, scores
		// is empty and indexing it throws.
		for (int i = lengthRangeMin; i < lengthRangeMax; i++)
		{
		    if (!dels.Contains(i))
		    {
		        scores.Add(i);
		    }
		}

		int index = UnityEngine.Random.Range(0,scores.Count);
		_trackLength = scores[index];
		// Half of pickups move; a Balloon never moves.
		if (UnityEngine.Random.Range(0, 2) == 0 || pickupType == StageObjectType.Balloon)
		{
		    _isMove = false;
		}
		else
		{
		    _isMove = true;
		}
        _trackLine = MRScene.Instance.GetTrackLine(_trackid);
		_spline = _trackLine != null ? _trackLine.TrackSpline : null;
		if(_trackLine != null)
		{
		    _utility = new MRMoveUtility(this.transform,_trackLine.StartPoint,_trackid);
		    _spline = _trackLine.TrackSpline;
		    // Static pickups are placed at _trackLength now and shown. Moving ones wait for
		    // OnTriggered to place them relative to the trigger.
		    if(!_isMove)
		    {
		        MRHelper.ForwardInTrackLine(_utility, _trackLine, _trackLength, true);
		        enableOnStartup = true;
		    }
		    else{
		    	enableOnStartup = false;
		    }
		}
		
		if(_utility != null)
			_startPosition = _utility.transform.localPosition;
        _trackPosition = transform.position;
		
		// Moving pickups stay on the ground. A Balloon always floats at HEIGHTMAX. Other static
		// pickups float half of the time.
		if((_isMove || UnityEngine.Random.Range(0, 2) == 0) && pickupType != StageObjectType.Balloon)
		{
			_height = 0;
		}
		else
		{
			_height = HEIGHTMAX;
		}
		
		if(_pickupPrefab!=null)
		{
			_pickupPrefab.transform.localPosition = Vector3.zero;
			_pickupPrefab.transform.localRotation = Quaternion.identity;
			_pickupPrefab.transform.localScale = new Vector3(1,1,1);
		}

		if(_levelUpPickupPrefab!=null)
		{
			_levelUpPickupPrefab.transform.localPosition = Vector3.zero;
			_levelUpPickupPrefab.transform.localRotation = Quaternion.identity;
			_levelUpPickupPrefab.transform.localScale = new Vector3(1,1,1);
		}
		
		Enabled = enableOnStartup;
		_isCatched = false;
		_canMove = false;
		_isPush = false;  //PickupSpeedUp
		_flyDistance = 0;
		if(_pickupJumpAniamtion!=null && _pickupJumpAniamtion[_idleAnimation]!=null && _isIdle)
		{
			if(_pickupJumpAniamtion[_jumpNPCAnimation] != null){
				_pickupJumpAniamtion.Stop(_jumpNPCAnimation);
			}
			if(_pickupJumpAniamtion[_jumpAnimation] != null){
				_pickupJumpAniamtion.Stop(_jumpAnimation);
			}
			
			_pickupJumpAniamtion[_idleAnimation].wrapMode = WrapMode.Loop;
			_pickupJumpAniamtion.Play(_idleAnimation);//回归到stop状态
		}
		
		// Enabled = false does nothing when the flag was already false, so the object is hidden
		// explicitly here.
		if(!Enabled){
			gameObject.SetActive(false);
		}
    }


    /// <summary>
    /// Shows one prefab and hides the other. It needs a level-up prefab, which is null when the
    /// info has none.
    /// </summary>
    public void ChangePrefab(bool levelup)
    {
        if (levelup)
        {
            _levelUpPickupPrefab.SetActive(true);
            _pickupPrefab.SetActive(false);
        }
        else
        {
            _pickupPrefab.SetActive(true);
            _levelUpPickupPrefab.SetActive(false);
        }
    }

    /// <summary>
    /// Borrows a pooled prefab from the scene instead of instantiating one. If the pool has none,
    /// it falls back to MRStart but still marks the prefab to go back to the zone.
    /// </summary>
    public void createViewInObjectZone()
    {
        mMRCounter = MRScene.Instance.Counter;
        _info = StageObjectInfoMgr.GetInstance().GetInfoByType(pickupType);
        _pickupPrefab = MRScene.Instance.getPickUpObjectByType(pickupType);
		_coinContainer = _pickupPrefab.FindInChildren("PickupContainer");
		if(_pickupPrefab == null){
			MRStart();
			_needBackToZone = true;
			return;	
		}
		
        _pickupPrefab.transform.parent = transform;
        _pickupFX.Clear();
        ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in particles)
        {
            _pickupFX.Add(p);
        }
        _pickupBounds = new Bounds(new Vector3(0, 0.5f, 0), new Vector3(1, 1, 2));
		Reset();
        _needBackToZone = true;
    }

    /// <summary>
    /// One-shot: moves the prefab under the scene's pickup zone, hides it and clears the flag, so a
    /// second call does nothing.
    /// </summary>
    public void checkNeedRebackToZone()
    {
        if (_needBackToZone&&_pickupPrefab!=null)
        {
            _needBackToZone = false;
            _pickupPrefab.transform.parent = MRScene.Instance.pickupZoneGO.transform;
            _pickupPrefab.SetActive(false);
        }  
    }

    /// <summary>
    /// Editor view: an icon named after the type and a yellow wire box matching PickupBounds.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, pickupType.ToString(), false);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(CenterPos, PickupBounds.size);
    }

    private void OnDrawGizmosSelected()
    {
    }

    /// <summary>
    /// Unregisters from the scene's pickup list so the list holds no destroyed entries.
    /// </summary>
    void OnDestroy()
    {
        if (MRScene.Instance.Pickups.Contains(this))
            MRScene.Instance.Pickups.Remove(this);
    }


    /// <summary>
    /// Chasers snap back to their line before the normal reset.
    /// </summary>
    public void RandomReset()
    {
        if (_isChaser == 0)
        {
            InitForward();
        }
        Reset();
    }

    /// <summary>
    /// Ground pickups rewind and disable both tweens. The fixed path puts the prefabs back at their
    /// local origin, shows the normal prefab, applies enableOnStartup, clears the catch and push
    /// flags, restores the saved positions and loops the idle clip for idle types. The random path
    /// re-rolls.
    /// </summary>
    public void Reset()
    {
		if(_height == 0)
		{
			if(_tweenPosition != null)
			{
				_tweenPosition.ResetToBeginning();
				_tweenPosition.enabled = false;
			}
			if(_levelUpTweenPosition != null)
			{
				_levelUpTweenPosition.ResetToBeginning();
				_levelUpTweenPosition.enabled = false;
			}
		}
        if (!_isRandom)
        {
			if(_pickupPrefab!=null)
			{
				_pickupPrefab.transform.localPosition = Vector3.zero;
				_pickupPrefab.transform.localRotation = Quaternion.identity;
				_pickupPrefab.transform.localScale = new Vector3(1,1,1);
				if(_coinContainer != null)
				{
					_coinContainer.transform.localPosition = new Vector3(0,_height,0);
				}
				_pickupPrefab.SetActive(true);
			}
			
			if(_levelUpPickupPrefab!=null)
			{
				_levelUpPickupPrefab.transform.localPosition = Vector3.zero;
				_levelUpPickupPrefab.transform.localRotation = Quaternion.identity;
				_levelUpPickupPrefab.transform.localScale = new Vector3(1,1,1);
				if(_levelUpCoinContainer != null)
				{
					_levelUpCoinContainer.transform.localPosition = new Vector3(0,_height,0);
				}
				_levelUpPickupPrefab.SetActive(false);
			}
			
			Enabled = enableOnStartup;
			_isCatched = false;
			_isPush = false;
			// A value of 0 tells applyFly to measure the distance again and restart the lift
			// tween.
			_flyDistance = 0;
			// InitForward records a start position only when _utility exists, so the utility is
			// set whenever this branch runs.
			if(_startPosition != Vector3.zero)
			{
				_utility.transform.localPosition = _startPosition;
			}
			if(_trackPosition != Vector3.zero)
			{
				transform.position = _trackPosition;
			}
			
			if(_pickupJumpAniamtion!=null && _pickupJumpAniamtion[_idleAnimation]!=null && _isIdle)
			{
				if(_pickupJumpAniamtion[_jumpNPCAnimation] != null){
					_pickupJumpAniamtion.Stop(_jumpNPCAnimation);
				}
				if(_pickupJumpAniamtion[_jumpAnimation] != null){
					_pickupJumpAniamtion.Stop(_jumpAnimation);
				}
				
				_pickupJumpAniamtion[_idleAnimation].wrapMode = WrapMode.Loop;
				_pickupJumpAniamtion.Play(_idleAnimation);//回归到stop状态
			}
        }
        else
        {
            RandomInitPickup();
        }
    }

    public void Picked(MRRunnerController Runner)
    {
        // Ignored when the object is inactive. Bombs and rotten apples are also ignored while the
        // runner is recovering from a hurt or in either jump state.
        if(!gameObject.activeSelf||((pickupType==StageObjectType.PICKUP_Bomb||pickupType == StageObjectType.PICKUP_Rotten_Apple)&& (Runner.IsHurtedRecover||Runner.State==MRRunnerState.RS_Jump||Runner.State == MRRunnerState.RS_Jump_High)))
        {
            return;
        }
		MRAudioManager.Instance.playSound(SoundType.Sound_Level_Coins_Pick, MRScene.Instance.MainCamera.gameObject);
		mMRCounter.addPickupObjectCount(_info.finishModeType, _info.Amount);		
      	mMRCounter.CalculateScore(Info.Score, transform);
		// A score pushed below zero is clamped, so −5 becomes 0.
		if(mMRCounter.Score < 0)
		{
			mMRCounter.Score = 0;
		}

        Enabled = false;
        _canMove = false;
		PlayPickParticle(Runner);
		
		// A pickup that was flying to the runner stops its iTween motion and rewinds its tweens so
		// the next reset starts clean.
		if(_isCatched)
		{
			iTween.Stop(gameObject);
			if(_coinContainer != null && _tweenPosition != null)
			{
				_tweenPosition.ResetToBeginning();
				_tweenPosition.enabled = false;
			}
			
			if(_levelUpCoinContainer != null && _levelUpTweenPosition != null)
			{
				_levelUpTweenPosition.ResetToBeginning();
				_levelUpTweenPosition.enabled = false;
			}
		}
		
    }
	/// <summary>
	/// Allows at most one pool refill and retry for this pickup's lifetime, since it is never
	/// reset. After that, a missing effect is skipped.
	/// </summary>
	private int _fxNum = 0; 
	/// <summary>
	/// Attaches the pooled effect to the runner at its local origin with unit scale and plays every
	/// particle system under it.
	/// </summary>
	private void PlayPickParticle(MRRunnerController Runner){
		GameObject pickupFX = MRScene.Instance.getPickUpFXByType(pickupType);
		if(pickupFX != null){
			pickupFX.transform.parent = Runner.transform;
			pickupFX.transform.localPosition = Vector3.zero;
			pickupFX.transform.localRotation = Quaternion.identity;
			pickupFX.transform.localScale = Vector3.one;
			_pickupBodyFX = pickupFX.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem particle in _pickupBodyFX)
			{
			    particle.Play();
			}
		}
		else if(_fxNum < 1){
			_fxNum ++;
			MRScene.Instance.initPickupFX(Info);
			PlayPickParticle(Runner);
		}
	}
	
	/// <summary>
	/// Set from outside through IsCatched. While it and Enabled are both true, Update flies the
	/// pickup to the runner.
	/// </summary>
	private bool _isCatched;
	private TweenPosition _tweenPosition;
	private TweenPosition _levelUpTweenPosition;
	
	private AnimationCurve _animationCurve;
	private AnimationCurve _animationCurveHigh;
	private float _flyDistance;
	
	GameObject pickupEffectObject = null;
	private GameObject _coinContainer;
	private GameObject _levelUpCoinContainer;
	private GameObject _pickupCoin;
	
	private Animation _pickupJumpAniamtion;
	/// <summary>
	/// Public flag; this class only sets it. While true, later calls only manage the running NPC
	/// jump clip.
	/// </summary>
	public bool _isPlayJumpAnimation = false;
	private float _flySpeed = 15.0f;
	
    /// <summary>
    /// The first call finds the Animation if needed, stops all clips and plays the NPC jump at
    /// speed 1, or the plain jump if there is none. Later calls freeze the NPC clip once it has
    /// played 0.1 s, until JumpOverAnimation sets its speed back to 1.
    /// </summary>
    public void PlayJumpAnimation()
	{
		if(_pickupJumpAniamtion == null)
		{
			_pickupJumpAniamtion = _pickupPrefab.GetComponentInChildren<Animation>();
		}
		if(_pickupJumpAniamtion!=null && !_isPlayJumpAnimation)
		{
			_isPlayJumpAnimation = true;
			_pickupJumpAniamtion.Stop();
			if(_pickupJumpAniamtion["Pickup_JumpNPC_01"] != null)
			{
				_pickupJumpAniamtion.Play("Pickup_JumpNPC_01");
				_pickupJumpAniamtion["Pickup_JumpNPC_01"].speed = 1.0f;
			}
			else
			{
				_pickupJumpAniamtion.Play("Pickup_Jump_01");
			}
			return;
		}
		else if(_pickupJumpAniamtion!=null && _pickupJumpAniamtion.IsPlaying("Pickup_JumpNPC_01") && _isPlayJumpAnimation)
		{
			if(_pickupJumpAniamtion["Pickup_JumpNPC_01"].time >= 0.1f)
			{
				_pickupJumpAniamtion["Pickup_JumpNPC_01"].speed = 0.0f;
			}
		}
	}
	
    public void JumpOverAnimation()
	{
		if(_pickupJumpAniamtion!=null && _pickupJumpAniamtion["Pickup_JumpNPC_01"] != null)
		{
			_pickupJumpAniamtion["Pickup_JumpNPC_01"].speed = 1.0f;
		}
	}
	
	private bool _isPush;
	/// <summary>
	/// Overrides the forward speed until EndPushSpeedUp restores NORMALSPEED.
	/// </summary>
	public void PushSpeedUp(float speed)            //PickupSpeedUp
	{
		_isPush = true;
		_speed = speed;
	}
	
	public void EndPushSpeedUp(){
		_isPush = false;
		_speed = NORMALSPEED;
	}

    /// <summary>
    /// Only PICKUP_Crystal_01 reports its info's Coin value; every other type gives 0.
    /// </summary>
    public int PickupCrystals
    {
        get
        {
			int val=0;
			switch(pickupType){
			case StageObjectType.PICKUP_Crystal_01:
				val = _info.Coin;
				break;
			}
			return val;
		}
    }
	
	public int PickupGold
	{
		get{
			// Only the four coin types count as gold. Every other type gives 0.
			int val=0;
			switch(pickupType){
				case StageObjectType.PICKUP_Coin_01:
					val = _info.Coin;
					break;
				case StageObjectType.PICKUP_Coin_Chaser:
					val = _info.Coin;
					break;
				case StageObjectType.PICKUP_Coin_Float:
				case StageObjectType.PICKUP_Coin_Extra:
					val = _info.Coin;
					break;
			}
			return val;
		}
	}
	
	/// <summary>
	/// Does nothing while the scene is paused. Flying and lane movement never run together, because
	/// movement requires the pickup not to be caught.
	/// </summary>
	private void Update()
	{
		if(MRScene.Instance!=null&&MRScene.Instance.GamePause)
		{
			return;
		}
		if(_isCatched&&_enablePickup)
		{
			applyFly();
		}
        if (_isMove && _canMove && !IsCatched&&_enablePickup)
        {
            if (pair != null && pair.controller.State == MRRunnerState.RS_Dash3)
            {
                _slowSpeedRate = SLOWRATE;
            }
            else
            {
                _slowSpeedRate = 1f;
            }
            // The step is speed × factor × frame time, for example 30 × 0.9 × 0.02 = 0.54 units.
            // The pickup advances only when CheckForwardInLine returns true for that step.
            if (MRHelper.CheckForwardInLine(_utility, _spline, _speed * _slowSpeedRate* Time.deltaTime))
            {
                MRHelper.ForwardInTrackLine(_utility, _trackLine, _speed*_slowSpeedRate * Time.deltaTime, true);
            }
        }         
	}
	
	/// <summary>
	/// Moves straight toward the runner at _flySpeed, about 0.25 units per frame at 60 fps. On the
	/// first frame it records the distance, for example 6, and starts the lift tween toward up × 6.
	/// </summary>
	private void applyFly(){
        Vector3 deltaPosition = pair.runner.transform.position - transform.position;
        if(_flyDistance == 0)
		{
			_flyDistance = deltaPosition.magnitude;
			flyHighEffect();
		}
        transform.position = transform.position + deltaPosition.normalized*_flySpeed*Time.deltaTime;
	}
	
	/// <summary>
	/// Ground pickups tween their container from zero along the arc curve. Floating ones start from
	/// the prefab's local position and use the high curve. Only the active prefab's tween plays,
	/// and the level-up prefab is checked only when the normal one is hidden.
	/// </summary>
	private void flyHighEffect()
	{
		if(_height == 0)
		{
			if(_pickupPrefab.activeSelf)
			{
				if(_tweenPosition != null)
				{
					_tweenPosition.enabled = true;
					_tweenPosition.animationCurve = _animationCurve;
					_tweenPosition.from = Vector3.zero;
					_tweenPosition.to = Vector3.up*_flyDistance;
					
					_tweenPosition.ResetToBeginning();
					_tweenPosition.PlayForward();
				}
			}
			else if(_levelUpPickupPrefab.activeSelf)
			{
				if(_levelUpTweenPosition != null)
				{
					_levelUpTweenPosition.enabled = true;
					_levelUpTweenPosition.animationCurve = _animationCurve;
					_levelUpTweenPosition.from = Vector3.zero;
					_levelUpTweenPosition.to = Vector3.up*_flyDistance;
					
					_levelUpTweenPosition.ResetToBeginning();
					_levelUpTweenPosition.PlayForward();
				}
			}
		}
		else
		{
			if(_pickupPrefab.activeSelf)
			{
				if(_tweenPosition != null)
				{
					_tweenPosition.enabled = true;
					_tweenPosition.animationCurve = _animationCurveHigh;
					_tweenPosition.from = _pickupPrefab.transform.localPosition;
					_tweenPosition.to = Vector3.up*_flyDistance;
					
					_tweenPosition.ResetToBeginning();
					_tweenPosition.PlayForward();
				}
			}
			else if(_levelUpPickupPrefab.activeSelf)
			{
				if(_levelUpTweenPosition != null)
				{
					_levelUpTweenPosition.enabled = true;
					_levelUpTweenPosition.animationCurve = _animationCurveHigh;
					_levelUpTweenPosition.from = _levelUpPickupPrefab.transform.localPosition;
					_levelUpTweenPosition.to = Vector3.up*_flyDistance;
					
					_levelUpTweenPosition.ResetToBeginning();
					_levelUpTweenPosition.PlayForward();
				}
			}
		}
	}
}
