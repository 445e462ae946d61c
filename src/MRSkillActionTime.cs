/*
 * Applies the current talent's bonuses to the main runner controller when that talent's skill type
 * is ActionTime. MRStart sets skillType before any comparison and zeroes CDTime for a matching
 * talent before calling the base start. Reset and InitSkillData repeat the same rule: a matching
 * talent sets DashTimeRate from Addition and JumpSpeedRate from Rate. Any other talent puts both
 * back to 1, so values from an earlier talent do not carry over.
 */
using UnityEngine;
using CALVINEX;

public class MRSkillActionTime : MRSkillBase
{
    MRRunner _runner;
	MRRunnerController _runnerController;
	TalentBaseInfo _talentBaseInfo;
	
	public override void MRStart()
	{
		// Must be set first, because the talent checks below compare against it.
		skillType = MRSkillType.ActionTime;
		_runner = GetComponent<MRRunner> ();
		// _runnerController is used by Reset and InitSkillData, so those need MRStart to have run.
		_runnerController = _runner.GetController ();
		
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
		{
			CDTime = 0;
		}
		
		base.MRStart ();
	}
	
	public override void MRUpdate ()
	{
		
	}
	
	public override void Reset ()
	{
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
		{
			_runnerController.DashTimeRate = _talentBaseInfo.Addition;
			_runnerController.JumpSpeedRate = _talentBaseInfo.Rate;
		}
		else
		{
			_runnerController.DashTimeRate = 1f;
			_runnerController.JumpSpeedRate = 1f;
		}
	}
	
	public override void excute ()
	{
		
	}
	
	public override void doLogic ()
	{
		
	}

	public override void InitSkillData()
	{

		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		if (_talentBaseInfo != null && _talentBaseInfo.Info.SType == skillType)
		{
			_runnerController.DashTimeRate = _talentBaseInfo.Addition;
			_runnerController.JumpSpeedRate = _talentBaseInfo.Rate;
		}
		else
		{
			_runnerController.DashTimeRate = 1f;
			_runnerController.JumpSpeedRate = 1f;
		}
	}
	
}
