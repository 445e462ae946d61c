/// <summary>
/// Event payload sent under the race-state-change event, starting as a non-main runner, in race,
/// with Prepare_NoAffect.
/// </summary>
public class MRPrepareEventArgs : MREventArgs
{
    public bool isMainRunner;
    public PrepareState prepareState;
    public MRRaceState raceState;

    public MRPrepareEventArgs() : base(GameEvent.RaceStateChange)
    {
        prepareState = PrepareState.Prepare_NoAffect;
        raceState = MRRaceState.InRace;
        isMainRunner = false;
    }
}
