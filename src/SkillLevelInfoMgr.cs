using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One level of an ability: the price of upgrading to it and its description.
/// </summary>
public class SkillBaseInfo
{
	public int SkillID;
	public int Level;
	public COSTTYPE CostType;
	public int Price;
	public string Description;

	public AbilityInfo Info { get { return AbilityInfoMgr.Instance.GetByInfoById(SkillID); } }

	public SkillBaseInfo(XmlReader r)
	{
		SkillID = XmlRow.Int(r, "SkillID");
		Level = XmlRow.Int(r, "Level");
		CostType = XmlRow.Enum(r, "CostType", COSTTYPE.Coin);
		Price = XmlRow.Int(r, "Price");
		Description = r["Description"];
	}
}

/// <summary>
/// The ability levels, by ability id and level; SkillMaxLevel is the highest level listed.
/// </summary>
public class SkillLevelInfoMgr : InfoMgrBase<SkillLevelInfoMgr>
{
	public static int SkillMaxLevel;

	Dictionary<long, SkillBaseInfo> _infos = new Dictionary<long, SkillBaseInfo>();

	public override void Rest() { _infos.Clear(); SkillMaxLevel = 0; }

	protected override void ParseRow(XmlReader reader)
	{
		SkillBaseInfo info = new SkillBaseInfo(reader);
		_infos[Key(info.SkillID, info.Level)] = info;
		SkillMaxLevel = System.Math.Max(SkillMaxLevel, info.Level);
	}

	public SkillBaseInfo GetSkillLevelInfo(int skillId, int level) { return Find(_infos, Key(skillId, level)); }
}
