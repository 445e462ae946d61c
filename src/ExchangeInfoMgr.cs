public enum ExchangeType
{
}

/// <summary>
/// The exchange offers table: loaded with the others, and nothing reads it.
/// </summary>
public class ExchangeInfoMgr : InfoMgrBase<ExchangeInfoMgr>
{
	public override void Rest() { }
}
