/*
 * Applies the current talent's speed bonuses to the runner controller. MRStart caches the
 * controller and zeroes CDTime when the talent's type is SpeedUp. Reset and InitSkillData both
 * copy the talent's Addition into TalentMoveSpeedRate and its Rate into TalentDashSpeedRate, or
 * set both to 1 when no matching talent exists. Both depend on MRStart having run first, since
 * _runnerController is assigned there.
 */
using UnityEngine;

public class MRSkillSpeedUp :  MRSkillBase {
	
	private MRRunner _runner = null;
	private MRRunnerController _runnerController = null;
	private TalentBaseInfo _talentBaseInfo = null;
	
    public override void MRStart(){
		skillType = MRSkillType.SpeedUp;
		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController();
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		// The talent is reread each time; a null or different-type talent counts as no bonus.
		if (null != _talentBaseInfo && _talentBaseInfo.Info.SType == skillType)
		{
			CDTime = 0f;
		}	
		
		base.MRStart();
    }
    public override void MRUpdate(){
    }
    public override void Reset() {
		_talentBaseInfo = Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo();
		if (null != _talentBaseInfo && _talentBaseInfo.Info.SType == skillType)
		{
			// Addition feeds move speed and Rate feeds dash speed; for example 1.1 and 1.3 give
			// 10% and 30% boosts if the controller multiplies by them.
			_runnerController.TalentMoveSpeedRate = _talentBaseInfo.Addition;
			_runnerController.TalentDashSpeedRate = _talentBaseInfo.Rate;
		}	
		else
		{
			// 1 is the neutral rate, clearing any bonus left from an earlier talent.
			_runnerController.TalentMoveSpeedRate = 1f;
			_runnerController.TalentDashSpeedRate = 1f;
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
			_runnerController.TalentMoveSpeedRate = _talentBaseInfo.Addition;
			_runnerController.TalentDashSpeedRate = _talentBaseInfo.Rate;
		}	
		else
		{
			_runnerController.TalentMoveSpeedRate = 1f;
			_runnerController.TalentDashSpeedRate = 1f;
		}
	}
}
