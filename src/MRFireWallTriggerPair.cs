/*
 * Tests whether a runner overlaps a fire wall by passing the runner's body bounds and the wall's
 * fireballBounds, each with its own transform, to MRHelper.IntersectsOBB.
 */
using UnityEngine;

/// <summary>
/// 火墙碰撞判断器
/// </summary>
public class MRFireWallTriggerPair
{
    /// <summary>
    /// 普通Runner
    /// </summary>
    public MRRunner runner;

    /// <summary>
    /// 火墙
    /// </summary>
    public MRFireWallController fireballController;

    /// <summary>
    /// 是否生效
    /// </summary>
    public bool enabled;

    public MRFireWallTriggerPair(MRRunner runner, MRFireWallController fbController)
    {
        this.runner = runner;
        this.fireballController = fbController;
        this.enabled = true;
    }


    public bool CheckCollision()
    {
        if (fireballController == null || runner == null)
            return false;
        MRRunnerState state = runner.GetController().State;
        // Any of the three jump states makes the wall miss, so a jumping runner passes over it,
        // while every other state goes on to the bounds test.
        if (state == MRRunnerState.RS_Jump || state == MRRunnerState.RS_Jump_Even || state == MRRunnerState.RS_Jump_High)
            return false;
        return MRHelper.IntersectsOBB(this.runner.bodyBounds, this.runner.transform, this.fireballController.transform, this.fireballController.fireballBounds);
    }
}
