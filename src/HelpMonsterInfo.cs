/*
 * Reads one helper-monster entry from the attributes of the reader's current XML element into
 * private fields exposed through read-only properties. The properties hold 0, null or an empty
 * list until parseXML runs. ID, level, monsterID, monsterLevel, currencyType and cost are all
 * required, since int.Parse throws when given a missing attribute's null.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HelpMonsterInfo
{
    private int id;
    private int level;
    private int monsterID;

    public HelpMonsterInfo()
    {
    }

    public void parseXML(XmlReader reader)
    {
        id = int.Parse (reader ["ID"]);
        level = int.Parse (reader ["level"]);

        monsterID = int.Parse (reader ["monsterID"]);
        monsterLevel = int.Parse (reader ["monsterLevel"]);
        robotNameCN = reader ["robotName_CN"];
        robotName = reader ["robotName"];
        robotProfile = reader ["robotProfile"];
        currencyType = int.Parse (reader ["currencyType"]);
        cost = int.Parse (reader ["cost"]);

        // Reads equip0, equip1 and equip2 in that order and stops at the first one missing; for
        // example equip0 and equip2 without equip1 yields a single entry.
        string tag = "equip";
        for (int i = 0; i < 3; i++) {
            if(reader[tag+i.ToString()]!=null)
            {
                equipment.Add(int.Parse(reader[tag+i.ToString()]));
            }
            else
            {
                break;
            }
        }
    }

    public int ID
    {
        get { return id; }
    }

    public int Level
    {
        get { return level; }
    }

    public int MonsterID
    {
        get { return monsterID; }
    }

    int monsterLevel;
    public int MonsterLevel
    {
        get { return monsterLevel; }
    }

    string robotNameCN;
    string robotName;

    public string RobotName
    {
        get {
            // Returns the robotName_CN value when Global.language is CHINESE, and the robotName
            // value for every other language.
            if(Global.language == LanguageENUM.CHINESE)
            {
                return robotNameCN;
            }
            return robotName;
        }
    }

    string robotProfile;
    public string RobotProfile
    {
        get { return robotProfile; }
    }

    int currencyType;
    public int CurrencyType
    {
        get { return currencyType; }
    }

    int cost;
    public int Cost
    {
        get { return cost; }
    }

    List<int> equipment = new List<int> ();
    /// <summary>
    /// ToArray builds a fresh array on each call, so callers cannot change the stored list through
    /// it.
    /// </summary>
    public int[] Equipment
    {
        get { return equipment.ToArray(); }
    }
}
