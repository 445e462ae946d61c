/*
 * Reads one exchange row's five required integer attributes and exposes icon as an ExchangeType.
 */
using System.Xml;

public class ExchangeInfo
{
    private int _id;

    private int _token;

    private int _coin;

    private int _icon;

    private int _time;

    public int Id => _id;

    public int Token => _token;

    public int Coin => _coin;

    /// <summary>
    /// The cast does not check that _icon is a defined ExchangeType member, so any integer passes
    /// through.
    /// </summary>
    public ExchangeType Type => (ExchangeType)_icon;

    public int BuyTime => _time;

    public void parseXML(XmlReader reader)
    {
        _id = int.Parse(reader["ID"]);
        _icon = int.Parse(reader["icon"]);
        _token = int.Parse(reader["token"]);
        _time = int.Parse(reader["time"]);
        _coin = int.Parse(reader["coin"]);
    }
}
