/// <summary>
/// Names shared by the profile and the screens. The DOUBLE* values are power-up item names: the
/// nameENG of rows of the "powerupitem" table (which the profile also uses as the item's count
/// key). The others are PlayerPrefs keys, written through MRHelper.PlayerPrefs* (so prefixed with
/// the player's MrID); the *_PREFIX ones are followed by an ability or power-up id.
/// </summary>
public static class MRDefine
{
    public const string DOUBLELife = "DoubleLife";
    public const string DOUBLECOINITEM = "DoubleCoin";
    public const string DOUBLEEXPITEM = "DoubleExp";

    public const string ABILITY_PREFIX = "ability";
    public const string ABILITY_COUNT = "abilityCount";
    public const string ABILITY_LEVEL = "abilityLevel";
    public const string POWERUP_PREFIX = "powerup";

    public const string EXPERIENCE = "experience";
    public const string LEVEL = "level";

    public const string BONUSDATE = "bonusDate";
    public const string BONUSYEAR = "bonusYear";
    public const string BONUSDAY = "bonusDay";
    public const string BONUSREWARDDAY = "bonusRewardDay";

    public const string FREEITEMMONSTER = "freeItemMonster";
    public const string FREEITEMID = "freeItemId";
    public const string FREEITEMCOUNT = "freeItemCount";

    public const string DATEPREFIX = "dailyEventDate";
    public const string COUNTPREFIX = "dailyEventCount";
    public const string ISREWARDPREFIX = "dailyEventIsReward";
    public const string YEARPREFIX = "dailyEventYear";
    public const string REWARDDATE = "dailyEventRewardDate";
}
