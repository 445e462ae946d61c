using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The level layouts, by gameplay name.
/// </summary>
public class GamePlayInfoMgr : InfoMgrBase<GamePlayInfoMgr>
{
	Dictionary<string, GamePlayInfo> _infos = new Dictionary<string, GamePlayInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		GamePlayInfo info = new GamePlayInfo();
		info.parseXML(reader);
		_infos[info.gameplayName] = info;
	}

	/// <summary>
	/// isChallenge makes the layout's npcLevel its challenge level; null for an unknown name.
	/// </summary>
	public GamePlayInfo getInfoByName(string name, bool isChallenge = false)
	{
		GamePlayInfo info = name != null ? Find(_infos, name) : null;
		if (info != null)
		{
			info.IsChallenge = isChallenge;
		}
		return info;
	}
}
