/// <summary>
/// The blade storm: the runner spins through its lane for Duration seconds, then the skill ends.
/// </summary>
public class MRSkillBladeStorm : MRSkillBase
{
	private MRRunnerController _runnerController;

	public override void MRStart()
	{
		skillType = MRSkillType.BladeStorm;
		_runnerController = GetComponent<MRRunner>().GetController();
		base.MRStart();
	}

	public override void MRUpdate()
	{
		if (curduration > 0)
		{
			curduration -= UnityEngine.Time.deltaTime;
			if (curduration <= 0)
			{
				skillFnish();
			}
		}
		base.MRUpdate();
	}

	public override void doLogic()
	{
		curduration = Duration;
		_runnerController.BladeStormSkill(Duration);
		base.doLogic();
	}
}
