/*
 * Runs the monster selection and purchase screen, linking NGUI buttons to a 3D monster lineup held
 * by MRMonsterSelection and MRMonsterShow. MRStart finds every widget by name, wires
 * UIEventListener handlers and shows the board for the profile's selected monster, and MREnter
 * slides the UI anchor into place. Drags on the change area scroll the lineup and, on release,
 * snap to an index that is passed to changeMonster. Drags on the monster rotate it and orbit the
 * camera, and MRUpdate eases the camera back each frame once the drag is released. Unlock, try and
 * select actions update the user profile and then refresh states through changeBoardInfo.
 */
using UnityEngine;
using System;

public class MRUIMonsterBuy : MRUINormalBase
{
    #region intro
    /// <summary>
    /// One dot per monster index. Only the dot at the browsed index is kept active, and
    /// changeMonster and the snap-back branches of the back and gear handlers move it.
    /// </summary>
    public GameObject[] PageDots;

    /// <summary>
    /// Background camera object from the UI manager. Its yaw at startup is stored as the rest
    /// angle, and it is orbited around the monster stand while dragging.
    /// </summary>
    private GameObject cameraGO = null;
    private Camera monsterCamera = null;
    /// <summary>
    /// Taken from the background camera in MRStart. It supplies monsterStates, the mouth state and
    /// the board callback, and nearly every handler here reads it.
    /// </summary>
    private MRMonsterSelection monsterSelection = null;

    private GameObject _buttonPreMonster = null;
    private GameObject _buttonNextMonster = null;
    private GameObject _buttonPreEffect = null;
    private GameObject _buttonNextEffect = null;
    private GameObject _buttonPrePressEffect = null;
    private GameObject _buttonNextPressEffect = null;

    private ParticleSystem[] _buttonPreParticle = null;
    private ParticleSystem[] _buttonNextParticle = null;

    /// <summary>
    /// Collected from Gui_Unlock in MRStart. LockBreakEffect and the purchase confirmation play all
    /// of them together.
    /// </summary>
    private ParticleSystem[] _lockBreakParticle = null;
    /// <summary>
    /// Collected from GO_PFX_MonsterSelect. They play when the mouth-open callback finds the
    /// browsed monster in the Selected state.
    /// </summary>
    private ParticleSystem[] _selectparticle = null;

    public GameObject _swipe;
    public ParticleSystem[] _swipeLeft;

    public GameObject _tutorialCircle;
    public GameObject _monsterSelection_Overlay;
    #endregion

    #region 514ver
    private GameObject _chainEffect;
    private GameObject _lockEffect;
    private int _currentSelect = 0;

    public enum ChangeType
    {
        DontChange = 0,
        ChangeNext = 1,
        ChangeLast = 2
    };

    #region Highlight

    private ParticleSystem _buySelect_Mesh;
    private Animation _buySelect_Particle;
    private bool isBuySelectPlayEffect = false;

    private ParticleSystem _select_Mesh;
    private Animation _select_Particle;
    private bool isSelectPlayEffect = false;

    private ParticleSystem _powerUp_Mesh;
    private Animation _powerUp_Particle;
    private bool isPowerUpPlayEffect = false;

    #endregion
    #endregion

    #region hierarchy
    private GameObject _nextButton = null;
    private GameObject _buttonBack = null;
    private GameObject _gui_a = null;

    private GameObject _buttonMonsterInfo = null;
    private GameObject _buttonMonsterRotate = null;
    private GameObject _buttonBuyMonster = null;
    private GameObject _poweupButton = null;
    /// <summary>
    /// Found only when Skill_Tab exists under the power-up button. Otherwise it stays null, and
    /// updateSkillIcon would have no sprite to set.
    /// </summary>
    private UISprite _skillSelected = null;
    private TweenPosition _skillTween = null;

    private GameObject _changeMonster = null;

    private TweenColor _spriteMonsterTweenColor = null;
    private ParticleSystem _spriteMonsterParticle = null;

    private GameObject _guiLock = null;
    /// <summary>
    /// Lock chain under the mouth armature. updateMonsterState shows it only for the Lock and
    /// LockCanNotTry states.
    /// </summary>
    private GameObject _chainLock = null;

    private GameObject _buttonSelect = null;
    private GameObject _buttonGear = null;

    private GameObject _conditionBG1;
    private GameObject _conditionBG2;
    private GameObject _conditionFinish;

    private GameObject _boardBuy = null;
    private GameObject _guiCoin;
    private GameObject _guiCrystal;
    private GameObject _buyLabel;
    private GameObject _selectLabel;
    private GameObject _tryLabel;

    private GameObject _guiAdd;
    private UILabel _labelAdd;

    #endregion

    #region script
    private MRUITutorial mMRUITutorial;
    private MRUICommon mMRUICommon;
    #endregion

    /// <summary>
    /// World units moved per pixel of drag, set to 1 / screen DPI in MRStart.
    /// </summary>
    private float dragparam;


    public GameObject BackButton { get { return _buttonBack; } }

    public GameObject ButtonSelect { get { return _buttonSelect; } }

    public GameObject BoardBuy { get { return _boardBuy; } }
    #region monster
    /// <summary>
    /// Stays -1 until MRStart copies the profile's selected character into it. Several handlers
    /// return early while it is -1.
    /// </summary>
    private int _selectMonsterIndex = -1;
    public int SelectMonsterIndex { get { return _selectMonsterIndex; } }

    /// <summary>
    /// startSelectMonster clears this flag and handleOpenMouthAnimationed sets it again, so presses
    /// on the info button are ignored while a new selection plays out.
    /// </summary>
    private bool _canShowMosnterInfo = true;

    public MRMonsterSelection MonsterSelection { get { return monsterSelection; } }

    #endregion

    #region 3D UI
    /// <summary>
    /// Drag accumulated since the last press. The rotate handlers and the change handlers both add
    /// to it, and both reset it on release.
    /// </summary>
    private Vector2 dragdelta = Vector2.zero;
    //重要計算dragdalta用
    private Vector2 _delta = Vector2.zero;
    //record x,只在裡面紀錄選擇的魔物換到哪
    private Vector2 recordDragdealta = Vector2.zero;

    /// <summary>
    /// A release whose recorded horizontal drag is below this value counts as a tap rather than a
    /// swipe.
    /// </summary>
    private float dragOffset = 4;
    private GameObject _anchor;
    private Camera _camera;

