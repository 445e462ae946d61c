using System;
using System.Collections.Generic;

/// <summary>
/// A monster's shop items and their states.
/// </summary>
[Serializable]
public class MRMonsterItemShopCollect
{
	public int id;
	public List<MRItemShopProfile> profiles = new List<MRItemShopProfile>();
}

/// <summary>
/// The player's level and experience within it.
/// </summary>
[Serializable]
public class MRExperienceProfile
{
	public int level;
	public int experience;
}

/// <summary>
/// A level's best score in one mode (id) and when it was made.
/// </summary>
[Serializable]
public class LevelRankInfo
{
	public int id;
	public int score;
	public long time;
}
