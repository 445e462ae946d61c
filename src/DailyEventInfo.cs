/*
 * Holds one daily event reward entry parsed from an XML element's attributes. The fields come in
 * two parallel sets: the plain ones and a matching set suffixed New. count, awardtype, awardvalue,
 * awardtypenew and awardvaluenew are required integers. Coin and crystal ranges, the reward item
 * ID and the monster ID are read only when present and stay 0 otherwise. Getters with a _CN
 * variant return it only when the language is CHINESE.
 */
using System.Xml;

public class DailyEventInfo
{
    private int _count;

    private int _awardtype;

    private string _awardname;

    private string _awardname_CN;

    private int _awardvalue;

    private int _coinValueMin;

    private int _coinValueMax;

    private int _crystalValueMin;

    private int _crystalValueMax;

    private string _menuAtlas;

    private string _menuIcon;

    private string _menuValue;

    private string _menuDescription;

    private string _menuDescription_CN;

    private int _awardtypenew;

    private int _awardvaluenew;

    private int _coinValueMinNew;

    private int _coinValueMaxNew;

    private int _crystalValueMinNew;

    private int _crystalValueMaxNew;

    private string _menuAtlasNew;

    private string _menuIconNew;

    private string _menuValueNew;

    private string _menuDescriptionNew;

    private string _menuDescriptionNew_CN;

    private string _awardUpCoin;

    private string _awardUpCoinCN;

    private string _awardCoinName;

    private string _awardUpCrystal;

    private string _awardUpCrystalCN;

    private string _awardCrystalName;

    private int _monsterID;

    private int _rewardItemID;

    public int Count => _count;

    public int Awardtype => _awardtype;

    public int AwardTypeNew => _awardtypenew;

    /// <summary>
    /// Here only CHINESE selects the _CN text, unlike CurrencyInfo; every other language reads the
    /// plain value.
    /// </summary>
    public string Awardname => (Global.language != LanguageENUM.CHINESE) ? _awardname : _awardname_CN;

    public int Awardvalue => _awardvalue;

    public int CoinValueMin => _coinValueMin;

    public int CoinValueMax => _coinValueMax;

    public int CrystalValueMin => _crystalValueMin;

    public int CrystalValueMax => _crystalValueMax;

    public int AwardValueNew => _awardvaluenew;

    public int CoinValueMinNew => _coinValueMinNew;

    public int CoinValueMaxNew => _coinValueMaxNew;

    public int CrystalValueMinNew => _crystalValueMinNew;

    public int CrystalValueMaxNew => _crystalValueMaxNew;

    public string MenuAtlas => _menuAtlas;

    public string MenuAtlasNew => _menuAtlasNew;

    public string MenuIcon => _menuIcon;

    public string MenuIconNew => _menuIconNew;

    public string MenuValue => _menuValue;

    public string MenuValueNew => _menuValueNew;

    public string MenuDescription => (Global.language != LanguageENUM.CHINESE) ? _menuDescription : _menuDescription_CN;

    public string MenuDescriptionNew => (Global.language != LanguageENUM.CHINESE) ? _menuDescriptionNew : _menuDescriptionNew_CN;

    public int RewardItemID => _rewardItemID;

    public int RewardMonsterID => _monsterID;

    public string AwardUpCoin => (Global.language != LanguageENUM.CHINESE) ? _awardUpCoin : _awardUpCoinCN;

    /// <summary>
    /// Coin and crystal names have no language variant, so every language reads the same value.
    /// </summary>
    public string AwardCoinName => _awardCoinName;

    public string AwardCrystalName => _awardCrystalName;

    public string AwardUpCrystal => (Global.language != LanguageENUM.CHINESE) ? _awardUpCrystal : _awardUpCrystalCN;

