/*
 * Holds two runners that may collide, with their controllers captured at construction, and decides
 * whether they touch. Sort puts the runner that is further along in the race direction into
 * runner1. CheckCollision applies state rules for fire walls, fireballs, Chasers and attack
 * states, then passes runner1's body bounds and runner2's hit bounds to MRHelper.IntersectsOBB.
 * Equals and GetHashCode ignore order, so (A, B) and (B, A) count as one pair.
 */
using UnityEngine;

/// <summary>
/// 角色碰撞判断器
/// </summary>
public class MRRunnerPair
{
    /// <summary>
    /// 普通Runner
    /// </summary>
    public MRRunner runner1;

    /// <summary>
    /// 小怪
    /// </summary>
    public MRRunner runner2;

    /// <summary>
    /// 普通Runner
    /// </summary>
    public MRRunnerController runnerController1;

    /// <summary>
    /// 小怪
    /// </summary>
    public MRRunnerController runnerController2;

    public MRRunnersCollidedEventArgs arg;

    public MRRunnerPair(MRRunner runner1, MRRunner runner2)
    {
        this.runner1 = runner1;
        this.runner2 = runner2;
        runnerController1 = runner1.GetController();
        runnerController2 = runner2.GetController();
        arg = new MRRunnersCollidedEventArgs(this);
    }

    /// <summary>
    /// 按照位置来，排序，谁在近谁是runner1
    /// </summary>
    public void Sort()
    {
        // A missing runner1 is filled from runner2, leaving runner2 null, and CheckCollision then
        // returns false.
        if (runner1 == null)
        {
            runner1 = runner2;
            runner2 = null;
        }
        else if (runner2 != null)
        {
            bool needSort = false;

            // Forward races put the larger moveLength first and backward races the smaller.
            // Forward with runner1 at 10 and runner2 at 12 swaps them so that runner1 holds 12,
            // and equal lengths keep the order.
            if (MRScene.Instance.IsForward == true && runner2.MoveUtility.moveLength > runner1.MoveUtility.moveLength)
                needSort = true;
            else if (MRScene.Instance.IsForward == false && runner2.MoveUtility.moveLength < runner1.MoveUtility.moveLength)
                needSort = true;
            if (needSort)
            {
                MRRunner temp = runner1;
                runner1 = runner2;
                runner2 = temp;
            }
        }
    }

    /// <summary>
    /// 碰撞判断
    /// </summary>
    /// <returns></returns>
    public bool CheckCollision()
    {
        if (runner1 == null || runner2 == null)
            return false;
        //墙体
        if (runner2.tag == "FireWall" || runner1.tag == "FireWall")
        {
            //根据状态进行碰撞判断
            if (runnerController1.State == MRRunnerState.RS_Jump || runnerController1.State == MRRunnerState.RS_Jump_Even || runnerController1.State == MRRunnerState.RS_Jump_High)
                return false;
        }
        //火球
        if (runner2.tag == "FireBall" || runner1.tag == "FireBall")
        {
            // Whichever runner has the FireBall tag is the fireball. In the NoJumpHit state a
            // jumping runnerController1 misses it, and other fireball states fall through to the
            // bounds tests.
            MRRunner fireball = runner1.tag == "FireBall" ? runner1 : runner2;
            MRFireBallController fbController = fireball.GetComponent<MRFireBallController>();
            if (fbController.State == FireBallState.NoJumpHit)
            {
                //根据状态进行碰撞判断
                if (runnerController1.State == MRRunnerState.RS_Jump || runnerController1.State == MRRunnerState.RS_Jump_Even || runnerController1.State == MRRunnerState.RS_Jump_High)
                    return false;
            }
        }
        // Chaser pairs are tested this way only while both objects are active, and if either is
        // inactive the code falls through to the attack-state rule below.
        if (this.runner1.runnerType == MRRunnerType.Chaser || this.runner2.runnerType == MRRunnerType.Chaser)
        {
            if (this.runner1.gameObject.activeSelf && this.runner2.gameObject.activeSelf)
            {
                // An NPC on an extra track is measured from its OtherCenter transform with its own
                // body bounds as the first box, and runner1 is checked before runner2.
                if (this.runner1.GetNpcController() != null && this.runner1.GetNpcController().IsExtraTrack)
                {
                    return MRHelper.IntersectsOBB(this.runner1.bodyBounds, this.runner1.OtherCenter.transform, this.runner2.transform, this.runner2.hitBounds);
                }
                else if (this.runner2.GetNpcController() != null && this.runner2.GetNpcController().IsExtraTrack)
                {
                    return MRHelper.IntersectsOBB(this.runner2.bodyBounds, this.runner2.OtherCenter.transform, this.runner1.transform, this.runner1.hitBounds);
                }
                else
                {
                    return MRHelper.IntersectsOBB(this.runner1.bodyBounds, this.runner1.transform, this.runner2.transform, this.runner2.hitBounds);
                }
            }
        }
        // Outside the Chaser case a hit needs both controllers present and neither of them in
        // RS_Attack_HurtFromB or RS_Attack_Front, otherwise the result is false.
        if (runnerController1 != null && runnerController1.State != MRRunnerState.RS_Attack_HurtFromB && runnerController1.State != MRRunnerState.RS_Attack_Front && runnerController2 != null && runnerController2.State != MRRunnerState.RS_Attack_HurtFromB && runnerController2.State != MRRunnerState.RS_Attack_Front)
            return MRHelper.IntersectsOBB(this.runner1.bodyBounds, this.runner1.transform, this.runner2.transform, this.runner2.hitBounds);

        return false;
    }

    /// <summary>
    /// 检测队员对是否相等
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        MRRunnerPair np = obj as MRRunnerPair;
        if (np == null)
            return false;

        // Matches in either order, so a pair (A, B) equals (B, A).
        return (this.runner1 == np.runner1 && this.runner2 == np.runner2) || (this.runner1 == np.runner2 && this.runner2 == np.runner1);

    }
    /// <summary>
    /// 检测队员对是否相等
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public bool Equals(MRRunnerPair p)
    {
        if (p == null)
            return false;

        return (this.runner1 == p.runner1 && this.runner2 == p.runner2) || (this.runner1 == p.runner2 && this.runner2 == p.runner1);
    }
    /// <summary>
    /// 返回hash值
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
        // XOR is symmetric, so (A, B) and (B, A) get the same hash, which matches the order-free
        // Equals.
        return runner1.GetHashCode() ^ runner2.GetHashCode();
    }
}
