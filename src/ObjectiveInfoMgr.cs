using System.Collections.Generic;
using System.Xml;

public class ObjectiveInfo
{
	public int Id;
}

/// <summary>
/// The objectives, by id.
/// </summary>
public class ObjectiveInfoMgr : InfoMgrBase<ObjectiveInfoMgr>
{
	public Dictionary<int, ObjectiveInfo> Infos = new Dictionary<int, ObjectiveInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		ObjectiveInfo info = new ObjectiveInfo { Id = XmlRow.Int(reader, "Id") };
		Infos[info.Id] = info;
	}
}
