/*
 * Keeps tip rows in file order and filters them. Lookup by ID returns the first match or null. The
 * two type queries each return a new array, empty when nothing matches: one matches on Type, the
 * other on LoseType.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The tips, in file order.
/// </summary>
public class TipInfoMgr : InfoMgrBase<TipInfoMgr>
{
	List<TipInfo> _infos = new List<TipInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		TipInfo info = new TipInfo();
		info.parseXML(reader);
		_infos.Add(info);
	}

	public TipInfo GetInfoByID(int id) { return _infos.Find(t => t.ID == id); }

	public TipInfo[] GetTipsByType(TipType type) { return _infos.FindAll(t => t.Type == type).ToArray(); }

	public TipInfo[] GetLoseTipsByType(TipType type) { return _infos.FindAll(t => t.LoseType == type).ToArray(); }
}
