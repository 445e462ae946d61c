/*
 * Reads one friend reward row: four required integer attributes and a description in two
 * languages. Description returns the _CN text only when the language is CHINESE.
 */
using System.Xml;

public class FriendRewardInfo
{
    private int id;

    private int requireFriend;

    private int rewardType;

    private int rewardAmount;

    private string descriptionCN;

    private string description;

    public int ID => id;

    public int RequireFriend => requireFriend;

    public int RewardType => rewardType;

    public int RewardAmount => rewardAmount;

    public string Description => (Global.language != LanguageENUM.CHINESE) ? description : descriptionCN;

    public void parseXML(XmlReader reader)
    {
        // Each int.Parse throws if its attribute is missing, while an absent description just
        // stays null.
        id = int.Parse(reader["ID"]);
        requireFriend = int.Parse(reader["requireFriend"]);
        rewardType = int.Parse(reader["rewardType"]);
        rewardAmount = int.Parse(reader["rewardAmount"]);
        descriptionCN = reader["description_CN"];
        description = reader["description"];
    }
}
