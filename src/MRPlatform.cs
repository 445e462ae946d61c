/*
 * XML-mapped pair of an id and a type string, listed under a product's platforms.
 */
using System;
using System.Xml.Serialization;

[XmlRootAttribute("platform")]
public class MRPlatform
{
    [XmlElement("id")]
    public string Id { get; set; }

    [XmlElement("type")]
    public string Type { get; set; }
}
