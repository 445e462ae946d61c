/*
 * Game-wide enums for swipe input, track lines, trigger kinds, tip kinds and talents, plus a timer
 * callback delegate that takes no arguments and returns nothing.
 */
using UnityEngine;

public enum SwipeMouseDir
{
	/// <summary>
	/// Up is set to zero and the later members count up from it, so Down is 1 and None is 4.
	/// </summary>
	Up = 0,						/// 上滑
	Down,
	Left,
	Right,
	None						/// 点一下
}

public enum SwipeDir
{
	Up = 0,						/// 上滑
	Down,
	Left,
	Right,
	None						/// 点一下
}

public enum TrackLineType {
    RunnerLine,
    CameraLine
}

public enum TriggerType
{
	Fight,
	Pickup,
	PickupChaser,
	PickupSpawner,
	SlowZone,
	SpeedPad,
	Boss,
    Hurdle,
    ChangeLine,
    Obstacle, // 两条路障碍
    PickupRandom
}

/// <summary>
/// 等级提示
/// </summary>
public enum TipType
{
	Normal = 0,
	LoseTip,
	LevelTip,
}

public enum TatentType {
    /// <summary>
    /// Talent values are all given explicitly, from 0 to 12.
    /// </summary>
    None = 0,
    AttackRangeAddition = 1,
    CoinAddition = 2,
    LongPunch = 3,
    HitDefence = 4,
    AutoSmash = 5,
    AutoJump = 6,
    SpeedUp = 7,
    AutoPick = 8,
    SkillTime = 9,
    ActionTime = 10,
    StateRecover = 11,
    DropCoin = 12,
}

public delegate void TimerEventCallback();

public enum TutorailConditionType {
    Null,
    FinishLevel,
    SelectMonster,
    SelectLevel
}
