public enum ObjectiveCondition
{
}

public enum ObjectiveReward
{
}

/// <summary>
/// The trophies table: loaded with the others, and nothing reads it.
/// </summary>
public class TrophiesInfoMgr : InfoMgrBase<TrophiesInfoMgr>
{
	public override void Rest() { }
}
