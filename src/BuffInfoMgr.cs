using System.Collections.Generic;
using System.Xml;

/// <summary>
/// An in-race buff icon: the skill it shows and its prefab.
/// </summary>
public class BuffInfo
{
	public int ID;
	public MRSkillType SkillType;
	public string Prefab;
}

/// <summary>
/// The buff icons, by id (a pickup's BuffType).
/// </summary>
public class BuffInfoMgr : InfoMgrBase<BuffInfoMgr>
{
	public Dictionary<int, BuffInfo> Infos = new Dictionary<int, BuffInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader r)
	{
		BuffInfo info = new BuffInfo { ID = XmlRow.Int(r, "ID"), SkillType = XmlRow.Enum(r, "SkillType", MRSkillType.Total), Prefab = r["Prefab"] };
		Infos[info.ID] = info;
	}
}
