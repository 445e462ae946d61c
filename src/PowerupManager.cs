using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A player's powerup, saved as its number.
/// </summary>
public enum PowerupState
{
}

public class PowerupInfo
{
	public int ID;
}

/// <summary>
/// The powerups, by id (contiguous from Global.POWERUP_ID_PREFIX).
/// </summary>
public class PowerupManager : InfoMgrBase<PowerupManager>
{
	public Dictionary<int, PowerupInfo> Infos = new Dictionary<int, PowerupInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		PowerupInfo info = new PowerupInfo { ID = XmlRow.Int(reader, "ID") };
		Infos[info.ID] = info;
	}

	public PowerupInfo GetInfoById(int id) { return Find(Infos, id); }
}
