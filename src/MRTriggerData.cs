using System.Collections.Generic;
using UnityEngine;

public class MRTriggerData {

    /// <summary>
    /// 此 Group 的 parent Gameobject.
    /// </summary>
    public GameObject TriggerGroupObj;

    /// <summary>
    /// group 的 parent 上的主 trigger script.
    /// </summary>
    public MRTrigger GroupTrigger;

    /// <summary>
    /// 此 group 內所有 trigger 的訊息.
    /// </summary>
    public List<TriggerInfo> TriggerInfos;

    /// <summary>
    /// 每個 trigger 對應的 gameobject.
    /// </summary>
    public Dictionary<TriggerInfo, GameObject> TriggerChildInfo;
    /// <summary>
    /// Position of this group; TriggerAvailable says whether the group may still be used.
    /// </summary>
    public int TriggerIndex;
    public bool TriggerAvailable;
}
