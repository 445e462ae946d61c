/*
 * Holds per-level talent values read from XML attributes, with a description picked by the global
 * language setting. The base parseXML fills each field only when its attribute is present. The
 * four subclasses each declare their own parseXML that reads just Addition. These methods hide the
 * base one rather than override it, so the static type of the reference decides which one runs.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class TalentBaseInfo
{
	public int TalentID;
	public int Level;
	public TalentInfo Info;
	public float Addition;
	public float Rate;
	public float CDTime;
	public int Count;
	
	private string description;
	private string description_CN;
	
	public string Description
	{
		get
		{
			if (Global.language == LanguageENUM.CHINESE)
			{
				return description_CN;
			}
			return description;
		}
	}
	public void parseXML(XmlReader reader)
	{
		// An absent attribute leaves its field unchanged, which is zero on a new object. Floats
		// use the invariant culture, so "1.5" parses the same under any locale.
		if (reader["Addition"] != null)
		{
			Addition= float.Parse(reader["Addition"], CultureInfo.InvariantCulture);
		}
		
		if (reader["Rate"] != null)
		{
			Rate = float.Parse(reader["Rate"], CultureInfo.InvariantCulture);
		}
		
		if (reader["CDTime"] != null)
		{
			CDTime = float.Parse(reader["CDTime"], CultureInfo.InvariantCulture);
		}
		
		if (reader["Count"] != null)
		{
			Count = int.Parse(reader["Count"]);
		}
		
		if (reader["Description"] != null)
		{
			description = reader["Description"];
			description_CN = reader["Description_CN"];
		}
	}
	
}

public class CoinAdditionInfo : TalentBaseInfo
{
	/// <summary>
	/// Addition is required here: a missing attribute hands null to float.Parse, which throws.
	/// </summary>
	public void parseXML(XmlReader reader)
	{
		Addition= float.Parse(reader["Addition"], CultureInfo.InvariantCulture);
	}
}

public class AttackRangeAdditionInfo : TalentBaseInfo
{
	public void parseXML(XmlReader reader)
	{
		Addition= float.Parse(reader["Addition"], CultureInfo.InvariantCulture);
	}
}


public class LongPunchInfo : TalentBaseInfo
{
	public void parseXML(XmlReader reader)
	{
		Addition= float.Parse(reader["Addition"], CultureInfo.InvariantCulture);
	}
}


public class HitDefenceInfo : TalentBaseInfo
{
	public void parseXML(XmlReader reader)
	{
		Addition= float.Parse(reader["Addition"], CultureInfo.InvariantCulture);
	}
}
