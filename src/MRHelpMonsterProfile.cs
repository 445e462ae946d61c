/*
 * Serializable snapshot of a helper monster with its profile, use date and equipped shop items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MRHelpMonsterProfile
{
	public int mrid;
	public int level;
	public MRMonsterProfile monsterProfile;
	public string useDate;
	public List<MRItemShopProfile> equipItems = new List<MRItemShopProfile>();
}
