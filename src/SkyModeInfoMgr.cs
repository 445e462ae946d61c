using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A sky-mode pickup pattern: num pickups, each offset by (x, y, z) from the last (with change,
/// the second half steps back in x and y), distance after the previous group, and their speed.
/// </summary>
public class SkyModeInfo
{
	public int ID;
	public int num;
	public float x;
	public float y;
	public float z;
	public float distance;
	public bool change;
	public float speed;

	public SkyModeInfo(XmlReader r)
	{
		ID = XmlRow.Int(r, "ID");
		num = XmlRow.Int(r, "num");
		x = XmlRow.Float(r, "x");
		y = XmlRow.Float(r, "y");
		z = XmlRow.Float(r, "z");
		distance = XmlRow.Float(r, "distance");
		change = XmlRow.Bool(r, "change");
		speed = XmlRow.Float(r, "speed");
	}
}

/// <summary>
/// The sky-mode patterns, by id (0..N-1).
/// </summary>
public class SkyModeInfoMgr : InfoMgrBase<SkyModeInfoMgr>
{
	public Dictionary<int, SkyModeInfo> Infos = new Dictionary<int, SkyModeInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		SkyModeInfo info = new SkyModeInfo(reader);
		Infos[info.ID] = info;
	}

	public SkyModeInfo GetInfoByID(int id) { return Find(Infos, id); }
}
