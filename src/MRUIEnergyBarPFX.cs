/*
 * Plays particle effects for an energy bar that switches between on and off: each transition fires
 * a one-shot burst, then starts the matching looping effects after a timer. On records the state
 * the last call switched to. The MonoBehaviour passed to the first EnergySpawn is kept and hosts
 * every later loop coroutine, so EnergySpawn must be called before any EnergyUse or EnergyGain
 * timer fires.
 */
using UnityEngine;
using System.Collections;

public class MRUIEnergyBarPFX
{	
	public ParticleSystem[] EnergyOnSpawn;
	public ParticleSystem[] EnergyOnLoop;
	public ParticleSystem[] EnergyOnUse;
	public ParticleSystem[] EnergyOffSpawn;
	public ParticleSystem[] EnergyOffLoop;
	public ParticleSystem[] EnergyOffGain;
	public bool				On;

	MonoBehaviour			_eventObj;

	public void EnergySpawn(bool on, MonoBehaviour obj)
	{	
		On = on;

		if(on)
		{
			for(int i = 0; i < EnergyOnSpawn.Length; i++)
			{
				// Stop then Play restarts a burst even if it is still running; false limits both
				// calls to this system, not its children.
				EnergyOnSpawn[i].Stop(false);
				EnergyOnSpawn[i].Play(false);
			}
			MRTimerEvent.SetTimer(obj, 0.15f, EnergyLoopOn);
		}
		else
		{
			for(int i = 0; i < EnergyOffSpawn.Length; i++)
			{
				EnergyOffSpawn[i].Stop(false);
				EnergyOffSpawn[i].Play(false);
			}
			MRTimerEvent.SetTimer(obj, 0.15f, EnergyLoopOff);
		}

		// Only the first caller is kept as the coroutine host.
		if(_eventObj == null)
		{	
			_eventObj = obj;
		}
	}
	
	public void EnergyUse(MonoBehaviour obj)
	{	
		On = false;

		for(int i = 0; i < EnergyOnLoop.Length; i++)
		{
			EnergyOnLoop[i].Stop(false);
			// The on loops are also deactivated here, so EnergyLoopOff only has to start the off
			// loops.
			EnergyOnLoop[i].gameObject.SetActive(false);
		}

		for(int i = 0; i < EnergyOnUse.Length; i++)
		{
			EnergyOnUse[i].Stop(false);
			EnergyOnUse[i].Play(false);
		}
		MRTimerEvent.SetTimer(obj, 0.5f,  EnergyLoopOff);
	}
	
	public void EnergyGain(MonoBehaviour obj)
	{	
		On = true;

		for(int i = 0; i < EnergyOffGain.Length; i++)
		{
			EnergyOffGain[i].Stop(false);
			EnergyOffGain[i].Play(false);
		}
		MRTimerEvent.SetTimer(obj, 0.5f,  EnergyLoopOn);
	}

	void EnergyLoopOn()
	{
		for(int i = 0; i < EnergyOnLoop.Length; i++)
		{
			_eventObj.StartCoroutine(EnableLoop(EnergyOnLoop[i]));
		}

		for(int i = 0; i < EnergyOffLoop.Length; i++)
		{
			EnergyOffLoop[i].Stop(false);
		}
	}

	void EnergyLoopOff()
	{
		for(int i = 0; i < EnergyOffLoop.Length; i++)
		{
			_eventObj.StartCoroutine(EnableLoop(EnergyOffLoop[i]));
		}
	}

	/// <summary>
	/// After 0.01 s this activates the system and advances it half a second with Simulate so it
	/// shows as already running; Stop and Play then return it to normal playback.
	/// </summary>
	IEnumerator EnableLoop(ParticleSystem obj)
	{
		yield return new WaitForSeconds(0.01f);
		obj.gameObject.SetActive(true);
		obj.Simulate(0.5f);
		obj.Stop();
		obj.Play();
	}

	/// <summary>
	/// Deactivates the loop objects, whereas StopAll only stops emission and leaves the objects
	/// active.
	/// </summary>
	public void DisableAllLoop()
	{
		for(int i = 0; i < EnergyOnLoop.Length; i++)
		{
			EnergyOnLoop[i].gameObject.SetActive(false);
		}
		
		for(int i = 0; i < EnergyOffLoop.Length; i++)
		{
			EnergyOffLoop[i].gameObject.SetActive(false);
		}
	}
	
	public void StopAll()
	{
		for(int i = 0; i < EnergyOnSpawn.Length; i++)
		{
			EnergyOnSpawn[i].Stop(false);
		}
		
		for(int i = 0; i < EnergyOnLoop.Length; i++)
		{
			EnergyOnLoop[i].Stop(false);
		}
		
		for(int i = 0; i < EnergyOnUse.Length; i++)
		{
			EnergyOnUse[i].Stop(false);
		}
		
		for(int i = 0; i < EnergyOffSpawn.Length; i++)
		{
			EnergyOffSpawn[i].Stop(false);
		}
		
		for(int i = 0; i < EnergyOffLoop.Length; i++)
		{
			EnergyOffLoop[i].Stop(false);
		}
		
		for(int i = 0; i < EnergyOffGain.Length; i++)
		{
			EnergyOffGain[i].Stop(false);
		}
	}
}
