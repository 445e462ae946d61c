/// <summary>
/// The Dash skill component; SkillManager files it under MRSkillType.Dash.
/// </summary>
public class MRSkillDash : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.Dash;
		base.MRStart();
	}
}
