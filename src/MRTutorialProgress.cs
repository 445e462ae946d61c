/// <summary>
/// Steps of the first-play tutorial, in the order they are reached; NotStarted (0) is a new
/// profile's value. The tutorial table names the next step by these names.
/// </summary>
public enum MRTutorialProgress
{
    NotStarted,
    BoughtMonster,
    TutorialTrack,
    EnterLevel1,
    EnterLevel2,
    UsePerk,
    Upgrade,
    SkillPage,
    Finished
}
