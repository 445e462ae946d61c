/// <summary>
/// The CoinCatcher skill component; SkillManager files it under MRSkillType.CoinCatcher.
/// </summary>
public class MRSkillCoinCatcher : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.CoinCatcher;
		base.MRStart();
	}
}
