/*
 * Passive talent skill that lengthens skill durations. When the player's current talent is of this
 * type, skillMgr.DurationRate becomes 1 plus the talent's Addition (0.2 gives 1.2); otherwise
 * InitSkillData resets it to 1. Its per-frame, reset and use methods do nothing.
 */
using UnityEngine;

public class MRSkillTimeAddition : MRSkillBase
{
    private MRCounter _counter;
    private TalentBaseInfo _talentBaseInfo;

    public override void MRStart()
    {
        base.MRStart();
        skillType = MRSkillType.TimeAddition;
        CDTime = 0;
        _counter = MRScene.Instance.Counter;
        _talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
        if (_talentBaseInfo!=null && _talentBaseInfo.Info.SType == skillType)
        {
            skillMgr.DurationRate = 1 + _talentBaseInfo.Addition;
        }
    }

    public override void MRUpdate()
    {

    }

    public override void Reset()
    {

    }

    public override void excute()
    {

    }

    public override void doLogic()
    {

    }

    /// <summary>
    /// Recomputes the rate from the current talent, so a change of talent is picked up whenever
    /// skill data is initialised again.
    /// </summary>
    public override void InitSkillData()
    {
        _talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
        if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
        {
            skillMgr.DurationRate = 1 + _talentBaseInfo.Addition;
        }
        else
        {
            skillMgr.DurationRate = 1;
        }
    }
}
