/*
 * A plain holder with no behavior. The booster's data fields come first, followed by the widget
 * references for its slot; other code fills and reads all of them.
 */
using UnityEngine;

/// <summary>
/// One booster slot of MRUIBuyPowerUp: its widgets and the booster it offers.
/// </summary>
public class PowerUpItem
{
    public int id;
    public MREquippedItem Item;
    public bool available;
    public bool needWarning;
    public bool helpMonster;
    public MRMode[] modes;
    public string description;
    public string warning;

    public GameObject obj;
    public GameObject select;
    public GameObject numObj;
    public GameObject crystal;
    public GameObject coin;
    public GameObject friendship;
    public GameObject infoButton;
    public GameObject infoDescription;
    public GameObject descriptionObj;
    public UILabel nameLabel;
    public UILabel numLabel;
    public UILabel crystalLabel;
    public UILabel coinLabel;
    public UILabel friendshipLabel;
    public UILabel freeLabel;
    public UILabel descriptonLabel;
    public UILabel infoTitle;
    public UISprite guicoin;
    public UISprite infoSprite;
}
