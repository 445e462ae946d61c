/*
 * Passive hit-defence talent: it takes a rate from the player's current talent and sets it on the
 * runner controller as a percentage. Update, excute and doLogic do nothing, so the skill never
 * runs actively; InitSkillData refreshes the rate, and Reset clears the runner's IsHitDefence
 * value.
 */
using UnityEngine;

public class MRSkillHitDefence : MRSkillBase
{
    private MRRunner _runner;
    private MRRunnerController _runnerController;
    private TalentBaseInfo _talentBaseInfo;

    public override void MRStart()
    {
        skillType = MRSkillType.HitDefence;
        CDTime = 0;
        _runner = GetComponent<MRRunner>();
        _runnerController = _runner.GetController();

        _talentBaseInfo = MRData.Instance.UserProfile.GetCurTakentInfo();
        // The rate is used only when the current talent is of this skill's type; for example a
        // Rate of 0.25 becomes 25.
        if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
        {
            _runnerController.HitDefenceRate = (int)(_talentBaseInfo.Rate * 100);
        }

        base.MRStart();
    }

    public override void MRUpdate()
    {
    }

    public override void Reset()
    {
        // Clears the runner's flag without calling base.Reset.
        _runnerController.IsHitDefence = 0;
    }


    public override void excute()
    {
    }

    public override void doLogic()
    {
    }

    public override void InitSkillData()
    {
        _talentBaseInfo = MRData.Instance.UserProfile.GetCurTakentInfo();
        if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
        {
            _runnerController.HitDefenceRate = (int)(_talentBaseInfo.Rate * 100);
        }
        else
        {
            // With no matching talent the rate is set to 0, so an earlier value does not carry
            // over.
            _runnerController.HitDefenceRate = 0;
        }

    }
}
