/*
 * Holds one currency goods entry parsed from an XML element's attributes. Only rank is required;
 * each other attribute is read only when present, so a missing one leaves its field at 0, 0f or
 * null. Crystals, money and name each come in two variants, and the getters return the _CN variant
 * for every language except ENGLISH.
 */
using System.Xml;

public class CurrencyInfo
{
    public int rank;

    private int _getCoins;

    private int _spendCrystals;

    private int _getCrystals;

    private int _getCrystals_CN;

    private float _spendMoney;

    private float _spendMoney_CN;

    private int _bonus;

    private string _name;

    private string _name_CN;

    private int _percent;

    private int _fatigueCrystals;

    private int _count;

    public int GetCoins => _getCoins;

    public int SpendCrystals => _spendCrystals;

    /// <summary>
    /// Any language other than ENGLISH reads the _CN value. With getCrystals=50 and
    /// getCrystals_CN=60, a non-English build gets 60.
    /// </summary>
    public int GetCrystals => (Global.language != LanguageENUM.ENGLISH) ? _getCrystals_CN : _getCrystals;

    public float SpendMoney => (Global.language != LanguageENUM.ENGLISH) ? _spendMoney_CN : _spendMoney;

    public string Name => (Global.language != LanguageENUM.ENGLISH) ? _name_CN : _name;

    public int Percent => _percent;

    public int FatigueCrystals => _fatigueCrystals;

    public int Count => _count;

    public int Bonus => _bonus;

    public string ProductID
    {
        get;
        private set;
    }

    public void ParseXml(XmlReader reader)
    {
        // rank has no null check, so an element without it makes int.Parse throw. CurrencyNodeInfo
        // uses this rank as its dictionary key.
        rank = int.Parse(reader["rank"]);
        if (reader["getCoins"] != null)
        {
            _getCoins = int.Parse(reader["getCoins"]);
        }
        if (reader["spendCrystals"] != null)
        {
            _spendCrystals = int.Parse(reader["spendCrystals"]);
        }
        if (reader["getCrystals"] != null)
        {
            _getCrystals = int.Parse(reader["getCrystals"]);
        }
        if (reader["spendMoney"] != null)
        {
            _spendMoney = float.Parse(reader["spendMoney"]);
        }
        if (reader["getCrystals_CN"] != null)
        {
            _getCrystals_CN = int.Parse(reader["getCrystals_CN"]);
        }
        if (reader["spendMoney_CN"] != null)
        {
            _spendMoney_CN = float.Parse(reader["spendMoney_CN"]);
        }
        if (reader["bonus"] != null)
        {
            _bonus = int.Parse(reader["bonus"]);
        }
        if (reader["name"] != null)
        {
            _name = reader["name"];
        }
        if (reader["name_CN"] != null)
        {
            _name_CN = reader["name_CN"];
        }
        // The attribute is named percentAdd, while the field and getter are named Percent.
        if (reader["percentAdd"] != null)
        {
            _percent = int.Parse(reader["percentAdd"]);
        }
        if (reader["fatigueCrystals"] != null)
        {
            _fatigueCrystals = int.Parse(reader["fatigueCrystals"]);
        }
        if (reader["productId"] != null)
        {
            ProductID = reader["productId"];
        }
        if (reader["count"] != null)
        {
            _count = int.Parse(reader["count"]);
        }
    }
}
