/*
 * Builds a grid of ability items, one cloned from a hidden template for each entry in
 * AbilityInfoMgr, and wires each clone's click to the description label and its Buy and Upgrade
 * buttons to press handlers. The Buy and Upgrade handlers fill the shared MRUILevelUpSkill dialog,
 * rebind its OK button, and record the pending item in _curBuyItem, _curPowerUpItem and
 * _curAbilityProfile. BuySkill and LevelUpSkill later act on that recorded state, so they must
 * only run after a press has set it. While the dialog is open, SetUILevel(false) turns off every
 * collider in boxGroup. MRStart creates PowerUpItems and finds _description, so it must run before
 * any other member touches them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MRUIPowerUpList:MRUIPopBase
{
    /// <summary>
    /// Sprite names put on the cost-type icons: COINNAME when a level is paid in coins, CRYSTALNAME
    /// when it is paid in crystals.
    /// </summary>
    const string COINNAME = "Coin_01";
    const string CRYSTALNAME = "Crystal_01";
    const int BUYSKILLLEVEL = 5;

    Camera _camera;

    /// <summary>
    /// Template item. MRStart hides it, and PowerUpItemInit clones it once for each ability.
    /// </summary>
    public MRPowerUpItem PowerUpItem;
    public UIScrollView PowerUpList;
    GameObject ScrollView;
    GameObject itemTemp;
    public GameObject CloseBtn;


    AbilityInfoMgr mAbilityInfoMgr;
    /// <summary>
    /// Clones in the enumeration order of AbilityInfoMgr.Infos. PowerUpItemCheck and the selection
    /// code treat index i as ability ID i + 1, and SelectedAbility is used directly as an index
    /// into this list.
    /// </summary>
    List<MRPowerUpItem> PowerUpItems;
    List<GameObject> PowerUpSprite;
    MRUIMonsterBuy monsterBuy;
    MRUICommon mMRUICommon;

    int monsterCount;
    public int SelectedUseBtn;

    /// <summary>
    /// Passed to SetCurAbility. It keeps -1, or the last equipped skill ID, whenever the current
    /// monster has EquipSkill 0.
    /// </summary>
    int curAbility = -1;

    UILabel _description;

    /// <summary>
    /// Pending state for the level-up dialog, written by the press handlers and read by BuySkill
    /// and LevelUpSkill. _curBuyItem is written only on the buy path; the other two are written on
    /// both the buy and upgrade paths.
    /// </summary>
    MRPowerUpItem _curPowerUpItem;
    MRPowerUpItem _curBuyItem;
    MRShopAbilityProfile _curAbilityProfile;

    /// <summary>
    /// Holds the close button's collider plus, for each item, the colliders of the item, its Buy
    /// button and its Upgrade button. SetUILevel toggles them all together.
    /// </summary>
    List<BoxCollider> boxGroup = new List<BoxCollider>();

    public override void MRStart()
    {
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();

        // Reads the UIs array at the enum's integer value. The cast fails at run time if that slot
        // holds another type. monsterBuy is used later to refresh the skill icon after a
        // selection.
        monsterBuy = (MRUIMonsterBuy)_uiManager.UIs[Convert.ToInt32(MRUIType.UIMonsterBuy)];
        mMRUICommon = (MRUICommon)_uiManager.getUIByType(MRUIType.UICommon);

        ScrollView = MRHelper.FindInChildren(gameObject, "Scroll View", false);
        itemTemp = MRHelper.FindInChildren(gameObject, "ItemTemp", true);

        // Hides the template so that only the clones show. The clones are activated explicitly
        // because they copy its inactive state.
        MRHelper.MRHideController(PowerUpItem.gameObject);

        PowerUpItems = new List<MRPowerUpItem>();
        PowerUpSprite = new List<GameObject>();

        mAbilityInfoMgr = AbilityInfoMgr.Instance;

        UIEventListener.Get(CloseBtn).onPress = OnCloseBtnPress;

        boxGroup.Add(CloseBtn.GetComponent<BoxCollider>());

        monsterCount = Singleton<MRData>.Instance.UserProfile.CharacterProfile.MonsterUnlock.Count;

        // PowerUpItemInit must come first, because RefreshPowerUpItem, onCurrentAbilityInit and
        // the description line below all index PowerUpItems. The description reads
        // PowerUpItems[0], so at least one ability must exist.
        PowerUpItemInit();

        RefreshPowerUpItem();

        onCurrentAbilityInit();

        _description = MRHelper.FindInChildren(gameObject,"Label_Decription", false).GetComponent<UILabel>();
        _description.text = AbilityInfoMgr.Instance.GetByInfoById(PowerUpItems[0].skillID).Discription;

        base.MRStart();
    }

    public override void MREnter()
    {
        // Puts the scroll view back to its start position each time the panel is entered, instead
        // of leaving it where the user last scrolled.
        ScrollView.GetComponent<UIScrollView>().ResetPosition();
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

    void HidePanel()
    {
        MRHelper.MRHideController(this.gameObject);
    }

    void ShowPanel()
    {
        MRHelper.MRShowController(this.gameObject);
    }

    /// <summary>
    /// Creates one item for each ability, places it in a single row, fills its labels from
    /// AbilityInfo and the stored profile, finds its child controls by name, and registers its
    /// colliders in boxGroup.
    /// </summary>
    void PowerUpItemInit()
    {
        Transform itemTrans = itemTemp.transform;

        // The row starts at local (-270, 90) and keeps the template's z. Each later column moves
        // 125 units to the right.
        Vector3 init = new Vector3(-270, 90, PowerUpItem.transform.localPosition.z);
        Vector3 plusX = new Vector3(125, 0, 0);
        Vector3 plusY = new Vector3(0, -170, 0);

        foreach(KeyValuePair<int,AbilityInfo> pair in mAbilityInfoMgr.Infos)
        {
            // Enumeration stops at the first key larger than the entry count. With four entries
            // keyed 1 to 4, no entry triggers the stop.
            if (pair.Key > AbilityInfoMgr.Instance.Infos.Count) break;

            AbilityInfo info = pair.Value;

            MRShopAbilityProfile profile = Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(info.ID);

            // Clones the template and activates the clone, since the template itself was hidden in
            // MRStart.
            GameObject item = (GameObject)GameObject.Instantiate(PowerUpItem.Self);
            item.SetActive(true);

            MRPowerUpItem mPowerUpItem = item.GetComponent<MRPowerUpItem>();
            mPowerUpItem.SelfTrans.parent = itemTrans;

            // The column comes from itemTemp's child count after the clone is parented, minus two,
            // clamped at 0. If itemTemp held one child before the loop, the first clone gives 2 -
            // 2 = 0 (x = -270), and the second gives 1 (x = -145).
            int column = itemTrans.childCount - 2 >= 0 ? itemTrans.childCount - 2 : 0;

            mPowerUpItem.SelfTrans.localPosition = init + plusX * column;
            mPowerUpItem.SelfTrans.localScale = Vector3.one * 0.8f;

            PowerUpItems.Add(mPowerUpItem);

            mPowerUpItem.Icon.spriteName = info.Icon;
            mPowerUpItem.Name.text = info.Name;
            // The GameObject name holds the ability ID as text so that RefreshPowerUpItem can
            // recover it with int.Parse. The button names get the same ID appended.
            mPowerUpItem.name = info.ID.ToString();
            mPowerUpItem.State = profile.state;
            mPowerUpItem.skillID = info.ID;

            mPowerUpItem.Button = MRHelper.FindInChildren(mPowerUpItem.gameObject.gameObject, "BuyButton", true);
            mPowerUpItem.Button.name += mPowerUpItem.name;
            mPowerUpItem.BuyCostType = MRHelper.FindInChildren(mPowerUpItem.Button, "CostType", true).GetComponent<UISprite>();
            mPowerUpItem.BuyCost = MRHelper.FindInChildren(mPowerUpItem.Button, "Label_Cost", true).GetComponent<UILabel>();
            mPowerUpItem.Requirement = MRHelper.FindInChildren(mPowerUpItem.gameObject, "Level_Requirement", true);
            mPowerUpItem.RequiredLevel = mPowerUpItem.Requirement.GetComponent<UILabel>();
            // A locked ability's requirement label reads "Locked". Other abilities keep whatever
            // text the template carried.
            if (mPowerUpItem.State == AbilityState.locked)
            {
                mPowerUpItem.RequiredLevel.text = "Locked";
            }

            mPowerUpItem.Upgrade = MRHelper.FindInChildren(mPowerUpItem.gameObject, "UpgradeButton", true);
            mPowerUpItem.Upgrade.name += mPowerUpItem.name;
            mPowerUpItem.UpgradeCostType = MRHelper.FindInChildren(mPowerUpItem.Upgrade, "CostType",true).GetComponent<UISprite>();
            mPowerUpItem.UpgradeCost = MRHelper.FindInChildren(mPowerUpItem.Upgrade, "Label_Cost",true).GetComponent<UILabel>();
            mPowerUpItem.SkillLevel = MRHelper.FindInChildren(mPowerUpItem.gameObject, "SkillLevel", true).GetComponent<UILabel>();
            mPowerUpItem.SkillLevel.text = "Level " + profile.level.ToString();
            // The level label is filled in here but starts hidden.
            mPowerUpItem.SkillLevel.gameObject.SetActive(false);

            // Clicking an item only updates the description. Buying and upgrading happen through
            // press events on the child buttons.
            UIEventListener.Get(item).onClick = onPowerUpAbilitySelect;
            UIEventListener.Get(mPowerUpItem.Button).onPress = OnBuyBtnPress;
            UIEventListener.Get(mPowerUpItem.Upgrade).onPress = OnLevelUpBtnPress;
 
            boxGroup.Add(item.GetComponent<BoxCollider>());
            boxGroup.Add(mPowerUpItem.Button.GetComponent<BoxCollider>());
            boxGroup.Add(mPowerUpItem.Upgrade.GetComponent<BoxCollider>());
        }
    }
    /// <summary>
    /// Passing false makes the close button and every item, Buy button and Upgrade button ignore
    /// input, which keeps the list inert behind the dialog. Passing true restores them.
    /// </summary>
    public void SetUILevel(bool on)
    {
        if (on)
        {
            foreach (BoxCollider _boxcollider in boxGroup)
            {
                _boxcollider.enabled = true;
            }
        }
        else
        {
            foreach (BoxCollider _boxcollider in boxGroup)
            {
                _boxcollider.enabled = false;
            }
        }

    }

    /// <summary>
    /// Redraws the lock overlay, selected marker and icon tint of each item from its stored
    /// profile. The profile is looked up by the ID stored in the item's name.
    /// </summary>
    public void RefreshPowerUpItem()
    {
        for (int i = 0; i < PowerUpItems.Count; i++)
        {
            MRPowerUpItem mPowerUpItem = PowerUpItems[i];

            MRShopAbilityProfile profile = Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(int.Parse(mPowerUpItem.name));

            // Locked items get the lock overlay and a grey icon. Only items in the assign state
            // show the selected marker.
            mPowerUpItem.IsLocked.enabled = profile.state == AbilityState.locked ? true : false;
            mPowerUpItem.IsSelected.SetActive(profile.state == AbilityState.assign ? true : false);
            mPowerUpItem.Icon.color = profile.state == AbilityState.locked ? Color.grey : Color.white;
        }
    }

    /// <summary>
    /// Finds the item whose Buy button was pressed. If the level rule allows it and the ability is
    /// still locked, the handler either buys at once when the price is 0 or opens the confirmation
    /// dialog.
    /// </summary>
    void OnBuyBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRCharacterProfile CharProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
            List<MRMonsterProfile> monsters = CharProfile.Monsters;
            //找到此物件代表的技能
            for (int i = 0; i < PowerUpItems.Count; i++)
            {
                // Buttons are matched by reference, so a press on an object that is not any item's
                // Buy button does nothing, not even the sound.
                if (obj == PowerUpItems[i].Button)
                {
                    MRShopAbilityProfile profile = Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(PowerUpItems[i].skillID);
                    SkillBaseInfo nextSkillLevelInfo = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(PowerUpItems[i].skillID, profile.level + 1);
                    AbilityInfo CurrentSkillInfo = AbilityInfoMgr.Instance.GetByInfoById(PowerUpItems[i].skillID);
                    
                    //購買技能-----------------------
                    //技能目前為鎖定狀態才能購買
                    if (CharProfile.CurMonster.Level >= CurrentSkillInfo.RequireLevel || i == 0)
                    {
                        // Reached only when the current monster's level is at least RequireLevel,
                        // or for the first item (i == 0) whatever the level. Buying then also
                        // requires the locked state.
                        if (profile.state == AbilityState.locked)
                        {
                            //购买之前检查货币是否不足
                            switch (profile.Info.CostType)
                            {
                                case COSTTYPE.Coin:
                                    if (profile.Info.Price > Singleton<MRData>.Instance.UserProfile.NormalCurrency)
                                    {
                                    }
                                    break;
                                case COSTTYPE.Crystal:
                                    // If crystals are short, the handler returns before anything
                                    // opens and without the select sound.
                                    if (profile.Info.Price > Singleton<MRData>.Instance.UserProfile.SpecialCurrency)
                                    {
                                        return;
                                    }
                                    break;
                            }
                            // Recorded before either branch, because BuySkill reads _curBuyItem
                            // for both the free path and the dialog path.
                            _curBuyItem = PowerUpItems[i];

                            // A price of 0 buys at once with no confirmation.
                            if(profile.Info.Price == 0)
                            {
                                BuySkill();
                            }
                            else{
                            
                                MRUILevelUpSkill buySkill = (MRUILevelUpSkill)_uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUpSkill)];

                                _curPowerUpItem = PowerUpItems[i];
                                _curAbilityProfile = profile;
                                // The dialog text describes the profile's current level, not the
                                // next one.
                                buySkill._dialogText.text = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(PowerUpItems[i].skillID, 
                                    Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(PowerUpItems[i].skillID).level).Description;
                                buySkill._coinIcon.SetActive(profile.Info.CostType == COSTTYPE.Coin);
                                buySkill._crystalIcon.SetActive(profile.Info.CostType == COSTTYPE.Crystal);
                                buySkill._upgradeText.text = profile.Info.Price.ToString();

                                // Removing a delegate that is not subscribed is a no-op in C#.
                                // Removing both handlers and then adding OKBuyButtonPress leaves
                                // exactly one OK handler, the buy one.
                                UIEventListener.Get(buySkill._okButton).onPress -= buySkill.OKBuyButtonPress;
                                UIEventListener.Get(buySkill._okButton).onPress -= buySkill.OKButtonPress;
                                UIEventListener.Get(buySkill._okButton).onPress += buySkill.OKBuyButtonPress;
                                _uiManager.openTopUI(MRUIType.UILevelUpSkill, 0, true);

                                // Turns off input on this panel while the dialog is on top.
                                SetUILevel(false);
                            }
                        }
                    }

                    // Plays for any matched Buy button, including presses that failed the level or
                    // state checks.
                    MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
                }
            }
        }
    }

    /// <summary>
    /// Pays the ability's own price, marks the item as assigned, sets its upgrade button to show
    /// the next level's cost, unlocks the ability, and shows its description. If ConsumeCurrency
    /// refuses, it returns before changing anything.
    /// </summary>
    public void BuySkill()
    {
        MRShopAbilityProfile profile = Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(_curBuyItem.skillID);
        SkillBaseInfo nextSkillLevelInfo = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(_curBuyItem.skillID, profile.level + 1);
        AbilityInfo CurrentSkillInfo = AbilityInfoMgr.Instance.GetByInfoById(_curBuyItem.skillID);

        switch (profile.Info.CostType)
        {
            case COSTTYPE.Coin:
                if (!Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Coin, profile.Info.Price, profile.Info.Name))
                {
                    return;
                }
                break;
            case COSTTYPE.Crystal:
                if (!Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Crystal, profile.Info.Price, profile.Info.Name))
                {
                    return;
                }
                break;
        }

        // Updates the shared currency display after money has been taken.
        mMRUICommon.RefreshUserInfo();

        _curBuyItem.IsLocked.enabled = false;
        _curBuyItem.State = AbilityState.assign;
        _curBuyItem.Icon.color = Color.white;

        //重設升級技能按鈕狀態並重設技能等級
        switch (nextSkillLevelInfo.CostType)
        {
            case COSTTYPE.Coin:
                _curBuyItem.UpgradeCostType.spriteName = COINNAME;
                break;
            case COSTTYPE.Crystal:
                _curBuyItem.UpgradeCostType.spriteName = CRYSTALNAME;
                break;
        }

        // The label shows the current level and the upgrade button shows the price of level + 1.
        // With profile.level 1, the label reads "Level 1" and the cost is level 2's price.
        _curBuyItem.SkillLevel.text = "Level " + profile.level.ToString();
        _curBuyItem.UpgradeCost.text = nextSkillLevelInfo.Price.ToString();

        //解除技能鎖定
        Singleton<MRData>.Instance.UserProfile.UnLockAbility(_curBuyItem.skillID - 1);
        // The delegate reads _curBuyItem when the timer fires 0.1 s later, not when the timer is
        // set.
        MRTimerEvent.SetTimer(this, 0.1f, delegate()
        {
            MRHelper.MRHideController(_curBuyItem.Requirement);
            MRHelper.MRHideController(_curBuyItem.Button);
        });
        // Reuses the click handler to show the bought ability's description.
        onPowerUpAbilitySelect(_curBuyItem.Self);
    }

    /// <summary>
    /// Finds the item whose Upgrade button was pressed, then opens the dialog with the next level's
    /// description and price, with OK bound to OKButtonPress. The cost type of the next level
    /// chooses the branch.
    /// </summary>
    void OnLevelUpBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRCharacterProfile CharProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
            List<MRMonsterProfile> monsters = CharProfile.Monsters;
            //找到此物件代表的技能
            for (int i = 0; i < PowerUpItems.Count; i++)
            {
                if (obj == PowerUpItems[i].Upgrade)
                {
                    MRShopAbilityProfile profile = Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(PowerUpItems[i].skillID);
                    SkillBaseInfo nextSkillLevelInfo = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(PowerUpItems[i].skillID,profile.level + 1);
                    //---升級技能-----------------------

                    switch (nextSkillLevelInfo.CostType)
                    {
                        case COSTTYPE.Coin:

                            // The coin branch opens the dialog without checking the balance. The
                            // crystal branch below returns first when SpecialCurrency is below the
                            // price.
                            MRUILevelUpSkill buySkillL = (MRUILevelUpSkill)_uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUpSkill)];

                            _curPowerUpItem = PowerUpItems[i];
                            _curAbilityProfile = profile;
                            buySkillL._dialogText.text = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(PowerUpItems[i].skillID, Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(PowerUpItems[i].skillID).level+1).Description;
                            buySkillL._coinIcon.SetActive(true);
                            buySkillL._crystalIcon.SetActive(false);
                            buySkillL._upgradeText.text = nextSkillLevelInfo.Price.ToString();

                            UIEventListener.Get(buySkillL._okButton).onPress -= buySkillL.OKBuyButtonPress;
                            UIEventListener.Get(buySkillL._okButton).onPress -= buySkillL.OKButtonPress;
                            // Leaves OKButtonPress as the only OK handler, so confirming goes down
                            // the upgrade path rather than the buy path.
                            UIEventListener.Get(buySkillL._okButton).onPress += buySkillL.OKButtonPress;
                            _uiManager.openTopUI(MRUIType.UILevelUpSkill, 0, true);

                            
                            //成功購買金幣不足對話框（true：會跳回技能升級介面）
                            ((MRUIBuyCoin)_uiManager.UIs[Convert.ToInt32(MRUIType.UIBuyCoin)])._isPopUI = true;
                            SetUILevel(false);

                            break;
                        case COSTTYPE.Crystal:
                            //購買之前檢查是否水晶足夠 
                            if (Singleton<MRData>.Instance.UserProfile.SpecialCurrency < nextSkillLevelInfo.Price)
                            {
                                // This early return also skips the select sound at the end of the
                                // method.
                                return;
                            }

                            MRUILevelUpSkill buySkill = (MRUILevelUpSkill)_uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUpSkill)];

                            _curPowerUpItem = PowerUpItems[i];
                            _curAbilityProfile = profile;
                            buySkill._dialogText.text = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(PowerUpItems[i].skillID, Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(PowerUpItems[i].skillID).level+1).Description;
                            buySkill._coinIcon.SetActive(false);
                            buySkill._crystalIcon.SetActive(true);
                            buySkill._upgradeText.text = nextSkillLevelInfo.Price.ToString();

                            UIEventListener.Get(buySkill._okButton).onPress -= buySkill.OKBuyButtonPress;
                            UIEventListener.Get(buySkill._okButton).onPress -= buySkill.OKButtonPress;
                            UIEventListener.Get(buySkill._okButton).onPress += buySkill.OKButtonPress;

                            _uiManager.openTopUI(MRUIType.UILevelUpSkill, 0, true);

                            //成功購買水晶不足對話框（true：會跳回技能升級介面）
                            ((MRUIBuyCoin)_uiManager.UIs[Convert.ToInt32(MRUIType.UIBuyCoin)])._isPopUI = true;
                            SetUILevel(false);

                            break;
                    }
                }
            }

            // Plays once per accepted press, after the search, whether or not an Upgrade button
            // matched.
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    /// <summary>
    /// Swaps this popup for the monster purchase popup.
    /// </summary>
    void OnCloseBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIPowerUpList, 5f, false);

            _uiManager.openPopUI(MRUIType.UIMonsterBuy, 0f, true);

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    /// <summary>
    /// Charges for level + 1 of _curAbilityProfile and updates _curPowerUpItem's cost, level label
    /// and possibly the description, then raises and saves the level. Both fields must have been
    /// set by a press handler beforehand.
    /// </summary>
    public void LevelUpSkill()
    {
        SkillBaseInfo skillinfo = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(_curAbilityProfile.info, _curAbilityProfile.level + 1);

        switch (skillinfo.CostType)
        {
            case COSTTYPE.Coin:
                if (!Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Coin, skillinfo.Price, skillinfo.Info.Name))
                {
                    return;
                }
                break;
            case COSTTYPE.Crystal:
                if (!Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Crystal, skillinfo.Price, skillinfo.Info.Name))
                {
                    return;
                }
                break;
        }

        mMRUICommon.RefreshUserInfo();

        //-重設升級技能按鈕狀態
        //尚未到達技能最高等級
        if (_curAbilityProfile.level <= SkillLevelInfoMgr.SkillMaxLevel - 2)
        {
            // This branch applies while the new level will still be below SkillMaxLevel, and it
            // shows the price of the level after the new one. Taking a SkillMaxLevel of 5 as an
            // example, level 3 passes because 3 <= 3, so the new level is 4 and the button shows
            // level 5's price. Level 4 goes to the else branch, where Upgrade is hidden because
            // the new level 5 is the cap.
            var skillsss = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(_curAbilityProfile.info, _curAbilityProfile.level + 2);
            switch (skillsss.CostType)
            {
                case COSTTYPE.Coin:
                    _curPowerUpItem.BuyCostType.spriteName = COINNAME;
                    // Sets both the Buy and the Upgrade cost icons to the currency of that later
                    // level.
                    _curPowerUpItem.UpgradeCostType.spriteName = COINNAME;
                    break;
                case COSTTYPE.Crystal:
                    _curPowerUpItem.BuyCostType.spriteName = CRYSTALNAME;
                    _curPowerUpItem.UpgradeCostType.spriteName = CRYSTALNAME;
                    break;
            }
            _curPowerUpItem.UpgradeCost.text = skillsss.Price.ToString();
        }
        else
        {
            //技能升到最大等級，關閉upgrade按鈕
            MRHelper.MRHideController(_curPowerUpItem.Upgrade);
        }

        // Uses level + 1 because the increment below has not run yet.
        _curPowerUpItem.SkillLevel.text = "Level " + (_curAbilityProfile.level+1).ToString();
		
        // Updates the description only when the upgraded item is the selected one. The level + 1
        // lookup matches the level the profile is about to reach.
        if(Singleton<MRData>.Instance.UserProfile.SelectedAbility>=0)
            if (_curPowerUpItem == PowerUpItems[Singleton<MRData>.Instance.UserProfile.SelectedAbility])
            {
                _description.text = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(PowerUpItems[Singleton<MRData>.Instance.UserProfile.SelectedAbility].skillID, Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(PowerUpItems[Singleton<MRData>.Instance.UserProfile.SelectedAbility].skillID).level + 1).Description;
            }

        //-增加技能等級
        _curAbilityProfile.level++;
        // Saves after the increment, so the stored level is the new one.
        Singleton<MRData>.Instance.UserProfile.saveAbilityToStorage(_curAbilityProfile);

    }

    /// <summary>
    /// Rebuilds every item's buttons, lock overlay and tint from the profile with ID i + 1, then
    /// works out the selection from the current monster. EquipSkill holds an ability ID and 0 means
    /// none; for example, EquipSkill 3 gives SelectedAbility 2 and marks PowerUpItems[2]. The
    /// result is copied to Global.selectedAbility and saved.
    /// </summary>
    void PowerUpItemCheck()
    {
        MRCharacterProfile CharProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        List<MRMonsterProfile> monsters = CharProfile.Monsters;

        // Cleared first; it is refilled only when an equipped skill is found below.
        _description.text = string.Empty;

        for (int i = 0; i < PowerUpItems.Count; i++)
        {
            MRShopAbilityProfile profile = Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(i + 1);
            SkillBaseInfo nextSkillLevelInfo = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(i + 1, profile.level + 1);
            AbilityInfo CurrentSkillInfo = AbilityInfoMgr.Instance.GetByInfoById(i + 1);

            if (profile.state != AbilityState.locked)
            {

                // At the maximum level, requirement, Buy and Upgrade are all hidden. Below it,
                // only Upgrade stays visible, with the next level's cost.
                if (profile.level == SkillLevelInfoMgr.SkillMaxLevel)
                {
                    MRHelper.MRHideController(PowerUpItems[i].Requirement);
                    MRHelper.MRHideController(PowerUpItems[i].Button);
                    MRHelper.MRHideController(PowerUpItems[i].Upgrade);
                }
                else
                {
                    MRHelper.MRHideController(PowerUpItems[i].Requirement);
                    MRHelper.MRHideController(PowerUpItems[i].Button);
                    
                    //重整升級技能按鈕狀態
                    switch (nextSkillLevelInfo.CostType)
                    {
                        case COSTTYPE.Coin:
                            PowerUpItems[i].UpgradeCostType.spriteName = COINNAME;
                            break;
                        case COSTTYPE.Crystal:
                            PowerUpItems[i].UpgradeCostType.spriteName = CRYSTALNAME;
                            break;
                    }

                    PowerUpItems[i].UpgradeCost.text = nextSkillLevelInfo.Price.ToString();
                }

                PowerUpItems[i].IsLocked.enabled = false;
                PowerUpItems[i].Icon.color = Color.white;
            }
            else
            {
                // Locked items show only the requirement, with the lock overlay and a grey icon.
                MRHelper.MRShowController(PowerUpItems[i].Requirement);
                MRHelper.MRHideController(PowerUpItems[i].Button);
                MRHelper.MRHideController(PowerUpItems[i].Upgrade);

                PowerUpItems[i].IsLocked.enabled = true;
                PowerUpItems[i].Icon.color = Color.grey;
            }
        }

        //關閉所有的技能已被選擇的標記
        foreach (MRPowerUpItem item in PowerUpItems)
        {
            // Clears every marker first, so at most one item is marked once the branches below
            // run.
            item.IsSelected.SetActive(false);
        }

        // If the monster being viewed is not unlocked, nothing is selected, whatever its
        // EquipSkill.
        if (!CharProfile.MonsterUnlock[Global.inSelectionMonster])
        {
            Singleton<MRData>.Instance.UserProfile.SelectedAbility = -1;
        }
        else if (CharProfile.CurMonster.EquipSkill != 0)
        {
            Singleton<MRData>.Instance.UserProfile.SelectedAbility = CharProfile.CurMonster.EquipSkill - 1;
            PowerUpItems[Singleton<MRData>.Instance.UserProfile.SelectedAbility].State = AbilityState.assign;
            PowerUpItems[Singleton<MRData>.Instance.UserProfile.SelectedAbility].IsSelected.SetActive(true);
            _description.text = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(PowerUpItems[Singleton<MRData>.Instance.UserProfile.SelectedAbility].skillID, Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(PowerUpItems[Singleton<MRData>.Instance.UserProfile.SelectedAbility].skillID).level).Description;
        }
        else if (CharProfile.CurMonster.EquipSkill == 0)
        {
            Singleton<MRData>.Instance.UserProfile.SelectedAbility = -1;
        }

        // Mirrored to Global, where onCurrentAbilityInit reads it the next time the panel starts.
        Global.selectedAbility = Singleton<MRData>.Instance.UserProfile.SelectedAbility;

        Singleton<MRData>.Instance.UserProfile.saveAbilityToStorage();
    }

    /// <summary>
    /// Makes the first item look unlocked, then marks the item at index Global.selectedAbility. A
    /// negative value clears every marker.
    /// </summary>
    void onCurrentAbilityInit()
    {
        PowerUpItems[0].IsLocked.enabled = false;
        PowerUpItems[0].Icon.color = Color.white;

        int currentAbilityID = Global.selectedAbility;

        if(currentAbilityID >= 0)
        {
            
            int newabilityid = currentAbilityID + 1;

            MRShopAbilityProfile profile = Singleton<MRData>.Instance.UserProfile.GetAbilityProfileByID(newabilityid);

            // Whether or not the ID is above 4, PowerUpItems[currentAbilityID] receives the
            // marker. The only difference is the early return.
            if (newabilityid > 4)
            {
                newabilityid = 99;
                
                PowerUpItems[currentAbilityID].IsSelected.SetActive(true);
                return;
            }
            PowerUpItems[currentAbilityID].IsSelected.SetActive(true);
        }
        //初始化技能介面顯示
        else
        {
            for (int i = 0; i < PowerUpItems.Count; i++)
            {
                PowerUpItems[i].IsSelected.SetActive(false);
            }
        }
    }

    /// <summary>
    /// For an unlocked item, the handler flips its marker, equips its skill ID on the current
    /// monster and saves the profile. It then clears the other markers, rebuilds everything through
    /// PowerUpItemCheck and updates the monster screen's skill icon.
    /// </summary>
    void onPowerUpAbilitySelectPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRPowerUpItem item = obj.GetComponent<MRPowerUpItem>();
            if(!item.IsLocked.enabled)
            {
                bool selected = item.IsSelected.activeSelf;
                item.IsSelected.SetActive(!selected);

                //設定角色目前的技能
                MRCharacterProfile CharProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
                CharProfile.CurMonster.EquipSkill = item.skillID;
                Singleton<MRData>.Instance.UserProfile.saveCharacterProfileToStorage(CharProfile);
            }
            else{
                return;
            }

            for (int i = 0; i < PowerUpItems.Count; i++)
            {
                // Skips the pressed item, matched by name, and skips locked items, whose markers
                // are left as they are.
                if (PowerUpItems[i].name == obj.name || PowerUpItems[i].IsLocked.enabled)
                    continue;

                PowerUpItems[i].IsSelected.SetActive(false);
            }
            // PowerUpItemCheck resets every marker from EquipSkill, so the state left here by the
            // toggle above does not survive.
            PowerUpItemCheck();

            if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.EquipSkill != 0)
            {
                // When EquipSkill is 0, curAbility keeps its earlier value, and that value is what
                // SetCurAbility receives.
                curAbility = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.EquipSkill;
            }

            Singleton<MRData>.Instance.UserProfile.SetCurAbility(curAbility);

            monsterBuy.updateSkillIcon();
			
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    /// <summary>
    /// Shows the AbilityInfo description of the clicked item. A match returns at once, so the sound
    /// after the loop plays only when obj matches no item.
    /// </summary>
    void onPowerUpAbilitySelect(GameObject obj)
    {
        foreach (MRPowerUpItem item in PowerUpItems)
        {
            if (item.gameObject == obj)
            {
                _description.text = AbilityInfoMgr.Instance.GetByInfoById(item.skillID).Discription;
                return;
            }
        }
		
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
    }
}
