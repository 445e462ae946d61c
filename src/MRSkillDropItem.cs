/// <summary>
/// The DropItem skill component; SkillManager files it under MRSkillType.DropItem.
/// </summary>
public class MRSkillDropItem : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.DropItem;
		base.MRStart();
	}
}
