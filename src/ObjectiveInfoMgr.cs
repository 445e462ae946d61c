public class ObjectiveInfo
{
	public int Id;
}

/// <summary>
/// The objectives table: loaded with the others, and nothing reads it.
/// </summary>
public class ObjectiveInfoMgr : InfoMgrBase<ObjectiveInfoMgr>
{
	public override void Rest() { }
}
