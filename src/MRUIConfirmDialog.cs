/*
 * Confirmation dialog whose visible parts depend on the kind of confirmation. MRStart finds the
 * buttons, the currency and time icons and the text labels by name, then calls base.MRStart.
 * ShowDialogText turns each of them on or off for one ConfirmDialogEnum value, and
 * ShowCoinOrCrystal can switch the currency icon afterwards. OnEndButton closes the dialog
 * together with every popup.
 */
using UnityEngine;

public class MRUIConfirmDialog : MRUITopBase
{

    public GameObject _okButton;
    public GameObject _cancelButton;
    public GameObject _coinIcon;
    public GameObject _crystalIcon;
    public GameObject _timeIcon;    
    public UILabel _dialogText;
    public UILabel _upgradeText;
    public UILabel _upgradeTimeCost;
    public GameObject _dialogAttackText;
    public GameObject _dialogEnergyText;
    public GameObject _dialogHealthText;
    public GameObject _timeCostObj;

    public override void MRStart()
    {
        this._okButton = MRHelper.FindInChildren(this.gameObject, "okButton", true);
        this._cancelButton = MRHelper.FindInChildren(this.gameObject, "CancelButton", true);
        this._coinIcon = MRHelper.FindInChildren(this.gameObject, "gui_coin", true);
        this._crystalIcon = MRHelper.FindInChildren(this.gameObject, "gui_crystal", true);
        this._timeIcon = MRHelper.FindInChildren(this.gameObject, "Sprite_Time", true);

        // _upgradeTimeCost is optional. It stays unset when the "Label_UpgradeCost (1)" object is
        // missing, and _timeCostObj is then checked before use.
        this._dialogText = MRHelper.FindInChildren(this.gameObject, "dialogText", true).GetComponent<UILabel>();
        this._upgradeText = MRHelper.FindInChildren(this.gameObject, "Label_UpgradeCost", true).GetComponent<UILabel>();
        _timeCostObj = MRHelper.FindInChildren(this.gameObject, "Label_UpgradeCost (1)", true);

        if (_timeCostObj != null)
        {   
            _upgradeTimeCost = _timeCostObj.GetComponent<UILabel>();
        }

        this._dialogAttackText = MRHelper.FindInChildren(this.gameObject, "dialogAttackText", true);
        this._dialogEnergyText = MRHelper.FindInChildren(this.gameObject, "dialogEnergyText", true);
        this._dialogHealthText = MRHelper.FindInChildren(this.gameObject, "dialogHealthText", true);

        // Called last, after every field above has been assigned.
        base.MRStart();
    }

    private void CancelButtonClick(GameObject go)
    {
        this._uiManager.hidePopUI(MRUIType.UIConfirm, 0.5f, false);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, this._uiManager.bgCamera);
    }

    /// <summary>
    /// Closes this dialog and then all popups, so ending here leaves no popup open beneath it.
    /// </summary>
    public void OnEndButton(GameObject obj)
    {
        this._uiManager.hideTopUI(MRUIType.UIConfirm, 0.5f, true);
        this._uiManager.hideAllPopUI(0,MRUIType.None );
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, this._uiManager.bgCamera);
    }

    public void OnEndButtonPress(GameObject obj, bool pressed)
    {
        // Acts on release only, when pressed is false.
        if (pressed == false)
        {
            OnEndButton(obj);
        }
    }

    /// <summary>
    /// Each branch sets the cost label and icons. Free shows the cost text with no icons.
    /// LevelUpCoin and LevelUpCrystal show the cost text, their currency icon and the time icon.
    /// BuyCoinItem shows the cost text and coin icon without time. SkipTraining and every other
    /// value hide all of them. The time icon is optional and checked for null.
    /// </summary>
    public void ShowDialogText(ConfirmDialogEnum i)
    {
        if (i == ConfirmDialogEnum.Free)
        {
            this._upgradeText.gameObject.SetActive(true);

            _coinIcon.SetActive(false);
            _crystalIcon.SetActive(false);            

            if (_timeIcon != null)
            {
                _timeIcon.SetActive(false);
            }
        }
        else if (i == ConfirmDialogEnum.LevelUpCoin)
        {
            this._upgradeText.gameObject.SetActive(true);

            _coinIcon.SetActive(true);
            _crystalIcon.SetActive(false);
            
            if (_timeIcon != null)
            {
                _timeIcon.SetActive(true);
            }
        }
        else if (i == ConfirmDialogEnum.LevelUpCrystal)
        {
            this._upgradeText.gameObject.SetActive(true);
            
            _coinIcon.SetActive(false);
            _crystalIcon.SetActive(true);
            
            if (_timeIcon != null)
            {
                _timeIcon.SetActive(true);
            }
        }
        else if (i == ConfirmDialogEnum.SkipTraining)
        {
            this._upgradeText.gameObject.SetActive(false);
            
            _coinIcon.SetActive(false);
            _crystalIcon.SetActive(false);
            
            if (_timeIcon != null)
            {
                _timeIcon.SetActive(false);
            }
        }
        else if (i == ConfirmDialogEnum.BuyCoinItem)
        {
            this._upgradeText.gameObject.SetActive(true);

            _coinIcon.SetActive(true);
            _crystalIcon.SetActive(false);

            if (_timeIcon != null)
            {
                _timeIcon.SetActive(false);
            }
        }
        else
        {
            this._upgradeText.gameObject.SetActive(false);

            _coinIcon.SetActive(false);
            _crystalIcon.SetActive(false);
            
            if (_timeIcon != null)
            {
                _timeIcon.SetActive(false);
            }
        }

        // The main text appears for the five cost-related kinds, while Attack, Energy and Health
        // each show their own text object instead. Any other value leaves all four hidden.
        this._dialogText.gameObject.SetActive(i == ConfirmDialogEnum.Free ||  i == ConfirmDialogEnum.LevelUpCoin || i == ConfirmDialogEnum.LevelUpCrystal || i == ConfirmDialogEnum.SkipTraining || i == ConfirmDialogEnum.BuyCoinItem);
        this._dialogAttackText.SetActive(i == ConfirmDialogEnum.Attack);
        this._dialogEnergyText.SetActive(i == ConfirmDialogEnum.Energy);
        this._dialogHealthText.SetActive(i == ConfirmDialogEnum.Health);
        
        // The time cost label appears only for the two level-up kinds.
        if (_timeCostObj != null)
        {
            _timeCostObj.SetActive(i == ConfirmDialogEnum.LevelUpCoin || i == ConfirmDialogEnum.LevelUpCrystal);
        }
    }

    /// <summary>
    /// 0 shows the coin icon, 1 the crystal icon, and any other value hides both.
    /// </summary>
    public void ShowCoinOrCrystal(int i)
    {
        _coinIcon.SetActive(i == 0);
        _crystalIcon.SetActive(i == 1);
    }
    public override void MREnter()
    {
        base.MREnter();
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
    }

}
