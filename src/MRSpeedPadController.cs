/*
 * Places a speed pad on a track line. MRStart loads the pad's prefab under this object, sets its
 * speed affector to factor 2 of type SpeedPad, and moves the object along the line by Length plus
 * TriggerLength. RandomReset repeats only the placement, and Reset has nothing to restore.
 */
using System;
using CALVINEX;
using UnityEngine;

public class MRSpeedPadController : MonoBehaviour
{
	public StageObjectType type = StageObjectType.SPEED_PAD;
	private GameObject _slowRender;

	private StageObjectInfo _info;
	private MRSpeedAffector _affector;
	public int TrackId;
	public float Length;
	public float TriggerLength;
	public MRSpeedAffector SpeedAffector
	{
		get { return _affector; }
	}

	public void MRStart()
	{
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		var prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if (prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		_slowRender = (GameObject) UnityEngine.Object.Instantiate(prefab);
		_slowRender.transform.parent = this.transform;
		_slowRender.transform.localPosition = Vector3.zero;
		_slowRender.transform.localRotation = Quaternion.identity;
		this._affector = this.GetComponentInChildren<MRSpeedAffector>();
		// A factor above 1, unlike the 0.66 hurdles and obstacles use.
		this._affector.affectFactor = 2f;
		this._affector.affectType = AffectorType.SpeedPad;


        MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
        MRTrackSpline spline = line.TrackSpline;
        MRMoveUtility util = new MRMoveUtility(this.transform, line.StartPoint, TrackId);
        MRHelper.ForwardInTrackLine(util, line, Length + TriggerLength, true);
    }
    
    public void RandomReset()
	{
		MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
		MRTrackSpline spline = line.TrackSpline;
		MRMoveUtility util = new MRMoveUtility(this.transform, line.StartPoint, TrackId);
		// Unlike the other controllers' RandomReset this does not call Reset, which is empty here.
		MRHelper.ForwardInTrackLine(util, line, Length + TriggerLength, true);
	}

	public void Reset()
	{
	}
}
