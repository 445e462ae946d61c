/*
 * Holds one tip row read from XML attributes, with its text picked by the global language setting.
 */
using UnityEngine;
using System;
using System.Xml;

public class TipInfo
{
	private int _id;
	private float _time;
	private TipType _type, _loseType;
	private string _info, _info_CN;
	
	public TipInfo()
	{
	}
	
	public void parseXML(XmlReader reader) 
	{
		_id = int.Parse(reader["ID"]);
		// ID and type are required; type is an integer cast to TipType.
		_type = (TipType) int.Parse(reader["type"]);
		_info = reader["info"];
		_info_CN = reader["info_CN"];
		
		if (reader["time"] != null)
		{
			_time = float.Parse(reader["time"]);
		}
		else 
		{
			_time = 0f;
		}
		
		// Without losetype, the field keeps its default, the TipType value 0.
		if (reader["losetype"] != null)
		{
			_loseType = (TipType) int.Parse(reader["losetype"]);
		}
	}
	
	public int ID {get{return _id;}}
	public TipType Type {get{return _type;}}	
	public TipType LoseType {get{return _loseType;}}
	public string Info
	{
		get
		{
			if (Global.language == LanguageENUM.CHINESE)
			{
				return _info_CN;
			}
			return _info;
		}
	}
	public float Time {get{return _time;}}
	
	
}
