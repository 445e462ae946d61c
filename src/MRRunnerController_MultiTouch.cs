using UnityEngine;

/// <summary>
/// The main runner driven by the touch screen: a swipe left or right changes lane, up jumps,
/// down attacks behind, and a finger held down charges the attack.
/// </summary>
public class MRRunnerController_MultiTouch : MRRunnerController
{
	public MRMultiTouchManager MultiManger = new MRMultiTouchManager();

	public override void MRStart()
	{
		base.MRStart();
		MultiManger.swiped -= Swiped;
		MultiManger.swiped += Swiped;
		MultiManger.touchDown -= TouchDown;
		MultiManger.touchDown += TouchDown;
		MultiManger.touchEnded -= TouchEnded;
		MultiManger.touchEnded += TouchEnded;
	}

	protected override void Update()
	{
		base.Update();
		if (isMainRunner)
		{
			MultiManger.CheckInput();
		}
	}

	private void TouchDown(object sender, MRMultiTouchEventArg arg)
	{
		_isHoldAttack = true;
	}

	private void TouchEnded(object sender, MRMultiTouchEventArg arg)
	{
		_isHoldAttack = false;
	}

	private void Swiped(object sender, MRMultiTouchEventArg arg)
	{
		Vector2 d = arg.touchInfo.endPosition - arg.touchInfo.startPosition;
		if (Mathf.Abs(d.x) > Mathf.Abs(d.y))
		{
			if (d.x < 0) MoveLeft(); else MoveRight();
		}
		else if (d.y > 0)
		{
			AttackFront();
		}
		else
		{
			AttackBehind();
		}
	}
}
