/*
 * Revive offer for a level in progress. MREnter pauses the game, freezes the runner animation,
 * prices the revive from the chapter's revive info for the current mode and revive count, and
 * shows that price in coins or crystals. MRUpdate counts down five seconds in unscaled time. If
 * the countdown runs out or the player declines, the level continues without a revive and the game
 * resumes. Accepting charges the price and revives; in boss and special modes a failed charge
 * hooks the crystal shop's close button.
 */
using System;
using UnityEngine;

public class MRUIContinueEndless : MRUIPopBase
{
    private GameObject _okButton;
    private GameObject _cancleButton;
    private GameObject _coinIconObj;
    private GameObject _crystalIconObj;
    private UILabel _coinText;
    private UILabel _crystalText;
    private UILabel _timeText;
    private GameObject _revivePointObj;
    private UISprite _iconSprite;
    /// <summary>
    /// Starts at 10 and is shown once in MRStart; every MREnter replaces it with the price for the
    /// current revive count.
    /// </summary>
    public int _reviveValue = 10;              //设置每次复活消耗水晶数
    private float _duration = 5;               //续命写死每5秒出现         
    /// <summary>
    /// Remaining countdown in seconds, reset to _duration on each MREnter. _isWait stops the
    /// countdown once the player has answered.
    /// </summary>
    private float _currentDuration;
    private bool _isWait;
    /// <summary>
    /// The previous click handler of the crystal shop's close button, held while OnCrystalShopClose
    /// replaces it.
    /// </summary>
    private UIEventListener.VoidDelegate _crystalShopClose;

    public override void MRStart()
    {
        this._okButton = MRHelper.FindInChildren(this.gameObject, "Button_Continue", true);
        this._cancleButton = MRHelper.FindInChildren(this.gameObject, "Button_No", true);
        this._coinIconObj = MRHelper.FindInChildren(this.gameObject, "Icon_Coin", true);
        this._crystalIconObj = MRHelper.FindInChildren(this.gameObject, "Icon", true);
        this._crystalText = MRHelper.FindInChildren(this.gameObject, "Crystal_Price", true).GetComponent<UILabel>();

        // The coin price label is optional. Without it, coin prices are shown on the crystal label
        // with a coin sprite.
        if (MRHelper.FindInChildren(this.gameObject, "Coin_Price", true) != null)
        {
            this._coinText = MRHelper.FindInChildren(this.gameObject, "Coin_Price", true).GetComponent<UILabel>();
        }
        this._timeText = MRHelper.FindInChildren(this.gameObject, "Label_CountDownTimer", true).GetComponent<UILabel>();       
        this._iconSprite = MRHelper.FindInChildren(this.gameObject, "Icon", false).GetComponent<UISprite>();
        // The icon takes its atlas from the coin sprite of the power-up purchase UI, so the sprite
        // names set in MREnter refer to that atlas.
        this._iconSprite.atlas = MRHelper.FindInChildren(((MRUIBuyPowerUp)_uiManager.UIs[Convert.ToInt32(MRUIType.UIBuyPowerItem)]).gameObject, "gui_Coin", false).GetComponent<UISprite>().atlas;
        this._crystalText.text = this._reviveValue.ToString();

        this._revivePointObj = MRHelper.FindInChildren(this.gameObject, "gui_RevivePoint", false);
        if (this._revivePointObj != null)
        {
            this._revivePointObj.SetActive(false);
        }

        UIEventListener.Get(this._okButton).onPress = this.OKButtonClick;
        UIEventListener.Get(this._cancleButton).onPress = this.CancleButtonClick;

        base.MRStart();
    }

    private void OKButtonClick(GameObject go, bool pressed)
    {
        // Acts on release. Stopping the countdown first keeps MRUpdate from ending the offer while
        // the purchase is handled.
        if (pressed == false)
        {
            _isWait = false;

            // Boss and special modes charge crystals, normal and challenge modes charge coins; on
            // a failed coin charge or any other mode the dialog stays open with the countdown
            // stopped. Short of crystals, the crystal shop takes the screen and its close brings
            // the dialog back, counting down again.
            if (((MRScene.Instance.CurrentLevel.Mode == MRMode.Boss || MRScene.Instance.CurrentLevel.Mode == MRMode.Special) &&
                Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Crystal, this._reviveValue, EventName.other + ":" + EventName.relive)) ||
                ((MRScene.Instance.CurrentLevel.Mode == MRMode.OriginNormal || MRScene.Instance.CurrentLevel.Mode == MRMode.Challenge) &&
                Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Coin, this._reviveValue, EventName.other + ":" + EventName.relive)))
            {
                MRScene.Instance.Relive(true);

                this._uiManager.hidePopUI(MRUIType.UIContinueEndless, 0.5f, false);

                MRScene.Instance.GamePause = false;
                MRScene.Instance.GetMainRunnerController().RunnerAnimator.speed = 1f;
            }
            else if (MRScene.Instance.CurrentLevel.Mode == MRMode.Boss || MRScene.Instance.CurrentLevel.Mode == MRMode.Special)
            {
                // Stores the handler already on the close button so OnCrystalShopClose can put it
                // back after one use.
                UIEventListener close = UIEventListener.Get(((MRCrystalShop)this._uiManager.UIs[Convert.ToInt32(MRUIType.UICrystalShop)]).CloseBtn);
                this._crystalShopClose = close.onClick;
                close.onClick = this.OnCrystalShopClose;
            }

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, this._uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Restores the saved handler first, so the hook fires only once, then hides the shop and
    /// reopens this dialog.
    /// </summary>
    private void OnCrystalShopClose(GameObject go)
    {
        UIEventListener.Get(go).onClick = this._crystalShopClose;
        this._uiManager.hidePopUI(MRUIType.UICrystalShop, 0f);
        this._uiManager.openPopUI(MRUIType.UIContinueEndless, 0f);
    }

