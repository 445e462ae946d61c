/*
 * Runs a pop-up mailbox with two tabs. One tab lists gifts sent by friends, which award friendship
 * currency when claimed; the other lists incoming friend requests, which can be accepted or
 * declined. MRStart builds a fixed pool of 150 row objects once and wires the buttons. MREnter
 * resets the rows, drops gifts three or more days old, and asks the server for basic user data
 * about the gift senders. The reply arrives in HandlerSendGiftFriendsData, which uses requestType
 * to tell which tab it belongs to, fills giftFriendList and copies it into the pooled rows. Claims
 * and accepts go out through NetRequestManager, and HandlerGiftFriends and HandlerAddFriends
 * update the shared MRData user profile when the server answers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;

public class MRUIMailBox : MRUIPopBase
{
    /// <summary>
    /// Prefix of the texture cache key, followed by the friend's mrid, so a friend with mrid 42 is
    /// cached under this prefix plus "42". SetFriendItems, SetFriendRequestItems and SetDataTexture
    /// all build the same key, so a texture downloaded once is found again on the next fill.
    /// </summary>
    private const string FriendTextureStr = "FriendTextureStr_";

    /// <summary>
    /// Template row. If it is left null in the inspector, MRStart finds the child named "Friend"
    /// under "Grid". It becomes slot 0 of the row pool and the source that the other 149 rows are
    /// cloned from.
    /// </summary>
    public GameObject FriendItem=null;
    public GameObject CloseButton;
    public GameObject AllReceiveButton;
    /// <summary>
    /// Set by MREnter and cleared at the end of SetFriendItems or SetFriendRequestItems. Every row
    /// click handler and the accept-all handler return at once while it is true, so nothing can be
    /// claimed or answered until a fill has finished.
    /// </summary>
    bool isLoading;
    public GameObject LoadingObj;
    public GameObject FriendRequestButton;
    public GameObject GiftBagButton;

    private GameObject friendAddObj;
    private GameObject giftAddObj;
    private GameObject friendSelectObj;
    private GameObject giftSelectObj;
    private ParticleSystem friendSelectParticle;
    private ParticleSystem giftSelectParticle;

    public enum RequestType
    {
        ReceiveGift,
        FriendRequest,
    }

    /// <summary>
    /// Current tab: true for gifts, false for friend requests. InitStartShow and the two tab
    /// buttons set it.
    /// </summary>
    private bool isGift = true;
    /// <summary>
    /// Tab that the pending GetBasicUserData call was made for. The shared reply handler reads it
    /// to decide how to build rows, so it is set before each request goes out.
    /// </summary>
    private RequestType requestType;
    private UILabel LabelFriend;
    /// <summary>
    /// Distinct sender mrids taken from the profile's FriendGifts, so that GetBasicUserData asks
    /// about each sender only once even when one friend sent several gifts.
    /// </summary>
    private List<int> friendGiftsIDs = new List<int>();
    private Camera _camera;
    private MRUICommonMenu _uiCommonMenu;


    /// <summary>
    /// Fixed pool of 150 rows created in InitFriendItems. Rows are refilled in place and are not
    /// added or removed later, so index i always refers to the same scene object.
    /// </summary>
    List<FriendItemInfo> friendItemInfos = new List<FriendItemInfo>();
    /// <summary>
    /// Entries for the current tab, in display order. Entry i is copied into friendItemInfos[i];
    /// entries past the pool size are not shown.
    /// </summary>
    List<GiftFriendData> giftFriendList = new List<GiftFriendData>();
    /// <summary>
    /// Reusable buffer of gifts passed to ReceieveGift. It is cleared before each single or bulk
    /// claim.
    /// </summary>
    List<MRGiftData> giftIDs = new List<MRGiftData>();

    /// <summary>
    /// Cached references to one row's child widgets, found by child name under FriendObj.
    /// </summary>
    public class ItemUIInfo
    {
        public GameObject FriendObj;
        public UILabel FriendName;
        public GameObject FriendProfileObj;
        public BoxCollider ProfileBoxCollider;
        public UITexture FriendProfile;
        public GameObject FriendSelect;
        public UILabel PlayerLevel;
        public ReceiveGiftButton ReceiveButton;

        /// <summary>
        /// FriendObj must be assigned before this call, since every lookup starts from it. The
        /// row's button groups are built from the same object.
        /// </summary>
        public void Init()
        {
            FriendName = MRHelper.FindInChildren(FriendObj, "Label_FriendName").GetComponent<UILabel>();
            FriendProfileObj = MRHelper.FindInChildren(FriendObj, "Sprite_ProfileWindow");
            FriendProfile = MRHelper.FindInChildren(FriendObj, "Sprite_Profile").GetComponent<UITexture>();
            FriendSelect = MRHelper.FindInChildren(FriendObj, "Sprite_Select", true);
            PlayerLevel = MRHelper.FindInChildren(FriendObj, "Label_PlayerLevel").GetComponent<UILabel>();
            ReceiveButton = new ReceiveGiftButton();
            ReceiveButton.Init(FriendObj);
        }
    }

    /// <summary>
    /// The two button groups inside a row: accept and decline for friend requests, and a single
    /// accept plus a point badge for gifts. ButtonEffect shows one group at a time.
    /// </summary>
    public class ReceiveGiftButton
    {
        public GameObject FriendRequestObj;
        public GameObject ButtonAcceptObj;
        public GameObject ButtonDeclineObj;
        public BoxCollider ButtonAcceptCollider;
        public BoxCollider ButtonDeclineCollider;
        public GameObject GiftBagObj;
        public GameObject GiftAcceptObj;
        public GameObject GiftPointObj;
        public BoxCollider GiftAcceptCollider;
        public UILabel LabelActiveLast;

        /// <summary>
        /// Finds both groups under the row and starts with every button, the badge and both groups
        /// hidden. The badge label is set to 10, the same friendship amount that
        /// HandlerGiftFriends, OnFriendProfileClick and OnAllFriendShipClick award per gift.
        /// </summary>
        public void Init(GameObject parent)
        {
            FriendRequestObj = MRHelper.FindInChildren(parent, "FriendRequest");
            this.LabelActiveLast = MRHelper.FindInChildren(parent, "Label_ActiveLast", true).GetComponent<UILabel>();
            ButtonAcceptObj = MRHelper.FindInChildren(FriendRequestObj, "ButtonAccept");
            ButtonAcceptCollider = ButtonAcceptObj.GetComponent<BoxCollider>();
            ButtonAcceptObj.SetActive(false);
            ButtonDeclineObj = MRHelper.FindInChildren(FriendRequestObj, "ButtonDecline");
            ButtonDeclineCollider = ButtonDeclineObj.GetComponent<BoxCollider>();
            ButtonDeclineObj.SetActive(false);
            FriendRequestObj.SetActive(false);

            GiftBagObj = MRHelper.FindInChildren(parent, "GiftBag");
            GiftAcceptObj = MRHelper.FindInChildren(GiftBagObj, "ButtonAccept");
            GiftAcceptCollider = GiftAcceptObj.GetComponent<BoxCollider>();
            GiftAcceptObj.SetActive(false);
            GiftPointObj = MRHelper.FindInChildren(GiftBagObj, "Sprite_FriendPoint");
            GiftPointObj.GetComponentInChildren<UILabel>(true).text = 10.ToString();
            GiftPointObj.SetActive(false);
            GiftBagObj.SetActive(false);
        }

        /// <summary>
        /// Hides and disables the buttons and the badge, and hides the last-active label. The two
        /// group objects are left as they are; ButtonEffect shows the right group again when the
        /// row is filled.
        /// </summary>
        public void Reset()
        {
            ButtonAcceptCollider.enabled = false;
            ButtonAcceptObj.SetActive(false);
            ButtonDeclineCollider.enabled = false;
            ButtonDeclineObj.SetActive(false);
            GiftPointObj.SetActive(false);
            GiftAcceptCollider.enabled = false;
            GiftAcceptObj.SetActive(false);
            LabelActiveLast.gameObject.SetActive(false);
        }

        /// <summary>
        /// isGift picks which group to show and hides the other; effect decides whether that
        /// group's buttons are visible and clickable. Colliders are toggled together with the
        /// objects, so hidden buttons cannot take clicks. The click handlers call this with effect
        /// false right after a claim or an answer, so a row cannot be used twice. The last-active
        /// label shows only with the gift group, and SetUIData checks it to decide whether to
        /// compute the day text.
        /// </summary>
        public void ButtonEffect(bool effect, bool isGift = true)
        {
            if (isGift)
            {
                GiftBagObj.SetActive(true);
                FriendRequestObj.SetActive(false);
                LabelActiveLast.gameObject.SetActive(true);
                if (effect)
                {
                    GiftAcceptCollider.enabled = true;
                    GiftAcceptObj.SetActive(true);
                    GiftPointObj.SetActive(true);
                }
                else
                {
                    GiftAcceptCollider.enabled = false;
                    GiftAcceptObj.SetActive(false);
                    GiftPointObj.SetActive(false);
                }
            }
            else
            {
                FriendRequestObj.SetActive(true);
                GiftBagObj.SetActive(false);
                LabelActiveLast.gameObject.SetActive(false);
                if (effect)
                {
                    ButtonAcceptCollider.enabled = true;
                    ButtonAcceptObj.SetActive(true);
                    ButtonDeclineCollider.enabled = true;
                    ButtonDeclineObj.SetActive(true);
                }
                else
                {
                    ButtonAcceptCollider.enabled = false;
                    ButtonAcceptObj.SetActive(false);
                    ButtonDeclineCollider.enabled = false;
                    ButtonDeclineObj.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Runtime state of one pooled row: its widgets, the friend data shown in it and, on the gift
    /// tab, the gift it claims.
    /// </summary>
    public class FriendItemInfo
    {
        public ItemUIInfo UIInfo;
        public FriendsData Data;
        public MRGiftData GiftData;
        public Texture Tex;
        /// <summary>
        /// Read as the gift time when a row whose mrid is 0 is claimed; it is passed to
        /// SetConfirmReceiveRobotDate.
        /// </summary>
        public long Date;
        /// <summary>
        /// Set by SetUIData and SetUIDataNull. OnAllFriendShipClick skips rows where it is true.
        /// </summary>
        bool isEmpty;

        public FriendItemInfo()
        {

        }

        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
        }

        /// <summary>
        /// Data is kept by reference. Each row gets its own FriendsData in InitFriendItems, and
        /// later fills overwrite its fields instead of replacing it.
        /// </summary>
        public void Init(ItemUIInfo info, FriendsData newData = null)
        {
            UIInfo = info;
            Data = newData;
        }

        /// <summary>
        /// Data must be set. On the gift tab GiftData must also be set, because its date is read
        /// for the last-active text. The text is robot 0's LoginOneDay when the gift is from today;
        /// otherwise it is the day count followed by LoginDay.
        /// </summary>
        public void SetUIData(bool isGift = true)
        {
            isEmpty = false;
            UIInfo.FriendName.text = Data.nickname;
            UIInfo.FriendProfile.mainTexture = Tex;
            if(Data.gamedata!=null)
                UIInfo.PlayerLevel.text = Data.gamedata.userlevel.ToString();

            UIInfo.ReceiveButton.ButtonEffect(true, isGift);
            if (UIInfo.ReceiveButton.LabelActiveLast.gameObject.activeSelf)
            {
                var read = MRGameUtility.GetFromUTCTime(GiftData.date);
                var now = UnbiasedTime.Instance.Now();
                // Day difference counts each year as 365 days. For example, a gift read on day 365
                // of one year and shown on day 2 of the next gives 1 * 365 + (2 - 365) = 2.
                int diff_day = (now.Year - read.Year) * 365 + (now.DayOfYear - read.DayOfYear);
                if (diff_day == 0)
                    UIInfo.ReceiveButton.LabelActiveLast.text = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0).LoginOneDay;
                else
                    UIInfo.ReceiveButton.LabelActiveLast.text = diff_day.ToString() + RobotFriendInfoMgr.GetInstance().GetRobotInfo(0).LoginDay;
            }
        }

        /// <summary>
        /// Marks the row empty, removes the click target of the request accept button and drops the
        /// gift and the texture. In both fill loops Reset runs first, so the name copied here is
        /// already empty.
        /// </summary>
        public void SetUIDataNull()
        {
            isEmpty = true;
            UIEventListener.Get(UIInfo.ReceiveButton.ButtonAcceptObj).onClick = null;
            UIInfo.FriendName.text = Data.nickname;
            UIInfo.FriendProfile.mainTexture = null;
            GiftData = null;
        }

        /// <summary>
        /// Coroutine that downloads the friend's picture. The mrid and profile are captured before
        /// the wait because the pooled row can be refilled while the download is pending. The
        /// texture is cached under the friend's key in either case, but it is applied to the row
        /// only if the row still shows the same friend. On error the message is only logged and the
        /// row keeps its current texture.
        /// </summary>
        public IEnumerator SetDataTexture()
        {
            int mrid = Data.mrid;
            string profile = Data.profile;
            WWW www = new WWW(profile);

            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
            }
            else
            {
                Texture tex = www.texture;
                MRCacheManager.Instance.AddTex(FriendTextureStr + mrid.ToString(), tex, 300f, false);
                if (Data.mrid == mrid && Data.profile == profile)
                {
                    Tex = tex;
                    UIInfo.FriendProfile.mainTexture = Tex;
                }
            }
            // Releases the request on both the success and the error path.
            www.Dispose();
        }

        /// <summary>
        /// Clears the identity fields in place and hides the row together with its select marker
        /// and buttons; gamedata and Tex are left as they are.
        /// </summary>
        public void Reset()
        {
            Data.nickname = string.Empty;
            Data.profile = string.Empty;
            Data.mrid = 0;
            Data.userid = null;
            GiftData = null;
            UIInfo.FriendSelect.SetActive(false);
            UIInfo.ReceiveButton.Reset();
            UIInfo.FriendObj.SetActive(false);
        }
    }

    /// <summary>
    /// One entry of giftFriendList: a copy of the sender's data, the gift and the gift time.
    /// </summary>
    public class GiftFriendData
    {
        public FriendsData Data;
        public MRGiftData GiftData;
        public long Date;
        public Texture Tex;
    }

    /// <summary>
    /// One-time setup. Widgets are looked up by child name, the button handlers are wired, and then
    /// the row pool is built. Each lookup for an optional button is guarded; the selection effects
    /// are fetched only when their button exists.
    /// </summary>
    public override void MRStart()
    {
        if (FriendItem == null)
        {
            // Nested lookup: first the "Grid" child of the popup, then "Friend" inside it.
            FriendItem = MRHelper.FindInChildren(MRHelper.FindInChildren(base.gameObject, "Grid"), "Friend");
        }
        LoadingObj = MRHelper.FindInChildren(base.gameObject, "Connecting");
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        // LabelFriend is optional here. CheckFullEnergy toggles it.
        if (MRHelper.FindInChildren(base.gameObject, "Friend_Label") != null)
        {
            LabelFriend = MRHelper.FindInChildren(base.gameObject, "Friend_Label").GetComponentInChildren<UILabel>();
            LabelFriend.gameObject.SetActive(false);
        }
        if (CloseButton != null)
            UIEventListener.Get(CloseButton).onPress = ButtonClosePress;
        AllReceiveButton = MRHelper.FindInChildren(base.gameObject, "ButtonAcceptAll");
        if (AllReceiveButton != null)
            UIEventListener.Get(AllReceiveButton).onClick = OnAllFriendShipClick;

        FriendRequestButton = MRHelper.FindInChildren(base.gameObject, "ButtonFriendInvite");
        if (FriendRequestButton != null)
        {
            friendAddObj = MRHelper.FindInChildren(FriendRequestButton, "GUI_Add");
            friendSelectObj = MRHelper.FindInChildren(FriendRequestButton, "PFX_Selected ", true);
            friendSelectParticle = friendSelectObj.GetComponent<ParticleSystem>();
            UIEventListener.Get(FriendRequestButton).onPress = ButtonFriendRequestPress;
        }

        GiftBagButton = MRHelper.FindInChildren(base.gameObject, "ButtonGiftBag");
        if (GiftBagButton != null)
        {
            giftAddObj = MRHelper.FindInChildren(GiftBagButton, "GUI_Add");
            giftSelectObj = MRHelper.FindInChildren(GiftBagButton, "PFX_Selected ", true);
            giftSelectParticle = giftSelectObj.GetComponent<ParticleSystem>();
            UIEventListener.Get(GiftBagButton).onPress = ButtonGiftBagPress;
        }

        // The pool is built before base.MRStart and before the handlers are registered, so a
        // user-data reply always finds all 150 rows in place.
        InitFriendItems();
        base.MRStart();
        RegisterEvent();
    }

    /// <summary>
    /// Runs each time the popup opens. Rows are reset first so nothing stale shows. Expired gifts
    /// are dropped before the sender IDs are collected, so their senders are not requested. Loading
    /// is set before the request goes out, so rows cannot be clicked until the reply has filled
    /// them.
    /// </summary>
    public override void MREnter()
    {
        base.MREnter();
        ResetFriendItems();
        CheckGiftOutOfDate();
        ResetFriendGiftsIDs();
        CheckLoading(true);
        InitStartShow();
    }
    #region Loading
    /// <summary>
    /// Sets the flag even when there is no LoadingObj; the object only mirrors the flag.
    /// </summary>
    private void CheckLoading(bool il = true)
    {
        isLoading = il;
        if (LoadingObj != null)
        {
            if (isLoading)
                LoadingObj.SetActive(true);
            else
                LoadingObj.SetActive(false);
        }
    }
    #endregion

    #region Init
    /// <summary>
    /// Always opens on the gift tab and refreshes both tab badges from the profile.
    /// SetFriendGiftsIDs must run before GetSetGiftFriendsData, which sends friendGiftsIDs to the
    /// server.
    /// </summary>
    private void InitStartShow()
    {
        isGift = true;
        ButtonSelectEffect(true);
        CheckGiftAvailable();
        CheckFriendRequestAvailable();
        SetFriendGiftsIDs();
        GetSetGiftFriendsData();
    }

    /// <summary>
    /// The parameter hides the field of the same name. The selected tab's highlight particle plays
    /// and the other stops. The accept-all button is shown only on the gift tab, which also brings
    /// it back after OnAllFriendShipClick has hidden it.
    /// </summary>
    private void ButtonSelectEffect(bool isGift)
    {
        if (isGift)
        {
            giftSelectObj.SetActive(true);
            giftSelectParticle.Play();
            friendSelectParticle.Stop();
            friendSelectObj.SetActive(false);
            AllReceiveButton.SetActive(true);
        }
        else
        {
            friendSelectObj.SetActive(true);
            friendSelectParticle.Play();
            giftSelectParticle.Stop();
            giftSelectObj.SetActive(false);
            AllReceiveButton.SetActive(false);
        }
    }

    /// <summary>
    /// For example, gifts from mrid 7, 7 and 9 give [7, 9]. When FriendGifts is null the list stays
    /// empty.
    /// </summary>
    private void SetFriendGiftsIDs()
    {
        friendGiftsIDs.Clear();
        List<MRGiftData> gifts = MRData.Instance.UserProfile.FriendGifts;
        if (gifts != null)
        {
            for (int i = 0; i < gifts.Count; i++)
            {
                if (!friendGiftsIDs.Contains(gifts[i].mrid))
                    friendGiftsIDs.Add(gifts[i].mrid);
            }
        }
    }

    private void ResetFriendGiftsIDs()
    {
        friendGiftsIDs.Clear();
    }

    /// <summary>
    /// When FriendGifts is null no request is sent. SetFriendItems runs at once on the emptied
    /// list, so every row is cleared and loading ends. A list that exists but is empty still sends
    /// a request.
    /// </summary>
    private void GetSetGiftFriendsData()
    {
        requestType = RequestType.ReceiveGift;
        giftFriendList.Clear();
        if (MRData.Instance.UserProfile.FriendGifts != null)
        {
            NetRequestManager.Instance.GetBasicUserData(friendGiftsIDs);
        }
        else
            SetFriendItems();
    }

    /// <summary>
    /// The whole FriendsRequest list is sent as the ID list. When it is null, SetFriendRequestItems
    /// clears all rows at once.
    /// </summary>
    private void GetFriendRequestData()
    {
        requestType = RequestType.FriendRequest;
        giftFriendList.Clear();
        if (MRData.Instance.UserProfile.FriendsRequest != null)
        {
            NetRequestManager.Instance.GetBasicUserData(MRData.Instance.UserProfile.FriendsRequest);
        }
        else
            SetFriendRequestItems();
    }
    #endregion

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

    /// <summary>
    /// Called once from MRStart and undone in OnDestroy, so each handler is attached once for this
    /// object's life.
    /// </summary>
    private void RegisterEvent()
    {
        MREventSystem.Instance.ReceieveGiftInfoHandler += HandlerGiftFriends;
        MREventSystem.Instance.GetBasicUserDatasInfoHandler += HandlerSendGiftFriendsData;
        MREventSystem.Instance.AddFriendDataHandler += HandlerAddFriends;
    }

    private void UnregisterEvent()
    {
        if (MREventSystem.Instance != null)
        {
            MREventSystem.Instance.ReceieveGiftInfoHandler -= HandlerGiftFriends;
            MREventSystem.Instance.GetBasicUserDatasInfoHandler -= HandlerSendGiftFriendsData;
            MREventSystem.Instance.AddFriendDataHandler -= HandlerAddFriends;
        }
    }

    /// <summary>
    /// Reply to AddFriend. On success the friend is added to FriendList without duplicates, the
    /// request is removed from FriendsRequest, and the game-friend screen is refreshed through the
    /// UIs array. This reply is not filtered by which UI is active.
    /// </summary>
    private void HandlerAddFriends(object obj, AddFriendResultArg arg)
    {
        if (arg.code == NetCode.RespondSuccess)
        {
            Debug.Log("friend id" + arg.data.mrid.ToString());
            if (!MRData.Instance.UserProfile.FriendList.Contains(arg.data.mrid))
            {
                MRData.Instance.UserProfile.FriendList.Add(arg.data.mrid);
            }
            if (MRData.Instance.UserProfile.FriendsRequest.Contains(arg.data.mrid))
            {
                MRData.Instance.UserProfile.FriendsRequest.Remove(arg.data.mrid);
            }
            (_uiManager.UIs[(int)MRUIType.UIGameFriend] as MRUIGameFriend).RefreshGameFriendShow();
            Debug.Log("Accept Friend Success");
            for (int i = 0; i < MRData.Instance.UserProfile.FriendList.Count; i++)
            {
                Debug.Log("Accept Friend ID : " + MRData.Instance.UserProfile.FriendList[i]);
            }
        }
        else
        {
            Debug.Log("Accept Friend Fail");
        }
    }

    /// <summary>
    /// Reply to ReceieveGift. Each returned gift is matched to the profile's own object by date and
    /// mrid, duplicates are removed, and the matches are taken out of FriendGifts. The reward is 10
    /// per gift, so three matched gifts give 30 friendship. Returned gifts with no match earn
    /// nothing.
    /// </summary>
    private void HandlerGiftFriends(object obj, GetGiftDataArg arg)
    {
        if (arg.code == NetCode.RespondSuccess)
        {
            List<MRGiftData> listGifts = new List<MRGiftData>();
            for (int i = 0; i < arg.data.gifts.Count; i++)
            {
                MRGiftData gift = GetFriendGiftIndex(arg.data.gifts[i]);
                if (gift != null && !listGifts.Contains(gift))
                    listGifts.Add(gift);

            }
            for (int i = 0; i < listGifts.Count; i++)
            {
                MRData.Instance.UserProfile.FriendGifts.Remove(listGifts[i]);
            }
            if (listGifts.Count > 0)
            {
                ReceiveFriend(listGifts.Count * 10);
            }
            (_uiManager.UIs[(int)MRUIType.UIGameFriend] as MRUIGameFriend).RefreshFriendPoint();
        }
        else
        {
            Debug.Log("Receive Gift Error !");
        }
    }

    /// <summary>
    /// Linear search for the first stored gift with the same date and mrid; null when none matches.
    /// It returns the stored object so that List.Remove by reference works on it.
    /// </summary>
    private MRGiftData GetFriendGiftIndex(MRGiftData data)
    {
        for (int i = 0; i < MRData.Instance.UserProfile.FriendGifts.Count; i++)
        {
            if (MRData.Instance.UserProfile.FriendGifts[i].date == data.date&&MRData.Instance.UserProfile.FriendGifts[i].mrid==data.mrid)
                return MRData.Instance.UserProfile.FriendGifts[i];
        }
        return null;
    }

    /// <summary>
    /// Shared reply for GetBasicUserData. It is ignored unless this popup is the active UI, and
    /// requestType decides which tab's rows are built. An error reply is only logged.
    /// </summary>
    private void HandlerSendGiftFriendsData(object obj, GetBasicUserDatasArg arg)
    {
        if (UIManager.Instance.CurrentActiveUI != this)
        {
            return;
        }
        else
        {
            if (arg.code == NetCode.RespondSuccess)
            {
                if (requestType == RequestType.FriendRequest)
                {
                    // Request rows carry no GiftData; only the sender's data is copied.
                    List<GiftFriendData> friendDatas = new List<GiftFriendData>();

                    if (arg.data.userBasicDatas != null)
                    {
                        for (int i = 0; i < arg.data.userBasicDatas.Count; i++)
                        {
                            GiftFriendData friendData = new GiftFriendData();
                            friendData.Data = new FriendsData();
                            friendData.Data.mrid = arg.data.userBasicDatas[i].mrid;
                            friendData.Data.userid = arg.data.userBasicDatas[i].userid;
                            friendData.Data.nickname = arg.data.userBasicDatas[i].nickname;
                            friendData.Data.profile = arg.data.userBasicDatas[i].profile;
                            friendData.Data.gamedata = arg.data.userBasicDatas[i].gamedata;
                            friendDatas.Add(friendData);
                        }
                    }
                    InitGiftFriendList(friendDatas);
                    SetFriendRequestItems();
                }
                else if (requestType == RequestType.ReceiveGift)
                {
                    if (arg.data.userBasicDatas != null)
                    {
                        List<FriendsData> datas = new List<FriendsData>();
                        int j;
                        FriendsData data;
                        for (j = 0; j < arg.data.userBasicDatas.Count; j++)
                        {
                            data = new FriendsData();
                            data.mrid = arg.data.userBasicDatas[j].mrid;
                            data.userid = arg.data.userBasicDatas[j].userid;
                            data.nickname = arg.data.userBasicDatas[j].nickname;
                            data.profile = arg.data.userBasicDatas[j].profile;
                            data.gamedata = arg.data.userBasicDatas[j].gamedata;
                            datas.Add(data);
                        }
                        // Rows are built by walking the gifts, not the returned users, so their
                        // order and count follow FriendGifts. A friend with two gifts gets two
                        // rows, each with its own GiftData and Date. A gift whose sender is
                        // missing from the reply is dropped.
                        List<MRGiftData> GiftDatas = MRData.Instance.UserProfile.FriendGifts;
                        List<GiftFriendData> friendGiftDatas = new List<GiftFriendData>();
                        for (int i = 0; i < GiftDatas.Count; i++)
                        {
                            FriendsData temp = GetGiftDataByID(datas, GiftDatas[i].mrid);
                            if (temp != null)
                            {
                                GiftFriendData friendGiftData = new GiftFriendData();
                                friendGiftData.Data = new FriendsData();
                                friendGiftData.Data.mrid = temp.mrid;
                                friendGiftData.Data.userid = temp.userid;
                                friendGiftData.Data.nickname = temp.nickname;
                                friendGiftData.Data.profile = temp.profile;
                                friendGiftData.Data.gamedata = temp.gamedata;
                                friendGiftData.GiftData = GiftDatas[i];
                                friendGiftData.Date = GiftDatas[i].date;
                                friendGiftDatas.Add(friendGiftData);
                            }
                        }
                        InitGiftFriendList(friendGiftDatas);
                        SetFriendItems();
                    }
                    else
                    {
                        // A reply without user data still clears every row and ends loading.
                        InitGiftFriendList(new List<GiftFriendData>());
                        SetFriendItems();
                    }
                }
            }
            else
            {
                Debug.Log("Send Gift Friend Error !");
            }
        }
    }

    /// <summary>
    /// Linear search by mrid. When nothing matches it logs and returns null, and the caller skips
    /// that gift.
    /// </summary>
    private FriendsData GetGiftDataByID(List<FriendsData> datas,int id)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].mrid==id)
            {
                return datas[i];
            }
        }
        Debug.Log("Get Gift Data By ID Error !");
        return null;
    }

    /// <summary>
    /// When pressCheck accepts the press, this popup is hidden, the game-friend popup is opened and
    /// the UI sound plays.
    /// </summary>
    private void ButtonClosePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIMailBox, 0f, false);
            _uiManager.openPopUI(MRUIType.UIGameFriend, 0f, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Switches to the request tab and fetches the request senders. The reply arrives in
    /// HandlerSendGiftFriendsData.
    /// </summary>
    private void ButtonFriendRequestPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            isGift = false;
            ButtonSelectEffect(isGift);
            GetFriendRequestData();
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Switches back to the gift tab and fetches the gift senders again from the current
    /// friendGiftsIDs.
    /// </summary>
    private void ButtonGiftBagPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            isGift = true;
            ButtonSelectEffect(isGift);
            GetSetGiftFriendsData();
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }

    }

    /// <summary>
    /// Replaces the contents with the given entries; the entries themselves are shared, not copied.
    /// </summary>
    public void InitGiftFriendList(List<GiftFriendData> datas)
    {
        giftFriendList.Clear();
        giftFriendList.AddRange(datas);
    }

    /// <summary>
    /// Pool size is the template plus 149 clones, 150 rows in all. Each clone is parented under the
    /// grid and then given the template's z and scale, so every row sits on the template's depth
    /// and size.
    /// </summary>
    private void InitFriendItems()
    {
        UIGrid grid = base.gameObject.GetComponentInChildren<UIGrid>();

        ItemUIInfo newUIInfo = new ItemUIInfo();
        newUIInfo.FriendObj = FriendItem;
        newUIInfo.Init();
        FriendsData newData = new FriendsData();
        FriendItemInfo newItemData = new FriendItemInfo();
        newItemData.Init(newUIInfo, newData);
        friendItemInfos.Add(newItemData);

        for (int i = 1; i < 150; i++)
        {
            ItemUIInfo uiInfo = new ItemUIInfo();
            uiInfo.FriendObj = GameObject.Instantiate(FriendItem) as GameObject;
            uiInfo.Init();
            FriendsData data = new FriendsData();
            grid.AddChild(uiInfo.FriendObj.transform);
            uiInfo.FriendObj.transform.localPosition = new Vector3(uiInfo.FriendObj.transform.localPosition.x, uiInfo.FriendObj.transform.localPosition.y, FriendItem.transform.localPosition.z);
            uiInfo.FriendObj.transform.localScale = FriendItem.transform.localScale;
            FriendItemInfo itemData = new FriendItemInfo();
            itemData.Init(uiInfo, data);
            friendItemInfos.Add(itemData);
        }
    }

    /// <summary>
    /// Hides every row and clears its data before a new fill.
    /// </summary>
    private void ResetFriendItems()
    {
        foreach (FriendItemInfo itemInfo in friendItemInfos)
        {
            itemInfo.Reset();
        }
    }

    /// <summary>
    /// Fills row i from giftFriendList[i] and empties the rest. For example, three entries fill
    /// rows 0 to 2 and reset rows 3 to 149. A texture missing from the cache starts a download
    /// coroutine on _uiManager; SetUIData runs right away, so the picture appears only when the
    /// download finishes. The gift accept button is pointed at OnFriendProfileClick. Loading ends
    /// after the loop.
    /// </summary>
    private void SetFriendItems()
    {
        for (int i = 0; i < friendItemInfos.Count; i++)
        {
            if (giftFriendList.Count > i)
            {
                friendItemInfos[i].Data.nickname = giftFriendList[i].Data.nickname;
                friendItemInfos[i].Data.profile = giftFriendList[i].Data.profile;
                friendItemInfos[i].Data.mrid = giftFriendList[i].Data.mrid;
                friendItemInfos[i].Data.userid = giftFriendList[i].Data.userid;
                friendItemInfos[i].Data.gamedata = giftFriendList[i].Data.gamedata;
                friendItemInfos[i].GiftData = giftFriendList[i].GiftData;
                friendItemInfos[i].Tex = MRCacheManager.Instance.GetTextureByKey(FriendTextureStr + friendItemInfos[i].Data.mrid.ToString());
                if (friendItemInfos[i].Tex == null)
                    _uiManager.StartCoroutine(friendItemInfos[i].SetDataTexture());
                friendItemInfos[i].SetUIData();
                UIEventListener.Get(friendItemInfos[i].UIInfo.ReceiveButton.GiftAcceptObj).onClick = OnFriendProfileClick;
                friendItemInfos[i].UIInfo.FriendObj.SetActive(true);
            }
            else
            {
                friendItemInfos[i].Reset();
                friendItemInfos[i].SetUIDataNull();
            }

        }
        CheckLoading(false);
    }

    /// <summary>
    /// Adds one entry for each nonzero confirm time, using mrid 0 and robot 0's name and profile.
    /// No GiftData is set. The entries are appended after the current contents of giftFriendList.
    /// </summary>
    private void InitRobotFriendGiftItems()
    {
        MRData.Instance.UserProfile.CheckConfirmReceiveRobotDate();
        List<GiftFriendData> friendGiftDatas = new List<GiftFriendData>();
        for (int i = 0; i < MRData.Instance.UserProfile.GetConfirmReceiveRobotDate.Count; i++)
        {
            long confirmTime = MRData.Instance.UserProfile.GetConfirmReceiveRobotDate[i];
            if (confirmTime != 0)
            {

                GiftFriendData friendGiftData = new GiftFriendData();

                var robotFriendMgr = RobotFriendInfoMgr.GetInstance();
                RobotInfo robotInfo = robotFriendMgr.GetRobotInfo(0);

                friendGiftData.Data = new FriendsData();
                friendGiftData.Data.mrid = 0;
                friendGiftData.Data.nickname = robotInfo.RobotName;
                friendGiftData.Data.profile = robotInfo.RobotProfile;

                friendGiftData.Date = confirmTime;
                friendGiftDatas.Add(friendGiftData);
            }
        }
        giftFriendList.AddRange(friendGiftDatas);
    }

    /// <summary>
    /// Same fill as SetFriendItems, but for requests. userid is not copied here, SetUIData is
    /// called in request mode, and the accept and decline buttons are wired to their handlers.
    /// </summary>
    private void SetFriendRequestItems()
    {
        for (int i = 0; i < friendItemInfos.Count; i++)
        {
            if (giftFriendList.Count > i)
            {
                friendItemInfos[i].Data.nickname = giftFriendList[i].Data.nickname;
                friendItemInfos[i].Data.profile = giftFriendList[i].Data.profile;
                friendItemInfos[i].Data.mrid = giftFriendList[i].Data.mrid;
                friendItemInfos[i].Data.gamedata = giftFriendList[i].Data.gamedata;
                friendItemInfos[i].Tex = MRCacheManager.Instance.GetTextureByKey(FriendTextureStr + friendItemInfos[i].Data.mrid.ToString());
                if (friendItemInfos[i].Tex == null)
                    _uiManager.StartCoroutine(friendItemInfos[i].SetDataTexture());
                friendItemInfos[i].SetUIData(false);
                UIEventListener.Get(friendItemInfos[i].UIInfo.ReceiveButton.ButtonAcceptObj).onClick = OnAcceptFriendRequestClick;
                UIEventListener.Get(friendItemInfos[i].UIInfo.ReceiveButton.ButtonDeclineObj).onClick = OnDeclineFriendRequstClick;
                friendItemInfos[i].UIInfo.FriendObj.SetActive(true);
            }
            else
            {
                friendItemInfos[i].Reset();
                friendItemInfos[i].SetUIDataNull();
            }
        }
        CheckLoading(false);
    }

    /// <summary>
    /// Ignored while loading; the return also skips the sound. The row is found by comparing its
    /// accept button with the clicked object, and its buttons are hidden before AddFriend is sent
    /// so the request cannot be answered twice. FriendsRequest is trimmed only in HandlerAddFriends
    /// on success.
    /// </summary>
    public void OnAcceptFriendRequestClick(GameObject obj)
    {
        if (isLoading)
        {
            return;
        }
        else
        {
            for (int i = 0; i < friendItemInfos.Count; i++)
            {
                if (friendItemInfos[i].UIInfo.ReceiveButton.ButtonAcceptObj == obj)
                {
                    friendItemInfos[i].UIInfo.ReceiveButton.ButtonEffect(false, false);
                    NetRequestManager.Instance.AddFriend(friendItemInfos[i].Data.mrid);
                    MRAnalytics.Instance.LogEvent(EventName.agreeAddFriend);
                    break;
                }
            }
            CheckFriendRequestAvailable();
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);

    }

    /// <summary>
    /// Unlike accept, the request is removed from the local FriendsRequest at once, without waiting
    /// for a server reply.
    /// </summary>
    public void OnDeclineFriendRequstClick(GameObject obj)
    {
        if (isLoading)
        {
            return;
        }
        else
        {
            for (int i = 0; i < friendItemInfos.Count; i++)
            {
                if (friendItemInfos[i].UIInfo.ReceiveButton.ButtonDeclineObj == obj)
                {
                    friendItemInfos[i].UIInfo.ReceiveButton.ButtonEffect(false, false);
                    NetRequestManager.Instance.RemoveFriendRequest(friendItemInfos[i].Data.mrid);
                    MRData.Instance.UserProfile.FriendsRequest.Remove(friendItemInfos[i].Data.mrid);
                    break;
                }
            }
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);

    }

    /// <summary>
    /// Claims one gift. A row with a nonzero mrid and a userid counts as a real friend: its gift is
    /// sent to the server, and both the reward and the removal from FriendGifts happen in
    /// HandlerGiftFriends. Any other row is handled locally: its date is confirmed and 10
    /// friendship is awarded at once.
    /// </summary>
    public void OnFriendProfileClick(GameObject obj)
    {
        if (isLoading)
        {
            return;
        }
        else
        {
            for (int i = 0; i < friendItemInfos.Count; i++)
            {
                if (friendItemInfos[i].UIInfo.ReceiveButton.GiftAcceptObj == obj)
                {
                    friendItemInfos[i].UIInfo.ReceiveButton.ButtonEffect(false);
                    giftIDs.Clear();

                    if (friendItemInfos[i].Data.mrid != 0 && friendItemInfos[i].Data.userid != null)
                    {
                        giftIDs.Add(friendItemInfos[i].GiftData);
                        NetRequestManager.Instance.ReceieveGift(giftIDs);
                    }
                    else
                    {
                        MRData.Instance.UserProfile.SetConfirmReceiveRobotDate(friendItemInfos[i].Date);
                        ReceiveFriend(10);
                    }
                    break;
                }
            }
            CheckGiftAvailable();
            (_uiManager.getUIByType(MRUIType.UIGameFriend) as MRUIGameFriend).UpdateFriendPoint();
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }

    public void OnAllFriendGiftClick(GameObject obj)
    {

    }

    /// <summary>
    /// Claims every gift shown. Real-friend rows are collected into one server request; rows with
    /// mrid 0 and no userid are confirmed and paid 10 each on the spot. Rows that are empty, or
    /// that match neither case, are skipped.
    /// </summary>
    public void OnAllFriendShipClick(GameObject obj)
    {
        if (isLoading)
        {
            return;
        }
        else
        {
            giftIDs.Clear();
            for (int i = 0; i < friendItemInfos.Count; i++)
            {
                if (!friendItemInfos[i].IsEmpty && friendItemInfos[i].Data.userid != null && friendItemInfos[i].Data.mrid != 0)
                {
                    bool flag = false;
                    // Compares by reference against the live FriendGifts, so a gift that
                    // HandlerGiftFriends has already removed is not sent again.
                    foreach (var item in MRData.Instance.UserProfile.FriendGifts)
                    {
                        if (friendItemInfos[i].GiftData == item)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                    {
                        friendItemInfos[i].UIInfo.ReceiveButton.ButtonEffect(false);
                        giftIDs.Add(friendItemInfos[i].GiftData);
                    }
                }
                else if (!friendItemInfos[i].IsEmpty && friendItemInfos[i].Data.userid == null && friendItemInfos[i].Data.mrid == 0)
                {
                    friendItemInfos[i].UIInfo.ReceiveButton.ButtonEffect(false);
                    MRData.Instance.UserProfile.SetConfirmReceiveRobotDate(friendItemInfos[i].Date);
                    ReceiveFriend(10);
                }
            }
            // A single request carries all collected gifts; none is sent when only robot rows were
            // claimed.
            if (giftIDs.Count > 0)
            {
                NetRequestManager.Instance.ReceieveGift(giftIDs);
            }
            // Hides the accept-all button itself until the gift tab is selected again.
            obj.SetActive(false);
            CheckGiftAvailable();
            (_uiManager.getUIByType(MRUIType.UIGameFriend) as MRUIGameFriend).UpdateFriendPoint();
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);

    }

    /// <summary>
    /// Calls RecoverFatigueByGold(0) up to count times and skips the call once fatigue is full. The
    /// profile is saved once after the loop, and then the full-energy label is updated.
    /// </summary>
    private void ReceiveEnergy(int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (!MRData.Instance.UserProfile.CharacterProfile.CurMonster.IsFatigueFull)
            {
                MRData.Instance.UserProfile.RecoverFatigueByGold(0);
            }
        }
        MRData.Instance.UserProfile.saveCharacterProfilesToStorage();
        CheckFullEnergy();
    }

    /// <summary>
    /// Shows LabelFriend when the current monster's fatigue is full and hides it otherwise.
    /// SetActive is called only when the state actually changes. The return value says whether
    /// fatigue is full.
    /// </summary>
    private bool CheckFullEnergy()
    {
        if (MRData.Instance.UserProfile.CharacterProfile.CurMonster.IsFatigueFull)
        {
            if (!LabelFriend.gameObject.activeSelf)
                LabelFriend.gameObject.SetActive(true);
            return true;
        }
        else
        {
            if (LabelFriend.gameObject.activeSelf)
                LabelFriend.gameObject.SetActive(false);
        }
        return false;
    }
    /// <summary>
    /// Awards count units of friendship currency; for example, 3 claimed gifts reach here as 30.
    /// </summary>
    private void ReceiveFriend(int count)
    {
        MRData.Instance.UserProfile.AwardCurrency(MRCurrencyType.Friendship, count, string.Empty);
    }
    /// <summary>
    /// Shows the gift tab's badge while FriendGifts has any entries and returns the same answer.
    /// </summary>
    private bool CheckGiftAvailable()
    {
        if (MRData.Instance.UserProfile.FriendGifts != null && MRData.Instance.UserProfile.FriendGifts.Count > 0)
        {
            giftAddObj.SetActive(true);
            return true;
        }
        giftAddObj.SetActive(false);
        return false;
    }

    /// <summary>
    /// Gifts whose day difference, counted as in SetUIData, is 3 or more are expired: 3 is dropped
    /// and 2 is kept. Expired gifts are reported to the server with ResetGift and removed from the
    /// local profile in the same call.
    /// </summary>
    private void CheckGiftOutOfDate()
    {
        if (MRData.Instance.UserProfile.FriendGifts != null && MRData.Instance.UserProfile.FriendGifts.Count > 0)
        {
            List<MRGiftData> outTimeGifts = new List<MRGiftData>();
            foreach (var item in MRData.Instance.UserProfile.FriendGifts)
            {
                var read = MRGameUtility.GetFromUTCTime(item.date);
                var now = UnbiasedTime.Instance.Now();
                int diff_day = (now.Year - read.Year) * 365 + (now.DayOfYear - read.DayOfYear);
                if (diff_day >= 3)
                    outTimeGifts.Add(item);
            }
            if (outTimeGifts.Count > 0)
            {
                NetRequestManager.Instance.ResetGift(outTimeGifts);
                ResetReceiveGift(outTimeGifts);
            }

        }
    }

    /// <summary>
    /// Removes by reference; the Contains check skips gifts that are already gone.
    /// </summary>
    private void ResetReceiveGift(List<MRGiftData> datas)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (MRData.Instance.UserProfile.FriendGifts.Contains(datas[i]))
                MRData.Instance.UserProfile.FriendGifts.Remove(datas[i]);
        }
    }

    /// <summary>
    /// Shows the request tab's badge while FriendsRequest has any entries and returns the same
    /// answer.
    /// </summary>
    private bool CheckFriendRequestAvailable()
    {
        if (MRData.Instance.UserProfile.FriendsRequest != null && MRData.Instance.UserProfile.FriendsRequest.Count > 0)
        {
            friendAddObj.SetActive(true);
            return true;
        }
        friendAddObj.SetActive(false);
        return false;
    }


    /// <summary>
    /// The null check in UnregisterEvent lets teardown proceed when MREventSystem.Instance no
    /// longer exists.
    /// </summary>
    void OnDestroy()
    {
        UnregisterEvent();
    }
}
