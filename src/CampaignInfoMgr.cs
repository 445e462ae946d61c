using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A chapter of the campaign, holding its levels by rank (1..N).
/// </summary>
public class ChapterInfo
{
	public int Id;
	public string Name;
	public bool Visible;
	public int RequiredStar;
	public int RequiredLevel;
	public int UnlockCoin;
	public int UnlockCrystal;
	public int LockedLevel;
	public string MonsterTag;
	public float MonsterRewardCoin = 1f;
	public float MonsterDifficulty = 1f;
	public Dictionary<int, LevelInfo> Levels = new Dictionary<int, LevelInfo>();

	Dictionary<MRMode, ReviveInfo> _revives = new Dictionary<MRMode, ReviveInfo>();

	/// <summary>
	/// The prices of reviving in a run: the first revive costs Values[0], later ones the next
	/// values, and past the list its last value.
	/// </summary>
	public class ReviveInfo
	{
		public int[] Values;

		public int ReviveValue(int reviveCount) { return Values[Math.Min(reviveCount, Values.Length - 1)]; }
	}

	public ChapterInfo()
	{
	}

	public ChapterInfo(XmlReader r)
	{
		Id = XmlRow.Int(r, "Id");
		Name = r["Name"];
		Visible = XmlRow.Bool(r, "Visible");
		RequiredStar = XmlRow.Int(r, "RequiredStar");
		RequiredLevel = XmlRow.Int(r, "RequiredLevel");
		UnlockCoin = XmlRow.Int(r, "UnlockCoin");
		UnlockCrystal = XmlRow.Int(r, "UnlockCrystal");
		LockedLevel = XmlRow.Int(r, "LockedLevel");
		MonsterTag = r["MonsterTag"];
		MonsterRewardCoin = XmlRow.Float(r, "MonsterRewardCoin", 1f);
		MonsterDifficulty = XmlRow.Float(r, "MonsterDifficulty", 1f);
		foreach (MRMode mode in Enum.GetValues(typeof(MRMode)))
		{
			_revives[mode] = new ReviveInfo { Values = XmlRow.Ints(r, r["revive" + mode] != null ? "revive" + mode : "revive") };
		}
	}

	/// <summary>
	/// Revive prices of a mode: the attribute "revive" + the mode name, else "revive".
	/// </summary>
	public ReviveInfo GetReviveInfoByMode(MRMode mode) { return _revives[mode]; }

	public LevelInfo GetLevelInfo(int rank)
	{
		LevelInfo level;
		return Levels.TryGetValue(rank, out level) ? level : null;
	}
}

/// <summary>
/// The monsters a level accepts in one mode: key "0" accepts any monster, otherwise key is the
/// comma-separated monster ids.
/// </summary>
public class AcceptMonsters
{
	public string key;
	public int[] MonsterID;

	public AcceptMonsters(string key)
	{
		this.key = key;
		MonsterID = Array.ConvertAll(XmlRow.Split(key), int.Parse);
	}
}

/// <summary>
/// A level's star goals and rewards, indexed by stars - 1: scores, shares of the NPCs to beat,
/// percents of the time limit left, and the coins, crystals and experience won. The mode rates
/// are indexed by (int)MRMode and default to 1.
/// </summary>
public class LevelReward
{
	public int[] scoreRequirement;
	public float[] conditionRequirement;
	public float[] timeRequirement;
	public int[] coins;
	public int[] crystals;
	public int[] exp;
	public float[] modeCoinRate;
	public float[] modeExpRate;

	public LevelReward(XmlReader r)
	{
		scoreRequirement = XmlRow.Ints(r, "scoreRequirement");
		conditionRequirement = XmlRow.Floats(r, "conditionRequirement");
		timeRequirement = XmlRow.Floats(r, "timeRequirement");
		coins = XmlRow.Ints(r, "coins");
		crystals = XmlRow.Ints(r, "crystals");
		exp = XmlRow.Ints(r, "exp");
		modeCoinRate = Rates(XmlRow.Floats(r, "modeCoinRate"));
		modeExpRate = Rates(XmlRow.Floats(r, "modeExpRate"));
	}

