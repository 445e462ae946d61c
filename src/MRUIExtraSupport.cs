/*
 * Runs the helper-monster popup shown before stage selection, with a friends tab and a paid
 * mercenary tab. MRStart wires the buttons and builds each tab's slot list once by cloning one
 * template slot. MREnter clears any earlier choice, opens the friends tab and fills slots from the
 * user profile's friend and mercenary lists. Clicking a filled slot stores it in _curFriendButton,
 * isFriend records which tab it came from, and switching tabs clears the choice. OK hides the
 * popup, and CheckExtraSupport writes the choice into Global and the user profile before starting
 * stage selection, charging currency first for a mercenary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MRUIExtraSupport : MRUIPopBase
{
    public GameObject ButtonOK;
    public GameObject ButtonClose;
    public GameObject ButtonFriends;
    public GameObject ButtonMercenaries;

    /// <summary>
    /// Each tab button has a default and a selected background; BGSelectEffect shows exactly one of
    /// each pair.
    /// </summary>
    private GameObject _buttonFriendBGDefault;
    private GameObject _buttonFriendBGSelect;
    private GameObject _buttonMercenariesBGDefault;
    private GameObject _buttonMercenariesBGSelect;

    private GameObject _friendObj;
    private GameObject _robotObj;

    private GameObject _friendScrollViewObj;
    private GameObject _robotScrollViewObj;

    private GameObject _friendItemObj;
    private GameObject _robotItemObj;

    /// <summary>
    /// Cost icon and label for each tab; the mercenary pair is shown only while a mercenary is
    /// selected.
    /// </summary>
    private GameObject _friendCostSprite;
    private GameObject _robotCostSprite;

    private UILabel _friendCostLabel;
    private UILabel _robotCostLabel;

    /// <summary>
    /// Slot wrappers in grid order; index i holds the i-th profile from the matching user profile
    /// list.
    /// </summary>
    private List<FriendHelpButton> _friendHelpButtons = new List<FriendHelpButton>();
    private List<FriendHelpButton> _robotHelpButtons = new List<FriendHelpButton>();

    /// <summary>
    /// The current choice, or null to play with the player's own monster; isFriend tells
    /// CheckExtraSupport which list the choice belongs to.
    /// </summary>
    private FriendHelpButton _curFriendButton = null;

    private bool isFriend = true;

    /// <summary>
    /// Wraps one slot's scene objects, the profile shown in it and its selection state; the same
    /// class serves friend and mercenary slots, set up by InitFriend or InitRobot.
    /// </summary>
    public class FriendHelpButton
    {
        /// <summary>
        /// The shown code assigns only Default and Select; in Rest, CheckRobotSelect changes
        /// nothing and returns false.
        /// </summary>
        public enum SelectState
        {
            Default,
            Select,
            Rest
        }

        /// <summary>
        /// Prefix of the per-monster child objects under a mercenary slot; the monster's
        /// EnglishName follows it.
        /// </summary>
        private const string SpriteStr = "Sprite_";

        public GameObject ButtonObj;
        public GameObject SelectConfirm;
        public GameObject Select;
        public GameObject Rest;

        public UITexture Tex;
        public UISprite Sprite;
        public UILabel Name;
        public UILabel Level;

        public MRHelpMonsterProfile Profile;
        /// <summary>
        /// isEmpty stays true until a profile is put in the slot, and the click handlers ignore
        /// empty slots.
        /// </summary>
        public bool isEmpty = true;
        public SelectState State = SelectState.Default;

        public UILabel MonsterLevel;
        public UILabel MonsterName;
        public UILabel DefaultCost;
        public UILabel SelectCost;

        public List<GameObject> MonsterSprite = new List<GameObject>();

        /// <summary>
        /// Looks up the parts of a friend slot; a null obj leaves every reference null, and the
        /// null checks in Reset then skip them.
        /// </summary>
        public void InitFriend(GameObject obj)
        {
            ButtonObj = obj;

            if (ButtonObj != null)
            {
                SelectConfirm = MRHelper.FindInChildren(ButtonObj, "BG_Default", false);
                Select = MRHelper.FindInChildren(ButtonObj, "BG_Selected", false);
                Rest = MRHelper.FindInChildren(ButtonObj, "BG_Rest", false);

                Tex = MRHelper.FindInChildren(ButtonObj, "Sprite_Profile", false).GetComponent<UITexture>();
                Name = MRHelper.FindInChildren(ButtonObj, "Label_FriendName", false).GetComponent<UILabel>();
                Level = MRHelper.FindInChildren(ButtonObj, "Label_PlayerLevel", false).GetComponent<UILabel>();
            }
        }

        /// <summary>
        /// Looks up the parts of a mercenary slot; the cost label is found once under the default
        /// background and once under the selected one, so both looks show the price.
        /// </summary>
        public void InitRobot(GameObject obj)
        {
            ButtonObj = obj;

            if (ButtonObj != null)
            {
                SelectConfirm = MRHelper.FindInChildren(ButtonObj, "BG_Default", false);
                Select = MRHelper.FindInChildren(ButtonObj, "BG_Selected", false);

                MonsterLevel = MRHelper.FindInChildren(ButtonObj, "Label_MercenaryLevel", false).GetComponent<UILabel>();
                MonsterName = MRHelper.FindInChildren(ButtonObj, "Label_Champion", false).GetComponent<UILabel>();
                DefaultCost = MRHelper.FindInChildren(SelectConfirm, "Label_CoinCost", false).GetComponent<UILabel>();
                SelectCost = MRHelper.FindInChildren(Select, "Label_CoinCost", false).GetComponent<UILabel>();

                // Collects the slot's picture for each known monster, skipping monsters without
                // one and names already collected.
                foreach (MonsterInfo info in MonsterInfoMgr.GetInstance().Infos.Values)
                {
                    GameObject temp = MRHelper.FindInChildren(ButtonObj, SpriteStr + info.EnglishName);

                    if (temp != null && !MonsterSprite.Contains(temp))
                    {
                        MonsterSprite.Add(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a slot to hidden, unselected and empty; a later fill must set Profile, isEmpty
        /// and visibility again.
        /// </summary>
        public void Reset()
        {
            if (SelectConfirm != null)
            {
                SelectConfirm.SetActive(true);
            }

            if (Select != null)
            {
                Select.SetActive(false);
            }

            if (Rest != null)
            {
                Rest.SetActive(false);
            }

            if (ButtonObj != null)
            {
                ButtonObj.SetActive(false);
            }

            Profile = null;
            isEmpty = true;
            State = SelectState.Default;
        }

        public void SetFriendInfo()
        {
            if (Tex != null)
            {
            }

            if (Name != null)
            {
            }

            if (Level != null)
            {
            }
        }

        /// <summary>
        /// Needs Profile to be set. The mercenary's level picks the price, name and level text,
        /// with the level prefix taken from robot info 0; then only the picture named for the
        /// monster's EnglishName stays visible.
        /// </summary>
        public void SetRobotInfo()
        {
            HelpMonsterInfo info = HelpMonsterInfoMgr.GetInstance().GetHelpMonsterInfoByLevel(Profile.level);
            RobotInfo robot = RobotFriendInfoMgr.GetInstance().GetRobotInfo(0);

            MonsterInfo mInfo = MonsterInfoMgr.GetInstance().getInfoById(Profile.monsterProfile.MonsterID);

            MonsterLevel.text = robot.LevelDescription + info.MonsterLevel;
            MonsterName.text = info.RobotName;
            DefaultCost.text = info.Cost.ToString();
            SelectCost.text = info.Cost.ToString();

            foreach (GameObject go in MonsterSprite)
            {
                if (go.name == SpriteStr + mInfo.EnglishName)
                {
                    go.SetActive(true);
                }
                else
                {
                    go.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Toggles a mercenary slot between Default and Select, swapping backgrounds, and returns
        /// true only when the slot has just become selected.
        /// </summary>
        public bool CheckRobotSelect()
        {
            if (State == SelectState.Default)
            {
                SelectConfirm.SetActive(false);
                Select.SetActive(true);
                State = SelectState.Select;

                return true;
            }
            else if (State == SelectState.Select)
            {
                SelectConfirm.SetActive(true);
                Select.SetActive(false);
                State = SelectState.Default;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Forces the unselected look whatever the current state is.
        /// </summary>
        public void SetDefaultSelect()
        {
            State = SelectState.Default;
            SelectConfirm.SetActive(true);
            Select.SetActive(false);
        }
    }

    public override void MRStart()
    {
        // Both handlers use onPress, which pressCheck filters before any action.
        UIEventListener.Get(ButtonClose).onPress = OnCloseButtonPress;
        UIEventListener.Get(ButtonOK).onPress = OnNextButtonPress;

        // Inspector references are used when set; otherwise the buttons are found by name.
        if (ButtonFriends == null)
        {
            ButtonFriends = MRHelper.FindInChildren(this.gameObject, "ButtonFriends", false);
        }

        _buttonFriendBGDefault = MRHelper.FindInChildren(ButtonFriends, "Sprite_ButtonBG_Default", false);
        _buttonFriendBGSelect = MRHelper.FindInChildren(ButtonFriends, "Sprite_ButtonBG_Selected", false);

        UIEventListener.Get(ButtonFriends).onPress = OnFriendsPress;

        if (ButtonMercenaries == null)
        {
            ButtonMercenaries = MRHelper.FindInChildren(this.gameObject, "ButtonMercenaries", false);
        }

        _buttonMercenariesBGDefault = MRHelper.FindInChildren(ButtonMercenaries, "Sprite_ButtonBG_Default", false);
        _buttonMercenariesBGSelect = MRHelper.FindInChildren(ButtonMercenaries, "Sprite_ButtonBG_Selected", false);

        UIEventListener.Get(ButtonMercenaries).onPress = OnRobotPress;

        // Slots are built only here; MREnter only refills them.
        InitFriendHelpButton();
        InitRobotHelpButton();

        base.MRStart();
    }

    public override void MREnter()
    {
        base.MREnter();

        // Each entry starts with no choice, and Global and the profile are cleared too, so closing
        // without OK leaves no helper in use.
        isFriend = true;
        _curFriendButton = null;

        Global.UseHelpMonster = false;
        Singleton<MRData>.Instance.UserProfile.CurHelpMonsterProfile = null;

        _robotObj.SetActive(false);
        _friendObj.SetActive(true);

        _friendCostSprite.SetActive(false);
        _friendCostLabel.gameObject.SetActive(false);

        _robotCostSprite.SetActive(false);
        _robotCostLabel.gameObject.SetActive(false);

        BGSelectEffect(true);

        // Friend slots are reset before filling, while mercenary slots are filled over their
        // current content.
        SetFriendHelpButton();
        SetRobotHelpButton();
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

    private void OnNextButtonPress(GameObject obj, bool pressed)
    {
        // OK hides the popup before applying the choice, so a failed mercenary charge leaves the
        // popup closed without starting stage selection.
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIExtraSupport);
            CheckExtraSupport();

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Closes without touching the state MREnter cleared, so no helper monster is set.
    /// </summary>
    private void OnCloseButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIExtraSupport);

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    private void BGSelectEffect(bool isFriend)
    {
        if (isFriend)
        {
            _buttonFriendBGDefault.SetActive(false);
            _buttonFriendBGSelect.SetActive(true);

            _buttonMercenariesBGDefault.SetActive(true);
            _buttonMercenariesBGSelect.SetActive(false);
        }
        else
        {
            _buttonFriendBGDefault.SetActive(true);
            _buttonFriendBGSelect.SetActive(false);

            _buttonMercenariesBGDefault.SetActive(false);
            _buttonMercenariesBGSelect.SetActive(true);
        }
    }

    private void OnFriendsPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _robotObj.SetActive(false);
            _friendObj.SetActive(true);

            _friendCostSprite.SetActive(false);
            _friendCostLabel.gameObject.SetActive(false);

            BGSelectEffect(true);

            // Drops any mercenary choice so that OK on this tab does not charge for it; friend
            // slots have no selected look to reset.
            _curFriendButton = null;
            isFriend = true;

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    private void OnRobotPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _robotObj.SetActive(true);
            _friendObj.SetActive(false);

            _robotCostSprite.SetActive(false);
            _robotCostLabel.gameObject.SetActive(false);

            BGSelectEffect(false);

            // Every mercenary slot drops to the default look, matching the cleared choice.
            foreach (FriendHelpButton fButton in _robotHelpButtons)
            {
                fButton.SetDefaultSelect();
            }
            _curFriendButton = null;
            isFriend = false;

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Builds 50 friend slots: the template named Friend is slot 0 and 49 clones follow, each added
    /// to the grid and hidden by Reset until filled.
    /// </summary>
    private void InitFriendHelpButton()
    {
        _friendObj = MRHelper.FindInChildren(this.gameObject, "Friends", false);

        UIGrid grid = MRHelper.FindInChildren(this.gameObject, "Friends", false).GetComponentInChildren<UIGrid>();

        _friendScrollViewObj = MRHelper.FindInChildren(MRHelper.FindInChildren(this.gameObject, "Friends", false), "Scroll View", false);

        _friendCostSprite = MRHelper.FindInChildren(_friendObj, "Sprite_CurrentFriendPoint", false);
        _friendCostLabel = MRHelper.FindInChildren(_friendObj, "Label_CurrentPointCost", false).GetComponent<UILabel>();

        if (_friendScrollViewObj != null)
        {
            _friendItemObj = MRHelper.FindInChildren(_friendScrollViewObj, "Friend", false);
            FriendHelpButton fButton = new FriendHelpButton();

            GameObject temp = _friendItemObj;

            grid.AddChild(temp.transform);

            fButton.InitFriend(temp);
            fButton.Reset();

            UIEventListener.Get(fButton.ButtonObj).onClick = OnFriendHelpButtonClick;

            _friendHelpButtons.Add(fButton);

            for (int i = 1; i < 50; i++)
            {
                FriendHelpButton temFButton = new FriendHelpButton();

                GameObject temItem = GameObject.Instantiate(_friendItemObj);
                // Passing false keeps the clone's local layout under the template's parent.
                temItem.transform.SetParent(_friendItemObj.transform.parent, false);

                grid.AddChild(temItem.transform);

                temFButton.InitFriend(temItem);
                temFButton.Reset();

                UIEventListener.Get(temFButton.ButtonObj).onClick = OnFriendHelpButtonClick;

                _friendHelpButtons.Add(temFButton);
            }
        }
    }

    /// <summary>
    /// Hides all 50 slots, then fills and shows one per friend profile in order; for example, 3
    /// friends show slots 0 to 2.
    /// </summary>
    private void SetFriendHelpButton()
    {
        for (int i = 0; i < _friendHelpButtons.Count; i++)
        {
            _friendHelpButtons[i].Reset();
        }

        for (int i = 0; i < Singleton<MRData>.Instance.UserProfile.FriendHelpMonsterProfile.Count; i++)
        {
            _friendHelpButtons[i].Profile = Singleton<MRData>.Instance.UserProfile.FriendHelpMonsterProfile[i];
            _friendHelpButtons[i].isEmpty = false;
            _friendHelpButtons[i].ButtonObj.SetActive(true);
        }
    }

    /// <summary>
    /// Builds one mercenary slot per HelpMonsterInfoMgr entry: the Mercenary00 template plus Count
    /// minus 1 clones, so a Count of 4 gives four slots.
    /// </summary>
    private void InitRobotHelpButton()
    {
        _robotObj = MRHelper.FindInChildren(this.gameObject, "Mercenaries", false);

        UIGrid grid = MRHelper.FindInChildren(this.gameObject, "Mercenaries", false).GetComponentInChildren<UIGrid>();

        _robotScrollViewObj = MRHelper.FindInChildren(MRHelper.FindInChildren(this.gameObject, "Mercenaries", false), "Scroll View", false);

        _robotCostSprite = MRHelper.FindInChildren(_robotObj, "Sprite_CurrentCoin", false);
        _robotCostLabel = MRHelper.FindInChildren(_robotObj, "Label_CurrentCoinCost", false).GetComponent<UILabel>();

        if (_robotScrollViewObj != null)
        {
            _robotItemObj = MRHelper.FindInChildren(_robotScrollViewObj, "Mercenary00", false);
            FriendHelpButton fButton = new FriendHelpButton();

            GameObject temp = _robotItemObj;

            grid.AddChild(temp.transform);

            fButton.InitRobot(temp);
            fButton.Reset();

            UIEventListener.Get(fButton.ButtonObj).onClick = OnRobotHelpButtonClick;

            _robotHelpButtons.Add(fButton);

            for (int i = 1; i < HelpMonsterInfoMgr.GetInstance().Count; i++)
            {
                FriendHelpButton temFButton = new FriendHelpButton();

                GameObject temItem = GameObject.Instantiate(_robotItemObj);
                temItem.transform.SetParent(_robotItemObj.transform.parent, false);

                grid.AddChild(temItem.transform);

                temFButton.InitRobot(temItem);
                temFButton.Reset();

                UIEventListener.Get(temFButton.ButtonObj).onClick = OnRobotHelpButtonClick;

                _robotHelpButtons.Add(temFButton);
            }
        }
    }

    /// <summary>
    /// Fills slot i from the i-th mercenary profile and lays out its name, level, price and
    /// picture.
    /// </summary>
    private void SetRobotHelpButton()
    {
        for (int i = 0; i < Singleton<MRData>.Instance.UserProfile.RobotHelpMonsterProfile.Length; i++)
        {
            _robotHelpButtons[i].Profile = Singleton<MRData>.Instance.UserProfile.RobotHelpMonsterProfile[i];
            _robotHelpButtons[i].isEmpty = false;
            _robotHelpButtons[i].ButtonObj.SetActive(true);

            _robotHelpButtons[i].SetRobotInfo();
        }
    }

    /// <summary>
    /// No choice plays with the player's own monster, and a mercenary needs a successful charge
    /// first; a friend choice is applied without a charge and starts the stage.
    /// </summary>
    private void CheckExtraSupport()
    {
        // Null covers no click at all, and also a choice cleared by a tab switch or by a second
        // click on the selected mercenary.
        if (_curFriendButton == null)
        {
            //default
            Global.UseHelpMonster = false;
            Singleton<MRData>.Instance.UserProfile.CurHelpMonsterProfile = null;

            ((MRUIStageSelection)_uiManager.getUIByType(MRUIType.UIStageSlection)).StartSelectLevel();

            Debug.Log("use own monster to play");
        }
        else if (isFriend)
        {
            Global.UseHelpMonster = true;
            Singleton<MRData>.Instance.UserProfile.CurHelpMonsterProfile = _curFriendButton.Profile;
            // The friend's monster profile is also set on the character profile, with no charge.
            Singleton<MRData>.Instance.UserProfile.CharacterProfile.HelpMonsterProfile = _curFriendButton.Profile.monsterProfile;
            ((MRUIStageSelection)_uiManager.getUIByType(MRUIType.UIStageSlection)).StartSelectLevel();

            Debug.Log("use friend monster to play: " + _curFriendButton.Profile.mrid);
        }
        else
        {
            // Price and currency type come from the help monster info for the mercenary's level.
            HelpMonsterInfo info = HelpMonsterInfoMgr.GetInstance().GetHelpMonsterInfoByLevel(_curFriendButton.Profile.level);

            // If the charge fails, nothing below runs: no helper is set and stage selection is not
            // started.
            if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency((MRCurrencyType)info.CurrencyType, info.Cost, EventName.extrasupport))
            {
                Global.UseHelpMonster = true;
                Singleton<MRData>.Instance.UserProfile.CurHelpMonsterProfile = _curFriendButton.Profile;
                Singleton<MRData>.Instance.UserProfile.CharacterProfile.HelpMonsterProfile = _curFriendButton.Profile.monsterProfile;
                ((MRUICommonMenu)_uiManager.getUIByType(MRUIType.UICommonMenu)).RefreshUserInfo();
                ((MRUIStageSelection)_uiManager.getUIByType(MRUIType.UIStageSlection)).StartSelectLevel();

                Debug.Log("use robot monster to play: " + _curFriendButton.Profile.mrid);
            }
        }
    }

    /// <summary>
    /// Applies the first mercenary profile directly, with no charge, then starts stage selection.
    /// </summary>
    private void TestExtraSupport()
    {
        Global.UseHelpMonster = true;
        Singleton<MRData>.Instance.UserProfile.CurHelpMonsterProfile = Singleton<MRData>.Instance.UserProfile.RobotHelpMonsterProfile[0];
        Singleton<MRData>.Instance.UserProfile.CharacterProfile.HelpMonsterProfile = Singleton<MRData>.Instance.UserProfile.RobotHelpMonsterProfile[0].monsterProfile;
        ((MRUIStageSelection)_uiManager.getUIByType(MRUIType.UIStageSlection)).StartSelectLevel();
        ((MRUICommonMenu)_uiManager.getUIByType(MRUIType.UICommonMenu)).RefreshUserInfo();

        Debug.Log("test robot monster to play");
    }

    /// <summary>
    /// Stores the clicked filled friend slot; clicking it again keeps it selected, and no
    /// background changes.
    /// </summary>
    private void OnFriendHelpButtonClick(GameObject obj)
    {
        foreach (FriendHelpButton friend in _friendHelpButtons)
        {
            if (!friend.isEmpty && friend.ButtonObj == obj)
            {
                _curFriendButton = friend;

                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);

                break;
            }
        }
    }

    /// <summary>
    /// Toggles the clicked filled slot and returns every other filled slot to default, so at most
    /// one mercenary is selected at a time.
    /// </summary>
    private void OnRobotHelpButtonClick(GameObject obj)
    {
        foreach (FriendHelpButton robot in _robotHelpButtons)
        {
            if (!robot.isEmpty && robot.ButtonObj == obj)
            {
                if (robot.CheckRobotSelect())
                {
                    _curFriendButton = robot;

                    // Shows the cost pair when a mercenary is selected and writes that mercenary's
                    // price; for example, a level whose info has Cost 200 shows 200.
                    if (!_robotCostSprite.activeSelf)
                    {
                        _robotCostSprite.SetActive(true);
                    }

                    if (!_robotCostLabel.gameObject.activeSelf)
                    {
                        _robotCostLabel.gameObject.SetActive(true);
                    }

                    HelpMonsterInfo info = HelpMonsterInfoMgr.GetInstance().GetHelpMonsterInfoByLevel(robot.Profile.level);

                    _robotCostLabel.text = info.Cost.ToString();
                }
                else
                {
                    // Deselecting clears the choice and hides the cost, so OK then plays with the
                    // player's own monster.
                    _curFriendButton = null;

                    if (_robotCostSprite.activeSelf)
                    {
                        _robotCostSprite.SetActive(false);
                    }

                    if (_robotCostLabel.gameObject.activeSelf)
                    {
                        _robotCostLabel.gameObject.SetActive(false);
                    }
                }

                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
            }
            else if (!robot.isEmpty && robot.ButtonObj != obj)
            {
                robot.SetDefaultSelect();
            }
        }
    }
}
