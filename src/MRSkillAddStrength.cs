/// <summary>
/// The AddStrength skill component; SkillManager files it under MRSkillType.Gloves.
/// </summary>
public class MRSkillAddStrength : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.Gloves;
		base.MRStart();
	}
}
