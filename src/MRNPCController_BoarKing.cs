/*
 * Lets a boar king NPC cover two lanes: its own trackId and, when trackId is below 4, the next
 * one. MRStart sets that extra lane and shifts the render sideways. It also finds or creates an
 * ExtraCenter child two units to the right, and swaps in bounds that are three units wide and
 * centred on the render.
 */
using UnityEngine;

public class MRNPCController_BoarKing : MRNPCController {
    GameObject _extraCenterObj;
    private Vector3 _adjustVec = new Vector3(0.65f, 0f, 0f);
    /// <summary>
    /// Each read copies the cached ExtraCenter child into the base field before returning it.
    /// </summary>
    public override GameObject ExtraCenterPosition
    {
        get
        {
            _extraCenterPosition = _extraCenterObj;
            return _extraCenterPosition;
        }
    }

    public override void MRStart()
    {
        base.MRStart();
        _isExtraTrack = true;
        if(trackId < 4)
        {
            _extraTrackID = new int[1];
            _extraTrackID[0] = trackId + 1;
        }
        _npcRender.transform.localPosition = _adjustVec;
        _extraCenterObj = MRHelper.FindInChildren(gameObject, "ExtraCenter", false);
        if(null == _extraCenterObj)
        {
            _extraCenterObj = new GameObject("ExtraCenter");
            _extraCenterObj.transform.SetParent(transform, false);
            _extraCenterObj.transform.localPosition = new Vector3(2, 0, 0);
        }
        _runner.UseCenter = false;
        _runner.OtherCenter = _npcRender;
        _runner.bodyBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(3, 2, 5));
        _runner.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(3, 1.5f, 1.5f));
        _runner.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(3, 2f, 2f));
        _runner.triggerBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(3, 2f, 2f));
    }

    /// <summary>
    /// For example, trackId 2 gets extra lane 3, so targets 2 and 3 return true and 4 returns
    /// false. At trackId 4 or above, MRStart adds no extra lane.
    /// </summary>
    public override bool CheckAttackTrack(int targetTrack)
    {
        if (targetTrack == trackId)
            return true;
        if(_extraTrackID != null)
        {
            for(int i = 0; i < _extraTrackID.Length; i++)
            {
                if (targetTrack == _extraTrackID[i])
                    return true;
            }
        }
        return false;
    }
}
