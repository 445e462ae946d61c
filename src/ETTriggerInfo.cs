/*
 * ETTriggerData is the serializable record of one trigger, filled from a TriggerInfo plus its
 * parent group or copied from another record. Each fill recomputes need* flags that mark fields
 * differing from their defaults. ETTriggerInfo owns one record and keeps, as its child, an NPC
 * prefab instance matching _objectType, rebuilding it on Init and on every gizmo draw. Positions
 * are the parent group's _length plus this trigger's own length. UpdateTriggerPos derives that
 * length from where the object sits, and the two player-driven methods, called from
 * ETPlayerInfo.CheckPos, shift the trigger while the player is within 50 units past the group.
 */
using UnityEngine;

[System.Serializable]
public class ETTriggerData
{
	
	
	public int _triggerindex = 0;
	public string _name = "Trigger";
	public StageObjectType _objectType = StageObjectType.Npc_Ball_Spike;
	public int _length = 0;
	public int _trackId = 0;
	public int _numSpawns = 1;
	public float _timeBetweenSpawns = 1;
	public float _delayTime = 0;
	public int _pickupSpeed = 20;
	public int _hp = 1;
	public float _rotation = 0;
	public int _actionMode = 0;
	public int _npcType = 0;
	public float _closeDistance = 0;
	public int _skillCount = 0;
	public float _offset = 30;
	public float _height = 0;
	public AppearType _appearType = AppearType.FromLopAway;

	/// <summary>
	/// Reassigned from the transform's parent in each positioning method, so it follows
	/// reparenting.
	/// </summary>
	public ETTriggerGroupInfo _parentTriggerGroup;

	//Toggle
	public bool needNumSpawns = false;
	public bool needDelayTime = false;
	public bool needPickupSpeed = false;
	public bool needHp = false;
	public bool needRotation = false;
	public bool needactionMode = false;
	public bool neednpcType = false;
	public bool needCloseDistance = false;
	public bool needSkillCount = false;
	public bool needheight = false;
	public bool needappearType = false;
	
	public ETTriggerData()
	{
		
	}

	public ETTriggerData(ETTriggerData info)
	{
		Init(info);
	}

	public void Init(TriggerInfo info,ETTriggerGroupInfo parent)
	{
		_triggerindex = info.triggerIndex;
		_name = info.name;
	    _objectType = info.objectType;
		_length = info.length;
		_trackId  = info.trackId;
		_numSpawns = info.numSpawns;
		_timeBetweenSpawns = info.timeBetweenSpawns;
		_delayTime = info.delayTime;
		_pickupSpeed = info.pickupSpeed;
		_hp = info.hp;
		_rotation = info.rotation;
		_actionMode = info.actionMode;
		_npcType = info.npcType;
		_closeDistance = info.closeDistance;
		_skillCount = info.skillCount;
		_offset = info.offset;
		_height = info.Height;
		_appearType = info.NpcAppearType;
		_parentTriggerGroup = parent;
		CheckToggle();
	}

	public  void Init(ETTriggerData info)
	{
		_triggerindex = info._triggerindex;
		_name = info._name;
		_objectType = info._objectType;
		_length = info._length;
		_trackId  = info._trackId;
		_numSpawns = info._numSpawns;
		_timeBetweenSpawns = info._timeBetweenSpawns;
		_delayTime = info._delayTime;
		_pickupSpeed = info._pickupSpeed;
		_hp = info._hp;
		_rotation = info._rotation;
		_actionMode = info._actionMode;
		_npcType = info._npcType;
		_closeDistance = info._closeDistance;
		_skillCount = info._skillCount;
		_offset = info._offset;
		_height = info._height;
		_appearType = info._appearType;
		_parentTriggerGroup = info._parentTriggerGroup;
		CheckToggle();
	}

	/// <summary>
	/// Each flag is set when its field differs from its initializer, e.g. a _pickupSpeed of 25
	/// against 20 sets needPickupSpeed. Flags are not cleared here, and _appearType is compared
	/// with the enum's zero value.
	/// </summary>
	void CheckToggle()
	{

		if(_numSpawns !=1 )
		{
			needNumSpawns = true;
		}

		if(_delayTime != 0)
		{
			needDelayTime = true;
		}

		if(_pickupSpeed != 20)
		{
			needPickupSpeed = true;
		}

		if(_hp != 1)
		{
			needHp = true;
		}

		if(_rotation != 0)
		{
			needRotation = true;
		}

		if(_actionMode != 0)
		{
			needactionMode = true;
		}

		
		if(_npcType != 0)
		{
			neednpcType = true;
		}

		
		if(_closeDistance != 0)
		{
			needCloseDistance = true;
		}

		if(_skillCount != 0)
		{
			needSkillCount = true;
		}

		if(_height != 0)
		{
			needheight = true;
		}

		if(_appearType != 0)
		{
			needappearType = true;
		}
	}
}

