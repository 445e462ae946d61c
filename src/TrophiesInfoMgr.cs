using System.Collections.Generic;
using System.Xml;

public enum ObjectiveCondition
{
}

public enum ObjectiveReward
{
}

/// <summary>
/// The trophies, by id.
/// </summary>
public class TrophiesInfoMgr : InfoMgrBase<TrophiesInfoMgr>
{
	public Dictionary<int, TrophiesInfo> Infos = new Dictionary<int, TrophiesInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		TrophiesInfo info = new TrophiesInfo();
		info.parseXML(reader);
		Infos[info.Id] = info;
	}
}
