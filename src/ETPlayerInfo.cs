/*
 * Tracks moving trigger objects and, when CheckPos is called, moves each one relative to this
 * object's transform. Fly fish go through UpdateFlyfishPos and every other registered object
 * through UpdatePosByPlayer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ETPlayerInfo : MonoBehaviour {


	public GameObject _player;

	public float _playerSpeed = 8.3f;
	List<GameObject> _flyfishs = new List<GameObject>();
	List<GameObject> _npcs = new List<GameObject>();


	/// <summary>
	/// obj must carry an ETTriggerInfo whose data is set; adding the same object twice has no
	/// effect.
	/// </summary>
	public void AddMoveObj(GameObject obj)
	{
		if(obj.GetComponent<ETTriggerInfo>()._triggerdata._objectType == StageObjectType.Npc_Fly_Fish)
		{
			if(!_flyfishs.Contains(obj))
			{
				_flyfishs.Add(obj);
			}
		}else
		{
			if(!_npcs.Contains(obj))
			{
				_npcs.Add(obj);
			}
		}
	}

	public void CheckPos()
	{
		foreach(GameObject obj in _flyfishs)
		{
			// Destroyed objects stay in the lists and are skipped here.
			if(obj != null)
			{

				obj.GetComponent<ETTriggerInfo>().UpdateFlyfishPos(this.transform);
			}



		}


		foreach(GameObject obj in _npcs)
		{
			if(obj != null)
			{
				
				obj.GetComponent<ETTriggerInfo>().UpdatePosByPlayer(this.transform);
			}
			
			
			
		}


	}
	



}
