/*
 * Holds the product catalogue parsed from XML text. parseXML deserializes a productList document
 * into ProductList and replaces any earlier one. Rest empties its products but keeps the list
 * object.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class MRProductInfoManager : IInfoManager
{
    public MRProductInfoManager()
    {
    }
        
    public MRProductList ProductList {get;set;}

    public void Rest()
    {
        if (ProductList != null && ProductList.Products != null)
        {
            ProductList.Products.Clear();
        }

    }
        
    public void parseXML (string text)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(MRProductList));

        XmlReaderSettings settings = new XmlReaderSettings();
        // With no resolver set, external resources referenced from the XML are not fetched during
        // parsing.
        settings.XmlResolver = null;

        ProductList = serializer.Deserialize(XmlReader.Create(new StringReader(text), settings)) as MRProductList;

    }


}
