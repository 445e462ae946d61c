/*
 * MRStart collects the buy rows once, scanning buyCoin_01, buyCoin_02 and so on until a name is
 * missing, and looks up the coin goods node. Each time the popup opens, MREnter fills or hides
 * every row from the currency entry of the same rank. A click finds its row's index and spends the
 * crystals. Only if that succeeds does it award the coins and refresh the shared UI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The coin shop popup, laid out like the crystal shop: each "buyCoin_0N" row sells the coin pack
/// of that rank (currency table, goods type 2) for crystals through MRUserProfile.
/// </summary>
public class MRCoinShop : MRUIPopBase
{
    public const int COIN_GOODS_TYPE = 2;

    public GameObject CloseBtn;

    List<CrystalShopItem> _coinShopItems = new List<CrystalShopItem>();
    private CurrencyNodeInfo _nodeInfo;

    public override void MRStart()
    {
        base.MRStart();
        // The name is count appended after "0". Row 1 is therefore buyCoin_01, and row 10 would
        // need the name buyCoin_010.
        for (int count = 1; ; count++)
        {
            GameObject item = MRHelper.FindInChildren(gameObject, "buyCoin_0" + count, false);
            if (item == null)
            {
                break;
            }
            CrystalShopItem data = new CrystalShopItem();
            data._crystalLabel = MRHelper.FindInChildren(item, "Label_Amount", false).GetComponent<UILabel>();
            data._moneyLabel = MRHelper.FindInChildren(item, "Label_Price", false).GetComponent<UILabel>();
            data._itemName = MRHelper.FindInChildren(item, "Label_Name", false).GetComponent<UILabel>();
            data._buyBtn = MRHelper.FindInChildren(item, "buttonBuy", false);
            UIEventListener.Get(data._buyBtn).onClick = OnBuyClick;
            // A row's position in this list is the rank it sells: buyCoin_01 is index 0 and shows
            // GetInfoByRank(0).
            _coinShopItems.Add(data);
        }
        UIEventListener.Get(CloseBtn).onClick = OnClosePanelBtnClick;
        _nodeInfo = CurrencyInfoMgr.GetInstance().GetGoodsBytype(COIN_GOODS_TYPE);
    }

    public override void MREnter()
    {
        base.MREnter();
        for (int i = 0; i < _coinShopItems.Count; i++)
        {
            CurrencyInfo info = _nodeInfo != null ? _nodeInfo.GetInfoByRank(i) : null;
            // Rows with no currency entry, or all rows when the goods node is missing, lose their
            // buy button, so OnBuyClick never sees them. Their labels keep whatever text they
            // already had.
            _coinShopItems[i]._buyBtn.SetActive(info != null);
            if (info != null)
            {
                _coinShopItems[i]._crystalLabel.text = info.GetCoins.ToString();
                _coinShopItems[i]._moneyLabel.text = info.SpendCrystals.ToString();
                _coinShopItems[i]._itemName.text = info.Name;
            }
        }
    }

    private void OnBuyClick(GameObject go)
    {
        // Maps the clicked button back to its row. The result is -1 when the button belongs to no
        // row, and the null check below then turns the click into a no-op.
        int rank = _coinShopItems.FindIndex(item => item._buyBtn == go);
        CurrencyInfo info = _nodeInfo != null && rank >= 0 ? _nodeInfo.GetInfoByRank(rank) : null;
        if (info == null)
        {
            return;
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        // A crystal shortfall makes ConsumeCurrency open the crystal shop instead.
        if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Crystal, info.SpendCrystals, info.Name))
        {
            // Runs only after the crystals were actually taken, so a refused payment grants
            // nothing.
            Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Coin, info.GetCoins);
            _uiManager.RefreshCommonUI();
        }
    }

    private void OnClosePanelBtnClick(GameObject go)
    {
        _uiManager.hidePopUI(MRUIType.UICoinShop, 0.5f, false);
    }
}
