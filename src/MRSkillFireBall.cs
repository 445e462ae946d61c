using UnityEngine;

/// <summary>
/// The boss's fire balls, which MRHelper.createBossLacy puts beside the boss: a cast throws the
/// next one from the boss down the main runner's lane and lasts Duration. A ball that reaches the
/// runner hurts it (MRScene's fire ball pairs).
/// </summary>
public class MRSkillFireBall : MRSkillBase
{
	private MRFireBallController[] _fireBalls;
	private int _fireIndex;

	public override void MRStart()
	{
		skillType = MRSkillType.FireBall;
		_fireBalls = transform.parent.GetComponentsInChildren<MRFireBallController>();
		base.MRStart();
	}

	public override void MRUpdate()
	{
		if (curduration > 0)
		{
			curduration -= Time.deltaTime;
			if (curduration <= 0)
			{
				skillFnish();
			}
		}
		base.MRUpdate();
	}

	public override void Reset()
	{
		curduration = 0;
		_fireIndex = 0;
		foreach (MRFireBallController fireBall in _fireBalls)
		{
			fireBall.Reset();
		}
		base.Reset();
	}

	public override void doLogic()
	{
		MRFireBallController fireBall = _fireBalls[_fireIndex++ % _fireBalls.Length];
		fireBall.Reset();
		fireBall.ForwardLength = skillUser.Distance();
		fireBall.trackId = MRScene.Instance.GetMainRunnerController().Runner.TrackLine.trackId;
		fireBall.StartNow(_skillRate);
		curduration = Duration;
		base.doLogic();
	}
}
