/// <summary>
/// The AutoPick skill component; SkillManager files it under MRSkillType.AutoPick.
/// </summary>
public class MRSkillAutoPick : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.AutoPick;
		base.MRStart();
		InitSkillData();
	}

	public override void InitSkillData()
	{
		TalentBaseInfo talent = GetSkillTalent();
		MRRunnerController runnerController = skillUser as MRRunnerController;
		runnerController.AutoPick = talent != null;
		// Count is how many pickups the talent takes by itself; any other talent leaves none.
		runnerController.AutoPickCount = talent != null ? talent.Count : 0;
	}
}
