using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The built-in robot friend: its name, picture, monster and score, and the texts of its
/// friend-list entry.
/// </summary>
public class RobotInfo
{
	public string RobotName;
	public string RobotProfile;
	public int RobotLevel;
	public int MonsterID;
	public int MonsterLevel;
	public int Score;
	public string LevelDescription;
	public string LoginOneDay;
	public string LoginDay;
	public string LoginMonth;

	public RobotInfo(XmlReader r)
	{
		RobotName = r["RobotName"];
		RobotProfile = r["RobotProfile"];
		RobotLevel = XmlRow.Int(r, "RobotLevel");
		MonsterID = XmlRow.Int(r, "MonsterID");
		MonsterLevel = XmlRow.Int(r, "MonsterLevel");
		Score = XmlRow.Int(r, "Score");
		LevelDescription = r["LevelDescription"];
		LoginOneDay = r["LoginOneDay"];
		LoginDay = r["LoginDay"];
		LoginMonth = r["LoginMonth"];
	}
}

/// <summary>
/// The robot friends, in file order.
/// </summary>
public class RobotFriendInfoMgr : InfoMgrBase<RobotFriendInfoMgr>
{
	List<RobotInfo> _infos = new List<RobotInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader) { _infos.Add(new RobotInfo(reader)); }

	public RobotInfo GetRobotInfo(int index) { return _infos[index]; }
}
