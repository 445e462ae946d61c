/*
 * Serializable list of item entries with counts and equipped flags; GetEquippedItem returns the
 * first entry whose Item matches exactly, or null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MREquippedItem
{
    public string Item;
    public int Count;
    public bool IsEquipped;
}

[Serializable]
public class MREquippedItemProfile
{
	public List<MREquippedItem> EquippedItems = new List<MREquippedItem>();
	public MREquippedItem GetEquippedItem(string str)
	{
		foreach (MREquippedItem mi in EquippedItems)
		{
			if (mi.Item == str)
			{
				return mi;
			}
		}
		return null;
	}
}
