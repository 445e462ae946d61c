/// <summary>
/// The Balloon skill component; SkillManager files it under MRSkillType.Balloon.
/// </summary>
public class MRSkillBalloon : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.Balloon;
		base.MRStart();
	}
}
