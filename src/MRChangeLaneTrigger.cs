/*
 * Spawns a lane-change marker model under this object and can move the object a set distance along
 * a track line. Its bounds come from the first MeshRenderer found among its children.
 */
using UnityEngine;
using System.Collections.Generic;
using CALVINEX;

public class MRChangeLaneTrigger : MonoBehaviour
{
	public StageObjectType type = StageObjectType.ChangeLine;
	private GameObject _lineRender;
	private StageObjectInfo _info;
	private MRMoveUtility utility;
	
	public List<MRNPCControllerBase> affectNPCs;
	public int actionMode = 0;
	public bool toLeft = false;
	public int trackId=0;
	public float length;
	public float triggerLength;
	
	void Start()
	{
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		GameObject prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if(prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		_lineRender = GameObject.Instantiate(prefab) as GameObject;
		_lineRender.transform.parent = transform;
		_lineRender.transform.localPosition = Vector3.zero;
		_lineRender.transform.localRotation = Quaternion.identity;
		
		// Start snaps the object back to the parent origin, so SetPosition must run after Start to
		// keep the track placement.
		transform.localPosition = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		affectNPCs = new List<MRNPCControllerBase>();
		
		
		_render = gameObject.GetComponentInChildren<MeshRenderer>();
	}

	public void SetPosition()
	{
		MRTrackLine _line = MRScene.Instance.GetTrackLine(2);
		MRTrackSpline _spline = _line.TrackSpline;
		MRMoveUtility _boxUtility = new MRMoveUtility(transform,_line.StartPoint,_line.trackId);
		MRHelper.ForwardInTrackLine(_boxUtility,_line,length+triggerLength,true);
	}
	
	MeshRenderer _render;
	
	public Bounds TriggerBounds
	{
		get
		{
			// These bounds are read live from the renderer, so they follow the object after it
			// moves. They are unavailable until Start has cached _render.
			return _render.bounds;
		}
	}
}
