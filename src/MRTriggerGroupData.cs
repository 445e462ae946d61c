/*
 * Describes one trigger group: its identity, length settings, trigger type, list of triggers,
 * camera behaviour and an interval. Most fields can only be read from outside and are not assigned
 * in this class, so they keep their initial values: camera mode normal, interval 1.0, and the rest
 * zero or null. Only randomLength and lengthLimit have setters.
 */
using System.Collections.Generic;
using UnityEngine;
public class MRTriggerGroupData
{
    private int _groupindex;
    private string _groupName;
    private int _length;
    private int _randomLength;
    private int _lengthLimit;
    private TriggerType _triggerType;
    /// <summary>
    /// Created empty at construction and never reassigned, so triggers does not return null.
    /// </summary>
    private List<TriggerInfo> _triggers= new List<TriggerInfo>();
    private int _isChaserTrigger;
    private int _cameraEffect;
    private PlayerControlType _cameraMode = PlayerControlType.normal;
    private float _intervalTime = 1.0f;
    private int _groupType;
    public MRTriggerGroupData()
    {
    }
    public int groupIndex
    {
        get
        {
            return _groupindex;
        }
    }
    public string groupName
    {
        get
        {
            return _groupName;
        }
    }

    public int length
    {
        get
        {
            return _length;
        }
    }
    public int randomLength
    {
        get
        {
            return _randomLength;
        }
        set
        {
            _randomLength = value;
        }
    }
    public int lengthLimit
    {
        get
        {
            return _lengthLimit;
        }
        set
        {
            _lengthLimit = value;
        }
    }
    public TriggerType triggerType
    {
        get
        {
            return _triggerType;
        }
    }
    /// <summary>
    /// Returns the list the group holds, so callers that add or remove triggers change the group
    /// itself.
    /// </summary>
    public List<TriggerInfo> triggers
    {
        get
        {
            return _triggers;
        }
    }


    public int isChaserTrigger
    {
        get
        {
            return _isChaserTrigger;
        }
    }

    public int cameraEffect
    {
        get
        {
            return _cameraEffect;
        }
    }
    public PlayerControlType cameraMode
    {
        get
        {
            return _cameraMode;
        }
    }
    public float intervalTime
    {
        get
        {
            return _intervalTime;
        }
    }
    public int groupType
    {
        get
        {
            return _groupType;
        }
    }
}
