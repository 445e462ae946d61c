using System;

/// <summary>
/// The boss Gruppy: it either attacks or inhales, and tells its vacuum skill when it attacked,
/// was damaged or dashed.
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
	}
}
