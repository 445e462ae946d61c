using System.Collections.Generic;
using System.Xml;

public class PickupZoneInfo
{
	public int ObjectNum;
}

/// <summary>
/// How many of each pickup (by StageObjectType number) a gameplay pools; a gameplay with no rows
/// gets null, and the scene then pools a default set.
/// </summary>
public class PickupZoneInfoMgr : InfoMgrBase<PickupZoneInfoMgr>
{
	Dictionary<string, Dictionary<int, PickupZoneInfo>> _zones = new Dictionary<string, Dictionary<int, PickupZoneInfo>>();

	public override void Rest() { _zones.Clear(); }

	protected override void ParseRow(XmlReader r)
	{
		string gameplay = r["Gameplay"];
		if (!_zones.ContainsKey(gameplay))
		{
			_zones[gameplay] = new Dictionary<int, PickupZoneInfo>();
		}
		_zones[gameplay][XmlRow.Int(r, "ObjectType")] = new PickupZoneInfo { ObjectNum = XmlRow.Int(r, "ObjectNum") };
	}

	public Dictionary<int, PickupZoneInfo> GetPickupZoneByKey(string gameplay) { return gameplay != null ? Find(_zones, gameplay) : null; }
}
