/*
 * Holds one trophy row read from XML attributes: a condition and a reward, each with two integer
 * parameters, plus name and info text.
 */
using UnityEngine;
using System.Xml;

public class TrophiesInfo
{
	private int _id;
	private string _name, _info;
	private ObjectiveCondition _condition;
	private int _cParam1, _cParam2;
	private ObjectiveReward _reward;
	private int _rParam1, _rParam2;
	
	public TrophiesInfo()
	{
		
	}
	
	public void parseXML(XmlReader reader) 
	{
		// Every attribute is required; int.Parse throws on a missing or non-numeric value.
		_id = int.Parse(reader["ID"]);
		_name = reader["name"];
		_info = reader["info"];
		// The XML numbers conditions and rewards from 1 and the enums from 0, so condition="1"
		// becomes ObjectiveCondition value 0.
		_condition = (ObjectiveCondition) (int.Parse(reader["condition"]) - 1);
		_cParam1 = int.Parse(reader["c_param1"]);
		_cParam2 = int.Parse(reader["c_param2"]);
		_reward = (ObjectiveReward) (int.Parse(reader["reward"]) - 1);
		_rParam1 = int.Parse(reader["r_param1"]);
		_rParam2 = int.Parse(reader["r_param2"]);
	}
	
	public ObjectiveCondition Condition {get { return _condition; }}
	public int CParam1 {get { return _cParam1; }}
	public int CParam2 {get { return _cParam2; }}
	public int Id {get { return _id; }}
	public string Info {get { return _info; }}
	public string Name {get { return _name; }}
	public ObjectiveReward Reward {get { return _reward; }}
	public int RParam1 {get { return _rParam1; }}
	public int RParam2 {get { return _rParam2; }}
}