    /// <summary>
    /// Declining gives no revive and undoes the pause set in MREnter.
    /// </summary>
    private void CancleButtonClick(GameObject go, bool pressed)
    {
        if (pressed == false)
        {
            MRScene.Instance.Relive(false);
            this._uiManager.hidePopUI(MRUIType.UIContinueEndless, 0.5f, false);

            MRScene.Instance.GamePause = false;
            MRScene.Instance.GetMainRunnerController().RunnerAnimator.speed = 1f;
            
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, this._uiManager.menuCamera);
        }
    }

    public override void MREnter()
    {
        base.MREnter();
        _isWait = true;
        this._currentDuration = this._duration;

        MRScene.Instance.GamePause = true;

        // Animator speed 0 freezes the runner alongside GamePause; each exit path shown here sets
        // it back to 1.
        MRScene.Instance.GetMainRunnerController().RunnerAnimator.speed = 0;

        // The price depends on the mode's revive info and on MRScene.Instance.ReviveCount, so
        // repeated revives in one level can cost different amounts.
        this._reviveValue = MRScene.Instance.CurrentLevel.ParentChapter.GetReviveInfoByMode(MRScene.Instance.CurrentLevel.Mode).ReviveValue(MRScene.Instance.ReviveCount);

        // OriginNormal and Challenge price in coins, and Boss and Special in crystals. In any
        // other mode the labels and icon keep their previous state.
        if (MRScene.Instance.CurrentLevel.Mode == MRMode.OriginNormal || MRScene.Instance.CurrentLevel.Mode == MRMode.Challenge)
        {
            if (this._coinText != null && _coinIconObj != null)
            {
                this._coinText.gameObject.SetActive(true);
                _coinIconObj.SetActive(true);
                this._crystalText.gameObject.SetActive(false);
                _crystalIconObj.SetActive(false);
                this._coinText.text = this._reviveValue.ToString();
            }
            else
            {
                this._crystalText.gameObject.SetActive(true);
                _crystalIconObj.SetActive(true);
                this._crystalText.text = this._reviveValue.ToString();
                _iconSprite.spriteName = "Coin_01_Game";  
            }
        }
        else if (MRScene.Instance.CurrentLevel.Mode == MRMode.Boss || MRScene.Instance.CurrentLevel.Mode == MRMode.Special)
        {
            if (this._coinText != null  && _coinIconObj !=null)
            {
                this._coinText.gameObject.SetActive(false);
                _coinIconObj.SetActive(false);
            }
            this._crystalText.gameObject.SetActive(true);
            _crystalIconObj.SetActive(true);
            this._crystalText.text = this._reviveValue.ToString();
            _iconSprite.spriteName = "Crystal_01_Game";
        }
    }

    public override void MRLeave()
    {
        base.MRLeave();
    }

    public override void MRReset()
    {
        base.MRReset();
    }

    public override void MRUpdate()
    {
        base.MRUpdate();
        if (this._isWait == true && this._currentDuration > 0)
        {
            // Unscaled time keeps the countdown running regardless of Time.timeScale.
            this._currentDuration -= Time.unscaledDeltaTime;

            if (this._currentDuration < 0)
            {
                this._currentDuration = 0;
            }

            // Rounds up to whole seconds: 4.3 left shows 5, 0.2 shows 1, and 0 also shows 1 in the
            // frame where the offer expires.
            this._timeText.text = Mathf.FloorToInt(this._currentDuration + 1).ToString();            

            // Expiry does what declining does. The > 0 check above makes this fire only once per
            // entry.
            if (this._currentDuration <= 0)
            {
                MRScene.Instance.Relive(false);
                this._uiManager.hidePopUI(MRUIType.UIContinueEndless, 0.5f, false);

                MRScene.Instance.GamePause = false;
                MRScene.Instance.GetMainRunnerController().RunnerAnimator.speed = 1f;
            }
        }
    }
}
