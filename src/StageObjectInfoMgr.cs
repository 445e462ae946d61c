/*
 * Each XML row becomes a StageObjectInfo, built directly from the reader's attributes through the
 * XmlRow helpers. StageObjectInfoMgr stores each one under its Id, so lookups by id and by
 * StageObjectType reach the same entry. Rest empties the table.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One kind of track object (pickup, obstacle, NPC...); its Id is its StageObjectType.
/// </summary>
public class StageObjectInfo
{
	public int Id;
	public string Prefab;
	public string LevelUpPrefab;
	public string Pickup_fx;
	public int Score;
	public int SubScore;
	public int HurtValue;
	public int Coin;
	public int ExtraCoin;
	public int Amount;
	public float Duration;
	public float EffectValue;
	public float RandomOffset;
	public float DeltaIncreaseSpeed;
	public bool CanCatched;
	public FinishModeType finishModeType;
	public MRSkillType SkillType;
	public int BuffType;
	public int DropId;

	public StageObjectType Type { get { return (StageObjectType)Id; } }

	public StageObjectInfo(XmlReader r)
	{
		Id = XmlRow.Int(r, "Id");
		// String columns are read as raw attributes. A missing attribute gives null, as
		// XmlReader's indexer does.
		Prefab = r["Prefab"];
		LevelUpPrefab = r["LevelUpPrefab"];
		Pickup_fx = r["Pickup_fx"];
		Score = XmlRow.Int(r, "Score");
		SubScore = XmlRow.Int(r, "SubScore");
		HurtValue = XmlRow.Int(r, "HurtValue");
		Coin = XmlRow.Int(r, "Coin");
		ExtraCoin = XmlRow.Int(r, "ExtraCoin");
		Amount = XmlRow.Int(r, "Amount", 1);
		Duration = XmlRow.Float(r, "Duration");
		EffectValue = XmlRow.Float(r, "EffectValue");
		RandomOffset = XmlRow.Float(r, "RandomOffset");
		DeltaIncreaseSpeed = XmlRow.Float(r, "DeltaIncreaseSpeed");
		CanCatched = XmlRow.Bool(r, "CanCatched");
		finishModeType = XmlRow.Enum(r, "finishModeType", FinishModeType.NONE);
		SkillType = XmlRow.Enum(r, "SkillType", MRSkillType.Total);
		BuffType = XmlRow.Int(r, "BuffType");
		DropId = XmlRow.Int(r, "DropId");
	}
}

/// <summary>
/// The track objects, by id (= StageObjectType).
/// </summary>
public class StageObjectInfoMgr : InfoMgrBase<StageObjectInfoMgr>
{
	Dictionary<int, StageObjectInfo> _infos = new Dictionary<int, StageObjectInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		StageObjectInfo info = new StageObjectInfo(reader);
		// Uses indexer assignment, so a later row with the same Id replaces the earlier one
		// instead of throwing as Add would.
		_infos[info.Id] = info;
	}

	public StageObjectInfo GetInfoById(int id) { return Find(_infos, id); }

	/// <summary>
	/// Casts the enum to its int value, so StageObjectType values must equal the Id column for the
	/// lookup to find a row.
	/// </summary>
	public StageObjectInfo GetInfoByType(StageObjectType type) { return GetInfoById((int)type); }
}
