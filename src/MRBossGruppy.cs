using System;

/// <summary>
/// The boss Gruppy: it either attacks or inhales, and tells its vacuum skill when it attacked (it
/// turns to attack after an inhale), was damaged (a hit from the main runner) or dashed (a hit
/// that the runner deals in a dash).
/// </summary>
public class MRBossGruppy : MRBossBase
{
	public enum GruppyState { Gruppy_Attack, Gruppy_Inhale }

	public GruppyState _currentState = GruppyState.Gruppy_Attack;
	public event Action handGruppyAttacked;
	public event Action handGruppyDamaged;
	public event Action handGruppyDashed;

	public void toVacuum()
	{
		_currentState = GruppyState.Gruppy_Inhale;
	}

	public void toAttack()
	{
		_currentState = GruppyState.Gruppy_Attack;
		if (handGruppyAttacked != null)
		{
			handGruppyAttacked();
		}
	}

	public override void Hurt(float delay, bool fromLeft, int damage = 0, bool isSkill = false, float additionscore = 1)
	{
		MRRunnerState state = _mainRunnerController.State;
		Action hit = state >= MRRunnerState.RS_Dash1 && state <= MRRunnerState.RS_Dash3 ? handGruppyDashed : handGruppyDamaged;
		if (hit != null)
		{
			hit();
		}
		base.Hurt(delay, fromLeft, damage, isSkill, additionscore);
	}
}
