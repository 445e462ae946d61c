/*
 * Attaches equipment models to a runner and tracks the stat bonuses of the head, hand and feet
 * slots. MRStart must run first: it finds the bones by child name and creates one
 * EquipAttributeInfo per slot, and later code indexes those entries directly. Equip either parents
 * an instance to a bone (type 0) or adds it as a skinned layer under the Animator (type 1), then
 * deactivates any body part that the ShopInfo names. The clear methods destroy both kinds of
 * instance, zero the slot's stats and reactivate the hidden parts. GetEquipInfo sums the three
 * slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class MRRunnerEquipment : MonoBehaviour
{
    /// <summary>
    /// Bonuses for one slot, copied from a ShopInfo. A null EquipInfo marks the slot as empty, and
    /// Equip checks this before it records a new item.
    /// </summary>
    public class EquipAttributeInfo
    {
        public ShopInfo EquipInfo;
        public int EquipLifePoint;
        public float EquipLifePercent;
        public int EquipStrengthPoint;
        public float EquipStrengthPercent;
        public float EquipCoinPercent;
        public float EquipExpPercent;

        public void Reset()
        {
            EquipInfo = null;
            EquipLifePoint = 0;
            EquipLifePercent = 0.0f;
            EquipStrengthPoint = 0;
            EquipStrengthPercent = 0.0f;
            EquipCoinPercent = 0.0f;
            EquipExpPercent = 0.0f;
        }
    }

    public Transform _head;
    public Transform _handL;
    public Transform _handR;
    public Transform _footL;
    public Transform _footR;
    public Transform _footN;
    public GameObject _hipcrl;

    private GameObject _curEquipLayer;

    private int _equipType;

    /// <summary>
    /// Instances attached through the skinned-mesh path, kept in one list per slot. Bone-attached
    /// items are not listed here; DestroyClone finds them as bone children instead.
    /// </summary>
    private List<GameObject> _headEquipLayer = new List<GameObject>();
    private List<GameObject> _handEquipLayer = new List<GameObject>();
    private List<GameObject> _footEquipLayer = new List<GameObject>();

    /// <summary>
    /// Body parts currently deactivated by an equipped item. HideModel adds each part once, and
    /// when the slot is cleared it reactivates every listed part and empties the list.
    /// </summary>
    public List<GameObject> _hideHead = new List<GameObject>();
    public List<GameObject> _hideHand = new List<GameObject>();
    public List<GameObject> _hideFoot = new List<GameObject>();

    public SkinnedMeshRenderer _smrHead;
    public SkinnedMeshRenderer _smrHand;
    public SkinnedMeshRenderer _smrFoot;

    //装备属性信息
    Dictionary<ShopEnum, EquipAttributeInfo> _equipAttributeInfos = new Dictionary<ShopEnum, EquipAttributeInfo>();

    /// <summary>
    /// A bone that is not found keeps its previous value. When transforms carrying MRRunnerNoFootL
    /// or MRRunnerNoFootR exist, they replace the name-based foot bones. InitEquipInfo at the end
    /// discards any recorded stats.
    /// </summary>
    public void MRStart()
    {
        GameObject temp = MRHelper.FindInChildren(gameObject, "head", false);
        if (temp != null)
        {
            _head = temp.transform;
        }
        temp = MRHelper.FindInChildren(gameObject, "hand_L", false);
        if (temp != null)
        {
            _handL = temp.transform;
        }
        temp = MRHelper.FindInChildren(gameObject, "hand_R", false);
        if (temp != null)
        {
            _handR = temp.transform;
        }
        temp = MRHelper.FindInChildren(gameObject, "foot_L", false);
        if (temp != null)
        {
            _footL = temp.transform;
        }
        temp = MRHelper.FindInChildren(gameObject, "foot_R", false);
        if (temp != null)
        {
            _footR = temp.transform;
        }
        MRRunnerNoFoot noFoot = gameObject.GetComponentInChildren<MRRunnerNoFoot>();
        if (noFoot != null)
        {
            _footN = noFoot.transform;
        }
        MRRunnerNoFootL noFootL = gameObject.GetComponentInChildren<MRRunnerNoFootL>();
        if (noFootL != null)
        {
            _footL = noFootL.transform;
        }
        MRRunnerNoFootR noFootR = gameObject.GetComponentInChildren<MRRunnerNoFootR>();
        if (noFootR != null)
        {
            _footR = noFootR.transform;
        }

        _hipcrl = MRHelper.FindInChildren(gameObject, "hips", false);

        InitEquipInfo();
    }

    public void clearHead()
    {
        // Clears both attach paths, bone children for type 0 and the layer list for type 1, before
        // the hidden parts are shown again.
        DestroyClone(_head, ShopEnum.HEAD);
        DestroyLayerClone(ShopEnum.HEAD);

        HideModel(ShopEnum.HEAD, null, true);
    }
    public void clearHand()
    {
        // A hand item may sit under either hand bone, so both are emptied.
        DestroyClone(_handL, ShopEnum.HAND);
        DestroyClone(_handR, ShopEnum.HAND);
        DestroyLayerClone(ShopEnum.HAND);

        HideModel(ShopEnum.HAND, null, true);
    }
    public void clearFeet()
    {
        DestroyClone(_footL, ShopEnum.FEET);
        DestroyClone(_footR, ShopEnum.FEET);
        // _footN is set only when an MRRunnerNoFoot component exists; DestroyClone skips a null
        // transform.
        DestroyClone(_footN, ShopEnum.FEET);
        DestroyLayerClone(ShopEnum.FEET);

        HideModel(ShopEnum.FEET, null, true);
    }

    /// <summary>
    /// Stats are written before the prefab is checked, so they are recorded even when loading fails
    /// and null is returned. They are recorded only while the slot is empty. For example, equipping
    /// a hat with LifePoint 10 and then a hat with 20, without clearHead in between, leaves the
    /// head slot reporting 10.
    /// </summary>
    public GameObject Equip(string prefabName, int _equipType, Transform part, ShopEnum itemEnum, ShopInfo info = null)
    {
        GameObject prefab = Singleton<CALVINEX.MRAssetManager>.Instance.Load(prefabName) as GameObject;
        GameObject hideObj = null;
        if (info.HidePart != null)
        {
            hideObj = MRHelper.FindInChildren(gameObject, info.HidePart, false);
        }
        if (_equipAttributeInfos[itemEnum].EquipInfo == null)
        {
            EquipAttributeInfo attributeInfo = new EquipAttributeInfo();
            attributeInfo.EquipLifePoint = info.LifePoint;
            attributeInfo.EquipLifePercent = info.LifePercent;
            attributeInfo.EquipStrengthPoint = info.StrengthPoint;
            attributeInfo.EquipStrengthPercent = info.StrengthPercent;
            attributeInfo.EquipCoinPercent = info.CoinPercent;
            attributeInfo.EquipExpPercent = info.ExpPercent;
            attributeInfo.EquipInfo = info;
            SetEquipInfo(itemEnum, attributeInfo);
        }
        if (prefab != null)
        {
            GameObject equipitem = (GameObject)GameObject.Instantiate(prefab);
            // A type other than 0 or 1 leaves the instance unparented at the prefab's own
            // placement and hides nothing, yet it is still returned.
            switch (_equipType)
            {
                case 0:
                    equipitem.transform.parent = part;
                    // Zeroing the local position and rotation and using unit scale snaps the item
                    // onto the bone's pivot.
                    equipitem.transform.localPosition = Vector3.zero;
                    equipitem.transform.localScale = Vector3.one;
                    equipitem.transform.localEulerAngles = Vector3.zero;
                    if (hideObj != null)
                    {
                        HideModel(itemEnum, hideObj);
                    }
                    break;
                case 1:
                    UseSkinnedMeshRender(equipitem, itemEnum);
                    if (hideObj != null)
                    {
                        HideModel(itemEnum, hideObj);
                    }
                    break;
            }
            return equipitem;
        }
        return null;
    }

    /// <summary>
    /// The item goes into the slot's layer list so DestroyLayerClone can remove it later. The
    /// Animator's controller is removed before reparenting and then assigned again, which makes the
    /// Animator bind its hierarchy again, now with the new item included. SetParent with false
    /// keeps the prefab's local transform values.
    /// </summary>
    private void UseSkinnedMeshRender(GameObject equipItem, ShopEnum itemEnum)
    {
        _curEquipLayer = null;
        if (itemEnum == ShopEnum.HEAD)
        {
            _headEquipLayer.Add(equipItem);
        }
        else if (itemEnum == ShopEnum.HAND)
        {
            _handEquipLayer.Add(equipItem);
        }
        else if (itemEnum == ShopEnum.FEET)
        {
            _footEquipLayer.Add(equipItem);
        }
        Animator anim = gameObject.GetComponentInChildren<Animator>();
        RuntimeAnimatorController controller = anim.runtimeAnimatorController;
        anim.runtimeAnimatorController = null;
        equipItem.transform.SetParent(anim.transform, false);
        anim.runtimeAnimatorController = controller;
    }

    /// <summary>
    /// With show true, every recorded part of the slot is reactivated and the list is emptied.
    /// Otherwise hideObj is deactivated and recorded, and a repeat of the same object is ignored.
    /// The final switch then applies show to whatever the list still holds: nothing after a show
    /// call, and every recorded part again after a hide call.
    /// </summary>
    private void HideModel(ShopEnum itemEnum, GameObject hideObj = null, bool show = false)
    {
        if (show)
        {
            switch (itemEnum)
            {
                case ShopEnum.HEAD:
                    foreach (GameObject tempObj in _hideHead)
                    {
                        tempObj.SetActive(show);
                    }
                    _hideHead.Clear();
                    break;
                case ShopEnum.HAND:
                    foreach (GameObject tempObj in _hideHand)
                    {
                        tempObj.SetActive(show);
                    }
                    _hideHand.Clear();
                    break;
                case ShopEnum.FEET:
                    foreach (GameObject tempObj in _hideFoot)
                    {
                        tempObj.SetActive(show);
                    }
                    _hideFoot.Clear();
                    break;
            }
        }
        else
        {
            switch (itemEnum)
            {
                case ShopEnum.HEAD:
                    if (!_hideHead.Contains(hideObj))
                    {
                        _hideHead.Add(hideObj);
                        hideObj.SetActive(show);
                    }
                    break;
                case ShopEnum.HAND:
                    if (!_hideHand.Contains(hideObj))
                    {
                        _hideHand.Add(hideObj);
                        hideObj.SetActive(show);
                    }
                    break;
                case ShopEnum.FEET:
                    if (!_hideFoot.Contains(hideObj))
                    {
                        _hideFoot.Add(hideObj);
                        hideObj.SetActive(show);
                    }
                    break;
            }
        }
        switch (itemEnum)
        {
            case ShopEnum.HEAD:
                foreach (GameObject tempObj in _hideHead)
                {
                    tempObj.SetActive(show);
                }
                break;
            case ShopEnum.HAND:
                foreach (GameObject tempObj in _hideHand)
                {
                    tempObj.SetActive(show);
                }
                break;
            case ShopEnum.FEET:
                foreach (GameObject tempObj in _hideFoot)
                {
                    tempObj.SetActive(show);
                }
                break;
        }
    }

    /// <summary>
    /// Destroys every child under the given transform, not only equipment. Destroy is deferred
    /// until the end of the frame, so childCount and the child indices stay stable while the loop
    /// runs. With the MAIN default, no stats are reset, because InitEquipInfo creates only the
    /// three slot keys.
    /// </summary>
    private void DestroyClone(Transform form, ShopEnum itemEnum = ShopEnum.MAIN)
    {
        if (form != null)
        {
            for (int i = 0; i < form.childCount; i++)
            {
                GameObject.Destroy(form.GetChild(i).gameObject);
            }
        }
        if (_equipAttributeInfos.ContainsKey(itemEnum))
        {
            _equipAttributeInfos[itemEnum].Reset();
        }
    }

    /// <summary>
    /// Destroys and forgets the skinned-layer instances of one slot, then zeroes that slot's stats.
    /// Any other ShopEnum value only reaches the stats check.
    /// </summary>
    private void DestroyLayerClone(ShopEnum itemEnum = ShopEnum.MAIN)
    {
        if (itemEnum == ShopEnum.HEAD)
        {
            int count = _headEquipLayer.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject.Destroy(_headEquipLayer[i]);
            }
            _headEquipLayer.Clear();
        }
        else if (itemEnum == ShopEnum.HAND)
        {
            int count = _handEquipLayer.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject.Destroy(_handEquipLayer[i]);
            }
            _handEquipLayer.Clear();
        }
        else if (itemEnum == ShopEnum.FEET)
        {
            int count = _footEquipLayer.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject.Destroy(_footEquipLayer[i]);
            }
            _footEquipLayer.Clear();
        }
        if (_equipAttributeInfos.ContainsKey(itemEnum))
        {
            _equipAttributeInfos[itemEnum].Reset();
        }
    }

    /// <summary>
    /// Creates exactly the HEAD, HAND and FEET entries. Equip, SetEquipInfo, ResetEquipInfo and
    /// GetEquipInfo index these keys without checking, so they depend on MRStart having run.
    /// </summary>
    void InitEquipInfo()
    {
        _equipAttributeInfos.Clear();
        EquipAttributeInfo Info_head = new EquipAttributeInfo();
        _equipAttributeInfos.Add(ShopEnum.HEAD, Info_head);
        EquipAttributeInfo Info_hand = new EquipAttributeInfo();
        _equipAttributeInfos.Add(ShopEnum.HAND, Info_hand);
        EquipAttributeInfo Info_feet = new EquipAttributeInfo();
        _equipAttributeInfos.Add(ShopEnum.FEET, Info_feet);
    }

    /// <summary>
    /// A null info zeroes the existing entry in place. Any other value replaces the entry object,
    /// so later Reset calls act on the new object.
    /// </summary>
    void SetEquipInfo(ShopEnum type, EquipAttributeInfo info = null)
    {
        if (info == null)
        {
            _equipAttributeInfos[type].Reset();
        }
        else
        {
            _equipAttributeInfos[type] = info;
        }
    }

    void ResetEquipInfo()
    {
        _equipAttributeInfos[ShopEnum.HEAD].Reset();
        _equipAttributeInfos[ShopEnum.HAND].Reset();
        _equipAttributeInfos[ShopEnum.FEET].Reset();
    }


    /// <summary>
    /// Returns a new object holding each stat summed over the three slots, with EquipInfo left
    /// null. Empty slots add zero because Reset zeroes them. Example: head LifePercent 0.05, hand 0
    /// and feet 0.10 give 0.15.
    /// </summary>
    public EquipAttributeInfo GetEquipInfo()
    {

        EquipAttributeInfo info = new EquipAttributeInfo();
        info.EquipLifePoint = _equipAttributeInfos[ShopEnum.HEAD].EquipLifePoint + _equipAttributeInfos[ShopEnum.HAND].EquipLifePoint + _equipAttributeInfos[ShopEnum.FEET].EquipLifePoint;
        info.EquipLifePercent = _equipAttributeInfos[ShopEnum.HEAD].EquipLifePercent + _equipAttributeInfos[ShopEnum.HAND].EquipLifePercent + _equipAttributeInfos[ShopEnum.FEET].EquipLifePercent;
        info.EquipStrengthPoint = _equipAttributeInfos[ShopEnum.HEAD].EquipStrengthPoint + _equipAttributeInfos[ShopEnum.HAND].EquipStrengthPoint + _equipAttributeInfos[ShopEnum.FEET].EquipStrengthPoint;
        info.EquipStrengthPercent = _equipAttributeInfos[ShopEnum.HEAD].EquipStrengthPercent + _equipAttributeInfos[ShopEnum.HAND].EquipStrengthPercent + _equipAttributeInfos[ShopEnum.FEET].EquipStrengthPercent;
        info.EquipCoinPercent = _equipAttributeInfos[ShopEnum.HEAD].EquipCoinPercent + _equipAttributeInfos[ShopEnum.HAND].EquipCoinPercent + _equipAttributeInfos[ShopEnum.FEET].EquipCoinPercent;
        info.EquipExpPercent = _equipAttributeInfos[ShopEnum.HEAD].EquipExpPercent + _equipAttributeInfos[ShopEnum.HAND].EquipExpPercent + _equipAttributeInfos[ShopEnum.FEET].EquipExpPercent;
        return info;
    }

}
