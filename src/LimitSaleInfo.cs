/*
 * Models a time-limited sale read from XML. LimitSaleInfo.parseXML reads the sale's own
 * attributes, then scans the element's subtree and has SaleIcon.parseXML turn each Item element's
 * attributes into an icon appended to Icons. StartTime, EndTime, OriginalCost, Cost and ID are
 * required numbers, and a missing one makes the parse throw. Name, Product and the icon Data
 * attributes are kept as raw strings and are null when absent.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class SaleIcon 
{
	SaleType m_type;
	string m_data;
	string m_data1;
	string m_data2;
	public SaleIcon () 
	{

	}
	public SaleType Type
	{
		get{return m_type ;}
	}
	public string Data
	{
		get {return m_data ;}
	}
	public string Data1
	{
		get{return m_data1;}
	}
	public string Data2
	{
		get{return m_data2;}
	}
	public void parseXML(XmlReader reader)
	{
		// Type is required and is cast from its integer without checking that it names a defined
		// SaleType.
		m_type = (SaleType)int.Parse(reader["Type"]);
		m_data = reader["Data"];
		m_data1 = reader["Data1"];
		m_data2 = reader["Data2"];
    }
}

public class LimitSaleInfo
{
    long m_startTime;
    long m_endTime;
    int m_origin;
    int m_now;
    string m_name;
    int m_id;
    string m_product;
    List<SaleIcon> m_icons = new List<SaleIcon>();
    
    public LimitSaleInfo()
    {
    }
    public long StartTime
    {
    	get{return m_startTime ;}
    }
    public long EndTime
    {
    	get{return m_endTime ;}
    }
    public int Origin
    {
    	get{return m_origin ;}
    }
    public int Now
    {
    	get{return m_now ;}
    }
    public string Name
    {
    	get{return m_name ;}
    }
    public int Id
    {
    	get {return m_id ;}
    }
    public string ProductId
    {
    	get{return m_product ;}
    }
    /// <summary>
    /// Returns the live list rather than a copy, so callers can add or remove icons.
    /// </summary>
    public List<SaleIcon> Icons
    {
    	get {return m_icons;} 
    }
    public void parseXML(System.Xml.XmlReader reader)
    {
        m_startTime = long.Parse(reader["StartTime"]);
        m_endTime = long.Parse(reader["EndTime"]);
        m_origin = int.Parse(reader["OriginalCost"]);
        m_now = int.Parse(reader["Cost"]);
        m_name = reader["Name"];
        m_id = int.Parse(reader["ID"]);
        m_product = reader["Product"];
        // The subtree reader keeps the scan inside this sale element: its first Read lands on the
        // sale element itself, then on each descendant, and Item elements at any depth become
        // icons in document order.
        reader = reader.ReadSubtree();
        while (reader.Read())
        {
            if(reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                string name = reader.Name;
                if(name == "Item")
                {
                    SaleIcon icon = new SaleIcon();
                    icon.parseXML(reader);
                    m_icons.Add(icon);
                }
            }
        }
    }
}
