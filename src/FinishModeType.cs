/// <summary>
/// What a mission, challenge or collect level counts. The order matters: values between NONE and
/// CHICKEN are pig kinds and values between CHICKEN and NPC are gino kinds (the tables use the
/// numbers 1-9 and 11-19 for them), the totals come after.
/// </summary>
public enum FinishModeType
{
	NONE = 0,
	CHICKEN = 10,
	NPC = 20,
	NPC_ALL,
	PIG_ALL,
	GINO_ALL,
	NOHIT,
	CLEARHURDLE,
	RECORD_STAR
}
