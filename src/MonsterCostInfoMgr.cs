using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The coin price of the next monster by how many the player owns; past the table its last
/// price.
/// </summary>
public class MonsterCostInfoMgr : InfoMgrBase<MonsterCostInfoMgr>
{
	SortedDictionary<int, int> _costs = new SortedDictionary<int, int>();

	public override void Rest() { _costs.Clear(); }

	protected override void ParseRow(XmlReader r) { _costs[XmlRow.Int(r, "ID")] = XmlRow.Int(r, "cost"); }

	public int GetCostByID(int ownedCount)
	{
		int cost = 0;
		foreach (KeyValuePair<int, int> row in _costs)
		{
			cost = row.Value;
			if (row.Key >= ownedCount)
			{
				break;
			}
		}
		return cost;
	}
}
