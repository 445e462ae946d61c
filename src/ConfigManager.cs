/*
 * Loads the game's XML data tables and hands each table's text to the manager that owns it.
 * InitFileNames fills a map from table key to IInfoManager. InitXml loads a TextAsset for each key
 * through MRAssetManager and collects the texts. parseXmls then calls Rest and parseXML on every
 * registered manager. Init runs InitFileNames before InitXml, because InitXml only loads keys
 * already in the map. parseXmls can also be called directly with texts keyed the same way.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigManager : Singleton<ConfigManager>
{
    /// <summary>
    /// Every value in this block also appears as a literal key in InitFileNames. Keys are compared
    /// case-sensitively and are passed as asset names to Load, so ShaderTables keeps its capitals.
    /// </summary>
    private const string XF_GROUP_UP = "growup";

    private const string XF_MONSTER = "monster";

    private const string XF_MONSTERLEVEL = "monsterlevelinfo";

    private const string XF_OBJECTIVE = "objective";

    private const string XF_TRACK = "track";

    private const string XF_CAMPAIGN = "campaign";

    private const string XF_TROPHIES = "trophies";

    private const string XF_STAGEOBJECT = "stage_ob";

    private const string XF_EXCHANGE = "exchange";

    private const string XF_SHOP = "shop";

    private const string XF_SHADER = "ShaderTables";

    private const string XF_POWERUP = "powerup";

    private const string XF_ABILITY = "ability";

    private const string XF_DROPINFO = "dropinfo";

    private const string XF_TALENT = "talent";

    private const string XF_TALENTLEVEL = "talentlevelinfo";

    private const string XF_TUTORIAL = "tutorial";

    private const string XF_GAMEPLAY = "gameplay";

    private const string XF_PICKUPZONE = "pickupzone";

    private const string XF_MISSION = "mission";

    private const string XF_DAILYEVENT = "dailyevent";

    private const string XF_STRENGTH = "strength";

    private const string XF_NPCINFO = "npcinfo";

    private const string XF_CROSSNPC = "crossnpc";

    private const string XF_REWARDINFO = "reward";

    private const string XF_SKILLLEVELINFO = "skilllevelinfo";

    private const string XF_STAMINALEVELINFO = "stamina";

    private const string XF_HEALTHLEVELINFO = "health";

    private const string XF_TIPINFO = "tip";

    private const string XF_CURRENCY = "currency";

    private const string XF_CHALLENGE = "dailychallenge";

    private const string XF_POWERUPITEM = "powerupitem";

    private const string XF_RANDOMITEM = "randomitem";

    private const string XF_STATEONHEAD = "stateonhead";

    private const string XF_UPGRADETCINFO = "upgradetimecrystal";

    private const string XF_SKYMODE = "skymode";

    private const string XF_MONSTERCOST = "monstercost";

    private const string XF_PRODUCTS = "products";

    private const string XF_STAGEINFO = "stageinfo";

    private const string XF_MULTITEXT = "multitext";

    private const string XF_BONUSINFO = "bonus";

    private const string XF_BUFFINFO = "buff";

    private const string XF_TRANSLATEDINFO = "translated";

    private const string XF_CHANNELINFO = "channel";

    private const string XF_ROBOTFRIENDINFO = "robotfriend";

    private const string XF_HELPMONSTERINFO = "helpmonster";

    private const string XF_LIMITSALEINFO = "limitsale";

    private const string XF_NORMALSALEINFO = "normalsale";

    private const string XF_RANDOMNAMEINFO = "randomname";

    private const string XF_GAMESETTING = "gamesetting";

    /// <summary>
    /// Maps each table key to the manager that parses it. The key is also the asset name in InitXml
    /// and the lookup key into xmlData in parseXmls.
    /// </summary>
    private Dictionary<string, IInfoManager> fileNames = new Dictionary<string, IInfoManager>();

    /// <summary>
    /// Returns the live dictionary itself, so any registration a caller adds or removes is seen by
    /// InitXml and parseXmls.
    /// </summary>
    public Dictionary<string, IInfoManager> FileNames => fileNames;

    public void InitFileNames()
    {
        // Clearing first lets InitFileNames run again without Dictionary.Add throwing on a key
        // that is already present.
        FileNames.Clear();
        // Registers 51 managers. The last one, friendreward, has no constant above. Repeating any
        // key in this list would make Add throw ArgumentException.
        fileNames.Add("translated", TranslatedInfoMgr.GetInstance());
        fileNames.Add("growup", GrowUpInfoMgr.GetInstance());
        fileNames.Add("monster", MonsterInfoMgr.GetInstance());
        fileNames.Add("objective", ObjectiveInfoMgr.GetInstance());
        fileNames.Add("track", TrackInfoMgr.GetInstance());
        fileNames.Add("campaign", CampaignInfoMgr.GetInstance());
        fileNames.Add("trophies", TrophiesInfoMgr.GetInstance());
        fileNames.Add("stage_ob", StageObjectInfoMgr.GetInstance());
        fileNames.Add("exchange", ExchangeInfoMgr.GetInstance());
        fileNames.Add("shop", ShopInfoMgr.GetInstance());
        fileNames.Add("ShaderTables", ShaderInfoMgr.GetInstance());
        fileNames.Add("powerup", PowerupManager.Instance);
        fileNames.Add("ability", AbilityInfoMgr.Instance);
        fileNames.Add("dropinfo", DropInfoMgr.Instance);
        fileNames.Add("monsterlevelinfo", MonsterLevelInfoMgr.Instance);
        fileNames.Add("talent", TalentInfoMgr.Instance);
        fileNames.Add("talentlevelinfo", TalentLevelInfoMgr.Instance);
        fileNames.Add("tutorial", TutorialInfoMgr.GetInstance());
        fileNames.Add("gameplay", GamePlayInfoMgr.GetInstance());
        fileNames.Add("pickupzone", PickupZoneInfoMgr.GetInstance());
        fileNames.Add("mission", MissionInfoMgr.GetInstance());
        fileNames.Add("dailyevent", DailyEventInfoMgr.GetInstance());
        fileNames.Add("strength", StrengthLevelInfoMgr.Instance);
        fileNames.Add("npcinfo", NpcInfoMgr.GetInstance());
        fileNames.Add("crossnpc", CrossNPCInfoMgr.Instance);
        fileNames.Add("reward", RewardInfoMgr.GetInstance());
        fileNames.Add("skilllevelinfo", SkillLevelInfoMgr.Instance);
        fileNames.Add("stamina", StaminaLevelInfoMgr.Instance);
        fileNames.Add("health", HealthLevelInfoMgr.Instance);
        fileNames.Add("tip", TipInfoMgr.GetInstance());
        fileNames.Add("currency", CurrencyInfoMgr.GetInstance());
        fileNames.Add("dailychallenge", ChallengeInfoMgr.GetInstance());
        fileNames.Add("powerupitem", PowerupItemMgr.GetInstance());
        fileNames.Add("randomitem", RandomItemInfoMgr.Instance);
        fileNames.Add("stateonhead", StateOnHeadInfoMgr.Instance);
        fileNames.Add("upgradetimecrystal", UpgradeTimeCrystalMgr.Instance);
        fileNames.Add("skymode", SkyModeInfoMgr.GetInstance());
        fileNames.Add("monstercost", MonsterCostInfoMgr.Instance);
        // The product manager is whatever PurchaserManager's ProductInfoManager property returns
        // at the moment this line runs.
        fileNames.Add("products", Singleton<PurchaserManager>.Instance.ProductInfoManager);
        fileNames.Add("stageinfo", RallyStageInfoMgr.Instance);
        fileNames.Add("multitext", MultiTextInfoMgr.GetInstance());
        fileNames.Add("bonus", BonusInfoMgr.GetInstance());
        fileNames.Add("buff", BuffInfoMgr.GetInstance());
        fileNames.Add("channel", ChannelInfoMgr.GetInstance());
        fileNames.Add("robotfriend", RobotFriendInfoMgr.GetInstance());
        fileNames.Add("helpmonster", HelpMonsterInfoMgr.GetInstance());
        fileNames.Add("limitsale", LimitSaleInfoMgr.GetInstance());
        fileNames.Add("normalsale", NormalSaleMgr.GetInstance());
        fileNames.Add("randomname", RandomNameInfoMgr.GetInstance());
        fileNames.Add("gamesetting", GameSettingInfoMgr.Instance);
        fileNames.Add("friendreward", FriendRewardInfoMgr.GetInstance());
    }

    public void InitXml()
    {
        // Collects the text of every table that loads before any manager parses, so parsing starts
        // only after all loads have been tried.
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (KeyValuePair<string, IInfoManager> fileName in FileNames)
        {
            // A result that is null or not a TextAsset fails the pattern test, and that key is
            // simply left out of the dictionary.
            if (Singleton<CALVINEX.MRAssetManager>.Instance.Load(fileName.Key) is TextAsset textAsset)
            {
                dictionary[fileName.Key] = textAsset.text;
            }
        }
        // A table skipped above has no entry in the dictionary, so parseXmls leaves its manager
        // empty and goes on with the remaining tables.
        parseXmls(dictionary);
    }

    /// <summary>
    /// InitFileNames must come first; on an empty map, InitXml would load and parse nothing.
    /// </summary>
    public void Init()
    {
        InitFileNames();
        InitXml();
    }

    /// <summary>
    /// A registered manager with no entry in xmlData is left empty; extra entries are ignored.
    /// </summary>
    public void parseXmls(Dictionary<string, string> xmlData)
    {
        foreach (KeyValuePair<string, IInfoManager> fileName in fileNames)
        {
            // Rest runs before the lookup, so it is called for every registered manager, including
            // ones with no text.
            fileName.Value.Rest();
            if (!xmlData.TryGetValue(fileName.Key, out string xml))
            {
                continue;
            }
            // Each manager gets the whole text of its table. An exception thrown here leaves the
            // loop, so managers later in the enumeration are neither rested nor parsed.
            fileName.Value.parseXML(xml);
        }
    }
}
