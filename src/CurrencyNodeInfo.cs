/*
 * Groups the currency goods of one required integer type. For each goods element in the node's
 * subtree, it builds a CurrencyInfo and stores it by rank.
 */
using System.Collections.Generic;
using System.Xml;

public class CurrencyNodeInfo
{
    public int type;

    private Dictionary<int, CurrencyInfo> infos = new Dictionary<int, CurrencyInfo>();

    public void parseXML(XmlReader reader)
    {
        type = int.Parse(reader["type"]);
        XmlReader xmlReader = reader.ReadSubtree();
        while (xmlReader.Read())
        {
            if (xmlReader.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            string name = xmlReader.Name;
            if (!(name == "goods"))
            {
                continue;
            }
            CurrencyInfo currencyInfo = new CurrencyInfo();
            currencyInfo.ParseXml(reader);
            // Dictionary.Add throws on a repeated rank, so two goods with the same rank stop the
            // parse.
            infos.Add(currencyInfo.rank, currencyInfo);
        }
    }

    public CurrencyInfo GetInfoByRank(int rank)
    {
        // An unknown rank returns null, not an exception.
        return (!infos.ContainsKey(rank)) ? null : infos[rank];
    }
}
