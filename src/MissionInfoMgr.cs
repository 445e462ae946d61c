using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One star tier of an achievement: what to count and how many (_discription formats it with
/// {0}), and the reward.
/// </summary>
public class MissionInfo
{
	public FinishModeType _finishtype;
	public int _finishamount;
	public string _discription;
	public string _condition;
	public int _rewardCoins;
	public int _rewardCrystals;

	public MissionInfo(XmlReader r)
	{
		_finishtype = XmlRow.Enum(r, "finishtype", FinishModeType.NONE);
		_finishamount = XmlRow.Int(r, "finishamount");
		_discription = r["discription"];
		_condition = r["condition"];
		_rewardCoins = XmlRow.Int(r, "rewardCoins");
		_rewardCrystals = XmlRow.Int(r, "rewardCrystals");
	}
}

/// <summary>
/// An achievement: its star tiers in order (0..2).
/// </summary>
public class AchievementInfo
{
	public int Id;
	public List<MissionInfo> Stars = new List<MissionInfo>();

	public MissionInfo GetInfoById(int star) { return Stars[star]; }
}

/// <summary>
/// The achievements: mission elements (ids 0..N-1) holding their star elements.
/// </summary>
public class MissionInfoMgr : InfoMgrBase<MissionInfoMgr>
{
	public Dictionary<int, AchievementInfo> Info = new Dictionary<int, AchievementInfo>();

	AchievementInfo _parsing;

	public override void Rest() { Info.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		if (reader.Name == "mission")
		{
			_parsing = new AchievementInfo { Id = XmlRow.Int(reader, "id") };
			Info[_parsing.Id] = _parsing;
		}
		else if (reader.Name == "star")
		{
			_parsing.Stars.Add(new MissionInfo(reader));
		}
	}

	public AchievementInfo GetInfoById(int id) { return Find(Info, id); }
}
