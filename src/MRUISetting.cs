/*
 * Runs the settings pop-up. MRStart finds the buttons and their ButtonCircleOff masks by child
 * name, wires press handlers through UIEventListener, hides the restart and develop buttons and
 * shows the sound mask to match Global.Ismute. Handlers gate their UI actions on pressCheck, then
 * swap this pop-up for another, toggle mute, reload the MainRouter scene for the intro, or open
 * app rating. The restart and develop handlers rewrite the user profile, send it as JSON through
 * NetRequestManager, and have the stage, selection and menu UIs reset their order.
 */
using System;
using UnityEngine;
using CALVINEX;

public class MRUISetting : MRUIPopBase
{
    /// <summary>
    /// Set in MRStart from the first Camera under the UI manager.
    /// </summary>
    private Camera _camera;
    //Button
    private GameObject _closeButton;
    private GameObject _soundButton;
    private GameObject _languageButton;
    private GameObject _likeButton;
    private GameObject _introButton;
    private GameObject _creditButton;
    private GameObject _buttonDevelop;
    private GameObject _buttonRestart;
    /// <summary>
    /// Each mask is the ButtonCircleOff child of its button; the sound mask is active while sound
    /// is muted.
    /// </summary>
    private GameObject _soundMask;
    private GameObject _languageMask;
    private GameObject _creditsMask;
    private GameObject _introMask;
    private GameObject _likeMask;
    private GameObject userInfo;
    private UITexture _picture;

    //Label
    private UILabel _nickName;
    private string _pictureURL;
    private Texture _userPicture;
    private UILabel _version;

    public override void MRStart()
    {
        // Every lookup is by child name, so renaming a node in the prefab leaves its field null;
        // the restart and develop lookups pass true as a third argument.
        this._camera = this._uiManager.GetComponentInChildren<Camera>();
        //抓取介面上Button
        this._closeButton =MRHelper.FindInChildren(gameObject, "GUI_X");
        this._soundButton = MRHelper.FindInChildren(gameObject, "gui_BG1");
        this._soundMask = MRHelper.FindInChildren(_soundButton , "ButtonCircleOff");
        this._languageButton = MRHelper.FindInChildren(gameObject, "gui_BG0");
        this._likeButton = MRHelper.FindInChildren(gameObject, "gui_BG4");
        this._introButton = MRHelper.FindInChildren(gameObject, "gui_BG3");
        this._creditButton = MRHelper.FindInChildren(gameObject, "gui_BG2");
        this._buttonRestart = MRHelper.FindInChildren(gameObject, "GUI_Restart" , true);
        this._buttonDevelop = MRHelper.FindInChildren(gameObject, "GUI_Develop" , true);

        this._languageMask = MRHelper.FindInChildren(_languageButton, "ButtonCircleOff");
        this._creditsMask  = MRHelper.FindInChildren(_creditButton, "ButtonCircleOff");
        this._introMask = MRHelper.FindInChildren(_introButton, "ButtonCircleOff");
        this._likeMask = MRHelper.FindInChildren(_likeButton, "ButtonCircleOff");
        // The Version node is optional; the label is filled only when it exists, checked again
        // before the text is set.
        if(MRHelper.FindInChildren(gameObject, "Version")!= null) {
            this._version =MRHelper.FindInChildren(gameObject ,"Version").GetComponent<UILabel>();
        }
        // The language, credits, intro and like masks start hidden; the sound mask instead follows
        // Global.Ismute at the end of MRStart.
        MRHelper.MRHideController(_languageMask);
        MRHelper.MRHideController(_creditsMask);
        MRHelper.MRHideController(_introMask);
        MRHelper.MRHideController(_likeMask);

        //註冊Button事件方法
        UIEventListener.Get(_closeButton).onPress =  buttonClosePress; 
        UIEventListener.Get(_soundButton).onPress = buttonSoundPress;
        if (_languageButton != null) UIEventListener.Get(_languageButton).onPress = buttonLanguagePress;
        UIEventListener.Get(_introButton).onPress = buttonIntroPress;
        UIEventListener.Get(_likeButton).onPress = buttonLikePress;
        UIEventListener.Get(_buttonRestart).onPress = ButtonRestartPress;
        UIEventListener.Get(_buttonDevelop).onPress = ButtonDevelopPress;
        if (_creditButton != null) UIEventListener.Get(_creditButton).onPress = ButtonCreditPress;

        userInfo = MRHelper.FindInChildren(gameObject, "userInfo");
        if (this._version != null) {
            this._version.text = GameManager.Instance.Version;
        }
        // The restart and develop buttons start inactive, and nothing in this class activates
        // them.
        _buttonRestart.SetActive(false);
        _buttonDevelop.SetActive(false);
        base.MRStart();
        _soundMask.SetActive(Global.Ismute);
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

    /// <summary>
    /// Swaps this pop-up for the credits pop-up, passing the same 0 and true arguments as the
    /// language and user-info swaps.
    /// </summary>
    private void ButtonCreditPress(GameObject obj, bool pressed) {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UISetting);
            _uiManager.openPopUI(MRUIType.UICredit, 0, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    private void buttonClosePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UISetting);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Swaps this pop-up for the user-info pop-up.
    /// </summary>
    private void buttonLogout(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UISetting);
            _uiManager.openPopUI(MRUIType.UIUserInfo, 0, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Flips mute, pauses or resumes all audio through AudioListener.pause, updates the mask and
    /// saves the choice in the profile. The click sound plays only after unmuting, since a paused
    /// listener would not play it.
    /// </summary>
    private void buttonSoundPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            Global.Ismute = !Global.Ismute;
            AudioListener.pause = Global.Ismute;
            _soundMask.SetActive(Global.Ismute);
            if (!Global.Ismute)
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
            MRData.Instance.UserProfile.SetSound(Global.Ismute);
        }
    }

