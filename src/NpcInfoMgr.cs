using System.Collections.Generic;
using System.Xml;

/// <summary>
/// An NPC kind at one NPC level: speeds (CloseSpeed 0 keeps the controller's own), attack,
/// health and timers.
/// </summary>
public class NpcInfo
{
	public int Type;
	public int Level;
	public float MaxSpeed;
	public float CloseSpeed;
	public float Attack;
	public float ReduceTime;
	public float RewardTime;
	public int HP;
	public float RecoverMonsterSkillTime;

	public NpcInfo(XmlReader r)
	{
		Type = XmlRow.Int(r, "Type");
		Level = XmlRow.Int(r, "Level");
		MaxSpeed = XmlRow.Float(r, "MaxSpeed");
		CloseSpeed = XmlRow.Float(r, "CloseSpeed");
		Attack = XmlRow.Float(r, "Attack");
		ReduceTime = XmlRow.Float(r, "ReduceTime");
		RewardTime = XmlRow.Float(r, "RewardTime");
		HP = XmlRow.Int(r, "HP", 1);
		RecoverMonsterSkillTime = XmlRow.Float(r, "RecoverMonsterSkillTime", 1f);
	}
}

/// <summary>
/// The NPC kinds (by StageObjectType number) and NPC levels.
/// </summary>
public class NpcInfoMgr : InfoMgrBase<NpcInfoMgr>
{
	public Dictionary<long, NpcInfo> Infos = new Dictionary<long, NpcInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		NpcInfo info = new NpcInfo(reader);
		Infos[Key(info.Type, info.Level)] = info;
	}

	public NpcInfo GetNpcInfo(int type, int level) { return Find(Infos, Key(type, level)); }

	public NpcInfo GetInfoByType(StageObjectType type, int level) { return GetNpcInfo((int)type, level); }
}

/// <summary>
/// The prefabs of crossing NPCs, by the trigger's npcType.
/// </summary>
public class CrossNPCInfoMgr : InfoMgrBase<CrossNPCInfoMgr>
{
	public Dictionary<int, CrossNPCInfo> _infos = new Dictionary<int, CrossNPCInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		CrossNPCInfo info = new CrossNPCInfo();
		info.parseXML(reader);
		_infos[info.id] = info;
	}
}
