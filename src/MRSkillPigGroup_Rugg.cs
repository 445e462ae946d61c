/*
 * Skill that, when triggered, launches the scene's summon boar in the main runner's current lane,
 * offset ahead of the skill user, and then finishes at once. If MRStart finds no boar, doLogic
 * only finishes the skill.
 */
using UnityEngine;


public class MRSkillPigGroup_Rugg : MRSkillBase
{
	public int trackID;
	public float offset;
	
	private MRNPCControllerBase _summonBoar;
	private MRRunner _mainRunner;
	
	public MRSkillPigGroup_Rugg ()
	{
	
	}

	public override void MRStart ()
	{
		_mainRunner = MRScene.Instance.GetMainRunnerController().Runner;
		
		GameObject boarGo = MRHelper.FindInChildren(MRData.Instance.gameObject, "MRNPC_Summon_Rugg");
		if(boarGo != null)
		{
			_summonBoar = boarGo.GetComponent<MRNPCControllerBase>();
			skillType = MRSkillType.Summon_Rugg;
			_summonBoar.justForSummon = true;
		}
		
		base.MRStart();
	}
	
	public override void doLogic ()
	{
		if(_summonBoar != null)
		{
			_summonBoar.StartAsSummon(_mainRunner.TrackLine.trackId, skillUser.Distance() + offset, true);
		}
		skillFnish();
		base.doLogic();
	}
}
