/// <summary>
/// The DoubleScore skill component; SkillManager files it under MRSkillType.DoubleScore.
/// </summary>
public class MRSkillDoubleScore : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.DoubleScore;
		base.MRStart();
	}
}
