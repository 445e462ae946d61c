public enum MRAchievementType
{
    AttackingOpponents,
    CompleteDailyMissions,
    EarnCoins,
    EarnCoinsInSingleRace,
    FinishRace,
    UpgradeToLevel,
    WinAllRacesInTour,
    WinGameAttackingOpponents,
    WinGameUltraAccackingOpponnents,
    WinLevelInTime,
    WinRace,
    WinRaceInARow
}

/// <summary>
/// Goal type of a level (MRLevelData); the code names no value of it.
/// </summary>
public enum MRLevelAchievementType
{
}
