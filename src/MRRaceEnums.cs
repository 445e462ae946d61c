/// <summary>
/// A runner's state; the names are also its animator states. The order matters: callers test
/// ranges (RS_Running..RS_MoveRight can attack, the barges, the attack states up to
/// RS_HugePunchMinusLeft, the hurts RS_HurtFromRight_Normal..RS_HurtFromLeft_Huge and on to
/// RS_HurtBack_Laser, RS_PretoughDash..RS_ToughDash, RS_Idle..RS_SkillOutSyl), states with clear
/// flags stay below 54, and RS_Count ends the list.
/// </summary>
public enum MRRunnerState
{
	RS_Pending, RS_Prepare, RS_Running, RS_MoveLeft, RS_MoveRight, RS_Jump, RS_Jump_High, RS_Jump_Even,
	RS_BargeLeft_Normal, RS_BargeLeft_Middle, RS_BargeLeft_Big, RS_BargeLeft_Huge,
	RS_BargeRight_Normal, RS_BargeRight_Middle, RS_BargeRight_Big, RS_BargeRight_Huge,
	RS_Attack_Behind, RS_Attack_Front, RS_HugePunchMinusLeft,
	RS_HurtFromRight_Normal, RS_HurtFromLeft_Normal, RS_HurtFromRight_Middle, RS_HurtFromLeft_Middle,
	RS_HurtFromRight_Big, RS_HurtFromLeft_Big, RS_HurtFromRight_Huge, RS_HurtFromLeft_Huge, RS_HurtBack_Laser,
	RS_Attack_HurtFromB, RS_Attack_HurtFromF, RS_Stagger, RS_CollisionFromFront, RS_CollisionFromBack,
	RS_Dash_Prepare, RS_Turned, RS_Terrify, RS_BirdStay, RS_Finish_Win, RS_Finish_Lose,
	RS_Charge, RS_Tired, RS_Dash1, RS_Dash2, RS_Dash3, RS_StartDash1, RS_StartDash2, RS_StartDash3,
	RS_Barge_Dash, RS_BladeStorm, RS_Giant, RS_Vacuumed, RS_PretoughDash, RS_ToughDash, RS_Fade_Out,
	RS_Pending_Show, RS_Podium_Win, RS_Podium_Good, RS_Podium_Lose, RS_Idle, RS_SkillOutSyl,
	RS_Count
}

/// <summary>
/// The race's state, in the order a race goes through it: callers compare with &gt; (past
/// Starting, Start, BeginGame or EffectModeCD means the race is on).
/// </summary>
public enum MRRaceState { Pending, Foreplay1, Foreplay2, Starting, Start, BeginGame, EffectModeCD, InRace, SkyMode, Ending, Ended }

/// <summary>
/// A level's mode. The first seven index the per-mode profile arrays and EventName.levelMode in
/// its order (normal, timed, pickup, boss, tutorial, endless, hard); Fight, OriginNormal and
/// AllInOne are the normal mode and TutorialCutscene the tutorial's under their other names. Idle
/// closes them, and Count means "no mode".
/// </summary>
public enum MRMode { Normal, Fight = Normal, OriginNormal = Normal, AllInOne = Normal, TimeAttack, Collect, Boss, Tutorial, TutorialCutscene = Tutorial, Special, Challenge, Idle, NPC, Campaign, Scenario, Count }

/// <summary>Race and NormalRace are one value: a normal campaign race.</summary>
public enum MRGamePlayType { Race, NormalRace = Race, BossBattle, Tutorial, Infinity }

public enum PrepareState { Prepare_Nothing, Prepare_NoAffect, Prepare_Stagger, Prepare_DashSmall, Prepare_DashMedium, Prepare_DashHeavery }

public enum LevelMonsterDifficulty { Easy, Normal, Hard }

public enum MRTrackDirection { TD_NONE, TD_LEFT, TD_RIGHT, TD_FRONT, TD_BACK }

/// <summary>Values 1 to 3 are the states picked at random.</summary>
public enum RandomState { RS_Pending, RS_Random_01, RS_Random_02, RS_Show, RS_Rest, RS_Exercise }

public enum MRRunnerType { Player, Chaser, RT_Player, Main, Primary }

public enum RuggState { Rugg_Run, Rugg_Dash, Rugg_Attack, Rugg_Attack_Again, Rugg_Roll, Rugg_Roll_Again, Rugg_Throw, Rugg_Big_Damage_L, Rugg_Big_Damage_R }

/// <summary>Read from the trigger group tables as an int.</summary>
public enum PlayerControlType { normal, cross, jump, noJump }

/// <summary>Ordered: a dash steps up from None to Acc3.</summary>
public enum MRDashType { None, Acc1, Acc2, Acc3 }

public enum MRInputState { IS_Null, IS_Left, IS_Right, IS_Front, IS_Back }

/// <summary>The first three are the bosses, stored by index.</summary>
public enum BossType { BOSS_LACY, BOSS_SCORPY, BOSS_GRUPPY, NULL }

/// <summary>Read from the trigger group tables as an int.</summary>
public enum AppearType { normal, up, down, FromLopAway }

public enum MRPowerupType { None }

public enum MRSkillUserType { Player, Npc, Normal }

public enum FireBallState { JumpHit, NoJumpHit }

public enum HammerType { Hammer, Rock }

public enum AnimationFovState { Dash1, Dash2, Dash3 }

public enum MRStepMode { CrossFinishLine }

/// <summary>The tentacle AI's target modes, compared as ints.</summary>
public class AI
{
	public enum Mode { NONE, RANDOM, BEST, TRACK, NPC }
}
