using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The reward of reaching a player level: awardtype 1 is coins, 2 crystals. The texts and
/// loot prefabs shown are those of row 0.
/// </summary>
public class RewardInfo
{
	public int Id;
	public int Level;
	public int Awardtype;
	public int Awardvalue;
	public string Awardgot;
	string _awardUpCoin, _awardUpCrystal, _awardCoinName, _awardCrystalName;

	public string AwardUp(bool coin) { return coin ? _awardUpCoin : _awardUpCrystal; }

	public string AwardName(bool coin) { return coin ? _awardCoinName : _awardCrystalName; }

	public RewardInfo(XmlReader r)
	{
		Id = XmlRow.Int(r, "id");
		Level = XmlRow.Int(r, "level");
		Awardtype = XmlRow.Int(r, "awardtype");
		Awardvalue = XmlRow.Int(r, "awardvalue");
		Awardgot = r["awardgot"];
		_awardUpCoin = r["awardupcoin"];
		_awardUpCrystal = r["awardupcrystal"];
		_awardCoinName = XmlRow.Str(r, "awardcoinname", "LootDrop_Coin");
		_awardCrystalName = XmlRow.Str(r, "awardcrystalname", "LootDrop_Crystal");
	}
}

/// <summary>
/// The player level-up rewards; a level with no row gives none (type 0).
/// </summary>
public class RewardInfoMgr : InfoMgrBase<RewardInfoMgr>
{
	List<RewardInfo> _infos = new List<RewardInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader) { _infos.Add(new RewardInfo(reader)); }

	public RewardInfo getInfoById(int id) { return _infos.Find(i => i.Id == id); }

	public int GetAwardTypeByLevel(int level) { RewardInfo info = _infos.Find(i => i.Level == level); return info != null ? info.Awardtype : 0; }

	public int GetAwardValueByLevel(int level) { RewardInfo info = _infos.Find(i => i.Level == level); return info != null ? info.Awardvalue : 0; }
}
