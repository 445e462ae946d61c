using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The shader names (one node per shader, as MRHelper.CreateShaderXML writes them).
/// </summary>
public class ShaderInfoMgr : InfoMgrBase<ShaderInfoMgr>
{
	public List<string> Names = new List<string>();

	public override void Rest() { Names.Clear(); }

	protected override void ParseRow(XmlReader reader) { Names.Add(reader["name"]); }
}
