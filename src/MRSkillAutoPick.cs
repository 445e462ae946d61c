/// <summary>
/// The AutoPick skill component; SkillManager files it under MRSkillType.AutoPick.
/// </summary>
public class MRSkillAutoPick : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.AutoPick;
		base.MRStart();
	}
}
