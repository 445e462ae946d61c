/// <summary>
/// The DoubleCoin skill component; SkillManager files it under MRSkillType.DoubleCoin.
/// </summary>
public class MRSkillDoubleCoin : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.DoubleCoin;
		base.MRStart();
	}
}
