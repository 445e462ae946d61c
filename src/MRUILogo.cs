/*
 * Runs the title screen. MRStart places the logo model, finds the buttons, wires their press
 * handlers and subscribes to MREventSystem and MRMSDK events, which OnDestroy removes again.
 * MREnter starts the update check, and ExecuteAfterUpdate then moves on to CheckShowLogin, either
 * directly or after the first notification popup closes. User creation needs two things: the asset
 * update has finished (_isAssetUpdate) and the authorize info has arrived (_isGetUserId).
 * Whichever comes second calls CreateUserData. When the start button is pressed by a logged-in
 * user, server data is requested, and Update moves _stage from GetUserData to SavingUserData to
 * Done before switching to UIStage and sliding the cameras.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Works as one screen under UIManager. Its _stage, the flags and useLocalData are shared between
/// the network callbacks and the per-frame Update polling.
/// </summary>
public class MRUILogo : MRUINormalBase
{
    private GameObject _buttonStart;
    private GameObject _buttonFriendList;

    private GameObject _buttonKTPlay;
    private GameObject _buttonNotification;
    private GameObject _buttonSetting;

    private GameObject _backgroundCamera;
    private GameObject _camPos_01;
    /// <summary>
    /// Stays 0 in this class, so TweenMove sends the UI camera to x = _width * 1.
    /// </summary>
    private int _uiOrder = 0;

    private float _contentHeight = 640f;
    /// <summary>
    /// Holds 2000 until MRStart recomputes it as aspect * 640 * orthographicSize. For example, 16:9
    /// (about 1.778) with size 1 gives about 1137.8.
    /// </summary>
    public static float _width = 2000f;
    private UILabel _connectLabel;
    /// <summary>
    /// Set by the start button and the server callbacks, and read each frame by Update, which
    /// advances it from SavingUserData to Done and from Done to None.
    /// </summary>
    private LogoStage _stage;
    public LogoStage Stage { get { return _stage; } set { _stage = value; } }
    private MRTweenController[] _tweenControllers;
    private Camera _camera;
    private GameObject _bgClick;
    private bool _isshowUI = false;
    private TweenScale _logoTween;
    private ParticleSystem[] _logoGlowParticles;

    /// <summary>
    /// Background taps are ignored until this is true. Update sets it after _canTapTime seconds
    /// have counted down.
    /// </summary>
    private bool _canTap = false;
    private float _canTapTime = 2f;
    private bool _startGame = false;
    /// <summary>
    /// Set in CheckShowLogin and cleared in LoginFailed. It decides whether HandlerGetAuthorizeInfo
    /// calls the FadeSystemTip.
    /// </summary>
    private bool _loginPrepare = false;
    /// <summary>
    /// This and _isGetUserId form a two-event join. Whichever handler sets its flag second sees the
    /// other flag, clears both and calls CreateUserData once.
    /// </summary>
    private bool _isAssetUpdate = false;
    private bool _isGetUserId = false;
    /// <summary>
    /// Seconds spent waiting in GetUserData after _startGame. The connect label appears once this
    /// exceeds 1. MREnter resets it.
    /// </summary>
    private float currentOverTime;
    public GameObject ButtonStart { get { return _buttonStart; } }

    #region 彩蛋
    private GameObject tt;
    /// <summary>
    /// Background taps must come less than ttTime (1 second) apart. A longer gap lets Update reset
    /// currentTTNum to 0. The 51st tap in a row (count above 50) shows tt.
    /// </summary>
    private int ttNum = 50;
    private int currentTTNum = 0;
    private float ttTime = 1f;
    private float currentTTTime;
    #endregion

    public override void MRStart()
    {
        // The steps below place the logo before base.MRStart. The fields that need _uiManager are
        // filled only after it.
        MRFadeInOut.Instance.FadeOut();
        if (UIManager.Instance != null)
        {
            UIManager.Instance.UIEventListenerCheck = true;
        }

        // Only the instantiated copy is parented and positioned. The loaded asset itself is not
        // placed in the scene.
        var obj = Singleton<CALVINEX.MRAssetManager>.Instance.Load("Logo_MonsterRally") as GameObject;
        obj = GameObject.Instantiate(obj) as GameObject;

        // The local GuestBtn shadows the field of the same name, so that field is not set here.
        var guestObj = MRHelper.FindInChildren(this.gameObject, "Guest_Platform");
        var GuestBtn = MRHelper.FindInChildren(guestObj, "ButtonGuest");
        guestObj.SetActive(false);
        GuestBtn.SetActive(false);

        string path = "StartUI_OffOn";
        var parent = MRHelper.FindInChildren(this.gameObject, path, true);
        parent.SetActive(true);
        // The logo goes under StartUI_OffOn, whose TweenScale (_logoTween) scales it together with
        // the rest of that container.
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = new Vector3(15.4f, 5.5f, 0);
        obj.transform.localRotation = Quaternion.Euler(new Vector3(80f, 180f, 0f));
        obj.transform.localScale = Vector3.one;

        base.MRStart();
        _deviceType = SystemInfo.deviceType;
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        // Uses the UI camera's aspect but the orthographicSize of the first child camera of
        // UIManager. The result is the horizontal distance TweenMove slides the UI camera.
        _width = this._uiManager.mUICamera.GetComponent<Camera>().aspect * _contentHeight * _camera.orthographicSize;
        this.gameObject.transform.localPosition = new Vector3(0, 0, 0);

        _buttonStart = MRHelper.FindInChildren(this.gameObject, "ButtonStart");
        _buttonFriendList = MRHelper.FindInChildren(this.gameObject, "buttonFriends");
        _buttonKTPlay = MRHelper.FindInChildren(this.gameObject, "ButtonGameFriend");
        _buttonSetting = MRHelper.FindInChildren(this.gameObject, "buttonSettings");
        // The notification button is the "Gui" child of "Notification", not the Notification
        // object itself.
        _buttonNotification = MRHelper.FindInChildren(MRHelper.FindInChildren(this.gameObject, "Notification"), "Gui");

        _connectLabel = MRHelper.FindInChildren(this.gameObject, "connectLabel").GetComponent<UILabel>();

        GameObject gameFriends = MRHelper.FindInChildren(this.gameObject, "GameFriends");
        // English shows the friend list button. Other languages show the GameFriends object and
        // hide that button.
        if (Global.language == LanguageENUM.ENGLISH)
        {
            if (_buttonFriendList != null)
            {
                _buttonFriendList.SetActive(true);
            }
        }
        else
        {
            if (gameFriends != null)
            {
                gameFriends.SetActive(true);
            }
            _buttonFriendList.SetActive(false);
        }

        // A logged-in profile hides the friend list button whatever the language.
        if (Singleton<MRData>.Instance.UserProfile.IsLogined && _buttonFriendList != null)
        {
            _buttonFriendList.SetActive(false);
        }

        _backgroundCamera = this._uiManager.bgCamera;
        _camPos_01 = MRSceneObj.Instance.Find("CamPos_01");

        _bgClick = MRHelper.FindInChildren(this.gameObject, "BG_Collision");
        if (_bgClick != null)
        {
            // Background taps stay off until LoginSuccess enables this collider.
            _bgClick.GetComponent<Collider>().enabled = false;
        }
        _logoTween = parent.GetComponent<TweenScale>();
        _tweenControllers = this.gameObject.GetComponentsInChildren<MRTweenController>();
        // ButtonBGClick ignores toggles while any of these glow particle systems is playing.
        _logoGlowParticles = MRHelper.FindInChildren(this.gameObject, "LogoGlow_PFX").GetComponentsInChildren<ParticleSystem>();

        // tt is the StatementPanel under UIManager. It starts hidden and is shown only by the tap
        // count in ButtonBGClick.
        tt = MRHelper.FindInChildren(UIManager.Instance.gameObject, "StatementPanel");
        if (tt != null)
        {
            tt.SetActive(false);
        }

        LoginPanel = MRHelper.FindInChildren(this.gameObject, "LoginPanel");


        // Each press handler runs its action only when pressCheck accepts the press.
        if (_buttonStart != null)
        {
            UIEventListener.Get(_buttonStart).onPress = ButtonStartPress;
        }

        if (_buttonFriendList != null)
        {
            UIEventListener.Get(_buttonFriendList).onPress = ButtonGameFriendPress;
        }

        if (_buttonKTPlay != null)
        {
            // The KTPlay button is shown or hidden by the platform setting, but its handler is
            // attached either way.
            _buttonKTPlay.SetActive(GameSettingInfoMgr.Instance.IsShowKTPlay(Global.platform));
            UIEventListener.Get(_buttonKTPlay).onPress = ButtonKTPlayPress;
        }

        if (_buttonSetting != null)
        {
            UIEventListener.Get(_buttonSetting).onPress = ButtonSettingPress;
        }

        if (_buttonNotification != null)
        {
            UIEventListener.Get(_buttonNotification).onPress = ButtonNotificationPress;
        }

        if (_bgClick != null)
        {
            UIEventListener.Get(_bgClick).onClick = ButtonBGClick;
        }

        Singleton<MRKTPlay>.Instance.Init();
        Singleton<MRAnalytics>.Instance.StartSession();

        var h = MRHelper.FindInChildren(this.gameObject, "helth");
        if (h != null)
        {
            h.SetActive(false);
        }

        // Delayed by 0.2 seconds in HideOtherUI, so the other UIs are hidden after they have been
        // set up.
        StartCoroutine(HideOtherUI());

        // Each subscription here has a matching removal in OnDestroy or UnRegistEvent. Adding one
        // without the other leaves a handler pointing at a destroyed screen.
        RegistEvent();
        Singleton<MRMSDK>.Instance.LogOutEvent += LogOut;

        Singleton<MRMSDK>.Instance.AuthorizeSuccessEvent += AuthorizeSuccess;

        Singleton<MRMSDK>.Instance.AuthorizeFailedEvent += LoginFailed;

        Singleton<MRMSDK>.Instance.CheckUpdateEvent += HandlerCheckVersionUpdate;
    }

    /// <summary>
    /// Both branches end the same way. They reset _stage, turn UIEventListenerCheck off, show the
    /// system tip, restore the title UI through LoginSuccess, and then call StartGameButton.
    /// StartGameButton requests server data only if the profile is logged in and the network is
    /// reachable.
    /// </summary>
    private void CreateUserCallBack(object obj, CALVINEX.CreateUserResultArg arg)
    {
        if (arg.code == CALVINEX.NetCode.RespondSuccess)
        {
            Debug.Log(arg.code.ToString());
            // Stores the server mrid on the profile and records the userid-to-mrid mapping. The
            // failure branch and HandlerGetUserData later read that mapping through GetMRIdByKey.
            Singleton<MRData>.Instance.UserProfile.SaveAuthorizeInfo(arg.data.mrid);
            MRHelper.SetMRIdByKey(arg.data.userid, arg.data.mrid);
            _stage = LogoStage.None;
            Debug.Log("Create UserData Success");
            Debug.Log("=========== mrid : " + arg.data.mrid + " ===========");
            // Only bound accounts log account level 1 and upload the whole profile as JSON.
            if (arg.data.isbind == true)
            {
                Singleton<MRAnalytics>.Instance.LogAccountLevel(1);
                Singleton<CALVINEX.NetRequestManager>.Instance.UpdateUserData(JsonUtility.ToJson(Singleton<MRData>.Instance.UserProfile));
            }
            Singleton<MRAnalytics>.Instance.LogEvent(EventName.login + ":" + EventName.create + EventName.user + EventName.success);
            _uiManager.UIEventListenerCheck = false;
            MRFadeInOut.Instance.FadeSystemTip("正在登录游戏..", true);
            LoginSuccess(string.Empty);//!!!!!!登录到游戏.!!!!!!!!!!!!!!!!!
        }
        else
        {
            // On failure, a non-zero mapped mrid for the current UserID switches to that saved
            // local profile. The stage UIs are then marked to refresh on entry.
            if (MRHelper.GetMRIdByKey(Singleton<MRData>.Instance.UserProfile.UserID) != 0)
            {
                Singleton<MRData>.Instance.ChangeLocalUserProfile(MRHelper.GetMRIdByKey(Singleton<MRData>.Instance.UserProfile.UserID));
                RefreshLocalUser();
            }
            _stage = LogoStage.None;
            Debug.Log("Create User Data Error !");
            Singleton<MRAnalytics>.Instance.LogEvent(EventName.login + ":" + EventName.create + EventName.user + EventName.failed);
            _uiManager.UIEventListenerCheck = false;
            MRFadeInOut.Instance.FadeSystemTip("正在登录游戏..", true);
            LoginSuccess(string.Empty);//!!!!!!登录到游戏.!!!!!!!!!!!!!!!!!

        }

        StartGameButton();
    }

    /// <summary>
    /// Removes every event handler added in MRStart. The MRMSDK null check skips the SDK removals
    /// if that singleton is gone.
    /// </summary>
    void OnDestroy()
    {
        UnRegistEvent();
        if (Singleton<MRMSDK>.Instance != null)
        {
            Singleton<MRMSDK>.Instance.AuthorizeSuccessEvent -= AuthorizeSuccess;
            Singleton<MRMSDK>.Instance.AuthorizeFailedEvent -= LoginFailed;
            Singleton<MRMSDK>.Instance.LogOutEvent -= LogOut;
            Singleton<MRMSDK>.Instance.CheckUpdateEvent -= HandlerCheckVersionUpdate;
        }
    }

    /// <summary>
    /// Global.startType decides which screen is visible. For example, UIStage leaves UIStage and
    /// UICommonMenu active and hides UILogo and UIStageSlection. None keeps only UILogo.
    /// </summary>
    private IEnumerator HideOtherUI()
    {
        yield return new WaitForSeconds(0.2f);
        if (_uiManager.getUIByType(MRUIType.UIStage) != null)
        {
            _uiManager.getUIByType(MRUIType.UIStage).gameObject.SetActive(Global.startType == MRUIType.UIStage);
        }

        if (_uiManager.getUIByType(MRUIType.UIStageSlection) != null)
        {
            _uiManager.getUIByType(MRUIType.UIStageSlection).gameObject.SetActive(Global.startType == MRUIType.UIStageSlection);
        }
        if (_uiManager.getUIByType(MRUIType.UILogo) != null)
        {
            _uiManager.getUIByType(MRUIType.UILogo).gameObject.SetActive(Global.startType == MRUIType.None);
        }

        if (_uiManager.getUIByType(MRUIType.UICommonMenu) != null)
        {
            _uiManager.getUIByType(MRUIType.UICommonMenu).gameObject.SetActive(Global.startType == MRUIType.UIStageSlection || Global.startType == MRUIType.UIStage);
        }
    }

    /// <summary>
    /// Hides the logo container, background collision and login panel. CheckShowLogin and
    /// LoginSuccess show them again after the update check.
    /// </summary>
    public override void MREnter()
    {
        base.MREnter();

        currentOverTime = 0;
        if (_logoTween != null)
            _logoTween.gameObject.SetActive(false);
        if (_bgClick != null)
            _bgClick.gameObject.SetActive(false);
        if (LoginPanel != null)
            LoginPanel.SetActive(false);
        if (Global.IsFirstNotification)
        {
            Singleton<CALVINEX.NetRequestManager>.Instance.GetNotice();
        }

        CheckUpdate();
    }

    /// <summary>
    /// Runs on MRMSDK's CheckUpdateEvent. When an update is reported, the version dialog opens with
    /// VersionUpdate as its callback. Otherwise the asset update check runs again.
    /// </summary>
    public void HandlerCheckVersionUpdate(bool isupdate, string message)
    {
        if (isupdate)
        {
            UIManager.Instance.openTopUI(MRUIType.UIVersionUpdate, 0, true);
            ((MRUIVersionUpdate)UIManager.Instance.getUIByType(MRUIType.UIVersionUpdate)).Init(message, VersionUpdate);
        }
        else
        {
            CheckUpdate();
        }
    }

    private void VersionUpdate()
    {
        Singleton<MRMSDK>.Instance.StartSaveUpdate(true);
    }

    /// <summary>
    /// The second argument is true only on a local area network. Carrier data and no connection
    /// both pass false.
    /// </summary>
    private void CheckUpdate()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            Singleton<CALVINEX.UpdaterManager>.Instance.CheckUpdate(ExecuteAfterUpdate, true);
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            Singleton<CALVINEX.UpdaterManager>.Instance.CheckUpdate(ExecuteAfterUpdate, false);
        }
        else
        {
            Singleton<CALVINEX.UpdaterManager>.Instance.CheckUpdate(ExecuteAfterUpdate, false);
        }

    }

    /// <summary>
    /// A true result marks base resources as downloaded and loads the XML config. The dialog box is
    /// hidden and the title music starts in every case.
    /// </summary>
    public void ExecuteAfterUpdate(bool result)
    {

        if (result && !Singleton<CALVINEX.GameManager>.Instance.IsDownLoadBaseResources)
            Singleton<CALVINEX.GameManager>.Instance.IsDownLoadBaseResources = true;

        if (result)
            Singleton<ConfigManager>.Instance.InitXml();

        UIManager.Instance.hideTopUI(MRUIType.UIDialogBox, 0.15f);
        MRAudioManager.Instance.playMusic(MusicType.Music_MainTitle, _uiManager.menuCamera, false);
        // Only on the first notification: the flag is cleared and CheckShowLogin waits until the
        // notification popup closes.
        if (Global.IsFirstNotification)
        {
            Global.IsFirstNotification = false;
            _uiManager.openPopUI(MRUIType.UINotification, 0.15f);
            ((MRUINotification)_uiManager.UIs[Convert.ToInt32(MRUIType.UINotification)]).CloseNotificationEvent = CheckShowLogin;
        }
        else
        {
            CheckShowLogin();
        }
    }

    /// <summary>
    /// Marks the asset side of the user-creation join and shows the logo container. For Chinese,
    /// LoginSuccess runs only if a LoginPanel exists. The close callback is cleared so the
    /// notification popup does not call this again.
    /// </summary>
    private void CheckShowLogin()
    {
        _isAssetUpdate = true;
        _loginPrepare = true;
        _logoTween.gameObject.SetActive(true);

        if (Global.language == LanguageENUM.CHINESE)
        {
            if (LoginPanel != null)
            {
                LoginSuccess(string.Empty);
                LoginPanel.SetActive(false);
            }
        }
        else
        {
            LoginSuccess(string.Empty);
        }
        ((MRUINotification)_uiManager.UIs[Convert.ToInt32(MRUIType.UINotification)]).CloseNotificationEvent = null;
    }

    /// <summary>
    /// Performs the same flag join as HandlerGetAuthorizeInfo, so CreateUserData runs once even if
    /// both flags become true outside that handler.
    /// </summary>
    void Update()
    {
        //添加到主循环里的更新
        if (_isAssetUpdate && _isGetUserId)
        {
            _isAssetUpdate = false;
            _isGetUserId = false;
            Singleton<CALVINEX.NetRequestManager>.Instance.CreateUserData();
        }

        if (!_canTap)
        {
            _canTapTime -= Time.deltaTime;
            if (_canTapTime <= 0)
            {
                _canTap = true;
            }
        }

        if (currentTTTime > 0)
        {
            currentTTTime -= Time.deltaTime;
            if (currentTTTime <= 0)
            {
                currentTTNum = 0;
            }
        }

        // Label priority: the updater's connecting text comes first, then user creation, then the
        // start-game stages. Every other case hides the label.
        if (Singleton<CALVINEX.UpdaterManager>.Instance.Connecting)
        {
            _connectLabel.gameObject.SetActive(true);
            _connectLabel.text = Singleton<MRLanguage>.Instance.GetText(388);
        }
        else if (_stage == LogoStage.CreatUser)
        {
            _connectLabel.gameObject.SetActive(true);
            _connectLabel.text = Singleton<MRLanguage>.Instance.GetText(389);
        }
        else if (_startGame)
        {
            // _startGame becomes true only after the logo hide tween finishes, so a quick server
            // reply waits here until then.
            if (_stage == LogoStage.GetUserData)
            {
                currentOverTime += Time.deltaTime;
                if (currentOverTime > 1f)
                {
                    _connectLabel.gameObject.SetActive(true);
                    _connectLabel.text = Singleton<MRLanguage>.Instance.GetText(390);
                }
            }
            else if (_stage == LogoStage.SavingUserData)
            {
                // currentOverTime is not advanced in this stage. It keeps the time counted in
                // GetUserData, so the label shows only if that wait was already longer than a
                // second.
                if (currentOverTime > 1f)
                {
                    _connectLabel.gameObject.SetActive(true);
                    _connectLabel.text = Singleton<MRLanguage>.Instance.GetText(390);
                }
                _stage = LogoStage.Done;
                // Server data is written to storage. When the local profile was kept, the flag is
                // cleared instead, so the next login decides again.
                if (!useLocalData)
                {
                    Singleton<MRData>.Instance.UserProfile.saveToStorage();
                }
                else
                {
                    useLocalData = false;
                }
            }
            else if (_stage == LogoStage.Done)
            {
                _connectLabel.gameObject.SetActive(false);
                _stage = LogoStage.None;
                _uiManager.changeUI(MRUIType.UIStage, 0);
                TweenMove();

                _canTap = true;
                _startGame = false;
                Debug.Log("============ mrid : " + Singleton<MRData>.Instance.UserProfile.MrID + " ================");
            }
            else
            {
                _connectLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            _connectLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Detached from the tween's finish list so later plays of _logoTween, such as in LoginSuccess,
    /// do not restart the sequence.
    /// </summary>
    public void PrepareStart()
    {
        _logoTween.onFinished = null;
        StartCoroutine(EnterStageUI());
    }

    private IEnumerator EnterStageUI()
    {
        // _startGame is set at the end of this frame, so Update handles it on a following frame.
        yield return new WaitForEndOfFrame();
        _startGame = true;
    }

    private void ButtonBGClick(GameObject obj)
    {
        if (!_canTap)
            return;

        // Taps are counted before the particle check, so taps during the glow still count toward
        // the tt threshold.
        currentTTTime = ttTime;
        currentTTNum++;

        if (currentTTNum > ttNum)
        {
            MRHelper.MRShowController(tt);
        }

        foreach (ParticleSystem ps in _logoGlowParticles)
        {
            if (ps.isPlaying)
            {
                return;
            }
        }

        // Alternates each accepted tap: the first hides the buttons and reverses the logo scale,
        // the next brings them back.
        if (!_isshowUI)
        {
            _isshowUI = true;
            TweenMoveOut(true);
        }
        else
        {
            _isshowUI = false;
            TweenMoveOut(false);
        }
    }

    private void ButtonStartPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // When GameManager is not logged in, this builds an authorize-info record with userid
            // "udid_" + platform + device id, a random nickname and platform 1. It raises it
            // through MREventSystem, where HandlerGetAuthorizeInfo is subscribed, and stops there.
            if (!Singleton<CALVINEX.GameManager>.Instance.IsLogin)
            {
                CALVINEX.GetAuthorizeUserInfoArg getAuthorizeUserInfoArg = new CALVINEX.GetAuthorizeUserInfoArg();
                getAuthorizeUserInfoArg.userid = "udid_" + Global.platform + TalkingDataGA.GetDeviceId();
                getAuthorizeUserInfoArg.nickname = RandomNameInfoMgr.GetInstance().RandomName();
                getAuthorizeUserInfoArg.platform = 1;
                Singleton<CALVINEX.MREventSystem>.Instance.FireGetAuthorizeUserInfoEvent(this, getAuthorizeUserInfoArg);
                return;
            }
            StartGameButton();
        }
    }

    /// <summary>
    /// Called from the start button, from CreateUserCallBack and as the quick-start tip callback.
    /// </summary>
    private void StartGameButton()
    {
        foreach (MRTweenController controller in _tweenControllers)
        {
            controller.ButtonClick();
        }

        _bgClick.GetComponent<Collider>().enabled = false;
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);

        // The online path requests server data. It hangs PrepareStart on the logo tween's finish
        // so the Update stages run after the hide animation. Offline or not logged in, it switches
        // to UIStage at once with local data.
        if (Application.internetReachability != NetworkReachability.NotReachable && Singleton<MRData>.Instance.UserProfile.IsLogined)
        {
            _canTap = false;
            TweenMoveOut(true);
            Singleton<CALVINEX.NetRequestManager>.Instance.GetUserData();
            _stage = LogoStage.GetUserData;

            List<EventDelegate> end = new List<EventDelegate>();
            end.Add(new EventDelegate(PrepareStart));
            _logoTween.onFinished = end;
        }
        else
        {
            _uiManager.changeUI(MRUIType.UIStage, 0);
            TweenMoveOut(true);
            TweenMove();
            Debug.Log("not log in");
        }
    }

    /// <summary>
    /// Includes inactive children. True plays the button tweens forward and the logo scale in
    /// reverse; false does the opposite.
    /// </summary>
    private void TweenMoveOut(bool moveout)
    {
        MRButtonTween[] controller = this.gameObject.GetComponentsInChildren<MRButtonTween>(true);
        foreach (MRButtonTween cont in controller)
        {
            if (moveout)
                cont.PlayForward();
            else
                cont.PlayBack();
        }

        if (moveout)
            _logoTween.PlayReverse();
        else
            _logoTween.PlayForward();
    }

    private void TweenMove()
    {
        iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f,
               "position", _camPos_01.transform.position, "islocal", true));

        // Both cameras move in local space over 1 second. iTween calls MoveUIComplete by name on
        // this object, so renaming that method stops the logo UI from being deactivated.
        iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f,
               "position", new Vector3(_width * (_uiOrder + 1), 0, 0), "islocal", true, "oncomplete", "MoveUIComplete", "oncompletetarget", this.gameObject));
        // The common menu is activated at once, not when the move completes.
        _uiManager.getUIByType(MRUIType.UICommonMenu).gameObject.SetActive(true);
    }

    private void MoveUIComplete()
    {
        this.gameObject.SetActive(false);
        Debug.Log("itween move over");
    }

    /// <summary>
    /// With no internet, tip text 386 is shown. Otherwise Chinese opens KTPlay and English opens
    /// the Facebook popup. Any other language does nothing.
    /// </summary>
    private void ButtonKTPlayPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if (!CALVINEX.NetworkUtility.HasInternet())
            {
                _uiManager.openTopUI(MRUIType.UITip);
                string text = Singleton<MRLanguage>.Instance.GetText(386);
                ((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(text, false);
                return;
            }
            if (Global.language == LanguageENUM.CHINESE)
            {
                Singleton<MRKTPlay>.Instance.ShowKTPlay();
            }
            else if (Global.language == LanguageENUM.ENGLISH)
            {
                _uiManager.openPopUI(MRUIType.UIFacebook);
            }
        }
    }

    private void ButtonGameFriendPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UIGameFriend, 0.1f);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    private void ButtonSettingPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UISetting, 0.1f);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    private void ButtonNotificationPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UINotification, 0.1f);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }
    private void ButtonLoginPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UILogin, 0.1f);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    /// <summary>
    /// Set by HandlerGetUserData and read and cleared by Update in SavingUserData. True means the
    /// local profile was kept and is not saved over.
    /// </summary>
    private bool useLocalData = false;
    private void HandlerGetUserData(object obj, CALVINEX.GetUserDataArg arg)
    {
        // Replies that arrive while another UI is current are dropped, and _stage stays at
        // GetUserData.
        if (this == _uiManager.CurrentActiveUI)
        {
            if (arg.code == CALVINEX.NetCode.RespondSuccess)
            {
                Singleton<CALVINEX.GameManager>.Instance.IsLogin = true;
                if (arg.data != null)
                    Singleton<MRData>.Instance.ChangeLocalUserProfile(arg.data.MrID);
                RefreshLocalUser();
                // Keeps local data unless CheckUpdateByProgress reports the server progress values
                // as newer. A null payload always keeps local data.
                if (arg.data != null)
                    useLocalData = !Singleton<MRData>.Instance.UserProfile.CheckUpdateByProgress(arg.data.MonsterExperienceProgress, arg.data.MonsterEquipmentProgress, arg.data.LevelStarsProgress, arg.data.PlayerExperienceProgress);
                else
                    useLocalData = true;

                MRMonsterItemShopCollect itemshopcollectnet = arg.data != null ? arg.data.GetMonsterItemShopCollect(1001) : default(MRMonsterItemShopCollect);
                MRMonsterItemShopCollect itemshopcollectlocal = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopCollect(1001);

                if (useLocalData)
                {
                    Debug.Log("User local data instead of server data");
                    Singleton<MRData>.Instance.UseLocalUserProfile(arg.data);
                }
                else
                {
                    Singleton<MRData>.Instance.UseNetUserProfile(arg.data);
                }
                SetSocialData();

                MRUICommonMenu commonmenu = (MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)];
                commonmenu.RefreshUserInfo();

                // Sets the selected monster from the profile only the first time, and marks it as
                // done in Global.IsStartSelect.
                if (!Global.IsStartSelect)
                {
                    Global.IsStartSelect = true;
                    Global.inSelectionMonster = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId;
                }

                _stage = LogoStage.SavingUserData;
                Singleton<MRAnalytics>.Instance.LogEvent(EventName.login + ":" + EventName.login + EventName.success);
            }
            else
            {
                // On failure this jumps straight to Done, which skips the save step. It falls back
                // to the locally mapped profile when one exists.
                _stage = LogoStage.Done;
                if (MRHelper.GetMRIdByKey(Singleton<MRData>.Instance.UserProfile.UserID) != 0)
                {
                    Singleton<MRData>.Instance.ChangeLocalUserProfile(MRHelper.GetMRIdByKey(Singleton<MRData>.Instance.UserProfile.UserID));
                    RefreshLocalUser();
                }

                Debug.Log("Get UserData From Server Error ! Try Load From Storage !");
                Singleton<MRAnalytics>.Instance.LogEvent(EventName.login + ":" + EventName.login + EventName.failed);
            }
        }
    }

    private void HandlerUpdateProfile(object obj, CALVINEX.UpdateProfileArg arg)
    {
        if (arg.code == CALVINEX.NetCode.RespondSuccess)
        {
            Debug.Log("Update UserProfile Success");
        }
        else
        {
            Debug.Log("Update UserProfile Failed !");
        }
    }

    /// <summary>
    /// Merges server friend ids into the profile's FriendList, skipping ids already present. A null
    /// server list leaves the list unchanged.
    /// </summary>
    private void SetSocialData()
    {
        List<CALVINEX.FriendsData> listdata = Singleton<CALVINEX.GameManager>.Instance.SocialManager.SocialData.friends;
        if (listdata != null)
        {
            for (int i = 0; i < listdata.Count; i++)
            {
                if (!Singleton<MRData>.Instance.UserProfile.FriendList.Contains(listdata[i].mrid))
                {
                    Singleton<MRData>.Instance.UserProfile.FriendList.Add(listdata[i].mrid);
                }
            }
        }
        Debug.Log("User Friend : " + Singleton<MRData>.Instance.UserProfile.FriendList.Count);
    }

    private void HandlerGetAuthorizeId(object obj, CALVINEX.GetAuthorizeUserIdArg arg)
    {
        Singleton<MRData>.Instance.UserProfile.UserID = arg.userid;
    }

    private void HandlerGetAuthorizeInfo(object obj, CALVINEX.GetAuthorizeUserInfoArg arg)
    {
        // An empty userid keeps the earlier UserID, but nickname and profile url are always
        // overwritten with what the event carries.
        if (!string.IsNullOrEmpty(arg.userid))
        {
            Singleton<MRData>.Instance.UserProfile.UserID = arg.userid;
        }

        Singleton<MRData>.Instance.UserProfile.NickName = arg.nickname;
        Singleton<MRData>.Instance.UserProfile.ProfileUrl = arg.profileurl;
        Singleton<MRAnalytics>.Instance.SetAccountLogin(Singleton<MRData>.Instance.UserProfile.UserID,
            arg.nickname, arg.gender, arg.platform);
        // Only after CheckShowLogin has run, and not after LoginFailed cleared the flag.
        if (_loginPrepare)
        {
            _uiManager.UIEventListenerCheck = true;
            MRFadeInOut.Instance.FadeSystemTip("正在登录游戏..", false);
        }
        // Marks the authorize side of the join. If assets are already updated, both flags are
        // cleared and CreateUserData is requested here.
        _isGetUserId = true;
        if (_isAssetUpdate)
        {
            _isGetUserId = false;
            _isAssetUpdate = false;
            Singleton<CALVINEX.NetRequestManager>.Instance.CreateUserData();
        }
        Singleton<MRAnalytics>.Instance.LogEvent(EventName.authorize + EventName.success);
    }

    private void RegistEvent()
    {
        Singleton<CALVINEX.MREventSystem>.Instance.CreateUserHandler += CreateUserCallBack;
        Singleton<CALVINEX.MREventSystem>.Instance.GetUserDataHandler += HandlerGetUserData;
        Singleton<CALVINEX.MREventSystem>.Instance.GetAuthorizeUserIdHandler += HandlerGetAuthorizeId;
        Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler += HandlerUpdateProfile;
        Singleton<CALVINEX.MREventSystem>.Instance.GetAuthorizeUserInfoHandler += HandlerGetAuthorizeInfo;
    }

    /// <summary>
    /// The null check skips removal when the event system singleton is already gone.
    /// </summary>
    public void UnRegistEvent()
    {
        if (Singleton<CALVINEX.MREventSystem>.Instance != null)
        {
            Singleton<CALVINEX.MREventSystem>.Instance.CreateUserHandler -= CreateUserCallBack;
            Singleton<CALVINEX.MREventSystem>.Instance.GetUserDataHandler -= HandlerGetUserData;
            Singleton<CALVINEX.MREventSystem>.Instance.GetAuthorizeUserIdHandler -= HandlerGetAuthorizeId;
            Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler -= HandlerUpdateProfile;
            Singleton<CALVINEX.MREventSystem>.Instance.GetAuthorizeUserInfoHandler -= HandlerGetAuthorizeInfo;
        }
    }

    #region 版本 1.0.2 新增代码
    private GameObject LoginPanel;
    private GameObject QQBtn;
    private GameObject WXBtn;
    private GameObject GuestBtn;
    public void LoginState()
    {
        _buttonFriendList.SetActive(true);
    }

    public void LogoutState()
    {
        _buttonFriendList.SetActive(false);
    }

    /// <summary>
    /// Runs on MRMSDK's LogOutEvent and from LoginFailed. It brings back the login panel and hides
    /// the background collision.
    /// </summary>
    public void LogOut()
    {
        LoginPanel.SetActive(true);
        _bgClick.gameObject.SetActive(false);
    }

    private void AuthorizeSuccess(string login)
    {
        if (LoginPanel != null)
        {
            LoginPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The argument is not used. It hides the login panel, enables background taps and plays the
    /// buttons and logo back in.
    /// </summary>
    private void LoginSuccess(string loginstate)
    {
        if (LoginPanel != null)
        {
            LoginPanel.SetActive(false);
        }
        if (_bgClick != null)
        {
            _bgClick.gameObject.SetActive(true);
            _bgClick.GetComponent<Collider>().enabled = true;
        }

        TweenMoveOut(false);
    }

    private void LoginFailed(string loginstate)
    {

        // Clearing this keeps a later authorize-info event from calling the FadeSystemTip.
        _loginPrepare = false;
        LogOut();
        Singleton<MRAnalytics>.Instance.LogEvent(EventName.authorize + EventName.failed);
    }

    private void ButtonLoginQQPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // These buttons act only without a network: they show tip 397, and through
            // ShowSystemTip that also calls LoginSuccess.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowSystemTip(397);
            }
        }
    }

    private void ButtonLoginWXPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowSystemTip(397);
            }
        }
    }


    private void ButtonLoginGuestPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // When online, LoginSuccess runs twice: once directly and once inside ShowSystemTip.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                LoginSuccess("Guest");
                Singleton<MRMSDK>.Instance.LoginGuest();
                ShowSystemTip(398);
                Singleton<MRAnalytics>.Instance.LogEvent(EventName.guestLogin);
            }
            else
            {
                ShowSystemTip(397);
            }
            // Either way the profile switches to local profile id 0 with its friends cleared, and
            // the stage UIs refresh on their next entry.
            Singleton<MRData>.Instance.UserProfile.MrID = 0;
            Singleton<MRData>.Instance.ChangeLocalUserProfile(Singleton<MRData>.Instance.UserProfile.MrID);
            Singleton<MRData>.Instance.UserProfile.ClearFriendsData();
            RefreshLocalUser();
        }
    }

    private void ButtonQuickStartGame(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openTopUI(MRUIType.UITip);
            string text = Singleton<MRLanguage>.Instance.GetText(398);
            ((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(text, false, StartGameButton);
            Singleton<MRAnalytics>.Instance.LogEvent(EventName.guestLogin);
            Singleton<MRData>.Instance.UserProfile.MrID = 0;
            Singleton<MRData>.Instance.ChangeLocalUserProfile(Singleton<MRData>.Instance.UserProfile.MrID);
            Singleton<MRData>.Instance.UserProfile.ClearFriendsData();
            RefreshLocalUser();
        }
    }

    /// <summary>
    /// Always ends with LoginSuccess, so showing any tip through here also restores the title UI.
    /// </summary>
    private void ShowSystemTip(int id)
    {
        _uiManager.openTopUI(MRUIType.UITip);
        string text = Singleton<MRLanguage>.Instance.GetText(id);
        ((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(text, false);
        LoginSuccess("No Net");
    }

    /// <summary>
    /// Flags both stage screens for a fresh first entry after the active profile changes. It looks
    /// them up by their MRUIType index in _uiManager.UIs.
    /// </summary>
    private void RefreshLocalUser()
    {
        ((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).IsFirstEnter = true;
        ((MRUIStageSelection)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStageSlection)]).IsFirstEnter = true;
    }
    #endregion
}
