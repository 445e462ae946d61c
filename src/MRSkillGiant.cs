/*
 * Turns the runner giant for Duration seconds, using up one charge of the player's current shop
 * ability each time. A strengthened cast passes a larger strength and scale to the runner
 * controller. MRUpdate counts the duration down and switches the giant state off when it reaches
 * zero.
 */
using UnityEngine;


public class MRSkillGiant : MRSkillBase
{
    private MRRunner _runner;
    private MRRunnerController _runnerController;
    private MRShopAbilityProfile CurAbility;

    /// <summary>
    /// Strength and scale passed to GiantSkill only when CheckStrengthenSkill reports a
    /// strengthened skill.
    /// </summary>
    private const int StrengthRange = 2;
    private const float ScaleRange = 3.0f;

    public override void MRStart()
    {
        skillType = MRSkillType.Giant;
        CDTime = 5.0f;
        _runner = GetComponent<MRRunner>();
        _runnerController = _runner.GetController();
        CurAbility = MRData.Instance.UserProfile.GetCurAbilityProfile();
        // Without a stored ability profile a default one is used, so excute can still read its
        // count.
        if (CurAbility == null)
        {
            CurAbility = new MRShopAbilityProfile();
        }
        base.MRStart();

        // Runs after base.MRStart so the level-based setup sees the base initialization.
        InitSkillByLevel();
    }

    public override void MRUpdate()
    {
        if (curduration > 0)
        {
            curduration -= Time.deltaTime;
            if (curduration <= 0)
            {
                skillFnish();
                _runnerController.GiantSkill(false);
            }
        }
        base.MRUpdate();
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override void excute()
    {
        // A cast needs the previous one finished and at least one charge; a charge is taken only
        // when the cast goes ahead.
        if (!isSkillFinished ||
            CurAbility.count <= 0
            )
        {
            return;
        }

        CurAbility.count--;
        base.excute();
    }

    public override void doLogic()
    {
        curduration = Duration;
        if (CheckStrengthenSkill())
        {
            _runnerController.GiantSkill(true, StrengthRange, ScaleRange);
        }
        else
        {
            _runnerController.GiantSkill(true);
        }

        base.doLogic();
    }
}
