using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Equipment slots of the item shop; HEAD..FEET are contiguous.
/// </summary>
public enum ShopEnum
{
	MAIN,
	HEAD,
	HAND,
	FEET,
	OUTFIT
}

/// <summary>
/// State of a shop item for a monster; a new item is NON (not bought, buyable), also named NO_BUY.
/// </summary>
public enum ItemState
{
	NON,
	BUY,
	EQUIP,
	LOCK,
	NO_BUY = NON
}

/// <summary>
/// What a shop item is paid with.
/// </summary>
public enum GoodsType
{
	Coin,
	Crystal,
	FriendShip
}

/// <summary>
/// One equipment item: the monsters that may wear it (MonsterID, comma-separated), the model it
/// fits, its price and the stat bonuses it gives.
/// </summary>
public class ShopInfo
{
	public int Id;
	public ShopEnum Type;
	public string Name;
	public string NameEng;
	public string attribute;
	public string discription;
	public int Price;
	public GoodsType priceType;
	public int[] MonsterID;
	public string Model;
	public string prefab;
	public int equipType;
	public string HidePart;
	public int RewardMonster;
	public int LifePoint;
	public float LifePercent;
	public int StrengthPoint;
	public float StrengthPercent;
	public float CoinPercent;
	public float ExpPercent;

	public ShopInfo(XmlReader r)
	{
		Id = XmlRow.Int(r, "Id");
		Type = XmlRow.Enum(r, "Type", ShopEnum.MAIN);
		Name = r["Name"];
		NameEng = r["NameEng"];
		attribute = r["attribute"];
		discription = r["discription"];
		Price = XmlRow.Int(r, "Price");
		priceType = XmlRow.Enum(r, "priceType", GoodsType.Coin);
		MonsterID = XmlRow.Ints(r, "MonsterID");
		Model = r["Model"];
		prefab = r["prefab"];
		equipType = XmlRow.Int(r, "equipType");
		HidePart = r["HidePart"];
		RewardMonster = XmlRow.Int(r, "RewardMonster");
		LifePoint = XmlRow.Int(r, "LifePoint");
		LifePercent = XmlRow.Float(r, "LifePercent");
		StrengthPoint = XmlRow.Int(r, "StrengthPoint");
		StrengthPercent = XmlRow.Float(r, "StrengthPercent");
		CoinPercent = XmlRow.Float(r, "CoinPercent");
		ExpPercent = XmlRow.Float(r, "ExpPercent");
	}
}

/// <summary>
/// The item shop, by item id.
/// </summary>
public class ShopInfoMgr : InfoMgrBase<ShopInfoMgr>
{
	public Dictionary<int, ShopInfo> Infos = new Dictionary<int, ShopInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		ShopInfo info = new ShopInfo(reader);
		Infos[info.Id] = info;
	}

	public ShopInfo getInfoById(int id) { return Find(Infos, id); }

	public ShopInfo[] getInfoByType(ShopEnum type) { return new List<ShopInfo>(Infos.Values).FindAll(i => i.Type == type).ToArray(); }
}
