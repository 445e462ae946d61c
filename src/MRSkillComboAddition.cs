/// <summary>
/// The ComboAddition skill component; SkillManager files it under MRSkillType.ComboAddition.
/// </summary>
public class MRSkillComboAddition : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.ComboAddition;
		base.MRStart();
	}
}
