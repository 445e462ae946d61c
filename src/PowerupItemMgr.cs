using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One pre-race booster: its price, texts, effect value, and the modes it is offered in (modes
/// null: every mode).
/// </summary>
public class PowerupItemInfo
{
	public int id;
	public string name;
	public string nameENG;
	public string itemName;
	public string description;
	public string warning;
	public string spritename;
	public string prefab;
	public int amount;
	public MRCurrencyType currencyType;
	public float EffectValue;
	public MRMode[] modes;
	public bool HelpMonster;

	public PowerupItemInfo(XmlReader r)
	{
		id = XmlRow.Int(r, "id");
		name = r["name"];
		nameENG = r["nameENG"];
		itemName = r["itemName"];
		description = r["description"];
		warning = r["warning"];
		spritename = r["spritename"];
		prefab = r["prefab"];
		amount = XmlRow.Int(r, "amount");
		currencyType = XmlRow.Enum(r, "currencyType", MRCurrencyType.Coin);
		EffectValue = XmlRow.Float(r, "EffectValue");
		modes = r["modes"] != null ? Array.ConvertAll(XmlRow.Split(r["modes"]), m => (MRMode)Enum.Parse(typeof(MRMode), m)) : null;
		HelpMonster = XmlRow.Bool(r, "HelpMonster");
	}

	public bool CheckModeAvailable(MRMode mode) { return modes == null || Array.IndexOf(modes, mode) >= 0; }
}

/// <summary>
/// The boosters, by id (0..N-1) and by English name (also their save key).
/// </summary>
public class PowerupItemMgr : InfoMgrBase<PowerupItemMgr>
{
	public Dictionary<int, PowerupItemInfo> Infos = new Dictionary<int, PowerupItemInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		PowerupItemInfo info = new PowerupItemInfo(reader);
		Infos[info.id] = info;
	}

	public PowerupItemInfo GetInfoById(int id) { return Find(Infos, id); }

	public PowerupItemInfo getInfoByName(string nameENG) { return new List<PowerupItemInfo>(Infos.Values).Find(i => i.nameENG == nameENG); }
}
