using System.Collections.Generic;
using System.Xml;

/// <summary>
/// What an ability or skill level is bought with.
/// </summary>
public enum COSTTYPE
{
	Coin,
	Crystal
}

/// <summary>
/// A player's ability, saved as its number: 0 locked, 1 bought, 2 the one assigned.
/// </summary>
public enum AbilityState
{
	locked,
	buyed,
	assign
}

/// <summary>
/// One ability (player skill) of the skill shop.
/// </summary>
public class AbilityInfo
{
	public int ID;
	public string Name;
	public string Discription;
	public string Icon;
	public MRSkillType AbilityType;
	public float RandomOffset;
	public int RequireLevel;
	public COSTTYPE CostType;
	public int Price;

	public AbilityInfo(XmlReader r)
	{
		ID = XmlRow.Int(r, "ID");
		Name = r["Name"];
		Discription = r["Discription"];
		Icon = r["Icon"];
		AbilityType = XmlRow.Enum(r, "AbilityType", MRSkillType.Total);
		RandomOffset = XmlRow.Float(r, "RandomOffset");
		RequireLevel = XmlRow.Int(r, "RequireLevel");
		CostType = XmlRow.Enum(r, "CostType", COSTTYPE.Coin);
		Price = XmlRow.Int(r, "Price");
	}
}

/// <summary>
/// The abilities, by id (1..N, contiguous) and by skill type.
/// </summary>
public class AbilityInfoMgr : InfoMgrBase<AbilityInfoMgr>
{
	public Dictionary<int, AbilityInfo> Infos = new Dictionary<int, AbilityInfo>();

	public Dictionary<MRSkillType, AbilityInfo> InfosT = new Dictionary<MRSkillType, AbilityInfo>();

	public override void Rest() { Infos.Clear(); InfosT.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		AbilityInfo info = new AbilityInfo(reader);
		Infos[info.ID] = info;
		InfosT[info.AbilityType] = info;
	}

	public AbilityInfo GetByInfoById(int id) { return Find(Infos, id); }

	public AbilityInfo GetInfoByType(MRSkillType type) { return Find(InfosT, type); }
}
