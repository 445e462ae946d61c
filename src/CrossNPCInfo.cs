/*
 * Reads one XML element into an id, which must parse as an int, and two strings that may be null.
 */
using System.Xml;

public class CrossNPCInfo
{
    public int id;

    public string prefab;

    public string npcController;

    public void parseXML(XmlReader reader)
    {
        id = int.Parse(reader["id"]);
        prefab = reader["prefab"];
        npcController = reader["npcController"];
    }
}
