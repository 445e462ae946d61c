using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The player's level curve: per level, the experience to reach the next level (expFactor) and
/// the run speed.
/// </summary>
public class GrowUpInfoMgr : InfoMgrBase<GrowUpInfoMgr>
{
	public static int MaxLevel;

	Dictionary<int, GrowUpInfo> _infos = new Dictionary<int, GrowUpInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		GrowUpInfo info = new GrowUpInfo();
		info.parseXML(reader);
		_infos[info.Level] = info;
		MaxLevel = info.MaxLevel;
	}

	/// <summary>
	/// Levels past the table use its last row.
	/// </summary>
	GrowUpInfo Get(int level) { return Find(_infos, System.Math.Min(level, _infos.Count)); }

	public int GetExpByLevel(int level) { GrowUpInfo info = Get(level); return info != null ? info.ExpFactor : 0; }

	public float GetSpeedByLevel(int level) { GrowUpInfo info = Get(level); return info != null ? info.Speed : 0f; }
}
