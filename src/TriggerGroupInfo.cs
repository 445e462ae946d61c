/*
 * Builds a stage's gameplay layout from XML. GamePlayInfo.parseXML reads its element's attributes,
 * then walks the element's subtree, turning each triggers element into a TriggerGroupInfo and each
 * groupGamePlay element into a GroupGamePlayInfo. Those two do the same one level down, filling
 * their lists from trigger and member elements. Each parseXML expects the reader on the element's
 * start tag, because attributes are read first and ReadSubtree then moves the reader. Missing
 * optional attributes leave field defaults in place, while triggerType and objectType are required
 * and throw when absent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

/// <summary>
/// One group of triggers; every property has a public setter, so any value set by parseXML can be
/// replaced afterwards by callers.
/// </summary>
public class TriggerGroupInfo
{
    public TriggerGroupInfo ()
    {
    }
    
    // Member
    int _groupindex;
    string _groupName;
    int _length;
    /// <summary>
    /// parseXML never reads randomLength, so it stays 0 unless assigned through the property.
    /// </summary>
    int _randomLength;
    int _lengthLimit;
    TriggerType _triggerType;
    /// <summary>
    /// Kept as the raw integer from the attribute rather than converted to a bool.
    /// </summary>
    int _isChaserTrigger;
    /// <summary>
    /// Filled from the cameraMode attribute, and -1 when that attribute is absent.
    /// </summary>
    int _cameraEffect;
    /// <summary>
    /// Filled from the playerControl attribute; stays normal when that attribute is absent.
    /// </summary>
    PlayerControlType _cameraMode = PlayerControlType.normal;
    float _intervalTime = 1.0f;
    int _groupType;
    List<TriggerInfo> _triggers = new List<TriggerInfo> ();
    /// <summary>
    /// Stays true unless an isNormalMode attribute is present with a nonzero value.
    /// </summary>
    bool _isNormalMode = true;

    public int groupIndex {
        get { return _groupindex;}
        set { _groupindex = value;}
    }
    
    public string groupName {
        get { return _groupName;}
        set { _groupName = value;}
    }
    
    public int length {
        get { return _length;}
        set { _length = value;}
    }

    public int randomLength {
        get { return _randomLength;}
        set { _randomLength = value;}
    }

    public int lengthLimit {
        get { return _lengthLimit;}
        set { _lengthLimit = value;}
    }
    
    public TriggerType triggerType {
        get { return _triggerType;}
        set { _triggerType = value;}
    }

    public List<TriggerInfo> triggers {
        get { return _triggers;}
        set { _triggers = value;}
    }

    public int isChaserTrigger
    {
        get { return _isChaserTrigger;}
        set { _isChaserTrigger = value;}
    }

    public int cameraEffect
    {
        get { return _cameraEffect;}
        set { _cameraEffect = value;}
    }

    public PlayerControlType cameraMode
    {
        get { return _cameraMode;}
        set { _cameraMode = value;}
    }

    public float intervalTime
    {
        get { return _intervalTime;}
        set { _intervalTime = value;}
    }
   
    // Member
    public int groupType
    {
        get { return _groupType;}
        set { _groupType = value;}
    }

    public bool IsNormalMode
    {
        get { return _isNormalMode;}
        set { _isNormalMode = value;}
    }

    public void parseXML(XmlReader reader)
    {
        // Optional integers are parsed only when present, but a present non-numeric value still
        // makes int.Parse throw FormatException.
        if (reader["TriggerGroupIndex"] != null)
        {
            _groupindex = int.Parse(reader["TriggerGroupIndex"]);
        }
        
        // Stored as-is, so groupName is null when the attribute is missing.
        _groupName = reader["groupName"];
        
        if (reader["length"] != null)
        {
            _length = int.Parse(reader["length"]);
        }

        // An absent lengthLimit is set to 0 explicitly, so parsing the same instance again clears
        // an earlier value; groupType below follows the same pattern.
        if (reader["lengthLimit"] != null)
        {
            _lengthLimit = int.Parse(reader["lengthLimit"]);
        }
        else
        {
            _lengthLimit = 0;
        }

        // No presence check here: without triggerType, int.Parse receives null and throws
        // ArgumentNullException, and any integer is cast to TriggerType without a range check.
        _triggerType = (TriggerType)int.Parse(reader["triggerType"]);

        if (reader["isChaserTrigger"] != null)
        {
            _isChaserTrigger = int.Parse(reader["isChaserTrigger"]);
        }

        // The cameraMode attribute feeds _cameraEffect, while the playerControl attribute below
        // feeds the cameraMode property.
        if (reader["cameraMode"] != null)
        {
            _cameraEffect = int.Parse(reader["cameraMode"]);
        }
        else
        {
            _cameraEffect = -1;
        }

        if (reader["playerControl"] != null)
        {
            _cameraMode = (PlayerControlType)int.Parse(reader["playerControl"]);
        }

        if (reader["intervalTime"] != null)
        {
            // Invariant culture makes the dot the decimal separator whatever the device locale; an
            // absent intervalTime keeps the 1.0 default.
            _intervalTime = float.Parse(reader["intervalTime"], CultureInfo.InvariantCulture);
        }

        if (reader["groupType"] != null)
        {
            _groupType = int.Parse(reader["groupType"]);
        }
        else
        {
            _groupType = 0;
        }

        if (reader["isNormalMode"] != null)
        {
            // The mapping is inverted: isNormalMode="0" gives true and any other number gives
            // false, so "1" turns normal mode off.
            _isNormalMode = int.Parse(reader["isNormalMode"]) == 0;
        }

        // The subtree reader's first Read lands on this group element itself, then visits every
        // descendant, so trigger elements at any depth become TriggerInfo entries in document
        // order.
        XmlReader inner = reader.ReadSubtree();
        while (inner.Read())
        {
            if (inner.NodeType == XmlNodeType.Element)
            {
                string strNodeName = inner.Name;

                if (strNodeName == "trigger")
                {
                    TriggerInfo trigger = new TriggerInfo();
                    // TriggerInfo.parseXML only reads attributes, so inner stays on the trigger
                    // element and the loop continues with its children or next sibling.
                    trigger.parseXML(inner);
                    _triggers.Add(trigger);
                }
            }
        }
    }
}

/// <summary>
/// One spawn entry within a trigger group; all its values are read-only after parseXML.
/// </summary>
public class TriggerInfo
{
    public TriggerInfo ()
    {
    }

    // Member
    int _triggerindex;
    string _name;
    StageObjectType _objectType;
    int _length;
    /// <summary>
    /// The field initialisers are the values kept when an attribute is absent: offset 30, one
    /// spawn, 1 second between spawns and pickupSpeed 20, while uninitialised numbers stay 0.
    /// </summary>
    float _offset = 30;
    int _trackId;
    int _numSpawns = 1;
    float _timeBetweenSpawns = 1.0f;
    float _delayTime;
    int _pickupSpeed = 20;
    int _hp;
    float _rotation;

    int _actionMode;
    int _npcType;
    float _closeDistance;
    int _skillCount;
    float _height;
    AppearType _npcAppearType;
    public int triggerIndex
    {
        get { return _triggerindex;}
    }

    public string name {
        get { return _name;}
    }

    public StageObjectType objectType
    {
        get { return _objectType;}
    }
    
    public int length {
        get { return _length;}
    }

    public float offset {
        get { return _offset; }
    }

    public int trackId {
        get { return _trackId;}
    }
    
    public int numSpawns {
        get { return _numSpawns;}
    }

    public float timeBetweenSpawns
    {
        get { return _timeBetweenSpawns;}
    }

    public float delayTime {
        get { return _delayTime;}
    }

    public int pickupSpeed {
    	get { return _pickupSpeed; }
    }
    
    public int hp {
    	get { return _hp; }
    }
    
    public float rotation
    {
    	get { return _rotation; }
    }

    public int actionMode
    {
        get { return _actionMode; }
    }

    public int npcType
    {
        get { return _npcType; }
    }

    public float closeDistance
    {
        get { return _closeDistance; }
    }

    public int skillCount
    {
        get { return _skillCount; }
    }

    public float Height
    {
        get { return _height; }
    }
    public AppearType NpcAppearType
    {
        get { return _npcAppearType; }
    }

    public void parseXML(XmlReader reader)
    {
        if (reader["TriggerIndex"] != null)
        {
            _triggerindex = int.Parse(reader["TriggerIndex"]);
        }

		_name = reader["name"];
        // objectType is mandatory: without it, int.Parse receives null and throws
        // ArgumentNullException.
        _objectType = (StageObjectType)int.Parse(reader["objectType"]);
        
        if (reader["length"] != null)
        {
            _length = int.Parse(reader["length"]);
        }
        
        // Each optional attribute below replaces its default only when present; for example, with
        // no numSpawns attribute numSpawns stays 1.
        if (reader["offset"] != null)
        {
            _offset = float.Parse(reader["offset"], CultureInfo.InvariantCulture);
        }
        
        if (reader["trackId"] != null)
        {
            _trackId = int.Parse(reader["trackId"]);
        }
        
        if (reader["numSpawns"] != null)
        {
            _numSpawns = int.Parse(reader["numSpawns"]);
        }

        if (reader["timeBetweenSpawns"] != null) {
            _timeBetweenSpawns = float.Parse(reader["timeBetweenSpawns"], CultureInfo.InvariantCulture);
        }
        
        if (reader["delayTime"] != null)
        {
            _delayTime = float.Parse(reader["delayTime"], CultureInfo.InvariantCulture);
        }

        if (reader["pickupSpeed"] != null)
        {
            _pickupSpeed = int.Parse(reader["pickupSpeed"]);
        }

        if (reader["hp"] != null)
        {
            _hp = int.Parse(reader["hp"]);
        }

        if (reader["rotation"] != null)
        {
            _rotation = float.Parse(reader["rotation"], CultureInfo.InvariantCulture);
        }

        if (reader["actionMode"] != null)
        {
            _actionMode = int.Parse(reader["actionMode"]);
        }
        if (reader["npcType"] != null)
        {
            _npcType = int.Parse(reader["npcType"]);
        }
        if (reader["closeDistance"] != null)
        {
            _closeDistance = float.Parse(reader["closeDistance"], CultureInfo.InvariantCulture);
        }
        if (reader["skillCount"] != null)
        {
            _skillCount = int.Parse(reader["skillCount"]);
        }
        if (reader["height"] != null)
        {
            _height = float.Parse(reader["height"], CultureInfo.InvariantCulture);
        }
        if (reader["appearType"] != null)
        {
            // Like the other enum casts in this file, the integer is not checked against the
            // values AppearType defines.
            _npcAppearType = (AppearType)int.Parse(reader["appearType"]);
        }


    }
}


/// <summary>
/// A group of member gameplay names that GamePlayInfo files under its groupGamePlayLevel and
/// groupGamePlayIndex.
/// </summary>
public class GroupGamePlayInfo
{
    int _groupGamePlayIndex;
    int _groupGamePlayLevel;
    List<GroupGamePlayMember> _members = new List<GroupGamePlayMember>();
    int _groupDistance;
    public GroupGamePlayInfo()
    {
    }

    public int groupGamePlayIndex
    {
        get { return _groupGamePlayIndex; }
    }

    public int groupGamePlayLevel
    {
        get { return _groupGamePlayLevel;}
    }

    public int groupDistance
    {
        get { return _groupDistance; }
        // parseXML does not read a distance, so this value comes only from the setter.
        set { _groupDistance = value; }
    }

    public List<GroupGamePlayMember> members
    {
        get { return _members; }
    }

    public void parseXML(XmlReader reader)
    {
        if (reader["groupGamePlayIndex"] != null)
        {
            _groupGamePlayIndex = int.Parse(reader["groupGamePlayIndex"]);
        }
        if (reader["groupGamePlayLevel"] != null)
        {
            _groupGamePlayLevel = int.Parse(reader["groupGamePlayLevel"]);
        }

        // Members are appended in document order from member elements anywhere in this element's
        // subtree.
        XmlReader inner = reader.ReadSubtree();
        while (inner.Read())
        {
            if (inner.NodeType == XmlNodeType.Element)
            {
                string strNodeName = inner.Name;

                if (strNodeName == "member")
                {
                    GroupGamePlayMember trigger = new GroupGamePlayMember();
                    trigger.parseXML(inner);
                    _members.Add(trigger);
                }
            }
        }
    }
}

/// <summary>
/// Holds one name, which stays null when memberGamePlayName is absent.
/// </summary>
public class GroupGamePlayMember
{
    string _memberGamePlayName;
    public GroupGamePlayMember()
    {
    }

    public string memberGamePlayName
    {
        get { return _memberGamePlayName; }
    }

    public void parseXML(XmlReader reader)
    {
        if (reader["memberGamePlayName"] != null)
        {
            _memberGamePlayName = reader["memberGamePlayName"];
        }
    }
}

/// <summary>
/// Root record for one gameplay definition, owning its trigger groups in document order and its
/// group gameplay entries indexed by level, then index.
/// </summary>
public class GamePlayInfo
{
    public GamePlayInfo ()
    {
    }

    // Member
    int _gameplayindex;
    int _gameplayId;
    string _gameplayName;
    string _trackMeshName;
    int _trackNumber;
    int _npcLevel;
    int _challengeLevel;
    
    int _gameplaymode;
    int _groupCount;
    List<TriggerGroupInfo> _groups = new List<TriggerGroupInfo> ();
    /// <summary>
    /// Outer key is groupGamePlayLevel and inner key is groupGamePlayIndex; an entry missing either
    /// attribute is stored under key 0 for that part.
    /// </summary>
    Dictionary<int, Dictionary<int, GroupGamePlayInfo>> _gamePlayGroups = new Dictionary<int, Dictionary<int, GroupGamePlayInfo>>();
    bool _isChallenge;

    float _hardModeSpeed = 1.0f;

    /// <summary>
    /// Write-only switch whose only effect is choosing which level npcLevel returns.
    /// </summary>
    public bool IsChallenge
    {
        set{_isChallenge = value;}
    }

    public int gamepalyIndex {
        get { return _gameplayindex;}
    }

    public int gameplayId {
        get { return _gameplayId;}
    }

    public string gameplayName {
        get { return _gameplayName;}
    }

    public string trackMeshName {
        get { return _trackMeshName;}
    }

    public int trackNumber {
        get { return _trackNumber;}
    }

    /// <summary>
    /// Returns challengeLevel once IsChallenge has been set true, otherwise npcLevel; for example
    /// npcLevel="3" with no challengeLevel gives 3 normally and 4 in challenge mode.
    /// </summary>
    public int npcLevel {
        get {
            if(_isChallenge)
            {
                return _challengeLevel;
            } 
            else
            {
                return _npcLevel;
            }
        }
    }

    public int challengeLevel {
        get { return _challengeLevel;}
    }

    public int gamePlayMode {
        get { return _gameplaymode;}
    }

    public int groupCount {
        get { return _groupCount;}
    }
    
    public float HardModeSpeed
    {
        get { return _hardModeSpeed;}
    }

    public List<TriggerGroupInfo> groups {
        get { return _groups;}
    }

    public void parseXML(XmlReader reader)
    {
        if (reader["GamePlayIndex"] != null)
        {
            _gameplayindex = int.Parse(reader["GamePlayIndex"]);
        }
        _gameplayName = reader["gameplayName"];
        _trackMeshName = reader["trackMeshName"];

        if (reader["gameplayId"] != null)
        {
            _gameplayId = int.Parse(reader["gameplayId"]);
        }

        if (reader["trackNumber"] != null)
        {
            _trackNumber = int.Parse(reader["trackNumber"]);
        }

        // npcLevel must be settled before challengeLevel because the latter's default is derived
        // from it; with neither attribute the result is 1 and 2.
        if (reader["npcLevel"] != null)
        {
            _npcLevel = int.Parse(reader["npcLevel"]);
        }
        else
        {
            _npcLevel = 1;
        }

        if (reader["challengeLevel"] != null)
        {
            _challengeLevel = int.Parse(reader["challengeLevel"]);
        }
        else
        {
            _challengeLevel = _npcLevel + 1;
        }
        
        if (reader["gamePlayMode"] != null)
        {
            _gameplaymode = int.Parse(reader["gamePlayMode"]);
        }
        else
        {
            _gameplaymode = 0;
        }
        if (reader["groupCount"] != null)
        {
            _groupCount = int.Parse(reader["groupCount"]);
        }
        else
        {
            _groupCount = 0;
        }

        if (reader["HardModeSpeed"] != null)
        {
            _hardModeSpeed = float.Parse(reader["HardModeSpeed"], CultureInfo.InvariantCulture);
        }

        // All attributes are read above because the subtree loop moves the reader off this
        // element's start tag.
        XmlReader inner = reader.ReadSubtree();
        while (inner.Read())
        {
            if (inner.NodeType == XmlNodeType.Element)
            {
                string strNodeName = inner.Name;

                if (strNodeName == "triggers")
                {
                    TriggerGroupInfo group = new TriggerGroupInfo();
                    // TriggerGroupInfo.parseXML reads the group's own subtree to its end, so the
                    // trigger elements inside a group are handled there rather than in this loop.
                    group.parseXML(inner);
                    _groups.Add(group);
                }
                else if(strNodeName == "groupGamePlay")
                {
                    GroupGamePlayInfo playinfo = new GroupGamePlayInfo();
                    playinfo.parseXML(inner);
                    // The first entry for a level creates its inner dictionary; a second entry
                    // with the same level and index makes Dictionary.Add throw ArgumentException.
                    if (!_gamePlayGroups.ContainsKey(playinfo.groupGamePlayLevel))
                    {
                        Dictionary<int, GroupGamePlayInfo> _levelInfos = new Dictionary<int, GroupGamePlayInfo>();
                        _levelInfos.Add(playinfo.groupGamePlayIndex, playinfo);
                        _gamePlayGroups.Add(playinfo.groupGamePlayLevel, _levelInfos);
                    }
                    else
                    {
                        _gamePlayGroups[playinfo.groupGamePlayLevel].Add(playinfo.groupGamePlayIndex, playinfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored inner dictionary itself, so a caller's changes affect this object; an
    /// unknown level gives null.
    /// </summary>
    public Dictionary<int, GroupGamePlayInfo> GetGamePlayLevelInfo(int level)
    {
        if (_gamePlayGroups.ContainsKey(level))
        {
            return _gamePlayGroups[level];
        }
        return null;
    }

    /// <summary>
    /// Checks the level first, then the index; a miss at either step logs which lookup failed and
    /// returns null, so callers must handle null.
    /// </summary>
    public GroupGamePlayInfo GetGamePlayGroupInfo(int level,int index)
    {
        if (_gamePlayGroups.ContainsKey(level))
        {
            if (_gamePlayGroups[level].ContainsKey(index))
            {
                return _gamePlayGroups[level][index];
            } 
            else
            {
                Debug.Log("index error");
            }
        }
        else
        {
            Debug.Log("level error");
        }
        return null;
    }
}
