using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The channels listed in the game settings, which show the KTPlay button.
/// </summary>
public class GameSettingInfoMgr : InfoMgrBase<GameSettingInfoMgr>
{
	List<GameSettingInfo> _infos = new List<GameSettingInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		GameSettingInfo info = new GameSettingInfo();
		info.parseXML(reader);
		_infos.Add(info);
	}

	public bool IsShowKTPlay(string platform) { return _infos.Exists(i => i.Channel == platform); }
}
