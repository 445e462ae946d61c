using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the bosses: an NPC that runs a skill sequence. Its prefab is its model, which
/// MRHelper.createBoss* puts in the lane of its Boss trigger (x = trackId * 2 - 4). The boss waits
/// in the lead-in of MRHelper.ForwardInTrackLine, |Global.BossStartOffset| behind the start of its
/// lane, and follows the main runner from there (MRBossBattle). The sequence starts when the race
/// is under way; it resets the main factor when it wraps round to its first skill, and nothing
/// here reads that factor.
/// </summary>
public class MRBossBase : MRNPCControllerBase
{
	public override void MRStart()
	{
		_scene = MRScene.Instance;
		_mainRunnerController = _scene.GetMainRunnerController();
		_mainRunner = _mainRunnerController.Runner;
		_runner = GetComponent<MRRunner>();
		_animator = GetComponentInChildren<Animator>();
		_animation = new List<Animation>();
		_npcTargetedGroup = new List<GameObject>();
		trackId = Mathf.RoundToInt(transform.parent.localPosition.x) / 2 + 2;
		Reset();
		skillMgr = GetComponent<SkillManager>();
		skillMgr.MRStart();
		_scene.RaceEventHandler += HandleRaceEvent;
	}

	public override void Reset()
	{
		base.Reset();
		_runner.MoveUtility.splineIndex = -1;
		_runner.MoveUtility.transform.position = _runner.TrackLine.StartPoint + new Vector3(0, 0, Global.BossStartOffset);
		_runner.MoveUtility.SetTrackPosition(trackId);
		if (skillMgr != null)
		{
			skillMgr.Reset();
		}
	}

	public override float Distance()
	{
		return _runner.MoveUtility.moveLength + Global.BossStartOffset;
	}

	void HandleRaceEvent(object sender, MREventArgs evt)
	{
		if ((evt as MRRaceStateEventArgs).currentState == MRRaceState.InRace)
		{
			skillMgr.startSkillSequence();
		}
	}

	public void SetMainFactor(float factor)
	{
	}

	public AnimatorStateInfo GetCurStateInfo()
	{
		return _animator.GetCurrentAnimatorStateInfo(0);
	}
}
