/// <summary>
/// The CoinCatcher skill component; SkillManager files it under MRSkillType.CoinCatcher.
/// </summary>
public class MRSkillCoinCatcher : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.CoinCatcher;
		base.MRStart();
	}

	public override void MRUpdate()
	{
		if (curduration > 0)
		{
			curduration -= UnityEngine.Time.deltaTime;
			if (curduration <= 0)
			{
				(skillUser as MRRunnerController).SetSkillPickupRange();
				skillFnish();
			}
		}
		base.MRUpdate();
	}

	public override void doLogic()
	{
		curduration = Duration;
		// SkillValue is the catcher's range; with no types given, every pickup type is caught.
		(skillUser as MRRunnerController).SetSkillPickupRange(null, SkillValue);
		base.doLogic();
	}
}
