/// <summary>
/// The FireBall skill component; SkillManager files it under MRSkillType.FireBall.
/// </summary>
public class MRSkillFireBall : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.FireBall;
		base.MRStart();
	}
}
