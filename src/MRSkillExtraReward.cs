/// <summary>
/// The ExtraReward skill component; SkillManager files it under MRSkillType.ExtraReward.
/// </summary>
public class MRSkillExtraReward : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.ExtraReward;
		base.MRStart();
	}
}
