/*
 * Reports whether a runner overlaps an MRNPCController_BallSpike, using the runner's body bounds
 * and the spike controller's rocketBounds, each placed by its own transform, and gives false when
 * either side is null.
 */
using UnityEngine;

/// <summary>
/// 火箭碰撞判断器
/// </summary>
public class MRRocketTriggerPair
{

    public MRRunner runner;

    public MRNPCController_BallSpike rocketController;

    /// <summary>
    /// 是否生效
    /// </summary>
    public bool enabled;

    public MRRocketTriggerPair(MRRunner runner, MRNPCController_BallSpike rkController)
    {
        this.runner = runner;
        this.rocketController = rkController;
        this.enabled = true;
    }


    public bool CheckCollision()
    {
        if (rocketController == null || runner == null)
            return false;
        return MRHelper.IntersectsOBB(this.runner.bodyBounds, this.runner.transform, this.rocketController.transform, this.rocketController.rocketBounds);
    }
}
