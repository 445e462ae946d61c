/// <summary>
/// The AutoJump skill component; SkillManager files it under MRSkillType.AutoJump.
/// </summary>
public class MRSkillAutoJump : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.AutoJump;
		base.MRStart();
		InitSkillData();
	}

	public override void InitSkillData()
	{
		(skillUser as MRRunnerController).AutoJump = GetSkillTalent() != null;
	}
}
