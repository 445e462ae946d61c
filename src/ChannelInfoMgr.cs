/// <summary>
/// The channel names table: loaded with the others, and nothing reads it.
/// </summary>
public class ChannelInfoMgr : InfoMgrBase<ChannelInfoMgr>
{
	public override void Rest() { }
}
