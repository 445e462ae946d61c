/*
 * Runs the volcano skill, a storm whose box hurts a limited number of NPCs and triggers obstacle
 * collisions until its duration runs out or its hit quota is used up. When cast, doLogic places
 * either the larger storm on track 2 (strengthened) or the normal storm at the runner. A separate
 * aiming mode, active while _isReleasing is set, moves a reticle to the pressed point and on
 * release drops the storm at a nearby track point. MRStart must run first, since it creates every
 * effect object the other methods use.
 */
using UnityEngine;
using System.Collections.Generic;
using CALVINEX;

public class MRSkillVolcano : MRSkillBase
{
	private const float ATTACKBLASTTIME = 0.7f;	//轰击时间
	private const float STARTHURTTIME = 0.3f;	//开始伤害的时间
	private MRRunner _runner;
	private MRShopAbilityProfile CurAbility;
	private MRRunnerController _runnerController;

	private List<GameObject> _vinesGroup;

	private GameObject _reticleLighting;			//瞄准器准
	public GameObject _reticle; 
	public GameObject _storm;
	public GameObject _stormLarge;
	
	private GameObject _lightingStorm;	//范围风暴
	private GameObject _lightingStormLarge;	//范围风暴（更大）
	private BoxCollider _lightingCollider;
	
	/// <summary>
	/// Size of the hit box used in overlap tests; CheckStrengthenSkill switches it between
	/// _normalSize and _strengthenSize before each cast.
	/// </summary>
	private Vector3 _curSize;
	private Vector3 _normalSize;
	private Vector3 _strengthenSize;
	
	private ParticleSystem[] _lightingParticle;		//风暴的所有特效
	private ParticleSystem[] _lightingParticleLarge;		//风暴的所有特效

	/// <summary>
	/// _isReleasing marks aiming mode, _hasHoded records that a press was seen while aiming so the
	/// next release places the storm, and _isSkillWork marks an active storm that counts down and
	/// checks hits.
	/// </summary>
	private bool _isReleasing;//释放技能中
	private bool _hasHoded;//触摸结束，确认技能释放点
	private bool _isSkillWork;//释放技能中

	private Camera _camera;
	private Vector3 _currentPos = Vector3.zero;
	private Vector3 _resetPos = new Vector3(0,-100,0);

	private int _hasHurtNum;
	private int _hurtNpcNum = 3;
	/// <summary>
	/// NPCs already hit in the current cast, so each is damaged at most once per cast.
	/// </summary>
	private List<MRNPCControllerBase> _colliderNPCs = new List<MRNPCControllerBase>();
	
	private Bounds _tempBonds = new Bounds();

	MRRunnerController_MultiTouch _multiTouch;

	private int goodsid = 102;

	MRTrackLine _trackLine;
    MRTrackLine _trackPos;              //技能释放的轨道类

    private float _damageDuration;
	private int _damage;
	
	public bool IsReleasing
	{
		get{ return _isReleasing;}
	}
	
	public bool IsSkillWork
	{
		get{ return _isSkillWork;}
	}
	
	/// <summary>
	/// Sets the skill type and a cooldown of 5, then instantiates the reticle and both storms
	/// hidden; the normal storm's BoxCollider supplies the base hit size, so that prefab needs one.
	/// </summary>
	public override void MRStart()
	{	
		skillType = MRSkillType.Volcano;		//技能类
		CDTime = 5;

		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController ();

		CurAbility = Singleton<MRData>.Instance.UserProfile.GetCurAbilityProfile ();
		if(CurAbility == null)
			CurAbility = new MRShopAbilityProfile();

		_trackLine = MRScene.Instance.GetTrackLine(2);
		
		_reticleLighting = Instantiate(_reticle) as GameObject;
		_reticleLighting.SetActive(false);
		
		_lightingStorm = Instantiate(_storm) as GameObject;
		_lightingStormLarge = Instantiate(_stormLarge) as GameObject;
		
		_lightingParticle = _lightingStorm.GetComponentsInChildren<ParticleSystem>();
		_lightingParticleLarge = _lightingStormLarge.GetComponentsInChildren<ParticleSystem>();
		
		_lightingCollider = _lightingStorm.GetComponent<BoxCollider>();
		_curSize = _lightingCollider.size;
		_normalSize = _lightingCollider.size ;
		// Strengthened size doubles only the x extent; for example a normal size of (4, 2, 6)
		// becomes (8, 2, 6).
		_strengthenSize = new Vector3(2 * _normalSize.x,  _normalSize.y, _normalSize.z);
		_lightingStorm.SetActive(false);
		_lightingStormLarge.SetActive(false);
		base.MRStart ();
		InitSkillByLevel ();
	}
	