public class ETTriggerInfo : MonoBehaviour {

	public ETTriggerData _triggerdata;

	/// <summary>
	/// Trigger length captured by UpdateTriggerPos; it stays 0 until that runs, and
	/// UpdatePosByPlayer offsets from it.
	/// </summary>
	int _temLength;
	GameObject npc;
	/// <summary>
	/// Type the current prefab was built for; starts at the enum's zero value.
	/// </summary>
	StageObjectType _oldobjectType;

	public void ETInit()
	{
		if(_triggerdata == null)
		{
			_triggerdata = new ETTriggerData();
		}
	}

	public void UpdateTriggerPos()
	{
		_triggerdata._parentTriggerGroup = this.transform.parent.GetComponent<ETTriggerGroupInfo>();
		int groupLength = _triggerdata._parentTriggerGroup._triggergroupdata._length;
		float npcLength = 0;
		// Fly fish keep their stored length and are only rotated and placed; other types take
		// their length from their current position.
		if(_triggerdata._objectType == StageObjectType.Npc_Fly_Fish)
		{
			this.transform.localEulerAngles = new Vector3(0,_triggerdata._rotation,0);
			MRTrigger2.UpdatePositon(this.transform,(groupLength + _triggerdata._length),_triggerdata._trackId);	
		}else
		{
			// Length is measured from the group start: the value MRTrigger2.GetLength gives for
			// this z, minus the group length.
			_triggerdata._length = MRTrigger2.GetLength(this.transform,this.transform.position.z) - groupLength;
			
			npcLength = _triggerdata._length;
			_temLength = _triggerdata._length;

			// Height is kept only for pickup groups; any other group type resets it to 0 before
			// placement.
			if(_triggerdata._parentTriggerGroup._triggergroupdata._triggerType != TriggerType.Pickup)
			{
				_triggerdata._height = 0;
			}
			
			MRTrigger2.UpdatePositon(this.transform,(groupLength + npcLength),_triggerdata._trackId,_triggerdata._height);
		}
	}

	/// <summary>
	/// True while the player is in range; OnDrawGizmos then draws a larger marker.
	/// </summary>
	bool _MoveAuto = false;
	public void UpdatePosByPlayer(Transform _player)
	{
		_triggerdata._parentTriggerGroup = this.transform.parent.GetComponent<ETTriggerGroupInfo>();
		int groupLength =  _triggerdata._parentTriggerGroup._triggergroupdata._length;
		// Looks up the gameplay by the parent gameplay object's name; on a miss the XML is
		// reloaded and level 1 is used for this call.
		GamePlayInfo gameplayInfo = GamePlayInfoMgr.GetInstance().getInfoByName(_triggerdata._parentTriggerGroup._triggergroupdata._parentGamePlay.name);
		float playerSpeed = 8.3f;
		int level =1;
		if(gameplayInfo != null)
		{
			level = gameplayInfo.npcLevel;
		}else{
			MRTrigger2.UnloadXML();
			MRTrigger2.ParseXml();

		}

		NpcInfo npcInfo = NpcInfoMgr.GetInstance().GetInfoByType(_triggerdata._objectType,level);
		if(npcInfo == null)
		{
			return;
		}
		float npcMaxSpeed = npcInfo.MaxSpeed;
		
		// Distance of the player past the group along local z; outside 0 to 50 the trigger sits at
		// its rest length.
		float distanceZ = _player.localPosition.z - _triggerdata._parentTriggerGroup.transform.localPosition.z;
		if( distanceZ  < 0 || distanceZ > 50)
		{
			distanceZ = 0;
			if(_MoveAuto)
			{
				_MoveAuto = false;
			}
		}else
		{
			// The first playerSpeed units give no offset; beyond that the trigger advances scaled
			// by the NPC speed ratio. Example: group 100, _temLength 10, distance 20 and MaxSpeed
			// 10 give (20-8.3)*10/8.3 ≈ 14.1, so position 124.1.
			distanceZ = (distanceZ > playerSpeed)?(distanceZ -playerSpeed):0;
			_triggerdata._length = _temLength;
			if(!_MoveAuto)
			{
				_MoveAuto = true;
			}
		}


		
		MRTrigger2.UpdatePositon(this.transform,(groupLength + _temLength + distanceZ * npcMaxSpeed/playerSpeed),_triggerdata._trackId);
	}

