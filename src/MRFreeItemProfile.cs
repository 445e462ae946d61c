/*
 * A free item grant for one monster; CheckFreeItem needs matching ids, an item known to the shop
 * and a positive count.
 */
using System;

[Serializable]
public class MRFreeItemProfile
{
	public int MonsterID;
	public int ItemID;
	public int Count;

    public bool CheckFreeItem(int monster, int item)
	{
		if (this.MonsterID == monster && this.ItemID == item && ShopInfoMgr.GetInstance().Infos.ContainsKey(this.ItemID) && this.Count > 0)
        {
			return true;
		}
		return false;
	}
}
