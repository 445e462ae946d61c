/// <summary>
/// The CoinCatcher skill component; SkillManager files it under MRSkillType.CoinCatcher.
/// </summary>
public class MRSkillCoinCatcher : MRSkillBase
{
	private const string EquipMagnetoStr = "Magneto";

	public override void MRStart()
	{
		skillType = MRSkillType.CoinCatcher;
		base.MRStart();
		MRScene.Instance.RaceEventHandler += HandleSceneStateEquipEvent;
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

	/// <summary>
	/// The Magneto perk equipped for the race is used up at its start and catches as the skill does, its EffectValue the range.
	/// </summary>
	public void HandleSceneStateEquipEvent(object sender, MREventArgs evt)
	{
		if ((evt as MRRaceStateEventArgs).currentState == MRRaceState.InRace && MRData.Instance.UserProfile.UseEquippedItem(EquipMagnetoStr) == 2)
		{
			curduration = Duration;
			(skillUser as MRRunnerController).SetSkillPickupRange(null, (int)PowerupItemMgr.GetInstance().getInfoByName(EquipMagnetoStr).EffectValue);
			base.doLogic();
		}
	}

	private void OnDestroy()
	{
		MRScene.Instance.RaceEventHandler -= HandleSceneStateEquipEvent;
	}
}
