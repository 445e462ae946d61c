using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One day of the 7-day race bonus: Awardtype 1 adds Awardvalue to the coin rate, 2 gives
/// Awardvalue crystals; the "New" columns apply after TotalDay days.
/// </summary>
public class BonusInfo
{
	public int Id;
	public int Awardtype;
	public float Awardvalue;
	public float AwardValueNew;
	public string Awardgot;
	public string AwardGotNew;
	public string AwardShow;
	public string AwardShowNew;

	public BonusInfo(XmlReader r)
	{
		Id = XmlRow.Int(r, "id");
		Awardtype = XmlRow.Int(r, "awardtype");
		Awardvalue = XmlRow.Float(r, "awardvalue");
		AwardValueNew = XmlRow.Float(r, "awardvaluenew", Awardvalue);
		Awardgot = r["awardgot"];
		AwardGotNew = XmlRow.Str(r, "awardgotnew", Awardgot);
		AwardShow = r["awardshow"];
		AwardShowNew = XmlRow.Str(r, "awardshownew", AwardShow);
	}
}

/// <summary>
/// The race bonus days, by id (day % 7); TotalDay is the number of days listed.
/// </summary>
public class BonusInfoMgr : InfoMgrBase<BonusInfoMgr>
{
	Dictionary<int, BonusInfo> _infos = new Dictionary<int, BonusInfo>();

	public int TotalDay { get { return _infos.Count; } }

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		BonusInfo info = new BonusInfo(reader);
		_infos[info.Id] = info;
	}

	public BonusInfo getInfoById(int id) { return Find(_infos, id); }
}
