/*
 * Holds one text row with an integer id, whose Text picks the English or Chinese string by the
 * global language.
 */
using UnityEngine;
using System.Xml;

public class TranslatedInfo
{
	private int id;
	private string en, cn;
	
	public TranslatedInfo()
	{
	}

	public int ID {get{return id;}}	
	public string Text 
	{
		get
		{
			if (Global.language == LanguageENUM.CHINESE)
			{
				return cn;
			}
			return en;
		}
	}

	public void parseXML(XmlReader reader) 
	{
		id = int.Parse(reader["id"]);
		en = reader["EN"];
		cn = reader["CN"];
	}
}
