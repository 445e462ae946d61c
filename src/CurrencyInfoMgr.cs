using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Goods type numbers of the currency table (type 3 is the fatigue shop).
/// </summary>
public enum CommoidtyTypeEnum
{
	Crystal = 1
}

/// <summary>
/// The currency shops: one node per goods type, holding its goods by rank.
/// </summary>
public class CurrencyInfoMgr : InfoMgrBase<CurrencyInfoMgr>
{
	Dictionary<int, CurrencyNodeInfo> _nodes = new Dictionary<int, CurrencyNodeInfo>();

	public override void Rest() { _nodes.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		CurrencyNodeInfo node = new CurrencyNodeInfo();
		node.parseXML(reader);
		_nodes[node.type] = node;
	}

	public CurrencyNodeInfo GetGoodsBytype(int type) { return Find(_nodes, type); }

	public CurrencyNodeInfo GetGoodsBytype(CommoidtyTypeEnum type) { return GetGoodsBytype((int)type); }
}
