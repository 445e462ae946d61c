using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The translated texts, by id; an unknown id gives an empty text.
/// </summary>
public class TranslatedInfoMgr : InfoMgrBase<TranslatedInfoMgr>
{
	Dictionary<int, TranslatedInfo> _infos = new Dictionary<int, TranslatedInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		TranslatedInfo info = new TranslatedInfo();
		info.parseXML(reader);
		_infos[info.ID] = info;
	}

	public string GetTextById(int id)
	{
		TranslatedInfo info = Find(_infos, id);
		return info != null ? info.Text : string.Empty;
	}
}
