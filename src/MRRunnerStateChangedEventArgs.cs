/// <summary>
/// Event data for a runner state change, passing the controller plus old and new states and tagging
/// the base event as RunnerStateChanged.
/// </summary>
public class MRRunnerStateChangedEventArgs : MREventArgs
{
	public MRRunnerController controller;
    
    public MRRunnerState oldState;
    public MRRunnerState currentState;

    public MRRunnerStateChangedEventArgs(MRRunnerController controller, MRRunnerState oldState, MRRunnerState newState)
		: base(MREventArgs.GameEvent.RunnerStateChanged)
	{
		this.controller = controller;
		this.oldState = oldState;
        currentState = newState;
	}
}
