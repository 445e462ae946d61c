/*
 * Tracks one runner's passage through one speed affector zone and reports entry and exit as single
 * events, and it also offers point-in-zone tests for an NPC and for a point ahead of the runner.
 * CheckCollision keeps its state in moveIn and moveOut, so a pair yields at most one entry and one
 * exit until Reset clears the flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 角色速度影响器碰撞判断器
/// </summary>
public class MRRunnerAffectorPair
{
    /// <summary>
    /// 普通Runner
    /// </summary>
    public MRRunner runner;

    /// <summary>
    /// 速度影响器
    /// </summary>
    public MRSpeedAffector affector;

    public bool moveIn;

    public bool moveOut;

    public bool isFirstMoveIn;

    private MRScene _scene;

    public MRRunnerAffectorPair(MRRunner runner, MRSpeedAffector affector)
    {
        this.runner = runner;
        this.affector = affector;
        moveIn = false;
        moveOut = false;
        isFirstMoveIn = false;
        _scene = MRScene.Instance;
    }

	/// <summary>
	/// 判断角色于singlepair中前面的点是否碰撞(速度增加)
	/// </summary>
	/// <returns></returns>
	public bool CheckFrontCollision()
	{
        // The probe point sits 0.25 up and two track widths ahead on z, so with a TrackWidth of
        // 1.5 it is 3 units ahead.
        Vector3 runerFrontPos = this.runner.transform.position + new Vector3(0f, 0.25f, MRScene.Instance.TrackWidth * 2);
		List<MRRunnerAffectorPair> affectorList = _scene.GetAffectorPair();
		foreach (MRRunnerAffectorPair pair in affectorList)
		{
			// Every affector pair in the scene is checked, not only this one, against a 2×2×8 box
			// that ends at the affector's centre z, so a centre z of 20 covers z from 12 to 20.
			Bounds bounds = new Bounds(pair.affector.SpeedAffectorBounds.center - new Vector3(0, 0, 4), new Vector3(2, 2, 8));
			if (bounds.Contains(runerFrontPos))
			{
				return true;
			}
		}
		return false;
	}

    public bool CheckCollisonWithNpc(MRNPCControllerBase npc)
    {
        if (!npc.IsDead && !npc.IsHurted)
        {
            if (affector.SpeedAffectorBounds.Contains(npc.transform.position + new Vector3(0f, 0.25f, 0f)))
            {
                return true;
            }
            else if (npc.IsExtraTrack && affector.SpeedAffectorBounds.Contains(npc.ExtraCenterPosition.transform.position + new Vector3(0f, 0.25f, 0f)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 碰撞判断
    /// </summary>
    /// <returns></returns>
    public bool CheckCollision()
    {
        // After both an entry and an exit have been reported, the pair stays silent until Reset.
        if (moveIn && moveOut)
            return false;
        if (affector.SpeedAffectorBounds.Contains(this.runner.transform.position + new Vector3(0f, 0.25f, 0f)))
        {
            if (!moveIn)
            {
                moveIn = true;
                if (!isFirstMoveIn)
                {
                    isFirstMoveIn = true;
                }
                return true;
            }
            return false;
        }
        else
        {
            // Leaving after an entry sets moveOut and returns true once, and callers tell an exit
            // from an entry by reading moveOut.
            if (moveIn)
            {
                moveOut = true;
                return true;
            }
            return false;
        }
    }

    public void Reset()
    {
        moveIn = false;
        moveOut = false;
        isFirstMoveIn = false;
    }
}
