/*
 * Registers the LongPunch skill type and, only when the player's selected ability is LongPunch,
 * clears the cooldown, resolves the runner controller and talent info and runs the base start; the
 * update, reset and activation methods do nothing.
 */
using System;
using UnityEngine;

public class MRSkillLongPunch : MRSkillBase
{
	private MRRunner _runner;
	private MRRunnerController _runnerController;
	private TalentBaseInfo _talentBaseInfo;
	public override void MRStart()
	{
		skillType = MRSkillType.LongPunch;

		// The ability id is the selected index plus one; on a mismatch the base start never runs.
		if (skillType != AbilityInfoMgr.Instance.GetByInfoById(Global.selectedAbility + 1).AbilityType ) {
			return;
		}

		CDTime = 0f;
		
		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController();
		
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();

		if ( _talentBaseInfo != null &&  _talentBaseInfo.Info.Type == TatentType.LongPunch) {
		
		}
		
		base.MRStart();
	}
	
	public override void MRUpdate()
	{	
	}

	public override void Reset()
	{
	}

	public override void excute()
	{
	}

	public override void doLogic()
	{
	}
}
