using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Nicknames for new players: one of the listed names followed by a random number.
/// </summary>
public class RandomNameInfoMgr : InfoMgrBase<RandomNameInfoMgr>
{
	List<string> _names = new List<string>();

	public override void Rest() { _names.Clear(); }

	protected override void ParseRow(XmlReader r) { _names.Add(r["name"]); }

	public string RandomName() { return _names[UnityEngine.Random.Range(0, _names.Count)] + UnityEngine.Random.Range(100, 1000); }
}
