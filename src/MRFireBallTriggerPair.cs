/*
 * Tests whether a runner overlaps a fireball, but only when both are on the same track, by passing
 * the runner's body bounds and the fireball's bounds, each with its own transform, to
 * MRHelper.IntersectsOBB.
 */
using UnityEngine;

/// <summary>
/// 火球碰撞判断器
/// </summary>
public class MRFireBallTriggerPair
{
    /// <summary>
    /// 普通Runner
    /// </summary>
    public MRRunner runner;

    /// <summary>
    /// 火球
    /// </summary>
    public MRFireBallController fireballController;

    /// <summary>
    /// 是否生效
    /// </summary>
    public bool enabled;

    public MRFireBallTriggerPair(MRRunner runner, MRFireBallController fbController)
    {
        this.runner = runner;
        this.fireballController = fbController;
        this.enabled = true;
    }


    public bool CheckCollision()
    {
        // A null side, or a trackId that differs from the track of the fireball controller's own
        // Runner, gives false before any geometry is tested.
        if (fireballController == null || runner == null || fireballController.Runner.TrackLine.trackId != runner.TrackLine.trackId)
            return false;
        return MRHelper.IntersectsOBB(this.runner.bodyBounds, this.runner.transform, this.fireballController.transform, this.fireballController.fireballBounds);
    }
}
