/*
 * Drives a friend-list popup built on a fixed pool of 50 row slots. The slots are the FriendItem
 * template plus 49 clones, built once in MRStart; each is wrapped as a FriendItemInfo that pairs
 * its widgets (ItemUIInfo, SendGiftButton) with its own FriendsData. On each MREnter the pool is
 * reset and fetchFriendList is rebuilt from a locally built robot friend plus either the cached
 * JSON friend list or, when no cache exists and the profile has friends, a network fetch answered
 * through HandlerFetchFriends. SetFriendItems copies list entries into slots by index, fills robot
 * rows at once and other rows through an image-download coroutine, and hides unused slots.
 * Send-gift clicks either reward the robot locally or record a dated gift and request the server,
 * which answers through HandlerSendGift.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using CALVINEX;

public class MRUIGameFriend : MRUIPopBase
{
    /// <summary>
    /// Cache key under which HandlerFetchFriends stores the server friend list as JSON and MREnter
    /// reads it back; RefreshGameFriendShow removes it so the next entry fetches again.
    /// </summary>
    private const string GameFriendCacheKey = "GameFriendCacheKey";
    public GameObject CloseButton;
    public GameObject AddFriendButton;
    public GameObject ReceiveGiftButton;
    /// <summary>
    /// Badge under ReceiveGiftButton that UpdateFriendGiftNotification shows with the count of
    /// pending gifts plus friend requests.
    /// </summary>
    private GameObject _giftNotification;
    private UILabel _giftRewardNum;
    public GameObject DeleteFriendButton;
    private GameObject noFriendTip;
    public UILabel FriendNumLabel;
    /// <summary>
    /// Number of entries in fetchFriendList at the last SetFriendItems, robot included, shown as
    /// count / 50 in FriendNumLabel.
    /// </summary>
    private int curFriendNum;
    private string friendWordStr;
    private string friendStr;
    private UILabel FriendPointLabel;
    public GameObject FriendItem;
    /// <summary>
    /// Row last clicked in OnFriendClick; cleared on each MREnter so DeleteFriendPress does nothing
    /// until a row is picked again.
    /// </summary>
    private FriendItemInfo curFriendItemInfo;
    /// <summary>
    /// Friends to display in slot order; rebuilt on each MREnter and appended to by
    /// HandlerFetchFriends, so entries beyond the 50 slots are never shown.
    /// </summary>
    private List<FriendsData> fetchFriendList = new List<FriendsData>();
    /// <summary>
    /// Pool of 50 row slots in grid order, created once by InitFriendItems and reused on every
    /// entry.
    /// </summary>
    private List<FriendItemInfo> FriendItemInfos = new List<FriendItemInfo>();
    /// <summary>
    /// Robot friend built once by InitRobotFriend; rows and gift clicks treat an entry as the robot
    /// when its userid and mrid equal this object's.
    /// </summary>
    private FriendsData robotFriendData;

    public MRUIGameFriend()
        : base()
    {
    }
    /// <summary>
    /// Widget references for one friend row, found by child name under FriendObj, which must be set
    /// before Init runs.
    /// </summary>
    public class ItemUIInfo
    {
        public GameObject FriendObj;
        public UILabel FriendName;
        public GameObject FriendProfileObj;
        public BoxCollider ProfileBoxCollider;
        public UITexture FriendProfile;
        public GameObject FriendSelect;
        public UILabel CharacterLevel;
        public UILabel BestScoreLabel;
        public UILabel LoginLabel;
        public List<GameObject> MonsterSprite = new List<GameObject>(); 
        public UILabel MonsterLevelLabel;
        public SendGiftButton SendButton;

        public ItemUIInfo()
        {

        }

        public void Init()
        {
            // FriendName, FriendProfileObj and FriendProfile are looked up without null checks, so
            // the row prefab must contain those children; the other labels are optional and stay
            // null when missing.
            FriendName = MRHelper.FindInChildren(FriendObj, "Label_FriendName").GetComponent<UILabel>();
            if (Global.language == LanguageENUM.CHINESE)
            {
                // For Chinese the bitmap font is cleared so the label renders with the Chinese
                // TrueType font from MRLanguage instead.
                FriendName.bitmapFont = null;
                FriendName.trueTypeFont = Singleton<MRLanguage>.Instance.chineseTTF;
            }
            FriendProfileObj = MRHelper.FindInChildren(FriendObj, "Sprite_ProfileWindow");
            FriendProfile = MRHelper.FindInChildren(FriendObj, "Sprite_Profile").GetComponent<UITexture>();
            ProfileBoxCollider = FriendProfileObj.GetComponent<BoxCollider>();
            FriendSelect = MRHelper.FindInChildren(FriendObj, "Sprite_Select",true);
            GameObject character_level = MRHelper.FindInChildren(FriendObj, "Label_PlayerLevel");
            if (character_level != null)
            {
                CharacterLevel = character_level.GetComponent<UILabel>();
            }
            GameObject bestscore = MRHelper.FindInChildren(FriendObj, "Label_TotalScore");
            if (bestscore != null)
            {
                BestScoreLabel = bestscore.GetComponent<UILabel>();
            }
            GameObject login = MRHelper.FindInChildren(FriendObj, "Label_ActiveLast");
            if (login != null)
            {
                LoginLabel = login.GetComponent<UILabel>();
            }
            GameObject monsterSpriteParent = MRHelper.FindInChildren(FriendObj, "Sprite_ButtonBG");
            if (monsterSpriteParent != null)
            {
                // Collects one sprite per known monster whose child is named Sprite_ plus its
                // EnglishName; SetUIData later shows only the one matching the friend's monster.
                // An object already in the list is skipped, so two monsters sharing a name add one
                // sprite.
                foreach (MonsterInfo monster in MonsterInfoMgr.GetInstance().Infos.Values)
                {
                    GameObject spriteObj = MRHelper.FindInChildren(monsterSpriteParent,"Sprite_" + monster.EnglishName,true);
                    if (spriteObj != null && !MonsterSprite.Contains(spriteObj))
                    {
                        MonsterSprite.Add(spriteObj);
                    }
                }
            }
            GameObject monster_level = MRHelper.FindInChildren(FriendObj, "Label_MonsterLevel");
            if (monster_level != null)
            {
                MonsterLevelLabel = monster_level.GetComponent<UILabel>();
            }
            // Each row gets its own SendGiftButton, which starts hidden.
            SendButton = new SendGiftButton();
            SendButton.Init(FriendObj);
        }

        /// <summary>
        /// Shows the send button and makes it clickable when true, or shows it greyed and
        /// unclickable when false.
        /// </summary>
        public void InitSendButton(bool isSend)
        {
            if (isSend)
            {
                SendButton.ButtonEffect(true);
            }
            else
            {
                SendButton.ButtonEffect(false);
            }
        }

        /// <summary>
        /// Toggles the collider on the profile window, which is the object carrying the
        /// OnFriendProfileClick listener; does nothing when the prefab has no collider there.
        /// </summary>
        public void SetCollider(bool isCollider)
        {
            if (ProfileBoxCollider != null)
            {
                if (isCollider)
                {
                    ProfileBoxCollider.enabled = true; 
                }
                else
                {
                    ProfileBoxCollider.enabled = false;
                }
            }
        }

        /// <summary>
        /// InitFriendItems wires the outer class's OnFriendProfileClick, not this one.
        /// </summary>
        public void OnFriendProfileClick(GameObject obj)
        {
            SendButton.ButtonEffect(false);
        }
    }

    /// <summary>
    /// Send-gift button of one row, with an optional SendFriendPoint child whose position, scale
    /// and colour tweens play as feedback after a send.
    /// </summary>
    public class SendGiftButton
    {
        public GameObject ButtonObj;
        public BoxCollider ButtonCollider;
        public UISprite ButtonSprite;
        private GameObject TweenObj;
        private TweenPosition tweenPos;
        private TweenScale tweenScale;
        private TweenColor tweenColor;
        public bool isEffect;

        public SendGiftButton()
        {
            
        }

        public void Init(GameObject parent)
        {
            ButtonObj = MRHelper.FindInChildren(parent, "ButtonSendFriendPoint");
            ButtonCollider = ButtonObj.GetComponent<BoxCollider>();
            ButtonSprite = MRHelper.FindInChildren(ButtonObj, "Sprite_ButtonBG").GetComponent<UISprite>();
            // The tween child is optional; when it exists, its three tweens are expected and
            // disabled here so they do not play when the row first appears.
            TweenObj = MRHelper.FindInChildren(ButtonObj, "SendFriendPoint", true);
            if (TweenObj != null)
            {
                tweenPos = TweenObj.GetComponent<TweenPosition>();
                tweenPos.enabled = false;
                tweenScale = TweenObj.GetComponent<TweenScale>();
                tweenScale.enabled = false;
                tweenColor = TweenObj.GetComponent<TweenColor>();
                tweenColor.enabled = false;
            }
            // The button stays hidden until ButtonEffect is called, which SetFriendItems does for
            // every shown row.
            ButtonObj.SetActive(false);
        }

        /// <summary>
        /// Returns the button to its hidden, unclickable, disabled-looking state when a slot is
        /// reset.
        /// </summary>
        public void Reset()
        {
            isEffect = false;
            ButtonCollider.enabled = false;
            if (TweenObj != null)
            {
                TweenObj.SetActive(false);
            }
            ButtonObj.SetActive(false);
            ButtonSprite.spriteName = "ButtonDisabled";
        }

        /// <summary>
        /// Rewinds and replays each present tween from its start, so repeated sends replay the full
        /// animation.
        /// </summary>
        public void TweenEffect()
        {
            if (TweenObj != null)
            {
                TweenObj.SetActive(true);
                if (tweenPos != null)
                {
                    tweenPos.ResetToBeginning();
                    tweenPos.PlayForward();
                }
                if (tweenScale != null)
                {
                    tweenScale.ResetToBeginning();
                    tweenScale.PlayForward();
                }
                if (tweenColor != null)
                {
                    tweenColor.ResetToBeginning();
                    tweenColor.PlayForward();
                }
            }
        }

        /// <summary>
        /// Always activates the button; the flag only picks between the clickable ButtonRally look
        /// and the inert ButtonDisabled look.
        /// </summary>
        public void ButtonEffect(bool isEnable)
        {
            ButtonObj.SetActive(true);
            if (isEnable)
            {
                ButtonCollider.enabled = true;
                ButtonSprite.spriteName = "ButtonRally";
            }
            else
            {
                ButtonCollider.enabled = false;
                ButtonSprite.spriteName = "ButtonDisabled";
            }
        }
    }

    /// <summary>
    /// One slot in the pool: its widgets plus a FriendsData that SetFriendItems overwrites field by
    /// field rather than replacing, so the slot keeps the same data object for its lifetime.
    /// </summary>
    public class FriendItemInfo
    {
        private const string SpriteStr = "Sprite_";
        public ItemUIInfo UIInfo;
        public FriendsData Data;
        private bool isEmpty;
        private bool isRobot;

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
        /// Data must be non-null for the other methods to work; InitFriendItems passes a
        /// FriendsData with gamedata allocated.
        /// </summary>
        public void Init(ItemUIInfo info,FriendsData newData = null,bool robot = false)
        {
            UIInfo = info;
            Data = newData;
            isRobot = robot;
        }

        /// <summary>
        /// Coroutine started by SetFriendItems for non-robot rows: labels and monster sprite are
        /// set immediately, then the profile image is downloaded from Data.profile and applied once
        /// the request finishes.
        /// </summary>
        public IEnumerator SetUIData()
        {
            isEmpty = false;
            UIInfo.FriendName.text = Data.nickname;
            if (UIInfo.CharacterLevel != null)
            {
                UIInfo.CharacterLevel.text = Data.gamedata.userlevel.ToString();
            }
            if (UIInfo.BestScoreLabel != null)
            {
                UIInfo.BestScoreLabel.text = Data.gamedata.bestscore.ToString();
            }
            if (UIInfo.LoginLabel != null)
            {
                DateTime loginDate = MRGameUtility.GetFromUTCTime(Data.gamedata.logindate);
                DateTime now = UnbiasedTime.Instance.Now();
                // Approximate days since login, counting every year as 365 days. Example: login on
                // day 365 of one year and now day 1 of the next gives 1*365 + 1 - 365 = 1.
                int day = (now.Year - loginDate.Year) * 365 + now.DayOfYear - loginDate.DayOfYear;
                // 0 uses the same-day text, 1 to 29 prefixes the day count to the days text, and
                // anything else, 30 or more or negative, uses the month text; all three texts come
                // from robot info entry 0.
                if (day == 0)
                {
                    UIInfo.LoginLabel.text = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0).LoginOneDay;
                }
                else if(day > 0 && day < 30)
                {
                    UIInfo.LoginLabel.text = day.ToString() + RobotFriendInfoMgr.GetInstance().GetRobotInfo(0).LoginDay;
                }
                else
                {
                    UIInfo.LoginLabel.text = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0).LoginMonth;  
                }
            }
            if (UIInfo.MonsterSprite != null)
            {
                for (int i = 0; i < UIInfo.MonsterSprite.Count; i++)
                {
                    // Shows only the sprite named Sprite_ plus the EnglishName of the friend's
                    // monster and hides the rest; the monster lookup repeats for every sprite.
                    if (UIInfo.MonsterSprite[i].name == SpriteStr + MonsterInfoMgr.GetInstance().getInfoById(Data.gamedata.monsterid).EnglishName)
                    {
                        UIInfo.MonsterSprite[i].SetActive(true);
                    }
                    else
                    {
                        UIInfo.MonsterSprite[i].SetActive(false);
                    }
                }
            }
            if (UIInfo.MonsterLevelLabel != null)
            {
                UIInfo.MonsterLevelLabel.text = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0).LevelDescription + Data.gamedata.monsterlevel.ToString();
            }
            // Data.profile is used as a URL; on error only the message is logged and the row keeps
            // whatever texture it already had.
            WWW www = new WWW(Data.profile);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
            }
            else
            {
                UIInfo.FriendProfile.mainTexture = www.texture;
            }
            // Disposed on both the error and success paths once the result has been used.
            www.Dispose();
        }

        /// <summary>
        /// Synchronous counterpart of SetUIData for the robot row: the login label is blanked and
        /// the portrait is loaded by asset path through MRAssetManager instead of downloaded.
        /// </summary>
        public void SetRobotUIData()
        {
            isEmpty = false;
            isRobot = true;
            UIInfo.FriendName.text = Data.nickname;
            if (UIInfo.CharacterLevel != null)
            {
                UIInfo.CharacterLevel.text = Data.gamedata.userlevel.ToString();
            }
            if (UIInfo.BestScoreLabel != null)
            {
                UIInfo.BestScoreLabel.text = Data.gamedata.bestscore.ToString();
            }
            if (UIInfo.LoginLabel != null)
            {
                UIInfo.LoginLabel.text = null;
            }
            if (UIInfo.MonsterSprite != null)
            {
                for (int i = 0; i < UIInfo.MonsterSprite.Count; i++)
                {
                    if (UIInfo.MonsterSprite[i].name == SpriteStr + MonsterInfoMgr.GetInstance().getInfoById(Data.gamedata.monsterid).EnglishName)
                    {
                        UIInfo.MonsterSprite[i].SetActive(true);
                    }
                    else
                    {
                        UIInfo.MonsterSprite[i].SetActive(false);
                    }
                }
            }
            if (UIInfo.MonsterLevelLabel != null)
            {
                UIInfo.MonsterLevelLabel.text = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0).LevelDescription + Data.gamedata.monsterlevel.ToString();
            }
            // The asset is loaded twice, once to test for null and once to assign; when it is
            // missing the previous texture stays in place.
            if (Data.profile != null && Singleton<MRAssetManager>.Instance.Load(Data.profile) != null)
            {
                UIInfo.FriendProfile.mainTexture = Singleton<MRAssetManager>.Instance.Load (Data.profile) as Texture;
            }
        }

        /// <summary>
        /// Marks the slot empty, removes the select object's click listener and clears the portrait
        /// while keeping the current nickname.
        /// </summary>
        public void SetUIDataNull()
        {
            isEmpty = true;
            UIEventListener.Get(UIInfo.FriendSelect).onClick = null;
            UIInfo.FriendName.text = Data.nickname;
            UIInfo.FriendProfile.mainTexture = null;
        }

        /// <summary>
        /// Clears the identity fields and hides the row, its selection marker and send button;
        /// gamedata values and the portrait texture are left as they are until the next
        /// SetFriendItems overwrites them.
        /// </summary>
        public void Reset()
        {
            Data.nickname = string.Empty;
            Data.profile = string.Empty;
            Data.mrid = 0;
            UIInfo.FriendSelect.SetActive(false);
            UIInfo.SendButton.Reset();
            isRobot = false;
            UIInfo.FriendObj.SetActive(false);
        }
    }

    /// <summary>
    /// Runs once: looks up widgets, wires button handlers, builds the slot pool, then registers
    /// network event handlers after base.MRStart.
    /// </summary>
    public override void MRStart()
    {
        noFriendTip = MRHelper.FindInChildren(gameObject, "Label_NoFriends");
        if (FriendNumLabel == null)
        {
            FriendNumLabel = MRHelper.FindInChildren(gameObject, "Label_FriendLimit").GetComponent<UILabel>();
        }
        // 50 matches the slot count that InitFriendItems builds: the template plus 49 clones.
        friendStr = " / " + 50.ToString();
        FriendNumLabel.text = curFriendNum.ToString() + friendStr;
        // In Chinese the template's name label text is cleared before InitFriendItems clones it,
        // so the clones start blank too.
        if (Global.language == LanguageENUM.CHINESE)
        {
            if(FriendItem != null)
            {
                UILabel friendName = MRHelper.FindInChildren(FriendItem, "Label_FriendName").GetComponent<UILabel>();
                friendName.text = null;
            }
        }
        GameObject friendPointLabel = MRHelper.FindInChildren(gameObject, "Label_FriendPoint");
        if(friendPointLabel != null)
        {
            FriendPointLabel = friendPointLabel.GetComponent<UILabel>();
        }
        if(CloseButton != null)
        {
            UIEventListener.Get(CloseButton).onPress = buttonClosePress;
        }
        if(AddFriendButton != null)
        {
            UIEventListener.Get(AddFriendButton).onPress = SearchFriendPress;
        }
        if(ReceiveGiftButton == null)
        {
            ReceiveGiftButton = MRHelper.FindInChildren(gameObject, "ButtonReceive");
        }
        // The badge and its count label are looked up only under ReceiveGiftButton, which is found
        // by name when not assigned in the inspector.
        _giftNotification = MRHelper.FindInChildren(ReceiveGiftButton, "GUI_Add", true);
        if(_giftNotification != null)
        {
            _giftRewardNum = MRHelper.FindInChildren(ReceiveGiftButton, "Label_Add", true).GetComponent<UILabel>();
        }
        if(ReceiveGiftButton != null)
        {
            UIEventListener.Get(ReceiveGiftButton).onPress = ReceiveGiftPress;
        }
        if(DeleteFriendButton != null)
        {
            UIEventListener.Get(DeleteFriendButton).onPress = DeleteFriendPress;
        }
        // Slots are built before RegistEvent, so any fetch result handled afterwards has rows to
        // fill.
        InitFriendItems();
        base.MRStart();
        RegistEvent();
    }

    /// <summary>
    /// Handles the FetchFriends reply. Server friends are appended to a list that already holds the
    /// robot from MREnter, sorted by level when there is more than one entry, and pushed into the
    /// slots; only the server list, without the robot, is cached as JSON.
    /// </summary>
    private void HandlerFetchFriends(object obj, CALVINEX.FetchFriendsArgs arg)
    {
        if(arg.code == CALVINEX.NetCode.RespondSuccess)
        {
            if(arg.data.friends != null)
            {
                fetchFriendList.AddRange(arg.data.friends);
                // Example: robot at level 5 plus friends at levels 2 and 9 sorts to 9, 5, 2.
                if (fetchFriendList.Count > 1)
                {
                    fetchFriendList.Sort(SortFriendItems);
                }
                SetFriendItems();
                Debug.Log("fetch friend count : "+ fetchFriendList.Count);
                Singleton<CALVINEX.MRCacheManager>.Instance.AddString(GameFriendCacheKey, CALVINEX.MRGameUtility.ToJson(arg.data.friends), 300f, false);
            }
        }
        else
        {
            // On failure only a log is written, and the slots stay as MREnter reset them.
            Debug.Log("Fetch Friend List Error !");
        }
    }

    /// <summary>
    /// Server reply to SendGiftToFriend: on success the sent-gift count rises by one, 10 friendship
    /// currency is awarded and the point label is refreshed. Failure only logs, and the local sent
    /// record written by OnButtonSendClick stays.
    /// </summary>
    private void HandlerSendGift(object obj, CALVINEX.NetEventArgs arg)
    {
        if(arg.code == CALVINEX.NetCode.RespondSuccess)
        {
            Singleton<MRData>.Instance.UserProfile.SetSendFriendGiftCount(1);
            Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Friendship, 10, EventName.friendship);
            UpdateFriendPoint();
            Debug.Log("Send Friend Gift Success");
        }
        else
        {
            Debug.Log("Send Friend Gift Fail");
        }
    }

    /// <summary>
    /// Called from MRStart; UnRegistEvent in OnDestroy removes the same two handlers.
    /// </summary>
    private void RegistEvent()
    {
        Singleton<MREventSystem>.Instance.FetchFriendsDataHandler += HandlerFetchFriends;
        Singleton<MREventSystem>.Instance.SendGiftInfoHandler += HandlerSendGift;
    }

    private void UnRegistEvent()
    {
        // Skips unsubscribing when the event system instance is null.
        if (Singleton<MREventSystem>.Instance != null)
        {
            Singleton<MREventSystem>.Instance.FetchFriendsDataHandler -= HandlerFetchFriends;
            Singleton<MREventSystem>.Instance.SendGiftInfoHandler -= HandlerSendGift;
        }
    }

    public void Init()
    {

    }

    private void OnReadGameCenterScores(ILeaderboard leaderboard)
    {
    }
    
    /// <summary>
    /// Rebuilds the list each time the popup opens. Slots are reset and the list cleared before the
    /// robot is added, so at this point the robot is the first entry. With a cache entry, cached
    /// friends are appended unsorted and shown at once; otherwise a fetch starts when the profile
    /// has friends, and the robot alone is shown when it has none.
    /// </summary>
    public override void MREnter()
    {
        base.MREnter();
        UpdateFriendPoint();
        curFriendItemInfo = null;
        fetchFriendList.Clear();
        ResetFriendItems();
        InitRobotFriend();
        // While the cache entry exists no request is made, so new friends appear only after the
        // entry is removed, for example by RefreshGameFriendShow.
        if (Singleton<MRCacheManager>.Instance.Exist(GameFriendCacheKey))
        {
            string from = Singleton<MRCacheManager>.Instance.GetStringByKey(GameFriendCacheKey);
            List<FriendsData> to = MRGameUtility.FromJson<FriendsData>(from);
            // When FromJson returns null, no slots are filled and no fetch is started on this
            // entry.
            if(to != null)
            {
                fetchFriendList.AddRange(to);
                SetFriendItems();
            }
        }
        else
        {
            // In the fetch path slots stay hidden until HandlerFetchFriends runs.
            if(Singleton<MRData>.Instance.UserProfile.FriendList != null && Singleton<MRData>.Instance.UserProfile.FriendList.Count > 0)
            {
                //fetch friend
                Singleton<NetRequestManager>.Instance.FetchFriends();
            }
            else
            {
                //show robot friend
                SetFriendItems();
            }
        }
        UpdateFriendGiftNotification();
    }

    /// <summary>
    /// Only drops the cache; the visible list changes on the next MREnter.
    /// </summary>
    public void RefreshGameFriendShow()
    {
        Singleton<MRCacheManager>.Instance.Remove(GameFriendCacheKey);
        Debug.Log("Refresh Game Friend Cache!");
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

    public void OnFriendProfileClick(GameObject obj)
    {
        
    }
    
    /// <summary>
    /// Builds the 50-slot pool: the FriendItem template itself is slot 0 and 49 clones are added to
    /// the grid. Each slot gets a fresh FriendsData with gamedata so SetFriendItems can write into
    /// it.
    /// </summary>
    private void InitFriendItems()
    {
        UIGrid grid = gameObject.GetComponentInChildren<UIGrid>();
        ItemUIInfo UIInfo = new ItemUIInfo();
        UIInfo.FriendObj = FriendItem;
        UIInfo.Init();
        FriendsData data = new FriendsData();
        data.gamedata = new MRBasicGameDatas();
        FriendItemInfo friendItemInfo = new FriendItemInfo();
        friendItemInfo.Init(UIInfo, data, false);
        UIEventListener.Get(friendItemInfo.UIInfo.FriendProfileObj).onClick = OnFriendProfileClick;
        FriendItemInfos.Add(friendItemInfo);
        for (int i = 1; i < 50; i++)
        {
            ItemUIInfo info = new ItemUIInfo();
            info.FriendObj = UnityEngine.Object.Instantiate(FriendItem) as GameObject;
            info.Init();
            FriendsData tmpData = new FriendsData();
            tmpData.gamedata = new MRBasicGameDatas();
            grid.AddChild(info.FriendObj.transform);
            // Keeps the clone's x and y from the grid but restores the template's z and, on the
            // next line, its scale.
            info.FriendObj.transform.localPosition = new Vector3(info.FriendObj.transform.localPosition.x, info.FriendObj.transform.localPosition.y, FriendItem.transform.localPosition.z);
            info.FriendObj.transform.localScale = FriendItem.transform.localScale;
            FriendItemInfo tmpItem = new FriendItemInfo();
            tmpItem.Init(info, tmpData, false);
            UIEventListener.Get(tmpItem.UIInfo.FriendProfileObj).onClick = OnFriendProfileClick;
            FriendItemInfos.Add(tmpItem);
        }
    }

    private void ResetFriendItems()
    {
        foreach(FriendItemInfo item in FriendItemInfos)
        {
            item.Reset();
        }
    }
    
    /// <summary>
    /// Maps fetchFriendList onto the slot pool by index: entry i fills slot i and slots past the
    /// list end are hidden. Fields are copied into the slot's own data object, so later changes to
    /// the list entries do not reach the rows.
    /// </summary>
    private void SetFriendItems()
    {
        if(noFriendTip != null)
        {
            // The tip shows only for an empty list; after MREnter the list already contains the
            // robot.
            if (fetchFriendList.Count <= 0)
            {
                noFriendTip.SetActive(true);
            }
            else
            {
                noFriendTip.SetActive(false);
            }
        }
        for (int i = 0; i < FriendItemInfos.Count; i++)
        {
            if (fetchFriendList.Count > i)
            {
                FriendItemInfos[i].UIInfo.FriendObj.SetActive(true);
                FriendItemInfos[i].Data.nickname = fetchFriendList[i].nickname;
                FriendItemInfos[i].Data.profile = fetchFriendList[i].profile;
                FriendItemInfos[i].Data.mrid = fetchFriendList[i].mrid;
                FriendItemInfos[i].Data.userid = fetchFriendList[i].userid;
                FriendItemInfos[i].Data.gamedata.userlevel = fetchFriendList[i].gamedata.userlevel;
                FriendItemInfos[i].Data.gamedata.bestscore = fetchFriendList[i].gamedata.bestscore;
                FriendItemInfos[i].Data.gamedata.logindate = fetchFriendList[i].gamedata.logindate;
                FriendItemInfos[i].Data.gamedata.monsterid = fetchFriendList[i].gamedata.monsterid;
                FriendItemInfos[i].Data.gamedata.monsterlevel = fetchFriendList[i].gamedata.monsterlevel;
                FriendItemInfos[i].UIInfo.SetCollider(true);
                FriendItemInfos[i].UIInfo.InitSendButton(true);
                // The robot is recognised by userid and mrid; its send button is greyed when
                // CheckSendRobotDate returns true, the same check OnButtonSendClick uses to block
                // a second robot gift.
                if(fetchFriendList[i].userid == robotFriendData.userid && fetchFriendList[i].mrid == robotFriendData.mrid)
                {
                    FriendItemInfos[i].SetRobotUIData();
                    if(Singleton<MRData>.Instance.UserProfile.CheckSendRobotDate())
                    {
                        FriendItemInfos[i].UIInfo.InitSendButton(false);
                    }
                }
                else
                {
                    // Each non-robot row starts its own download coroutine on this component; an
                    // earlier download for the same slot is not stopped.
                    StartCoroutine(FriendItemInfos[i].SetUIData());
                }
                // Handlers are assigned with =, so each call replaces the previous listener
                // instead of adding another.
                UIEventListener.Get(FriendItemInfos[i].UIInfo.FriendObj).onClick = OnFriendClick;
                UIEventListener.Get(FriendItemInfos[i].UIInfo.SendButton.ButtonObj).onClick = OnButtonSendClick;
                // Greys out the button for a friend with a sent-gift record whose date has today's
                // day of year.
                if(Singleton<MRData>.Instance.UserProfile.SendFriendsGifts != null)
                {
                    foreach(MRGiftData giftData in Singleton<MRData>.Instance.UserProfile.SendFriendsGifts)
                    {
                        if(giftData.mrid == FriendItemInfos[i].Data.mrid)
                        {
                            DateTime prv = MRGameUtility.GetFromUTCTime(giftData.date);
                            if (prv.DayOfYear == UnbiasedTime.Instance.Now().DayOfYear)
                            {
                                FriendItemInfos[i].UIInfo.InitSendButton(false);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                FriendItemInfos[i].UIInfo.FriendObj.SetActive(false);
            }
        }
        // The count includes the robot, so one server friend shows 2 / 50.
        curFriendNum = fetchFriendList.Count;
        FriendNumLabel.text = curFriendNum.ToString() + friendStr;
    }

    /// <summary>
    /// Comparison for List.Sort that orders by userlevel, highest first; equal levels return 0, and
    /// List.Sort is not stable, so their relative order may change.
    /// </summary>
    private int SortFriendItems(FriendsData a, FriendsData b)
    {
        if (a.gamedata.userlevel < b.gamedata.userlevel)
        {
            return 1;
        }
        else if (a.gamedata.userlevel > b.gamedata.userlevel)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Linear search for the first slot whose data mrid equals id, or null; reset slots carry mrid
    /// 0, so id 0 matches the first reset slot.
    /// </summary>
    private FriendItemInfo GetItemByID(int id)
    {
        foreach(FriendItemInfo item in FriendItemInfos)
        {
            if(item.Data.mrid == id)
            {
                return item;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Closes this popup and refreshes the gift badges on the stage and stage selection screens.
    /// </summary>
    private void buttonClosePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIGameFriend);
            ((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).UpdateFriendGiftNotification();
            ((MRUIStageSelection)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStageSlection)]).UpdateFriendGiftNotification();
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }
    
    private void SearchFriendPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // Search opens only while the list, robot included, holds fewer than 49 entries;
            // otherwise the press just plays the sound.
            if(fetchFriendList.Count < 49)
            {
                _uiManager.hidePopUI(MRUIType.UIGameFriend);
                _uiManager.openPopUI(MRUIType.UISearchFriend, 0, true);
            }
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }
    
    /// <summary>
    /// Swaps this popup for the mailbox popup.
    /// </summary>
    private void ReceiveGiftPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIGameFriend);
            _uiManager.openPopUI(MRUIType.UIMailBox,0, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Runs only in Chinese. Shows the badge with pending gifts plus friend requests, e.g. 2 gifts
    /// and 1 request show 3, and hides it when both lists are null or empty.
    /// </summary>
    public void UpdateFriendGiftNotification()
    {
        if(Global.language == LanguageENUM.CHINESE)
        {
            if ((Singleton<MRData>.Instance.UserProfile.FriendGifts != null && Singleton<MRData>.Instance.UserProfile.FriendGifts.Count > 0) || (Singleton<MRData>.Instance.UserProfile.FriendsRequest != null && Singleton<MRData>.Instance.UserProfile.FriendsRequest.Count > 0))
            {
                MRHelper.MRShowController(_giftNotification);
                int giftCount = 0;
                if (Singleton<MRData>.Instance.UserProfile.FriendGifts != null)
                {
                    giftCount = Singleton<MRData>.Instance.UserProfile.FriendGifts.Count;
                    if (giftCount > 0)
                    {
                        Debug.Log("friend notificaion : " + Singleton<MRData>.Instance.UserProfile.FriendGifts[0].mrid);
                    }
                }
                int friendCount = 0;
                if (Singleton<MRData>.Instance.UserProfile.FriendsRequest != null)
                {
                    friendCount = Singleton<MRData>.Instance.UserProfile.FriendsRequest.Count;
                    if (friendCount > 0)
                    {
                        Debug.Log("friend notificaion : " + Singleton<MRData>.Instance.UserProfile.FriendsRequest[0]);
                    }
                }
                _giftRewardNum.text = (giftCount + friendCount).ToString();
            }
            else
            {
                MRHelper.MRHideController(_giftNotification);
            }
        }
    }

    /// <summary>
    /// Shows the profile's current friendship currency; called on enter and after each gift reward.
    /// </summary>
    public void UpdateFriendPoint()
    {
        FriendPointLabel.text = Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
    }

    /// <summary>
    /// Refreshes both the point label and the gift badge in one call.
    /// </summary>
    public void RefreshFriendPoint()
    {
        UpdateFriendPoint();
        UpdateFriendGiftNotification();
    }
    
    private void DeleteFriendPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // Requires a selected row that is not the robot, compared by mrid. The delete popup
            // receives the name, current portrait texture and mrid before this popup is swapped
            // for it.
            if(curFriendItemInfo != null && curFriendItemInfo.Data.mrid != robotFriendData.mrid)
            {
                ((MRUIDeleteFriend)UIManager.Instance.getUIByType(MRUIType.UIDeleteFriend)).SetInfo(curFriendItemInfo.Data.nickname, curFriendItemInfo.UIInfo.FriendProfile.mainTexture, curFriendItemInfo.Data.mrid);
                _uiManager.hidePopUI(MRUIType.UIGameFriend);
                _uiManager.openPopUI(MRUIType.UIDeleteFriend, 0, true);
            }
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Highlights only the clicked row's select marker and remembers that row for
    /// DeleteFriendPress.
    /// </summary>
    public void OnFriendClick(GameObject obj)
    {
        foreach(FriendItemInfo item in FriendItemInfos)
        {
            if(item.UIInfo.FriendObj == obj)
            {
                item.UIInfo.FriendSelect.SetActive(true);
                curFriendItemInfo = item;
            }
            else
            {
                item.UIInfo.FriendSelect.SetActive(false);
            }
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }

    /// <summary>
    /// Does nothing but play the click sound when not logged in. Otherwise finds the row owning the
    /// clicked button and branches on robot versus real friend.
    /// </summary>
    public void OnButtonSendClick(GameObject obj)
    {
        if (Singleton<GameManager>.Instance.IsLogin)
        {
            foreach (FriendItemInfo item in FriendItemInfos)
            {
                if (item.UIInfo.SendButton.ButtonObj == obj)
                {
                    if (item.Data.userid == robotFriendData.userid && item.Data.mrid == robotFriendData.mrid)
                    {
                        // Robot gifts are handled locally while CheckSendRobotDate is false: the
                        // date is stored, 10 friendship is awarded immediately, the button is
                        // greyed with the tween played, and the common menu's user info is
                        // refreshed.
                        if (!Singleton<MRData>.Instance.UserProfile.CheckSendRobotDate())
                        {
                            Singleton<MRData>.Instance.UserProfile.SetSendRobotGiftDate();
                            Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Friendship, 10, EventName.friendship);
                            UpdateFriendPoint();
                            Singleton<MRData>.Instance.UserProfile.SetSendFriendGiftCount(1);
                            item.UIInfo.InitSendButton(false);
                            item.UIInfo.SendButton.TweenEffect();
                            ((MRUICommonMenu)_uiManager.getUIByType(MRUIType.UICommonMenu)).RefreshUserInfo();
                        }
                    }
                    else if(Singleton<MRData>.Instance.UserProfile.CheckSendFriendGifts())
                    {
                        // CheckSendFriendGifts gates all real-friend sends; the button is greyed
                        // and animated before the sent record is looked up.
                        item.UIInfo.SendButton.ButtonEffect(false);
                        item.UIInfo.SendButton.TweenEffect();
                        // set data
                        List<MRGiftData> send = Singleton<MRData>.Instance.UserProfile.SendFriendsGifts;
                        MRGiftData data = null;
                        for(int i = 0; i < send.Count; i++)
                        {
                            MRGiftData tmp = send[i];
                            if(item.Data.mrid == tmp.mrid)
                            {
                                data = tmp;
                                break;
                            }
                        }
                        // First gift to this friend: a record with the current UTC time is added
                        // to SendFriendsGifts and a server request is sent; the reward comes later
                        // through HandlerSendGift.
                        if(data == null)
                        {
                            MRGiftData tmp = new MRGiftData();
                            tmp.date = MRGameUtility.GetUTCTime();
                            tmp.mrid = item.Data.mrid;
                            Singleton<MRData>.Instance.UserProfile.SendFriendsGifts.Add(tmp);
                            //send gift server
                            Singleton<NetRequestManager>.Instance.SendGiftToFriend(item.Data.mrid);
                        }
                        else
                        {
                            DateTime now = UnbiasedTime.Instance.Now();
                            DateTime prv = MRGameUtility.GetFromUTCTime(data.date);
                            // An existing record triggers a new send only when its day of year
                            // differs from today's; the date is updated before the request.
                            if (now.DayOfYear != prv.DayOfYear)
                            {
                                data.date = MRGameUtility.GetUTCTime();
                                //send gift to server
                                Singleton<NetRequestManager>.Instance.SendGiftToFriend(item.Data.mrid);
                            }
                        }
                        // Ends the search after the matching real-friend row.
                        break;
                    }
                }
            }
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }

    /// <summary>
    /// Builds the robot from RobotFriendProfile on first use only, so later profile changes do not
    /// reach it; its login date is the stored robot send date. It is then added to the list unless
    /// the list already contains it.
    /// </summary>
    private void InitRobotFriend()
    {
        if(robotFriendData == null)
        {
            robotFriendData = new FriendsData();
            MRRobotFriendProfile profile = Singleton<MRData>.Instance.UserProfile.RobotFriendProfile;
            robotFriendData.nickname = profile.name;
            robotFriendData.profile = profile.profile;
            if(robotFriendData.gamedata == null)
            {
                robotFriendData.gamedata = new MRBasicGameDatas();
            }
            robotFriendData.gamedata.userlevel = profile.level;
            robotFriendData.gamedata.bestscore = profile.score;
            robotFriendData.gamedata.monsterid = profile.monsterID;
            robotFriendData.gamedata.monsterlevel = profile.monsterLevel;
            robotFriendData.gamedata.logindate = Singleton<MRData>.Instance.UserProfile.GetSendRobotDate;
        }
        if(!fetchFriendList.Contains(robotFriendData))
        {
            fetchFriendList.Add(robotFriendData);
        }
    }

    /// <summary>
    /// Unity destroy callback that removes the event handlers added in MRStart.
    /// </summary>
    void OnDestroy()
    {
        UnRegistEvent();
    }
}
