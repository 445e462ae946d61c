using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One level of a monster: experience to the next level, speed rate, charge-skill time and
/// training (rest) time in seconds.
/// </summary>
public class MonsterLevelInfo
{
	public int MonsterID;
	public int Level;
	public int EXP;
	public float LevelSpeed;
	public float proSkillTime;
	public int timeCost;

	public MonsterLevelInfo(XmlReader r)
	{
		MonsterID = XmlRow.Int(r, "MonsterID");
		Level = XmlRow.Int(r, "Level");
		EXP = XmlRow.Int(r, "EXP");
		LevelSpeed = XmlRow.Float(r, "LevelSpeed", 1f);
		proSkillTime = XmlRow.Float(r, "proSkillTime");
		timeCost = XmlRow.Int(r, "timeCost");
	}
}

/// <summary>
/// The monster levels, by monster and level; MonsterMaxLevel is the highest level listed.
/// </summary>
public class MonsterLevelInfoMgr : InfoMgrBase<MonsterLevelInfoMgr>
{
	public static int MonsterMaxLevel;

	Dictionary<long, MonsterLevelInfo> _infos = new Dictionary<long, MonsterLevelInfo>();

	public override void Rest() { _infos.Clear(); MonsterMaxLevel = 0; }

	protected override void ParseRow(XmlReader reader)
	{
		MonsterLevelInfo info = new MonsterLevelInfo(reader);
		_infos[Key(info.MonsterID, info.Level)] = info;
		MonsterMaxLevel = System.Math.Max(MonsterMaxLevel, info.Level);
	}

	public MonsterLevelInfo GetMonsterLevelInfo(int monsterId, int level) { return Find(_infos, Key(monsterId, level)); }
}

public class StaminaBaseInfo
{
	public int Stamina;
}

public class StrengthBaseInfo
{
	public int Strength;
}

/// <summary>
/// A monster's stamina by stamina level.
/// </summary>
public class StaminaLevelInfoMgr : InfoMgrBase<StaminaLevelInfoMgr>
{
	Dictionary<long, StaminaBaseInfo> _infos = new Dictionary<long, StaminaBaseInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader r) { _infos[Key(XmlRow.Int(r, "MonsterID"), XmlRow.Int(r, "Level"))] = new StaminaBaseInfo { Stamina = XmlRow.Int(r, "Stamina") }; }

	public StaminaBaseInfo GetStaminaLevelInfo(int monsterId, int level) { return Find(_infos, Key(monsterId, level)); }
}

/// <summary>
/// A monster's strength by strength level.
/// </summary>
public class StrengthLevelInfoMgr : InfoMgrBase<StrengthLevelInfoMgr>
{
	Dictionary<long, StrengthBaseInfo> _infos = new Dictionary<long, StrengthBaseInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader r) { _infos[Key(XmlRow.Int(r, "MonsterID"), XmlRow.Int(r, "Level"))] = new StrengthBaseInfo { Strength = XmlRow.Int(r, "Strength") }; }

	public StrengthBaseInfo GetStrengthLevelInfo(int monsterId, int level) { return Find(_infos, Key(monsterId, level)); }
}

/// <summary>
/// A monster's health by health level.
/// </summary>
public class HealthLevelInfoMgr : InfoMgrBase<HealthLevelInfoMgr>
{
	Dictionary<long, HealthBaseInfo> _infos = new Dictionary<long, HealthBaseInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader r)
	{
		HealthBaseInfo info = new HealthBaseInfo { MonsterID = XmlRow.Int(r, "MonsterID"), Level = XmlRow.Int(r, "Level"), Health = XmlRow.Int(r, "Health") };
		_infos[Key(info.MonsterID, info.Level)] = info;
	}

	public HealthBaseInfo GetHealthLevelInfo(int monsterId, int level) { return Find(_infos, Key(monsterId, level)); }
}
