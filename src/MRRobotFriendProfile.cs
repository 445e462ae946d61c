/// <summary>
/// Plain data record of a robot friend's name, profile, scores and monster.
/// </summary>
public class MRRobotFriendProfile
{
	public string name;
	public string profile;
	public int level;
	public int score;
	public int monsterID;
	public int monsterLevel;
}
