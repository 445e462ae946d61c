using UnityEngine;

/// <summary>
/// Base of the bosses: an NPC that runs a skill sequence. The sequence resets the main factor when
/// it wraps round to its first skill; nothing here reads that factor.
/// </summary>
public class MRBossBase : MRNPCControllerBase
{
	public void SetMainFactor(float factor)
	{
	}

	public AnimatorStateInfo GetCurStateInfo()
	{
		return _animator.GetCurrentAnimatorStateInfo(0);
	}
}
