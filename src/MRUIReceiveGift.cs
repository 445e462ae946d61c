/*
 * Popup that lists friends who sent gifts, using a fixed pool of 150 rows built once in MRStart.
 * The list data comes from two sources: a basic-user-data server event supplies friend entries,
 * and pending robot gift dates from the user profile supply robot entries. SetFriendItems copies
 * this list into the rows, fetches or downloads each profile texture into a shared cache, and
 * wires each row's receive button. Clicking a robot row confirms that date and awards Friendship
 * currency through ReceiveFriend, which also refreshes the common menu. Event handlers are
 * registered at the end of MRStart and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;

//this UI handling gifts from friend-list
public class MRUIReceiveGift : MRUIPopBase
{
    /// <summary>
    /// Prefix for profile-texture cache keys; the friend's mrid is appended, so mrid 42 becomes
    /// FriendTextureStr_42.
    /// </summary>
    const string FriendTextureStr = "FriendTextureStr_";
    public GameObject FriendItem;
    public GameObject CloseButton;
    public GameObject AllReceiveButton;
    UILabel LabelFriend;
    public UITexture SpriteProfile;
    Camera _camera;

    MRUICommonMenu _uiCommonMenu;

    int _id;
    /// <summary>
    /// Row pool: index i always shows giftFriendList[i], and rows past the list's length are
    /// hidden.
    /// </summary>
    List<FriendItemInfo> friendItemInfos = new List<FriendItemInfo>();
    /// <summary>
    /// Data behind the rows; it is filled by the server handler and by robot entries, and emptied
    /// on each MREnter.
    /// </summary>
    List<GiftFriendData> giftFriendList = new List<GiftFriendData>();
    List<int> giftIDs = new List<int>();

    /// <summary>
    /// Holds references to one row's child widgets; FriendObj must be assigned before Init is
    /// called, because Init searches its children.
    /// </summary>
    public class ItemUIInfo
    {
        public GameObject FriendObj;
        public UILabel FriendName;
        public GameObject FriendProfileObj;
        public BoxCollider ProfileBoxCollider;
        public UITexture FriendProfile;
        public GameObject FriendSelect;

        public ReceiveGiftButton ReceiveButton;

        public void Init()
        {
            FriendName = MRHelper.FindInChildren(FriendObj, "Label_Friend", false).GetComponent<UILabel>();
            FriendProfileObj = MRHelper.FindInChildren(FriendObj, "Sprite_ProfileWindow", false);
            FriendProfile = MRHelper.FindInChildren(FriendObj, "Sprite_Profile", false).GetComponent<UITexture>();
            FriendSelect = MRHelper.FindInChildren(FriendObj, "Sprite_Select", true);
            ReceiveButton = new ReceiveGiftButton();
            ReceiveButton.Init(FriendObj);
        }
    }

    public class ReceiveGiftButton
    {
        public GameObject ButtonObj;
        public BoxCollider ButtonCollider;
        public bool isEffect;
        /// <summary>
        /// The button starts hidden and is shown only once its row receives data.
        /// </summary>
        public void Init(GameObject parent)
        {
            ButtonObj = MRHelper.FindInChildren(parent, "ButtonReceive", false);
            ButtonCollider = ButtonObj.GetComponent<BoxCollider>();
            ButtonObj.SetActive(false);
        }

        public void Reset()
        {
            isEffect = false;
            ButtonCollider.enabled = false;
            ButtonObj.SetActive(false);
        }

        /// <summary>
        /// Collider and visibility are always switched together, so a hidden button can never take
        /// a click.
        /// </summary>
        public void ButtonEffect(bool effect)
        {
            isEffect = effect;

            if (isEffect)
            {
                ButtonCollider.enabled = true;
                ButtonObj.SetActive(true);
            }
            else
            {
                ButtonCollider.enabled = false;
                ButtonObj.SetActive(false);
            }
        }
    }

    //To handle friend-gifts ..
    public class FriendItemInfo
    {
        public ItemUIInfo UIInfo;
        public FriendsData Data;
        public Texture Tex;
        public long Date;

        bool isEmpty;
        public bool IsEmpty { get { return isEmpty; } }

        public void Init(ItemUIInfo info, FriendsData newData = null)
        {
            UIInfo = info;
            Data = newData;
        }

        public void SetUIData()
        {
            isEmpty = false;

            UIInfo.FriendName.text = Data.nickname;

            if (UIInfo.FriendProfile != null)
            {
                UIInfo.FriendProfile.mainTexture = Tex;
            }

            UIInfo.ReceiveButton.ButtonEffect(true);
        }

        /// <summary>
        /// The click handler is removed so a hidden row cannot call OnFriendProfileClick; the
        /// nickname written here is whatever Reset left behind.
        /// </summary>
        public void SetUIDataNull()
        {
            isEmpty = true;

            UIEventListener.Get(UIInfo.ReceiveButton.ButtonObj).onClick = null;
            
            UIInfo.FriendName.text = Data.nickname;

            if (UIInfo.FriendProfile != null)
            {
                UIInfo.FriendProfile.mainTexture = null;
            }
        }

        //To load the friend's profile texture..
        public IEnumerator SetDataTexture()
        {
            // mrid and profile are captured before the download so that, once it finishes, the
            // code can tell whether the row has been reused for another friend.
            int mrid = Data.mrid;
            string profile = Data.profile;
            WWW www = new WWW(profile);
            yield return www;

            // On a download error the message is logged and nothing is cached or shown.
            if (!string.IsNullOrEmpty(www.error)) {
                Debug.Log(www.error);
            }
            else {
                Texture tex = www.texture;
                var key = FriendTextureStr + mrid;
                // The texture is cached under the friend's key only if no entry exists yet, so it
                // is never overwritten.
                if (!MRCacheManager.Instance.Exist(key)) {
                    MRCacheManager.Instance.AddTex(key, tex, 300.0f, false);
                }
                // The texture is applied to the row only if it still holds the same friend;
                // otherwise it stays in the cache for whichever row shows that friend later.
                if (Data.mrid == mrid && Data.profile == profile)
                {
                    Tex = tex;
                    if (UIInfo.FriendProfile != null)
                    {
                        UIInfo.FriendProfile.mainTexture = Tex;
                    }
                }
            }

            // Reached on both the error path and the success path, so the request is always
            // disposed.
            www.Dispose();
        }

        /// <summary>
        /// Clears the row's data and hides the selection mark, the receive button and the row
        /// itself.
        /// </summary>
        public void Reset()
        {
            Data.nickname = string.Empty;
            Data.profile = string.Empty;
            Data.mrid = 0;
            UIInfo.FriendSelect.SetActive(false);
            UIInfo.ReceiveButton.Reset();
            UIInfo.FriendObj.SetActive(false);
        }

    }

    public class GiftFriendData
    {
        public FriendsData Data;
        public long Date;
        public Texture Tex;
    }

    public override void MRStart()
    {
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        if (MRHelper.FindInChildren(this.gameObject, "Friend_Label", false) != null)
        {
            // The label is hidden at start; CheckFullEnergy shows it again when the current
            // monster's fatigue is full.
            LabelFriend = MRHelper.FindInChildren(this.gameObject, "Friend_Label", false).GetComponentInChildren<UILabel>();
            LabelFriend.gameObject.SetActive(false);
        }

        if (CloseButton != null)
        {
            UIEventListener.Get(CloseButton).onPress = ButtonClosePress;
        }
        if (AllReceiveButton != null)
        {
            UIEventListener.Get(AllReceiveButton).onClick = OnAllFriendShipClick;
        }

        // The rows must exist before RegisterEvent, because the handlers call SetFriendItems,
        // which walks friendItemInfos.
        InitFriendItems();
      
        
        base.MRStart();
        RegisterEvent();
    }

    public override void MREnter()
    {
        
        base.MREnter();
        // The list is emptied on every entry, so rows from a previous visit are not kept until new
        // data arrives.
        giftFriendList.Clear();
        CheckSendFriend();
        GetSetGiftFriendsData();
        AllReceiveButton.SetActive(true);
    }

    void GetSetGiftFriendsData() {
      
        // Robot entries are added here only when the profile has no FriendGifts; otherwise the
        // rows are filled when HandlerSendGiftFriendsData runs.
        if (Singleton<MRData>.Instance.UserProfile.FriendGifts == null)
        {
            InitRobotFriendGiftItems();
            SetFriendItems();
        }
      
    }

    public override void MRLeave()
    {
      
            base.MRLeave();
        
       
    }

    public override void MRReset()
    {
      
            base.MRReset();
       
    }

    public override void MRUpdate()
    {

         base.MRUpdate();
        
    }

    void RegisterEvent()
    {
        MREventSystem.Instance.ReceieveGiftInfoHandler += HandlerGiftFriends;
        MREventSystem.Instance.GetBasicUserDatasInfoHandler += HandlerSendGiftFriendsData;
    }

    void UnregisterEvent()
    {
        if (MREventSystem.Instance != null)
        {
            MREventSystem.Instance.ReceieveGiftInfoHandler -= HandlerGiftFriends;
            MREventSystem.Instance.GetBasicUserDatasInfoHandler -= HandlerSendGiftFriendsData;
        }
    }

    //to handle friend gifts arrived ..
    void HandlerGiftFriends(object obj, GetGiftDataArg arg)
    {
      
            if (arg.code == NetCode.RespondSuccess)
            {
                // Each pass awards giftIDs.Count * 10, so with 3 ids ReceiveFriend runs 3 times
                // with 30 each, 90 Friendship in total; an empty list awards nothing.
                for (var i = 0; i < giftIDs.Count; i++)
                {
                    ReceiveFriend(giftIDs.Count * 10);
                }
            }
            else
            {
                Debug.Log("Receive Gift Error !");
            }
      
    }

    void HandlerSendGiftFriendsData(object obj, GetBasicUserDatasArg arg)
    {
        if (arg.code == NetCode.RespondSuccess)
        {
            // Each server entry becomes a new GiftFriendData holding a copy of its fields; Date
            // keeps its default of 0, and a null userBasicDatas gives an empty list.
            List<GiftFriendData> newGiftFirendList = new List<GiftFriendData>();

            if (arg.data.userBasicDatas != null)
            {
                for (int i = 0; i < arg.data.userBasicDatas.Count; i++)
                {
                    GiftFriendData newdata = new GiftFriendData();
                    newdata.Data = new FriendsData();
                    newdata.Data.mrid = arg.data.userBasicDatas[i].mrid;
                    newdata.Data.userid = arg.data.userBasicDatas[i].userid;
                    newdata.Data.nickname = arg.data.userBasicDatas[i].nickname;
                    newdata.Data.profile = arg.data.userBasicDatas[i].profile;
                    newGiftFirendList.Add(newdata);
                }
            }

            // Order matters: InitGiftFriendList clears the list, so robot entries must be appended
            // after it and before the rows are refreshed.
            InitGiftFriendList(newGiftFirendList);
            InitRobotFriendGiftItems();
            SetFriendItems();
        }
        else
        {
            Debug.Log("Send Gift Friend Error !");
        }
    }

    //to close current popup window..
    void ButtonClosePress(GameObject obj, bool pressed)
    {
        // The three screens that show a gift notification are refreshed before this popup closes
        // and the friend popup opens again.
        if (pressCheck(obj, pressed))
        {
            //refresh game page updating-new gift friends..
            ((MRUIStage)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UIStage)]).UpdateFriendGiftNotification();
            ((MRUIStageSelection)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UIStageSlection)]).UpdateFriendGiftNotification();
            ((MRUIGameFriend)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UIGameFriend)]).UpdateFriendGiftNotification();

            _uiManager.hidePopUI(MRUIType.UIReceiveGift, 0f, false);
            _uiManager.openPopUI(MRUIType.UIGameFriend, 0f, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }

    }

    //set the gift friends shown in this UI..
    public void InitGiftFriendList(List<GiftFriendData> datas) {
        giftFriendList.Clear();
        giftFriendList.AddRange(datas);
    }

    //create 150 items in the List..
    void InitFriendItems()
    {
        // Row 0 is the FriendItem template itself, and rows 1 to 149 are clones added to this
        // grid, giving 150 rows.
        UIGrid grid = this.gameObject.GetComponentInChildren<UIGrid>();

        //First
        ItemUIInfo newItemInfo = new ItemUIInfo();
        newItemInfo.FriendObj = FriendItem;
        newItemInfo.Init();

        FriendsData data = new FriendsData();
        FriendItemInfo friendItemInfo = new FriendItemInfo();
        friendItemInfo.Init(newItemInfo, data);
        friendItemInfos.Add(friendItemInfo);

        for (int i = 1; i < 150; i++)
        {
            ItemUIInfo ItemInfo = new ItemUIInfo();
            ItemInfo.FriendObj = Instantiate(FriendItem) as GameObject;
            ItemInfo.Init();
            FriendsData friendData = new FriendsData();

            grid.AddChild(ItemInfo.FriendObj.transform);
            // Each clone takes the template's z and scale so it matches the template after being
            // added to the grid.
            ItemInfo.FriendObj.transform.localPosition = new Vector3(ItemInfo.FriendObj.transform.localPosition.x, ItemInfo.FriendObj.transform.localPosition.y, this.FriendItem.transform.localPosition.z);
            ItemInfo.FriendObj.transform.localScale = FriendItem.transform.localScale;

            FriendItemInfo friendInfo = new FriendItemInfo();
            friendInfo.Init(ItemInfo, friendData);
            friendItemInfos.Add(friendInfo);
        }
    }

    //reset list..
    void ResetFriendItems()
    {
        foreach (FriendItemInfo info in friendItemInfos)
        {
            info.Reset();
        }
    }

    //set receive-buttons with the Friend-data here..
    void SetFriendItems()
    {
        for(int i = 0; i < friendItemInfos.Count; i++)
        {
            if (giftFriendList.Count > i)
            {
                // Field values are copied into the row's own FriendsData object, so resetting a
                // row never changes the entry in giftFriendList.
                friendItemInfos[i].Data.nickname = giftFriendList[i].Data.nickname;
                friendItemInfos[i].Data.profile = giftFriendList[i].Data.profile;
                friendItemInfos[i].Data.mrid = giftFriendList[i].Data.mrid;
                friendItemInfos[i].Data.userid = giftFriendList[i].Data.userid;
                friendItemInfos[i].Date = giftFriendList[i].Date;
                var key = FriendTextureStr + friendItemInfos[i].Data.mrid;
                // A cached texture is used directly; otherwise a download starts as a coroutine on
                // the UI manager, and SetUIData runs at once with the row's current Tex until the
                // download finishes.
                if (MRCacheManager.Instance.Exist(key))
                {
                    friendItemInfos[i].Tex = MRCacheManager.Instance.GetTextureByKey(FriendTextureStr + friendItemInfos[i].Data.mrid);
                }
                else
                {
                    _uiManager.StartCoroutine(friendItemInfos[i].SetDataTexture());
                }
                friendItemInfos[i].SetUIData();
                UIEventListener.Get(friendItemInfos[i].UIInfo.ReceiveButton.ButtonObj).onClick = OnFriendProfileClick;
                friendItemInfos[i].UIInfo.FriendObj.SetActive(true);
            }
            else
            {
                // Reset runs before SetUIDataNull, so the hidden row is left with an empty
                // nickname and no texture.
                friendItemInfos[i].Reset();
                friendItemInfos[i].SetUIDataNull();
            }
        }
        
    }

    //add a robot friend gift for each pending receive date..
    void InitRobotFriendGiftItems() {
        // The profile's pending robot dates are checked before they are read. Each non-zero date
        // becomes one entry: dates [0, a, b] give two robot entries.
        Singleton<MRData>.Instance.UserProfile.CheckConfirmReceiveRobotDate();
        var tempGiftFriendList = new List<GiftFriendData>();
        for(var i = 0; i < Singleton<MRData>.Instance.UserProfile.GetConfirmReceiveRobotDate.Count; i++) {
            var tempDate = Singleton<MRData>.Instance.UserProfile.GetConfirmReceiveRobotDate[i];
            if(tempDate != 0) {
                var tempGiftFriendData = new GiftFriendData();
                var info = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0);
                // Every robot entry uses robot 0's name and picture and mrid 0, which
                // OnFriendProfileClick uses to recognise a robot gift.
                tempGiftFriendData.Data = new FriendsData {
                    mrid = 0,
                    nickname = info.RobotName,
                    profile = info.RobotProfile
                };
                tempGiftFriendData.Date = tempDate;
                tempGiftFriendList.Add(tempGiftFriendData);
            }
        }

        // Entries are appended without clearing, so callers empty the list first (MREnter does
        // this, and so does InitGiftFriendList).
        giftFriendList.AddRange(tempGiftFriendList);
    }

    //received a particular Friend from the List ..
    public void OnFriendProfileClick(GameObject obj)
    {
        if(!CheckSendFriend()) {
            // The clicked row is found by comparing its receive-button object with obj, and the
            // search stops at the first match.
            for (int i = 0; i < friendItemInfos.Count; i++)
            {
                if (friendItemInfos[i].UIInfo.ReceiveButton.ButtonObj == obj)
                {
                    friendItemInfos[i].UIInfo.ReceiveButton.ButtonEffect(false);

                    // A row with mrid 0 or no userid counts as a robot gift: its date is confirmed
                    // in the profile, and 10 Friendship is awarded.
                    if (friendItemInfos[i].Data.mrid == 0 || friendItemInfos[i].Data.userid == null)
                    {
                        Singleton<MRData>.Instance.UserProfile.SetConfirmReceiveRobotDate(friendItemInfos[i].Date);
                        ReceiveFriend(10);
                    }

                    break;
                }
            }
        }
        

        // The click sound plays whether or not a row was handled.
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }

    public void OnAllFriendGiftClick(GameObject obj)
    {
       
    }

    //receive Friend from the List..
    public void OnAllFriendShipClick(GameObject obj)
    {
     
    }

    //get Fatigue-Energy as the a friend-sent gift..
    void ReceiveEnergy(int count) {
        // Each of the count passes restores fatigue only while the current monster is not yet
        // full, then the profile is saved once and the full-energy label is updated.
        for (int i = 0; i < count; i++) {
            if (!Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.IsFatigueFull) {
                Singleton<MRData>.Instance.UserProfile.RecoverFatigueByGold(0);
            }
        }

        Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();
        CheckFullEnergy();
    }

    //show the label while fatigue-energy is full..
    bool CheckFullEnergy() {
     
            // Shows LabelFriend while fatigue is full and hides it otherwise, changing it only
            // when its state differs; the return value reports whether fatigue is full.
            if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.IsFatigueFull)
            {
                if (LabelFriend.gameObject.activeSelf == false)
                {
                    LabelFriend.gameObject.SetActive(true);
                }
                
                return true;
            }
            else
            {
                if (LabelFriend.gameObject.activeSelf == true)
                {
                    LabelFriend.gameObject.SetActive(false);
                }
              
                return false;
            }



        
    }

    
    bool CheckSendFriend() {
        
            return true;
        
    }
    
    void ReceiveFriend(int count) {
        // Adds count Friendship currency, caches the common menu on first use, and refreshes its
        // user display so the new balance shows.
        Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Friendship, count, string.Empty);

        if (_uiCommonMenu == null)
        {
            _uiCommonMenu = (MRUICommonMenu)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UICommonMenu)];
        }

        _uiCommonMenu.RefreshUserInfo();
        
    }

    void OnDestroy()
    {
        // Removes the handlers added in RegisterEvent; the null check there covers an event system
        // that is already gone.
        UnregisterEvent();
    }

}