    private void buttonLanguagePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UISetting);
            _uiManager.openPopUI(MRUIType.UILanguage , 0 , true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Resets the stored intro count to 0 in PlayerPrefs, copies it into Global.IntroCount and
    /// clears Global.startType before loading the MainRouter scene, so the reloaded router sees
    /// those values.
    /// </summary>
    private void buttonIntroPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _introMask.SetActive(!_introMask.activeSelf);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
            PlayerPrefs.SetInt("intro", 0);
            Global.IntroCount = PlayerPrefs.GetInt("intro",0);
            Global.startType = MRUIType.None;
            Application.LoadLevel("MainRouter");
        }
    }

    /// <summary>
    /// Opens app rating through MRGameCenter, toggles the like mask and logs a rate analytics
    /// event.
    /// </summary>
    private void buttonLikePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRGameCenter.Instance.OpenRateApp();
            _likeMask.SetActive(!_likeMask.activeSelf);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
            MRAnalytics.Instance.LogEvent(EventName.rate);
        }
    }


    /// <summary>
    /// Clears the whole profile, resets the UI order, and sends the serialized profile to the
    /// server.
    /// </summary>
    private void ButtonRestartPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
			MRData.Instance.UserProfile.ClearAll();
            ResetUIOrder(false);
        }
        NetRequestManager.Instance.UpdateUserData(JsonUtility.ToJson(MRData.Instance.UserProfile));
    }

    /// <summary>
    /// Grants 99999 of each of two currency amounts, unlocks every level, fills each monster's
    /// fatigue to its limit and marks the tutorial finished, then uploads the profile and resets
    /// the UI order.
    /// </summary>
    private void ButtonDevelopPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRData.Instance.UserProfile.AwardCurrency(new MRCurrency(99999, 99999, 0), string.Empty);
            MRData.Instance.UserProfile.NeedRecoverFatigue(true, 1001);
            MRData.Instance.UserProfile.UnlockAllLevels();
            MRData.Instance.UserProfile.NeedRecoverFatigue(true, 1001);
            foreach(MRMonsterProfile m in MRData.Instance.UserProfile.CharacterProfile.Monsters)
            {
                m.currentfatigue = m.currentfatigueLimit;
            }
            MRData.Instance.UserProfile.TutorialProfile.progress = MRTutorialProgress.Finished;
            NetRequestManager.Instance.UpdateUserData(JsonUtility.ToJson(MRData.Instance.UserProfile));
            ResetUIOrder(false);
        }
    }

    /// <summary>
    /// Indexes _uiManager.UIs with each MRUIType cast to int; an entry that is missing or of
    /// another class fails the as-cast and is skipped by the null check.
    /// </summary>
    private void ResetUIOrder(bool _challenge)
    {
        MRUIStage ms = _uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)] as MRUIStage;
        if (ms != null)
            ms.ResetUIOrder();
        MRUIStageSelection mss = _uiManager.UIs[Convert.ToInt32(MRUIType.UIStageSlection)] as MRUIStageSelection;
        if (mss != null)
            mss.ResetUIOrder();
        MRUICommonMenu mc = _uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)] as MRUICommonMenu;
        if (mc != null)
            mc.ResetUIOrder();
        MRUIModeSelection mm = _uiManager.UIs[Convert.ToInt32(MRUIType.UIModeSelection)] as MRUIModeSelection;
        if (mm != null)
            mm.ResetUIOrder();
        MRUIEndlessSelection ms3 = _uiManager.UIs[Convert.ToInt32(MRUIType.UIEndlessSelection)] as MRUIEndlessSelection;
        if (ms3 != null)
            ms3.ResetUIOrder();
    }
}
