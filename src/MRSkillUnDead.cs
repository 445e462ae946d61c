/*
 * Passive talent that sets the runner controller's UndeadRate. When the current talent is of this
 * type, its Rate is turned into a whole percentage (0.25 becomes 25); InitSkillData sets 0 for any
 * other talent. The remaining overrides do nothing.
 */
using UnityEngine;


/// <summary>
/// 不死技能
/// </summary>
public class MRSkillUnDead : MRSkillBase
{
    private MRCounter _counter;
    private TalentBaseInfo _talentBaseInfo;
    private MRRunnerController _runnerController;

    public override void MRStart()
    {
        base.MRStart();
        skillType = MRSkillType.Undead;
        CDTime = 0;
        _counter = MRScene.Instance.Counter;
        _runnerController = skillMgr.SkillUser as MRRunnerController;
        _talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
        if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
        {
            // The int cast drops any fraction left after scaling by 100.
            _runnerController.UndeadRate = (int)(_talentBaseInfo.Rate * 100);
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

    public override void InitSkillData()
    {
        _talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
        if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
        {
            _runnerController.UndeadRate = (int)(_talentBaseInfo.Rate * 100);
        }
        else
        {
            _runnerController.UndeadRate = 0;
        }
    }
}
