using System.Collections.Generic;
using System.Xml;

/// <summary>
/// What a sale item gives: Data holds the amount or monster id; Perk items name the powerup item
/// in Data1, equipment names the shop item in Data1 and its monster in Data2.
/// </summary>
public enum SaleType
{
	Coin,
	Crystal,
	Monster,
	Equipment,
	Perk,
	Relive
}

/// <summary>
/// The limited-time offers, in file order.
/// </summary>
public class LimitSaleInfoMgr : InfoMgrBase<LimitSaleInfoMgr>
{
	public List<LimitSaleInfo> Infos = new List<LimitSaleInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		LimitSaleInfo info = new LimitSaleInfo();
		info.parseXML(reader);
		Infos.Add(info);
	}

	/// <summary>
	/// The name of the item container's child that shows this kind of item.
	/// </summary>
	public string GetItemSprite(SaleIcon icon) { return icon.Type.ToString(); }

	public string GetItemName(SaleIcon icon)
	{
		switch (icon.Type)
		{
		case SaleType.Monster:
			return MonsterInfoMgr.GetInstance().getInfoById(int.Parse(icon.Data)).Name;
		case SaleType.Equipment:
			return ShopInfoMgr.GetInstance().getInfoById(int.Parse(icon.Data1)).Name;
		case SaleType.Perk:
			return PowerupItemMgr.GetInstance().GetInfoById(int.Parse(icon.Data1)).itemName;
		default:
			return "x" + icon.Data;
		}
	}
}

/// <summary>
/// One normal offer: like a limited-time offer, paid in game currency, and for equipment the
/// monster it is for (0 for none).
/// </summary>
public class NormalSaleInfo
{
	public int ID;
	public int Origin;
	public int Now;
	public MRCurrencyType CostType;
	public int EquipFor;
	public List<SaleIcon> Icons = new List<SaleIcon>();

	public NormalSaleInfo(XmlReader reader)
	{
		ID = XmlRow.Int(reader, "ID");
		Origin = XmlRow.Int(reader, "OriginalCost");
		Now = XmlRow.Int(reader, "Cost");
		CostType = XmlRow.Enum(reader, "CostType", MRCurrencyType.Coin);
		EquipFor = XmlRow.Int(reader, "EquipFor");
		XmlReader items = reader.ReadSubtree();
		while (items.Read())
		{
			if (items.NodeType == XmlNodeType.Element && items.Name == "Item")
			{
				SaleIcon icon = new SaleIcon();
				icon.parseXML(items);
				Icons.Add(icon);
			}
		}
	}
}

/// <summary>
/// The normal offers, in file order.
/// </summary>
public class NormalSaleMgr : InfoMgrBase<NormalSaleMgr>
{
	public List<NormalSaleInfo> Infos = new List<NormalSaleInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader) { Infos.Add(new NormalSaleInfo(reader)); }
}
