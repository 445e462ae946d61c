/*
 * Sets the skill manager's skill-time rate from the player's current talent, and adds the effect
 * of an equipped "DoubleTime" item when a race starts. MRStart sets the skill type, zeroes CDTime
 * when the current talent is a SkillTime talent, runs the base start and subscribes to the scene's
 * race events; OnDestroy unsubscribes. Reset and InitSkillData overwrite TalentSkillTimeRate with
 * the talent's Addition, or with 1 when the talent doesn't match. On each switch to InRace, the
 * handler consumes a qualifying item and adds its EffectValue on top of that rate.
 */
using UnityEngine;

public class MRSkillSkillTime :  MRSkillBase {
	
	/// <summary>
	/// Item name compared against each equipped item's Item string.
	/// </summary>
	private const string EquipDoubleTime = "DoubleTime";
	
	private MRRunner _runner = null;
	private MRRunnerController _runnerController = null;
	private TalentBaseInfo _talentBaseInfo = null;
	
	/// <summary>
	/// Cleared on each InRace event and set by EquipSkillTime once an item's effect has been added.
	/// </summary>
	private bool _checkEquip = false;
	
	/// <summary>
	/// EffectValue of the last consumed item; added to, not multiplied with, the talent rate.
	/// </summary>
	private float equipTimeRate = 1f;
	
    public override void MRStart(){
		skillType = MRSkillType.SkillTime;
		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController();
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		if (null != _talentBaseInfo && _talentBaseInfo.Info.SType == skillType)
		{
			CDTime = 0f;
		}	
		
		// Runs after skillType and CDTime are set, so the base start sees the final values.
		base.MRStart();
		RegisterEvent();
    }
    public override void MRUpdate(){
    }
    public override void Reset() {
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		if (null != _talentBaseInfo && _talentBaseInfo.Info.SType == skillType)
		{
			// A matching talent with Addition 1.2 gives a rate of 1.2; 1 is the neutral rate.
			skillMgr.TalentSkillTimeRate = _talentBaseInfo.Addition;
		}	
		else
		{
			skillMgr.TalentSkillTimeRate = 1f;
		}
    }
	
    public override void excute(){  // have override version
    }
    public override void doLogic(){  // have override version
    }
	
	// init skill 
	public override void InitSkillData() {
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		if (null != _talentBaseInfo && _talentBaseInfo.Info.SType == skillType)
		{
			skillMgr.TalentSkillTimeRate = _talentBaseInfo.Addition;
		}	
		else
		{
			skillMgr.TalentSkillTimeRate = 1f;
		}
	}
	
	private void RegisterEvent() 
	{
		MRScene.Instance.RaceEventHandler += HandleSceneStateEquipEvent;			
	}
	
	private void UnregisterEvent()
	{
		MRScene.Instance.RaceEventHandler -= HandleSceneStateEquipEvent;
	}
	
	public void HandleSceneStateEquipEvent(object sender,MREventArgs evt)
	{
		MRRaceStateEventArgs arg = (evt as MRRaceStateEventArgs);
		if (arg.currentState == MRRaceState.InRace)
		{
			_checkEquip = false;
			foreach (MREquippedItem item in Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems) {
				if(item.Item == EquipDoubleTime && item.IsEquipped){
					// Only items paid with Currency or Friendship are consumed and applied; other
					// currency types leave the rate unchanged.
					if ((int)PowerupItemMgr.GetInstance().getInfoByName(item.Item).currencyType == ((int)MRCurrencyType.Currency) || PowerupItemMgr.GetInstance().getInfoByName(item.Item).currencyType == MRCurrencyType.Friendship) {
						Singleton<MRData>.Instance.UserProfile.UseEquippedItem(item.Item);
						equipTimeRate = PowerupItemMgr.GetInstance().getInfoByName(item.Item).EffectValue;
						// Additive: a talent rate of 1.2 plus EffectValue 1 gives 2.2, until Reset
						// or InitSkillData overwrites it.
						EquipSkillTime();
					}
				}
			}
		}
	}
	
	private void EquipSkillTime()
	{
		_checkEquip = true;
		skillMgr.TalentSkillTimeRate += equipTimeRate;
	}
	private void OnDestroy()
	{
		// Removes the handler from the scene event so it is not called on a destroyed component.
		UnregisterEvent();
	}
}
