/*
 * Runs the pre-game popup where the player picks, buys and toggles power-ups before a level, and
 * also plays the energy bar effects. MRStart finds the UI and filters the equipped items for the
 * current level into pages of up to three items that share one currency. It then builds three
 * reusable slot objects and fills them from the first page; every later redraw goes through
 * InitStartItems, which reads the current page from _useEquipItems. A click on a slot either
 * toggles an owned item or spends currency from the shared user profile, then saves the profile
 * and logs an analytics event. Proceeding hides the popup and charges for any unstocked item still
 * equipped, while the shop buttons swap this popup for a shop whose close button reopens it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALVINEX;

public class MRUIBuyPowerUp : MRUIPopBase 
{
    /// <summary>
    /// Number of energy effect groups built in MRStart; StartEnergySpawn indexes that list by
    /// fatigue unit.
    /// </summary>
    private const int ENERGYBARCOUNT = 10;
    /// <summary>
    /// Slots per page: InitStartItemsInfo cuts each currency's items into pages of this size, and
    /// InitStartItemsPrefab builds this many slot objects.
    /// </summary>
    private const int ItemCount = 3;
	/// <summary>
	/// Optional callback that OnNextBtnClick runs just before the popup leaves; a null value is
	/// skipped.
	/// </summary>
	public ButtonClick DelNextButton;
	/// <summary>
	/// Overwritten in MRStart with the "Panel_Anim" child, whose click handler is the proceed
	/// action.
	/// </summary>
	public GameObject GameStart;
    private GameObject discription;
    /// <summary>
    /// One entry per slot, created in MRStart; an entry stays null when the slot prefab fails to
    /// load.
    /// </summary>
    public PowerUpItem[] powerupItems;
	private int needCrystal;

	/// <summary>
	/// Scale tween on the description window, played forward when it opens and reversed when it
	/// closes.
	/// </summary>
	private TweenScale descriptionTween;
	// UI
    private GameObject closeButton;
    private GameObject buyCrystalLabel;
	private GameObject buyCrystalButton;

    private GameObject buyCoinLabel;
    private GameObject buyCoinButton;

    private GameObject buyFriendshipLabel;

	private GameObject pauseButton;

    private GameObject nextButton;
    private GameObject previouButton;

	private UILabel crystalLabel;
    private UILabel coinLabel;
    private UILabel friendshipLabel;
	private List<GameObject> powerupPosGroup = new List<GameObject>();
    private Dictionary<int, List<Vector3>> powerupPosVectors = new Dictionary<int, List<Vector3>>();
    private int maxLength = 10;

    private GameObject _energyBarPFX;

    private bool _isEnergySpawn;
    private List<MRUIEnergyBarPFX> _energyPFXList = new List<MRUIEnergyBarPFX>();

    /// <summary>
    /// Maps a page key to the items on that page. Keys run 0, 1, 2 and so on, with all crystal
    /// pages first, then coin, then friendship. The map is built once, while it is empty.
    /// </summary>
    private Dictionary<int, List<MREquippedItem>> _totalEquipItems = new Dictionary<int, List<MREquippedItem>>();
    /// <summary>
    /// Items on the page shown now; element i is drawn into slot i.
    /// </summary>
    private List<MREquippedItem> _useEquipItems = new List<MREquippedItem>();
    /// <summary>
    /// Filtered items split by currency, filled only while the pages are first built.
    /// </summary>
    private List<MREquippedItem> _useCrystalEquipItems = new List<MREquippedItem>();
    private List<MREquippedItem> _useCoinEquipItems = new List<MREquippedItem>();
    private List<MREquippedItem> _useFriendshipItems = new List<MREquippedItem>();

    /// <summary>
    /// Key of the page shown now in _totalEquipItems.
    /// </summary>
    private int _showIndex;

    public MRUIBuyPowerUp()
	{
    }

    /// <summary>
    /// When set, MREnter returns to the first page each time the popup opens.
    /// </summary>
    public bool IsPerkTutorial
    {
        set;
        get;
    }
    /// <summary>
    /// Order matters here. discription must be found before InitStartItemsPrefab takes its
    /// children, and powerupItems must exist before slots are stored in it. InitStartItemsInfo must
    /// fill _useEquipItems before InitStartItems draws it.
    /// </summary>
    public override void MRStart()
    {
        powerupItems = new PowerUpItem[ItemCount];
        discription = MRHelper.FindInChildren(gameObject, "Window_BlueMain_Lrg01"); ;
        descriptionTween = discription.GetComponent<TweenScale>();
        closeButton = MRHelper.FindInChildren(discription, "GUI_X"); ;
        pauseButton = MRHelper.FindInChildren(gameObject, "GUI_ButtonPause");
        // The description window starts hidden; OnInfoBtnClick shows it.
        discription.SetActive(false);

        base.MRStart();
        // The cost labels under the crystal, coin and friendship counters start hidden.
        // OnSelectBtnClick shows them as a floating "-cost" after a purchase.
        buyCrystalLabel = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "gui_Crystal"), "Label_BuyCost", true);
        MRHelper.MRHideController(buyCrystalLabel);
        buyCrystalButton = MRHelper.FindInChildren(gameObject, "gui_BuyCrystal");
        crystalLabel = MRHelper.FindInChildren(gameObject, "Label_Gold").GetComponent<UILabel>();

        GameObject goldimg = MRHelper.FindInChildren(gameObject, "gui_Coin");
        buyCoinLabel = MRHelper.FindInChildren(goldimg, "Label_BuyCost", true);
        MRHelper.MRHideController(buyCoinLabel);
        buyCoinButton = MRHelper.FindInChildren(gameObject, "gui_BuyCoin");
        // The coin counter label is optional; later code checks coinLabel for null before writing
        // to it.
        if (MRHelper.FindInChildren(goldimg, "Label_Coin") != null)
        {
            coinLabel = MRHelper.FindInChildren(goldimg, "Label_Coin").GetComponent<UILabel>();
        }

        GameObject friendshipIMG = MRHelper.FindInChildren(gameObject, "gui_FriendPoint");
        // The friendship counter is optional too, so friendshipLabel and buyFriendshipLabel stay
        // null on layouts without "gui_FriendPoint".
        if (friendshipIMG != null)
        {
            friendshipLabel = friendshipIMG.GetComponentInChildren<UILabel>();
            buyFriendshipLabel = MRHelper.FindInChildren(friendshipIMG, "Label_BuyCost");
            MRHelper.MRHideController(buyFriendshipLabel);

        }

        // These handlers are attached once here. The shop close buttons are bound later, each time
        // a shop is opened.
        UIEventListener.Get(closeButton).onClick = OnCloseBtnClick;

        UIEventListener.Get(buyCrystalButton).onClick = OnBuyCrystalBtnClick;
        if (buyCoinButton != null)
        {
            UIEventListener.Get(buyCoinButton).onClick = OnBuyCoinBtnClick;
        }


		// Replaces the public GameStart value with this lookup, so clicks on this panel object go
		// to OnNextBtnClick.
		GameStart = MRHelper.FindInChildren(gameObject, "Panel_Anim");

		UIEventListener.Get(GameStart).onClick = OnNextBtnClick;

        UIEventListener.Get(pauseButton).onClick = OnPauseBtnClick;
        nextButton = MRHelper.FindInChildren(GameStart, "Button_Next");
        previouButton = MRHelper.FindInChildren(GameStart, "Button_Previous");
        // The page arrows are optional; without them the shown page changes only through
        // ResetPerkItems.
        if (nextButton != null)
        {
            UIEventListener.Get(nextButton).onClick = OnNextPerkItemClick;
        }
        if (previouButton != null)
        {
            UIEventListener.Get(previouButton).onClick = OnPreviouPerkItemClick;
        }

        InitStartItemsInfo();
        
        InitStartItemsPrefab();

        InitStartItems();


        _energyBarPFX = MRHelper.FindInChildren(gameObject, "EnergyBar_PFX");
        // Builds one effect group per energy unit from children named with a two-digit index. For
        // i = 3 it reads "EnergyOn_03" and "EnergyOff_03", each holding spawn, loop and use or
        // gain particle sets.
        for (int i = 0; i < ENERGYBARCOUNT; i++)
        {
            MRUIEnergyBarPFX energyGroup = new MRUIEnergyBarPFX();
            if (i < 10)
            {
                energyGroup.EnergyOnSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + 0.ToString() + i.ToString()), "EnergySpawnOn").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOnLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + 0.ToString() + i.ToString()), "EnergyLoopOn").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOnUse = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + 0.ToString() + i.ToString()), "EnergyUse").GetComponentsInChildren<ParticleSystem>();

                energyGroup.EnergyOffSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + 0.ToString() + i.ToString()), "EnergySpawnOff").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOffLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + 0.ToString() + i.ToString()), "EnergyLoopOff").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOffGain = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + 0.ToString() + i.ToString()), "EnergyGain").GetComponentsInChildren<ParticleSystem>();
            }
            else
            {
                energyGroup.EnergyOnSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergySpawnOn").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOnLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergyLoopOn").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOnUse = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergyUse").GetComponentsInChildren<ParticleSystem>();

                energyGroup.EnergyOffSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergySpawnOff").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOffLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergyLoopOff").GetComponentsInChildren<ParticleSystem>();
                energyGroup.EnergyOffGain = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergyGain").GetComponentsInChildren<ParticleSystem>();
            }
            _energyPFXList.Add(energyGroup);
        }

        // All looping effects start off; StartEnergySpawn lights them unit by unit when the popup
        // opens.
        for (int i = 0; i < _energyPFXList.Count; i++)
        {
            _energyPFXList[i].DisableAllLoop();
        }
    }

    /// <summary>
    /// Turns the profile's equipped items into pages. An item is kept only if its info allows the
    /// current level mode and, when help monsters are in use, it is flagged for them. It then goes
    /// to the list for its currency, and items of any other currency are dropped.
    /// </summary>
    private void InitStartItemsInfo()
    {
        // Pages are built only while the map is empty, so the filtered lists are never filled
        // twice.
        if (_totalEquipItems.Count == 0)
        {

            foreach (MREquippedItem item in Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems)
            {
                PowerupItemInfo info = PowerupItemMgr.GetInstance().getInfoByName(item.Item);
                if (info.CheckModeAvailable(MRScene.Instance.CurrentLevel.Mode))
                {
                    if (Global.UseHelpMonster && !info.HelpMonster)
                    {
                        continue;
                    }
                    if (info.currencyType == MRCurrencyType.Coin)
                    {
                        _useCoinEquipItems.Add(item);
                    }
                    else if (info.currencyType == MRCurrencyType.Crystal)
                    {
                        _useCrystalEquipItems.Add(item);
                    }
                    else if (info.currencyType == MRCurrencyType.Friendship)
                    {
                        _useFriendshipItems.Add(item);
                    }
                }
            }
            // index is the next free page key and keeps counting across the three currencies, so
            // keys never repeat and a page never mixes currencies.
            int index = 0;
            int itemIndex = 0;
            int loopTime = 0;
            // Ceiling division: 4 crystal items give 4 / 3 = 1, plus 1 for the remainder, so 2
            // pages, one holding items 0-2 and one holding item 3.
            loopTime = _useCrystalEquipItems.Count / ItemCount;
            if (_useCrystalEquipItems.Count % ItemCount != 0)
            {
                loopTime++;
            }
            for (int i = 0; i < loopTime; i++)
            {
                List<MREquippedItem> items = new List<MREquippedItem>();
                // Each guard takes an item only if it exists, so the last page may hold one or two
                // items. Example: with 2 coin items after those 2 crystal pages, loopTime is 1 and
                // key 2 holds both coin items.
                if (_useCrystalEquipItems.Count > i * ItemCount)
                {
                    items.Add(_useCrystalEquipItems[i * ItemCount]);
                }
                if (_useCrystalEquipItems.Count > i * ItemCount+1)
                {
                    items.Add(_useCrystalEquipItems[i * ItemCount + 1]);
                }
                if (_useCrystalEquipItems.Count > i * ItemCount + 2)
                {
                    items.Add(_useCrystalEquipItems[i * ItemCount + 2]);
                }
                _totalEquipItems.Add(index, items);
                index++;
            }

            loopTime = _useCoinEquipItems.Count / ItemCount;
            if (_useCoinEquipItems.Count % ItemCount != 0)
            {
                loopTime++;
            }
            for (int i = 0; i < loopTime; i++)
            {
                List<MREquippedItem> items = new List<MREquippedItem>();
                if (_useCoinEquipItems.Count > i * ItemCount)
                {
                    items.Add(_useCoinEquipItems[i * ItemCount]);
                }
                if (_useCoinEquipItems.Count > i * ItemCount + 1)
                {
                    items.Add(_useCoinEquipItems[i * ItemCount + 1]);
                }
                if (_useCoinEquipItems.Count > i * ItemCount + 2)
                {
                    items.Add(_useCoinEquipItems[i * ItemCount + 2]);
                }
                _totalEquipItems.Add(index, items);
                index++;
            }

            loopTime = _useFriendshipItems.Count / ItemCount;
            if (_useFriendshipItems.Count % ItemCount != 0)
            {
                loopTime++;
            }
            for (int i = 0; i < loopTime; i++)
            {
                List<MREquippedItem> items = new List<MREquippedItem>();
                if (_useFriendshipItems.Count > i * ItemCount)
                {
                    items.Add(_useFriendshipItems[i * ItemCount]);
                }
                if (_useFriendshipItems.Count > i * ItemCount + 1)
                {
                    items.Add(_useFriendshipItems[i * ItemCount + 1]);
                }
                if (_useFriendshipItems.Count > i * ItemCount + 2)
                {
                    items.Add(_useFriendshipItems[i * ItemCount + 2]);
                }
                _totalEquipItems.Add(index, items);
                index++;
            }
        }

        // This selects key 0, which leaves the page empty when no item passed the filters and
        // _totalEquipItems is empty.
        SetShowItems(0);
    }

    /// <summary>
    /// With -1 the page index moves forward and wraps from the last page to 0. Any other value is
    /// used as the page key as given, and a missing key leaves the page empty.
    /// </summary>
    private void SetShowItems(int index=-1)
    {
        if (index == -1)
        {
            _showIndex++;
            if (_showIndex >= _totalEquipItems.Count)
            {
                _showIndex = 0;
            }
        }
        else
        {
            _showIndex = index;
        }

        _useEquipItems.Clear();
        if (_totalEquipItems.ContainsKey(_showIndex))
        {
            _useEquipItems.AddRange(_totalEquipItems[_showIndex]);
        }
    }

    /// <summary>
    /// Steps back one page and wraps from key 0 to the last key; with 3 pages, key 0 moves to 2.
    /// With no pages the result is -1, which SetShowItems reads as its advance value, so -1 moves
    /// to 0 and the page stays empty.
    /// </summary>
    private void PreShowItems()
    {
        _showIndex--;
        if (_showIndex < 0)
        {
            _showIndex = _totalEquipItems.Count - 1;
        }
        SetShowItems(_showIndex);
    }

    /// <summary>
    /// Builds the three slot objects. Each is parented to "powerup" + i at local zero with unit
    /// scale, and its labels, currency icons and buttons are cached in a PowerUpItem. This must run
    /// after discription is found.
    /// </summary>
    private void InitStartItemsPrefab()
    {
        for (int i = 0; i < ItemCount; i++)
        {
            GameObject powerupParent = MRHelper.FindInChildren(gameObject, "powerup" + i);
            // Every slot uses the prefab named by power-up id 0; the item shown in a slot is set
            // later by InitStartItems. If the load fails, the slot is skipped and its entry stays
            // null.
            GameObject powerupPrefab = Singleton<MRAssetManager>.Instance.Load(PowerupItemMgr.GetInstance().GetInfoById(0).prefab) as GameObject;
            if (powerupPrefab != null)
            {
                PowerUpItem item = new PowerUpItem();
                GameObject powerup = GameObject.Instantiate(powerupPrefab) as GameObject;
                // The suffix keeps the three copies apart by name; the second copy is the prefab
                // name plus "_1".
                powerup.name = powerupPrefab.name + "_" + i;
                powerup.transform.parent = powerupParent.transform;
                powerup.transform.localPosition = Vector3.zero;
                powerup.transform.localScale = Vector3.one;
                item.obj = powerup;
                item.numObj = MRHelper.FindInChildren(powerup, "Purchased");
                item.nameLabel = MRHelper.FindInChildren(powerup, "Label_Name").GetComponent<UILabel>();
                item.numLabel = MRHelper.FindInChildren(powerup, "Label_Num").GetComponent<UILabel>();
                item.select = MRHelper.FindInChildren(powerup, "select", true);
                item.guicoin = MRHelper.FindInChildren(powerup, "gui_icon", true).GetComponent<UISprite>();
                item.crystal = MRHelper.FindInChildren(powerup, "Crystal", true);
                item.coin = MRHelper.FindInChildren(powerup, "Coin", true);
                item.friendship = MRHelper.FindInChildren(powerup, "FriendPoint", true);
                item.infoButton = MRHelper.FindInChildren(powerup, "Info");
                // Every slot points at the same "PowerUp0" panel inside the description window, so
                // OnInfoBtnClick rewrites its text and icon for whichever slot was clicked.
                // "PowerUp1" and "PowerUp2" are only hidden when present.
                item.infoDescription = MRHelper.FindInChildren(discription, "PowerUp0", true);
                item.infoDescription.SetActive(false);
                if (MRHelper.FindInChildren(discription, "PowerUp1") != null)
                {
                    MRHelper.FindInChildren(discription, "PowerUp1").SetActive(false);
                }

                if (MRHelper.FindInChildren(discription, "PowerUp2") != null)
                {
                    MRHelper.FindInChildren(discription, "PowerUp2").SetActive(false);
                }
                
                item.crystalLabel = item.crystal.GetComponentInChildren<UILabel>();
                item.coinLabel = item.coin.GetComponentInChildren<UILabel>();
                item.friendshipLabel = MRHelper.FindInChildren(item.friendship, "Label_Cost").GetComponent<UILabel>();
                item.descriptionObj = MRHelper.FindInChildren(item.infoDescription, "Label_Description", true);
                item.infoSprite = item.infoDescription.GetComponent<UISprite>();
                item.infoTitle = MRHelper.FindInChildren(item.infoDescription, "Label_Title", true).GetComponent<UILabel>();
                // The free label is optional, and every later use of it is null-checked.
                if (MRHelper.FindInChildren(item.obj, "Label_Free", true) != null)
                {
                    item.freeLabel = MRHelper.FindInChildren(item.obj, "Label_Free", true).GetComponent<UILabel>();
                }
                if (item.descriptionObj != null)
                {
                    item.descriptonLabel = item.descriptionObj.GetComponent<UILabel>();
                }
                item.select.SetActive(false);
                if (item.freeLabel != null)
                {
                    item.freeLabel.gameObject.SetActive(false);
                }

                // Both handlers find their slot by comparing the clicked object with the cached
                // obj or infoButton.
                UIEventListener.Get(powerup).onClick = OnSelectBtnClick;
                UIEventListener.Get(item.infoButton).onClick = OnInfoBtnClick;

                powerupItems[i] = item;
            }
        }
    }

    /// <summary>
    /// Draws the current page into the slots. A slot whose item has no stock shows the price in its
    /// currency and hides the count. A stocked item hides the prices and shows its count together
    /// with the free label. Slots beyond the page size are hidden.
    /// </summary>
    private void InitStartItems()
    {
        for (int i = 0; i < ItemCount; i++)
        {
            if (_useEquipItems.Count > i)
            {
                PowerupItemInfo info = PowerupItemMgr.GetInstance().getInfoByName(_useEquipItems[i].Item);
                powerupItems[i].nameLabel.text = info.itemName;
                // Example: a coin item priced 50 with Count 0 shows only the coin icon labelled
                // "50"; the same item with Count 2 shows "2" and no price.
                if (_useEquipItems[i].Count <= 0)
                {
                    if (info.currencyType == MRCurrencyType.Crystal)
                    {
                        powerupItems[i].coin.SetActive(false);
                        powerupItems[i].crystal.SetActive(true);
                        powerupItems[i].friendship.SetActive(false);
                        powerupItems[i].crystalLabel.text = info.amount.ToString();
                    }
                    else if (info.currencyType == MRCurrencyType.Coin)
                    {
                        powerupItems[i].crystal.SetActive(false);
                        powerupItems[i].coin.SetActive(true);
                        powerupItems[i].friendship.SetActive(false);
                        powerupItems[i].coinLabel.text = info.amount.ToString();
                    }
                    else if (info.currencyType == MRCurrencyType.Friendship)
                    {
                        powerupItems[i].crystal.SetActive(false);
                        powerupItems[i].coin.SetActive(false);
                        powerupItems[i].friendship.SetActive(true);
                        powerupItems[i].friendshipLabel.text = info.amount.ToString();
                    }
                    // Unstocked items set the count label to "0" even though its holder is hidden.
                    powerupItems[i].numLabel.text = "0";
                    powerupItems[i].numObj.SetActive(false);
                    if (powerupItems[i].freeLabel != null)
                    {
                        powerupItems[i].freeLabel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    powerupItems[i].coin.SetActive(false);
                    powerupItems[i].crystal.SetActive(false);
                    powerupItems[i].friendship.SetActive(false);
                    powerupItems[i].numLabel.text = _useEquipItems[i].Count.ToString();
                    powerupItems[i].numObj.SetActive(true);
                    if (powerupItems[i].freeLabel != null)
                    {
                        powerupItems[i].freeLabel.gameObject.SetActive(true);
                    }
                }
                // Selection shows only for a stocked item marked equipped, and the result is
                // written back, so in this redraw an item with Count 0 is left unequipped.
                powerupItems[i].select.SetActive(_useEquipItems[i].Count > 0 && _useEquipItems[i].IsEquipped);
                _useEquipItems[i].IsEquipped = powerupItems[i].select.activeSelf;
                // id is the slot position 0-2, not a position in the profile's list; the analytics
                // event in OnSelectBtnClick reports this value.
                powerupItems[i].id = i;
                powerupItems[i].guicoin.spriteName = info.spritename;
                // The currency counters are refreshed inside the loop, so a page with no items
                // leaves them unchanged.
                crystalLabel.text = Singleton<MRData>.Instance.UserProfile.SpecialCurrency.ToString();
                if (coinLabel != null)
                {
                    coinLabel.text = Singleton<MRData>.Instance.UserProfile.NormalCurrency.ToString();
                }
                if (friendshipLabel != null)
                {
                    friendshipLabel.text = Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
                }
                powerupItems[i].description = info.description;
                powerupItems[i].warning = info.warning;
                powerupItems[i].modes = info.modes;
                powerupItems[i].helpMonster = info.HelpMonster;
                powerupItems[i].available = true;
                powerupItems[i].Item = _useEquipItems[i];
                // obj is switched back on because an earlier page may have hidden this slot.
                powerupItems[i].obj.SetActive(true);
            }
            else
            {
                // Hides slot i when the page has fewer than i + 1 items; a one-item page hides
                // slots 1 and 2.
                powerupItems[i].obj.SetActive(false);
            }
        }
    }

    private void Init()
    {

        for (int i = 0; i < Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems.Count; i++)
        {
            PowerupItemInfo info = PowerupItemMgr.GetInstance().GetInfoById(i);
            powerupItems[i].nameLabel.text = info.itemName;
            if (Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].Count <= 0)
            {
                if (info.currencyType == MRCurrencyType.Crystal)
                {
                    powerupItems[i].coin.SetActive(false);
                    powerupItems[i].crystal.SetActive(true);
                    powerupItems[i].crystalLabel.text = info.amount.ToString();
                }
                else
                {
                    powerupItems[i].crystal.SetActive(false);
                    powerupItems[i].coin.SetActive(true);
                    powerupItems[i].coinLabel.text = info.amount.ToString();
                }
                powerupItems[i].numLabel.text = "0";
                powerupItems[i].numObj.SetActive(false);
                if (powerupItems[i].freeLabel != null)
                {
                    powerupItems[i].freeLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                powerupItems[i].coin.SetActive(false);
                powerupItems[i].crystal.SetActive(false);
                powerupItems[i].numObj.SetActive(true);
                powerupItems[i].numLabel.text = Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].Count.ToString();
                if (powerupItems[i].freeLabel != null)
                {
                    powerupItems[i].freeLabel.gameObject.SetActive(true);
                }
            }
            powerupItems[i].select.SetActive(Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].Count > 0 && Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].IsEquipped);
            Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].IsEquipped = powerupItems[i].select.activeSelf;
            powerupItems[i].id = i;
            powerupItems[i].guicoin.spriteName = info.spritename;
            crystalLabel.text = Singleton<MRData>.Instance.UserProfile.SpecialCurrency.ToString();
            if (coinLabel != null)
            {
                coinLabel.text = Singleton<MRData>.Instance.UserProfile.NormalCurrency.ToString();
            }
            if (friendshipLabel != null)
            {
                friendshipLabel.text = Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
            }
            powerupItems[i].description = info.description;
            powerupItems[i].warning = info.warning;
            powerupItems[i].modes = info.modes;
            powerupItems[i].helpMonster = info.HelpMonster;
            powerupItems[i].available = false;
            if (powerupItems[i].modes == null)
            {
                if (Global.UseHelpMonster && powerupItems[i].helpMonster)
                {
                    powerupItems[i].available = true;
                }
            }
            else
            {
                for (int j = 0; j < powerupItems[i].modes.Length; j++)
                {
                    if (powerupItems[i].modes[j] == MRScene.Instance.CurrentLevel.Mode)
                    {
                        if (Global.UseHelpMonster && powerupItems[i].helpMonster)
                        {
                            powerupItems[i].available = true;
                        }
                    }
                }
            }
            if (!powerupItems[i].available)
            {
                MRHelper.MRHideController(powerupItems[i].obj);
            }
        }
    }
    private void InitUIPosition()
    {

        if (powerupPosGroup.Count == 0)
        {
            for (int i = 0; i < maxLength; i++)
            {
                GameObject powerupGroup = MRHelper.FindInChildren(gameObject, "powerup_Pos_" + i, true);
                if (powerupGroup != null)
                {
                    powerupPosGroup.Add(powerupGroup);
                    List<Vector3> vectors = new List<Vector3>();
                    for (int j = 0; j < maxLength; j++)
                    {
                        GameObject powerup = MRHelper.FindInChildren(powerupGroup, "pos_" + j, true);
                        if (powerup != null)
                        {
                            vectors.Add(powerup.transform.localPosition);
                        }
                        else
                        {
                            break;
                        }
                        
                    }
                    powerupPosVectors.Add(i, vectors);
                }
                else
                {
                    break;
                }
                 
            }

            if (MRScene.Instance.CurrentLevel.Mode == MRMode.Normal)
            {
                int availableIndex = 0;
                for (int i = 0; i < powerupItems.Length; i++)
                {
                    if (powerupItems[i].available)
                    {
                        powerupItems[i].obj.transform.localPosition = powerupPosVectors[0][availableIndex];
                        availableIndex++;
                    }
                }
            }
            else
            {
                int availableIndex = 0;
                for (int i = 0; i < powerupItems.Length; i++)
                {
                    if (powerupItems[i].obj.activeSelf)
                    {
                        powerupItems[i].obj.transform.localPosition = powerupPosVectors[1][availableIndex];
                        availableIndex++;
                    }
                }
            }
        }
    }

    

    private void CheckPowerupWarning()
    {
        for (int i = 0; i < powerupItems.Length; i++)
        {
            if (Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[powerupItems[i].id].Item == MRDefine.DOUBLELife)
            {
                if (!Singleton<MRData>.Instance.UserProfile.CharacterProfile.CheckRelayBatonMonsters())
                {
                    powerupItems[i].needWarning = true;
                }
            }
        }
    }

    #region Override
    /// <summary>
    /// Each opening resets equipment through the profile, redraws the current page, slides the
    /// panels in and replays the energy bars. The tutorial flag then forces the first page.
    /// </summary>
    public override void MREnter()
    {
        base.MREnter();
        Singleton<MRData>.Instance.UserProfile.ResetItemEquipped();
        InitStartItems();
        TweenPositionPanel(true);
        StartCoroutine(StartEnergySpawn());
        if (IsPerkTutorial)
        {
            ResetPerkItems();
        }
    }
    #endregion

    #region Btn Method
    /// <summary>
    /// Hides this popup at once and opens the crystal shop. It then assigns the shop's close
    /// handler so that closing the shop returns here; the assignment replaces any handler set
    /// before.
    /// </summary>
    private void OnBuyCrystalBtnClick(GameObject go)
    {
		_uiManager.hidePopUI(MRUIType.UIBuyPowerItem, 0f);
		_uiManager.openPopUI(MRUIType.UICrystalShop);
		UIEventListener.Get(((MRCrystalShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UICrystalShop)]).CloseBtn).onClick = new UIEventListener.VoidDelegate(OnClickCloseBtn);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// The same swap for the coin shop, whose close handler reopens this popup.
    /// </summary>
    private void OnBuyCoinBtnClick(GameObject go)
    {
		_uiManager.hidePopUI(MRUIType.UIBuyPowerItem, 0f);
        _uiManager.openPopUI(MRUIType.UICoinShop);
		UIEventListener.Get(((MRCoinShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UICoinShop)]).CloseBtn).onClick = new UIEventListener.VoidDelegate(OnClickCloseCoinBtn);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Opens the shared description panel for the slot whose info button was clicked; a click while
    /// the panel is open is ignored.
    /// </summary>
    private void OnInfoBtnClick(GameObject go)
    {
        if (discription.activeSelf)
        {
            return;
        }
        MRHelper.MRShowController(discription);
        foreach (PowerUpItem item in powerupItems)
        {
            if (item.infoButton == go)
            {
                // A pending warning is shown once in place of the description and then cleared, so
                // the next click on the same slot shows the description.
                if (item.needWarning)
                {
                    item.needWarning = false;
                    if (item.descriptonLabel != null)
                    {
                        string description = item.warning;
                        // Turns the two characters backslash and n stored in the text into real
                        // line breaks.
                        description = description.Replace("\\n", "\n");
                        item.descriptonLabel.text = description;
                    }
                }
                else
                {
                    if (item.descriptonLabel != null)
                    {
                        string description = item.description;
                        description = description.Replace("\\n", "\n");
                        item.descriptonLabel.text = description;
                    }
                }
                
                item.infoSprite.spriteName = item.guicoin.spriteName;
                item.infoTitle.text = item.nameLabel.text;

                MRHelper.MRShowController(item.infoDescription);
                descriptionTween.PlayForward();
            }
        }
        // Slot colliders stay off while the description is open, so slots can't be picked behind
        // it; OnCloseBtnClick turns them back on.
        EnableCollider(false);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Closes the description by reversing and resetting the scale tween, then hiding the window
    /// after 0.15 s through HideObj. OnNextBtnClick also calls this when a proceed click arrives
    /// while the window is open.
    /// </summary>
    private void OnCloseBtnClick(GameObject go)
    {
        descriptionTween.PlayReverse();
        descriptionTween.ResetToBeginning();
        StartCoroutine(HideObj(discription, 0.15f));
        EnableCollider(true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Toggles the Collider on each slot's root object, the object whose click reaches
    /// OnSelectBtnClick.
    /// </summary>
    private void EnableCollider(bool b)
    {
        foreach (PowerUpItem item in powerupItems)
        {
            item.obj.GetComponent<Collider>().enabled = b;
        }        
    }

    IEnumerator HideObj(GameObject obj, float duration)
    {
        yield return new WaitForSeconds(duration);
        MRHelper.MRHideController(obj);
    }

    /// <summary>
    /// Handles a slot click. A stocked item only toggles its selection, mirrored into the profile's
    /// IsEquipped, with no charge or refund. For an unstocked item the branch is picked by
    /// currency, balance and current selection.
    /// </summary>
    private void OnSelectBtnClick(GameObject go)
    {
        foreach (PowerUpItem item in powerupItems)
        {
            if (item.obj == go)
            {
                if (Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).Count > 0)
                {
                    item.select.SetActive(!item.select.activeSelf);
                    Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).IsEquipped = item.select.activeSelf;
                }
                else
                {
                    PowerupItemInfo info = PowerupItemMgr.GetInstance().getInfoByName(item.Item.Item);
                    // Affordable and not selected: the item is selected and equipped, info.amount
                    // is spent, Count is raised and the slots are redrawn. The floating cost label
                    // replays, the profile is saved and "buy_power_up" is logged. Example: price 5
                    // with 12 crystals leaves 7 and Count 1, so a later click on this slot takes
                    // the stocked branch and only toggles.
                    if ((info.currencyType == MRCurrencyType.Crystal) && (Singleton<MRData>.Instance.UserProfile.SpecialCurrency >= info.amount) && (!item.select.activeSelf))
                    {
                        item.select.SetActive(!item.select.activeSelf);
                        Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).IsEquipped = item.select.activeSelf;
                        Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(info.currencyType, info.amount, info.name);
                        Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).Count++;
                        InitStartItems();

                        MRHelper.MRShowController(buyCrystalLabel);
                        buyCrystalLabel.GetComponent<UILabel>().text = "-" + PowerupItemMgr.GetInstance().getInfoByName(item.Item.Item).amount.ToString();
                        TweenColor color = buyCrystalLabel.GetComponent<TweenColor>();
                        // Each tween is reset before it plays, so a second purchase restarts the
                        // float from its start.
                        color.ResetToBeginning();
                        color.PlayForward();

                        TweenPosition position = buyCrystalLabel.GetComponent<TweenPosition>();
                        position.ResetToBeginning();
                        position.PlayForward();

                        TweenScale scale = buyCrystalLabel.GetComponent<TweenScale>();
                        scale.ResetToBeginning();
                        scale.PlayForward();
                        // Saved after Count changes, so the purchase persists with the new stock.
                        Singleton<MRData>.Instance.UserProfile.saveEquippedItemProfileToStorage(Singleton<MRData>.Instance.UserProfile.EquippedItemProfile);

                        // The event records the slot index as power_up_id together with the price.
                        Dictionary<string, string> eventDataDic = new Dictionary<string, string>
						{
							{ "power_up_id", item.id.ToString()},
							{ "crystal_cost", info.amount.ToString()}
						};

						Singleton<MRAnalytics>.Instance.LogEvent("buy_power_up", eventDataDic);
                    }
                    else if ((info.currencyType == MRCurrencyType.Coin) && (Singleton<MRData>.Instance.UserProfile.NormalCurrency >= info.amount) && (!item.select.activeSelf))
                    {
                        item.select.SetActive(!item.select.activeSelf);
                        Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).IsEquipped = item.select.activeSelf;
                        Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(info.currencyType, info.amount, info.name);
                        Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).Count++;
                        InitStartItems();

                        MRHelper.MRShowController(buyCoinLabel);
                        buyCoinLabel.GetComponent<UILabel>().text = "-" + PowerupItemMgr.GetInstance().getInfoByName(item.Item.Item).amount.ToString();
                        TweenColor color = buyCoinLabel.GetComponent<TweenColor>();
                        color.ResetToBeginning();
                        color.PlayForward();

                        TweenPosition position = buyCoinLabel.GetComponent<TweenPosition>();
                        position.ResetToBeginning();
                        position.PlayForward();

                        TweenScale scale = buyCoinLabel.GetComponent<TweenScale>();
                        scale.ResetToBeginning();
                        scale.PlayForward();
                        Singleton<MRData>.Instance.UserProfile.saveEquippedItemProfileToStorage(Singleton<MRData>.Instance.UserProfile.EquippedItemProfile);
                        
                        Dictionary<string, string> eventDataDic = new Dictionary<string, string>
						{
							{ "power_up_id", item.id.ToString()},
							{ "crystal_cost", info.amount.ToString()}
						};

						Singleton<MRAnalytics>.Instance.LogEvent("buy_power_up", eventDataDic);
                    }
                    else if ((info.currencyType == MRCurrencyType.Friendship) && (Singleton<MRData>.Instance.UserProfile.FriendshipCurrency >= info.amount) && (!item.select.activeSelf))
                    {
                        item.select.SetActive(!item.select.activeSelf);
                        Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).IsEquipped = item.select.activeSelf;
                        Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(info.currencyType, info.amount, info.name);
                        Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).Count++;
                        InitStartItems();

                        MRHelper.MRShowController(buyFriendshipLabel);
                        buyFriendshipLabel.GetComponent<UILabel>().text = "-" + PowerupItemMgr.GetInstance().getInfoByName(item.Item.Item).amount.ToString();
                        TweenColor color = buyFriendshipLabel.GetComponent<TweenColor>();
                        color.ResetToBeginning();
                        color.PlayForward();

                        TweenPosition position = buyFriendshipLabel.GetComponent<TweenPosition>();
                        position.ResetToBeginning();
                        position.PlayForward();

                        TweenScale scale = buyFriendshipLabel.GetComponent<TweenScale>();
                        scale.ResetToBeginning();
                        scale.PlayForward();
                        Singleton<MRData>.Instance.UserProfile.saveEquippedItemProfileToStorage(Singleton<MRData>.Instance.UserProfile.EquippedItemProfile);

                        Dictionary<string, string> eventDataDic = new Dictionary<string, string>
						{
							{ "power_up_id", item.id.ToString()},
							{ "friendship_cost", info.amount.ToString()}
						};

						Singleton<MRAnalytics>.Instance.LogEvent("buy_power_up", eventDataDic);
                    }
                    else if (item.select.activeSelf)
                    {
                        item.select.SetActive(!item.select.activeSelf);
                        Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(item.Item.Item).IsEquipped = item.select.activeSelf;
                    }
                    else
                    {
                        if (info.currencyType != MRCurrencyType.Friendship)
                        {
                            _uiManager.hidePopUI(MRUIType.UIBuyPowerItem, 0f);
                            _uiManager.openPopUI(MRUIType.UICrystalShop);
                            UIEventListener.Get(((MRCrystalShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UICrystalShop)]).CloseBtn).onClick = new UIEventListener.VoidDelegate(OnClickCloseBtn);
                        }
                    }
                }
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
            }
        }
    }

    /// <summary>
    /// Proceed action. If the description is open, the click only closes it. Otherwise it runs
    /// DelNextButton, slides the panels out, hides the popup after 0.2 s and starts the
    /// prepare-game flash. It then charges for leftover equipped items and shows the in-game pause
    /// button.
    /// </summary>
    private void OnNextBtnClick(GameObject go)
    {
        if (discription.activeSelf)
        {
            OnCloseBtnClick(closeButton);
            return;
        }



        if (DelNextButton != null)
            DelNextButton();

        TweenPositionPanel(false);

        _uiManager.hidePopUI(MRUIType.UIBuyPowerItem, 0.2f);
        MRScene.Instance.PrepareGame.SetCover(false);
        MRScene.Instance.PrepareGame.StartFlash();

        // Any item still equipped with no stock is paid for now and its Count raised, and the
        // profile is saved after each one.
        for (int i = 0; i < Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems.Count; i++)
        {
            if (Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].Count <= 0 && Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].IsEquipped)
            {
                PowerupItemInfo info = PowerupItemMgr.GetInstance().getInfoByName(Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].Item);
                Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(info.currencyType, PowerupItemMgr.GetInstance().GetInfoById(i).amount, string.Empty);
                Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems[i].Count++;
                Singleton<MRData>.Instance.UserProfile.saveEquippedItemProfileToStorage(Singleton<MRData>.Instance.UserProfile.EquippedItemProfile);
            }
        }

        // The in-game UI's pause button is shown once this popup is dismissed.
        MRUICommonInGame ui = (MRScene.Instance.SceneGUI.uiManager.getUIByType(MRUIType.UICommonInGame)) as MRUICommonInGame;
        MRHelper.MRShowController(ui.Pausebutton);
    }

    #region Scene Related
    /// <summary>
    /// Swaps this popup for the pause menu.
    /// </summary>
    private void OnPauseBtnClick(GameObject obj)
    {
        _uiManager.hidePopUI(MRUIType.UIBuyPowerItem);
        _uiManager.openPopUI(MRUIType.UIPause, 0f, true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Plays every TweenPosition found under this popup, forward when entering and in reverse when
    /// leaving.
    /// </summary>
    private void TweenPositionPanel(bool forward)
    {
        TweenPosition[] positions = GetComponentsInChildren<TweenPosition>();
        foreach (TweenPosition position in positions)
        {
            if (forward)
            {
                position.PlayForward();
            }
            else
            {
                position.PlayReverse();
            }
        }
    }
    #endregion
    /// <summary>
    /// Close handler bound on the crystal shop by this popup; it reverses the swap and plays the
    /// click sound.
    /// </summary>
    private void OnClickCloseBtn(GameObject go)
    {
		_uiManager.hidePopUI(MRUIType.UICrystalShop, 0f);
		_uiManager.openPopUI(MRUIType.UIBuyPowerItem, 0f, true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Close handler bound on the coin shop; it hides that shop and reopens this popup.
    /// </summary>
    private void OnClickCloseCoinBtn(GameObject go)
    {
        _uiManager.hidePopUI(MRUIType.UICoinShop, 0f);
        _uiManager.openPopUI(MRUIType.UIBuyPowerItem, 0f, true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Public way back to the first page, redrawn at once.
    /// </summary>
    public void ResetPerkItems()
    {
        SetShowItems(0);
        InitStartItems();
    }

    /// <summary>
    /// Advances one page and redraws; with 3 pages, key 2 wraps to 0.
    /// </summary>
    private void OnNextPerkItemClick(GameObject obj)
    {
        SetShowItems(-1);
        InitStartItems();
    }

    /// <summary>
    /// Goes back one page and redraws; with 3 pages, key 0 wraps to 2.
    /// </summary>
    private void OnPreviouPerkItemClick(GameObject obj)
    {        
        PreShowItems();
        InitStartItems();
    }
    #endregion

    /// <summary>
    /// Coroutine started by MREnter. After one yield it shows the effect root, reads the selected
    /// monster's fatigue and lights one bar per fatigue unit, 0.075 s apart. It depends on MRStart
    /// having filled _energyPFXList.
    /// </summary>
    public IEnumerator StartEnergySpawn()
    {
        // WaitForSeconds(0) moves the rest of the work to a later frame instead of running it
        // inside MREnter's StartCoroutine call.
        yield return new WaitForSeconds(0f);
        _isEnergySpawn = true;
        _energyBarPFX.SetActive(true);
        // The profile key is the selected character ID offset by Global.MONSTER_INDEX_START.
        int id = Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);
        int _fatiguelimit = 0;
        int _currentFatige = 0;
        // With no stored profile, a new one is made and treated as full, with current fatigue
        // equal to its limit.
        if (monsterProfile == null)
        {
            monsterProfile = new MRMonsterProfile(id);
            _fatiguelimit = monsterProfile.currentfatigueLimit;
            _currentFatige = _fatiguelimit;
        }
        else
        {
            _fatiguelimit = monsterProfile.currentfatigueLimit;
            _currentFatige = monsterProfile.currentfatigue;
        }

        // All loops are cleared first, so bars lit by a previous opening don't stay on.
        for (int i = 0; i < _energyPFXList.Count; i++)
        {
            _energyPFXList[i].DisableAllLoop();
        }

        // Units below the current fatigue spawn lit and the rest spawn unlit. Example: limit 5 and
        // current 3 light bars 0-2 and leave bars 3 and 4 unlit, over about 0.375 s.
        for (int i = 0; i < _fatiguelimit; i++)
        {

            if (i < _currentFatige)
            {
                _energyPFXList[i].EnergySpawn(true, this);
            }
            else
            {
                _energyPFXList[i].EnergySpawn(false, this);
            }

            yield return new WaitForSeconds(0.075f);
        }
    }
}
