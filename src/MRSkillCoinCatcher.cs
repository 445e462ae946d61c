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
		// SkillValue is the catcher's range.
		Catch(SkillValue);
	}

	// With no types given, every pickup type is caught within range, for Duration.
	private void Catch(int range)
	{
		curduration = Duration;
		(skillUser as MRRunnerController).SetSkillPickupRange(null, range);
		base.doLogic();
	}

	/// <summary>
	/// The Magneto perk equipped for the race is used up at its start and catches as the skill does, its EffectValue the range.
	/// </summary>
	public void HandleSceneStateEquipEvent(object sender, MREventArgs evt)
	{
		if ((evt as MRRaceStateEventArgs).currentState == MRRaceState.InRace && MRData.Instance.UserProfile.UseEquippedItem(EquipMagnetoStr) == 2)
		{
			Catch((int)PowerupItemMgr.GetInstance().getInfoByName(EquipMagnetoStr).EffectValue);
		}
	}

	private void OnDestroy()
	{
		MRScene.Instance.RaceEventHandler -= HandleSceneStateEquipEvent;
	}
}
