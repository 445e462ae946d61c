/*
 * Moves an object along five lane points: MRMoveLogic instantiates the MoveLogicObj prefab,
 * parents it under MoveLogicGroup, places it at the tracked object and collects its MoveInTrack_0
 * to MoveInTrack_4 children, and MRMoveUtility wraps that logic with progress counters and a start
 * lane. The lane-aware constructor first destroys the logic object of any registered utility
 * driving the same track, then registers itself in MRScene's MoveUtilityGroup. Reset zeroes the
 * counters and snaps the track to its start lane. MRLaneChangedEventArgs carries the lanes before
 * and after a switch.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class MRLaneChangedEventArgs : EventArgs
{
    public MRTrackLine oldLane;
    public MRTrackLine newLane;

	public MRLaneChangedEventArgs()
	{
	}
}

public class MRMoveUtility
{
    public Transform transform;
	public Transform trackTransform;
    public float forwardLength;
    public float moveLength;
    public float frameLength;
    public int splineIndex;
    public Vector3 startPosition;
    public float startPoint;
    /// <summary>
    /// Lane index into MoveInTrack, 0 to 4; 2 is the middle lane and matches MRMoveLogic.Reset's
    /// default.
    /// </summary>
    public int startTrack = 2;
    public MRMoveLogic moveLogic;

    public Vector3 adjustPosition;
    public Quaternion adjustRotation;

    public MRMoveUtility(Transform transform, Vector3 startPosition)
    {
        this.transform = transform;
        this.startPosition = startPosition;
        Reset();
    }

    public MRMoveUtility(Transform trans, Vector3 startPosition, int trackID)
    {
        MRMoveUtility targetUtility = null;
        // Every utility driving the same track has its logic object destroyed, but targetUtility
        // keeps only the last match, so only that one leaves the group.
        foreach (var item in MRScene.Instance.MoveUtilityGroup)
        {
            if (item.moveLogic.CurMoveTrack == trans)
            {
                targetUtility = item;
                GameObject.Destroy(item.transform.gameObject);
            }
        }
        // Removal waits until after the loop, since changing a List during foreach throws.
        MRScene.Instance.MoveUtilityGroup.Remove(targetUtility);

        moveLogic = new MRMoveLogic(trans);
        // From here transform is the instantiated logic root and trackTransform is the caller's
        // object, so Reset's local rotation and scale apply to the root.
        this.transform = moveLogic.MoveInLine;
        trackTransform = moveLogic.CurMoveTrack;
        this.startPosition = startPosition;
        startTrack = trackID;
        Reset();
        if (!MRScene.Instance.MoveUtilityGroup.Contains(this))
        {
            MRScene.Instance.MoveUtilityGroup.Add(this);
        }
    }

    public MRMoveUtility(Transform transform, Vector3 startPosition, bool isFlyFish)
    {
        this.startPosition = startPosition;
        // Only the pose is copied; transform and moveLogic stay unset, which is why ResetFlyFish
        // is called instead of Reset.
        adjustPosition = transform.position;
        adjustRotation = transform.rotation;
        ResetFlyFish();
    }

    /// <summary>
    /// 重置移动相关参数
    /// </summary>
    public void Reset()
    {
        forwardLength = 0;
        moveLength = 0;
        splineIndex = 0;
        transform.localRotation = Quaternion.identity;
        transform.localScale = new Vector3(1, 1, 1);

        if (moveLogic != null)
        {
            moveLogic.Reset(startTrack);
        }
    }

    /// <summary>
    /// 重置飞鱼move相关参数
    /// </summary>
    public void ResetFlyFish()
    {
        forwardLength = 0;
        moveLength = 0;
        splineIndex = 0;
    }
    
    public void ResetTOStartPosition()
    {
        transform.localPosition = startPosition;
		trackTransform.position = GetStartTrackPosition ();
    }

    public void SetTrackGroupPosition(int index, Vector3 pos)
    {
        moveLogic.SetTrackGroupPosition(index, pos);
    }

    public void SetTrackPosition(int index)
    {
        if (moveLogic != null) {
            moveLogic.SetTrackPosition (index);
        }
    }

    public Vector3 GetStartTrackPosition()
    {
        return moveLogic.GetStartTrackPosition(startTrack);
    }
}

public class MRMoveLogic
{
    public GameObject MoveLogicObj;
    public Transform MoveInLine;
    public Transform[] MoveInTrack;
    public Transform CurMoveTrack;

    public MRMoveLogic(Transform trans)
    {
        GameObject obj = Singleton<CALVINEX.MRAssetManager>.Instance.Load("MoveLogicObj") as GameObject;
        MoveLogicObj = GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
        MoveInLine = MoveLogicObj.transform;
        MoveInLine.transform.parent = MRHelper.FindInChildren(Singleton<MRData>.Instance.gameObject, "MoveLogicGroup", false).transform;
        MoveLogicObj.transform.position = trans.position;
        MoveInTrack = new Transform[5];
        for (int i = 0; i < MoveInTrack.Length; i++)
        {
            MoveInTrack[i] = MoveInLine.FindChild("MoveInTrack_" + i);
        }
        CurMoveTrack = trans;
        CurMoveTrack.rotation = MoveInLine.rotation;
    }

    public void SetTrackGroupPosition(int index, Vector3 pos)
    {
        // Stores pos relative to the root's world position: a root at (10,0,0) and pos (12,0,0)
        // put the lane at (2,0,0).
        MoveInTrack[index].position = pos - MoveInLine.transform.position;
    }

    public Vector3 GetMoveVector(int curIndex, int targetIndex)
    {
        // Unit direction from the current lane to the target; equal indices give a zero vector.
        return Vector3.Normalize(MoveInTrack[targetIndex].position - MoveInTrack[curIndex].position);
    }

    public void SetTrackPosition(int index)
    {
        CurMoveTrack.position = MoveInTrack[index].position;
    }

    public void Reset(int index = 2)
    {
        CurMoveTrack.position = MoveInTrack[index].position;
        CurMoveTrack.rotation = MoveInLine.rotation;
    }

    public Vector3 GetStartTrackPosition(int index)
    {
        return MoveInTrack[index].position;
    }
}
