/*
 * XML root holding product entries under a products element, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[XmlRootAttribute("productList")]
public class MRProductList
{
    public MRProductList()
    {
        Products = new List<MRProduct>();
    }

    [XmlArray("products")]
    [XmlArrayItem("product", typeof(MRProduct))]
    public List<MRProduct> Products { get; set; }
}
