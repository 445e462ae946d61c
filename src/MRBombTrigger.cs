/*
 * Checks, each frame of the race, whether a running, living NPC on the bomb's track overlaps the
 * bomb's bounds, and drives the parent MRBombController's Glow and Explode. SetEffect arms the
 * trigger and snapshots the NPC list, and Reset disarms it.
 */
using UnityEngine;
using System.Linq;

public class MRBombTrigger : MonoBehaviour
{
	public GameObject bombRender;
	public bool isExplode = false;
	
	private MRBombController _controller;
	private Bounds _bound;
	private Bounds _startBound;
	
	private MRNPCControllerBase[] _npcControllers;
	
	private bool isEffect = false;
	
	private MRTrackLine _line;
	
	public void MRStart()
	{
		bombRender = transform.parent.gameObject;
		_controller = bombRender.GetComponent<MRBombController>();
		_startBound = _controller.BombBounds;

	}
	
	void Update()
	{
		if (MRScene.Instance.State == MRRaceState.InRace)
		{
			if (isEffect)
			{
				// CheckNpcMoveIn runs first on every armed frame, but Explode is reached only once
				// isExplode was set on an earlier armed frame. Clearing isEffect afterwards stops
				// further checks.
				if (CheckNpcMoveIn() && isExplode)
				{
					_controller.Explode();
					isEffect = false;
				}


				isExplode = true;
				
				_controller.Glow();
			}

		}
	}
	
	//重置
	public void Reset()
	{
		isExplode = false;
		isEffect = false;
		// _startBound is only filled by MRStart, so this restores whatever MRStart captured.
		_bound = _startBound;
	}
	
	public void CreateBombTrigger()
	{
		bombRender = transform.parent.gameObject;
		_controller = bombRender.GetComponent<MRBombController>();
		_bound = _controller.BombBounds;
	}
	
	public void SetEffect(MRTrackLine line)
	{
		isEffect = true;
		_line = line;
		_bound = _controller.BombBounds;
		_npcControllers = MRScene.Instance.GetNPCControllers().ToArray();
	}
	
	public bool CheckNpcMoveIn()
	{

		foreach (MRNPCControllerBase _npcController in _npcControllers)
		{
			if (_npcController.IsRunning && !_npcController.IsDead)
			{
				if (_npcController.trackId == _line.trackId)
				{
					// Only the first overlapping NPC is hurt and reported. Any other NPCs are not
					// checked that frame.
					if (_bound.Intersects(_npcController.Runner.bodyBounds))
					{
						_npcController.Hurt(0.1f, true, _npcController.HPMax, false, 1.0f);
						
						return true;
						
					}
				}
			}
		}
		return false;
	}
}
