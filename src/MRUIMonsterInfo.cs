using UnityEngine;

/// <summary>
/// Popup over the monster selection with the name and story of the monster shown there
/// (Global.inSelectionMonster, which MRUIMonsterBuy keeps on its selected index and
/// MRMonsterSelection.GetPrice prices). A locked monster with a price gets a buy button, an owned
/// monster whose race experience reached its level (CanLevelUp) an upgrade button.
/// </summary>
public class MRUIMonsterInfo : MRUIPopBase
{
    [SerializeField] private GameObject _closeBtn;
    [SerializeField] private GameObject _buyBtn;
    [SerializeField] private GameObject _upgradeBtn;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _infoLabel;

    public override void MRStart()
    {
        base.MRStart();
        UIEventListener.Get(_closeBtn).onPress = OnCloseBtnPress;
        UIEventListener.Get(_buyBtn).onPress = OnBuyBtnPress;
        UIEventListener.Get(_upgradeBtn).onPress = OnUpgradeBtnPress;
    }

    public override void MREnter()
    {
        base.MREnter();
        RefreshButtons();
        MonsterInfo info = MonsterInfoMgr.GetInstance().getInfoById(Global.inSelectionMonster + Global.MONSTER_INDEX_START);
        if (info == null)
        {
            return;
        }
        _nameLabel.text = info.Name;
        _infoLabel.text = info.Info;
    }

    MRCharacterProfile Characters { get { return Singleton<MRData>.Instance.UserProfile.CharacterProfile; } }

    public bool CanBuy()
    {
        return !Characters.MonsterUnlock[Global.inSelectionMonster] && MRMonsterSelection.GetPrice().price > 0;
    }

    public bool CanUpgrade()
    {
        return Characters.MonsterUnlock[Global.inSelectionMonster] && Characters.GetMRMonsterProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START).CanLevelUp;
    }

    void RefreshButtons()
    {
        _buyBtn.SetActive(CanBuy());
        _upgradeBtn.SetActive(CanUpgrade());
    }

    /// <summary>
    /// Charges the price, coins for unlock type 0 and crystals otherwise (as buyMonsterConfirmPress
    /// reads it); short of it, ConsumeCurrency opens its shop and nothing is charged. The unlock is
    /// MRUIMonsterBuy.PurchaseMonsterEffect's, called by the button once this is paid.
    /// </summary>
    public bool Buy()
    {
        MRMonsterSelection.MonsterUnlock price = MRMonsterSelection.GetPrice();
        return Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(price.unlockType == 0 ? MRCurrencyType.Coin : MRCurrencyType.Crystal, price.price, EventName.unlock + EventName.monster);
    }

    /// <summary>
    /// The level the race held back (MRUIWinLose.CheckMonsterLevelUp), for no cost: one level-up
    /// point, which the stage selection's upgrade hint waits for, and the new level's training rest.
    /// </summary>
    public void Upgrade()
    {
        Characters.GetMRMonsterProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START).LevelUp(1);
        Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();
    }

    private void OnBuyBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if (Buy())
            {
                ((MRUIMonsterBuy)_uiManager.getUIByType(MRUIType.UIMonsterBuy)).PurchaseMonsterEffect();
                RefreshButtons();
            }
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    private void OnUpgradeBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            Upgrade();
            RefreshButtons();
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    private void OnCloseBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIMonsterInfo, 0);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
        }
    }
}
