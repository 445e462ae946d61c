/*
 * ETTriggerGroupData is the serializable record of one trigger group, filled either from a
 * TriggerGroupInfo plus its parent gameplay or by copying another record. Each fill recomputes the
 * needCameraMode and needPlayController flags. ETTriggerGroupInfo owns one such record, creates it
 * before any Init if it is missing, and places its transform by the group's _length through
 * MRTrigger2 when built from a TriggerGroupInfo. Its triggers are the direct children carrying
 * ETTriggerInfo, recomputed on enable and on every gizmo draw and joined to the group by gizmo
 * lines.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ETTriggerGroupData
{
	
	public int _groupindex = 0;
	public string _groupName = "TriggerGroup";
	public int _length = 0;
	public TriggerType _triggerType = TriggerType.Fight;

	public int _isChaserTrigger = 0;
	public PlayerControlType _cameraMode = PlayerControlType.normal;
	/// <summary>
	/// -1 means no camera effect; CheckToggle sets needCameraMode for any other value.
	/// </summary>
	public int _cameraEffect = -1;
	public float _intervalTime = 0;

	List<GameObject> _children;

	public ETGamePlayInfo _parentGamePlay;

	//Toggle
	public bool needCameraMode = false;
	public bool needPlayController = false;




	public ETTriggerGroupData()
	{
		
	}

	/// <summary>
	/// Copy constructor; the parent gameplay reference is shared with the source, not duplicated.
	/// </summary>
	public ETTriggerGroupData(ETTriggerGroupData data)
	{
		Init(data);
	}

	public void Init(TriggerGroupInfo info,ETGamePlayInfo parent)
	{
		_groupindex = info.groupIndex;
		_groupName = info.groupName;
		_length = info.length;
		_triggerType = info.triggerType;
		_isChaserTrigger = info.isChaserTrigger;
		_cameraEffect = info.cameraEffect;
		_cameraMode = info.cameraMode;
		_intervalTime = info.intervalTime;
		_parentGamePlay = parent;
		CheckToggle();
	}

	public  void Init(ETTriggerGroupData info)
	{
		_groupindex = info._groupindex;
		_groupName = info._groupName;
		_length = info._length;
		_triggerType = info._triggerType;
		_isChaserTrigger = info._isChaserTrigger;
		_cameraEffect = info._cameraEffect;
		_cameraMode = info._cameraMode;
		_intervalTime = info._intervalTime;
		_parentGamePlay = info._parentGamePlay;
		CheckToggle();
	}

	/// <summary>
	/// Flags are only ever set to true here, so re-initialising from data with default values
	/// leaves an earlier true flag in place.
	/// </summary>
	void CheckToggle()
	{
		if(_cameraEffect != -1)
		{
			needCameraMode = true;
		}

		if(_cameraMode != PlayerControlType.normal)
		{
			needPlayController = true;
		}
		
		
	}


}

public class ETTriggerGroupInfo : MonoBehaviour {

	/// <summary>
	/// Static, so across all groups it holds the last one whose selection gizmo was drawn; nothing
	/// here sets isselected back to false.
	/// </summary>
	public static GameObject selectedGameObject;
	public bool isselected = false;
    
	public ETTriggerGroupData _triggergroupdata;


	List<GameObject> _children = new List<GameObject>();



	public void ETInit()
	{
		if(_triggergroupdata == null)
		{
			_triggergroupdata = new ETTriggerGroupData();
		}
	}

    public void Init(TriggerGroupInfo info,ETGamePlayInfo parent)
	{
		ETInit();
		_triggergroupdata.Init(info,parent);
		// Only this overload repositions the transform; the copy overload leaves it where it is.
		MRTrigger2.UpdatePositon(this.transform,_triggergroupdata._length );

	}

	public void Init(ETTriggerGroupData data)
	{
		ETInit();
		_triggergroupdata.Init(data);
	}

    /// <summary>
    /// Only direct children are scanned, so triggers nested deeper are not listed.
    /// </summary>
    private List<GameObject> ComputeChildObjects()
    {
		List<GameObject> temps = new List<GameObject>();
        for (int i = 0; i < this.transform.childCount; i++)
        {
			GameObject tem = this.transform.GetChild(i).gameObject;
			ETTriggerInfo info = tem.GetComponent<ETTriggerInfo>();
			if(info != null)
			{
				temps.Add(tem);
			}


		}
		
		return temps;
	}

	void OnEnable()
	{
		_children = ComputeChildObjects();
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(this.transform.position,"TriggerGroup",false);
		Gizmos.color = new Color(1,0,0,0.5f);
		Gizmos.DrawCube(this.transform.position,new Vector3(8.0f,0.5f,0.5f));

		
		// Recomputed on every draw, so added or removed children show up without re-enabling the
		// object.
		_children = ComputeChildObjects();
        foreach (GameObject child in _children)
        {
			if(child != null)
			{
				
				Gizmos.color = new Color(0.2f,0.8f,0.5f,1.0f);
				Gizmos.DrawLine(this.transform.position,child.transform.position);
			}
		}
		


		
	}

	void OnDrawGizmosSelected()
	{
		isselected = true;
		selectedGameObject = this.gameObject;

		Gizmos.color = Color.yellow;
		Gizmos.DrawCube(this.transform.position,new Vector3(8.0f,1.0f,1.0f));
		_children = ComputeChildObjects();
		foreach(GameObject child in _children)
		{
			if(child != null)
			{
				Gizmos.DrawLine(this.transform.position,child.transform.position);
				Gizmos.DrawWireSphere(child.transform.position,2.0f);

			}
		}
	}
}
