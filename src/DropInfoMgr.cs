using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The drop table: per drop id, the items dropped for a combo range.
/// </summary>
public class DropInfoMgr : InfoMgrBase<DropInfoMgr>
{
	Dictionary<int, DropInfo> _infos = new Dictionary<int, DropInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		DropInfo info = new DropInfo();
		info.parseXML(reader);
		_infos[info.DropID] = info;
	}

	/// <summary>
	/// The item whose combo range holds combo; past the ranges the last item, and for an unknown
	/// drop id an empty item (count 0).
	/// </summary>
	public DropItem GetDropItem(int dropId, int combo)
	{
		DropInfo info = Find(_infos, dropId);
		if (info == null)
		{
			return new DropItem();
		}
		return info.DropItems.Find(d => combo >= d.mincomb && combo <= d.maxcomb) ?? info.DropItems[info.DropItems.Count - 1];
	}
}
