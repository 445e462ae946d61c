using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The channel names.
/// </summary>
public class ChannelInfoMgr : InfoMgrBase<ChannelInfoMgr>
{
	public List<string> Names = new List<string>();

	public override void Rest() { Names.Clear(); }

	protected override void ParseRow(XmlReader reader) { Names.Add(reader["name"]); }
}
