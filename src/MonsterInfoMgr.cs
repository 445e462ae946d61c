using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// What a monster's stamina is spent on; each monster's table row gives the cost of each.
/// </summary>
public enum StaminaCostType
{
	Dash,
	BeAttacked
}

/// <summary>
/// One playable monster. Lists are comma-separated attributes; the stamina cost of each
/// StaminaCostType is the attribute "cost" + its name; abilityId is written as an MRSkillType name.
/// </summary>
public class MonsterInfo
{
	public int Id;
	public string Name;
	public string EnglishName;
	public string Info;
	public string Purchased;
	public string Model;
	public string[] ModelList;
	public int[] _coins;
	public int StartFatigue;
	public int Fatiguelimit;
	public int[] FatigueLevel;
	public int[] Recovertime;
	public Dictionary<StaminaCostType, float> _coststamina = new Dictionary<StaminaCostType, float>();
	public float _recoverstamina;
	public int TalentID;
	public int abilityId;
	public int unlockType_CN;
	public int unlockValue_CN;
	public string unlockCondition;

	public MonsterInfo(XmlReader r)
	{
		Id = XmlRow.Int(r, "Id");
		Name = r["Name"];
		EnglishName = r["EnglishName"];
		Info = r["Info"];
		Purchased = r["Purchased"];
		Model = r["Model"];
		ModelList = XmlRow.Split(r["ModelList"] ?? Model);
		_coins = XmlRow.Ints(r, "coins");
		StartFatigue = XmlRow.Int(r, "StartFatigue");
		Fatiguelimit = XmlRow.Int(r, "Fatiguelimit");
		FatigueLevel = XmlRow.Ints(r, "FatigueLevel");
		Recovertime = XmlRow.Ints(r, "Recovertime");
		foreach (StaminaCostType type in Enum.GetValues(typeof(StaminaCostType)))
		{
			_coststamina[type] = XmlRow.Float(r, "cost" + type);
		}
		_recoverstamina = XmlRow.Float(r, "recoverstamina", 1f);
		TalentID = XmlRow.Int(r, "TalentID");
		abilityId = (int)XmlRow.Enum(r, "abilityId", MRSkillType.Total);
		unlockType_CN = XmlRow.Int(r, "unlockType_CN");
		unlockValue_CN = XmlRow.Int(r, "unlockValue_CN");
		unlockCondition = XmlRow.Str(r, "unlockCondition", "none");
	}
}

/// <summary>
/// The monsters, by id (1001 and up, contiguous: profiles index them from 1001).
/// </summary>
public class MonsterInfoMgr : InfoMgrBase<MonsterInfoMgr>
{
	public Dictionary<int, MonsterInfo> Infos = new Dictionary<int, MonsterInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		MonsterInfo info = new MonsterInfo(reader);
		Infos[info.Id] = info;
	}

	public MonsterInfo getInfoById(int id) { return Find(Infos, id); }
}
