using System.Collections.Generic;
using UnityEngine;

public class MRSkillMagicBean : MRSkillBase
{
	private MRRunner _runner;
	private MRShopAbilityProfile CurAbility;
	private MRRunnerController _runnerController;
	private List<GameObject> _vinesGroup;
	private GameObject _reticleLighting;
	/// <summary>
	/// Prefabs set in the inspector; MRStart instantiates each of them, so they must be assigned
	/// before it runs.
	/// </summary>
	public GameObject _reticle, _storm,_largeStorm;
	private GameObject _lightingStorm,_lightingStormLarge;
	private BoxCollider _lightingCollider;
	/// <summary>
	/// _curSize is the collision box size in use: _normalSize is taken from the storm's
	/// BoxCollider, and _strengthenSize has twice its x width.
	/// </summary>
	private Vector3 _curSize,_normalSize,_strengthenSize;
	private ParticleSystem[] _lightingParticle,_lightingParticleLarge;
	private Vector3 _currentPos = Vector3.zero;
	/// <summary>
	/// _isReleasing means the reticle is being aimed, _hasHoded that input was held while aiming,
	/// and _isSkillWork that a storm is active and dealing damage.
	/// </summary>
	private bool _isReleasing;
	private bool _hasHoded;
	private bool _isSkillWork;
	private Camera _camera;
	/// <summary>
	/// Number of NPCs struck by the current storm; it is reset at every launch and compared with
	/// SkillValue.
	/// </summary>
	private int _hasHurtNum;
	private int _hurtNpcNum = 3;
	private int goodsid = 102;
	
	private MRRunnerController_MultiTouch _multiTouch;
	private MRMoveUtility _moveUtility;
	private MRTrackLine _trackLine;

	private const float ATTACKBLASTTIME = 0.7f;
	private const float STARTHURTTIME = 0.3f;
	private const float FORWARDDISTANCE = 5f;

	public bool IsReleasing
	{
		get
		{
			return _isReleasing;
		}
	}
	public bool IsSkillWork
	{
		get
		{
			return _isSkillWork;
		}
	}
	public override void MRStart()
	{
		skillType = MRSkillType.MagicBean;
		CDTime = 5f;

		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController();
		CurAbility = Singleton<MRData>.Instance.UserProfile.GetCurAbilityProfile();

		if(CurAbility == null)
		{
			CurAbility = new MRShopAbilityProfile();
		}

		_trackLine = MRScene.Instance.GetTrackLine(2);

		_reticleLighting = GameObject.Instantiate(_reticle);
		_reticleLighting.SetActive(false);

		_lightingStorm = GameObject.Instantiate(_storm);
		// The move utility drives the small storm's transform along the track line, starting from
		// the track's start point.
		_moveUtility = new MRMoveUtility(_lightingStorm.transform, _trackLine.StartPoint,_trackLine.trackId);

		_lightingParticle = _lightingStorm.GetComponentsInChildren<ParticleSystem>();
		_lightingCollider = _lightingStorm.GetComponent<BoxCollider>();
		_curSize = _lightingCollider.size;
		_normalSize = _lightingCollider.size;
		_strengthenSize = new Vector3(2 * _normalSize.x, _normalSize.y, _normalSize.z);

		_lightingStorm.SetActive(false);

		_lightingStormLarge = GameObject.Instantiate(_largeStorm);
		_lightingParticleLarge = _lightingStormLarge.GetComponentsInChildren<ParticleSystem>();
		_lightingStormLarge.SetActive(false);
		
		
		base.MRStart();

		InitSkillByLevel();
	}
	