	static float[] Rates(float[] given)
	{
		float[] rates = new float[Math.Max(given.Length, Enum.GetValues(typeof(MRMode)).Length)];
		for (int i = 0; i < rates.Length; i++)
		{
			rates[i] = i < given.Length ? given[i] : 1f;
		}
		return rates;
	}
}

/// <summary>
/// A campaign level. Mode starts as DefaultMode; SetLevelMode switches it, and MRMode.Count goes
/// back to DefaultMode. Modes are written by name; each mode's accepted monsters is the attribute
/// "accept" + the mode name (default "0", any monster).
/// </summary>
public class LevelInfo
{
	public static Dictionary<string, LevelInfo> AllLevels = new Dictionary<string, LevelInfo>();

	public string Key;
	public int Rank;
	public ChapterInfo ParentChapter;
	public string StageName;
	public string Gameplay;
	public int Track;
	public MRMode DefaultMode;
	public MRGamePlayType RaceType;
	public string Requirement = "none";
	public FinishModeType FinishParamType;
	public float FinishParamAmount;
	public int attackNum;
	public LevelReward Reward;
	public Dictionary<MRMode, AcceptMonsters> AllAcceptMonsters = new Dictionary<MRMode, AcceptMonsters>();

	MRMode _mode;

	public MRMode Mode { get { return _mode; } }

	public LevelInfo(ChapterInfo chapter)
	{
		ParentChapter = chapter;
	}

	public LevelInfo(ChapterInfo chapter, XmlReader r) : this(chapter)
	{
		Key = r["Key"];
		Rank = XmlRow.Int(r, "Rank");
		StageName = r["StageName"];
		Gameplay = r["Gameplay"];
		Track = XmlRow.Int(r, "Track");
		DefaultMode = _mode = XmlRow.Enum(r, "Mode", default(MRMode));
		RaceType = XmlRow.Enum(r, "RaceType", default(MRGamePlayType));
		Requirement = XmlRow.Str(r, "Requirement", "none");
		FinishParamType = XmlRow.Enum(r, "FinishParamType", FinishModeType.NONE);
		FinishParamAmount = XmlRow.Float(r, "FinishParamAmount");
		attackNum = XmlRow.Int(r, "attackNum");
		Reward = new LevelReward(r);
		foreach (MRMode mode in Enum.GetValues(typeof(MRMode)))
		{
			AllAcceptMonsters[mode] = new AcceptMonsters(XmlRow.Str(r, "accept" + mode, "0"));
		}
	}

	public void SetLevelMode(MRMode mode)
	{
		_mode = mode == MRMode.Count ? DefaultMode : mode;
	}

	public static LevelInfo GetLevelByKey(string key)
	{
		LevelInfo level;
		return key != null && AllLevels.TryGetValue(key, out level) ? level : null;
	}
}

/// <summary>
/// The campaign: chapter elements holding level elements. Chapter 0 holds the tutorial and the
/// special mode level (rank 2).
/// </summary>
public class CampaignInfoMgr : InfoMgrBase<CampaignInfoMgr>
{
	public Dictionary<int, ChapterInfo> Chapters = new Dictionary<int, ChapterInfo>();

	ChapterInfo _parsing;

	public override void Rest()
	{
		Chapters.Clear();
		LevelInfo.AllLevels.Clear();
	}

	protected override void ParseRow(XmlReader reader)
	{
		if (reader.Name == "chapter")
		{
			_parsing = new ChapterInfo(reader);
			Chapters[_parsing.Id] = _parsing;
		}
		else if (reader.Name == "level")
		{
			LevelInfo level = new LevelInfo(_parsing, reader);
			_parsing.Levels[level.Rank] = level;
			LevelInfo.AllLevels[level.Key] = level;
		}
	}

	public ChapterInfo GetChapterById(int id) { return Find(Chapters, id); }

	public Dictionary<int, LevelInfo> GetLevelsByChapter(int id) { return Chapters[id].Levels; }

	public LevelInfo GetLevelInfoByKey(string key) { return LevelInfo.GetLevelByKey(key); }

	/// <summary>
	/// The chapter after the level's; the last chapter is its own next.
	/// </summary>
	public ChapterInfo GetNextChapter(LevelInfo level) { return GetChapterById(level.ParentChapter.Id + 1) ?? level.ParentChapter; }
}
