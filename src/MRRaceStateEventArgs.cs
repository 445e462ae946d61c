/// <summary>
/// Carries the previous and new race state for race-state-change events.
/// </summary>
public class MRRaceStateEventArgs : MREventArgs
{
    public MRRaceState oldState;
    public MRRaceState currentState;   

    public MRRaceStateEventArgs() : base(GameEvent.RaceStateChange)
    {

    }
}
