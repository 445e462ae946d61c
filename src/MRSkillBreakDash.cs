/// <summary>
/// The BreakDash skill component; SkillManager files it under MRSkillType.BreakDash.
/// </summary>
public class MRSkillBreakDash : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.BreakDash;
		base.MRStart();
	}
}