    /// <summary>
    /// Local anchor position used at the start of MREnter's slide-in and as the target of the
    /// slide-out when leaving.
    /// </summary>
    private Vector3 _AnchorPos = new Vector3(0, -500, 0);
    private float _tweenTime = 1;

    #endregion
        

    /// <summary>
    /// Every lookup and listener assignment has to finish before changeBoardInfo runs at the end,
    /// because that call reads monsterSelection, _selectMonsterIndex, _chainLock and mMRUICommon.
    /// </summary>
    public override void MRStart()
    {

        _anchor = MRHelper.FindInChildren(_uiManager.gameObject, "Anchor", false);
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        // For example, a screen of 160 DPI gives 0.00625 units per pixel of drag.
        dragparam = 1f / Global.CurScreenDpi;

        cameraGO = _uiManager.bgCamera;
        monsterCamera = MRHelper.FindInChildren(cameraGO, "Camera", false).GetComponent<Camera>();
        // The yaw recorded here is the angle OnRotateCameraComplete eases the camera back to.
        _cameraRotation = cameraGO.transform.eulerAngles;
        monsterSelection = cameraGO.GetComponent<MRMonsterSelection>();

        mMRUICommon = (MRUICommon)_uiManager.getUIByType(MRUIType.UICommon);
        mMRUITutorial = (MRUITutorial)_uiManager.getUIByType(MRUIType.UITutorial);

        _buttonPreMonster = MRHelper.FindInChildren(gameObject, "buttonPreMonster", false);
        _buttonNextMonster = MRHelper.FindInChildren(gameObject, "buttonNextMonster", false);

        _nextButton = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "buttonNextAnchor", false), "buttonNext", false);

        _guiAdd = MRHelper.FindInChildren(_nextButton, "GUI_Add", true);
        _spriteMonsterTweenColor = MRHelper.FindInChildren(_nextButton, "Sprite_Monster", false).GetComponent<TweenColor>();
        _spriteMonsterParticle = MRHelper.FindInChildren(_nextButton, "Sprite_Monster", false).GetComponentInChildren<ParticleSystem>();
        _labelAdd = MRHelper.FindInChildren(_guiAdd, "Label_Add", true).GetComponent<UILabel>();
 
        _buttonBack = MRHelper.FindInChildren(gameObject, "buttonBack", false);
        _gui_a = MRHelper.FindInChildren(gameObject, "GUI_A", false);

        _buttonMonsterInfo = MRHelper.FindInChildren(gameObject, "box_buy.select", false);
        _buttonMonsterRotate = MRHelper.FindInChildren(gameObject, "box_MonsterRotate", false);
        _buttonBuyMonster = MRHelper.FindInChildren(gameObject, "box_MonsterBuy", false);
 
        // Reparents the info box under the rotate box, 250 units back along its local forward
        // axis, so it follows that box.
        _buttonMonsterInfo.transform.parent = _buttonMonsterRotate.transform;
        _buttonMonsterInfo.transform.localPosition = -250 * Vector3.forward;

        _poweupButton = MRHelper.FindInChildren(gameObject, "Gui_Powerup", false);

        if (null != MRHelper.FindInChildren(_poweupButton, "Skill_Tab", false))
        {
            _skillSelected = MRHelper.FindInChildren(_poweupButton, "Skill_Tab", false).GetComponentInChildren<UISprite>();
            _skillTween = MRHelper.FindInChildren(_poweupButton, "Skill_Tab", false).GetComponent<TweenPosition>();
            _skillTween.enabled = false;
        }

        _changeMonster = MRHelper.FindInChildren(gameObject, "box_changemonster", false);

        _guiLock = MRHelper.FindInChildren(gameObject, "Gui_Lock", true);
        if (null != _guiLock)
            _guiLock.SetActive(false);

        #region 514ver
        // Nested lookups through scene objects. Any missing link in this chain leaves _chainLock
        // null for updateMonsterState.
        _chainLock = MRHelper.FindInChildren(MRHelper.FindInChildren(MRSceneObj.Instance.Find("MonsterSelectionMouth"), "Mouth_Armature", false), "LockChain", true);
        _chainEffect = MRHelper.FindInChildren(_chainLock, "gui_Chains", false);
        _lockEffect = MRHelper.FindInChildren(_chainLock, "gui_Lock", false);

        _lockBreakParticle = MRHelper.FindInChildren(gameObject, "Gui_Unlock", false).GetComponentsInChildren<ParticleSystem>();
        _selectparticle = MRSceneObj.Instance.Find("GO_PFX_MonsterSelect").GetComponentsInChildren<ParticleSystem>();

        _buttonSelect = MRHelper.FindInChildren(gameObject, "Gui_Buy.Select", false);
        _buttonGear = MRHelper.FindInChildren(gameObject, "Gui_Gear", false);

        _conditionBG1 = MRHelper.FindInChildren(gameObject, "Gui_ConditionBG1", false);
        _conditionBG2 = MRHelper.FindInChildren(gameObject, "Gui_ConditionBG2", false);

        // The board needs a listener and a collider to receive clicks. Each one is added only when
        // it is missing, so components already on the board are kept.
        _boardBuy = MRHelper.FindInChildren(MRSceneObj.Instance.Find("MonsterSelection"), "Board_bone", false);
        if (_boardBuy.GetComponent<UIEventListener>() == null)
        {
            _boardBuy.AddComponent<UIEventListener>();
        }
        if (_boardBuy.GetComponent<BoxCollider>() == null)
        {
            BoxCollider bc = _boardBuy.AddComponent<BoxCollider>() as BoxCollider;
            bc.center = new Vector3(0.1f, 1.4f, 0.0f);
            bc.size = new Vector3(1.6f, 0.6f, 0.3f);
        }
        _guiCoin = MRHelper.FindInChildren(gameObject, "gui_Coin", false);
        _guiCrystal = MRHelper.FindInChildren(gameObject, "gui_Crystal", false);
        _buyLabel = MRHelper.FindInChildren(gameObject, "Label_Buy", false);
        _selectLabel = MRHelper.FindInChildren(gameObject, "Label_Select",false);
        _tryLabel = MRHelper.FindInChildren(gameObject, "Label_Try", false);

        // GetComponentsInChildren skips inactive objects by default. The swipe object is switched
        // on just long enough to collect its particles, then hidden again.
        _swipe = MRHelper.FindInChildren(gameObject, "GO_SwipeLeft", true);
        _swipe.SetActive(true);
        _swipeLeft = _swipe.GetComponentsInChildren<ParticleSystem>();
        _swipe.SetActive(false);

        _tutorialCircle = MRHelper.FindInChildren(gameObject, "Tutorial_Overlay_Circle_Buy", true);
        _monsterSelection_Overlay = MRSceneObj.Instance.Find("MonsterSelection_Overlay");
        #endregion

        _buttonMonsterRotate.SetActive(false);

        UIEventListener.Get(_nextButton).onPress = onButtonMonsterInfoPress;
        UIEventListener.Get(_buttonBack).onPress = onButtonBackPress;
        UIEventListener.Get(_buttonGear).onPress = onButtonGearPress;

        // On the info box, a click plays a random animation, while press and drag rotate the
        // monster.
        UIEventListener.Get(_buttonMonsterInfo).onClick = OnRandomAnimationClick;

        UIEventListener.Get(_buttonMonsterInfo).onPress = OnRotateMonster;
        UIEventListener.Get(_buttonMonsterInfo).onDrag = OnRotateMonster;

        UIEventListener.Get(_buttonMonsterRotate).onPress = OnRotateMonster;
        UIEventListener.Get(_buttonMonsterRotate).onDrag = OnRotateMonster;
        _buttonMonsterRotate.SetActive(true);

        UIEventListener.Get(_poweupButton).onPress = onPoweupButtonPress;

        UIEventListener.Get(_changeMonster).onDrag = OnChangeMonster;
        UIEventListener.Get(_changeMonster).onPress = OnChangeMonster;

        // During TutorialTrack the board gets a click handler, but its collider is disabled, so
        // the board receives no clicks while the collider stays off.
        if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.TutorialTrack)
        {
            UIEventListener.Get(_boardBuy).onClick = onBoardClick;
            _boardBuy.GetComponent<BoxCollider>().enabled = false;
        }
        Vector3 pos = cameraGO.GetComponent<Camera>().WorldToScreenPoint(_boardBuy.transform.position);

        // The buy box opens the board action on click and also rotates the monster on drag.
        UIEventListener.Get(_buttonBuyMonster).onClick = onBoardClick;
        UIEventListener.Get(_buttonBuyMonster).onDrag = OnRotateMonster;
        UIEventListener.Get(_buttonBuyMonster).onPress = OnRotateMonster;
        // MRMonsterSelection holds this as handChangeBoardInfo. Once called, it refreshes the
        // board and re-enables the info button.
        monsterSelection.handChangeBoardInfo = handleOpenMouthAnimationed;

        // Global.inSelectionMonster mirrors the browsed index, and the profile lookups in
        // ShowMosnterIsLevelUp and updateSkillIcon use it.
        _selectMonsterIndex = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId;
        Global.inSelectionMonster = _selectMonsterIndex;

        MRHelper.MRHideController(_conditionBG1);
        MRHelper.MRHideController(_conditionBG2);


        // Requires PageDots to have an entry for every character id the profile can hold.
        PageDots[Singleton<MRData>.Instance.UserProfile.SelectedCharacterId].SetActive(true);

        base.MRStart();

        changeBoardInfo();

        MRMonsterShow.instance.UpdateMonsterModel(Singleton<MRData>.Instance.UserProfile);
        MRMonsterShow.instance.InitLockEffect(Singleton<MRData>.Instance.UserProfile);
        MRMonsterShow.instance.SetUIMonsterBuy(this);
        
    }


    /// <summary>
    /// Each entry snaps the anchor back to _AnchorPos and tweens it in. UIEventListenerCheck stays
    /// true until the tween's completion callback clears it.
    /// </summary>
    public override void MREnter()
    {
        Global.IsOwnHelpMonsterChange = false;
        _currentSelect = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId;
        UpdateMonsterLevelUpPoint();
        _anchor.transform.localPosition = _AnchorPos;

        UIManager.Instance.UIEventListenerCheck = true;

        // Eases out over 1 second after a 0.1 second delay to x and y of 0, keeping z. On
        // completion, OnCompleteMoveScreen is sent to this object.
        iTween.MoveTo(_anchor, iTween.Hash("easeType", iTween.EaseType.easeOutCirc, "time", 1f, "delay", 0.1f, "position", new Vector3(0, 0, _anchor.transform.position.z), "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));

        CheckEnterOpenUI();

        base.MREnter();
    }


    void OnCompleteMoveScreen()
    {
        UIManager.Instance.UIEventListenerCheck = false;
    }


    /// <summary>
    /// Global.startType works as a one-shot request. Each branch resets it to UIStageSlection, so
    /// the requested popup opens on only one entry.
    /// </summary>
    void CheckEnterOpenUI()
    {
        if (Global.startType == MRUIType.UIMonsterInfo)
        {
            Global.startType = MRUIType.UIStageSlection;
            _uiManager.openPopUI(MRUIType.UIMonsterInfo);
        }
        else if (Global.startType == MRUIType.UIShop)
        {
            Global.startType = MRUIType.UIStageSlection;
            _uiManager.openPopUI(MRUIType.UIShop);
        }
        else if (Global.startType == MRUIType.UIMonsterBuy)
        {
            Global.startType = MRUIType.UIStageSlection;
        }
    }


    public override void MRLeave()
    {
        base.MRLeave();
    }


    /// <summary>
    /// Returns without change for indexes outside the states array or while a select action is
    /// running. A new index swaps the page dots and starts the selection. The same index only
    /// re-saves the equipped skill and refreshes positions. UpdateMonsterLevelUpPoint runs before
    /// any check, while Global.inSelectionMonster still holds the previous index.
    /// </summary>
    public void changeMonster(int monsterIndex)
    {

        UpdateMonsterLevelUpPoint();
        if (monsterIndex >= monsterSelection.monsterStates.Length) return;
        if (monsterIndex < 0) return;
        if (monsterSelection.isActionSelect) return;

        int currentIndex = _selectMonsterIndex;


        _selectMonsterIndex = Mathf.Clamp(monsterIndex, 0, monsterSelection.monsterStates.Length - 1);

        if (currentIndex != _selectMonsterIndex)
        {
            PageDots[currentIndex].SetActive(false);
            PageDots[_selectMonsterIndex].SetActive(true);

            startSelectMonster(_selectMonsterIndex);
        }
        else
        {
            // The equipped skill minus one becomes the ability index: EquipSkill 3 gives ability
            // 2, and EquipSkill 0 gives -1.
            int eqskillID = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.EquipSkill - 1;
            Singleton<MRData>.Instance.UserProfile.SelectedAbility = eqskillID;
            Global.selectedAbility = eqskillID;
            Singleton<MRData>.Instance.UserProfile.saveAbilityToStorage();
            MRMonsterShow.instance.RefreshMonsterPoisition();
        }

    }


    /// <summary>
    /// In English, a first press while browsing a monster other than the selected one only returns
    /// to the selected monster. A later press saves the ability, slides the UI out, fades and loads
    /// the stage scene.
    /// </summary>
    void onButtonBackPress(GameObject obj, bool pressed)
    {
		if(pressCheck(obj, pressed))
		{
			mMRUICommon.Tween(false);
			monsterSelection.MonsterNameScale.PlayReverse();
			monsterSelection.MonsterLevelScale.PlayReverse();

			int eqskillID = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.EquipSkill - 1;
			Singleton<MRData>.Instance.UserProfile.SelectedAbility = eqskillID;
			Global.selectedAbility = eqskillID;
			Singleton<MRData>.Instance.UserProfile.saveAbilityToStorage();

			if(Global.language == LanguageENUM.ENGLISH)
			{
				if (_selectMonsterIndex != Singleton<MRData>.Instance.UserProfile.SelectedCharacterId)
				{

					PageDots[_selectMonsterIndex].SetActive(false);
					PageDots[Singleton<MRData>.Instance.UserProfile.SelectedCharacterId].SetActive(true);

					_selectMonsterIndex = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId;
					Global.inSelectionMonster = _selectMonsterIndex;
					changeMonster(_selectMonsterIndex);

					return;
				}
			}
			
            // _leaving keeps a second press from starting another exit tween and fade.
            if (_leaving)
            {
                return;
            }
			monsterSelection._isleaveUI = true;
			monsterSelection.ItweenCameraBack();
			UIManager.Instance.SetCameraMaskLayer(1); 

			// Slides the anchor back down to _AnchorPos.y in local space, easing in over
			// _tweenTime.
			iTween.MoveTo(_anchor, iTween.Hash("easeType", iTween.EaseType.easeInCirc, "time", _tweenTime, "position", new Vector3(0, _AnchorPos.y, _anchor.transform.position.z), "islocal", true));
						
			_leaving = true;

			MRFadeInOut fadeInOut = MRFadeInOut.Instance;
			fadeInOut.FadeIn();
			// The scene load waits for the fade-in callback. A start type of None is turned into
			// UIStageSlection before loading.
			fadeInOut.onFadeIn = () =>
			{
				MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);

				if (Global.startType == MRUIType.None)
				{
					Global.startType = MRUIType.UIStageSlection;
				}
				Global.loadName = MRHelper.getStageScene();
				Application.LoadLevel(Global.loadName);
			};
    	   // This save runs at press time, not inside the fade callback.
    	   if(Global.IsOwnHelpMonsterChange)
    	   {
    	       Global.IsOwnHelpMonsterChange = false;
    	       Singleton<MRData>.Instance.UserProfile.saveOwnHelpMonsterProfileToStorage();
    	   }
            
		}
    }
	//leaves monster selection and loads the stage scene
	public void ChangeToStageEffect()
	{
        // Sets the start type to None, and this fade callback leaves it as None, unlike the back
        // press.
        Global.startType = MRUIType.None;
			
		mMRUICommon.Tween(false);
		monsterSelection.MonsterNameScale.PlayReverse();
		monsterSelection.MonsterLevelScale.PlayReverse();

		if(_leaving)
		{
			return;
		}
		monsterSelection._isleaveUI = true;
		monsterSelection.ItweenCameraBack();
        UIManager.Instance.SetCameraMaskLayer(1); 

		iTween.MoveTo(_anchor, iTween.Hash("easeType", iTween.EaseType.easeInCirc, "time", _tweenTime, "position", new Vector3(0, _AnchorPos.y, _anchor.transform.position.z), "islocal", true));

		_leaving = true;

		MRFadeInOut fadeInOut = MRFadeInOut.Instance;
		fadeInOut.FadeIn();
		fadeInOut.onFadeIn = () =>
		{
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
			Global.loadName = MRHelper.getStageScene();
			Application.LoadLevel(Global.loadName);
		};
	}

    /// <summary>
    /// MRUpdate calls this only for Chinese. It picks a monster when the mouse button is released
    /// after a drag shorter than dragOffset, once the tutorial is finished.
    /// </summary>
    void ClickChooseMonster()
    {
        
        if (Input.GetMouseButtonUp(0) && Mathf.Abs(recordDragdealta.x) < dragOffset && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished)
        {   
            Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // The tap must land on the change area or on the MonsterSelection collider before
                // the monster camera is tried.
                if (hit.collider == null || hit.collider.name.Equals("box_changemonster") || hit.collider.name.Equals("MonsterSelection"))
                {
                    if ((int)_uiManager.mUICamera.eventReceiverMask == 512)
                    {
                        recordDragdealta = Vector2.zero;
                        Ray monsterRay = monsterCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit monsterHit;
                        // A second ray is cast from the monster camera, up to 100 units.
                        // GetMonsterIndex maps the hit to a lineup index, and -1 means the hit was
                        // not a monster.
                        if (Physics.Raycast(monsterRay, out monsterHit, 100.0f))
                        {
                            int monsterID = MRMonsterShow.instance.GetMonsterIndex(Singleton<MRData>.Instance.UserProfile, monsterHit.collider.gameObject);
                            if (monsterID != -1)
                                changeMonster(monsterID);
                        }
                    }
                }
            }
        }
    }


    void onPoweupButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UIPowerUpList);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }


    /// <summary>
    /// Uses the profile id Global.inSelectionMonster + MONSTER_INDEX_START. ResetToBeginning
    /// followed by PlayForward replays the slide from its start, even if the tween had already
    /// played forward.
    /// </summary>
    public void updateSkillIcon()
    {
        //Tween monster power up content
        if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.MonsterUnlock[Global.inSelectionMonster] &&
            Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START).EquipSkill > 0)
        {
            _skillSelected.spriteName = Singleton<MRData>.Instance.UserProfile.GetCurAbilityProfile().Info.Icon;
            _skillTween.enabled = true;
            _skillTween.PlayForward();
            _skillTween.ResetToBeginning();
            _skillTween.PlayForward();
        }
        else
        {
            _skillTween.PlayReverse();
        }
    }

    /// <summary>
    /// The monster turns by the total drag since the press times 0.1, so two 20 px moves give
    /// dragdelta.x 40 and rotateMonster(4). The camera orbits by only this event's delta over 300,
    /// about 0.067 degrees for 20 px.
    /// </summary>
    void OnRotateMonster(GameObject go, Vector2 delta)
    {
        if (null != monsterSelection)
        {
            _delta = delta;
            dragdelta += delta;
            monsterSelection.rotateMonster(dragdelta.x * 0.1f);
            OnRotateCamera();
            _ishold = true;
        }
    }

    /// <summary>
    /// On release the rotation is completed and the drag is cleared. Clearing _ishold lets MRUpdate
    /// start easing the camera back.
    /// </summary>
    void OnRotateMonster(GameObject go, bool ispress)
    {
        if(!ispress)
        {
            monsterSelection.rotateMonsterComplete();
            dragdelta = Vector2.zero;
            _ishold = false;
        }
        
    }
    //update camera rotation
    void OnRotateCamera()
    {
        // Skips the orbit while no drag has accumulated or there is no monster stand to orbit
        // around.
        if (null != monsterSelection && null != monsterSelection.MonsterStand && dragdelta != Vector2.zero)
        {
            cameraGO.transform.RotateAround(monsterSelection.MonsterStand.transform.position, Vector3.up, _delta.x / 300f);
        }
    }


    private Vector3 _cameraRotation;
    private bool _ishold ;
    /// <summary>
    /// Each frame while not held, the camera turns back by a tenth of its yaw offset from
    /// _cameraRotation, so it approaches the rest angle exponentially. With rest 0 and yaw 30, a
    /// becomes 3 and the yaw becomes 27. With yaw 350, a becomes 350 - 360 = -10, scaled to -1, and
    /// the camera turns +1 to 351.
    /// </summary>
    void OnRotateCameraComplete()
    {
        if (!_ishold)//放開
        {
            float a;
            Vector3 roteuler = cameraGO.transform.eulerAngles;
            // Offsets within 0.01 degrees are left alone, which ends the easing.
            if (Mathf.Abs(roteuler.y - _cameraRotation.y) > 0.01f)
            {
                a = cameraGO.transform.eulerAngles.y - _cameraRotation.y;
                if (a >= 180)
                {
                    a = a - 360;
                    a = Mathf.Lerp(0, a, 0.1f);
                }
                else
                {
                    a = Mathf.Lerp(0, a, 0.1f);
                }
                cameraGO.transform.RotateAround(monsterSelection.MonsterStand.transform.position, Vector3.up, -a);
            }
        }
    }

    public void UpdateMonsterLevelUpPoint()
    {
        ShowMosnterIsLevelUp();
    }


    /// <summary>
    /// Compares Level with RecordLevel for the browsed monster. When they differ, the color tween
    /// and particle play. When they are equal, the tween is reset and disabled and the particle
    /// hidden.
    /// </summary>
    void ShowMosnterIsLevelUp()
    {
        if (_spriteMonsterTweenColor != null)
        {
            int monsterID = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
            if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(monsterID).Level ==
                Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(monsterID).RecordLevel)
            {
                _spriteMonsterTweenColor.ResetToBeginning();
                _spriteMonsterTweenColor.enabled = false;
                _spriteMonsterParticle.gameObject.SetActive(false);
            }
            else
            {
                _spriteMonsterTweenColor.PlayForward();
                _spriteMonsterParticle.gameObject.SetActive(true);
                _spriteMonsterParticle.Play();
            }
        }
    }

    /// <summary>
    /// Ignored during a select action. The drag is added to the shared total, and the lineup moves
    /// by delta.x times dragparam, so 64 px at 320 DPI moves it 0.2 units.
    /// </summary>
    void OnChangeMonster(GameObject go, Vector2 delta)
    {
        if (monsterSelection.isActionSelect)
            return;

        dragdelta += delta;
        recordDragdealta = dragdelta;
        MRMonsterShow.instance.MoveSelf(delta.x * dragparam); 
    }

    void OnChangeMonster(GameObject go, bool ispress)
    {
        if (!ispress)
        {
			// Taps return here without snapping or resetting, which leaves the selection to
			// ClickChooseMonster.
			if(Mathf.Abs(recordDragdealta.x) < dragOffset)
			{
				return;
			}

            // Maps the lineup's x position to an index. x = -1.25 gives (2.5 + 1.25) × 0.8 = 3,
            // and x = 2.5 gives 0. The result is then clamped to 0..7.
            int pos = Mathf.RoundToInt((2.5f - MRMonsterShow.instance.transform.position.x) * 0.8f);
            pos = Mathf.Clamp(pos, 0, 7);
            changeMonster(pos);

            dragdelta = Vector2.zero;
            recordDragdealta = Vector2.zero;

            // Once the tutorial's AutoSelectMonster returns true, both handlers are removed, so
            // the change area no longer scrolls the lineup.
            if (mMRUITutorial != null && mMRUITutorial.AutoSelectMonster())
            {
                UIEventListener.Get(_changeMonster).onDrag = null;
                UIEventListener.Get(_changeMonster).onPress = null;
            }
        }
    }


    /// <summary>
    /// Like the back press, a first press while browsing another monster only snaps back to the
    /// selected monster. Otherwise the shop popup opens.
    /// </summary>
    void onButtonGearPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if (_selectMonsterIndex != Singleton<MRData>.Instance.UserProfile.SelectedCharacterId)
            {
                PageDots[_selectMonsterIndex].SetActive(false);
                PageDots[Singleton<MRData>.Instance.UserProfile.SelectedCharacterId].SetActive(true);

                _selectMonsterIndex = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId;
                Global.inSelectionMonster = _selectMonsterIndex;
                changeMonster(_selectMonsterIndex);
                return;
            }
            _uiManager.openPopUI(MRUIType.UIShop);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }


    /// <summary>
    /// The select sound plays before any check. A locked monster needs enough currency of the kind
    /// given by unlockType (0 normal, 1 special), otherwise it returns silently. Select makes the
    /// monster current, and LockCanTry clears its try count and makes it current. All three states
    /// then refresh the states and both boards.
    /// </summary>
    void onButtonSelectBuyClick(GameObject obj)
    {

        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);

        if (_selectMonsterIndex == -1) return;
        int monsterID = _selectMonsterIndex + Global.MONSTER_INDEX_START;
        MonsterInfo monsterInfo = MonsterInfoMgr.GetInstance().getInfoById(monsterID);
        MRMonsterProfile monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(monsterID);

        MonsterState state = monsterSelection.monsterStates[_selectMonsterIndex];

        MRMonsterSelection.MonsterUnlock priceInfo = MRMonsterSelection.GetPrice();
        switch (state)
        {
            case MonsterState.Lock:
                if ((priceInfo.unlockType == 0 && Singleton<MRData>.Instance.UserProfile.NormalCurrency < priceInfo.price) ||
                    (priceInfo.unlockType == 1 && Singleton<MRData>.Instance.UserProfile.SpecialCurrency < priceInfo.price))
                    return;

                Singleton<MRData>.Instance.UserProfile.UnLockMonster(_selectMonsterIndex);

                string modelName = null;
                // Uses the profile's MonsterModel as an index into ModelList when it is in range,
                // and otherwise falls back to the default Model name.
                if (monsterProfile != null && monsterInfo.ModelList.Length > monsterProfile.MonsterModel)
                    modelName = monsterInfo.ModelList[monsterProfile.MonsterModel];
                else
                    modelName = monsterInfo.Model;

                if (MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).activeSelf)
                {
                    MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).SetActive(false);
                    MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true).SetActive(true);
                }

                if (monsterProfile != null)
                {
                    MRMonsterShow.instance.UnlockEffect(_selectMonsterIndex, monsterInfo, monsterProfile);
                }

                mMRUICommon.RefreshUserInfo();
                break;
            case MonsterState.Select:
                Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
                break;
            case MonsterState.LockCanTry:
                Singleton<MRData>.Instance.UserProfile.CharacterProfile.MonsterTry[_selectMonsterIndex] = 0;
                Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
                break;
        }
        monsterSelection.updateMonsterStatesData();
        changeBoardInfo();
        monsterSelection.changeBoardInfo();
        
    }



    public void LockBreakEffect()
    {
        foreach (var particle in _lockBreakParticle)
        {
            particle.Play();
        }
    }


    /// <summary>
    /// Ignored while this screen is inactive, or between startSelectMonster and the mouth-open
    /// callback.
    /// </summary>
    void onButtonMonsterInfoPress(GameObject obj, bool pressed)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if (!_canShowMosnterInfo)
        {
            return;
        }

        if (pressCheck(obj, pressed))
        {
            onButtonMonsterInfoClick();
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);        
        }
    }


    void onButtonMonsterInfoClick(GameObject obj)
    {
        onButtonMonsterInfoClick();
    }


    /// <summary>
    /// Opens the info popup first. For Select the monster becomes current, while Selected returns
    /// before any refresh.
    /// </summary>
    void onButtonMonsterInfoClick()
    {
        MonsterState state = monsterSelection.monsterStates[_selectMonsterIndex];
        _uiManager.openPopUI(MRUIType.UIMonsterInfo);
        if (_selectMonsterIndex == -1) return;
        switch (state)
        {
            case MonsterState.Select:
                Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
                break;
            case MonsterState.Selected:
                return;
        }
        monsterSelection.updateMonsterStatesData();
        changeBoardInfo();
        monsterSelection.changeBoardInfo();
    }


    void OnRandomAnimationClick(GameObject obj)
    {
        if(null != monsterSelection.MonsterStand)
        {
            monsterSelection.MonsterStand.GetComponent<MRRandomAnimation>().PlayRandomAnimation();
        }
    }


    /// <summary>
    /// For LockCanTry, the try popup opens and its OK and cancel press handlers are reassigned on
    /// every call. States are refreshed after LockCanTry or Select, but not after Selected.
    /// </summary>
    public void selectOwnMonster()
    {
        MonsterState state = monsterSelection.monsterStates[_selectMonsterIndex];

        switch (state)
        {
            case MonsterState.LockCanTry:
                _uiManager.openPopUI(MRUIType.UITryMonster);
                MRUITryMonster script = (MRUITryMonster)_uiManager.UIs[Convert.ToInt32(MRUIType.UITryMonster)];

                if (script != null)
                {
                    UIEventListener.Get(script._okButton).onPress = onTryMonsterPress;
                    UIEventListener.Get(script._cancelButton).onPress = cancelTryMonsterPress;
                }
                    
                break;
            case MonsterState.Select:
                Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
                break;
            case MonsterState.Selected:
                return;
        }
        monsterSelection.updateMonsterStatesData();
    }


    /// <summary>
    /// Clears the try count, makes the monster current, closes the popup and refreshes both boards.
    /// </summary>
    void onTryMonsterPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {   
            Singleton<MRData>.Instance.UserProfile.CharacterProfile.MonsterTry[_selectMonsterIndex] = 0;
            Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
            _uiManager.hidePopUI(MRUIType.UITryMonster);
            monsterSelection.updateMonsterStatesData();
            changeBoardInfo();
            monsterSelection.changeBoardInfo();
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }


    void cancelTryMonsterPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UITryMonster);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);        
        }
    }


    /// <summary>
    /// Acts only when a monster is browsed and the mouth is closed, and only the Lock state does
    /// anything. Paid monsters and unlockType 2 open the info popup when unlockType_CN is 0 or 1. A
    /// free monster is unlocked and selected at once.
    /// </summary>
    void onBoardClick(GameObject obj)
    {
        if (_selectMonsterIndex == -1 || monsterSelection.MouthState != MouthState.Close) return;
        int monsterID = _selectMonsterIndex + Global.MONSTER_INDEX_START;
        MonsterInfo monsterInfo = MonsterInfoMgr.GetInstance().getInfoById(monsterID);
        MRMonsterProfile monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(monsterID);
        MonsterState state = monsterSelection.monsterStates[_selectMonsterIndex];

        MRMonsterSelection.MonsterUnlock priceInfo = MRMonsterSelection.GetPrice();

        switch (state)
        {
            case MonsterState.Lock:
                #region Get Mosnter code

                if (priceInfo.unlockType == 2 || priceInfo.price != 0)
                {
                    if (monsterInfo.unlockType_CN == 0 || monsterInfo.unlockType_CN == 1)
                    {
                        _uiManager.openPopUI(MRUIType.UIMonsterInfo);
                    }
                }
                else
                {
                    _uiManager.openTopUI(MRUIType.UIMonsterPurchased);
                    
                    Singleton<MRData>.Instance.UserProfile.UnLockMonster(_selectMonsterIndex);
                    #region culture code
                    string modelName = null;
                    if(monsterProfile != null && monsterInfo.ModelList.Length > monsterProfile.MonsterModel)
                        modelName = monsterInfo.ModelList[monsterProfile.MonsterModel];
                    else
                        modelName = monsterInfo.Model; 
                    
                    
                    // Every model lookup here is null-checked, so a stand without the _DESAT or
                    // full child is skipped.
                    if(MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true) != null && 
                        MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).activeSelf)
                    {
                        MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).SetActive(false);
                    }
                    
                    if(MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true) != null && 
                        !MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true).activeSelf)
                    {
                        MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true).SetActive(true);
                    }
                    #endregion
                    mMRUICommon.RefreshUserInfo();



                    Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
                    monsterSelection.updateMonsterStatesData();

                    changeBoardInfo();
                    monsterSelection.changeBoardInfo();


                    // The profile is fetched again after UnLockMonster and SetCurMonster, so
                    // UnlockEffect receives it as it stands after those calls.
                    monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(monsterID);
                    if (monsterProfile != null)
                    {
                        MRMonsterShow.instance.UnlockEffect(_selectMonsterIndex, monsterInfo, monsterProfile);
                    }

                    // Saves the equipped skill of the now-current monster as the selected ability,
                    // using the same minus-one mapping as changeMonster.
                    int eqskillID = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.EquipSkill - 1;
                    Singleton<MRData>.Instance.UserProfile.SelectedAbility = eqskillID;
                    Global.selectedAbility = eqskillID;
                    Singleton<MRData>.Instance.UserProfile.saveAbilityToStorage();
                }
                #endregion
                break;

            default :
                    break;
        }

        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
    }


    /// <summary>
    /// Refreshes the level-up sprite, recomputes all states, applies the state at
    /// _selectMonsterIndex to the labels and chain, and refreshes the currency display. The index
    /// must be valid here.
    /// </summary>
    public void changeBoardInfo()
    {
        UpdateMonsterLevelUpPoint();
        monsterSelection.updateMonsterStatesData();
        MonsterState state = monsterSelection.monsterStates[_selectMonsterIndex];

        updateMonsterState(state);
        mMRUICommon.RefreshUserInfo();

    }


    /// <summary>
    /// Hides the confirm dialog, then asks the profile whether there is enough currency, passing
    /// true for normal currency (unlockType 0). When there is not enough, only the sound plays.
    /// </summary>
    void buyMonsterConfirmPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MonsterInfo monsterInfo = MonsterInfoMgr.GetInstance().getInfoById(_selectMonsterIndex + Global.MONSTER_INDEX_START);

            MRMonsterProfile monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(_selectMonsterIndex + Global.MONSTER_INDEX_START);

            
            _uiManager.hideTopUI(MRUIType.UIConfirm);

            MRMonsterSelection.MonsterUnlock priceInfo = MRMonsterSelection.GetPrice();
            if (Singleton<MRData>.Instance.UserProfile.CheckHasEnoughCurrency(priceInfo.unlockType == 0, priceInfo.price, false, null))
            {
                // Opens the purchased popup with 1f and flashes the screen before the unlock is
                // written to the profile.
                _uiManager.openTopUI(MRUIType.UIMonsterPurchased, 1f);

                MRFadeInOut fadeInOut = MRFadeInOut.Instance;
                fadeInOut.Flash(0.33f, 1f, 0.66f, 0.1f);

                Singleton<MRData>.Instance.UserProfile.UnLockMonster(_selectMonsterIndex);

                string modelName = null;
                if(monsterProfile != null && monsterInfo.ModelList.Length > monsterProfile.MonsterModel)
                    modelName = monsterInfo.ModelList[monsterProfile.MonsterModel];
                else
                    modelName = monsterInfo.Model; 
                    
                    
               // The full model is activated only when a _DESAT child exists. Without one, nothing
               // on the stand is swapped.
               if(MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true) != null)
               {
                    if(MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).activeSelf)
                    {
                        MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).SetActive(false);
                    }
                    
                    MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true).SetActive(true);
               }

                mMRUICommon.RefreshUserInfo();

                foreach (var particle in _lockBreakParticle)
                {

                    particle.Play();
                }


                Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
                monsterSelection.updateMonsterStatesData();

                changeBoardInfo();
                monsterSelection.changeBoardInfo();


                monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(_selectMonsterIndex + Global.MONSTER_INDEX_START);
                if (monsterProfile != null)
                {
                    MRMonsterShow.instance.UnlockEffect(_selectMonsterIndex, monsterInfo, monsterProfile);
                }

                #region Mask sugu
                int eqskillID = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.EquipSkill - 1;
                Singleton<MRData>.Instance.UserProfile.SelectedAbility = eqskillID;
                Global.selectedAbility = eqskillID;
                Singleton<MRData>.Instance.UserProfile.saveAbilityToStorage();
                #endregion
            }

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    /// <summary>
    /// Runs the same unlock, model swap, select and refresh sequence as the free board unlock, with
    /// no currency check and no sound. It opens the purchased popup with 0.
    /// </summary>
    public void PurchaseMonsterEffect()
    {
        MonsterInfo monsterInfo = MonsterInfoMgr.GetInstance().getInfoById(_selectMonsterIndex + Global.MONSTER_INDEX_START);

        MRMonsterProfile monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(_selectMonsterIndex + Global.MONSTER_INDEX_START);


        _uiManager.openTopUI(MRUIType.UIMonsterPurchased, 0);

        Singleton<MRData>.Instance.UserProfile.UnLockMonster(_selectMonsterIndex);

        string modelName = null;
        if (monsterProfile != null && monsterInfo.ModelList.Length > monsterProfile.MonsterModel)
            modelName = monsterInfo.ModelList[monsterProfile.MonsterModel];
        else
            modelName = monsterInfo.Model;


        if (MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true) != null &&
            MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).activeSelf)
        {
            MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName + "_DESAT", true).SetActive(false);
        }

        if (MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true) != null &&
            !MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true).activeSelf)
        {
            MRHelper.FindInChildren(monsterSelection.MonsterStand, modelName, true).SetActive(true);
        }

        mMRUICommon.RefreshUserInfo();

        Singleton<MRData>.Instance.UserProfile.SetCurMonster(_selectMonsterIndex);
        monsterSelection.updateMonsterStatesData();

        changeBoardInfo();
        monsterSelection.changeBoardInfo();


        monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(_selectMonsterIndex + Global.MONSTER_INDEX_START);
        if (monsterProfile != null)
        {
            MRMonsterShow.instance.UnlockEffect(_selectMonsterIndex, monsterInfo, monsterProfile);
        }
    }

    void buyMonsterCancel(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hideTopUI(MRUIType.UIConfirm);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
        }
    }


    /// <summary>
    /// Called back by MRMonsterSelection after the mouth opens. It refreshes the board, plays the
    /// select particles when the monster is Selected, and re-enables the info button.
    /// </summary>
    void handleOpenMouthAnimationed()
    {
        changeBoardInfo();

        MonsterState state = monsterSelection.monsterStates[_selectMonsterIndex];
        switch (state)
        {
            case MonsterState.Selected:
                foreach (var particle in _selectparticle)
                {
                    particle.Play();
                }
                break;
        }
        _canShowMosnterInfo = true;
    }


    /// <summary>
    /// Index 0 hides the previous button, and index N-1 of N states hides the next button. With a
    /// single state the first branch wins, and only the next button shows.
    /// </summary>
    void updatePreNextButtonState()
    {
        if (_selectMonsterIndex == 0)
        {
            MRHelper.MRHideController(_buttonPreMonster);
            MRHelper.MRShowController(_buttonNextMonster);
        }
        else if (_selectMonsterIndex == monsterSelection.monsterStates.Length - 1)
        {
            MRHelper.MRShowController(_buttonPreMonster);
            MRHelper.MRHideController(_buttonNextMonster);
        }
        else
        {
            MRHelper.MRShowController(_buttonPreMonster);
            MRHelper.MRShowController(_buttonNextMonster);
        }
    }


    /// <summary>
    /// Hides the condition backgrounds, the arrows and GUI_A. updateMonsterState shows GUI_A again
    /// once the board refreshes. Also blocks the info button until the mouth-open callback.
    /// </summary>
    void startSelectMonster(int index)
    {
        MRHelper.MRHideController(_conditionBG1);
        MRHelper.MRHideController(_conditionBG2);
        MRHelper.MRHideController(_buttonPreMonster);
        MRHelper.MRHideController(_buttonNextMonster);
        MRHelper.MRHideController(_gui_a);

        Global.inSelectionMonster = index;

        #region Mask sugu
        int eqskillID = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.EquipSkill - 1;
        Singleton<MRData>.Instance.UserProfile.SelectedAbility = eqskillID;
        Global.selectedAbility = eqskillID;
        Singleton<MRData>.Instance.UserProfile.saveAbilityToStorage();
        #endregion
        MRMonsterShow.instance.RefreshMonsterPoisition();


        _canShowMosnterInfo = false;
    }

    /// <summary>
    /// Each state sets which of the coin, crystal, buy, select and try labels show, and whether the
    /// lock chain is visible. Condition backgrounds are shown only for Lock and hidden for Select.
    /// </summary>
    void updateMonsterState(MonsterState state)
    {
        MRHelper.MRShowController(_gui_a);
        switch (state)
        {
            case MonsterState.Select:
                MRHelper.MRHideController(_conditionBG1);
                MRHelper.MRHideController(_conditionBG2);
                MRHelper.MRHideController(_guiCoin);
                MRHelper.MRHideController(_guiCrystal);
                
                MRHelper.MRHideController(_buyLabel);
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRHideController(_tryLabel);
                MRHelper.MRShowController(_selectLabel);

                _chainLock.SetActive(false);
                break;
            case MonsterState.Lock:
                MRHelper.MRShowController(_conditionBG1);
                MRHelper.MRShowController(_conditionBG2);
                MRHelper.MRHideController(_guiCrystal);
                
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRHideController(_tryLabel);
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRShowController(_guiCoin);

                MRHelper.MRShowController(_buyLabel);
                _chainLock.SetActive(true);
                break;
            case MonsterState.LockCanNotTry:
                MRHelper.MRShowController(_guiCrystal);
               
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRHideController(_tryLabel);
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRHideController(_guiCoin);
                MRHelper.MRShowController(_buyLabel);
                _chainLock.SetActive(true);
                break;
            case MonsterState.LockCanTry:
                MRHelper.MRHideController(_guiCrystal);
               
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRShowController(_tryLabel);
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRHideController(_guiCoin);
                MRHelper.MRHideController(_buyLabel);
                _chainLock.SetActive(false);
                break;
            case MonsterState.Selected:
                MRHelper.MRHideController(_guiCrystal);
               
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRHideController(_tryLabel);
                MRHelper.MRHideController(_selectLabel);
                MRHelper.MRHideController(_guiCoin);
                MRHelper.MRHideController(_buyLabel);
                _chainLock.SetActive(false);
                break;
        }
    }


    void CheckOwnMonsterChange()
    {
		if (Global.IsOwnHelpMonsterChange)
		{
			Global.IsOwnHelpMonsterChange = false;
		}
    }


    /// <summary>
    /// Every frame this eases the camera, checks the P key, and in Chinese handles tap selection of
    /// a monster.
    /// </summary>
    public override void MRUpdate()
    {
        base.MRUpdate();

        OnRotateCameraComplete();

        PurchaseMonsterTest();
        if (Global.language == LanguageENUM.CHINESE)
        {
            ClickChooseMonster();
        }
    }

    /// <summary>
    /// Pressing P opens the purchased popup directly, with no unlock and no profile change.
    /// </summary>
    void PurchaseMonsterTest()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {       
            _uiManager.openTopUI(MRUIType.UIMonsterPurchased);

        }
    }
}
