using UnityEngine;

public delegate void MREventHandler(object sender, MREventArgs e);
public delegate void MRPrepareStateEventHandler(object sender, MRPrepareStateEventArg e);
public delegate void MRLaneChangedEventHandler(object sender, MRLaneChangedEventArgs e);
public delegate void IntroAnimationHandler(GameObject obj, IntroAnimationIndex index);
public delegate void HandleEventTime();
public delegate void HandleTailFinish();
public delegate void HandleTsunamiHitted();
public delegate void HandForwardInLine(float forwardLength);
public delegate void HandRocketHitted(bool isLeftHand);
public delegate void HandRocketDamaged(bool isLeftHand);
public delegate void HandRocketDispear(bool isLeftHand);
public delegate void HandChangeBoardInfo();
public delegate void HandleOpenMouth();
public delegate void HandleMonserClick();

/// <summary>
/// A change of the prepare (countdown) state, old and new.
/// </summary>
public class MRPrepareStateEventArg : MREventArgs
{
	public PrepareState _oldState;
	public PrepareState _currentState;
}

/// <summary>
/// Who uses skills: the player's runner, the NPCs and the bosses.
/// </summary>
public interface ISkillUser
{
	float Distance();
	void doSkillFinish(MRSkillType skillType);
}

/// <summary>
/// What MRCameraManager drives on whichever race camera is current.
/// </summary>
public interface IBaseCamera
{
	Camera MainCamera { get; }
	GameObject MoveUtility { get; }
	MRMoveUtility Utility { get; }
	void ForwardInLine(float forwardLength);
	void MoveInLine(float forwardLength, bool toLeft);
	void MoveTwoLine(float forwardLength, bool toLeft);
	void UpdateLater();
}

/// <summary>
/// A race's game play mode (normal race, boss battle, tutorial), driven by the scene.
/// </summary>
public interface IMRGamePlay
{
	void SetScene(MRScene scene);
	void MRStart();
	void MRReset();
	void MRUpdate(float time);
}

public interface IMRGamePlayGUI
{
}
