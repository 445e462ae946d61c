using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The daily sign-in rewards, by day (count 0..MaxCount, then the cycle repeats).
/// </summary>
public class DailyEventInfoMgr : InfoMgrBase<DailyEventInfoMgr>
{
	public static int MaxCount;

	public Dictionary<int, DailyEventInfo> Infos = new Dictionary<int, DailyEventInfo>();

	public override void Rest() { Infos.Clear(); MaxCount = 0; }

	protected override void ParseRow(XmlReader reader)
	{
		DailyEventInfo info = new DailyEventInfo();
		info.parseXML(reader);
		Infos[info.Count] = info;
		MaxCount = System.Math.Max(MaxCount, info.Count);
	}

	public DailyEventInfo getInfoById(int count) { return Find(Infos, count); }
}
