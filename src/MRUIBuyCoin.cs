using UnityEngine;

/// <summary>
/// Top dialog opened on a coin shortfall (MRUserProfile.CheckHasEnoughCurrency/ConsumeCurrency):
/// it sells the missing coins (_coincost) for crystals at the rate of the first coin pack. After a
/// purchase the callBackEvent listeners run once (the interrupted action resumes); closing clears
/// them. _isPopUI returns input to the popup layer on close (a popup is still open below).
/// </summary>
public class MRUIBuyCoin : MRUITopBase
{
    public delegate void callBack();
    public event callBack callBackEvent;

    public GameObject CancleBtn;
    public GameObject OkBtn;
    [SerializeField] private UILabel _coinLabel;
    [SerializeField] private UILabel _crystalLabel;

    public int _coincost;
    public bool _isPopUI;

    private int _crystalcost;

    public override void MRStart()
    {
        base.MRStart();
        UIEventListener.Get(CancleBtn).onPress = OnCancleBtnPress;
        UIEventListener.Get(OkBtn).onPress = OnOkBtnPress;
    }

    public override void MREnter()
    {
        base.MREnter();
        CurrencyNodeInfo coins = CurrencyInfoMgr.GetInstance().GetGoodsBytype(MRCoinShop.COIN_GOODS_TYPE);
        CurrencyInfo pack = coins != null ? coins.GetInfoByRank(0) : null;
        // Rounded up, so the player never pays less than the pack's rate.
        _crystalcost = pack != null && pack.GetCoins > 0 ? (_coincost * pack.SpendCrystals + pack.GetCoins - 1) / pack.GetCoins : 0;
        if (_coinLabel != null) _coinLabel.text = _coincost.ToString();
        if (_crystalLabel != null) _crystalLabel.text = _crystalcost.ToString();
    }

    private void OnOkBtnPress(GameObject obj, bool pressed)
    {
        if (!pressCheck(obj, pressed))
        {
            return;
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        if (_crystalcost <= 0)
        {
            Close();
            _uiManager.openPopUI(MRUIType.UICoinShop, 0, true);
            return;
        }
        // A crystal shortfall makes ConsumeCurrency open the crystal shop instead.
        if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Crystal, _crystalcost, "BuyCoin"))
        {
            Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Coin, _coincost);
            _uiManager.RefreshCommonUI();
            callBack done = callBackEvent;
            Close();
            if (done != null)
            {
                done();
            }
        }
    }

    private void OnCancleBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            Close();
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
        }
    }

    /// <summary>
    /// Added to CancleBtn by screens that opened this over their shop flow: cancelling closes
    /// every popup too. It runs beside OnCancleBtnPress, so it checks the release itself.
    /// </summary>
    public void OnHideAllUI(GameObject obj, bool pressed)
    {
        if (!pressed)
        {
            _uiManager.HideAllUI();
        }
    }

    private void Close()
    {
        callBackEvent = null;
        _uiManager.hideTopUI(MRUIType.UIBuyCoin, 0, _isPopUI);
    }
}
