/*
 * Keeps the local player's game state in memory and in PlayerPrefs: identity, currencies, level
 * progress, characters, challenges, missions, shop items, help monsters and robot-gift dates.
 * loadFromStorage first calls Reset, which nulls most sub-profiles. It then rebuilds each part
 * from stored XML, JSON or plain values, and uses fresh defaults wherever a key is empty. Most
 * mutating methods end in a save method. That method writes the affected keys and then passes a
 * JSON snapshot of the same slice, built by one of the Get...String methods, to
 * NetRequestManager.Mark. Some loads read parts loaded earlier, so the call order inside
 * loadFromStorage matters. Init registers purchase rewards and then performs the first load.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Linq.Expressions;
using CALVINEX;

public class MRUserProfile : NetDataBase
{
    /// <summary>
    /// PlayerPrefs key names. The ones named as prefixes are joined with a level key, an index, a
    /// boss type name or an item id to form one key per stored record.
    /// </summary>
    const string USER_PROFILE_URL = "userprofileurl";
    const string USER_NAME_KEY = "userName";
    const string USER_LANGUAGE_KEY = "language";
    const string USER_LOCALDATA_KEY = "userLocalData";
    const string SELECTED_CHARACTER_KEY = "selectedCharacter";
    const string USER_NORMAL_CURRENCY_KEY = "userNormalCurrency";
    const string USER_OFFER_GOT = "offergot";
    const string USER_SPECIAL_CURRENCY_KEY = "userSpecialCurrency";
    const string USER_FRIENDSHIP_CURRENCY_KEY = "userFriendshipCurrency";
    const string USER_RELIVE_CURRENCY_KEY = "reliveCurrency";
    /// <summary>
    /// Joined with each LevelInfo key, giving one XML record per level.
    /// </summary>
    const string LEVEL_KEY_PREFIX = "levelData";
    const string BOSS_KEY_PREFIX = "bossData";
    /// <summary>
    /// Joined with the mission index 0..count-1.
    /// </summary>
    const string MISSION_KEY_PREFIX = "missiondata";
    /// <summary>
    /// Joined with the challenge slot index, which is also the profile's id after renumbering.
    /// </summary>
    const string CHALLENGE_KEY_PREFIX = "challengedata";
    /// <summary>
    /// Holds only a day-of-year number, with no year, as written by SaveChallengeDay.
    /// </summary>
    const string CHALLENGE_Day_PREFIX = "challengeday";
    /// <summary>
    /// Stored as a decimal string, because the value is a ulong and is parsed back with
    /// ulong.Parse.
    /// </summary>
    const string MONSTER_EXPERIENCE_PROGRESS = "monsterexperienceprogress";
    const string MONSTER_EQUIPMENT_PROGRESS = "monsterequipmentprogress";
    const string LEVEL_STARS_PROGRESS = "levelstarsprogress";
    const string PLAYER_EXPERIENCE_PROGRESS = "playerexperienceprogress";
    const string FRIEND_AMOUNT_REWARD_PROGRESS = "friendamountrewardprogress";
    const string SEND_FRIEND_GIFT_COUNT_KEY = "sendfriendgiftcount";
    /// <summary>
    /// Robot gift dates are long values and are stored as strings, then parsed back with
    /// long.Parse.
    /// </summary>
    const string SEND_ROBOT_GIFT_DATE_KEY = "sendrobotgiftdate";
    const string RECEIVE_ROBOT_GIFT_DATE_KEY = "receiverobotgiftdate";
    /// <summary>
    /// Joined with slot indexes 0, 1 and 2. Each slot holds a long value, and 0 marks a free slot.
    /// </summary>
    const string CONFIRM_RECEIVE_ROBOT_DATE_KEY = "confirmreceiverobotdate";
    const string ROBOT_HELP_MONSTER_KEY = "robothelpmonster";
    const string USER_BASIC_GAME_DATA = "userbasicgamedata";
    const string CHARACTER_KEY_PREFIX = "characterData";
    const string SETTING_KEY = "settings";
    const string MONSTERBALL_KEY = "userMonsterBall";
    const string MONSTERBALL_LEVEL = "monsterBallLevel";
    const string TUTORIAL_KEY = "tutorial";
    const string GLOBAL_KEY = "globalData";
    const string SHOP_EXCHANGE_KEY = "mrShopExchange";
    const string SELECTED_ABILITY_KEY = "selectedAbility";
    /// <summary>
    /// Joined with each index of characterProfile.MonsterTrySavePos.
    /// </summary>
    const string MONSTER_TRY_SAVE_POS_KEY = "monsterTrySavePos";
    /// <summary>
    /// Used alone plus a shop item id for the global item records, and plus a monster id and then
    /// an item id for per-monster records.
    /// </summary>
    const string ITEM_SHOP_KEY = "itemShop";
    /// <summary>
    /// Public so other code can read the stored account id under the same key that
    /// SaveAuthorizeInfo writes.
    /// </summary>
    public const string MRID_KEY = "mrID_key";
    public const string OWN_HELP_MONSTER_KEY = "ownhelpmonster";

    [SerializeField]
    private string userid = string.Empty;
    /// <summary>
    /// Account id. Zero means not logged in (see IsLogined). It is loaded from MRID_KEY and changed
    /// by SaveAuthorizeInfo.
    /// </summary>
    [SerializeField]
    private int mrid;
    [SerializeField]
    private string nickname;
    [SerializeField]
    private MRBasicGameDatas gamedata;
    [SerializeField]
    private int selectedCharacterId;
    [SerializeField]
    private int selectedAbility;

    /// <summary>
    /// Raw balances. They are changed only through ConsumeCurrency and AwardCurrency, which persist
    /// them with saveCurrencyToStorage.
    /// </summary>
    [SerializeField]
    private int coin;
    [SerializeField]
    private int crystal;
    [SerializeField]
    private int friendship;
    [SerializeField]
    private int relive;
    [SerializeField]
    private string profile;
    /// <summary>
    /// Last saved progress snapshots, recomputed by the save...ProgressProfile methods.
    /// CheckUpdateByProgress compares incoming values against freshly computed totals rather than
    /// against these fields.
    /// </summary>
    [SerializeField]
    private ulong monsterExperienceProgress;
    [SerializeField]
    private int monsterEquipmentProgress;
    [SerializeField]
    private int levelStarsProgress;
    [SerializeField]
    private int playerExperienceProgress;
    /// <summary>
    /// Next friend count that earns a reward. The value -1 turns the reward check off. A missing
    /// key loads as 1.
    /// </summary>
    private int friendRequireAmount = -1;

    [SerializeField]
    private MRCharacterProfile characterProfile;
    [SerializeField]
    private MRExperienceProfile experienceProfile;
    [SerializeField]
    private MRDailyEventProfile dailyEventProfiles;
    [SerializeField]
    private MRMissionProfile[] missionProfiles;
    [SerializeField]
    private MRChallengeProfile[] challengeProfiles;
    [SerializeField]
    private List<MRBossProfile> bossProfiles;
    [SerializeField]
    private MRTutorialProfile tutorialProfile;
    [SerializeField]
    private MRGlobalUserData globalUserData;
    [SerializeField]
    private List<MRLevelProfile> levelProfiles;
    [SerializeField]
    private MRShopAbilityProfile[] shopAbilityProfiles;
    [SerializeField]
    private MRShopPowerupProfile[] shopPowerupProfiles;
    [SerializeField]
    private MRItemShopProfile[] itemShopProfiles;
    /// <summary>
    /// One collection per monster id in MonsterInfoMgr. Each holds one MRItemShopProfile per shop
    /// item, so every monster has its own state for every item.
    /// </summary>
    [SerializeField]
    private List<MRMonsterItemShopCollect> monsterItemShopProfiles;
    [SerializeField]
    private MREquippedItemProfile equippedItemProfile;
    [SerializeField]
    private List<MRGiftData> sendFriendsGifts;
    [SerializeField]
    private int sendgiftcount;
    [SerializeField]
    private MRDailyBonusProfile dailyBonusProfile;
    [SerializeField]
    private MRFreeItemProfile freeItemProfile;
    [SerializeField]
    private long date;
    [SerializeField]
    private List<int> friends;
    /// <summary>
    /// Gifts received from friends, exposed as FriendGifts. The misspelled name is the one the
    /// property and ClearFriendsData use.
    /// </summary>
    [SerializeField]
    private List<MRGiftData> receievefriendGifts;
    /// <summary>
    /// Not serialized. It is built on first access of RobotFriendProfile and then reused.
    /// </summary>
    private MRRobotFriendProfile robotFriendProfile;
    [SerializeField]
    private long sendfriendrobotdate;
    [SerializeField]
    private long receivefriendrobotdate;
    /// <summary>
    /// Always three slots after loading. A value of 0 is a free slot and any other value is a
    /// receive stamp (see CheckConfirmReceiveRobotDate).
    /// </summary>
    [SerializeField]
    private List<long> confirmreceiverobotdate;
    [SerializeField]
    private MRHelpMonsterProfile ownHelpMonsterProfile;
    /// <summary>
    /// Starts as an empty list, so GetFriendHelpMonsterProfileByID and its JSON snapshot work
    /// before anything is added.
    /// </summary>
    [SerializeField]
    private List<MRHelpMonsterProfile> friendHelpMonsterProfile = new List<MRHelpMonsterProfile>();
    [SerializeField]
    private List<int> friendsRequest;
    [SerializeField]
    private List<int> offerGot;
    /// <summary>
    /// Rebuilt from HelpMonsterInfoMgr on every load and never written to PlayerPrefs.
    /// </summary>
    private MRHelpMonsterProfile[] robotHelpMonsterProfile;
    /// <summary>
    /// Help monster chosen for the current session. It is held in memory only.
    /// </summary>
    private MRHelpMonsterProfile curHelpMonsterProfile;

    /// <summary>
    /// Formatted texts of challenges that have just been completed. ShowChallengeComplete appends
    /// to this list, and nothing in this class removes entries.
    /// </summary>
    private List<String> challengediscription = new List<String>();


    public List<int> OfferGot
    {
        get
        {
            return offerGot;
        }
    }

    public List<String> ChallengeDiscription
    {
        get
        {
            return challengediscription;
        }
    }


    public String UserID
    {
        get
        {
            return userid;
        }
        set
        {
            userid = value;
        }
    }
    public int MrID
    {
        get
        {
            return mrid;
        }
        set
        {
            mrid = value;
        }
    }
    public String NickName
    {
        get
        {
            return nickname;
        }
        set {
            this.nickname = value;
        }
    }
    public String ProfileUrl
    {
        get
        {
            return profile;
        }
        set
        {
            profile = value;
        }
    }

    public MRBasicGameDatas BasicGameData
    {
        get
        {
            return gamedata;
        }
    }
    public List<int> FriendList
    {
        get { return friends; }
        set
        {
            this.friends = value;
        }
           
    }
    public List<MRGiftData> FriendGifts
    {
        get { return receievefriendGifts; }
        set
        {
            receievefriendGifts = value;
        }
    }
    public List<MRGiftData> SendFriendsGifts
    {
        get { return sendFriendsGifts; }
        set
        {
            this.sendFriendsGifts = value;
        }
    }
    public List<int> FriendsRequest
    {
        get { return friendsRequest; }
        set
        {
            friendsRequest = value;
        }
    }

    public long Date
    {
        get
        {
            return date;
        }
        set
        {
            this.date = value;
        }
    }

    public int NormalCurrency
    {
        get { return coin; }
    }
    public int SpecialCurrency
    {
        get { return crystal; }
    }
    public int FriendshipCurrency
    {
        get { return friendship; }
    }
    public int ReliveCurrency
    {
        get { return relive; }
    }
    /// <summary>
    /// True once mrid is nonzero. A fresh install reads mrid as the PlayerPrefsGetInt default for
    /// MRID_KEY until SaveAuthorizeInfo stores an id.
    /// </summary>
    public bool IsLogined
    {
        get { return mrid!=0; }
    }
    public MRCharacterProfile CharacterProfile
    {
        get { return characterProfile; }
		set { this.characterProfile = value; }
    }
    public MRRobotFriendProfile RobotFriendProfile
    {
        // On first access a profile is built from the robot entry at index 0. Later calls return
        // the same object until a new instance of this class is made.
        get {
            if (robotFriendProfile == null)
            {
                robotFriendProfile = new MRRobotFriendProfile();
                RobotInfo info = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0);
                robotFriendProfile.monsterID = info.MonsterID;
                robotFriendProfile.monsterLevel = info.MonsterLevel;
                robotFriendProfile.name = info.RobotName;
                // Goes through the property instead of the field. Because the field was assigned
                // just above, the getter returns the object now being filled.
                RobotFriendProfile.profile = info.RobotProfile;
                robotFriendProfile.level = info.RobotLevel;
                robotFriendProfile.score = info.Score;
            }
            return robotFriendProfile;
        }
    }

    public long GetSendRobotDate
    {
        get
        {
            return sendfriendrobotdate;
        }
    }

    public long GetReceiveRobotDate
    {
        get
        {
            return receivefriendrobotdate;
        }
    }

    public List<long> GetConfirmReceiveRobotDate
    {
        get
        {
            return confirmreceiverobotdate;
        }
    }

    public MRHelpMonsterProfile OwnHelpMonsterProfile
    {
        get
        {
            return ownHelpMonsterProfile;
        }
    }
    public List<MRHelpMonsterProfile> FriendHelpMonsterProfile
    {
        get { return friendHelpMonsterProfile; }
    }

    public MRHelpMonsterProfile[] RobotHelpMonsterProfile
    {
        get { return robotHelpMonsterProfile; }
    }

    public MRHelpMonsterProfile CurHelpMonsterProfile
    {
        get
        {
            return curHelpMonsterProfile;
        }
        set
        {
            curHelpMonsterProfile = value;
        }
    }

    /// <summary>
    /// Registers three purchase ids that award 30, 180 and 400 crystals. Each award goes through
    /// AwardCurrency, which saves and logs it. The load comes last, so the first data read happens
    /// after the purchase actions exist.
    /// </summary>
    public void Init()
    {
        Singleton<PurchaserManager>.Instance.RegisterPurchaseAction("com.jalnoria.MR.Handful", () =>
        {
            this.AwardCurrency(MRCurrencyType.Crystal, 30);
        });

        Singleton<PurchaserManager>.Instance.RegisterPurchaseAction("com.jalnoria.MR.BigPile", () =>
        {
            this.AwardCurrency(MRCurrencyType.Crystal, 180);
        });


        Singleton<PurchaserManager>.Instance.RegisterPurchaseAction("com.jalnoria.MR.TreasureLoad", () =>
        {
            this.AwardCurrency(MRCurrencyType.Crystal, 400);
        });

        loadFromStorage();
    }

    public void MergeSocialFriends()
    {
    }

    /// <summary>
    /// Empties the four friend lists in place instead of replacing them, so callers that keep a
    /// reference see them empty. A null list is skipped.
    /// </summary>
    public void ClearFriendsData()
    {
        if (this.FriendList != null)
        {
            this.FriendList.Clear();
        }
        if (this.FriendGifts != null)
        {
            this.FriendGifts.Clear();
        }
        if (this.SendFriendsGifts != null)
        {
            this.SendFriendsGifts.Clear();
        }
        if (this.FriendsRequest != null)
        {
            this.FriendsRequest.Clear();
        }
    }

    /// <summary>
    /// Recovers fatigue and then rest. Each helper returns at once while characterProfile is null,
    /// for example between Reset and the character load, and saves only when the character profile
    /// reports a change.
    /// </summary>
    public void Update()
    {
        this.RecoverFatigue();
        this.RecoverRest();
    }

    public MRGlobalUserData GlobalUserData
    {
        get {
          
            return globalUserData;
        }
    }

    /// <summary>
    /// Auto-property with no storage key. Its value lasts only as long as this instance.
    /// </summary>
    public int BallLevel { get; set; }

    /// <summary>
    /// Returns the live list, so callers that edit profiles through it must call a level save
    /// method to persist the change.
    /// </summary>
    public List<MRLevelProfile> LevelProfiles
    {
        get { return levelProfiles; }
    }

    #region currency

    /// <summary>
    /// Checks the balance without deducting. For coins with a shortfall it fills the buy-coin UI
    /// with the gap and opens it. Example: cost 150 with 100 coins sets _coincost to 50 and returns
    /// false. The callback is added with +=, so every failed call adds one more handler. For
    /// crystals it hides all UI and opens the crystal shop.
    /// </summary>
    public bool CheckHasEnoughCurrency(bool iscoin ,int count, bool isPopui = true, MRUIBuyCoin.callBack callback = null)
    {
        if (iscoin)
        {
            if (NormalCurrency < count)
            {
                MRUIBuyCoin ui = (MRUIBuyCoin)UIManager.Instance.UIs[Convert.ToInt32(MRUIType.UIBuyCoin)];
                ui._coincost = count - NormalCurrency;
                ui._isPopUI = isPopui;
                ui.callBackEvent += callback;
                UIManager.Instance.openTopUI(MRUIType.UIBuyCoin);
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            if (SpecialCurrency < count)
            {
                UIManager.Instance.HideAllUI();
                UIManager.Instance.openPopUI(MRUIType.UICrystalShop);
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Deducts only when the balance covers count. Example: 100 coins minus 40 leaves 60 and
    /// returns true. The crystal branch asks NetRequestManager to update all user data whether or
    /// not the deduction happened. A coin shortfall opens the buy-coin UI with the gap. Friendship
    /// and relive shortfalls just return false. All persistence, UI refresh and analytics happen
    /// only on success.
    /// </summary>
    public bool ConsumeCurrency(MRCurrencyType type, int count, string itemname="")
    {
        bool retVal = false;
        switch (type)
        {
            case MRCurrencyType.Crystal:
                if (this.SpecialCurrency >= count)
                {
                    crystal -= count;
                    retVal = true;
                }
                else
                {
                    UIManager.Instance.HideAllUI();
                    UIManager.Instance.openPopUI(MRUIType.UICrystalShop);
                }
                Singleton<CALVINEX.NetRequestManager>.Instance.UpdateAllUserData();
                break;
            case MRCurrencyType.Coin:
                if (this.NormalCurrency >= count)
                {
                    coin -= count;
                    retVal = true;
                }
                else
                {
                    MRUIBuyCoin ui = (MRUIBuyCoin)UIManager.Instance.UIs[Convert.ToInt32(MRUIType.UIBuyCoin)];
                    ui._coincost = count - NormalCurrency;
                    UIManager.Instance.openTopUI(MRUIType.UIBuyCoin);
                }
                break;
            case MRCurrencyType.Friendship:
                if (this.FriendshipCurrency >= count)
                {
                    friendship -= count;
                    retVal = true;
                }
                break;
            case MRCurrencyType.Relive:
                if (relive >= count)
                {
                    relive -= count;
                    retVal = true;
                }
                break;
        }
        if (retVal)
        {
            UIManager.Instance.RefreshCommonUI();
            this.saveCurrencyToStorage();

            // Built after the deduction, so the logged balances are the new ones. The succeeded
            // entry is always true here because this block runs only on success.
            Dictionary<string, string> eventDic = new Dictionary<string, string>()
            {
                {"currency_type", type.ToString()},
                {"amount", count.ToString()},
                {"succeeded", retVal.ToString()},
                {"current_gold", this.NormalCurrency.ToString()},
                {"current_crystals", this.SpecialCurrency.ToString()},
                {"current_friendship", this.FriendshipCurrency.ToString()}
            };
            Singleton<MRAnalytics>.Instance.LogEvent("consume_currency", eventDic);
            // Crystal spending is logged as a purchase with the crystal count passed as
            // priceInCents. Other currencies are logged with no price.
            if (type == MRCurrencyType.Crystal)
            {
                Singleton<MRAnalytics>.Instance.LogPurchase(itemname, quantity : 1, priceInCents : count);
            }
            else
            {
                Singleton<MRAnalytics>.Instance.LogPurchase(itemname, quantity : 1);
            }
        }
        return retVal;
    }

    /// <summary>
    /// Awards each positive part of the bundle through the typed overload, which saves after each
    /// part. Zero or negative parts are skipped. Relive is not part of this bundle. The last save
    /// writes the same balances again.
    /// </summary>
    public void AwardCurrency(MRCurrency currency, string reason = "")
    {
        if (currency.gold > 0)
        {
            AwardCurrency(MRCurrencyType.Coin, currency.gold, reason);
        }
        if (currency.crystal > 0)
        {
            AwardCurrency(MRCurrencyType.Crystal, currency.crystal, reason);
        }
        if (currency.friendship > 0)
        {
            AwardCurrency(MRCurrencyType.Friendship, currency.friendship, reason);
        }

        this.saveCurrencyToStorage();
    }

    /// <summary>
    /// Adds amount without a range check, so a negative amount lowers the balance. Example: 50
    /// crystals plus 30 gives 80. The balance is saved and logged every time. LogReward runs only
    /// for crystals with a non-empty reason, labelled as the reason, " : " and the amount.
    /// </summary>
    public void AwardCurrency(MRCurrencyType type, int amount, string awardReason = "")
    {
        switch (type)
        {
            case MRCurrencyType.Crystal:
                crystal += amount;
                break;
            case MRCurrencyType.Coin:
                coin += amount;
                break;
            case MRCurrencyType.Friendship:
                friendship += amount;
                break;
            case MRCurrencyType.Relive:
                relive += amount;
                break;
        }
        this.saveCurrencyToStorage();
        Dictionary<string, string> eventDic = new Dictionary<string, string>()
        {
            {"currency_type", type.ToString()},
            {"amount", amount.ToString()},
            {"current_gold", this.NormalCurrency.ToString()},
            {"current_crystals", this.SpecialCurrency.ToString()},
            {"current_friendship", this.FriendshipCurrency.ToString()}
        };
        Singleton<MRAnalytics>.Instance.LogEvent("award_currency", eventDic);
        if (type == MRCurrencyType.Crystal && !string.IsNullOrEmpty(awardReason))
        {
            Singleton<MRAnalytics>.Instance.LogReward(amount, awardReason + " : " + amount);
        }
    }

    /// <summary>
    /// Snapshot of coin, crystal and friendship only. Relive is left out.
    /// </summary>
    public MRCurrency GetCurrency()
    {
        MRCurrency currency = new MRCurrency(this.NormalCurrency,
                                                  this.SpecialCurrency,
                                                this.FriendshipCurrency);
        return currency;
    }
    #endregion


    #region character
    public int SelectedCharacterId
    {
        get
        {
            // While a help monster is in use during the InGame stage, the id comes from the help
            // monster's MonsterID minus MONSTER_INDEX_START instead of the stored value.
            // saveSelectedCharacterId reads this getter, so what it stores depends on the same
            // condition.
            if (Global.UseHelpMonster && Singleton<CALVINEX.GameManager>.Instance.CurrentStage == CALVINEX.GameStage.InGame)
            {
                return characterProfile.HelpMonsterProfile.MonsterID - Global.MONSTER_INDEX_START;
            }
            return selectedCharacterId;
        }
        set
        {
            // The assignment is dropped without notice while characterProfile is null, for example
            // before the character load has run.
            if (characterProfile != null)
            {
                selectedCharacterId = value;
                Singleton <MRAnalytics>.Instance.LogEvent("select_monster", new Dictionary<string, string>()
                {
                    {"monster_id", selectedCharacterId.ToString()}
                });
            }
        }
    }

    /// <summary>
    /// Stored selection with no help-monster override, for code that needs the player's own choice
    /// during a match.
    /// </summary>
    public int OwnSelectedCharacterID
    {
        get { return selectedCharacterId; }
    }

    public int SelectedAbility
    {
        get { return selectedAbility; }
        set { selectedAbility = value; }
    }
  
    #endregion

    #region missions

    /// <summary>
    /// Linear search by level key. On a miss it returns a new MRLevelProfile that is not added to
    /// levelProfiles, so changes to it never reach saveAllLevelProfilesToStorage.
    /// </summary>
    public MRLevelProfile GetLevelProfile(LevelInfo level)
    {
        for (int i = 0; i < levelProfiles.Count; i++)
        {
            if (level.Key == levelProfiles[i].key)
            {
                return levelProfiles[i];
            }
        }

        return new MRLevelProfile();
    }

    /// <summary>
    /// Returns earned stars in x and the maximum possible in y. It skips the rank-1 tutorial level
    /// and levels in Special mode. A default mode of AllInOne allows 9 stars and any other mode
    /// allows 3. Example: an AllInOne level with starNums {3,2,1} plus another level with {2} gives
    /// (8, 12).
    /// </summary>
    public Vector2 GetStars(ChapterInfo chapter)
    {

        Vector2 vector = Vector2.zero;
        foreach (LevelInfo level in chapter.Levels.Values)
        {
            if (level.RaceType == MRGamePlayType.Tutorial && level.Rank == 1)
            {
                continue;
            }
            if (level.Mode != MRMode.Special)
            {
                if (level.DefaultMode == MRMode.AllInOne)
                {
                    vector.y = vector.y + 9;
                }
                else 
                {
                    vector.y = vector.y + 3;
                }

                for (int i = 0; i < GetLevelProfile(level).starNums.Length; i++)
                {
                    vector.x = vector.x + GetLevelProfile(level).starNums[i];
                }
            }
        }

        return vector;
    }

    /// <summary>
    /// Marks the level and saves it. It then checks the next chapter and logs chapter_unlocked
    /// whenever that chapter is unlocked, so repeated calls log again, not only on the first
    /// unlock.
    /// </summary>
    public void SetLevelComplete(LevelInfo level, bool complete)
    {
        MRLevelProfile levelProfile = GetLevelProfile(level);
        levelProfile.complete = complete;
        ChapterInfo nextChapter = CampaignInfoMgr.GetInstance().GetNextChapter(level);
        if (!IsChapterLocked(nextChapter))
        {
            Dictionary<string, string> eventDic = new Dictionary<string, string>()
                {
                    {"chapter_id", nextChapter.Id.ToString()},
                    {"chapter_name", nextChapter.Name}
                };
            Singleton<MRAnalytics>.Instance.LogEvent("chapter_unlocked", eventDic);
        }
        this.saveSingleLevelProfilesToStorage(levelProfile);
    }

    /// <summary>
    /// Changes only the in-memory profile. A level save method must follow for the mode to persist.
    /// </summary>
    public void SetLevelMode(LevelInfo level, MRMode mode)
    {
        MRLevelProfile levelProfile = GetLevelProfile(level);
        levelProfile.CurMode = mode;
    }

    public bool IsLevelComplete(LevelInfo level)
    {
        return GetLevelProfile(level).complete;
    }

    /// <summary>
    /// A currency unlock overrides the requirement. Otherwise the level is locked only when its
    /// requirement resolves to a level that is not complete. A requirement key that resolves to no
    /// level leaves it unlocked.
    /// </summary>
    public bool IsLevelLocked(LevelInfo level)
    {
        if (GetLevelProfile(level).isCurrencyUnlock)
        {
            return false;
        }
        LevelInfo requirement = LevelInfo.GetLevelByKey(level.Requirement);
        return (requirement != null && !IsLevelComplete(requirement));
    }

    /// <summary>
    /// Reads the stored first-unlock flag. IsChapterFirstUnlock and UnlockAllLevels are what clear
    /// it.
    /// </summary>
    public bool IsLevelFirstUnlock(LevelInfo level)
    {
        return GetLevelProfile(level).isFirstUnlcok;
    }

    /// <summary>
    /// A level counts as new until its play count becomes nonzero.
    /// </summary>
    public bool IsLevelNew(LevelInfo level)
    {
        MRLevelProfile levelProfile = GetLevelProfile(level);
        return (levelProfile.playCount == 0);
    }

    /// <summary>
    /// Scans every chapter for one whose Id is exactly one less. Returns null for the lowest id or
    /// when ids have gaps.
    /// </summary>
    public ChapterInfo GetPreviousChapter(ChapterInfo chapter)
    {
        foreach (var previous in CampaignInfoMgr.GetInstance().Chapters)
        {
            if (previous.Value.Id == chapter.Id - 1)
            {
                return previous.Value;
            }
        }
        
        return null;
    }
    /// <summary>
    /// Marks every level of each chapter as fully finished and saves each one through
    /// SetLevelComplete. The return ends the whole method at the first chapter, in dictionary
    /// order, whose Id is 5 or 6, so later chapters are left untouched.
    /// </summary>
    public void UnlockAllLevels()
    {
        foreach (var it in CampaignInfoMgr.GetInstance().Chapters.Values)
        {
            if (it.Id == 5 || it.Id == 6)
            {
                return;
            }
            foreach (var it2 in it.Levels.Values)
            {
                GetLevelProfile(it2).complete = true;
                GetLevelProfile(it2).isFirstUnlcok = false;
                GetLevelProfile(it2).isRallyFinish = true;
                GetLevelProfile(it2).isTimeFinish = true;
                GetLevelProfile(it2).isChallengeFinish = true;
                SetLevelComplete(it2, true);
            }
        }
    }

    /// <summary>
    /// An empty chapter counts as unlocked. Otherwise the chapter is unlocked as soon as any one of
    /// its levels is unlocked.
    /// </summary>
    public bool IsChapterLocked(ChapterInfo chapter)
    {
        if (chapter.Levels.Count == 0)
        {
            return false;
        }
        foreach (LevelInfo level in chapter.Levels.Values)
        {
            if (!IsLevelLocked(level))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Has a side effect. The first unlocked rank-1 level still flagged as first-unlock is cleared
    /// and saved, and then true is returned. A second call for the same chapter therefore returns
    /// false.
    /// </summary>
    public bool IsChapterFirstUnlock(ChapterInfo chapter)
    {
        foreach (LevelInfo level in chapter.Levels.Values)
        {
            if (level.Rank == 1 && !IsLevelLocked(level) && IsLevelFirstUnlock(level))
            {
                MRLevelProfile levelProfile = GetLevelProfile(level);
                levelProfile.isFirstUnlcok = false;
                this.saveSingleLevelProfilesToStorage(levelProfile);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when no level in the chapter is complete, which includes an empty chapter.
    /// </summary>
    public bool IsChapterNew(ChapterInfo chapter)
    {
        foreach (LevelInfo level in chapter.Levels.Values)
        {
            if (IsLevelComplete(level))
            {
                return false;
            }
        }
        return true;
    }

    public int NumLevelsInChapter(ChapterInfo chapter)
    {
        return chapter.Levels.Count;
    }

    public int NumCompletedLevelsInChapter(ChapterInfo chapter)
    {
        int numCompleteLevels = 0;
        foreach (LevelInfo level in chapter.Levels.Values)
        {
            numCompleteLevels += IsLevelComplete(level) ? 1 : 0;
        }
        return numCompleteLevels;
    }

    /// <summary>
    /// Returns the complete level with the highest Rank. Among equal ranks the first one met in
    /// dictionary order is kept. Returns null when the chapter is empty or nothing is complete.
    /// </summary>
    public LevelInfo GetLastCompleteLevelInMode(ChapterInfo chapter)
    {
        if (chapter.Levels.Count == 0)
        {
            return null;
        }
        LevelInfo level = null;
        foreach (KeyValuePair<int, LevelInfo> pair in chapter.Levels)
        {
            LevelInfo currentLevel = pair.Value;
            if (IsLevelComplete(currentLevel))
            {
                if (level == null || level.Rank < currentLevel.Rank)
                {
                    level = currentLevel;
                }
            }
        }
        return level;
    }

    /// <summary>
    /// Picks the incomplete level with the lowest Rank. Example: ranks 1, 2 and 3 with only rank 1
    /// complete returns rank 2. When every level is complete it falls back to the highest complete
    /// level.
    /// </summary>
    public LevelInfo GetNextLevelInChapter(ChapterInfo chapter)
    {
        if (chapter.Levels.Count == 0)
        {
            return null;
        }
        LevelInfo level = null;
        foreach (KeyValuePair<int, LevelInfo> pair in chapter.Levels)
        {
            LevelInfo currentLevel = pair.Value;
            if (!IsLevelComplete(currentLevel))
            {
                if (level == null || level.Rank > currentLevel.Rank)
                {
                    level = currentLevel;
                }
            }
        }
        if (level != null)
        {
            return level;
        }
        return GetLastCompleteLevelInMode(chapter);
    }
    #endregion missions

    #region experience
    public MRExperienceProfile ExperienceProfile
    {
        get { return experienceProfile; }
    }
    #endregion

    #region daily event
    public MRDailyEventProfile DailyEventProfile
    {
        get { return dailyEventProfiles; }
        set { dailyEventProfiles = value; }
    }
    #endregion

    #region dailyBonus
    public MRDailyBonusProfile DailyBonusProfile
    {
        get { return dailyBonusProfile; }
    }
    #endregion

    #region freeitem
    public MRFreeItemProfile FreeItemProfile
    {
        get { return freeItemProfile; }
    }
    #endregion

    #region equipitem
    public MREquippedItemProfile EquippedItemProfile
    {
        get { return equippedItemProfile; }
    }
    #endregion

    #region challenge

    public void SaveChallengeDay()
    {
        // Only the day of year (1–366) of local time is stored, not the year, so a stored value
        // matches the same calendar day in any year.
        MRHelper.PlayerPrefsSetInt(CHALLENGE_Day_PREFIX, DateTime.Now.DayOfYear);
    }

    public int LoadChallengeDay()
    {
        return MRHelper.PlayerPrefsGetInt(CHALLENGE_Day_PREFIX);
    }

    /// <summary>
    /// Live array. Ids equal array positions after ResortChallenge or CancleChallenge, which is
    /// what lets GetChallengeProfile and the slot keys line up.
    /// </summary>
    public MRChallengeProfile[] ChallengeProfiles
    {
        get { return challengeProfiles; }
    }

    /// <summary>
    /// Returns null when no profile has the id.
    /// </summary>
    public MRChallengeProfile GetChallengeProfile(int id)
    {
        foreach (MRChallengeProfile challengeprofile in challengeProfiles)
        {
            if (challengeprofile.id == id)
            {
                return challengeprofile;
            }
        }

        return null;
    }

    /// <summary>
    /// Pays the configured coins for each profile with a matching id and logs the claim.
    /// ResortChallenge then removes profiles whose finish flag is already true. This method does
    /// not set that flag.
    /// </summary>
    public void CompleteChallenge(int id)
    {
        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            if (challengeProfiles[i].id == id)
            {
                ChallengeInfo info = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(challengeProfiles[i].xmlId);
                AwardCurrency(MRCurrencyType.Coin, info._coins, EventName.dailychallenge + EventName.complete);
                challengeProfiles[i].LogChallengeEvent("challenge_claimed");
            }
        }

        ResortChallenge();
    }
    /// <summary>
    /// For each challenge that has reached its target and has not been shown, it sets hasShow,
    /// saves, queues the description with the target number inserted, and logs completion. The
    /// hasShow flag keeps later progress from queuing the same challenge again.
    /// </summary>
    void ShowChallengeComplete()
    {
        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            ChallengeInfo info = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(challengeProfiles[i].xmlId);
            if (challengeProfiles[i].completeNum >= info._num && challengeProfiles[i].hasShow == false)
            {
                //弹窗完成每日挑战
                challengeProfiles[i].hasShow = true;
                saveChallengeProfilesTostorage();
                challengediscription.Add(string.Format(info._discription, info._num));
                challengeProfiles[i].LogChallengeEvent("challenge_completed");
            }
        }
    }
    /// <summary>
    /// Keeps only unfinished challenges and renumbers them 0..n-1 so that ids match storage slots
    /// again. Example: ids 0, 1, 2 with id 1 finished leaves two profiles with ids 0 and 1, and the
    /// save then deletes the stale slot-2 key.
    /// </summary>
    public void ResortChallenge()
    {
        List<MRChallengeProfile> challengelist = new List<MRChallengeProfile>();

        //把之前未完成的做成新的表
        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            ChallengeInfo info = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(challengeProfiles[i].xmlId);
            if (challengeProfiles[i].finish == false)
            {
                challengelist.Add(challengeProfiles[i]);
            }

        }
        challengeProfiles = challengelist.ToArray();
        //重新排序
        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            challengeProfiles[i].id = i;
        }

        saveChallengeProfilesTostorage();
    }
    /// <summary>
    /// Removes every profile with the given id. An unknown id removes nothing but still renumbers
    /// and saves.
    /// </summary>
    public void CancleChallenge(int id)
    {
        List<MRChallengeProfile> challengelist = new List<MRChallengeProfile>();

        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            ChallengeInfo info = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(challengeProfiles[i].xmlId);
            if (challengeProfiles[i].id != id)
            {
                challengelist.Add(challengeProfiles[i]);
            }
        }
        challengeProfiles = challengelist.ToArray();
        
        //重新排序
        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            challengeProfiles[i].id = i;
        }

        saveChallengeProfilesTostorage();
    }
    /// <summary>
    /// Appends the profile as it is, keeping whatever id the caller set. The save writes it under
    /// that id, so the id should equal the new last index. The challenge day is then stamped as
    /// today.
    /// </summary>
    public void CreateNewChallenge(MRChallengeProfile profile1)
    {
        List<MRChallengeProfile> challengelist = new List<MRChallengeProfile>();
        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            challengelist.Add(challengeProfiles[i]);
        }
        challengelist.Add(profile1);
        challengeProfiles = challengelist.ToArray();
        saveChallengeProfilesTostorage();
        SaveChallengeDay();
    }
    /// <summary>
    /// Returns each challenge's config xmlId in array order. Index i matches the profile with id i
    /// once ids are renumbered.
    /// </summary>
    public int[] CurrentChallengeID()
    {
        int[] result = new int[challengeProfiles.Length];

        for (int i = 0; i < (int)challengeProfiles.Length; i++)
        {
            result[i] = challengeProfiles[i].xmlId;
        }

        return result;
    }
    #endregion

    #region mission

    /// <summary>
    /// Matches on the stored id. Freshly created missions get their index as id, and the mission
    /// loops in this class call this with indexes.
    /// </summary>
    public MRMissionProfile GetMissionProfile(int _id)
    {
        foreach (MRMissionProfile missionprofile in missionProfiles)
        {
            if (missionprofile.id == _id)
            {
                return missionprofile;
            }
        }

        return null;
    }
    #endregion


    #region boss
    /// <summary>
    /// Three profiles exist after loading, for BossType values 0, 1 and 2. Returns null for any
    /// other type.
    /// </summary>
    public MRBossProfile GetBossProfile(BossType bossType)
    {
        foreach (MRBossProfile bossProfile in bossProfiles)
        {
            if (bossProfile.bossType == bossType)
            {
                return bossProfile;
            }
        }
        return null;
    }
    #endregion

    #region item shop
    /// <summary>
    /// Searches the global item array, not any monster's collection. Robot help monsters take their
    /// equipment from here.
    /// </summary>
    public MRItemShopProfile GetItemShopProfile(int id)
    {
        foreach (MRItemShopProfile shopProfile in itemShopProfiles)
        {
            if (shopProfile.id == id)
            {
                return shopProfile;
            }
        }

        return null;
    }

    /// <summary>
    /// Two-level search, first for the monster's collection and then for the item inside it.
    /// Returns null when either is missing.
    /// </summary>
    public MRItemShopProfile GetMonsterItemShopProfile(int monsterID, int itemID)
    { 
        for (int i = 0; i < monsterItemShopProfiles.Count; i++)
        {
            MRMonsterItemShopCollect collect = monsterItemShopProfiles[i];
            if (collect.id == monsterID)
            {
                for (int j = 0; j < collect.profiles.Count; j++)
                {
                    if (collect.profiles[j].id == itemID)
                    {
                        return collect.profiles[j];
                    }
                }
            }
        }
        return null;

    }

    /// <summary>
    /// Same item search inside a collection the caller already holds. A null collection gives null.
    /// </summary>
    public MRItemShopProfile GetItemShopProfile(MRMonsterItemShopCollect collect, int id)
    {
        if (collect == null)
        {
            return null;
        }
        for (int i = 0; i < collect.profiles.Count; i++)
        {
            if (collect.profiles[i].id == id)
            {
                return collect.profiles[i];
            }
        }

        return null;
    }

    public MRMonsterItemShopCollect GetMonsterItemShopCollect(int monsterId)
    {
        for (int i = 0; i < monsterItemShopProfiles.Count; i++)
        {
            MRMonsterItemShopCollect collect = monsterItemShopProfiles[i];
            if (collect.id == monsterId)
            {
                return collect;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first shop entry of the given type that the monster has equipped, or null. The
    /// lookup goes through Singleton&lt;MRData&gt;.Instance.UserProfile instead of this instance's
    /// fields.
    /// </summary>
    public ShopInfo GetMonsterEquippedItemByType(int monsterID, ShopEnum type)
    {
        foreach (ShopInfo shop in ShopInfoMgr.GetInstance().getInfoByType(type))
        {
            MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(monsterID, shop.Id);
            if (profile != null && profile.ItemState == ItemState.EQUIP)
            {
                return shop;
            }
        }
        return null;
    }

    #endregion

    #region tutorial

    public MRTutorialProfile TutorialProfile
    {
        get
        {
            return tutorialProfile;
        }
    }
    #endregion

    #region Progess
    /// <summary>
    /// These getters return the snapshots last written by the save...ProgressProfile methods or
    /// loaded at startup, not freshly computed totals.
    /// </summary>
    public ulong MonsterExperienceProgress
    {
        get
        {
            return monsterExperienceProgress;
        }
    }
    public int MonsterEquipmentProgress
    {
        get
        {
            return monsterEquipmentProgress;
        }
    }
    public int LevelStarsProgress
    {
        get
        {
            return levelStarsProgress;
        }
    }
    public int PlayerExperienceProgress
    {
        get
        {
            return playerExperienceProgress;
        }
    }

    /// <summary>
    /// Compares four incoming progress values with totals recomputed from local data and returns
    /// true as soon as any incoming value is greater than or equal to its local total. All four
    /// being zero returns false. Checks run in the order monster experience, unlocked equipment,
    /// stars, player experience. Example: an incoming star total of 40 against 38 local stars
    /// returns true.
    /// </summary>
    public bool CheckUpdateByProgress(ulong monsterExpPro, int monsterEquipPro, int levelStarsPro, int playerExpPro)
    {
        if (monsterExpPro == 0 && monsterEquipPro == 0 && levelStarsPro == 0 && playerExpPro == 0)
        {
            return false;
        }

        ulong monsterExp = 0;
        foreach (MRMonsterProfile monster in characterProfile.Monsters)
        {
            // Total monster experience is the EXP needed for every level below the current one
            // plus the experience held now. Example: level 3 with 100 and 200 for levels 1 and 2,
            // and 50 held, gives 350.
            for (int i = 1; i <= monster.Level; i++)
            {
                if (i < monster.Level)
                {
                    MonsterLevelInfo levelinfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(monster.MonsterID, i);
                    monsterExp += (ulong)levelinfo.EXP;
                }
                else
                {
                    monsterExp += (ulong)monster.Experience;
                }
            }
        }
        if (monsterExpPro >= monsterExp)
        {
            return true;
        }

        int monsterEquip = 0;
        foreach (MRMonsterItemShopCollect collect in monsterItemShopProfiles)
        {
            for (int i = 0; i < collect.profiles.Count; i++)
            {
                // Any item not in the LOCK state counts, whether bought or equipped, across every
                // monster's collection.
                if (collect.profiles[i].ItemState != ItemState.LOCK)
                {
                    monsterEquip++;
                }
            }
        }

        if (monsterEquipPro >= monsterEquip)
        {
            return true;
        }

        int  levelStars = 0;
        foreach (MRLevelProfile level in levelProfiles)
        {
            for (int i = 0; i < level.starNums.Length; i++)
            {
                levelStars += level.starNums[i];
            }
        }

        if (levelStarsPro >= levelStars)
        {
            return true;
        }

        int playerExp = 0;
        // Same cumulative formula for the player: GrowUpInfoMgr experience for each level below
        // characterLevel plus currentExperience.
        for (int i = 1; i <= characterProfile.characterLevel; i++)
        {
            if (i < characterProfile.characterLevel)
            {
                playerExp += GrowUpInfoMgr.GetInstance().GetExpByLevel(i);
            }
            else
            {
                playerExp += characterProfile.currentExperience;
            }
        }

        if (playerExpPro >= playerExp)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: with a threshold of 5, counts of 5 or more return true. A threshold of -1 always
    /// returns false.
    /// </summary>
    public bool CheckFriendAmountReward(int count)
    {
        if (friendRequireAmount != -1 && count >= friendRequireAmount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pays the reward configured for the current threshold, then moves the threshold on to the
    /// next required amount and saves it. Advancing first would pay the next tier's reward instead.
    /// </summary>
    public void GetFriendAmountReward()
    {
        FriendRewardInfo info = FriendRewardInfoMgr.GetInstance().GetFriendRewardInfoByCount(friendRequireAmount);
        AwardCurrency((MRCurrencyType)info.RewardType, info.RewardAmount);
        friendRequireAmount = FriendRewardInfoMgr.GetInstance().GetNextRequireAmount(friendRequireAmount);
        saveFriendAmountRewardProgressToStorage();
    }

    /// <summary>
    /// Allows sending while fewer than three gifts are recorded. A null list returns false.
    /// </summary>
    public bool CheckSendFriendGifts()
    {
        if (sendFriendsGifts != null && sendFriendsGifts.Count < 3)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when the saved send stamp falls on the same year and day of year as UnbiasedTime's
    /// current time, meaning a robot gift was already sent today.
    /// </summary>
    public bool CheckSendRobotDate()
    {
        DateTime saveDate = CALVINEX.MRGameUtility.GetFromUTCTime(sendfriendrobotdate);
        if (saveDate.Year == UnbiasedTime.Instance.Now().Year)
        {
            DateTime saveDate2 = CALVINEX.MRGameUtility.GetFromUTCTime(sendfriendrobotdate);
            if (saveDate2.DayOfYear == UnbiasedTime.Instance.Now().DayOfYear)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same same-day test for receiving. On a false result it also stamps the receive date as now
    /// and saves, so a second call on the same day returns true.
    /// </summary>
    public bool CheckReceiveRobotDate()
    {
        DateTime saveDate = CALVINEX.MRGameUtility.GetFromUTCTime(receivefriendrobotdate);
        if (saveDate.Year == UnbiasedTime.Instance.Now().Year)
        {
            DateTime saveDate2 = CALVINEX.MRGameUtility.GetFromUTCTime(receivefriendrobotdate);
            if (saveDate2.DayOfYear == UnbiasedTime.Instance.Now().DayOfYear)
            {
                return true;
            }
        }
        SetReceiveRobotGiftDate();
        return false;
    }

    /// <summary>
    /// Works only on the first check of a new day, because the receive check stamps today as a side
    /// effect. Slots whose stamp is at least 3 days old are freed using 365-day years. Example: a
    /// stamp from day 100 checked on day 103 of the same year is freed. The current UTC value is
    /// then written into the first free slot, unless it is already present or no slot is free.
    /// </summary>
    public void CheckConfirmReceiveRobotDate()
    {
        if (!CheckReceiveRobotDate())
        {
            bool needSave = false;
            for (int i = 0; i < confirmreceiverobotdate.Count; i++)
            {
                DateTime nowDate = UnbiasedTime.Instance.Now();
                DateTime savedDate = CALVINEX.MRGameUtility.GetFromUTCTime(confirmreceiverobotdate[i]);
                if (Mathf.Abs((nowDate.Year - savedDate.Year) * 365 + nowDate.DayOfYear - savedDate.DayOfYear) >= 3)
                {
                    confirmreceiverobotdate[i] = 0;
                    needSave = true;
                }
            }

            if (!confirmreceiverobotdate.Contains(CALVINEX.MRGameUtility.GetUTCTime()))
            {
                for (int i = 0; i < confirmreceiverobotdate.Count; i++)
                {
                    if (confirmreceiverobotdate[i] == 0)
                    {
                        confirmreceiverobotdate[i] = CALVINEX.MRGameUtility.GetUTCTime();
                        needSave = true;
                        break;
                    }
                }
            }
            // All three slots are rewritten together, and only when a slot was freed or filled.
            if (needSave)
            {
                saveAllConfirmReceiveRobotDateToStorage();
            }
        }
    }

    /// <summary>
    /// Matches on the friend's account id (mrid). Returns null when none matches.
    /// </summary>
    public MRHelpMonsterProfile GetFriendHelpMonsterProfileByID(int id)
    {
        if (friendHelpMonsterProfile != null)
        {
            foreach (MRHelpMonsterProfile profile in friendHelpMonsterProfile)
            {
                if (profile.mrid == id)
                {
                    return profile;
                }
            }
        }
        return null;
    }

    #endregion

    #region   saveload authorize info
    /// <summary>
    /// Stores the account id together with the current user id, nickname and profile URL. Unlike
    /// the other save methods it does not mark anything for network sync.
    /// </summary>
    public void SaveAuthorizeInfo(int mrId)
    {
        this.mrid = mrId;
        MRHelper.PlayerPrefsSetInt(MRUserProfile.MRID_KEY, mrId);
        MRHelper.PlayerPrefsSetString("userID_key", this.userid);
        MRHelper.PlayerPrefsSetString(MRUserProfile.USER_NAME_KEY, this.nickname);
        MRHelper.PlayerPrefsSetString(MRUserProfile.USER_PROFILE_URL, this.profile);
    }
    #endregion

    #region   load methods
    public void loadFromStorage()
    {
        // Nulls the sub-profiles first, so a reload leaves no stale objects behind. Fields that
        // Reset leaves alone are simply overwritten below.
        this.Reset();

        this.userid                 = MRHelper.PlayerPrefsGetString("userID_key", string.Empty);
        this.mrid                   = MRHelper.PlayerPrefsGetInt(MRID_KEY);
        this.nickname               = MRHelper.PlayerPrefsGetString(USER_NAME_KEY, "NewPlayer");
        this.profile                = MRHelper.PlayerPrefsGetString(USER_PROFILE_URL, string.Empty);
        // Basic game data loads right after identity and before everything else.
        // CheckBasicUserLevel and SetTotalLevelsScore read it later.
        this.loadBasicUserGameDataFromStorage();

        // Language, selected ability and selected character default to "EN", -1 and the
        // PlayerPrefsGetInt default when their keys are missing.
        Global.Language             = MRHelper.PlayerPrefsGetString(USER_LANGUAGE_KEY, "EN");
        this.SelectedAbility        = MRHelper.PlayerPrefsGetInt(SELECTED_ABILITY_KEY, -1);
        this.selectedCharacterId    = MRHelper.PlayerPrefsGetInt(SELECTED_CHARACTER_KEY);

        coin                        = MRHelper.PlayerPrefsGetInt(USER_NORMAL_CURRENCY_KEY);
        crystal                     = MRHelper.PlayerPrefsGetInt(USER_SPECIAL_CURRENCY_KEY);
        friendship                  = MRHelper.PlayerPrefsGetInt(USER_FRIENDSHIP_CURRENCY_KEY);
        relive                      = MRHelper.PlayerPrefsGetInt(USER_RELIVE_CURRENCY_KEY);

        this.loadPowerup();
        this.loadAbility();

        this.loadLevelProfilesFromStorage();
        this.loadSpecialModeProfilesFromStorage();
        this.loadMissionProfilesFromStorage();
        this.loadBossProfilesFromStorage();
        // The character profile must load before the own help monster below, whose default is
        // taken from the character's monsters.
        this.loadCharacterProfilesFromStorage();
        this.loadExperienceProfilesFromStorage();
        this.loadTutorialProfileFromStorage();
        // dailyEventProfiles stays null after Reset because it is not reloaded here.
        // loadDailyEventProfilesFromStorage has to be called separately before the daily-event
        // methods return data.
        loadOfferGot();

        this.loadGlobalDataFromStorage();
        // Reads the same SELECTED_ABILITY_KEY as SelectedAbility above, this time into
        // Global.selectedAbility.
        this.loadAbilityFromStorage();

        // Item shop data must load before both help-monster loads, which look items up in
        // itemShopProfiles and monsterItemShopProfiles.
        this.LoadItemShopProfilesFromStorage();
        this.loadChallengeProfilesFromStorage();
        this.loadEquippedItemProfileFromStorage();
        this.loadDailyBonusProfilesFromStorage();
        this.loadFreeItemProfilesFromStorage();

        this.loadMonsterExperienceProgressFromStorage();
        this.loadMonsterEquipmentProgressFromStorage();
        this.loadLevelStarsProgressFromStorage();
        this.loadPlayerExperienceProgressFromStorage();
        this.loadFriendAmountRewardProgressFromStorage();

        this.loadOwnHelpMonsterProfileFromStorage();
        this.loadRobotHelpMonsterProfileFromStorage();
        this.loadSendRobotGiftDateFromStorage();
        this.loadReceiveRobotGiftDateFromStorage();
        this.loadConfirmReceiveRobotDateFromStorage();
        this.loadSendFriendCountFromStorage();
        // Logs the balances as just loaded, once per load, including loads made by ClearAll and
        // ClearNew.
        Dictionary<string, string> eventDic = new Dictionary<string, string>()
        {
            {"current_gold", this.NormalCurrency.ToString()},
            {"current_crystals", this.SpecialCurrency.ToString()},
        };
        Singleton<MRAnalytics>.Instance.LogEvent("player_profile", eventDic);
    }

    void loadOfferGot()
    {
        // Stored as JSON. An empty value means no offers yet and gives an empty list, so
        // saveOfferGot can add to it.
        string offergot = MRHelper.PlayerPrefsGetString(USER_OFFER_GOT, string.Empty);
        if (string.IsNullOrEmpty(offergot))
        {
            offerGot = new List<int>();
        }
        else
        {
            offerGot =CALVINEX.MRGameUtility.FromJson<int>(offergot);
        }
    }
    /// <summary>
    /// Builds one profile per AbilityInfoMgr entry in dictionary order. GetAbilityProfileByID reads
    /// position id-1, so this order has to follow ids starting at 1. Stored state 0, 1 and 2 map to
    /// locked, buyed and assign. Any other value keeps the constructor's state.
    /// </summary>
    void loadAbility()
    {
        int count = AbilityInfoMgr.Instance.Infos.Count;
        MRShopAbilityProfile profile = null;
        shopAbilityProfiles = new MRShopAbilityProfile[count];

        AbilityInfo info = null;
        int state = 0;
        //循环读取每一项
        int index = 0;
        foreach (KeyValuePair<int, AbilityInfo> p in AbilityInfoMgr.Instance.Infos)
        {
            info = p.Value;
            profile = new MRShopAbilityProfile(info);
            state = MRHelper.PlayerPrefsGetInt(MRDefine.ABILITY_PREFIX + profile.info);
            switch (state)
            {
                case 0:
                    profile.state = AbilityState.locked;
                    break;
                case 1:
                    profile.state = AbilityState.buyed;
                    break;
                case 2:
                    profile.state = AbilityState.assign;
                    break;
            }

            profile.count = MRHelper.PlayerPrefsGetInt(MRDefine.ABILITY_COUNT + profile.info);
            //下面这句代码，在每次获得能力数量时，将能力数量设置为3.   
            profile.count = 3;

            // A level that was never saved starts at 1.
            profile.level = MRHelper.PlayerPrefsGetInt(MRDefine.ABILITY_LEVEL + profile.info, 1);

            shopAbilityProfiles[index] = profile;
            index++;
        }
    }

    /// <summary>
    /// Walks ids from POWERUP_ID_PREFIX upward, one per configured powerup, and places config id
    /// POWERUP_ID_PREFIX + i at position i. The stored int is cast straight to PowerupState.
    /// </summary>
    void loadPowerup()
    {
        int count = PowerupManager.Instance.Infos.Count;
        MRShopPowerupProfile profile = null;
        shopPowerupProfiles = new MRShopPowerupProfile[count];

        PowerupInfo info = null;
        int state = 0;
        //循环读取每一项
        for (int i = 0; i < count; i++)
        {
            info = PowerupManager.Instance.GetInfoById(i + Global.POWERUP_ID_PREFIX);
            profile = new MRShopPowerupProfile(info);
            state = MRHelper.PlayerPrefsGetInt(MRDefine.POWERUP_PREFIX + profile.info);
            profile.state = (PowerupState)state;
            shopPowerupProfiles[i] = profile;
        }
    }

    public void loadCharacterProfilesFromStorage()
    {
        // Deserializes the stored XML. With nothing stored it creates and initialises a new
        // profile. The three calls after the branch run in both cases.
        string xml = MRHelper.PlayerPrefsGetString(CHARACTER_KEY_PREFIX);
        if (!string.IsNullOrEmpty(xml))
        {
            StringReader reader = new StringReader(xml);
            XmlSerializer serializer = new XmlSerializer(typeof(MRCharacterProfile));
            this.characterProfile = serializer.Deserialize(reader) as MRCharacterProfile;
        }
        else
        {
            this.characterProfile = new MRCharacterProfile();
            this.characterProfile.init();
        }

        this.characterProfile.InitRelayBatonMonsters();
		// Stamina is reset to the full rate on every load, so stamina spent in an earlier session
		// is not carried over.
		this.characterProfile.ResetStamina(1);
        this.characterProfile.AddlockedMonsters();
    }

    /// <summary>
    /// Creates one profile for every LevelInfo.AllLevels entry. The key is set from the dictionary
    /// key even for stored XML, so the profile always matches its level.
    /// </summary>
    private void loadLevelProfilesFromStorage()
    {
        levelProfiles = new List<MRLevelProfile>();

        foreach (KeyValuePair<string, LevelInfo> level in LevelInfo.AllLevels)
        {

            string key = level.Key;
            
            MRLevelProfile profile;
            // need a MRLevelProfile from local
            string xml = MRHelper.PlayerPrefsGetString(LEVEL_KEY_PREFIX + key);
            if (!string.IsNullOrEmpty(xml))
            {
                StringReader reader = new StringReader(xml);
                XmlSerializer serializer = new XmlSerializer(typeof(MRLevelProfile));
                profile = serializer.Deserialize(reader) as MRLevelProfile;
                profile.key = key;
            }
            else
            {
                // or create new one
                profile = new MRLevelProfile();
                profile.key = key;
            }
            // The Contains check skips adding a profile that is already in the list.
            if (!levelProfiles.Contains(profile))
            {
                levelProfiles.Add(profile);
            }
        }
    }

    private void loadExperienceProfilesFromStorage()
    {
        experienceProfile = new MRExperienceProfile();
        experienceProfile.experience = MRHelper.PlayerPrefsGetInt(MRDefine.EXPERIENCE);
        // Level defaults to 1 and experience to the PlayerPrefsGetInt default.
        experienceProfile.level = MRHelper.PlayerPrefsGetInt(MRDefine.LEVEL, 1);
    }

    /// <summary>
    /// Daily bonus numbers default to 0. The reward-day string uses PlayerPrefsGetString's default.
    /// </summary>
    private void loadDailyBonusProfilesFromStorage()
    {
        dailyBonusProfile = new MRDailyBonusProfile();
        dailyBonusProfile.date = MRHelper.PlayerPrefsGetInt(MRDefine.BONUSDATE, 0);
        dailyBonusProfile.year = MRHelper.PlayerPrefsGetInt(MRDefine.BONUSYEAR, 0);
        dailyBonusProfile.day = MRHelper.PlayerPrefsGetInt(MRDefine.BONUSDAY, 0);
        dailyBonusProfile.rewardDay = MRHelper.PlayerPrefsGetString(MRDefine.BONUSREWARDDAY);
    }

    private void loadFreeItemProfilesFromStorage()
    {
        freeItemProfile = new MRFreeItemProfile();
        freeItemProfile.MonsterID = MRHelper.PlayerPrefsGetInt(MRDefine.FREEITEMMONSTER, 0);
        freeItemProfile.ItemID = MRHelper.PlayerPrefsGetInt(MRDefine.FREEITEMID, 0);
        freeItemProfile.Count = MRHelper.PlayerPrefsGetInt(MRDefine.FREEITEMCOUNT, 0);
    }

    /// <summary>
    /// Public and not called by loadFromStorage, so callers decide when daily-event data is loaded.
    /// </summary>
    public void loadDailyEventProfilesFromStorage()
    {
        dailyEventProfiles = new MRDailyEventProfile();
        dailyEventProfiles.date = MRHelper.PlayerPrefsGetInt(MRDefine.DATEPREFIX, 0);
        dailyEventProfiles.count = MRHelper.PlayerPrefsGetInt(MRDefine.COUNTPREFIX, 0);
        dailyEventProfiles.isReward = MRHelper.PlayerPrefsGetInt(MRDefine.ISREWARDPREFIX, 0);
        dailyEventProfiles.year = MRHelper.PlayerPrefsGetInt(MRDefine.YEARPREFIX, 0);
        dailyEventProfiles.rewardDate = MRHelper.PlayerPrefsGetString(MRDefine.REWARDDATE);
    }

    private void loadSpecialModeProfilesFromStorage()
    {

    }

    /// <summary>
    /// Makes one entry per PowerupItemMgr info, by id 0..n-1, with the count stored under the
    /// item's English name. IsEquipped always starts false because it is never written to storage.
    /// </summary>
    private void loadEquippedItemProfileFromStorage()
    {
        equippedItemProfile = new MREquippedItemProfile();
        for (int i = 0; i < PowerupItemMgr.GetInstance().Infos.Count; i++)
        {
            MREquippedItem item = new MREquippedItem();
            item.Item = PowerupItemMgr.GetInstance().GetInfoById(i).nameENG;
            item.Count = MRHelper.PlayerPrefsGetInt(item.Item, 0);
            item.IsEquipped = false;
            equippedItemProfile.EquippedItems.Add(item);
        }
    }

    /// <summary>
    /// Reads slots 0.._challengeNum-1 and skips empty ones. Stored ids are kept as they are. Gaps
    /// are not renumbered here, only by ResortChallenge or CancleChallenge.
    /// </summary>
    private void loadChallengeProfilesFromStorage()
    {
        List<MRChallengeProfile> profiles = new List<MRChallengeProfile>();

        for (int i = 0; i < MRUIDailyChallenge._challengeNum; i++)
        {
            string xml = MRHelper.PlayerPrefsGetString(CHALLENGE_KEY_PREFIX + i.ToString());
            if (!string.IsNullOrEmpty(xml))
            {
                StringReader reader = new StringReader(xml);
                XmlSerializer serializer = new XmlSerializer(typeof(MRChallengeProfile));
                profiles.Add(serializer.Deserialize(reader) as MRChallengeProfile);
            }
        }

        challengeProfiles = profiles.ToArray();
    }

    /// <summary>
    /// The array size follows the mission config count. Missing records get their index as id, so
    /// GetMissionProfile(i) finds them.
    /// </summary>
    private void loadMissionProfilesFromStorage()
    {
        int count = MissionInfoMgr.GetInstance().Info.Count;
        missionProfiles = new MRMissionProfile[count];
        for (int i = 0; i < count; i++)
        {
            string xml = MRHelper.PlayerPrefsGetString(MISSION_KEY_PREFIX + i.ToString());
            if (!string.IsNullOrEmpty(xml))
            {
                StringReader reader = new StringReader(xml);
                XmlSerializer serializer = new XmlSerializer(typeof(MRMissionProfile));
                missionProfiles[i] = serializer.Deserialize(reader) as MRMissionProfile;
            }
            else
            {
                missionProfiles[i] = new MRMissionProfile();
                missionProfiles[i].id = i;
            }
        }
    }

    /// <summary>
    /// Exactly three bosses, one for each BossType 0..2, each keyed by its enum name. A boss with
    /// no record gets a default profile of that type.
    /// </summary>
    private void loadBossProfilesFromStorage()
    {
        int count = 3;
        bossProfiles = new List<MRBossProfile>();
        for (int i = 0; i < count; i++)
        {
            BossType bossType = (BossType)i;
            string xml = MRHelper.PlayerPrefsGetString (BOSS_KEY_PREFIX + bossType.ToString());
            if (!string.IsNullOrEmpty(xml))
            {
                StringReader reader = new StringReader(xml);
                XmlSerializer serializer = new XmlSerializer(typeof(MRBossProfile));
                bossProfiles.Add (serializer.Deserialize(reader) as MRBossProfile);
            }
            else
            {
                MRBossProfile profile   = new MRBossProfile();
                profile.bossType        = bossType;
                bossProfiles.Add (profile);
            }
        }
    }

    /// <summary>
    /// First fills the global item array in ShopInfoMgr order. It then builds per-monster
    /// collections whose keys join ITEM_SHOP_KEY, the monster id and the item id as text. Example:
    /// monster 12 and item 3 give "itemShop" + "12" + "3".
    /// </summary>
    private void LoadItemShopProfilesFromStorage()
    {
        int count                   = ShopInfoMgr.GetInstance().Infos.Values.Count;
        itemShopProfiles            = new MRItemShopProfile[count];
        monsterItemShopProfiles     = new List<MRMonsterItemShopCollect>();

        int index = 0;
        foreach (ShopInfo info in ShopInfoMgr.GetInstance().Infos.Values)
        {
            string xml = MRHelper.PlayerPrefsGetString(ITEM_SHOP_KEY + info.Id.ToString());
            if (!string.IsNullOrEmpty(xml))
            {
                StringReader reader = new StringReader(xml);
                XmlSerializer serializer = new XmlSerializer(typeof(MRItemShopProfile));
                itemShopProfiles[index] = serializer.Deserialize(reader) as MRItemShopProfile;
            }
            else
            {
                itemShopProfiles[index] = new MRItemShopProfile();
                itemShopProfiles[index].id = info.Id;
            }
            index++;
        }


        foreach (int monsterId in MonsterInfoMgr.GetInstance().Infos.Keys)
        {
            MRMonsterItemShopCollect collect = new MRMonsterItemShopCollect();
            List<MRItemShopProfile> profilelist = new List<MRItemShopProfile>();
            foreach (ShopInfo info in ShopInfoMgr.GetInstance().Infos.Values)
            {
                string xml = MRHelper.PlayerPrefsGetString(ITEM_SHOP_KEY + monsterId.ToString() + info.Id.ToString());
                if (!string.IsNullOrEmpty(xml))
                {
                    StringReader reader = new StringReader(xml);
                    XmlSerializer serializer = new XmlSerializer(typeof(MRItemShopProfile));
                    profilelist.Add(serializer.Deserialize(reader) as MRItemShopProfile);
                }
                else
                {
                    MRItemShopProfile profile = new MRItemShopProfile();
                    profile.id = info.Id;
                    profilelist.Add(profile);
                }
            }
            collect.id = monsterId;
            collect.profiles = profilelist;
            monsterItemShopProfiles.Add(collect);
        }

    }

    /// <summary>
    /// A default object is created first, so globalUserData is not null after loading even when
    /// nothing is stored.
    /// </summary>
    private void loadGlobalDataFromStorage()
    {
        this.globalUserData = new MRGlobalUserData();
        string xml = MRHelper.PlayerPrefsGetString(GLOBAL_KEY);
        if (!string.IsNullOrEmpty(xml))
        {
            using (StringReader reader = new StringReader(xml))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(MRGlobalUserData));
                this.globalUserData = serializer.Deserialize(reader) as MRGlobalUserData;
            }
        }
    }

    /// <summary>
    /// init runs only for a new profile. Stored profiles keep their saved progress.
    /// </summary>
    private void loadTutorialProfileFromStorage()
    {
        tutorialProfile = new MRTutorialProfile();
        string xml = MRHelper.PlayerPrefsGetString(TUTORIAL_KEY);
        if (!string.IsNullOrEmpty(xml))
        {
            using (StringReader reader = new StringReader(xml))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(MRTutorialProfile));
                tutorialProfile = serializer.Deserialize(reader) as MRTutorialProfile;
            }
        }
        else
        {
            tutorialProfile.init();
        }
    }

    private void loadAbilityFromStorage()
    {
        Global.selectedAbility = MRHelper.PlayerPrefsGetInt(SELECTED_ABILITY_KEY, -1);
    }

    /// <summary>
    /// Each slot defaults to -1 when unset. loadFromStorage does not call this method, but
    /// UnLockMonster does before changing the character.
    /// </summary>
    private void loadMonsterTrySavePosFromStorage()
    {
        for (int i = 0; i < characterProfile.MonsterTrySavePos.Length; i++)
        {
            characterProfile.MonsterTrySavePos[i] = MRHelper.PlayerPrefsGetInt(MONSTER_TRY_SAVE_POS_KEY + i, -1);
        }
    }

    private void loadMonsterExperienceProgressFromStorage()
    {
        // Parsed from text because the ulong does not fit PlayerPrefs' int storage. A missing key
        // reads as "0".
        monsterExperienceProgress = ulong.Parse(MRHelper.PlayerPrefsGetString(MONSTER_EXPERIENCE_PROGRESS, "0"));
    }

    private void loadMonsterEquipmentProgressFromStorage()
    {
        monsterEquipmentProgress = MRHelper.PlayerPrefsGetInt(MONSTER_EQUIPMENT_PROGRESS);
    }

    private void loadLevelStarsProgressFromStorage()
    {
        levelStarsProgress = MRHelper.PlayerPrefsGetInt(LEVEL_STARS_PROGRESS);
    }

    private void loadPlayerExperienceProgressFromStorage()
    {
        playerExperienceProgress = MRHelper.PlayerPrefsGetInt(PLAYER_EXPERIENCE_PROGRESS);
    }

    private void loadFriendAmountRewardProgressFromStorage()
    {
        // A missing key starts the threshold at 1, so the reward check is active from the start.
        friendRequireAmount = MRHelper.PlayerPrefsGetInt(FRIEND_AMOUNT_REWARD_PROGRESS, 1);
    }

    private void loadSendRobotGiftDateFromStorage()
    {
        sendfriendrobotdate = long.Parse(MRHelper.PlayerPrefsGetString(SEND_ROBOT_GIFT_DATE_KEY, "0"));
    }

    private void loadReceiveRobotGiftDateFromStorage()
    {
        receivefriendrobotdate = long.Parse(MRHelper.PlayerPrefsGetString(RECEIVE_ROBOT_GIFT_DATE_KEY, "0"));
    }

    /// <summary>
    /// Always leaves exactly three entries, with missing keys reading as 0, which is the free-slot
    /// value.
    /// </summary>
    private void loadConfirmReceiveRobotDateFromStorage()
    {
        if (confirmreceiverobotdate == null)
        {
            confirmreceiverobotdate = new List<long>();
        }
        confirmreceiverobotdate.Clear();
        for (int i = 0; i < 3; i++)
        {
            confirmreceiverobotdate.Add(long.Parse(MRHelper.PlayerPrefsGetString(CONFIRM_RECEIVE_ROBOT_DATE_KEY + i.ToString(), "0")));
        }
    }

    /// <summary>
    /// With nothing stored, the default uses the account id loaded earlier, the monster at
    /// MONSTER_INDEX_START and the items that monster has equipped, if its collection exists.
    /// </summary>
    private void loadOwnHelpMonsterProfileFromStorage()
    {
        ownHelpMonsterProfile = new MRHelpMonsterProfile();
        string xml = MRHelper.PlayerPrefsGetString(OWN_HELP_MONSTER_KEY);
        if (!string.IsNullOrEmpty(xml))
        {
            using (StringReader reader = new StringReader(xml))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(MRHelpMonsterProfile));
                ownHelpMonsterProfile = serializer.Deserialize(reader) as MRHelpMonsterProfile;
            }
        }
        else
        {
            ownHelpMonsterProfile.mrid = MrID;
            ownHelpMonsterProfile.monsterProfile = characterProfile.GetMRMonsterProfile(Global.MONSTER_INDEX_START);
            MRMonsterItemShopCollect collect = GetMonsterItemShopCollect(Global.MONSTER_INDEX_START);
            if (collect != null && collect.profiles != null)
            {
                foreach (MRItemShopProfile profile in collect.profiles)
                {
                    if (profile.ItemState == ItemState.EQUIP)
                    {
                        ownHelpMonsterProfile.equipItems.Add(profile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Built fresh from config each load with mrid 0. Each equipment id is looked up in the global
    /// item array, and an unknown id adds a null entry.
    /// </summary>
    private void loadRobotHelpMonsterProfileFromStorage()
    {
        robotHelpMonsterProfile = new MRHelpMonsterProfile[HelpMonsterInfoMgr.GetInstance().Count];
        for (int i = 0; i < HelpMonsterInfoMgr.GetInstance().Count; i++)
        {
            HelpMonsterInfo info = HelpMonsterInfoMgr.GetInstance().GetHelpMonsterInfo(i);
            robotHelpMonsterProfile[i] = new MRHelpMonsterProfile();
            robotHelpMonsterProfile[i].mrid = 0;
            robotHelpMonsterProfile[i].level = info.Level;
            robotHelpMonsterProfile[i].monsterProfile = new MRMonsterProfile();
            robotHelpMonsterProfile[i].monsterProfile.MonsterID = info.MonsterID;
            robotHelpMonsterProfile[i].monsterProfile.Level = info.MonsterLevel;
            
            for (int j = 0; j < info.Equipment.Length; j++)
            {
                robotHelpMonsterProfile[i].equipItems.Add(GetItemShopProfile(info.Equipment[j]));
            }
        }
    }
    /// <summary>
    /// A default object is created first, so gamedata is not null after loading.
    /// </summary>
    private void loadBasicUserGameDataFromStorage()
    {
        this.gamedata = new MRBasicGameDatas();
        string xml = MRHelper.PlayerPrefsGetString(USER_BASIC_GAME_DATA);
        if (!string.IsNullOrEmpty(xml))
        {
            using (StringReader reader = new StringReader(xml))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(MRBasicGameDatas));
                this.gamedata = serializer.Deserialize(reader) as MRBasicGameDatas;
            }
        }
    }

    private void loadSendFriendCountFromStorage()
    {
        sendgiftcount = MRHelper.PlayerPrefsGetInt(SEND_FRIEND_GIFT_COUNT_KEY);
    }
    #endregion

    #region saving methods

    /// <summary>
    /// Saves only selection, levels, bosses, character, tutorial, currency and abilities. Missions,
    /// challenges, shops, progress snapshots and help monsters have their own save methods.
    /// </summary>
    public void saveToStorage()
    {
        this.saveSelectedCharacterId();
        this.saveAllLevelProfilesToStorage();
        this.saveBossProfilesToStorage();
        this.saveCharacterProfilesToStorage();
        this.saveTutorialProfileToStorage();
        this.saveCurrencyToStorage();
        this.saveAbilityToStorage();
    }

    /// <summary>
    /// Updates Global.Language as well as the stored value, so the change applies before the next
    /// load.
    /// </summary>
    public void SaveLanguageToStorage(string language)
    {
        Global.Language = language;
        MRHelper.PlayerPrefsSetString(USER_LANGUAGE_KEY, language);
    }
    /// <summary>
    /// A duplicate id is ignored. A new id rewrites the whole list as JSON and marks it for sync.
    /// </summary>
    public void saveOfferGot(int offerid)
    {
        if (!offerGot.Contains(offerid))
        {
            offerGot.Add(offerid);
            string offerGotList =CALVINEX.MRGameUtility.ToJson<int>(offerGot);
            MRHelper.PlayerPrefsSetString(USER_OFFER_GOT, offerGotList);
            NetRequestManager.Mark(GetNetOfferGotString());
        }
    }
    /// <summary>
    /// The relive balance is written here as well, and it is included in the synced payload.
    /// </summary>
    public void saveCurrencyToStorage()
    {
        MRHelper.PlayerPrefsSetInt(USER_NORMAL_CURRENCY_KEY, this.NormalCurrency);
        MRHelper.PlayerPrefsSetInt(USER_SPECIAL_CURRENCY_KEY, this.SpecialCurrency);
        MRHelper.PlayerPrefsSetInt(USER_FRIENDSHIP_CURRENCY_KEY, this.FriendshipCurrency);
        MRHelper.PlayerPrefsSetInt(USER_RELIVE_CURRENCY_KEY, this.ReliveCurrency);
        NetRequestManager.Mark(GetNetCurrencyString());
    }

    public void saveCharacterProfilesToStorage()
    {
        saveCharacterProfileToStorage(this.characterProfile);
    }

    /// <summary>
    /// Writes only this powerup's state, but the sync snapshot covers the whole powerup array.
    /// </summary>
    public void savePowerupToStorage(MRShopPowerupProfile profile)
    {
        MRHelper.PlayerPrefsSetInt(MRDefine.POWERUP_PREFIX + profile.info, (int)profile.state);
        NetRequestManager.Mark(GetNetPowerUpString());
    }

    /// <summary>
    /// Writes state, count and level under three keys built from profile.info, then marks the whole
    /// ability array for sync.
    /// </summary>
    public void saveAbilityToStorage(MRShopAbilityProfile profile)
    {
        MRHelper.PlayerPrefsSetInt(MRDefine.ABILITY_PREFIX + profile.info, (int)profile.state);
        MRHelper.PlayerPrefsSetInt(MRDefine.ABILITY_COUNT + profile.info, profile.count);
        MRHelper.PlayerPrefsSetInt(MRDefine.ABILITY_LEVEL + profile.info, profile.level);
        NetRequestManager.Mark(GetNetAbilityString());
    }

    /// <summary>
    /// Serializes whichever profile is passed in, but the sync snapshot comes from the
    /// characterProfile field.
    /// </summary>
    public void saveCharacterProfileToStorage(MRCharacterProfile profile)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(MRCharacterProfile));
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, profile);
        MRHelper.PlayerPrefsSetString(CHARACTER_KEY_PREFIX, writer.ToString());
        NetRequestManager.Mark(GetNetCharacterString());
    }

    /// <summary>
    /// Writes one XML record per level, then marks the level list and star progress for sync once
    /// at the end.
    /// </summary>
    private void saveAllLevelProfilesToStorage()
    {
        for (int i = 0; i < levelProfiles.Count; i++)
        {
            MRLevelProfile profile = levelProfiles[i];
            string key = profile.key;

            XmlSerializer serializer = new XmlSerializer(typeof(MRLevelProfile));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, profile);
            MRHelper.PlayerPrefsSetString(LEVEL_KEY_PREFIX + key, writer.ToString());
        }
        NetRequestManager.Mark(GetNetLevelProfilesString());
    }

    /// <summary>
    /// A null profile skips the write but the level list is still marked for sync.
    /// </summary>
    public void saveSingleLevelProfilesToStorage(MRLevelProfile levelProfile)
    {
        if (levelProfile != null)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MRLevelProfile));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, levelProfile);
            MRHelper.PlayerPrefsSetString(LEVEL_KEY_PREFIX + levelProfile.key, writer.ToString());
        }
        NetRequestManager.Mark(GetNetLevelProfilesString());
    }

    public void saveExperienceProfilesToStorage(MRExperienceProfile profile)
    {
        MRHelper.PlayerPrefsSetInt(MRDefine.EXPERIENCE, profile.experience);
        MRHelper.PlayerPrefsSetInt(MRDefine.LEVEL, profile.level);
        NetRequestManager.Mark(GetNetExperienceProfileString());
    }

    public void saveDailyEventProfilesToStorage(MRDailyEventProfile profile)
    {
        MRHelper.PlayerPrefsSetInt(MRDefine.DATEPREFIX, profile.date);
        MRHelper.PlayerPrefsSetInt(MRDefine.COUNTPREFIX, profile.count);
        MRHelper.PlayerPrefsSetInt(MRDefine.ISREWARDPREFIX, profile.isReward);
        MRHelper.PlayerPrefsSetInt(MRDefine.YEARPREFIX, profile.year);
        MRHelper.PlayerPrefsSetString(MRDefine.REWARDDATE, profile.rewardDate);
        NetRequestManager.Mark(GetDailyEventString());
    }

    /// <summary>
    /// Returns false while daily-event data has not been loaded.
    /// </summary>
    public bool CheckNeedDailyEventReward()
    {
        if (dailyEventProfiles != null)
        {
            return dailyEventProfiles.CheckReward();
        }
        return false;
    }

    public void saveDailyBonusProfilesToStorage(MRDailyBonusProfile profile)
    {
        MRHelper.PlayerPrefsSetInt(MRDefine.BONUSDATE, profile.date);
        MRHelper.PlayerPrefsSetInt(MRDefine.BONUSYEAR, profile.year);
        MRHelper.PlayerPrefsSetInt(MRDefine.BONUSDAY, profile.day);
        MRHelper.PlayerPrefsSetString(MRDefine.BONUSREWARDDAY, profile.rewardDay);
        NetRequestManager.Mark(GetNetDailyRewardString());
    }

    public bool CheckNeedDailyBonus()
    {
        return dailyBonusProfile.CheckRewardDay();
    }

    /// <summary>
    /// Also replaces the held profile with the argument, so the sync snapshot and later reads match
    /// what was written.
    /// </summary>
    public void saveFreeItemProfileToStorage(MRFreeItemProfile profile)
    {
        freeItemProfile = profile;
        MRHelper.PlayerPrefsSetInt(MRDefine.FREEITEMMONSTER, profile.MonsterID);
        MRHelper.PlayerPrefsSetInt(MRDefine.FREEITEMID, profile.ItemID);
        MRHelper.PlayerPrefsSetInt(MRDefine.FREEITEMCOUNT, profile.Count);
        NetRequestManager.Mark(GetFreeItemProfileString());
    }

    /// <summary>
    /// Only counts are written. Equipped flags stay in memory, as
    /// loadEquippedItemProfileFromStorage resets them.
    /// </summary>
    public void saveEquippedItemProfileToStorage(MREquippedItemProfile profile)
    {
        for (int i = 0; i < profile.EquippedItems.Count; i++)
        {
            MRHelper.PlayerPrefsSetInt(profile.EquippedItems[i].Item, profile.EquippedItems[i].Count);
        }
        NetRequestManager.Mark(GetEquipItemProfileString());
    }

    //challenge
    public void saveChallengeProfilesTostorage()
    {
        // Deletes slots from the current count up to _challengeNum-1, then writes each profile
        // under its id. Example: two profiles with _challengeNum 3 deletes slot 2 and writes slots
        // 0 and 1. Ids outside 0..n-1 would leave records that the deletion misses.
        for (int i = (int)challengeProfiles.Length; i < MRUIDailyChallenge._challengeNum; i++)
        {
            MRHelper.PlayerPrefsDeleteKey(CHALLENGE_KEY_PREFIX + i.ToString());
        }
        foreach (MRChallengeProfile profile in challengeProfiles)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MRChallengeProfile));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, profile);
            MRHelper.PlayerPrefsSetString(CHALLENGE_KEY_PREFIX + profile.id.ToString(), writer.ToString());
        }
        NetRequestManager.Mark(GetChallangeProfileString());
    }

    //mission
    public void saveMissionProfilesTostorage()
    {
        // Every mission is rewritten under its own id on each call, changed or not.
        foreach (MRMissionProfile profile in missionProfiles)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MRMissionProfile));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, profile);
            MRHelper.PlayerPrefsSetString(MISSION_KEY_PREFIX + profile.id.ToString(), writer.ToString());
        }
        NetRequestManager.Mark(GetNetMissonProfileString());
    }

    /// <summary>
    /// A null list writes nothing, but bosses are still marked for sync.
    /// </summary>
    public void saveBossProfilesToStorage()
    {
        if (bossProfiles != null)
        {
            foreach (MRBossProfile bossProfile in bossProfiles)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(MRBossProfile));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, bossProfile);
                MRHelper.PlayerPrefsSetString(BOSS_KEY_PREFIX + bossProfile.bossType.ToString(), writer.ToString());
            }
        }
        NetRequestManager.Mark(GetBossProfileString());
    }

    /// <summary>
    /// Rewrites every item record of every monster. The single-item overload below writes only one.
    /// </summary>
    public void SaveMonsterItemShopToStorage()
    {
        for (int i = 0; i < monsterItemShopProfiles.Count; i++)
        {
            MRMonsterItemShopCollect collect = monsterItemShopProfiles[i];
            foreach (MRItemShopProfile profile in collect.profiles)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(MRItemShopProfile));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, profile);
                MRHelper.PlayerPrefsSetString(ITEM_SHOP_KEY + collect.id.ToString() + profile.id.ToString(), writer.ToString());
            }
        }
        NetRequestManager.Mark(GetMonsterItemShopString());
    }

    /// <summary>
    /// A null profile returns before anything is written or marked. collectId must be the monster
    /// id so the key matches the one the load reads.
    /// </summary>
    public void SaveMonsterItemShopToStorage(MRItemShopProfile profile, int collectId)
    {
        if (profile == null)
        {
            return;
        }
        XmlSerializer serializer = new XmlSerializer(typeof(MRItemShopProfile));
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, profile);
        MRHelper.PlayerPrefsSetString(ITEM_SHOP_KEY + collectId.ToString() + profile.id.ToString(), writer.ToString());
        NetRequestManager.Mark(GetMonsterItemShopString());
    }


    public void saveTutorialProfileToStorage()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(MRTutorialProfile));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, tutorialProfile);
            MRHelper.PlayerPrefsSetString(TUTORIAL_KEY, writer.ToString());
        }
        NetRequestManager.Mark(GetTutorialProfileString());
    }

    /// <summary>
    /// Each profile is also marked by the per-profile save, so the ability array is marked once per
    /// profile plus once more here.
    /// </summary>
    public void saveAbilityToStorage()
    {
        MRHelper.PlayerPrefsSetInt(SELECTED_ABILITY_KEY, SelectedAbility);

        foreach (MRShopAbilityProfile profile in this.shopAbilityProfiles)
        {
            this.saveAbilityToStorage(profile);
        }
        NetRequestManager.Mark(GetNetAbilityString());
    }

    /// <summary>
    /// Positions are synced through the character snapshot rather than a snapshot of their own.
    /// </summary>
    public void saveMonsterTrySavePosToStorage()
    {
        for (int i = 0; i < characterProfile.MonsterTrySavePos.Length; i++)
        {
            MRHelper.PlayerPrefsSetInt(MONSTER_TRY_SAVE_POS_KEY + i, characterProfile.MonsterTrySavePos[i]);
        }
        NetRequestManager.Mark(GetNetCharacterString());
    }



    /// <summary>
    /// Stores the value returned by the SelectedCharacterId getter, not the raw field.
    /// </summary>
    public void saveSelectedCharacterId()
    {
        MRHelper.PlayerPrefsSetInt(SELECTED_CHARACTER_KEY, this.SelectedCharacterId);
        NetRequestManager.Mark(GetNetSelectString());
    }

    /// <summary>
    /// Writes the passed object to storage, while the sync snapshot is taken from the
    /// globalUserData field.
    /// </summary>
    public void saveGlobalDataToStorage(MRGlobalUserData data)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(MRGlobalUserData));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, data);
            MRHelper.PlayerPrefsSetString(GLOBAL_KEY, writer.ToString());
        }
        NetRequestManager.Mark(GetGlobalProfileString());
    }


    /// <summary>
    /// Recomputes cumulative monster experience with the same formula as CheckUpdateByProgress and
    /// stores it as a string. It is synced inside the character snapshot, which also carries this
    /// value.
    /// </summary>
    public void saveMonsterExperienceProgressProfile()
    {
        ulong exp = 0;
        foreach (MRMonsterProfile monster in characterProfile.Monsters)
        {
            for (int i = 1; i <= monster.Level; i++)
            {
                if (i < monster.Level)
                {
                    MonsterLevelInfo levelinfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(monster.MonsterID, i);
                    exp += (ulong)levelinfo.EXP;
                }
                else
                {
                    exp += (ulong)monster.Experience;
                }
            }
        }

        monsterExperienceProgress = exp;
        MRHelper.PlayerPrefsSetString(MONSTER_EXPERIENCE_PROGRESS, monsterExperienceProgress.ToString());
        NetRequestManager.Mark(GetNetCharacterString());
    }

    /// <summary>
    /// Counts non-LOCK items across all monsters. It is marked with the item-shop snapshot, which
    /// carries this count.
    /// </summary>
    public void saveMonsterEquipmentProgressProfile()
    {
        int equip = 0;
        foreach (MRMonsterItemShopCollect collect in monsterItemShopProfiles)
        {
            for (int i = 0; i < collect.profiles.Count; i++)
            {
                if (collect.profiles[i].ItemState != ItemState.LOCK)
                {
                    equip++;
                }
            }
        }
        monsterEquipmentProgress = equip;
        MRHelper.PlayerPrefsSetInt(MONSTER_EQUIPMENT_PROGRESS, monsterEquipmentProgress);
        NetRequestManager.Mark(GetItemShopProfileString());
    }

    /// <summary>
    /// Sums starNums over every level profile with no filtering, unlike GetStars and
    /// GetTotalLevelStars.
    /// </summary>
    public void saveLevelStarsProgressProfile()
    {
        int stars = 0;
        foreach (MRLevelProfile level in levelProfiles)
        {
            for (int i = 0; i < level.starNums.Length; i++)
            {
                stars += level.starNums[i];
            }
        }

        levelStarsProgress = stars;
        MRHelper.PlayerPrefsSetInt(LEVEL_STARS_PROGRESS, levelStarsProgress);
        NetRequestManager.Mark(GetNetLevelProfilesString());
    }

    /// <summary>
    /// Maximum stars over levels whose chapter LockedLevel is 0. AllInOne levels count 9, Boss or
    /// Collect levels count 3, and other modes add nothing.
    /// </summary>
    public int GetTotalLevelStars()
    {
        int stars = 0;
        foreach (MRLevelProfile level in levelProfiles)
        {
            if (level.CurLevelInfo.ParentChapter.LockedLevel != 0)
            {
                continue;
            }
            if (level.CurLevelInfo.DefaultMode == MRMode.AllInOne)
            {
                stars += 9;
            }
            else if (level.CurLevelInfo.DefaultMode == MRMode.Boss || level.CurLevelInfo.DefaultMode == MRMode.Collect)
            {
                stars += 3;
            }
        }
        return stars;
    }

    /// <summary>
    /// Same cumulative experience formula as the player check in CheckUpdateByProgress.
    /// </summary>
    public void savePlayerExperienceProgressProfile()
    {
        int exp = 0;
        for (int i = 1; i <= characterProfile.characterLevel; i++)
        {
            if (i < characterProfile.characterLevel)
            {
                exp += GrowUpInfoMgr.GetInstance().GetExpByLevel(i);
            }
            else
            {
                exp += characterProfile.currentExperience;
            }
        }

        playerExperienceProgress = exp;
        MRHelper.PlayerPrefsSetInt(PLAYER_EXPERIENCE_PROGRESS, playerExperienceProgress);
        NetRequestManager.Mark(GetNetCharacterString());
    }

    /// <summary>
    /// Adds every positive best score of levels in chapters whose LockedLevel is 0. Zero and
    /// negative scores are ignored.
    /// </summary>
    public int GetTotalLevelsScore()
    {
        int score = 0;

        foreach (MRLevelProfile level in levelProfiles)
        {
            if (level.CurLevelInfo.ParentChapter.LockedLevel != 0)
            {
                continue;
            }
            for (int i = 0; i < level.bestScores.Length; i++)
            {
                if (level.bestScores[i].score > 0)
                {
                    score += level.bestScores[i].score;
                }
            }
        }
        return score;
    }
    /// <summary>
    /// Uses the same sum as GetTotalLevelsScore to set bestscore, but does not save.
    /// saveBasicUserGameDataToStorage has to follow for the value to persist.
    /// </summary>
    public void SetTotalLevelsScore()
    {
        if (gamedata != null)
        {
            int score = 0;

            foreach (MRLevelProfile level in levelProfiles)
            {
                if (level.CurLevelInfo.ParentChapter.LockedLevel != 0)
                {
                    continue;
                }
                for (int i = 0; i < level.bestScores.Length; i++)
                {
                    if (level.bestScores[i].score > 0)
                    {
                        score += level.bestScores[i].score;
                    }
                }
            }
            gamedata.bestscore = score;
        }
        else
        {
            Debug.Log("user basic game data null when total score");
        }

    }

    private void saveFriendAmountRewardProgressToStorage()
    {
        MRHelper.PlayerPrefsSetInt(FRIEND_AMOUNT_REWARD_PROGRESS, friendRequireAmount);
        NetRequestManager.Mark(GetFriendRequireAmountString());
    }

    /// <summary>
    /// Stores and syncs the stamp only when it differs from the current UTC value, which avoids
    /// repeated writes.
    /// </summary>
    public void SetSendRobotGiftDate()
    {
        if (sendfriendrobotdate != MRGameUtility.GetUTCTime())
        {
            sendfriendrobotdate = MRGameUtility.GetUTCTime();
            saveSendRobotGiftDateToStorage();
        }
    }

    private void saveSendRobotGiftDateToStorage()
    {
        MRHelper.PlayerPrefsSetString(SEND_ROBOT_GIFT_DATE_KEY, sendfriendrobotdate.ToString());
        NetRequestManager.Mark(GetNetRobotDateString());
    }

    public void SetReceiveRobotGiftDate()
    {
        if (receivefriendrobotdate != MRGameUtility.GetUTCTime())
        {
            receivefriendrobotdate = MRGameUtility.GetUTCTime();
            saveReceiveRobotGiftDateToStorage();
        }
    }

    private void saveReceiveRobotGiftDateToStorage()
    {
        MRHelper.PlayerPrefsSetString(RECEIVE_ROBOT_GIFT_DATE_KEY, receivefriendrobotdate.ToString());
        NetRequestManager.Mark(GetNetReceiveRobotDateString());
    }

    /// <summary>
    /// Frees only the first slot equal to receiveDate and writes "0" for that slot alone. No match
    /// changes nothing.
    /// </summary>
    public void SetConfirmReceiveRobotDate(long receiveDate)
    {
        if (confirmreceiverobotdate != null)
        {
            for (int i = 0; i < confirmreceiverobotdate.Count; i++)
            {
                if (confirmreceiverobotdate[i] == receiveDate)
                {
                    confirmreceiverobotdate[i] = 0;
                    saveConfirmReceiveRobotDateToStorage(i);
                    break;
                }
            }
        }
    }

    private void saveAllConfirmReceiveRobotDateToStorage()
    {
        for (int i = 0; i < confirmreceiverobotdate.Count; i++)
        {
            MRHelper.PlayerPrefsSetString(CONFIRM_RECEIVE_ROBOT_DATE_KEY + i.ToString(), confirmreceiverobotdate[i].ToString());
        }
        NetRequestManager.Mark(GetNetConfirmReceiveRobotDateString());
    }

    private void saveConfirmReceiveRobotDateToStorage(int dateIndex)
    {
        MRHelper.PlayerPrefsSetString(CONFIRM_RECEIVE_ROBOT_DATE_KEY + dateIndex.ToString(), "0");
        NetRequestManager.Mark(GetNetConfirmReceiveRobotDateString());
    }

    /// <summary>
    /// True when the stored help monster has the same id as the current monster, so the caller can
    /// skip SetOwnHelpMonsterProfile.
    /// </summary>
    public bool CheckOwnHelpMonsterProfile()
    {
        if (ownHelpMonsterProfile.monsterProfile.MonsterID == characterProfile.CurMonster.MonsterID)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the current monster and its equipped items into the own help profile, replacing the
    /// old item list, then saves and syncs.
    /// </summary>
    public void SetOwnHelpMonsterProfile()
    {
        ownHelpMonsterProfile.mrid = MrID;
        ownHelpMonsterProfile.monsterProfile = characterProfile.CurMonster;
        ownHelpMonsterProfile.equipItems.Clear();

        MRMonsterItemShopCollect collect = GetMonsterItemShopCollect(ownHelpMonsterProfile.monsterProfile.MonsterID);
        foreach (MRItemShopProfile profile in collect.profiles)
        {
            if (profile.ItemState == ItemState.EQUIP)
            {
                ownHelpMonsterProfile.equipItems.Add(profile);
            }
        }
        saveOwnHelpMonsterProfileToStorage();
    }

    public void saveOwnHelpMonsterProfileToStorage()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(MRHelpMonsterProfile));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, ownHelpMonsterProfile);
            MRHelper.PlayerPrefsSetString(OWN_HELP_MONSTER_KEY, writer.ToString());
        }
        NetRequestManager.Mark(GetOwnHelpMonsterProfileString());
    }

    /// <summary>
    /// Chooses the monster with the highest UseCount, keeping the earliest on ties, and stores its
    /// id and level in basic game data. Needs at least one monster at index 0.
    /// </summary>
    public void SetFavoriteMonsterInfo()
    {
        MRMonsterProfile favorite = characterProfile.Monsters[0];
        foreach (MRMonsterProfile monster in characterProfile.Monsters)
        {
            if (favorite.UseCount < monster.UseCount)
            {
                favorite = monster;
            }
        }

        if (gamedata != null)
        {
            gamedata.monsterid      = favorite.MonsterID;
            gamedata.monsterlevel   = favorite.Level;
            saveBasicUserGameDataToStorage();
        }
        else
        {
            Debug.Log("basic game data null when favorite monster");
        }
    }

    /// <summary>
    /// Fills userlevel from the character level only while it is still 0. Nothing is saved here.
    /// </summary>
    public void CheckBasicUserLevel()
    {
        if (gamedata.userlevel == 0)
        {
            gamedata.userlevel = characterProfile.characterLevel;
        }
    }

    public void saveBasicUserGameDataToStorage()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(MRBasicGameDatas));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, gamedata);
            MRHelper.PlayerPrefsSetString(USER_BASIC_GAME_DATA, writer.ToString());
        }
        NetRequestManager.Mark(GetBasicUserGameDataString());
    }

    /// <summary>
    /// Adds c, 1 by default, to the running count and saves it.
    /// </summary>
    public void SetSendFriendGiftCount(int c = 1)
    {
        sendgiftcount += c;
        saveSendFriendGiftCountToStorage();
        Debug.Log("送友情点数次数: " + sendgiftcount);
    }

    public void saveSendFriendGiftCountToStorage()
    {
        MRHelper.PlayerPrefsSetInt(SEND_FRIEND_GIFT_COUNT_KEY, sendgiftcount);
        NetRequestManager.Mark(GetSendFriendCountString());
    }
    #endregion

    #region reset/clear methods

    /// <summary>
    /// Nulls only the sub-profiles listed. Identity, balances, help monsters, robot dates and
    /// offers are left in place until loadFromStorage overwrites them.
    /// </summary>
    public void Reset()
    {
        this.gamedata = null;
        this.characterProfile = null;
        this.experienceProfile = null;
        this.levelProfiles = null;
        this.dailyEventProfiles = null;
        this.missionProfiles = null;
        this.challengeProfiles = null;
        this.bossProfiles = null;
        this.tutorialProfile = null;
        this.globalUserData = null;
        this.shopAbilityProfiles = null;
        this.shopPowerupProfiles = null;
        this.itemShopProfiles = null;
        this.monsterItemShopProfiles = null;
        this.equippedItemProfile = null;
        this.dailyBonusProfile = null;
        this.freeItemProfile = null;

    }

    /// <summary>
    /// PlayerPrefs.DeleteAll removes every stored key of the app, not only this profile's, and the
    /// reload then rebuilds defaults.
    /// </summary>
    public void ClearAll()
    {
        PlayerPrefs.DeleteAll();
        loadFromStorage();
    }

    /// <summary>
    /// Removes the single key named "-1" and reloads the whole profile.
    /// </summary>
    public void ClearNew()
    {
        PlayerPrefs.DeleteKey("-1");
        loadFromStorage();
    }

    public void SetSound(bool ismute)
    {
        Singleton<GameManager>.Instance.MusicOn = !ismute;
        Singleton<GameManager>.Instance.SoundOn = !ismute;
    }
    #endregion

    #region Mission
    /// <summary>
    /// Loops over the mission config count. For each unfinished mission, if the step for its
    /// current starNum (below 3) has this finish type, it adds amount. Missions and challenges are
    /// saved afterwards even when nothing changed.
    /// </summary>
    public void AddMissionCompleteNum(FinishModeType type, int amount)
    {
        for (int i = 0; i < MissionInfoMgr.GetInstance().Info.Count; i++)
        {
            if (missionProfiles[i].state == MissionState.NOCOMPLETE)
            {
                AchievementInfo info = MissionInfoMgr.GetInstance().GetInfoById(missionProfiles[i].id);
                if (info != null)
                {
                    // GetMissionProfile(i) looks up by id, so this relies on mission ids equalling
                    // array positions.
                    int starbit = GetMissionProfile(i).starNum;
                    if (starbit < 3 && info.GetInfoById(starbit)._finishtype == type)
                    {
                        missionProfiles[i].completeNum += amount;
                    }
                }
            }
        }
        saveMissionProfilesTostorage();
        saveChallengeProfilesTostorage();
    }

    /// <summary>
    /// Raises the count to amount but never lowers it. Example: 4 becomes 7 for amount 7 and stays
    /// 4 for amount 3. Each raise saves at once, so several matches save several times.
    /// </summary>
    public void SetMissionCompleteNum(FinishModeType type, int amount)
    {
        for (int i = 0; i < MissionInfoMgr.GetInstance().Info.Count; i++)
        {
            if (missionProfiles[i].state == MissionState.NOCOMPLETE)
            {
                AchievementInfo info = MissionInfoMgr.GetInstance().GetInfoById(missionProfiles[i].id);
                if (info != null)
                {
                    int starbit = GetMissionProfile(i).starNum;
                    if (starbit < 3 && info.GetInfoById(starbit)._finishtype == type)
                    {
                        if (missionProfiles[i].completeNum < amount)
                        {
                            missionProfiles[i].completeNum = amount;
                            saveMissionProfilesTostorage();
                            saveChallengeProfilesTostorage();
                        }

                    }
                }
            }
        }
    }
    #endregion

    #region Challenge
    /// <summary>
    /// Adds amount to every challenge of this finish type without saving. Once a count reaches its
    /// target, ShowChallengeComplete saves and queues newly completed ones, so progress below the
    /// target is persisted by other save calls.
    /// </summary>
    public void AddChallengeCompleteNum(FinishModeType type, int amount)
    {
        for (int i = 0; i < challengeProfiles.Length; i++)
        {
            ChallengeInfo info = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(challengeProfiles[i].xmlId);
            if (info._finishtype == type)
            {
                challengeProfiles[i].completeNum += amount;
                if (challengeProfiles[i].completeNum >= info._num)
                {
                    ShowChallengeComplete();
                }
            }
        }
    }
    #endregion

    #region powerup
    /// <summary>
    /// Takes a position, not a config id. loadPowerup places config id POWERUP_ID_PREFIX + i at
    /// position i.
    /// </summary>
    public MRShopPowerupProfile GetPowerupProfileByID(int id)
    {
        return shopPowerupProfiles[id];
    }
    #endregion

    #region ability
    /// <summary>
    /// Ability ids start at 1, so id 1 reads position 0.
    /// </summary>
    public MRShopAbilityProfile GetAbilityProfileByID(int id)
    {
        return shopAbilityProfiles[id - 1];
    }

    /// <summary>
    /// Returns the assigned profile whose info matches the current monster's equipped skill, or
    /// null.
    /// </summary>
    public MRShopAbilityProfile GetCurAbilityProfile()
    {
        foreach (MRShopAbilityProfile profile in shopAbilityProfiles)
        {
            if (profile.state == AbilityState.assign && profile.info == characterProfile.CurMonster.EquipSkill)
            {
                return profile;
            }
        }
        return null;

    }
    public MRShopAbilityProfile[] GetAbilityProfile()
    {
        return shopAbilityProfiles;
    }

    /// <summary>
    /// Talent data is chosen by the current monster's level. The next method chooses it by
    /// MonsterModel instead.
    /// </summary>
    public TalentBaseInfo GetCurTakentInfo()
    {
        MonsterInfo monsterinfo = MonsterInfoMgr.GetInstance().getInfoById(characterProfile.CurMonster.MonsterID);
        return TalentLevelInfoMgr.Instance.GetTalentLevelInfo(monsterinfo.TalentID, characterProfile.CurMonster.Level);
    }

    public TalentBaseInfo GetTalentInfoByModel()
    {
        MonsterInfo monsterinfo = MonsterInfoMgr.GetInstance().getInfoById(characterProfile.CurMonster.MonsterID);
        return TalentLevelInfoMgr.Instance.GetTalentLevelInfo(monsterinfo.TalentID, characterProfile.CurMonster.MonsterModel);
    }
    public TalentBaseInfo GetSelectedTakenInfo(MRMonsterProfile info)
    {
        return TalentLevelInfoMgr.Instance.GetTalentLevelInfo(info.GetMonsterInfo.TalentID, info.Level);
    }

    /// <summary>
    /// Strength and stamina lookups take the monster id together with the matching upgrade level.
    /// </summary>
    public StrengthBaseInfo GetCurStrengthInfo()
    {
        return StrengthLevelInfoMgr.Instance.GetStrengthLevelInfo(characterProfile.CurMonster.MonsterID, characterProfile.CurMonster.StrengthLevel);
    }
    public StrengthBaseInfo GetSelectedStrengthInfo(MRMonsterProfile info)
    {
        return StrengthLevelInfoMgr.Instance.GetStrengthLevelInfo(info.MonsterID, info.StrengthLevel);
    }

    public StaminaBaseInfo GetCurStaminaInfo()
    {
        return StaminaLevelInfoMgr.Instance.GetStaminaLevelInfo(characterProfile.CurMonster.MonsterID, characterProfile.CurMonster.StaminaLevel);
    }
    public StaminaBaseInfo GetSelectedStaminaInfo(MRMonsterProfile info)
    {
        return StaminaLevelInfoMgr.Instance.GetStaminaLevelInfo(info.MonsterID, info.StaminaLevel);
    }
    #endregion

    #region npc
    public NpcInfo GetNpcInfoByType(StageObjectType type, int level)
    {
        return NpcInfoMgr.GetInstance().GetInfoByType(type, level);
    }
    #endregion

    #region util
    /// <summary>
    /// Clears the complete flag on every level profile and saves them all.
    /// </summary>
    public void CompleteAllLevels()
    {
        foreach (MRLevelProfile profile in levelProfiles)
        {
            profile.complete = false;
        }
        this.saveAllLevelProfilesToStorage();
    }

    /// <summary>
    /// Returns true only during the tutorial, when the current monster is not the start monster and
    /// has fatigue of 1 or less, and in that case nothing is consumed. Otherwise it consumes
    /// fatigue, saves if the character profile reports a change, and returns false.
    /// </summary>
    public bool ConsumeFatigue()
    {
        if (this.tutorialProfile.progress != MRTutorialProgress.Finished)
        {
            if (this.characterProfile.CurMonster.MonsterID != Global.MONSTER_INDEX_START && this.characterProfile.CurMonster.currentfatigue <= 1)
            {
                return true;
            }
        }

        if (this.characterProfile.ConsumeFatigue())
        {
            this.saveCharacterProfilesToStorage();
        }
        return false;
    }

    /// <summary>
    /// Saves only when the flag actually changes.
    /// </summary>
    public void NeedRecoverFatigue(bool need, int id)
    {
        if (characterProfile.GetMRMonsterProfile(id).needRecoverStamina != need)
        {
            characterProfile.GetMRMonsterProfile(id).needRecoverStamina = need;
            this.saveCharacterProfilesToStorage();
        }
    }

    private void RecoverFatigue()
    {
        if (characterProfile == null)
        {
            return;
        }
        if (this.characterProfile.RecoverFatigue())
        {
            this.saveCharacterProfilesToStorage();
        }
    }

    /// <summary>
    /// Checks and spends SpecialCurrency (crystals), opening the crystal shop on a shortfall.
    /// Currency is taken only after the character profile reports a recovery, so a failed recovery
    /// costs nothing.
    /// </summary>
    public bool RecoverFatigueByGold(int price)
    {
        if (CheckHasEnoughCurrency(false, price, true))
        {
            if (this.characterProfile.RecoverFatigueByGold())
            {
                ConsumeCurrency(MRCurrencyType.Crystal, price, EventName.other + ":" + EventName.one + EventName.fatigue);
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Same flow as the single recovery, but through RecoverAllFatigueByGold and with a different
    /// analytics label.
    /// </summary>
    public bool RecoverAllFatigueByGold(int price)
    {
        if (CheckHasEnoughCurrency(false, price, true))
        {
            if (this.characterProfile.RecoverAllFatigueByGold())
            {
                ConsumeCurrency(MRCurrencyType.Crystal, price, EventName.other + ":" + EventName.all + EventName.fatigue);
                return true;
            }
            return false;
        }
        return false;
    }

    public int GetNeedFatigue()
    {
        return this.characterProfile.CurMonster.GetNeedFatigue();
    }

    private void RecoverRest()
    {
        if (characterProfile == null)
        {
            return;
        }
        if (this.characterProfile.RecoverRest())
        {
            this.saveCharacterProfilesToStorage();
        }
    }

    /// <summary>
    /// Pass-through to the character profile. The result and any saving depend on that profile.
    /// </summary>
    public bool ConsumeStamina(StaminaCostType Type, float multiplier = 1, float maxRate = 1, float speedRate = 1)
    {
        return characterProfile.ConsumeStamina(Type, multiplier, maxRate, speedRate);
    }

    public bool IsStaminaEnough(StaminaCostType Type, float multiplier = 1)
    {
        return characterProfile.IsStaminaEnough(Type, multiplier);
    }
    /// <summary>
    /// Skips recovery while nothing is loaded or when the current monster cannot recover.
    /// </summary>
    public void RecoverEnergy(float maxRate = 1, float speedRate = 1)
    {
       
        if (characterProfile == null||!characterProfile.CurMonster.canRecover)
        {
            return;
        }
        characterProfile.RecoverEnergy(maxRate, speedRate);
    }

    public void ResetStamina(float maxRate = 1)
    {
        if (characterProfile == null)
        {
            return;
        }
        characterProfile.ResetStamina(maxRate);
    }
    /// <summary>
    /// 升级time条时的奖励
    /// </summary>
    public void LootReward()
    {
        // Levels up first, so the reward lookups use the new level. Award type 1 pays coins, type
        // 2 pays crystals, and any other type pays nothing, though the character is saved in every
        // case.
        this.characterProfile.LevelUp();

        switch (RewardInfoMgr.GetInstance().GetAwardTypeByLevel(this.characterProfile.characterLevel))
        {
            case 1:
                AwardCurrency(MRCurrencyType.Coin, RewardInfoMgr.GetInstance().GetAwardValueByLevel(this.characterProfile.characterLevel), EventName.userlevelup);
                break;
            case 2:
                AwardCurrency(MRCurrencyType.Crystal, RewardInfoMgr.GetInstance().GetAwardValueByLevel(this.characterProfile.characterLevel), EventName.userlevelup);
                break;
        }
        saveCharacterProfilesToStorage();
    }

    /// <summary>
    /// 签到奖励
    /// </summary>
    public void DailyEventReward(MRCurrencyType type = MRCurrencyType.Coin, int amount = 0)
    {
        // Reward entries cycle with period MaxCount+1 using count-1. Example: MaxCount 6 and count
        // 9 give index 8 % 7 = 1, and since 8 > 6 the AwardValueNew amount is paid.
        DailyEventInfo info = DailyEventInfoMgr.GetInstance().getInfoById((dailyEventProfiles.count - 1) % (DailyEventInfoMgr.MaxCount + 1));
        switch (info.Awardtype)
        {
            case 1:
                AwardCurrency(MRCurrencyType.Coin, ((dailyEventProfiles.count - 1) > DailyEventInfoMgr.MaxCount ? info.AwardValueNew : info.Awardvalue), EventName.signin);
                break;
            case 2:
                AwardCurrency(MRCurrencyType.Crystal, ((dailyEventProfiles.count - 1) > DailyEventInfoMgr.MaxCount ? info.AwardValueNew : info.Awardvalue), EventName.signin);
                break;
            // Type 3 ignores the config amount and pays the caller's type and amount.
            case 3:
                int currency = amount;
                AwardCurrency(type, currency, EventName.signin);
                break;
            // Type 4 unlocks a configured item for a configured monster by setting it to BUY,
            // saves that item, and refreshes equipment progress. It logs a zero-value reward.
            case 4:
                DailyEventInfo eventInfo = DailyEventInfoMgr.GetInstance().getInfoById((dailyEventProfiles.count - 1) % (DailyEventInfoMgr.MaxCount + 1));
                Singleton<MRAnalytics>.Instance.LogReward(0, EventName.signin + ":" + eventInfo.Awardname);
                MRMonsterItemShopCollect collect = GetMonsterItemShopCollect(eventInfo.RewardMonsterID);
                MRItemShopProfile profile = GetItemShopProfile(collect, eventInfo.RewardItemID);
                profile.ItemState = ItemState.BUY;
                SaveMonsterItemShopToStorage(profile, collect.id);
                saveMonsterEquipmentProgressProfile();
                break;
        }
        saveDailyEventProfilesToStorage(dailyEventProfiles);

        // The log labels every type other than 1 as Crystal and always records the config
        // Awardvalue.
        Dictionary<string, string> eventDic = new Dictionary<string, string>()
            {
                {"day", (dailyEventProfiles.count - 1).ToString()},
                {"type", info.Awardtype == 1 ? "Gold" : "Crystal"},
                {"amount", info.Awardvalue.ToString()}
            };
        Singleton<MRAnalytics>.Instance.LogEvent("daily_reward_claimed", eventDic);
    }

    /// <summary>
    /// After today's claim (isReward 1) it returns the entry just claimed at count-1, otherwise the
    /// next one at count. Example: count 3 and not yet claimed gives index 3 % (MaxCount+1).
    /// </summary>
    public DailyEventInfo GetTodayDailyEventInfo()
    {
        if (dailyEventProfiles != null)
        {
            if (dailyEventProfiles.isReward == 1)
            {
                return DailyEventInfoMgr.GetInstance().getInfoById((dailyEventProfiles.count - 1) % (DailyEventInfoMgr.MaxCount + 1));
            }
            return DailyEventInfoMgr.GetInstance().getInfoById(dailyEventProfiles.count % (DailyEventInfoMgr.MaxCount + 1));
        }
        return null;
    }

    /// <summary>
    /// True once the day count has passed MaxCount, the point where DailyEventReward switches to
    /// AwardValueNew. It uses count-1 after today's claim so the answer does not change on
    /// claiming.
    /// </summary>
    public bool CheckDailyEventDateNew()
    {
        if (dailyEventProfiles != null)
        {
            if (dailyEventProfiles.isReward == 1)
            {
                return (dailyEventProfiles.count - 1) > DailyEventInfoMgr.MaxCount;
            }
            return dailyEventProfiles.count > DailyEventInfoMgr.MaxCount;
        }
        return false;
    }

    public bool CheckEquippedItem(string item)
    {
        foreach (MREquippedItem i in equippedItemProfile.EquippedItems)
        {
            if (i.Item == item && i.IsEquipped)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Equips only when equip is true and the count is positive. Every other case unequips and
    /// returns false. Nothing is saved because equipped flags are not stored.
    /// </summary>
    public bool SetEquippedItem(string item, bool equip)
    {
        foreach (MREquippedItem i in equippedItemProfile.EquippedItems)
        {
            if (i.Item == item)
            {
                if (i.Count > 0)
                {
                    if (equip)
                    {
                        i.IsEquipped = true;
                        return true;
                    }
                }
                i.IsEquipped = false;
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 2 when an equipped item was used and 1 otherwise. Each use takes one from the count,
    /// unequips the item at zero or below, logs the use, and saves the counts.
    /// </summary>
    public int UseEquippedItem(string item)
    {
        foreach (MREquippedItem i in equippedItemProfile.EquippedItems)
        {
            if (i.Item == item && i.IsEquipped)
            {
                i.Count--;
                if (i.Count <= 0)
                {
                    i.IsEquipped = false;
                }
                Singleton<MRAnalytics>.Instance.LogUse(PowerupItemMgr.GetInstance().getInfoByName(i.Item).name, 1);
                saveEquippedItemProfileToStorage(equippedItemProfile);
                return 2;
            }
        }
        return 1;
    }

    /// <summary>
    /// Saves once for each item it unequips, so nothing is written when nothing was equipped.
    /// </summary>
    public void ResetItemEquipped()
    {
        foreach (MREquippedItem i in equippedItemProfile.EquippedItems)
        {
            if (i.IsEquipped)
            {
                i.IsEquipped = false;
                saveEquippedItemProfileToStorage(equippedItemProfile);
            }
        }
    }
    #endregion util

    #region character

    /// <summary>
    /// uimonsterselect  设置当前角色
    /// </summary>
    /// <param name="curSelectIndex"></param>
    public void SetCurMonster(int curSelectIndex)
    {
        // The setter ignores the value while characterProfile is null. The save then stores
        // whatever the getter returns.
        this.SelectedCharacterId = curSelectIndex;
        this.saveSelectedCharacterId();
    }
    /// <summary>
    /// UIMonsterSelect 解锁角色
    /// </summary>
    /// <param name="curSelectIndex"></param>
    public bool UnLockMonster(int curSelectIndex)
    {
        int needshow = curSelectIndex + Global.MONSTER_INDEX_START;

        // Loads saved try positions into the character profile before the unlock and writes them
        // back afterwards, then saves the character. The result is always true.
        this.loadMonsterTrySavePosFromStorage();

        this.characterProfile.UnLockMonster(curSelectIndex);

        this.saveMonsterTrySavePosToStorage();

        this.saveCharacterProfilesToStorage();

        return true;
    }
    /// <summary>
    /// UIAblilitySelect 设置能力
    /// </summary>
    /// <param name="curSelectIndex"></param>
    public void UnLockAbility(int curSelectIndex)
    {
        if (shopAbilityProfiles[curSelectIndex].state == AbilityState.locked)//数据库没有记录，则能力未解锁状态
        {
            // Only a locked ability moves to buyed. The in-game notice shows only when the common
            // UI entry exists, and the abilities are saved.
            shopAbilityProfiles[curSelectIndex].state = AbilityState.buyed;
            MRUICommonInGame commaninui = (MRUICommonInGame)UIManager.Instance.UIs[Convert.ToInt32(MRUIType.UICommonInGame)];
            if (commaninui != null)
            {
                commaninui.showUnlockskill(shopAbilityProfiles[curSelectIndex].Info.AbilityType);
            }
            this.saveAbilityToStorage();
        }
    }

    /// <summary>
    /// Marks as assigned every unlocked profile whose info equals the index. Other profiles keep
    /// their state, and all abilities are saved.
    /// </summary>
    public void SetCurAbility(int curSelectIndex)
    {

        foreach (MRShopAbilityProfile profile in shopAbilityProfiles)
        {

            if (profile.state != AbilityState.locked)
            {
                int selected = curSelectIndex;
                if (profile.info == selected)
                {
                    profile.state = AbilityState.assign;
                }
            }

        }

        this.saveAbilityToStorage();
    }
    #endregion character

    #region mode
    public void SetAllLevelMode(int chapter, MRMode mode)
    {
        foreach (MRLevelProfile levelProfile in levelProfiles)
        {
            // Changes only unlocked levels of the given chapter whose default mode is AllInOne and
            // whose StageName is not "Tutorial Level". It then saves all level profiles.
            if (levelProfile.CurLevelInfo.ParentChapter.Id == chapter && levelProfile.CurLevelInfo.DefaultMode == MRMode.AllInOne && levelProfile.CurLevelInfo.StageName != "Tutorial Level" && !IsLevelLocked(levelProfile.CurLevelInfo))
            {
                levelProfile.CurLevelInfo.SetLevelMode(mode);
            }
        }
        this.saveAllLevelProfilesToStorage();
    }

    /// <summary>
    /// Kept in Global.selectedLevels in memory only, one entry per chapter, and replaced on each
    /// call.
    /// </summary>
    public void SetSelectedLevel(int chapter, LevelInfo info)
    {
        if (Global.selectedLevels.ContainsKey(chapter))
        {
            Global.selectedLevels[chapter] = info;
        }
        else
        {
            Global.selectedLevels.Add(chapter, info);
        }
    }

    /// <summary>
    /// Returns null for a chapter with no selection.
    /// </summary>
    public LevelInfo GetSelectedLevel(int chapter)
    {
        if (!Global.selectedLevels.ContainsKey(chapter))
        {
            return null;
        }
        return Global.selectedLevels[chapter];
    }
    #endregion
    #region NetData
    /// <summary>
    /// Converts the daily event profile to JSON, parses it into a JsonObject, and wraps it under
    /// the name MRGameUtility.GetMemberName returns for the field expression. It also logs the
    /// result. The other object snapshots below follow the same pattern.
    /// </summary>
    public SimpleJson.JsonObject GetNetDailyRewardString()
    {
        string str = JsonUtility.ToJson(this.dailyEventProfiles);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRDailyEventProfile>> exp = () => this.dailyEventProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        UnityEngine.Debug.Log(dataObj.ToString());
        return dataObj;
    }

    /// <summary>
    /// Fixed keys are used here instead of expression-derived names. Relive is included with the
    /// other three balances.
    /// </summary>
    public SimpleJson.JsonObject GetNetCurrencyString()
    {
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        dataObj.Add("coin", this.coin);
        dataObj.Add("crystal", this.crystal);
        dataObj.Add("friendship", this.friendship);
        dataObj.Add("relive", this.relive);
        return dataObj;
    }

    /// <summary>
    /// Reads the raw fields, so the help-monster override in the SelectedCharacterId getter does
    /// not affect this payload.
    /// </summary>
    public SimpleJson.JsonObject GetNetSelectString()
    {
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        dataObj.Add("selectedAbility", this.selectedAbility);
        dataObj.Add("selectedCharacterId", this.selectedCharacterId);
        return dataObj;
    }

    /// <summary>
    /// Also carries the monster and player experience snapshots, which is why their save methods
    /// mark this payload.
    /// </summary>
    public SimpleJson.JsonObject GetNetCharacterString()
    {
        string str = JsonUtility.ToJson(characterProfile);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRCharacterProfile>> exp = () => this.characterProfile;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        Expression<Func<ulong>> exp2 = () => this.monsterExperienceProgress;
        string fieldName2 = MRGameUtility.GetMemberName(exp2);
        dataObj.Add(fieldName2, monsterExperienceProgress);
        Expression<Func<int>> exp3 = () => this.playerExperienceProgress;
        string fieldName3 = MRGameUtility.GetMemberName(exp3);
        dataObj.Add(fieldName3, playerExperienceProgress);
        return dataObj;
    }


    /// <summary>
    /// The list is added as it is instead of being round-tripped through JSON text.
    /// </summary>
    public SimpleJson.JsonObject GetNetOfferGotString()
    {
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<List<int>>> exp2 = () => this.offerGot;
        string fieldName2 = MRGameUtility.GetMemberName(exp2);
        dataObj.Add(fieldName2, offerGot);
        return dataObj;
    }

    /// <summary>
    /// Array and list snapshots go through MRGameUtility.ToJson and are parsed as a JsonArray
    /// rather than a JsonObject.
    /// </summary>
    public SimpleJson.JsonObject GetNetPowerUpString()
    {
        string str = MRGameUtility.ToJson(shopPowerupProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRShopPowerupProfile[]>> exp = () => this.shopPowerupProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }
    public SimpleJson.JsonObject GetNetAbilityString()
    {
        string str = MRGameUtility.ToJson(shopAbilityProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRShopAbilityProfile[]>> exp = () => this.shopAbilityProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    /// <summary>
    /// Carries the star snapshot along with the level list, matching the level and star save
    /// methods that mark it.
    /// </summary>
    public SimpleJson.JsonObject GetNetLevelProfilesString()
    {
        string str = MRGameUtility.ToJson(levelProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<List<MRLevelProfile>>> exp = () => this.levelProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        Expression<Func<int>> exp2 = () => this.levelStarsProgress;
        string fieldName2 = MRGameUtility.GetMemberName(exp2);
        dataObj.Add(fieldName2, this.levelStarsProgress);
        return dataObj;
    }
    public SimpleJson.JsonObject GetNetExperienceProfileString()
    {
        string str = JsonUtility.ToJson(experienceProfile);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRExperienceProfile>> exp = () => this.experienceProfile;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }
    public SimpleJson.JsonObject GetFreeItemProfileString()
    {
        string str = JsonUtility.ToJson(freeItemProfile);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRFreeItemProfile>> exp = () => this.freeItemProfile;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }
    public SimpleJson.JsonObject GetNetMissonProfileString()
    {
        string str = MRGameUtility.ToJson(missionProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRMissionProfile[]>> exp = () => this.missionProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    public SimpleJson.JsonObject GetChallangeProfileString()
    {
        string str = MRGameUtility.ToJson(challengeProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRChallengeProfile[]>> exp = () => this.challengeProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    public SimpleJson.JsonObject GetBossProfileString()
    {
        string str = MRGameUtility.ToJson(bossProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<List<MRBossProfile>>> exp = () => this.bossProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    public SimpleJson.JsonObject GetTutorialProfileString()
    {
        string str = JsonUtility.ToJson(tutorialProfile);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRTutorialProfile>> exp = () => this.tutorialProfile;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    public SimpleJson.JsonObject GetGlobalProfileString()
    {
        string str = JsonUtility.ToJson(globalUserData);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRGlobalUserData>> exp = () => this.globalUserData;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    /// <summary>
    /// The global item array travels with the equipment progress count.
    /// </summary>
    public SimpleJson.JsonObject GetItemShopProfileString()
    {
        string str = MRGameUtility.ToJson(itemShopProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRItemShopProfile[]>> exp = () => this.itemShopProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        Expression<Func<int>> exp2 = () => this.monsterEquipmentProgress;
        string fieldName2 = MRGameUtility.GetMemberName(exp2);
        dataObj.Add(fieldName2, monsterEquipmentProgress);
        return dataObj;
    }

    /// <summary>
    /// The per-monster collections travel with the same equipment progress count.
    /// </summary>
    public SimpleJson.JsonObject GetMonsterItemShopString()
    {
        string str = MRGameUtility.ToJson(monsterItemShopProfiles);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<List<MRMonsterItemShopCollect>>> exp = () => this.monsterItemShopProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        Expression<Func<int>> exp2 = () => this.monsterEquipmentProgress;
        string fieldName2 = MRGameUtility.GetMemberName(exp2);
        dataObj.Add(fieldName2, monsterEquipmentProgress);
        return dataObj;
    }

    public SimpleJson.JsonObject GetEquipItemProfileString()
    {
        string str = JsonUtility.ToJson(equippedItemProfile);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MREquippedItemProfile>> exp = () => this.equippedItemProfile;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }
    public SimpleJson.JsonObject GetSendFriendsGiftString()
    {
        string str = MRGameUtility.ToJson(sendFriendsGifts);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<List<MRGiftData>>> exp = () => this.sendFriendsGifts;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }
    public SimpleJson.JsonObject GetDailyEventString()
    {
        string str = JsonUtility.ToJson(this.dailyEventProfiles);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRDailyEventProfile>> exp = () => this.dailyEventProfiles;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }
    /// <summary>
    /// Sends the current threshold, including -1 when the reward is off.
    /// </summary>
    public SimpleJson.JsonObject GetFriendRequireAmountString()
    {
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        dataObj.Add("friendRequireAmount", this.friendRequireAmount);
        return dataObj;
    }

    public SimpleJson.JsonObject GetSendFriendCountString()
    {
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        dataObj.Add("sendgiftcount", this.sendgiftcount);
        return dataObj;
    }

    public SimpleJson.JsonObject GetOwnHelpMonsterProfileString()
    {
        string str = JsonUtility.ToJson(this.ownHelpMonsterProfile);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRHelpMonsterProfile>> exp = () => this.ownHelpMonsterProfile;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    public SimpleJson.JsonObject GetFriendHelpMonsterProfileString()
    {
        string str = MRGameUtility.ToJson(friendHelpMonsterProfile);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<List<MRHelpMonsterProfile>>> exp = () => this.friendHelpMonsterProfile;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    public SimpleJson.JsonObject GetBasicUserGameDataString()
    {
        string str = JsonUtility.ToJson(this.gamedata);
        SimpleJson.JsonObject obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonObject;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<MRBasicGameDatas>> exp = () => this.gamedata;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }

    /// <summary>
    /// Robot send and receive stamps are sent as raw long values under fixed keys.
    /// </summary>
    public SimpleJson.JsonObject GetNetRobotDateString()
    {
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        dataObj.Add("sendfriendrobotdate", this.sendfriendrobotdate);
        return dataObj;
    }

    public SimpleJson.JsonObject GetNetReceiveRobotDateString()
    {
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        dataObj.Add("receivefriendrobotdate", this.receivefriendrobotdate);
        return dataObj;
    }

    /// <summary>
    /// All three confirm slots are sent together, free slots included as 0.
    /// </summary>
    public SimpleJson.JsonObject GetNetConfirmReceiveRobotDateString()
    {
        string str = MRGameUtility.ToJson(confirmreceiverobotdate);
        SimpleJson.JsonArray obj = SimpleJson.SimpleJson.DeserializeObject(str) as SimpleJson.JsonArray;
        SimpleJson.JsonObject dataObj = new SimpleJson.JsonObject();
        Expression<Func<List<long>>> exp = () => this.confirmreceiverobotdate;
        string fieldName = MRGameUtility.GetMemberName(exp);
        dataObj.Add(fieldName, obj);
        return dataObj;
    }
    #endregion
}
