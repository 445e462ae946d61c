/*
 * A vine slow zone that, once armed by SetEffect with a track line, checks each frame during the
 * race for an NPC entering its box collider. The first running, living NPC on the same track that
 * overlaps is slowed through SlowZone, after which the zone explodes and disarms. It glows on
 * every armed frame. MRStart or CreateVineTrigger must set the collider and controller first.
 */
using UnityEngine;
using System.Linq;

public class MRVineTrigger : MonoBehaviour {

	public GameObject vineRender;
	public bool isExplode;
	private BoxCollider _collider;
	private MRSlowZoneController _controller;
	private MRRunner _runner;
	private MRNPCControllerBase[] _npcControllers;
	private bool isEffect;

	private MRTrackLine _line;

	public float slowTime = 2.0f;

	public void MRStart()
	{
		_collider = this.GetComponent<BoxCollider>();
		_controller = vineRender.GetComponent<MRSlowZoneController>();
		_runner = MRScene.Instance.GetMainRunnerController().Runner;
	}

	private bool CheckMoveIn()
	{
		return MRHelper.IntersectsOBB(_collider.bounds, _collider.transform, _runner.transform, _runner.RunnerBounds);
	}

	void Update()
	{
		if(MRScene.Instance.State == MRRaceState.InRace && isEffect)
		{
			if(CheckNpcMoveIn())
			{
				_controller.Explode();
				isExplode = true;
				isEffect = false;
			}

			_controller.Glow();

		}
	}

	public void Reset()
	{
		isExplode = false;
		isEffect = false;
	}

	public void CreateVineTrigger()
	{
		_collider = this.GetComponent<BoxCollider>();
		vineRender = this.transform.parent.parent.gameObject;
		_controller = vineRender.GetComponent<MRSlowZoneController>();
	}

	public void SetEffect(MRTrackLine line)
	{
		isEffect = true;
		_line = line;
		// Snapshot of the NPCs at arming time; NPCs added later are not checked.
		_npcControllers = MRScene.Instance.GetNPCControllers().ToArray();
	}

	public bool CheckNpcMoveIn()
	{
		foreach(MRNPCControllerBase npcController in _npcControllers)
		{
			if(npcController.IsRunning && !npcController.IsDead && npcController.trackId == _line.trackId
				&& MRHelper.IntersectsOBB(_collider.bounds, _collider.transform, npcController.Runner.transform, npcController.Runner.bodyBounds))
			{
				// isExplode is read before Update sets it, so the hit that causes the explosion
				// passes its earlier value.
				npcController.Runner.SlowZone(_controller.SpeedAffector.affectFactor, isExplode, slowTime);
				return true;
			}
		}
		return false;
	}
}
