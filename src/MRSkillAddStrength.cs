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

	public override void MRUpdate()
	{
		if (curduration > 0)
		{
			curduration -= UnityEngine.Time.deltaTime;
			if (curduration <= 0)
			{
				(skillUser as MRRunnerController).SetFullStrengthCheck(false);
				skillFnish();
			}
		}
		base.MRUpdate();
	}

	public override void doLogic()
	{
		curduration = Duration;
		// At full strength a hit takes the NPC's whole HP and NPCs beside the runner are barged.
		(skillUser as MRRunnerController).SetFullStrengthCheck(true);
		base.doLogic();
	}
}
