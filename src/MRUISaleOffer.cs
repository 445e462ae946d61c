/*
 * Runs a sale-offer popup with two tabs: limited-time offers bought with real money and normal
 * offers bought with in-game currency. MRStart caches the shared header UIs and the scroll views
 * and hooks up the buttons, and MREnter opens the limited tab each time the popup is shown. The
 * first visit to a tab builds one item per sale record from a prefab chosen by icon count. Later
 * visits only recheck ownership. Normal purchases are settled locally in HandlerClick and Buy.
 * Limited purchases go through PurchaserManager callbacks that share the clicked item in m_item
 * and the order id in _orderId, and both paths grant rewards through GetReward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALVINEX;

/// <summary>
/// Popup controller that owns both offer lists and all purchase handling; the nested item classes
/// call back into it for ownership checks and clicks.
/// </summary>
public class MRUISaleOffer : MRUIPopBase
{
    /// <summary>
    /// Which tab is showing; None exists only as the reset state so the next tab switch always
    /// counts as a change.
    /// </summary>
    public enum SaleOrderType
    {
        None,
        LimitedTime,
        Normal,
    }
    private UIScrollView m_limitScrollView;
    private UIScrollView m_normalScorllView;
    private UIGrid m_limitGrid;
    private UIGrid m_normalGrid;
    private GameObject m_closeButton;

    /// <summary>
    /// Order id made when a limited purchase is requested and reused when that purchase succeeds,
    /// so request and success logs share one id.
    /// </summary>
    private string _orderId;
    public string OrderId
    {
        get { return _orderId; }
    }

    /// <summary>
    /// Built once on the first visit to the limited tab; Update removes entries whose end time has
    /// passed and destroys their objects.
    /// </summary>
    private List<MRUILimitItem> m_limitItems = new List<MRUILimitItem>();
    private List<MRUINormalItem> m_normalItems = new List<MRUINormalItem>();

    /// <summary>
    /// Limited item whose real-money purchase was last started; the three purchase callbacks take
    /// no arguments and read it from here.
    /// </summary>
    private MRUILimitItem m_item;

    private SaleOrderType m_type = SaleOrderType.None;

    private GameObject m_limitTabButton;
    private GameObject m_normalTabButton;

    private MRUICommonMenu _uiCommonMenu;
    private MRUICommon _uiCommon;
    private MRUICommonInGame _uiCommonInGame;

    /// <summary>
    /// Looks up the shared header UIs by converting the UI enum to an index into _uiManager.UIs. It
    /// then finds the scroll views, grids, tabs and close button by child name. Click handlers are
    /// added with +=, so this must run once per instance or each click would fire more than once.
    /// </summary>
    public override void MRStart()
    {
        base.MRStart();
        _uiCommonMenu = (MRUICommonMenu)(_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]);
        _uiCommon = (MRUICommon)(_uiManager.UIs[Convert.ToInt32(MRUIType.UICommon)]);
        _uiCommonInGame = (MRUICommonInGame)(_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonInGame)]);

        m_limitScrollView = MRHelper.FindInChildren(gameObject,"Scroll View",false).GetComponent<UIScrollView>();
        m_limitGrid = MRHelper.FindInChildren(m_limitScrollView.gameObject,"Grid",false).GetComponent<UIGrid>();
        m_closeButton = MRHelper.FindInChildren(gameObject,"GUI_X",false);

        m_normalScorllView = MRHelper.FindInChildren(gameObject,"Scroll View_SpecialOffer",true).GetComponent<UIScrollView>();
        m_normalGrid = MRHelper.FindInChildren(m_normalScorllView.gameObject,"Grid",false).GetComponent<UIGrid>();

        m_limitTabButton = MRHelper.FindInChildren(gameObject,"ButtonTab_LimitedTimeOffer",false);
        m_normalTabButton = MRHelper.FindInChildren(gameObject,"ButtonTab_SpecialOffer",false);

        UIEventListener.Get(m_limitTabButton).onClick += SwitchTabClick;
        UIEventListener.Get(m_normalTabButton).onClick += SwitchTabClick;
        UIEventListener.Get(m_closeButton).onClick += CloseButtonClick;
    }

    /// <summary>
    /// Reset clears m_type first, so the switch below always counts as a change and rebuilds or
    /// rechecks the limited list each time the popup opens.
    /// </summary>
    public override void MREnter()
    {
        base.MREnter();

        Reset();
        SwitchScrollContent(SaleOrderType.LimitedTime);
    }

    private void Reset()
    {
        m_type = SaleOrderType.None;
    }

    private void CloseButtonClick(GameObject obj)
    {
        _uiManager.hidePopUI(MRUIType.UISaleOffer);
    }

    /// <summary>
    /// Both tabs share this handler and tell themselves apart by the clicked object.
    /// </summary>
    private void SwitchTabClick(GameObject obj)
    {
        if(obj == m_limitTabButton)
        {
            SwitchScrollContent(SaleOrderType.LimitedTime);
        }
        else if(obj == m_normalTabButton)
        {
            SwitchScrollContent(SaleOrderType.Normal);
        }
        else
        {
            Debug.LogError("Error to get Button Click");
        }
    }

    /// <summary>
    /// Selected tabs get a full white tint on the sprite and its first child label; unselected tabs
    /// get an equal grey on all three colour channels, which dims them.
    /// </summary>
    private void TabSelect(GameObject obj, bool isSelect)
    {
        if(isSelect)
        {
            Color color = new Color(1,1,1,1);
            obj.GetComponent<UISprite>().color = color;
            obj.GetComponentInChildren<UILabel>().color = color;
        }
        else
        {
            Color color = new Color(0.78431372549019607843137254901961f, 0.78431372549019607843137254901961f, 0.78431372549019607843137254901961f, 1);
            obj.GetComponent<UISprite>().color = color;
            obj.GetComponentInChildren<UILabel>().color = color;
        }
    }

    /// <summary>
    /// Does nothing when the requested tab already shows, so clicking the open tab neither
    /// refreshes nor scrolls it. Only a move from LimitedTime to Normal takes the first branch.
    /// Since MREnter always opens LimitedTime first, every other change that reaches the else is a
    /// switch back to LimitedTime. m_type is written last, after the refresh.
    /// </summary>
    private void SwitchScrollContent(SaleOrderType type)
    {
        if(m_type != type)
        {
            if(m_type == SaleOrderType.LimitedTime && type == SaleOrderType.Normal)
            {

                m_limitScrollView.gameObject.SetActive(false);
                m_normalScorllView.gameObject.SetActive(true);
                TabSelect(m_limitTabButton.gameObject, false);
                TabSelect(m_normalTabButton.gameObject, true);
 
            }
            else
            {
                m_limitScrollView.gameObject.SetActive(true);
                m_normalScorllView.gameObject.SetActive(false);
                TabSelect(m_limitTabButton.gameObject, true);
                TabSelect(m_normalTabButton.gameObject, false);
            }

            RefreshScrollConent(type);

            m_type = type;
        }
    }

    /// <summary>
    /// Builds the limited items only while the list is empty, the same way the limited branch of
    /// RefreshScrollConent does, then scrolls back to the top.
    /// </summary>
    private void Init()
    {
        if (m_limitItems.Count == 0)
        {
            Dictionary<string, GameObject> map = new Dictionary<string, GameObject>();
            for (int i = 0; i < LimitSaleInfoMgr.GetInstance().Infos.Count; i++)
            {
                LimitSaleInfo info = LimitSaleInfoMgr.GetInstance().Infos[i];
                // The prefab is named by icon count, so an offer with 3 icons loads "3Item"; map
                // keeps each prefab loaded once per build.
                string key = info.Icons.Count + "Item";
                GameObject item;
                if(!map.ContainsKey(key))
                {
                    item = Singleton<MRAssetManager>.Instance.Load(key) as GameObject;
                    map.Add(key,item);
                }
                
                GameObject obj = GameObject.Instantiate(map[key]) as GameObject;
                MRUILimitItem itemUI = new MRUILimitItem(obj, info, this);
                obj.transform.SetParent(m_limitGrid.transform, false);
                m_limitItems.Add(itemUI);
                m_limitGrid.AddChild(itemUI.ItemObj.transform);
            }
        }
        
        m_limitScrollView.ResetPosition();
    }

    /// <summary>
    /// True when the player already owns what the icon grants. For a monster, Data holds the
    /// monster id, shifted by Global.MONSTER_INDEX_START into the MonsterUnlock array. For
    /// equipment, Data2 is the shop id and Data1 the index inside that shop, and any state other
    /// than NO_BUY counts as owned. Coin and Perk icons never count as owned, so they never block a
    /// purchase. Any other type logs and returns false.
    /// </summary>
    public bool CheckGot(SaleIcon icon)
    {
        bool result = false;
        switch(icon.Type)
        {
            case SaleType.Monster:
                {
                    int id = int.Parse(icon.Data);
                    result = Singleton<MRData>.Instance.UserProfile.CharacterProfile.MonsterUnlock[id - Global.MONSTER_INDEX_START];
                }
                break;
            case SaleType.Equipment:
                {
                    int shopid = int.Parse(icon.Data2);
                    int shopindex = int.Parse(icon.Data1);
                    MRMonsterItemShopCollect collect = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopCollect(shopid);
                    MRItemShopProfile item = Singleton<MRData>.Instance.UserProfile.GetItemShopProfile(collect, shopindex);
                    result = item.ItemState == ItemState.NO_BUY ? false : true;
                }
                break;
            case SaleType.Coin:
                break;
            case SaleType.Perk:
                break;
            default:
                {
                    Debug.Log("Got Type not Support !!");
                }
                break;
        }

        return result;
    }

    /// <summary>
    /// On the first visit to a tab, builds one item per sale record and adds each to its grid. On
    /// later visits it only calls CheckBuyState on the existing items, and that can disable buttons
    /// but never enables them. Either way the scroll view is reset afterwards.
    /// </summary>
    private void RefreshScrollConent(SaleOrderType type)
    {
        if(type == SaleOrderType.LimitedTime)
        {
            if(m_limitItems.Count == 0)
            {
                Dictionary<string, GameObject> map = new Dictionary<string, GameObject>();
                for(int i = 0; i < LimitSaleInfoMgr.GetInstance().Infos.Count; i++)
                {
                    LimitSaleInfo info = LimitSaleInfoMgr.GetInstance().Infos[i];
                    string key = info.Icons.Count + "Item";
                    GameObject item;
                    if(!map.ContainsKey(key))
                    {
                        item = Singleton<CALVINEX.MRAssetManager>.Instance.Load(key) as GameObject;
                        map.Add(key, item);
                    }

                    GameObject obj = GameObject.Instantiate(map[key]) as GameObject;
                    MRUILimitItem itemUI = new MRUILimitItem(obj, info, this);
                    obj.transform.SetParent(m_limitGrid.transform, false);
                    m_limitItems.Add(itemUI);
                    m_limitGrid.AddChild(itemUI.ItemObj.transform);
                }
            }
            else
            {
                for(int i = 0; i < m_limitItems.Count; i++)
                {
                    m_limitItems[i].CheckBuyState();
                }
            }

            m_limitScrollView.ResetPosition();
        }
        else
        {
            if(m_normalItems.Count == 0)
            {
                Dictionary<string, GameObject> map = new Dictionary<string, GameObject>();
                for(int i = 0; i < NormalSaleMgr.GetInstance().Infos.Count; i++)
                {
                    NormalSaleInfo info = NormalSaleMgr.GetInstance().Infos[i];
                    // Normal offers use their own prefab family; 2 icons load "2Item_Special".
                    string key = info.Icons.Count + "Item_Special";
                    GameObject item;
                    if(!map.ContainsKey(key))
                    {
                        item = Singleton<CALVINEX.MRAssetManager>.Instance.Load(key) as GameObject;
                        map.Add(key, item);
                    }

                    GameObject obj = GameObject.Instantiate(map[key]) as GameObject;
                    MRUINormalItem itemUI = new MRUINormalItem(obj, info, this);
                    obj.transform.SetParent(m_normalGrid.transform, false);
                    m_normalItems.Add(itemUI);
                    m_normalGrid.AddChild(itemUI.ItemObj.transform);
                }
            }
            else
            {
                for(int i = 0; i < m_normalItems.Count; i++)
                {
                    m_normalItems[i].CheckBuyState();
                }
            }

            m_normalScorllView.ResetPosition();
        }
    }

    /// <summary>
    /// Each frame, lets every limited item update its countdown and drops those that have expired.
    /// The index grows only when nothing was removed, because Remove shifts the next item into slot
    /// i. Two expired items at index 0 and 1 are both removed while i stays 0.
    /// </summary>
    void Update()
    {
        for(int i = 0; i < m_limitItems.Count;)
        {
            MRUILimitItem item = m_limitItems[i];
            if(item.CheckTimeOver())
            {
                m_limitItems.Remove(item);
                m_limitGrid.RemoveChild(item.ItemObj.transform);
                Destroy(item.ItemObj);
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Checked in order: no network shows a tip and stops. A non-zero EquipFor names a monster that
    /// must already be unlocked before the offer can be bought. Everything else goes straight to
    /// Buy.
    /// </summary>
    public void HandlerClick(MRUINormalItem item)
    {
        NormalSaleInfo info = item.Info;

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            string text = Singleton<MRLanguage>.Instance.GetText((int)TextForMatType.NoNetWork);
            _uiManager.ShowTip(text);
            return;
        }

        if(item.Info.EquipFor != 0)
        {
            // Turns the monster id into an array index the same way CheckGot does; an id below
            // MONSTER_INDEX_START would give a negative index and throw.
            bool unLock = Singleton<MRData>.Instance.UserProfile.CharacterProfile.MonsterUnlock[item.Info.EquipFor - Global.MONSTER_INDEX_START];
            if(unLock)
            {
                Buy(item);
            }
            else
            {
                string text = Singleton<MRLanguage>.Instance.GetText((int)TextForMatType.BuyCharactorAfterGetMonster);
                _uiManager.ShowTip(text);
            }
        }
        else
        {
            Buy(item);
        }
        
    }

    /// <summary>
    /// Spends in-game currency on a normal offer. With enough balance it grants every icon, charges
    /// Now in CostType, records the offer id in OfferGot, refreshes the header and disables the
    /// button. For example, with 500 coins and a price of 300, the player keeps 200 coins plus the
    /// rewards. With too little, a coin or crystal shortfall closes this popup and opens the
    /// matching shop, a friendship shortfall shows a tip, and any other currency only logs.
    /// </summary>
    public void Buy(MRUINormalItem item)
    {
        
        NormalSaleInfo info = item.Info;
        int price = info.Now;
        MRCurrencyType type = info.CostType;

        MRUserProfile userProfile = Singleton<MRData>.Instance.UserProfile;
        MRCurrency currency = userProfile.GetCurrency();
        if(currency[type] >= price)
        {
            for(int i = 0; i < info.Icons.Count; i++)
            {
                GetReward(info.Icons[i]);
            }
            userProfile.ConsumeCurrency(type, price);
            userProfile.saveOfferGot(info.ID);

            RefreshUI();
            item.DisableBuy();
            
        }
        else
        {
            int tipId = 0;
            switch(type)
            {
                case MRCurrencyType.Coin:
                    tipId = (int)TextForMatType.NoEnoughGoldGoToByGold;
                    _uiManager.hidePopUI(MRUIType.UISaleOffer);
                    _uiManager.openPopUI(MRUIType.UICoinShop, 0, true);

                    
                    break;
                case MRCurrencyType.Crystal:
                    tipId = (int)TextForMatType.NoEnoughCrystalGoBuyCrystal;
                    
                    _uiManager.hidePopUI(MRUIType.UISaleOffer);
                    _uiManager.openPopUI(MRUIType.UICrystalShop, 0, true);

                  
                    break;
                case MRCurrencyType.Friendship:
                    tipId = (int)TextForMatType.NoEnoughFriendPoint;

                    string text = Singleton<MRLanguage>.Instance.GetText(tipId);
                    _uiManager.ShowTip(text);
                    break;
                default:
                    Debug.LogError("Cost Type Not Support !");
                    break;
            }
            
            
        }
    }

    /// <summary>
    /// Starts a real-money purchase. PurchaserManager is given the request, success and failure
    /// callbacks together with the offer's name, price, product id and id. Because the callbacks
    /// read m_item, it must be set before Purchase is called.
    /// </summary>
    public void HandlerClick(MRUILimitItem item)
    {
        m_item = item;

        LimitSaleInfo info = item.Info;
        
        Singleton<PurchaserManager>.Instance.Purchase(OnLimitSalePurchasedRequest, OnLimitSalePurchasedSuccess, OnLimitSalePurchasedFailed, info.Name, info.Now, info.ProductId, info.Id);
    }

    /// <summary>
    /// Grants one icon's reward. Data is parsed as an int for every type: it is the amount for
    /// coin, crystal and perk icons and the monster id for monster icons. A non-numeric Data
    /// therefore throws before the switch even for types that don't use it. Every call, including
    /// no-op types such as Relive, ends by pushing all user data through NetRequestManager, so an
    /// offer with three icons sends three updates.
    /// </summary>
    private void GetReward(SaleIcon icon)
    {
        SaleType type = icon.Type;
        int num = int.Parse(icon.Data);
        switch(type)
        {
            case SaleType.Coin:
                Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Coin,num,EventName.buyLimit);
                break;
            case SaleType.Crystal:
                Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Crystal, num, EventName.buyLimit);
                break;
            case SaleType.Monster:
                // UnLockMonster receives the array index, not the monster id.
                Singleton<MRData>.Instance.UserProfile.UnLockMonster(num - Global.MONSTER_INDEX_START);
                break;
            case SaleType.Perk:
                {
                    // Data1 is the powerup id; its English name selects the equipped item whose
                    // count grows by num, and the whole equipped profile is saved afterwards.
                    int itemID = int.Parse(icon.Data1);
                    string itemName = PowerupItemMgr.GetInstance().GetInfoById(itemID).nameENG;
                    Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem(itemName).Count += num;
                    Singleton<MRData>.Instance.UserProfile.saveEquippedItemProfileToStorage(Singleton<MRData>.Instance.UserProfile.EquippedItemProfile);
                }
                break;
            case SaleType.Equipment:
                {
                    // Same Data2/Data1 shop id and index layout that CheckGot reads; marking the
                    // entry BUY is what later makes CheckGot report it as owned.
                    int shopid = int.Parse(icon.Data2);
                    int shopindex = int.Parse(icon.Data1);
                    MRMonsterItemShopCollect collect = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopCollect(shopid);
                    MRItemShopProfile item = Singleton<MRData>.Instance.UserProfile.GetItemShopProfile(collect, shopindex);
                    item.ItemState = ItemState.BUY;
                    Singleton<MRData>.Instance.UserProfile.SaveMonsterItemShopToStorage(item, collect.id);
                }
                break;
            case SaleType.Relive:
                break;
            default:
                Debug.LogError("Get Reward Error : No this type : " + type);
                break;
        }
        Singleton<CALVINEX.NetRequestManager>.Instance.UpdateAllUserData();
    }

    /// <summary>
    /// Returns a fresh GUID as its default 36-character hyphenated string, used as a purchase order
    /// id.
    /// </summary>
    private string getGUID()
    {
        System.Guid guid = System.Guid.NewGuid();
        string result = guid.ToString();
        return result;
    }

    /// <summary>
    /// Runs when a purchase starts; it must run before the success callback because it sets the
    /// _orderId that success reports.
    /// </summary>
    private void OnLimitSalePurchasedRequest()
    {
        LimitSaleInfo info = m_item.Info;
        _orderId = getGUID();
        Singleton<MRAnalytics>.Instance.LogChargeRequest(_orderId, info.ProductId, info.Now, "RMB", 0d, Global.platform, info.Name + info.Now.ToString() + "RMB");
    }

    /// <summary>
    /// On a successful real-money purchase, first sends an order record with the order id, price,
    /// platform, user id, product id and current UTC time. Only then does it grant the rewards,
    /// mark the offer as got, disable the item's button, refresh the header and log the analytics
    /// events.
    /// </summary>
    private void OnLimitSalePurchasedSuccess()
    {
        LimitSaleInfo info = m_item.Info;

        CALVINEX.NetReqPurchaseData data = new CALVINEX.NetReqPurchaseData();
        data.orderid = _orderId;
        data.cost = info.Now;
        data.platform = Global.platform;
        data.mrid = Singleton<MRData>.Instance.UserProfile.MrID;
        data.productid = info.ProductId;
        data.date = MRGameUtility.GetUTCTime();
        Singleton<CALVINEX.NetRequestManager>.Instance.UpdateOrderData(data);

        for(int i = 0; i < info.Icons.Count; i++)
        {
            GetReward(info.Icons[i]);
        }
        Singleton<MRData>.Instance.UserProfile.saveOfferGot(info.Id);

        m_item.DisableBuy();
        RefreshUI();

        Dictionary<string, string> param = new Dictionary<string, string>()
        {
            {"spent_money", info.Now.ToString()},
            {"result", "success"}
        };
        Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_success", param);
        Singleton<MRAnalytics>.Instance.LogChargeSuccess(_orderId, info.Name + info.Now.ToString() + "RMB");
    }

    /// <summary>
    /// Only logs analytics; no rewards are granted, no state changes, and the item's button stays
    /// active for another try.
    /// </summary>
    private void OnLimitSalePurchasedFailed()
    {
        LimitSaleInfo info = m_item.Info;

        Dictionary<string, string> param = new Dictionary<string, string>()
        {
            {"spent_money", info.Now.ToString()},
            {"result", "faile"}
        };
        Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_failed", param);
    }

    /// <summary>
    /// Either header UI may be absent, so each refresh is skipped when its reference is null.
    /// </summary>
    private void RefreshUI()
    {
        if(_uiCommon != null)
        {
            _uiCommon.RefreshUserInfo();
        }

        if(_uiCommonMenu != null)
        {
            _uiCommonMenu.RefreshUserInfo();
        }
    }

    /// <summary>
    /// One card in the normal list. It shows old and new prices for its cost currency, an icon and
    /// name for each reward, and a buy button that HandlerClick uses for in-game currency
    /// purchases.
    /// </summary>
    public class MRUINormalItem
    {
        public GameObject ItemObj;

        /// <summary>
        /// Label names for the old price, one per currency; the constructor hides every label
        /// except the one matching the offer's CostType.
        /// </summary>
        public static readonly Dictionary<MRCurrencyType, string> OLDCOSTLABELNAMES = new Dictionary<MRCurrencyType, string>()
            {
                {MRCurrencyType.Coin, "Label_CoinCost_OLD"},
                {MRCurrencyType.Crystal,"Label_CrystalCost_OLD"},
                {MRCurrencyType.Friendship, "Label_FriendPointCost_OLD"},
                {MRCurrencyType.Cash, "Label_RMBCost_OLD"}
            };

        public static readonly Dictionary<MRCurrencyType, string> NEWCOSTLABELNAMES = new Dictionary<MRCurrencyType, string>()
            {
                {MRCurrencyType.Coin, "Label_CoinCost"},
                {MRCurrencyType.Crystal,"Label_CrystalCost"},
                {MRCurrencyType.Friendship, "Label_FriendPointCost"},
                {MRCurrencyType.Cash, "Label_RMBCost"}
            };

        private MRUISaleOffer Root;
        private GameObject Buy;

        private NormalSaleInfo m_info;
        public NormalSaleInfo Info
        {
            get{ return m_info; }
        }

        private UILabel Old;
        private UILabel New;

        private List<UILabel> Names;

        private UILabel m_oldCost;
        private UILabel m_newCost;
        private GameObject m_got;

        public int ID;

        /// <summary>
        /// Resolves all child objects by name, so the prefab must contain Button_Buy, the cost
        /// labels and one ItemNN slot per icon.
        /// </summary>
        public MRUINormalItem(GameObject obj, NormalSaleInfo info, MRUISaleOffer root)
        {
            Names = new List<UILabel>();

            ItemObj = obj;
            Root = root;

            m_info = info;

            Buy = MRHelper.FindInChildren(ItemObj, "Button_Buy", true);

            // If CostType has no entry in this table, m_oldCost stays null and setting its text
            // throws.
            foreach(var kvp in OLDCOSTLABELNAMES)
            {
                var label = MRHelper.FindInChildren(ItemObj, kvp.Value, true).GetComponent<UILabel>();
                if(kvp.Key != m_info.CostType)
                {
                    label.gameObject.SetActive(false);
                }
                else
                {
                    m_oldCost = label;
                }
            }
            m_oldCost.text = m_info.Origin.ToString();

            m_got = MRHelper.FindInChildren(Buy, "Label_NotAvailible", true);
            m_got.gameObject.SetActive(false);

            foreach(var kvp in NEWCOSTLABELNAMES)
            {
                var label = MRHelper.FindInChildren(Buy, kvp.Value, true).GetComponent<UILabel>();
                if(kvp.Key != m_info.CostType)
                {
                    label.gameObject.SetActive(false);
                }
                else
                {
                    m_newCost = label;
                }
            }
            m_newCost.text = m_info.Now.ToString();

            bool got = false;
            GameObject itemContainer = Singleton<CALVINEX.MRAssetManager>.Instance.Load("ItemContainer_LimitedTime") as GameObject;
            for(int i = 0; i < info.Icons.Count; i++)
            {
                // Slots are named "Item0" plus the index, so icon 0 uses "Item00" and icon 1 uses
                // "Item01".
                GameObject temp = MRHelper.FindInChildren(ItemObj, "Item0" + i.ToString(), false);
                Names.Add(MRHelper.FindInChildren(temp, "Label_ItemName", false).GetComponent<UILabel>());
                GameObject itemObj = GameObject.Instantiate(itemContainer) as GameObject;
                itemObj.transform.SetParent(temp.transform, false);
                // Of the container's children, only the one named by GetItemSprite stays visible.
                // For monster and equipment icons that child's sprite is then switched to the
                // specific monster or shop item.
                string identify = LimitSaleInfoMgr.GetInstance().GetItemSprite(info.Icons[i]);
                for(int j = 0; j < itemObj.transform.childCount; j++)
                {
                    Transform tran = itemObj.transform.GetChild(j);
                    if(tran.name == identify)
                    {
                        if(info.Icons[i].Type == SaleType.Monster)
                        {
                            int id = int.Parse(info.Icons[i].Data);
                            tran.GetComponent<UISprite>().spriteName = MonsterInfoMgr.GetInstance().getInfoById(id).EnglishName;
                        }
                        else if(info.Icons[i].Type == SaleType.Equipment)
                        {
                            int id = int.Parse(info.Icons[i].Data1);
                            ShopInfo shopinfo = ShopInfoMgr.GetInstance().getInfoById(id);
                            tran.GetComponent<UISprite>().spriteName = shopinfo.NameEng;
                        }
                        tran.gameObject.SetActive(true);
                    }
                    else
                    {
                        tran.gameObject.SetActive(false);
                    }
                }
                
                Names[i].text = LimitSaleInfoMgr.GetInstance().GetItemName(info.Icons[i]);

                // After the first owned icon is found, the remaining icons skip the ownership
                // check but still have their slots filled.
                if(!got)
                {
                    got = Root.CheckGot(info.Icons[i]);
                }
            }

            // The button is disabled if the offer id was already bought or if any icon is already
            // owned.
            if(Singleton<MRData>.Instance.UserProfile.OfferGot.Contains(m_info.ID))
            {
                DisableBuy();
            }
            else if(got)
            {
                DisableBuy();
            }
            else
            {
                UIEventListener.Get(Buy).onClick = OnClick;
            }

            UIEventListener.Get(Buy).onClick = OnClick;
        }

        /// <summary>
        /// Rechecks ownership after other purchases; it can only disable the button, so an item
        /// that became buyable again would stay disabled.
        /// </summary>
        public void CheckBuyState()
        {
            bool got = false;
            for(int i = 0; i < m_info.Icons.Count; i++)
            {
                if(Root.CheckGot(m_info.Icons[i]))
                {
                    got = true;
                    break;
                }
            }

            if(got)
            {
                DisableBuy();
            }
        }

        /// <summary>
        /// Turning off the BoxCollider stops the button from receiving clicks; the "not available"
        /// label then replaces the price.
        /// </summary>
        public void DisableBuy()
        {
            var collider = Buy.GetComponent<BoxCollider>();
            collider.enabled = false;
            m_got.gameObject.SetActive(true);
            m_newCost.gameObject.SetActive(false);
        }


        private void OnClick(GameObject obj)
        {
            Root.HandlerClick(this);
        }

    }

    /// <summary>
    /// One card in the limited list. It has the same reward slots as the normal card, prices fixed
    /// to the RMB labels, and a countdown to the offer's end time that Update drives through
    /// CheckTimeOver.
    /// </summary>
    public class MRUILimitItem
    {
        public GameObject ItemObj;
        public LimitSaleInfo Info;
        public int ID;
        private MRUISaleOffer Root;
        private List<UILabel> Names = new List<UILabel>();

        private GameObject Buy;

        private UILabel TimeHour;
        private UILabel TimeMinutes;
        private UILabel TimeSeconds;

        private UILabel Price;
        private UILabel Old;
        private UILabel New;

        private System.DateTime endTime;

        private GameObject Got;
        public MRUILimitItem(GameObject obj , LimitSaleInfo info, MRUISaleOffer root)
        {
            ItemObj = obj;
            Root = root;
            Info = info;
            // The end time is converted once here; each frame CheckTimeOver compares it against
            // UnbiasedTime.
            endTime = MRGameUtility.GetFromUTCTime(info.EndTime);
            bool got = false;
            GameObject itemContainer = Singleton<CALVINEX.MRAssetManager>.Instance.Load("ItemContainer_LimitedTime") as GameObject;
            for(int i = 0; i < info.Icons.Count; i++)
            {
                GameObject temp = MRHelper.FindInChildren(ItemObj, "Item0" + i.ToString(), false);
                Names.Add(MRHelper.FindInChildren(temp, "Label_ItemName", false).GetComponent<UILabel>());
                GameObject itemObj = GameObject.Instantiate(itemContainer) as GameObject;
                itemObj.transform.SetParent(temp.transform, false);
                string identify = LimitSaleInfoMgr.GetInstance().GetItemSprite(info.Icons[i]);
                for(int j = 0; j < itemObj.transform.childCount; j++)
                {
                    Transform tran = itemObj.transform.GetChild(j);
                    if(tran.name == identify)
                    {
                        if(info.Icons[i].Type == SaleType.Monster)
                        {
                            int id = int.Parse(info.Icons[i].Data);
                            tran.GetComponent<UISprite>().spriteName = MonsterInfoMgr.GetInstance().getInfoById(id).EnglishName;
                        }
                        tran.gameObject.SetActive(true);
                    }
                    else
                    {
                        tran.gameObject.SetActive(false);
                    }
                }
                
                Names[i].text = LimitSaleInfoMgr.GetInstance().GetItemName(info.Icons[i]);

                if(!got)
                {
                    got = Root.CheckGot(info.Icons[i]);
                }
            }

            TimeHour = MRHelper.FindInChildren(ItemObj, "Label_Time_Hours", false).GetComponent<UILabel>();
            TimeMinutes = MRHelper.FindInChildren(ItemObj, "Label_Time_Minutes", false).GetComponent<UILabel>();
            TimeSeconds = MRHelper.FindInChildren(ItemObj, "Label_Time_Seconds", false).GetComponent<UILabel>();

            Buy = MRHelper.FindInChildren(ItemObj, "Button_Buy", false);
            Old = MRHelper.FindInChildren(ItemObj, "Label_RMBCost_OLD", false).GetComponent<UILabel>();
            New = MRHelper.FindInChildren(Buy, "Label_RMBCost", false).GetComponent<UILabel>();

            Old.text = info.Origin.ToString();
            New.text = info.Now.ToString();

            Got = MRHelper.FindInChildren(Buy, "Label_NotAvailible", true);
            Got.SetActive(false);

            // As in the normal card: the offer is disabled if it was already bought or if any icon
            // is already owned, and only otherwise is the click handler attached.
            if(Singleton<MRData>.Instance.UserProfile.OfferGot.Contains(info.Id))
            {
                DisableBuy();
            }
            else if(got)
            {
                DisableBuy();
            }
            else
            {
                UIEventListener.Get(Buy).onClick = HandleClick;
            }
        }

        public void CheckBuyState()
        {
            bool got = false;
            for(int i = 0; i < Info.Icons.Count; i++)
            {
                if(Root.CheckGot(Info.Icons[i]))
                {
                    got = true;
                    break;
                }
            }

            if(got)
            {
                DisableBuy();
            }
        }

        private void HandleClick(GameObject obj)
        {
            Root.HandlerClick(this);
        }

        /// <summary>
        /// While time remains, writes the countdown and returns false. Hours come from TotalHours
        /// and are not capped at 24, so 27h 5m 3s shows "27", "05", "03". Once now reaches the end
        /// time it returns true, and Update removes the card.
        /// </summary>
        public bool CheckTimeOver()
        {
            if(System.DateTime.Compare(endTime, UnbiasedTime.Instance.Now()) > 0)
            {
                System.TimeSpan time = endTime - UnbiasedTime.Instance.Now();
                TimeHour.text = ((int)(time.TotalHours)).ToString();
                TimeMinutes.text = string.Format("{0:d2}", time.Minutes);
                TimeSeconds.text = string.Format("{0:d2}", time.Seconds);
                return false;
            }
            else
            {
                return true;
            }
            
        }

        /// <summary>
        /// Same disabling as the normal card: collider off, "not available" label shown, price
        /// hidden.
        /// </summary>
        public void DisableBuy()
        {
            var collider = Buy.GetComponent<BoxCollider>();
            collider.enabled = false;
            Got.SetActive(true);
            New.gameObject.SetActive(false);
        }
    }
}