    public void parseXML(XmlReader reader)
    {
        // These int.Parse calls have no null check, like the ones for awardtypenew and
        // awardvaluenew. They throw when the attribute is absent or not an integer.
        _count = int.Parse(reader["count"]);
        _awardtype = int.Parse(reader["awardtype"]);
        _awardname = reader["awardname"];
        _awardname_CN = reader["awardname_CN"];
        _awardvalue = int.Parse(reader["awardvalue"]);
        // Each bound is read on its own, so a row may give only coinvaluemin and leave the max at
        // 0.
        if (reader["coinvaluemin"] != null)
        {
            _coinValueMin = int.Parse(reader["coinvaluemin"]);
        }
        if (reader["coinvaluemax"] != null)
        {
            _coinValueMax = int.Parse(reader["coinvaluemax"]);
        }
        if (reader["crystalvaluemin"] != null)
        {
            _crystalValueMin = int.Parse(reader["crystalvaluemin"]);
        }
        if (reader["crystalvaluemax"] != null)
        {
            _crystalValueMax = int.Parse(reader["crystalvaluemax"]);
        }
        // These are plain string reads: an absent attribute leaves the field null, and the getter
        // returns null.
        _menuAtlas = reader["menuatlas"];
        _menuIcon = reader["menuicon"];
        _menuValue = reader["menuvalue"];
        _menuDescription = reader["menudescription"];
        _menuDescription_CN = reader["menudescription_CN"];
        // The New type and value are required just like the plain ones, so every element must
        // carry both sets.
        _awardtypenew = int.Parse(reader["awardtypenew"]);
        _awardvaluenew = int.Parse(reader["awardvaluenew"]);
        if (reader["coinvalueminnew"] != null)
        {
            _coinValueMinNew = int.Parse(reader["coinvalueminnew"]);
        }
        if (reader["coinvaluemaxnew"] != null)
        {
            _coinValueMaxNew = int.Parse(reader["coinvaluemaxnew"]);
        }
        if (reader["crystalvalueminnew"] != null)
        {
            _crystalValueMinNew = int.Parse(reader["crystalvalueminnew"]);
        }
        if (reader["crystalvaluemaxnew"] != null)
        {
            _crystalValueMaxNew = int.Parse(reader["crystalvaluemaxnew"]);
        }
        _menuAtlasNew = reader["menuatlasnew"];
        _menuIconNew = reader["menuiconnew"];
        _menuValueNew = reader["menuvaluenew"];
        _menuDescriptionNew = reader["menudescriptionnew"];
        _menuDescriptionNew_CN = reader["menudescriptionnew_CN"];
        // rewarditemid and monsterID default to 0 when absent. Their attribute names differ in
        // casing, and the casing must match exactly.
        if (reader["rewarditemid"] != null)
        {
            _rewardItemID = int.Parse(reader["rewarditemid"]);
        }
        if (reader["monsterID"] != null)
        {
            _monsterID = int.Parse(reader["monsterID"]);
        }
        // The plain and _CN up texts are read separately. A row may give one without the other,
        // and the getter then returns null for the missing language.
        if (reader["awardupcoin"] != null)
        {
            _awardUpCoin = reader["awardupcoin"];
        }
        if (reader["awardupcoin_CN"] != null)
        {
            _awardUpCoinCN = reader["awardupcoin_CN"];
        }
        // Coin and crystal loot names fall back to fixed asset names when omitted; the up texts
        // and the _CN texts have no fallback.
        if (reader["awardcoinname"] != null)
        {
            _awardCoinName = reader["awardcoinname"];
        }
        else
        {
            _awardCoinName = "LootDrop_Coin";
        }
        if (reader["awardupcrystal"] != null)
        {
            _awardUpCrystal = reader["awardupcrystal"];
        }
        if (reader["awardupcrystal_CN"] != null)
        {
            _awardUpCrystalCN = reader["awardupcrystal_CN"];
        }
        if (reader["awardcrystalname"] != null)
        {
            _awardCrystalName = reader["awardcrystalname"];
        }
        else
        {
            _awardCrystalName = "LootDrop_Crystal";
        }
    }
}
