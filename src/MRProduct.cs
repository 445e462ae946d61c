/*
 * XML-mapped product entry with an id, a Unity Purchasing product type and a list of platform
 * entries. It starts with an empty platform list rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.Purchasing;

[XmlRootAttribute("product")]
public class MRProduct
{
    public MRProduct()
    {
        Platforms = new List<MRPlatform>();
    }

    [XmlElement("id")]
    public string Id { get; set; }

    [XmlElement("type")]
    public ProductType Type { get; set; }

    [XmlArrayItem("platform", typeof(MRPlatform))]
    [XmlArray("platforms")]
    public List<MRPlatform> Platforms { get; set; }
}