	public override void MRUpdate ()
	{
		// While aiming, a held mouse button or touch casts a ray from the pointer into the scene
		// and moves the reticle to the hit; if the ray hits nothing the reticle keeps its last
		// position.
		if (_isReleasing)
		{
			if (Input.GetMouseButton(0) || Input.touchCount > 0)
			{
				_hasHoded = true;
				Ray tempRay = _camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(tempRay, out hit))
				{
					_reticleLighting.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
					_currentPos = _reticleLighting.transform.position;
				}
			}
			else
			{
				if (_hasHoded)
				{
					_hasHoded = false;
					SetLightingStorm(_currentPos);
					_reticleLighting.SetActive(false);
				}
			}
		}
		else
		{
			if (_isSkillWork)
			{
				// Duration counts down only while positive; on the frame it crosses zero the skill
				// finishes and emission stops on both storms.
				if(curduration >0)
				{
					curduration -= Time.deltaTime;
					if(curduration <=0)
					{
						skillFnish();
						foreach(ParticleSystem ps in _lightingParticle)
						{
							ps.enableEmission = false;
						}
						foreach(ParticleSystem ps in _lightingParticleLarge)
						{
							ps.enableEmission = false;
						}
						_isSkillWork = false;
					}
				}
				CheckCollisionWithNpc();
			}
		}
		base.MRUpdate ();
	}

	public override void Reset ()
	{
		_isReleasing = false;
		_reticleLighting.SetActive(false);
		
		_lightingStorm.SetActive(false);
		_lightingStorm.transform.position = _resetPos;
		_lightingStormLarge.SetActive(false);
		_lightingStormLarge.transform.position = _resetPos;
		
		foreach(ParticleSystem ps in _lightingParticle)
		{
			ps.enableEmission = false;
		}
		
		foreach(ParticleSystem ps in _lightingParticleLarge)
		{
			ps.enableEmission = false;
		}
		_colliderNPCs.Clear();
		_hasHoded = false;
		_isSkillWork = false;
		base.Reset ();
	}

	/// <summary>
	/// Refuses to cast while the previous cast is unfinished or no charges remain; a charge is
	/// spent before base.excute runs, and the main camera is fetched once for the aiming raycasts.
	/// </summary>
	public override void excute ()
	{
		if (!isSkillFinished || CurAbility.count <= 0)
			return;

		if (_camera == null)
			_camera = MRCameraManager.Instance.MainCamera as Camera;
		CurAbility.count--;
		base.excute ();
	}
	
	/// <summary>
	/// Both storms are moved to the runner but only the normal one is shown and emitting; the hit
	/// counter and list are cleared so the new cast can hit NPCs again.
	/// </summary>
	private void SetLightingStormOnPlayerPos()
	{
		_isReleasing = false;
		_lightingStorm.SetActive(true);
		
		_isSkillWork = true;
		
		_hasHurtNum = 0;
		_colliderNPCs.Clear();
		foreach(ParticleSystem ps in _lightingParticle)
		{
			ps.Play();
			ps.enableEmission = true;
		}
		
		_lightingStorm.transform.position = transform.position;
		_lightingStormLarge.transform.position = transform.position;
		_trackPos = _runner.TrackLine;;
		MRScene.Instance.FadeInOut.Flash (0.125f, 0.66f, 0, 0);
	}

	private void SetLightingStormOnCenter()
	{
		_isReleasing = false;
		_lightingStormLarge.SetActive(true);
		
		_isSkillWork = true;
		
		_hasHurtNum = 0;
		_colliderNPCs.Clear();
		foreach(ParticleSystem ps in _lightingParticleLarge)
		{
			ps.Play();
			ps.enableEmission = true;
		}
		
		_lightingStorm.transform.position = MRHelper.getTrackPositionByLength(2, _runner.MoveUtility.moveLength, 0);
		_lightingStormLarge.transform.position =  MRHelper.getTrackPositionByLength(2, _runner.MoveUtility.moveLength, 0);
		_trackPos = _runner.TrackLine;;
		MRScene.Instance.FadeInOut.Flash (0.125f, 0.66f, 0, 0);
	}

	/// <summary>
	/// Restarts the countdown from Duration, then lets CheckStrengthenSkill both pick the placement
	/// and set the hit box size.
	/// </summary>
	public override void doLogic ()
	{
		curduration = Duration;
		if(CheckStrengthenSkill())
		{
			SetLightingStormOnCenter();
		}else
		{
			SetLightingStormOnPlayerPos();
		}
		base.doLogic ();
	}
	
	/// <summary>
	/// Besides reporting whether the strengthened version applies, this sets _curSize, so it must
	/// run before hits are checked.
	/// </summary>
	public override bool CheckStrengthenSkill ()
	{
		if(base.CheckStrengthenSkill())
		{
			_curSize = _strengthenSize;
			return true;
		}else
		{
			_curSize = _normalSize;
			return false;
		}
	}

	/// <summary>
	/// Sets the reticle lighting.
	/// </summary>
	private void SetReticleLighting()
	{
		_hasHoded = false;
		_isReleasing = true;
		_reticleLighting.SetActive(true);
	}
	
	private void SetLightingStorm(Vector3 pos)
	{
		_isReleasing = false;
		_lightingStorm.SetActive(true);
		
		_isSkillWork = true;
		
		_hasHurtNum = 0;
		foreach(ParticleSystem ps in _lightingParticle)
		{
			ps.Play();
			ps.enableEmission = true;
		}
		
		_lightingStorm.transform.position = CheckNearTrackPos();  ;
		MRScene.Instance.FadeInOut.Flash (0.125f, 0.66f, 0, 0);
	}
	

	
	/// <summary>
	/// Checks the near track position.用于查找释放技能的位于蓝色轨道所在点
	/// </summary>
	/// <returns>The near track position.</returns>
	private Vector3 CheckNearTrackPos()
	{
		// Walks every second vertex of track 2 while the distance to the aim point keeps
		// shrinking, steps back once it stops shrinking within 10 units or a vertex passes the
		// aim's z, then shifts the chosen vertex sideways and forward to match the aim.
		int tempInt = 0;
		float plusZ = 0;
		Vector3 tempvector;
		float tempDis = 100000;
		float tempDis2,tempMinDis;
		for(;tempInt<_trackLine.TrackSpline.VertexCount;tempInt +=2)
		{
			tempvector = _trackLine.TrackSpline.GetPosition(tempInt);
			tempDis2 = Vector3.Distance(tempvector, _currentPos);
			tempMinDis = Mathf.Min(tempDis, tempDis2);
			//距离最近时的顶点会丢失，所以使用垂直距离最近且为最小值作为判断条件,以及当之点的Z值大于当前目标时
			if((tempMinDis < 10 && tempMinDis == tempDis)|| tempvector.z > _currentPos.z)
			{
				// tempMinDis equals tempDis only when this vertex is no closer than the best so
				// far, so the closest one was the previous vertex checked, two indices back.
				tempInt -= 2;				//最近的轨道点丢失了
				break;
			}
			tempDis = tempMinDis;
		}
		
		if(tempInt >= _trackLine.TrackSpline.VertexCount)
		{
			tempInt = _trackLine.TrackSpline.VertexCount -1;
		}
		tempvector = _trackLine.TrackSpline.GetPosition(tempInt);
		plusZ = _currentPos.z - tempvector.z;
		
		//这里需要加判定，是在主轨道0的时候稍右还是稍左，具体距离可以自己指定的，因为现在没有针对其他轨道，所以这样写没有问题
		if(_currentPos.x - tempvector.x > 1)
		{
			// Aim more than 1 unit to a side moves the point 2 units that way, and the aim's z
			// offset is then added; for example vertex (0, 0, 50) with aim (1.5, 0, 53) gives (2,
			// 0, 53), and aim (0.5, 0, 53) gives (0, 0, 53).
			tempvector = new Vector3(tempvector.x + 2, tempvector.y , tempvector.z );
		}else if(_currentPos.x - tempvector.x < -1)
		{
			tempvector = new Vector3(tempvector.x - 2, tempvector.y , tempvector.z);
		}
		tempvector = new Vector3(tempvector.x, tempvector.y , tempvector.z + plusZ);
		
		return tempvector;
	}
	
	/// <summary>
	/// 当前的技能范围与其他对象的碰撞检测
	/// 包括NPC，障碍物
	/// </summary>
	private void CheckCollisionWithNpc()
	{
		// Until SkillValue NPCs have been hit, each frame tests every NPC and obstacle against a
		// box centered on _currentPos, sized _curSize and oriented by the normal storm collider;
		// once the quota is reached the storm stops early.
		if(_hasHurtNum < SkillValue )
		{
			foreach (MRNPCControllerBase npc in MRScene.Instance.GetNPCControllers())
			{
				_tempBonds.center = _currentPos;
				_tempBonds.size = _curSize;
				if( !_colliderNPCs.Contains(npc) ) //没打到过
				{
					// The quota is checked again here because several NPCs can be hit in one
					// frame.
					if( npc._canBeAttacked && !npc.IsDead && npc.IsRunning && _hasHurtNum <SkillValue && !npc.IsInvincible ) //并且可以被攻击的，并且NPC没有死亡
					{
						// NPCs on an extra track are tested through their runner's OtherCenter
						// transform instead of the runner's own; a hit counts toward the quota,
						// marks the NPC, makes it jump and applies damage over time from
						// EffectDuration and EffectValue.
						if(!npc.IsExtraTrack && MRHelper.IntersectsOBB(npc.Runner.bodyBounds, npc.Runner.transform, _lightingCollider.transform, _tempBonds,false, 0) ) //相撞了
						{
							_hasHurtNum ++;
							_colliderNPCs.Add(npc);
							npc.OnJump();
                            npc.OnDOTDamage(EffectDuration, EffectValue);
                        }else if(npc.IsExtraTrack && 
						         MRHelper.IntersectsOBB(npc.Runner.bodyBounds, npc.Runner.OtherCenter.transform,
						                                _lightingCollider.transform, _tempBonds,false, 0) )
						{
							_hasHurtNum ++;
							_colliderNPCs.Add(npc);
							npc.OnJump();
							npc.OnDOTDamage(EffectDuration, EffectValue);
						}
					}
				}
			}
			//障碍物的问题，是碰到就会死，但这里不能让障碍物像NPC那样重新生成，进入灰色状态，只是简单的移除就可以了【但好像障碍物不多】对于玩家则当时碰撞的时候就直接死亡了
			foreach(MRObstacleController obstacle in MRScene.Instance.GetObstacles())
			{
				// Working obstacles inside the box play their collision camera animation, throw
				// their reward and play their collision animation.
				if(obstacle._isWork)
				{
					if(MRHelper.IntersectsOBB(obstacle.SpeedAffector.SpeedAffectorBounds, obstacle.transform, _lightingCollider.transform,_tempBonds,false,0))
					{
						obstacle.CollisionCameraAnimation();
						obstacle.CollisionThrowReward();
						obstacle.CollisionAnimation();
					}
				}
			}
		}else
		{
			// Zeroing curduration stops MRUpdate's countdown from calling skillFnish a second
			// time.
			if(_isSkillWork)
			{
				_isSkillWork = false;
				foreach(ParticleSystem ps in _lightingParticle)
				{
					ps.enableEmission = false;
				}
				
				foreach(ParticleSystem ps in _lightingParticleLarge)
				{
					ps.enableEmission = false;
				}
				curduration = 0;
				skillFnish();
			}
		}
	}
	
	/// <summary>
	/// 手指接触屏幕立即显示技能放置的位置
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="arg">Argument.</param>
	private void touchDown(object sender,MRMultiTouchEventArg arg){
        Vector3 pos = (Vector3)arg.touchInfo.currentPosition;
        UpdateLightingStormPos(pos);
	}

    /// <summary>
    /// 释放技能时，在屏幕上显示默认位置，
    /// </summary>
    /// <param name="pos"></param>
    private void UpdateLightingStormPos(Vector3 pos)
    {
    	if (Input.touchCount > 0 )
        {
            _hasHoded = true;
            Ray tempRay = _camera.GetComponent<Camera>().ScreenPointToRay(pos);
            RaycastHit hit;
            if (Physics.Raycast(tempRay, out hit))
            {
                _reticleLighting.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
                _currentPos = _reticleLighting.transform.position;
            }
        }
        else
        {
            if (_hasHoded)
            {
                _hasHoded = false;
                SetLightingStorm(_currentPos);
                _reticleLighting.SetActive(false);
            }
        }
	}
}
