using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One daily challenge: count _num of _finishtype (_discription formats it with {0}) for _coins.
/// </summary>
public class ChallengeInfo
{
	public string _name;
	public string _discription;
	public FinishModeType _finishtype;
	public int _num;
	public int _coins;

	public ChallengeInfo(XmlReader r)
	{
		_name = r["name"];
		_discription = r["discription"];
		_finishtype = XmlRow.Enum(r, "finishtype", FinishModeType.NONE);
		_num = XmlRow.Int(r, "num");
		_coins = XmlRow.Int(r, "coins");
	}
}

/// <summary>
/// The daily challenges, by position in the file (the profiles' xmlId).
/// </summary>
public class ChallengeInfoMgr : InfoMgrBase<ChallengeInfoMgr>
{
	public List<ChallengeInfo> _infos = new List<ChallengeInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader) { _infos.Add(new ChallengeInfo(reader)); }

	public ChallengeInfo GetChallengeInfoById(int xmlId) { return xmlId >= 0 && xmlId < _infos.Count ? _infos[xmlId] : null; }
}
