using System.Collections.Generic;
using System.Xml;

public enum ExchangeType
{
}

/// <summary>
/// The exchange offers, by id.
/// </summary>
public class ExchangeInfoMgr : InfoMgrBase<ExchangeInfoMgr>
{
	public Dictionary<int, ExchangeInfo> Infos = new Dictionary<int, ExchangeInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		ExchangeInfo info = new ExchangeInfo();
		info.parseXML(reader);
		Infos[info.Id] = info;
	}
}
