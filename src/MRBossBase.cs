using UnityEngine;

/// <summary>
/// Base of the bosses: an NPC that runs a skill sequence. The sequence resets the main factor when
/// it wraps round to its first skill.
/// </summary>
public class MRBossBase : MRNPCControllerBase
{
	protected float _mainFactor = 1f;

	public void SetMainFactor(float factor)
	{
		_mainFactor = factor;
	}

	public AnimatorStateInfo GetCurStateInfo()
	{
		return _animator.GetCurrentAnimatorStateInfo(0);
	}
}
