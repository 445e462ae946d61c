/*
 * Runs a crystal-purchase popup: on start it collects the item slots laid out in the scene, and on
 * each entry it fills them from the crystal goods list. A buy click hands the matching product to
 * the purchaser. The chosen product is parked in MRUITransaction.gProductInfo so the three
 * purchase callbacks can read it. The request callback creates the order id that the success
 * callback later reports. A successful purchase awards the crystals, uploads the order and user
 * data, refreshes the shared currency displays and logs analytics; a failed one only logs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CALVINEX;


/// <summary>
/// Widget references for one purchasable slot; _bonusLabel stays null when the slot has no bonus
/// label.
/// </summary>
public class CrystalShopItem
{
    public UILabel _crystalLabel;
    public UILabel _moneyLabel;
    public UILabel _bonusLabel;
    public GameObject _buyBtn;
    public UISprite _icon;
    public UILabel _itemName;
}

public class MRCrystalShop : MRUIPopBase
{
    public GameObject CloseBtn;
	

    /// <summary>
    /// Slots in scene order; a slot's index is also the rank used to look up its product in
    /// _nodeInfo, so the two must line up.
    /// </summary>
    List<CrystalShopItem> _coinShopItems = new List<CrystalShopItem>();
    private MRUICommonMenu _uiCommonMenu;
	private MRUICommon _uiCommon;
	private MRUICommonInGame _uiCommonInGame;

    private CurrencyNodeInfo _nodeInfo;

    /// <summary>
    /// Set on each purchase request and read back when that purchase succeeds, so it always belongs
    /// to the most recent request.
    /// </summary>
    private string   _orderId = string.Empty;

    public string OrderId { get { return _orderId; } }
    public override void MRStart ()
    {
        base.MRStart ();
        _uiCommonMenu = (MRUICommonMenu)(_uiManager.UIs [Convert.ToInt32 (MRUIType.UICommonMenu)]);
		_uiCommon = (MRUICommon)(_uiManager.UIs [Convert.ToInt32 (MRUIType.UICommon)]);
		_uiCommonInGame = (MRUICommonInGame)(_uiManager.UIs [Convert.ToInt32 (MRUIType.UICommonInGame)]);
        // Slots are searched by name counting up from 1, and the loop stops at the first gap: with
        // buyCrystal_01 to buyCrystal_03 present and buyCrystal_04 missing, three slots are
        // collected.
        int count = 1;

        while(true)
        {
            GameObject item = MRHelper.FindInChildren(gameObject,"buyCrystal_0" + count,false);
            if(item == null)
            {
                break;
            }
            CrystalShopItem data = new CrystalShopItem();
            data._crystalLabel = MRHelper.FindInChildren(item,"Label_Amount",false).GetComponent<UILabel>();
            data._buyBtn = MRHelper.FindInChildren(item,"buttonBuy",false);
            data._moneyLabel = MRHelper.FindInChildren(item,"Label_Price",false).GetComponent<UILabel>();
            data._icon = MRHelper.FindInChildren(item,"gui_Currency",false).GetComponent<UISprite>();
            data._itemName = MRHelper.FindInChildren(item,"Label_Name",false).GetComponent<UILabel>();
            // The bonus label is optional; Init skips slots that lack it.
            if(MRHelper.FindInChildren(item,"Label_AmountBonus",false) != null)
            {
                data._bonusLabel = MRHelper.FindInChildren(item,"Label_AmountBonus",false).GetComponent<UILabel>();
            }

            _coinShopItems.Add(data);
            // All slots share one handler, which tells them apart by comparing the clicked object
            // with each _buyBtn.
            UIEventListener.Get(data._buyBtn).onClick = OnBuyClick;
            count++;
        }

        UIEventListener.Get(CloseBtn).onClick = OnClosePanelBtnClick;

        // Init reads ranks from this, so MRStart must have run before the first MREnter.
        _nodeInfo = CurrencyInfoMgr.GetInstance().GetGoodsBytype(CommoidtyTypeEnum.Crystal);


    }

    public override void MREnter ()
    {
        base.MREnter ();
        Init();
    }

    /// <summary>
    /// Refills every slot on each entry, so changes in the goods list show the next time the popup
    /// opens.
    /// </summary>
    private void Init()
    {
        for(int i=0;i<_coinShopItems.Count;i++)
        {
            CurrencyInfo info = _nodeInfo.GetInfoByRank(i);
            _coinShopItems[i]._crystalLabel.text = info.GetCrystals.ToString();
            _coinShopItems[i]._moneyLabel.text = info.SpendMoney.ToString();
			_coinShopItems[i]._itemName.text = info.Name;
            if(_coinShopItems[i]._bonusLabel != null)
            {
                _coinShopItems[i]._bonusLabel.text = "+ "+info.Bonus.ToString();
            }
            // The icon is changed only for Chinese; other languages keep the sprite the slot
            // already has.
            if(Global.language == LanguageENUM.CHINESE)
            {
                _coinShopItems[i]._icon.spriteName = "Yen";
            }

        }
    }

    private void OnBuyClick(GameObject go)
    {

        // Without a connection a tip is shown and no purchase starts.
        if (!NetworkUtility.HasInternet())
        {
            this._uiManager.openTopUI(MRUIType.UITip, 0, true);
            string text = Singleton<MRLanguage>.Instance.GetText(386);
            ((MRUITipPanel)this._uiManager.getUIByType(MRUIType.UITip)).ShowTip(text, true, null);
            return;
        }
        for(int i=0;i<_coinShopItems.Count;i++)
        {
            if(go == _coinShopItems[i]._buyBtn)
            {
                CurrencyInfo info = _nodeInfo.GetInfoByRank(i);
                // Kept in a static because the purchase callbacks take no arguments and must know
                // which product is in flight.
                MRUITransaction.gProductInfo = info;
                Singleton<PurchaserManager>.Instance.Purchase(OnCrystalPurchasedRequest,OnCrystalPurchasedSuccess,OnCrystalPurchasedFailed, info);
            }
        }
    }

    private void OnClosePanelBtnClick(GameObject go)
    {
        this._uiManager.hidePopUI(MRUIType.UICrystalShop, 0.5f, false); // UICrystalShop
    }

    private string getGUID()
    {
        Guid guid;
        guid = new Guid();
        guid = Guid.NewGuid();
        string strGuid = guid.ToString();
        return strGuid;
    }

    /// <summary>
    /// Called by the purchaser at request time; a fresh GUID becomes the order id carried by both
    /// the charge-request log and the later success report.
    /// </summary>
    private void OnCrystalPurchasedRequest()
    {
        CurrencyInfo info = MRUITransaction.gProductInfo;
        _orderId = getGUID();
        Singleton<MRAnalytics>.Instance.LogChargeRequest(_orderId,info.ProductID,info.SpendMoney,"RMB",info.GetCrystals,Global.platform,info.Name+info.SpendMoney.ToString()+"RMB");
    }

    /// <summary>
    /// Crystals are awarded locally before the order and the full user data are sent, then the
    /// menus are refreshed to show the new balance.
    /// </summary>
    private void OnCrystalPurchasedSuccess()
    {
        NetReqPurchaseData data = new NetReqPurchaseData ();
        data.orderid = _orderId;
        data.cost = MRUITransaction.gProductInfo.SpendMoney;
        data.platform = Global.platform;
        data.mrid = Singleton<MRData>.Instance.UserProfile.MrID;
        data.productid = MRUITransaction.gProductInfo.ProductID;
        data.date = CALVINEX.MRGameUtility.GetUTCTime();
        Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Crystal,MRUITransaction.gProductInfo.GetCrystals,string.Empty);
        Singleton<CALVINEX.NetRequestManager>.Instance.UpdateOrderData (data);
        Singleton<CALVINEX.NetRequestManager>.Instance.UpdateAllUserData ();
        RefreshUI();
        Dictionary<string,string> paraChangeCoins = new Dictionary<string,string>();
        paraChangeCoins.Add("spent_money",MRUITransaction.gProductInfo.SpendMoney.ToString());
        paraChangeCoins.Add("crystals_gained",MRUITransaction.gProductInfo.GetCrystals.ToString());
        paraChangeCoins.Add("result","success");
        
        Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_success",paraChangeCoins);
        Singleton<MRAnalytics>.Instance.LogChargeSuccess(_orderId,MRUITransaction.gProductInfo.Name+MRUITransaction.gProductInfo.SpendMoney.ToString()+"RMB");
    }

    /// <summary>
    /// Only logs; no currency or order data change on failure.
    /// </summary>
    private void OnCrystalPurchasedFailed()
    {
        Dictionary<string,string> paraChangeCoins = new Dictionary<string,string>();
        paraChangeCoins.Add("spent_money",MRUITransaction.gProductInfo.SpendMoney.ToString());
        paraChangeCoins.Add("crystals_gained",MRUITransaction.gProductInfo.GetCrystals.ToString());
        paraChangeCoins.Add("result","faile");
        
        Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_failed",paraChangeCoins);
    }

    /// <summary>
    /// Each common UI is refreshed only if MRStart found it.
    /// </summary>
    private void RefreshUI()
    {
        if(_uiCommon != null){
            _uiCommon.RefreshUserInfo();
        }
        
        if(_uiCommonMenu != null)
        {
            _uiCommonMenu.RefreshUserInfo();
        }
    }

}
