/// <summary>
/// The ChargeImprove skill component; SkillManager files it under MRSkillType.ChargeImprove.
/// </summary>
public class MRSkillChargeImprove : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.ChargeImprove;
		base.MRStart();
	}
}
