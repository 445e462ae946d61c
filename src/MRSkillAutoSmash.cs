/// <summary>
/// The AutoSmash skill component; SkillManager files it under MRSkillType.AutoSmash.
/// </summary>
public class MRSkillAutoSmash : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.AutoSmash;
		base.MRStart();
		InitSkillData();
	}

	public override void InitSkillData()
	{
		(skillUser as MRRunnerController).AutoSmash = GetSkillTalent() != null;
	}
}