	public override void MRUpdate()
	{
		if(_isReleasing){
		
			// While input is held, the reticle follows the raycast hit point each frame; the first
			// frame without input after a hold launches the storm at the last hit point.
			if (Input.GetMouseButton(0) || Input.touchCount > 0)
			{
				_hasHoded = true;
				Ray ray = _camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);			
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					_reticleLighting.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
					_currentPos = _reticleLighting.transform.position;
				}
			}
			else if(_hasHoded)
			{
				_hasHoded = false;
				SetLightingStorm(_currentPos);
				_reticleLighting.SetActive(false);
			}
		}
		else if(_isSkillWork)
		{
			if(curduration > 0)
			{
				curduration -= Time.deltaTime;
				// Ending by timeout stops emission on both particle sets, whichever storm was
				// launched.
				if(curduration <= 0)
				{
					skillFnish();

					foreach(var p in _lightingParticle)
					{
						p.enableEmission = false;
					}
					
					foreach(var p in _lightingParticleLarge)
					{
						p.enableEmission = false;
					}
					_isSkillWork = false;
				}
			}
			// The strengthened storm advances by the runner's per-frame length, so it keeps pace
			// with the runner.
			if(isStrengthen)
				MoveInTrackLine(_runner.MoveUtility.frameLength);
			CheckCollisionWithNpc();
		}

		base.MRUpdate();

	}

	public override void Reset()
	{
		_isReleasing = false;
		_reticleLighting.SetActive(false);

		foreach(var p in _lightingParticle)
		{
			p.enableEmission = false;
		}
		
		foreach(var p in _lightingParticleLarge)
		{
			p.enableEmission = false;
		}
		_hasHoded = false;
		_isSkillWork = false;
		base.Reset();
	}

	public override void excute()
	{
		// Nothing is spent unless the previous use has finished and at least one ability charge
		// remains.
		if(!isSkillFinished || CurAbility.count <= 0)
		{
			return;
		}

		if(_camera == null)
		{
			// Fetched on the first activation and reused later by the reticle raycasts.
			_camera = MRCameraManager.Instance.MainCamera;
		}
		CurAbility.count--;
		base.excute();
	}

	void SetLightingStormOnPlayerPos()
	{
		_isReleasing = false;
		_lightingStorm.SetActive(true);
		_isSkillWork = true;
		_hasHurtNum = 0;
		
		foreach (var p in _lightingParticle)
		{
			p.Play();
			p.enableEmission = true;
		}

		_lightingStorm.transform.position = transform.position;
		
		MRScene.Instance.FadeInOut.Flash(0.125f, 0.66f, 0, 0);
	}
	void SetLightningStormFollowPlayer()
	{
		_isReleasing = false;
		_lightingStormLarge.SetActive(true);
		_isSkillWork = true;
		_hasHurtNum = 0;
		
		foreach (var p in _lightingParticleLarge)
		{
			p.Play();
			p.enableEmission = true;
		}

		// Resetting and then advancing by the runner's total moveLength puts the large storm level
		// with the runner before it follows.
		_moveUtility.Reset();
		MoveInTrackLine(_runner.MoveUtility.moveLength);

		MRScene.Instance.FadeInOut.Flash(0.125f, 0.66f, 0, 0);
	}

	public override void doLogic()
	{
		curduration = Duration;

		// CheckStrengthenSkill also sets _curSize, so the collision box matches the storm chosen
		// here.
		if(CheckStrengthenSkill()){
			SetLightningStormFollowPlayer();
		}else{
			SetLightingStormOnPlayerPos();
		}

		base.doLogic();
	}

	public override bool CheckStrengthenSkill ()
	{
		if(base.CheckStrengthenSkill())
		{
			_curSize =  _strengthenSize;
			return true;
		}
		else{
			_curSize =  _normalSize;
			return false;
		}
	}
	
	void SetReticleLighting()
	{
		_hasHoded = false;
		_isReleasing = true;
		_reticleLighting.SetActive(true);
	}

	void SetLightingStorm(Vector3 pos)
	{
		_isReleasing = false;
		_lightingStorm.SetActive(true);
		_isSkillWork = true;
		_hasHurtNum = 0;

		foreach (var p in _lightingParticle)
		{
			p.Play();
			p.enableEmission = true;
		}

		_lightingStorm.transform.position = CheckNearTrackPos();
		
		MRScene.Instance.FadeInOut.Flash(0.125f, 0.66f, 0, 0);
	}
	
	/// <summary>
	/// Walks every second spline vertex from the start. It stops at the first vertex beyond the
	/// target in z, or when the distance stays under 10 and stops shrinking, and in either case
	/// steps back two vertices. If the walk runs off the end, the last vertex is used.
	/// </summary>
	Vector3 CheckNearTrackPos()
	{
		int i = 0;
		float forwardLength = 0f;
		Vector3 a;
		float min = 100000;
		float currentDistance;
		for (; i < _trackLine.TrackSpline.VertexCount; i+= 2) {
			a = _trackLine.TrackSpline.GetPosition(i);
			currentDistance = Vector3.Distance(a,_currentPos);
			var tempMin = Mathf.Min(min, currentDistance);

			if (tempMin < 10 && tempMin == min || ( a.z) > _currentPos.z){
				i-=2;
				break;
			}else{
				min = tempMin;
			}
		}
		if (i >= _trackLine.TrackSpline.VertexCount)
			i = _trackLine.TrackSpline.VertexCount - 1;
		var trackPos = _trackLine.TrackSpline.GetPosition(i);
		forwardLength = _currentPos.z - trackPos.z;
		// The result keeps the vertex's height and the target's depth and shifts 2 units sideways
		// when the target is more than 1 unit off. A vertex at x 0 with a target at x 1.5 gives x
		// 2; a target at x 0.5 keeps x 0.
		if (_currentPos.x - trackPos.x >1)
			trackPos = new Vector3(trackPos.x + 2,trackPos.y,trackPos.z);
		else if (_currentPos.x - trackPos.x < -1)
			trackPos = new Vector3(trackPos.x - 2,trackPos.y,trackPos.z);

		trackPos = new Vector3(trackPos.x,trackPos.y,trackPos.z + forwardLength);
		
		return trackPos;
	}

	void CheckCollisionWithNpc()
	{
		// Once SkillValue NPCs have been hit, the storm ends early: emission stops, curduration is
		// zeroed so MRUpdate's countdown ends, and skillFnish runs.
		if(_hasHurtNum < SkillValue)
		{
			foreach(MRNPCControllerBase npc in MRScene.Instance.GetNPCControllers())
			{
				if(npc._canBeAttacked && !npc.IsDead && npc.IsRunning && _hasHurtNum < SkillValue)
				{
					// Invincible or defending NPCs are skipped and do not count toward the cap.
					if (npc.IsInvincible || npc.IsDefend)
						continue;
					// NPCs on an extra track are tested through their OtherCenter transform, all
					// others through their own. The direction flag is true when the NPC is at or
					// left of _currentPos in x.
					if (!npc.IsExtraTrack && MRHelper.IntersectsOBB(npc.Runner.bodyBounds, npc.Runner.transform, _lightingCollider.transform, new Bounds(_currentPos, _curSize)))
					{
						_hasHurtNum ++;
						bool isPlayerLeft = npc.transform.position.x > _currentPos.x ? false : true;
						npc.Hurt(0, isPlayerLeft, npc.HPMax);
						npc.IsClose = true;
					}
					else if(npc.IsExtraTrack &&MRHelper.IntersectsOBB(npc.Runner.bodyBounds, npc.Runner.OtherCenter.transform, _lightingCollider.transform, new Bounds(_currentPos, _curSize)))
					{
						_hasHurtNum ++;
						bool isPlayerLeft = npc.Runner.OtherCenter.transform.position.x > _currentPos.x ? false : true;
						npc.Hurt(0, isPlayerLeft, npc.HPMax);
						npc.IsClose = true;
					}
				}
			}

			foreach (MRObstacleController obstacle in ((MRScene)MRScene.Instance).GetObstacles())
			{
				// Obstacles are hit only on the storm's own track line and only while _isWork;
				// they never add to _hasHurtNum.
				if (_trackLine.trackId == obstacle.Runner.TrackLine.trackId && obstacle._isWork && MRHelper.IntersectsOBB(obstacle.SpeedAffector.SpeedAffectorBounds, obstacle.transform, _lightingCollider.transform, new Bounds(_currentPos, _curSize)))
				{
					obstacle.CollisionCameraAnimation();
					obstacle.CollisionThrowReward();
					obstacle.CollisionAnimation();
				}
			}

		}else{
			if(_isSkillWork){
				_isSkillWork = false;

				foreach(var p in _lightingParticle){
					p.enableEmission = false;

				}
				curduration = 0;
				skillFnish();
			}
		}
	}

	/// <summary>
	/// 将光暴按指定轨迹进行移动
	/// </summary>
	/// <param name="forwardLength">Forward length.</param>
	void MoveInTrackLine(float forwardLength)
	{
		MRHelper.ForwardInTrackLine(_moveUtility, _trackLine, forwardLength, true);
		// Both storms share one position: the move utility moves the small one, and the large one
		// copies it.
		_lightingStormLarge.transform.position = _lightingStorm.transform.position;
	}

	void touchDown( object sender,MRMultiTouchEventArg arg ){

		// Runs the same hold-and-release aiming as MRUpdate, using the touch's current screen
		// position.
		Vector3 pos = (Vector3)arg.touchInfo.currentPosition;

		UpdateLightingStormPos(pos);
	}
	void UpdateLightingStormPos(Vector3 pos)
	{
		// Whether any touch is down decides between aiming and release; pos is used only for the
		// raycast.
		if(Input.touchCount > 0)
		{
			_hasHoded = true;
			Ray ray = _camera.GetComponent<Camera>().ScreenPointToRay(pos);			
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{			
				_reticleLighting.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
				_currentPos = _reticleLighting.transform.position;
			}

		}
		else if(_hasHoded)
		{
			_hasHoded = false;
			SetLightingStorm(_currentPos);
			_reticleLighting.SetActive(false);
		}
	}
}
