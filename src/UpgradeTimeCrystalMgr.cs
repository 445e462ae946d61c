using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The crystal price of skipping training: rows of (time, crystal) in ascending time; the time
/// left costs the crystals of the first row whose time covers it, past the last row its price.
/// </summary>
public class UpgradeTimeCrystalMgr : InfoMgrBase<UpgradeTimeCrystalMgr>
{
	List<KeyValuePair<int, int>> _prices = new List<KeyValuePair<int, int>>();

	public override void Rest() { _prices.Clear(); }

	protected override void ParseRow(XmlReader r) { _prices.Add(new KeyValuePair<int, int>(XmlRow.Int(r, "time"), XmlRow.Int(r, "crystal"))); }

	public int GetCrystalByTime(int seconds)
	{
		foreach (KeyValuePair<int, int> price in _prices)
		{
			if (seconds <= price.Key)
			{
				return price.Value;
			}
		}
		return _prices.Count > 0 ? _prices[_prices.Count - 1].Value : 0;
	}
}
