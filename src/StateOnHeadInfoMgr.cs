using System.Collections.Generic;
using System.Xml;

public class StateOnHeadInfo
{
	public string Prefab;
}

/// <summary>
/// The status icon shown over a runner while a skill is on, by skill.
/// </summary>
public class StateOnHeadInfoMgr : InfoMgrBase<StateOnHeadInfoMgr>
{
	public Dictionary<MRSkillType, StateOnHeadInfo> Infos = new Dictionary<MRSkillType, StateOnHeadInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader r) { Infos[XmlRow.Enum(r, "SkillType", MRSkillType.Total)] = new StateOnHeadInfo { Prefab = r["Prefab"] }; }
}
