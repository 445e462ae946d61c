using UnityEngine;

/// <summary>
/// The main runner driven by the keyboard: the arrows left and right change lane, up jumps, down
/// attacks behind, and Space held down charges the attack.
/// </summary>
public class MRRunnerController_Keyboard : MRRunnerController
{
	protected override void Update()
	{
		base.Update();
		if (!isMainRunner)
		{
			return;
		}
		_isHoldAttack = Input.GetKey(KeyCode.Space);
		if (Input.GetKeyDown(KeyCode.LeftArrow)) MoveLeft();
		else if (Input.GetKeyDown(KeyCode.RightArrow)) MoveRight();
		else if (Input.GetKeyDown(KeyCode.UpArrow)) AttackFront();
		else if (Input.GetKeyDown(KeyCode.DownArrow)) AttackBehind();
	}
}
