/// <summary>
/// Runner slow zone event.
/// </summary>
public class MRRunnerSlowZoneEventArgs : MREventArgs
{
    public MRRunner runner;
    public AffectorType type;
    public bool moveIn;
    public bool moveOut;
    public bool isFirstMoveIn;
    
    /// <summary>
    /// The three flags start false, so a listener reads no zone entry or exit unless whoever raises
    /// the event sets one.
    /// </summary>
    public MRRunnerSlowZoneEventArgs() : base(GameEvent.RunnerSlowZone)
    {
        moveIn = false;
        moveOut = false;
        isFirstMoveIn = false;
    }
}
