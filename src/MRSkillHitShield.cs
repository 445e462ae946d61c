/*
 * Keeps a count of hit charges in the runner controller's IsHitDefence and shows the
 * "Skill_MagicMask" child while that count is positive. doLogic adds one charge. When the race
 * enters InRace, an equipped "ShieldsUp" item sets the count directly. MRUpdate hides the mask
 * once the count is zero or below. MRStart must run first, because it resolves the controller and
 * mask and subscribes to the scene's race events; OnDestroy removes that subscription.
 */
using UnityEngine;

public class MRSkillHitShield : MRSkillBase
{
	private MRRunner _runner;
	private MRRunnerController _runnerController;
	private GameObject skillMagicShield;
	int equipShieldCount;

	public override int UsageCount {
		get
		{
			// Reports the remaining charges, so the value moves with doLogic, EquipHitShield and
			// Reset.
			return _runnerController.IsHitDefence ;
		}
	}

	private const string EquipShieldStr = "ShieldsUp";
	private const int BuffType = 4;
	public override void MRStart()
	{
		skillType = MRSkillType.HitShield;
		CDTime = 0f;

		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController();
		skillMagicShield = MRHelper.FindInChildren(_runnerController.gameObject, "Skill_MagicMask", true);
		base.MRStart();
		
		RegisterEvent();
	}

	public override void MRUpdate()
	{
		if (_runnerController.IsHitDefence <= 0)
		{
			if (skillMagicShield != null)
			{
				if (skillMagicShield.activeSelf)
				{
					skillMagicShield.SetActive(false);
				}
			}
		}
	}

	public override void Reset()
	{
		_runnerController.IsHitDefence =0;

		if (skillMagicShield != null)
		{
			skillMagicShield.SetActive(false);
		}
	}

	public override void excute()
	{
	}

	public override void doLogic()
	{

		// A negative count is raised to zero first, so an activation from zero or below always
		// leaves exactly one charge.
		if (_runnerController.IsHitDefence < 0)
			_runnerController.IsHitDefence = 0;
		_runnerController.IsHitDefence += 1;

		if (skillMagicShield != null)
		{
			skillMagicShield.SetActive(true);
		}
	}
	public override bool IsSkillEffectOn ()
	{
		if (_runnerController.IsHitDefence > 0)
			return true;

		return false;
	}

	private void RegisterEvent()
	{
		MRScene.Instance.RaceEventHandler += HandleSceneStateEquipEvent;	
	}

	private void UnregisterEvent()
	{
		MRScene.Instance.RaceEventHandler -= HandleSceneStateEquipEvent;	
	}

	public void HandleSceneStateEquipEvent(object sender, MREventArgs evt)
	{
		MRRaceStateEventArgs eventArgs = evt as MRRaceStateEventArgs;
		
		if (eventArgs.currentState == MRRaceState.InRace)
		{
			// Only a ShieldsUp item that is equipped and priced in Coin or Friendship is consumed;
			// an EffectValue of 3.0, for example, gives three charges.
			foreach( MREquippedItem info in Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems ){
				if (info.Item == EquipShieldStr && info.IsEquipped) {
					if(PowerupItemMgr.GetInstance().getInfoByName (info.Item).currencyType == MRCurrencyType.Coin 
					   || PowerupItemMgr.GetInstance ().getInfoByName (info.Item).currencyType ==MRCurrencyType.Friendship){
						Singleton<MRData>.Instance.UserProfile.UseEquippedItem(info.Item);
						equipShieldCount = (int)PowerupItemMgr.GetInstance ().getInfoByName (info.Item).EffectValue;
						EquipHitShield();
					}

				}
			}
		}
	}

	private void EquipHitShield()
	{
		// Replaces any charges left from doLogic instead of adding to them.
		_runnerController.IsHitDefence = 0;
		_runnerController.IsHitDefence +=equipShieldCount;
		if (skillMagicShield != null)
		{
			skillMagicShield.SetActive(true);
		}
		MRScene.Instance.Counter.CommonInGame.SetBuffPanelActive ();

		MRScene.Instance.Counter.CommonInGame.AddSkillBuff (BuffType);
	}


	private void OnDestroy()
	{
		UnregisterEvent();
	}
}
