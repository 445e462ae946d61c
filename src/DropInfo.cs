/*
 * Reads one drop table row into its DropID and exactly three DropItems, built from dropinfo_1,
 * dropinfo_2 and dropinfo_3 in that order.
 */
using System.Collections.Generic;
using System.Xml;

public class DropInfo
{
    public int DropID;

    public List<DropItem> DropItems;

    public void parseXML(XmlReader reader)
    {
        DropItems = new List<DropItem>();
        DropID = int.Parse(reader["DropID"]);
        DropItems.Add(new DropItem(reader["dropinfo_1"]));
        DropItems.Add(new DropItem(reader["dropinfo_2"]));
        DropItems.Add(new DropItem(reader["dropinfo_3"]));
    }
}
