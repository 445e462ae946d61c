/*
 * Loads helper-robot rows one at a time through ParseRow and serves them in two ways: by list
 * position, giving null when out of range, or by the Level field, giving the first match or null.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The hireable helper robots, in file order.
/// </summary>
public class HelpMonsterInfoMgr : InfoMgrBase<HelpMonsterInfoMgr>
{
	List<HelpMonsterInfo> _infos = new List<HelpMonsterInfo>();

	public int Count { get { return _infos.Count; } }

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		HelpMonsterInfo info = new HelpMonsterInfo();
		info.parseXML(reader);
		_infos.Add(info);
	}

	public HelpMonsterInfo GetHelpMonsterInfo(int index) { return index >= 0 && index < _infos.Count ? _infos[index] : null; }

	public HelpMonsterInfo GetHelpMonsterInfoByLevel(int level) { return _infos.Find(i => i.Level == level); }
}
