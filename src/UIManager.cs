/*
 * Owns every screen of the game's interface. MRStart loads the screens once into an array indexed
 * by MRUIType, and the manager then switches, opens and hides them on request. Normal screens are
 * swapped one at a time through changeUI, which notifies the leaving screen first and enters the
 * new one later in a coroutine. Pop and top panels are layered over them, each group on its own
 * render layer, and every open or hide also narrows which layer the UI cameras send input to.
 * Delayed hides run as coroutines tracked per type so a reopen can cancel them, and registered
 * listeners hear about entering, leaving, showing and hiding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {
    #region Listener

    /// <summary>
    /// Callbacks raised as screens change; onHidePopupUI also fires when top panels are hidden,
    /// though no callback fires when a top panel is opened.
    /// </summary>
    public interface Listener {
        void onEnterUI(MRUIType uiType, MRUIBase ui);
        void onLeaveUI(MRUIType uiType, MRUIBase ui);

        void onShowPopupUI(MRUIType uiType, MRUIBase ui);
        void onHidePopupUI(MRUIType uiType, MRUIBase ui);
    }

    /// <summary>
    /// Called in registration order through foreach, so a callback must not add or remove
    /// listeners, or the enumeration throws.
    /// </summary>
    private List<Listener> _listeners = new List<Listener>();

    /// <summary>
    /// A listener already registered is ignored, so each one is called once per event.
    /// </summary>
    public void addListener(Listener listener) {
        if (!_listeners.Contains(listener)) {
            _listeners.Add(listener);
        }
    }

    /// <summary>
    /// Removing a listener that was never added does nothing.
    /// </summary>
    public void removeListener(Listener listener) {
        _listeners.Remove(listener);
    }

    #endregion

    #region UI Initializers
    /// <summary>
    /// Builds the UI component found under a given transform; used once per loaded type during
    /// MRStart.
    /// </summary>
    private delegate MRUIBase UIInitializerCommand(Transform t);
    /// <summary>
    /// Maps each type to the component class it loads; a type missing here stays null in _uis even
    /// if listed in UIDatas. UISkillShop and UIPowerUpBuy both load MRUIPowerUpBuy, and since the
    /// lookup returns the first match, both slots get the same instance when only one exists.
    /// </summary>
    private Dictionary<MRUIType, UIInitializerCommand> mUIInitializers = new Dictionary<MRUIType, UIInitializerCommand>()
    {
        {MRUIType.UILogo, UIInitializer<MRUILogo>},
        {MRUIType.UIStage, UIInitializer<MRUIStage>},
        {MRUIType.UICommon, UIInitializer<MRUICommon>},
		{MRUIType.UICommonMenu, UIInitializer<MRUICommonMenu>},
        {MRUIType.UICommonInGame, UIInitializer<MRUICommonInGame>},
        {MRUIType.UIStageSlection, UIInitializer<MRUIStageSelection>},
        {MRUIType.UIMonsterShow, UIInitializer<MRUIMonsterShow>},
        {MRUIType.UIWinLose, UIInitializer<MRUIWinLose>},
        {MRUIType.UIMonsterInfo, UIInitializer<MRUIMonsterInfo>},
        {MRUIType.UISetting, UIInitializer<MRUISetting>},
        {MRUIType.UIFriendList, UIInitializer<MRUIFriendList>},
        {MRUIType.UIDailyEvent, UIInitializer<MRUIDailyEvent>},
		{MRUIType.UIDailyMission, UIInitializer<MRUIDailyMission>},
        {MRUIType.UISpecialMode, UIInitializer<MRUISpecialMode>},
        {MRUIType.UIShop, UIInitializer<MRUIShopMgr>},
        {MRUIType.UITiresShop, UIInitializer<MRUITiresShop>},
		{MRUIType.UIMonsterBuy, UIInitializer<MRUIMonsterBuy>},
		{MRUIType.UIPowerUpBuy, UIInitializer<MRUIPowerUpBuy>},
		{MRUIType.UIPause, UIInitializer<MRUIGameStop>},
        {MRUIType.UILevelUp, UIInitializer<MRUILevelUP>},
        {MRUIType.UITutorial, UIInitializer<MRUITutorial>},
        {MRUIType.UIInviteFriend, UIInitializer<MRUIInviteFriend>},
        {MRUIType.UISkillShop, UIInitializer<MRUIPowerUpBuy>},
        {MRUIType.UIConfirm, UIInitializer<MRUIConfirmDialog>},
        {MRUIType.UITryMonster, UIInitializer<MRUITryMonster>},
        {MRUIType.UILevelUpSkill, UIInitializer<MRUILevelUpSkill>},
        {MRUIType.UILogin, UIInitializer<MRUILogin>},
        {MRUIType.UICrystalShop, UIInitializer<MRCrystalShop>},
        {MRUIType.UICoinShop, UIInitializer<MRCoinShop>},
        {MRUIType.UIBuyCoin, UIInitializer<MRUIBuyCoin>},
        {MRUIType.UIModeSelection, UIInitializer<MRUIModeSelection>},
        {MRUIType.UIEndlessSelection, UIInitializer<MRUIEndlessSelection>},
        {MRUIType.UIDailyChallenge, UIInitializer<MRUIDailyChallenge>},
        {MRUIType.UIBuyPowerItem, UIInitializer<MRUIBuyPowerUp>},
        {MRUIType.UIMonsterPurchased, UIInitializer<MRUIPurchasedMonster>},
        {MRUIType.UIDialogue, UIInitializer<MRUIDialogue>},
        {MRUIType.UILoading,UIInitializer<MRUILoading>},
        {MRUIType.UITransaction,UIInitializer<MRUITransaction>},
        {MRUIType.UIHighScoreList, UIInitializer<MRUIHighScoreList>},
        {MRUIType.UISkipTraining, UIInitializer<MRUISkipTraining>},
        {MRUIType.UIPowerUpList, UIInitializer<MRUIPowerUpList>},
        {MRUIType.UIReward, UIInitializer<MRUIReward>},
        {MRUIType.UIContinueEndless, UIInitializer<MRUIContinueEndless>},
        {MRUIType.UIDialogBox, UIInitializer<MRDialogBox>},
        {MRUIType.UITip, UIInitializer<MRUITipPanel>},
        {MRUIType.UIUserInfo, UIInitializer<MRUIUserInfo>},
        {MRUIType.UISearchFriend, UIInitializer<MRUISearchFriend>},
        {MRUIType.UIGameFriend, UIInitializer<MRUIGameFriend>},
        {MRUIType.UIDeleteFriend, UIInitializer<MRUIDeleteFriend>},
        {MRUIType.UINotification, UIInitializer<MRUINotification>},
        {MRUIType.UIReceiveGift, UIInitializer<MRUIReceiveGift>},
        {MRUIType.UILootDrop, UIInitializer<MRUILootDrop>},
        {MRUIType.UICredit, UIInitializer<MRUICredit>},
        {MRUIType.UIExpUp, UIInitializer<MRUIExpUp>},
        {MRUIType.UIVersionUpdate, UIInitializer<MRUIVersionUpdate>},
        {MRUIType.UIExtraSupport, UIInitializer<MRUIExtraSupport>},
        {MRUIType.UIMailBox, UIInitializer<MRUIMailBox>},
        {MRUIType.UIConfirmLogin, UIInitializer<MRUIConfirmLogin>},
        {MRUIType.UISaleOffer, UIInitializer<MRUISaleOffer>},
        {MRUIType.UIHelp, UIInitializer<MRUIHelp>}

    };

    /// <summary>
    /// Searches the transform and its active descendants, because GetComponentInChildren skips
    /// inactive objects by default, so each screen's object must be active when MRStart runs; on a
    /// miss it logs the class name and returns null.
    /// </summary>
    private static MRUIBase UIInitializer<T>(Transform t) where T : MRUIBase
    {
        T comp = t.GetComponentInChildren<T>();
        if (comp == null)
        {
            Debug.LogErrorFormat("Need to add script {0}", typeof(T).ToString());
        }
        return comp;
    }
    #endregion

    /// <summary>
    /// Holds the most recently awakened manager.
    /// </summary>
    private static UIManager _instance;
    public static UIManager Instance
    {
        get { return _instance; }
    }

    public MRUIType[] UIDatas;//當遊戲啟動時，需要初始化的UI
    public MRUIType startUI;//預設UI

    [HideInInspector]
    public GameObject menuCamera;
    [HideInInspector]
    public GameObject bgCamera;
    [HideInInspector]
    public UICamera mUICamera;

    /// <summary>
    /// Every UICamera under this object, filled in MRStart; SetCameraMaskLayer rewrites all of
    /// them.
    /// </summary>
    private UICamera[] allUICameras;
    /// <summary>
    /// Length is MRUIType.Total and the index is the enum's integer value, so every type used must
    /// be below Total.
    /// </summary>
    private MRUIBase[] _uis;//UI管理陣列
    
    /// <summary>
    /// The normal screen last entered; it keeps pointing at the old screen until enterNewUI's wait
    /// ends.
    /// </summary>
    private MRUINormalBase _currentUI;
    /// <summary>
    /// The screen most recently left through changeUI, read later by HideLeaveUI.
    /// </summary>
    private MRUINormalBase _leaveUI;
    private MRUIType _currentUIType;
    /// <summary>
    /// Handoff to leavePopUI and leaveTopUI: they read this field and _delayTime in their first,
    /// synchronous step, so the caller must set both right before StartPendingHide.
    /// </summary>
    private MRUIType _uiType;
    private float _delayTime;
    /// <summary>
    /// At most one delayed-hide coroutine per type; an entry stays after its coroutine ends until
    /// it is replaced or stopped.
    /// </summary>
    private Dictionary<MRUIType, Coroutine> _pendingHides = new Dictionary<MRUIType, Coroutine>();
    public MRUIBase[] UIs
    {
        get{ return _uis; }
    }
    void Awake()
    {
        // Destroys the earlier manager's GameObject, so only the newest instance is reachable
        // through Instance.
        if (_instance != null)
        {
            Destroy(_instance.gameObject);
        }
       
        
        _instance = this;
    }
    /// <summary>
    /// Must run before any member that touches _uis or allUICameras, which stay null until here; it
    /// needs a child named "Camera" carrying a UICamera.
    /// </summary>
    public void MRStart()
    {
        menuCamera = MRHelper.FindInChildren(gameObject, "Camera");
        mUICamera = menuCamera.GetComponent<UICamera>();
        allUICameras = gameObject.GetComponentsInChildren<UICamera>();

        if(MRSceneObj.Instance != null)
        {
            bgCamera = MRSceneObj.Instance.Find("backgroundCamera");
        }
        // The optional extra cameras get the menu camera's orthographic size so every layer draws
        // at the same scale.
        GameObject topUI = MRHelper.FindInChildren(gameObject, "CameraTopUI");
        if (topUI != null)
        {
            Camera topCamera = topUI.GetComponent<Camera>();
            topCamera.orthographicSize = menuCamera.GetComponent<Camera>().orthographicSize;
        }


        GameObject popupUI = MRHelper.FindInChildren(gameObject, "CameraPopUp");
        if (popupUI != null)
        {
            Camera popupCamera = popupUI.GetComponent<Camera>();
            popupCamera.orthographicSize = menuCamera.GetComponent<Camera>().orthographicSize;
        }

        _uis = new MRUIBase[System.Convert.ToInt32(MRUIType.Total)];

        // Only types listed in UIDatas that also have an initializer are loaded. Each instance is
        // told its own type, so for the shared MRUIPowerUpBuy instance the later entry in UIDatas
        // sets its type.
        for (int i = 0; i < UIDatas.Length; i++)
        {
            MRUIType type = UIDatas[i];
            if (mUIInitializers.ContainsKey(type))
            {
            	_uis[(int)type] = mUIInitializers[type](transform);
                _uis[(int)type].UIType = type;
            }
        }

        foreach (MRUIBase u in _uis)
        {
            if (u != null)
            {
                // Per-UI setup in order: manager link, the UI's own MRStart, then a layer chosen
                // by open type. Pop panels go to layer 10 and top panels to layer 14, which match
                // the masks set when they open, and NGUITools.SetLayer applies the layer to the
                // whole child tree.
                u.SetUIManager(this);

                u.MRStart();

                if (u.openType == MRUIOpenType.UIOpenPop && u.gameObject.layer != 10)
                    NGUITools.SetLayer(u.gameObject, 10);
                if (u.openType == MRUIOpenType.UIOpenTop && u.gameObject.layer != 14)
                    NGUITools.SetLayer(u.gameObject, 14);

                if (u.openType != MRUIOpenType.UIOpenNormal) //所有Pop、Top UI，增設MRUITweenController
                {
                    MRUITweenController tween = u.GetComponentInChildren<MRUITweenController>();
                    if (tween != null)
                    {
                        tween.Init();
                    }

                    if(u.openType!=MRUIOpenType.UIOpenNormal)
                    {
                        MRHelper.MRHideController(u.gameObject); //初始也要藏起來
                    }
                }

                if (u.openType == MRUIOpenType.UIOpenNormal) //Normal顯現出來
                {
                    MRHelper.MRShowController(u.gameObject);
                }
            }
        }
        // The start screen is entered only when Global.startType is None or the start screen is
        // UIMonsterBuy; even with zero delay, the entry waits for the coroutine to resume after
        // its first yield.
        if (startUI!= MRUIType.None)
        {
            if (Global.startType == MRUIType.None || startUI == MRUIType.UIMonsterBuy)
            {
                changeUI(startUI, 0);
            }
                
        }
        MRAudioManager.Instance.PreLoadUISound(menuCamera);

        MultiTextInfoMgr.GetInstance().ChangeTextLangugae(gameObject);
    }

    /// <summary>
    /// Recursively gives go and its descendants the layer, but stops at any object already on
    /// exceptlayer, so that object and its whole subtree keep their layers.
    /// </summary>
    private void SetLayer(GameObject go, int layer, int exceptlayer)
    {
        if (go.layer != exceptlayer)
        {
            go.layer = layer;
            Transform t = go.transform;
            for (int i = 0, count = t.childCount; i < count; i++)
            {
                Transform child = t.GetChild(i);
                SetLayer(child.gameObject, layer, exceptlayer);
            }
        }
    }

    public MRUIType getCurrentUIType()
    {
        return _currentUIType;
    }

    public MRUIBase getCurrentUI()
    {
        return _currentUI;
    }
#region ChangeUI

    /// <summary>
    /// Hides whatever _leaveUI holds when the coroutine resumes, not what it held when the
    /// coroutine started.
    /// </summary>
    IEnumerator HideLeaveUI()
    {
        yield return new WaitForSeconds(0f);
        MRHelper.MRHideController(_leaveUI.gameObject);
    }

    /// <summary>
    /// The leaving screen gets its reverse tween, MRLeave and onLeaveUI at once, and the new screen
    /// is entered later by enterNewUI; the old object is not hidden here.
    /// </summary>
    public void changeUI(MRUIType uiType,float delayTime)
    {
        if (_currentUI != null)
        {
            MRUITweenController tween = _currentUI.gameObject.GetComponent<MRUITweenController>();
            if (tween != null)
            {
                tween.TweenPlayReverse();
            }
            _leaveUI = _currentUI;
            _currentUI.MRLeave();
            foreach (Listener listener in _listeners) {
                listener.onLeaveUI(_currentUIType, _currentUI);
            }
        }
        StartCoroutine(enterNewUI(uiType,delayTime));
    }

    IEnumerator enterNewUI(MRUIType uiType, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The cast gives null for an empty slot or for a pop or top panel; then only the type is
        // recorded and no listener is called.
        _currentUI = _uis[System.Convert.ToInt32(uiType)] as MRUINormalBase;
        _currentUIType = uiType;

        if (_currentUI != null)
        {
            // An object that is already active is not shown a second time.
            if (_currentUI.gameObject.activeSelf == false)
            {
                MRHelper.MRShowController(_currentUI.gameObject);
            }
            _currentUI.MREnter();
            Debug.Log("Enter UI " + _currentUI.name);
            MRUITweenController uiTween = _currentUI.gameObject.GetComponent<MRUITweenController>();
            if (uiTween != null)
            {
                uiTween.TweenPlayForward();
            }
            foreach (Listener listener in _listeners) {
                listener.onEnterUI(_currentUIType, _currentUI);
            }
        }
    }
#endregion

#region PopupUI
    /// <summary>
    /// Only this popup's pending delayed hide is stopped here, which keeps it from hiding the
    /// popup that has just been reopened; other popups' delayed hides go on.
    /// </summary>
    public void openPopUI(MRUIType uiType, float delayTime = 0, bool isHideCurrentUI=true)
    {
        if (isHideCurrentUI)
        {
            StopPendingHide(uiType);
        }

        // With zero delay the panel opens within this call, and a type whose slot holds no pop
        // panel returns without touching the mask; otherwise enterPopUI shows the panel later.
        if (delayTime == 0)
        {
            MRUIPopBase popUI = _uis[System.Convert.ToInt32(uiType)] as MRUIPopBase;
            if (popUI == null)
            {
                return;
            }
            if (popUI != null)
            {
                // Input now goes only to layer 10, where MRStart put every pop panel, so normal
                // screens stop receiving events while this panel is open.
                SetCameraMaskLayer(10);
                MRHelper.MRShowController(popUI.gameObject);
                popUI.MREnter();
                foreach (Listener listener in _listeners) {
                    listener.onShowPopupUI(uiType, popUI);
                }
                MRUITweenController uiTween = popUI.gameObject.GetComponent<MRUITweenController>();
                if (uiTween != null)
                {
                    uiTween.TweenPlayForward();
                }
            }
        }
        else
        {
            StartCoroutine(enterPopUI(uiType, delayTime));
        }
    }
    /// <summary>
    /// Relies on the UITip slot holding an MRUITipPanel; the text is set after the panel has been
    /// opened.
    /// </summary>
    public void ShowTip(string content)
    {
        openTopUI(MRUIType.UITip, 0, true);
        ((MRUITipPanel)getUIByType(MRUIType.UITip)).ShowTip(content);
    }
    /// <summary>
    /// Does nothing if the dialog box is not loaded; isforce also shows the progress bar after
    /// Init.
    /// </summary>
    public void OpenDialogBox(string content, System.Action cancle, System.Action ok, bool useProgress, bool isforce)
    {
        MRUIBase dialogBox = openTopUI(MRUIType.UIDialogBox, 0, true);
        if (dialogBox != null)
        {
            MRDialogBox box = dialogBox as MRDialogBox;
            if (box != null)
            {
                box.Init(content, cancle, ok, useProgress);
                if (isforce)
                {
                    box.ShowProgressBar();
                }
            }
        }
    }

	/// <summary>
	/// backToPop true returns input to layer 10, where pop panels live, and false sets it to layer
	/// 9.
	/// </summary>
	public void CloseDialogBox(bool backToPop)
	{
        hideTopUI(MRUIType.UIDialogBox , 0, backToPop);
	}

    /// <summary>
    /// The reverse tween, mask, MRLeave and listeners all run at once, while the object itself is
    /// hidden either now or after delayTime, which leaves the reverse tween time to play;
    /// hidePopUI(t, 0.3f) keeps the panel visible for 0.3 s.
    /// </summary>
    public void hidePopUI(MRUIType uiType, float delayTime = 0,bool _isNeedBackToPopUI=false)
    {
        MRUIPopBase popUI = _uis[System.Convert.ToInt32(uiType)] as MRUIPopBase;
        if (popUI == null)
        {
            return;
        }
        MRUITweenController uiTween = popUI.gameObject.GetComponent<MRUITweenController>();
        if (uiTween != null)
        {
            uiTween.TweenPlayReverse();
        }
        if (popUI != null)
        {
            // True keeps input on layer 10 for pop panels still open underneath; false moves it to
            // layer 9.
            if (_isNeedBackToPopUI)
            {
                SetCameraMaskLayer(10);
            }
            else
            {
                SetCameraMaskLayer(9);
            }
            
            popUI.MRLeave();
            foreach (Listener listener in _listeners) {
                listener.onHidePopupUI(uiType, popUI);
            }
        }

        if (delayTime == 0)
        {
            MRHelper.MRHideController(popUI.gameObject);
        }
        else
        {
            _uiType = uiType;
            _delayTime = delayTime;
            StartPendingHide(uiType, "leavePopUI");
        }
    }

    /// <summary>
    /// Walks every type index from 0 to Total − 1 and acts only on loaded pop panels other than
    /// exceptUI. Each closed panel sets the mask to 9, so input ends on layer 9 if at least one
    /// panel was closed.
    /// </summary>
    public void hideAllPopUI(float delayTime, MRUIType exceptUI = MRUIType.None)
    {
        for (int i = 0; i < System.Convert.ToInt32(MRUIType.Total); i++)
        {
            MRUIType uiType = (MRUIType)i;
            if (exceptUI != uiType && _uis[System.Convert.ToInt32(uiType)] != null && _uis[System.Convert.ToInt32(uiType)].openType == MRUIOpenType.UIOpenPop)
            {
                MRUIPopBase popUI = _uis[System.Convert.ToInt32(uiType)] as MRUIPopBase;
                MRUITweenController uiTween = popUI.gameObject.GetComponent<MRUITweenController>();
                if (uiTween != null)
                {
                    uiTween.TweenPlayReverse();
                }
                if (popUI != null)
                {
                    SetCameraMaskLayer(9);
                    popUI.MRLeave();
                    foreach (Listener listener in _listeners) {
                        listener.onHidePopupUI(uiType, popUI);
                    }
                }

                if (delayTime == 0)
                {
                    MRHelper.MRHideController(popUI.gameObject);
                }
                else
                {
                    // Overwriting the shared fields on each pass does not disturb earlier hides,
                    // because each leavePopUI has already captured its panel and delay before its
                    // first yield; two panels hidden with 0.5 s both disappear 0.5 s later.
                    _uiType = uiType;
                    _delayTime = delayTime;
                    StartPendingHide(uiType, "leavePopUI");
                }
            }
        }
    }

    /// <summary>
    /// Same walk as hideAllPopUI, but for top panels; their hides are reported through
    /// onHidePopupUI.
    /// </summary>
    public void hideAllTopUI(float delayTime, MRUIType exceptUI = MRUIType.None)
    {
        for (int i = 0; i < System.Convert.ToInt32(MRUIType.Total); i++)
        {
            MRUIType uiType = (MRUIType)i;
            if (exceptUI != uiType && _uis[System.Convert.ToInt32(uiType)] != null && _uis[System.Convert.ToInt32(uiType)].openType == MRUIOpenType.UIOpenTop)
            {
                MRUITopBase popUI = _uis[System.Convert.ToInt32(uiType)] as MRUITopBase;
                MRUITweenController uiTween = popUI.gameObject.GetComponent<MRUITweenController>();
                if (uiTween != null)
                {
                    uiTween.TweenPlayReverse();
                }
                if (popUI != null)
                {
                    SetCameraMaskLayer(9);
                    popUI.MRLeave();
                    foreach (Listener listener in _listeners) {
                        listener.onHidePopupUI(uiType, popUI);
                    }
                }

                if (delayTime == 0)
                {
                    MRHelper.MRHideController(popUI.gameObject);
                }
                else
                {
                    _uiType = uiType;
                    _delayTime = delayTime;
                    StartPendingHide(uiType, "leaveTopUI");
                }
            }
        }
    }

    /// <summary>
    /// Closes top panels first, then pop panels; both passes set the mask to layer 9 for any panel
    /// they close.
    /// </summary>
    public void HideAllUI(float delayTime = 0, MRUIType exceptUI = MRUIType.None)
    {
        hideAllTopUI(delayTime, exceptUI);
        hideAllPopUI(delayTime, exceptUI);
    }

    /// <summary>
    /// Drops the entry before stopping its coroutine; a missing or null entry is a no-op.
    /// </summary>
    private void StopPendingHide(MRUIType uiType)
    {
        Coroutine pending;
        if (_pendingHides.TryGetValue(uiType, out pending))
        {
            _pendingHides.Remove(uiType);
            if (pending != null)
            {
                StopCoroutine(pending);
            }
        }
    }

    // A new delayed hide of a popup replaces its pending one, so the latest hide decides when it goes.
    private void StartPendingHide(MRUIType uiType, string routine)
    {
        StopPendingHide(uiType);
        // StartCoroutine with a method name runs that method at once up to its first yield, which
        // is when it reads _uiType and _delayTime.
        _pendingHides[uiType] = StartCoroutine(routine);
    }

    /// <summary>
    /// The panel and the wait time are both read before the yield, so later writes to _uiType or
    /// _delayTime do not change this hide. The final check skips a panel that was destroyed during
    /// the wait.
    /// </summary>
    IEnumerator leavePopUI()
    {
        MRUIPopBase popUI = _uis[System.Convert.ToInt32(_uiType)] as MRUIPopBase;
        yield return new WaitForSeconds(_delayTime);
        if (popUI != null && popUI.gameObject != null)
        {
            MRHelper.MRHideController(popUI.gameObject);
        }
    }

    /// <summary>
    /// The mask moves to layer 10 before the wait, so input already goes to pop panels during the
    /// delay. For a slot with no pop panel it waits one more frame and shows nothing.
    /// </summary>
    IEnumerator enterPopUI(MRUIType uiType, float delayTime)
    {
        SetCameraMaskLayer(10);
        yield return new WaitForSeconds(delayTime);
        MRUIPopBase popUI = _uis[System.Convert.ToInt32(uiType)] as MRUIPopBase;
        if (popUI == null)
        {
            yield return 0;
        }
        if (popUI != null)
        {
            MRHelper.MRShowController(popUI.gameObject);
            popUI.MREnter();
            foreach (Listener listener in _listeners) {
                listener.onShowPopupUI(uiType, popUI);
            }
            MRUITweenController uiTween = popUI.gameObject.GetComponent<MRUITweenController>();
            if (uiTween != null)
            {
                uiTween.TweenPlayForward();
            }
        }
    }
#endregion

#region TOP UI
    /// <summary>
    /// Returns the slot cast to a top panel, or null if the type is not one; with a delay the
    /// instance is returned before it is shown. Unlike openPopUI, it notifies no listener.
    /// </summary>
    public MRUIBase openTopUI(MRUIType uiType, float delayTime = 0, bool isHideCurrentUI =true)
    {
        MRUITopBase TopUI = _uis[System.Convert.ToInt32(uiType)] as MRUITopBase;
        if (isHideCurrentUI)
        {
            StopPendingHide(uiType);
        }
        
        if (delayTime == 0)
        {
            if (TopUI == null)
            {
                return TopUI;
            }
            if (TopUI != null)
            {
                // Layer 14 is where MRStart put the top panels.
                SetCameraMaskLayer(14);
                MRHelper.MRShowController(TopUI.gameObject);
                TopUI.MREnter();
                MRUITweenController uiTween = TopUI.gameObject.GetComponent<MRUITweenController>();
                if (uiTween != null)
                {
                    uiTween.TweenPlayForward();
                }
            }
        }
        else
        {
            StartCoroutine(enterTopUI(TopUI, uiType, delayTime));
        }
        return TopUI;
    }

    /// <summary>
    /// Works like hidePopUI, but for top panels; backToPopUI defaults to true, so by default input
    /// returns to layer 10.
    /// </summary>
    public void hideTopUI(MRUIType uiType, float delayTime = 0,bool backToPopUI = true)
    {
        MRUITopBase popUI = _uis[System.Convert.ToInt32(uiType)] as MRUITopBase;
        if (popUI == null)
        {
            return;
        }
        MRUITweenController uiTween = popUI.gameObject.GetComponent<MRUITweenController>();
        if (uiTween != null)
        {
            uiTween.TweenPlayReverse();
        }
        if (popUI != null)
        {
            if (backToPopUI)
            {
                SetCameraMaskLayer(10);
            }
            else
            {
                SetCameraMaskLayer(9);
            }
            
            popUI.MRLeave();
            foreach (Listener listener in _listeners) {
                listener.onHidePopupUI(uiType, popUI);
            }
        }

        if (delayTime == 0)
        {
            MRHelper.MRHideController(popUI.gameObject);
        }
        else
        {
            _uiType = uiType;
            _delayTime = delayTime;
            StartPendingHide(uiType, "leaveTopUI");
        }
    }
    
    /// <summary>
    /// Like leavePopUI, it reads the panel and the delay before yielding, so later writes to the
    /// shared fields do not affect this hide.
    /// </summary>
    IEnumerator leaveTopUI()
    {
        MRUITopBase popUI = _uis[System.Convert.ToInt32(_uiType)] as MRUITopBase;
        yield return new WaitForSeconds(_delayTime);
        if (popUI != null && popUI.gameObject != null)
        {
            MRHelper.MRHideController(popUI.gameObject);
        }
    }

    /// <summary>
    /// Receives the instance already cast in openTopUI rather than looking it up after the wait;
    /// the mask moves to layer 14 before the wait.
    /// </summary>
    IEnumerator enterTopUI(MRUITopBase TopUI, MRUIType uiType, float delayTime)
    {
        SetCameraMaskLayer(14);
        yield return new WaitForSeconds(delayTime);
        if (TopUI == null)
        {
            yield return 0;
        }
        if (TopUI != null)
        {
            MRHelper.MRShowController(TopUI.gameObject);
            TopUI.MREnter();
            MRUITweenController uiTween = TopUI.gameObject.GetComponent<MRUITweenController>();
            if (uiTween != null)
            {
                uiTween.TweenPlayForward();
            }
        }
    }
#endregion
    /// <summary>
    /// Returns the raw slot: null for types that were not loaded, while a value at or beyond Total
    /// throws IndexOutOfRangeException.
    /// </summary>
    public MRUIBase getUIByType(MRUIType uiType)
    {
        return _uis[System.Convert.ToInt32(uiType)];
    }

    public void RefreshCommonUI()
    {
        // The explicit casts pass an empty slot through as null, and the null is skipped.
        MRUICommonMenu commonMenu = (MRUICommonMenu) UIs[System.Convert.ToInt32(MRUIType.UICommonMenu)];
        if (commonMenu != null)
        {
            commonMenu.RefreshUserInfo();
        }
        MRUICommon common = (MRUICommon)UIs[System.Convert.ToInt32(MRUIType.UICommon)];
        if (common != null)
        {
            common.RefreshUserInfo();
        }
    }

    /// <summary>
    /// Replaces, rather than adds to, each camera's event mask with the single bit for the layer.
    /// Layer 10 gives 1 &lt;&lt; 10 = 1024, so only objects on layer 10 get events. MRStart must
    /// already have filled allUICameras.
    /// </summary>
    public void SetCameraMaskLayer(int layer)
    {
        foreach (UICamera cam in allUICameras)
        {
            cam.eventReceiverMask = 1 << layer;
        }
    }

    #region UI event listener check

    /// <summary>
    /// Ordered from oldest to newest activation, with no duplicates.
    /// </summary>
    private List<MRUIBase> _activeUIs = new List<MRUIBase>();

    /// <summary>
    /// Returns the UI activated most recently and not yet deactivated, or null when there is none.
    /// </summary>
    public MRUIBase CurrentActiveUI
    {
        get {
            if (_activeUIs.Count > 0) {
                return _activeUIs[_activeUIs.Count - 1];
            }
            return null;
        }
    }

    /// <summary>
    /// Activating a UI already in the list moves it to the end, making it CurrentActiveUI;
    /// deactivating a UI that is not listed does nothing.
    /// </summary>
    public void UpdateActiveUI(MRUIBase ui, bool active) {
        if (active) {
            if (_activeUIs.Contains(ui)) {
                _activeUIs.Remove(ui);
                _activeUIs.Add(ui);
            }
            else {
                _activeUIs.Add(ui);
            }
        }
        else {
            if (_activeUIs.Contains(ui)) {
                _activeUIs.Remove(ui);
            }
        }
    }

    #endregion

    #region Common Event Listener

    /// <summary>
    /// Minimum gap in seconds between two true results of CheckListenerAvailable.
    /// </summary>
    private const float LISTENER_INTERVAL_TIME = 0.2f;

    public delegate void VoidUpdateEvent();
    /// <summary>
    /// Invoked once per frame from Update while a handler is assigned.
    /// </summary>
    public VoidUpdateEvent CheckUpdateEvent;
    public bool UIEventListenerCheck {
        get;
        set;
    }

    /// <summary>
    /// Seconds left before the next check may pass; 0 means ready.
    /// </summary>
    private float _curListenerTime;

    /// <summary>
    /// The first call after the timer reaches 0 returns true and restarts the timer. For example, a
    /// call at t = 0 returns true, and every later call returns false until Update has counted down
    /// 0.2 s, about 12 frames at 60 fps.
    /// </summary>
    public bool CheckListenerAvailable() {
        if (_curListenerTime <= 0) {
            _curListenerTime = LISTENER_INTERVAL_TIME;
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Counts down with unscaled time so the throttle keeps running when Time.timeScale is 0, and
    /// clamps at 0 so the next check passes at once.
    /// </summary>
    private void UpdateListenerTime() {
        if (_curListenerTime > 0) {
            _curListenerTime -= Time.unscaledDeltaTime;
            if (_curListenerTime < 0) {
                _curListenerTime = 0;
            }
        }
    }

    #endregion

    #region Unity Runtime

    /// <summary>
    /// The timer ticks before CheckUpdateEvent runs, so handlers see this frame's countdown.
    /// </summary>
    void Update() {
        UpdateListenerTime();
        if (CheckUpdateEvent != null) {
            CheckUpdateEvent();
        }
    }

    #endregion
}
