/*
 * Runs a timed shield ability when the selected ability is MagicShield. excute spends one charge.
 * doLogic turns the runner's magic shield state off, sets its RecoverTime to Duration and shows
 * the "Skill_MagicMask" child. MRUpdate counts the duration down and at zero restores the state,
 * hides the mask and finishes the skill; Reset does the same restore.
 */
using UnityEngine;

public class MRSkillMagicShield : MRSkillBase
{
	private MRRunner _runner;
	private MRRunnerController _runnerController;
	private MRShopAbilityProfile CurAbility;
	public GameObject skillMagicShield;
	
	public override void MRStart()
	{
		skillType = MRSkillType.MagicShield;
		// For any other selected ability, the controller, profile and mask stay unset and the base
		// start is skipped.
		if (skillType != AbilityInfoMgr.Instance.GetByInfoById(Global.selectedAbility + 1).AbilityType ) {
			return;
		}
		CDTime = 5f;

		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController();
		CurAbility = Singleton<MRData>.Instance.UserProfile.GetCurAbilityProfile();

		if(CurAbility == null)
		{
			CurAbility = new MRShopAbilityProfile();
		}

		skillMagicShield = MRHelper.FindInChildren(_runnerController.gameObject, "Skill_MagicMask", true);
		
		base.MRStart();
	}
	
	public override void MRUpdate()
	{	
		if(curduration > 0)
		{
			curduration -= Time.deltaTime;
			if(curduration <= 0)
			{
				_runnerController.SetMagicShieldState(true);
				if (skillMagicShield != null)
				{
					skillMagicShield.SetActive(false);
				}
				skillFnish();
			}
		}
		base.MRUpdate();
	}

	public override void Reset()
	{
		_runnerController.SetMagicShieldState(true);
		if (skillMagicShield != null)
		{
			skillMagicShield.SetActive(false);
		}
		base.Reset();
	}

	public override void excute()
	{
		// Nothing is spent unless the previous use has finished and a charge remains.
		if(!isSkillFinished || CurAbility.count <= 0)
		{
			return;
		}

		CurAbility.count--;
		base.excute();
	}

	public override void doLogic()
	{
		curduration = Duration;
		// The controller's recovery time is set to the same span the mask is shown for.
		_runnerController.RecoverTime = Duration;
		_runnerController.IsRecover = false;
		_runnerController.IsHurtedRecover = true;
		_runnerController.SetMagicShieldState(false);
		
		if (skillMagicShield != null)
		{
			skillMagicShield.SetActive(true);
		}

		base.doLogic();
	}
	
}