	public void UpdateFlyfishPos(Transform _player)
	{
		_triggerdata._parentTriggerGroup = this.transform.parent.GetComponent<ETTriggerGroupInfo>();
		Vector3 flyfishMainPos;
		float flyfishvelocity = 5f;
		float playerSpeed = 8.3f;
		// An empty NPC table triggers a reload from XML before the speed lookup.
		if(NpcInfoMgr.GetInstance().Infos.Count == 0)
		{
			MRTrigger2.UnloadXML();
			MRTrigger2.ParseXml();
		}
		flyfishvelocity = NpcInfoMgr.GetInstance().GetNpcInfo(143,1).MaxSpeed;

		// Heading from _rotation in degrees: 90 gives an x offset equal to the speed and a z
		// offset of 0.
		float flyfishxoffset = Mathf.Sin(Mathf.PI*_triggerdata._rotation/180.0f)*flyfishvelocity*1.0f;
		float flyfishzoffset = Mathf.Cos(Mathf.PI*_triggerdata._rotation/180.0f)*flyfishvelocity*1.0f;

		float distanceZ = _player.localPosition.z - _triggerdata._parentTriggerGroup.transform.localPosition.z;
		if( distanceZ  < 0 || distanceZ > 50)
		{
			distanceZ = 0;
		}

		// Tracks above 2 start at x 15 and move toward negative x; the rest start at -15 and, with
		// the distance negated, move toward positive x.
		if(_triggerdata._trackId>2)
		{
			flyfishMainPos = new Vector3(15,0f,_triggerdata._length);
			this.transform.localEulerAngles = new Vector3(0,_triggerdata._rotation,0);
		}else
		{
			flyfishMainPos = new Vector3(-15f,0f,_triggerdata._length);
			this.transform.localEulerAngles = new Vector3(0,_triggerdata._rotation,0);
			distanceZ = -distanceZ;
		}
		// z grows by the absolute distance on both sides. Example: rotation 90, speed 5 and
		// distance 16.6 on a high track give x = 15 - 16.6*5/8.3 = 5.
		this.transform.localPosition = new Vector3(flyfishMainPos.x - ((distanceZ) * flyfishxoffset/playerSpeed),flyfishMainPos.y,flyfishMainPos.z + Mathf.Abs(distanceZ) * flyfishzoffset/playerSpeed);
	}

	public void Init(TriggerInfo info,ETTriggerGroupInfo parent)
	{
		ETInit();
		_triggerdata.Init(info,parent);
		LoadNpcPrefab();
	}

	public void Init(ETTriggerData data)
	{
		ETInit();
		_triggerdata.Init(data);
		LoadNpcPrefab();
	}

	public void LoadNpcPrefab()
	{
		if(_triggerdata == null)
		{
			return;
		}

		// Rebuilds only when the type has changed, clearing the old instance and every child
		// before placing the new prefab at the local origin.
		if(_oldobjectType != _triggerdata._objectType)
		{
			if(npc != null)
			{
				DestroyImmediate(npc);
				
			}

			for(int i = this.transform.childCount - 1;i >= 0;i--)
			{
				DestroyImmediate(transform.GetChild(i).gameObject);
				
			}

			_oldobjectType = _triggerdata._objectType;
			
			StageObjectInfo objInfo = StageObjectInfoMgr.GetInstance().GetInfoByType(_triggerdata._objectType);
			
			// The same load is tried up to four times before instantiating.
			GameObject prefab = Singleton<CALVINEX.MRAssetManager>.Instance.Load(objInfo.Prefab) as GameObject;
			if(prefab == null)
			{
				prefab = Singleton<CALVINEX.MRAssetManager>.Instance.Load(objInfo.Prefab) as GameObject;
			}
			if(prefab == null)
			{
				prefab = Singleton<CALVINEX.MRAssetManager>.Instance.Load(objInfo.Prefab) as GameObject;
			}

			if(prefab == null)
			{
				prefab = Singleton<CALVINEX.MRAssetManager>.Instance.Load(objInfo.Prefab) as GameObject;
			}


			npc = GameObject.Instantiate(prefab) as GameObject;
			
			npc.transform.parent = this.transform;
			npc.transform.localPosition = Vector3.zero;

		}
	}

	void OnDrawGizmos()
	{

		// Runs on every gizmo draw, so changing _objectType in the inspector swaps the model; the
		// instance is then snapped to this trigger's position.
		LoadNpcPrefab();

		if(npc != null)
		{
			npc.transform.parent = this.transform;
			npc.transform.position = this.transform.position;
		}

		Gizmos.DrawIcon(this.transform.position,"Trigger",false);
		Gizmos.color = new Color(0,0.5f,0.5f,0.5f);
		Gizmos.DrawSphere(this.transform.position,0.5f);
		if(_MoveAuto)
		{
			Gizmos.color = new Color(0.9f,0.1f,0.5f,0.5f);
			Gizmos.DrawSphere(this.transform.position,1.5f);
		}

	}
	

}
