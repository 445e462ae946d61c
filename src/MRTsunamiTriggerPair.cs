/*
 * Decides whether a runner is caught by a tsunami, with different rules for a live NPC and for
 * other runners.
 */
using UnityEngine;

/// <summary>
/// 海啸碰撞判断器
/// </summary>
public class MRTsunamiTriggerPair
{
    /// <summary>
    /// 普通Runner
    /// </summary>
    public MRRunner runner;

    /// <summary>
    /// 海啸
    /// </summary>
    public MRTsunamiController tsunamiController;

    /// <summary>
    /// 是否生效
    /// </summary>
    public bool enabled;

    public MRTsunamiTriggerPair(MRRunner runner, MRTsunamiController tController)
    {
        this.runner = runner;
        this.tsunamiController = tController;
        this.enabled = true;
    }


    public bool CheckCollision()
    {
        if (tsunamiController == null || runner == null)
            return false;
        // A live NPC (controller enabled, HP above 0, running and not dead) is hit only through
        // tsunamiBounds, even when the tsunami itself is not running.
        if (runner.GetNpcController() != null && runner.GetNpcController().enabled && runner.GetNpcController().HP > 0 && runner.GetNpcController().IsRunning && !runner.GetNpcController().IsDead)
        {
            return MRHelper.IntersectsOBB(this.runner.bodyBounds, this.runner.transform, this.tsunamiController.transform, this.tsunamiController.tsunamiBounds);
        }
        else if (runner.GetController() != null && tsunamiController.IsRunning)
        {
            if (MRHelper.IntersectsOBB(this.runner.bodyBounds, this.runner.transform, this.tsunamiController.transform, this.tsunamiController.disappearBounds) || MRHelper.IntersectsOBB(this.runner.bodyBounds, this.runner.transform, this.tsunamiController.transform, this.tsunamiController.tsunamiBounds))
                return true;
        }
        
        return false;

    }
}
