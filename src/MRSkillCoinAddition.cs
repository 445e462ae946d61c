/// <summary>
/// The CoinAddition skill component; SkillManager files it under MRSkillType.CoinAddition.
/// </summary>
public class MRSkillCoinAddition : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.CoinAddition;
		base.MRStart();
		InitSkillData();
	}

	public override void InitSkillData()
	{
		(skillUser as MRRunnerController).SetExtraCoinsAttackCheck(GetSkillTalent() != null);
	}
}
