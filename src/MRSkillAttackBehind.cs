/// <summary>
/// The AttackBehind skill component; SkillManager files it under MRSkillType.AttackBehind.
/// </summary>
public class MRSkillAttackBehind : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.AttackBehind;
		base.MRStart();
	}
}
