/// <summary>
/// A mission step: still to do, done (reward not yet taken), or every step done.
/// </summary>
public enum MissionState
{
    NOCOMPLETE,
    COMPLETE,
    ALLCOMPLETE
}
