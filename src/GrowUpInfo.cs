/*
 * Holds growth settings parsed from one XML element's level, maxLevel, expFactor and speed
 * attributes, each of which must be present and numeric.
 */
using UnityEngine;
using System.Xml;

public class GrowUpInfo
{
    public GrowUpInfo ()
    {
    }


    int _level;
    int _maxLevel;
    /// <summary>
    /// parseXML never assigns _exp, so Exp reads 0.
    /// </summary>
    int _exp;
    int _expFactor;
    float _speed;

    public void parseXML(XmlReader reader)
    {
        _level = int.Parse(reader["level"]);
        _maxLevel = int.Parse(reader["maxLevel"]);
        _expFactor = int.Parse(reader["expFactor"]);
        // The stored speed is a tenth of the attribute value; for example speed="25" gives 2.5.
        _speed = float.Parse(reader["speed"])/10.0f;
    }

    public int Exp
    {
        get { return _exp; }
    }

    public int ExpFactor
    {
        get { return _expFactor; }
    }

    public int Level
    {
        get { return _level;}
    }
    
    public int MaxLevel
    {
        get { return _maxLevel; }
    }
    
    public float Speed
    {
        get { return _speed; }
    }

}
