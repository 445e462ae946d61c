using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One talent (a monster's passive skill): its kind and the skill it strengthens.
/// </summary>
public class TalentInfo
{
	public int ID;
	public TatentType Type;
	public MRSkillType SType;
}

/// <summary>
/// The talents, by id.
/// </summary>
public class TalentInfoMgr : InfoMgrBase<TalentInfoMgr>
{
	Dictionary<int, TalentInfo> _infos = new Dictionary<int, TalentInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader r)
	{
		TalentInfo info = new TalentInfo { ID = XmlRow.Int(r, "ID"), Type = XmlRow.Enum(r, "Type", TatentType.None), SType = XmlRow.Enum(r, "SType", MRSkillType.Total) };
		_infos[info.ID] = info;
	}

	public TalentInfo GetInfoById(int id) { return Find(_infos, id); }
}

/// <summary>
/// The talent values by talent id and monster level; each row is read by the class of its
/// talent's kind (the talent table is parsed first).
/// </summary>
public class TalentLevelInfoMgr : InfoMgrBase<TalentLevelInfoMgr>
{
	Dictionary<long, TalentBaseInfo> _infos = new Dictionary<long, TalentBaseInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader r)
	{
		TalentInfo talent = TalentInfoMgr.Instance.GetInfoById(XmlRow.Int(r, "TalentID"));
		TalentBaseInfo info;
		switch (talent.Type)
		{
		case TatentType.CoinAddition: { CoinAdditionInfo i = new CoinAdditionInfo(); i.parseXML(r); info = i; break; }
		case TatentType.AttackRangeAddition: { AttackRangeAdditionInfo i = new AttackRangeAdditionInfo(); i.parseXML(r); info = i; break; }
		case TatentType.LongPunch: { LongPunchInfo i = new LongPunchInfo(); i.parseXML(r); info = i; break; }
		// HitDefence's skill also reads Rate: the base parse (through a TalentBaseInfo reference) reads it with Addition.
		case TatentType.HitDefence: info = new HitDefenceInfo(); info.parseXML(r); break;
		default: info = new TalentBaseInfo(); info.parseXML(r); break;
		}
		info.TalentID = talent.ID;
		info.Level = XmlRow.Int(r, "Level");
		info.Info = talent;
		_infos[Key(info.TalentID, info.Level)] = info;
	}

	public TalentBaseInfo GetTalentLevelInfo(int talentId, int level) { return Find(_infos, Key(talentId, level)); }
}
