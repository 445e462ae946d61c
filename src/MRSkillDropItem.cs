/// <summary>
/// The DropItem skill component; SkillManager files it under MRSkillType.DropItem.
/// </summary>
public class MRSkillDropItem : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.DropItem;
		base.MRStart();
		InitSkillData();
	}

	public override void InitSkillData()
	{
		TalentBaseInfo talent = GetSkillTalent();
		// Rate is a fraction turned into a whole percent, e.g. 0.2 gives 20; any other talent gives 0.
		(skillUser as MRRunnerController).DropRandomItemRate = talent != null ? (int)(talent.Rate * 100) : 0;
	}
}
