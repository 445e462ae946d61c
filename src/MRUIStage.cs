/*
 * Drives the chapter menu screen. It builds one button for each visible chapter, keeps badge
 * counts on the daily event, mission, challenge and friend buttons, and moves the UI and
 * background cameras with iTween when the player leaves. MRStart must run first: it finds the
 * child objects, registers the press handlers and caches the colliders that the enable and disable
 * passes toggle. MREnter resets the levels panel, re-enables input, recomputes chapter unlocks and
 * contents, and refreshes the badges. Each way out sets globals for the next screen. Most of them
 * then tween the cameras and deactivate this object in a completion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALVINEX;

public class MRUIStage : MRUINormalBase
{
	/// <summary>
	/// Amount subtracted from the background camera's y position in onNextButtonPress.
	/// </summary>
	public float _camMoveDown = 15;

	/// <summary>
	/// ResetUIOrder uses this unchanged value, 2 - 1 = 1 width, which matches the slot MRStart
	/// computes.
	/// </summary>
	private int _uiOrderPre = 2; //for reset

	/// <summary>
	/// Screen slot index. MRStart decrements it to 1, and EnterLevels sends the UI camera to slot
	/// _uiOrder + 1.
	/// </summary>
	private int _uiOrder = 2;

	private Camera _camera;

	private CameraAspect _cameraAspect;

	private const float SwitchMenuTime = 0.6f;
	
	private const float RecenterTime = 0.2f;

    private const float SharkOffset = 10;

	public Material NormalMaterial;
	
	public Material GrayMaterial;
	
	private GameObject _levelsPanel;

	private GameObject _buttonBackToLogo;

	private GameObject _buttonNext;
	
	private GameObject _buttonFriend;

	private GameObject _buttonNotification;

	private int today;
	
	/// <summary>
	/// Filled by MRStart in dictionary order with visible chapters only. UnlockChapterByStar
	/// depends on this order to pass each chapter its predecessor.
	/// </summary>
	private MRChapterSelectButton[] _chapterSelectButtons;
	
	private MRLevelMenu _currentMenu;
	public MRChapterSelectButton[] ChapterSelectButtons
	{
		get{
			return _chapterSelectButtons;
		}
	}
	
	/// <summary>
	/// Holds the previous value of _currentMenu. SwitchMenu uses a change from None to a real menu
	/// to detect the first open.
	/// </summary>
	private MRLevelMenu _oldMenu;


	public MRUICommonMenu _uiCommonMenu;
	//dailyevent&mission
	private GameObject _dailyEventButton;	

	private GameObject _dailyRewardsNotification;

	private GameObject _dailyMissionButton;
	
	private GameObject _missionNotification;
	
	private UILabel _missionRewardNum;

	private GameObject _challengeNotification;

	private UILabel _challengeRewardNum;

	private GameObject _giftNotification;

	private UILabel _giftRewardNum;

	private GameObject _specialModeButton;

	GameObject _backgroundCamera;
	
	GameObject _camPos_00;
	
	GameObject _camPos_01;
	
	GameObject _camPos_02;

	/// <summary>
	/// Every collider under this object when MRStart runs, cached so that enableAll and
	/// disableAllExcept can switch input on and off. Colliders added later are not included.
	/// </summary>
	private Collider[] _deactivatedComponents;

	public override void MRStart()
	{
		base.MRStart();
		// Moves from slot 2 to slot 1 before positioning. A second call to MRStart would shift it
		// again.
		_uiOrder--;

		_camera = _uiManager.gameObject.GetComponentInChildren<Camera>();

		_cameraAspect = _camera.GetComponent<CameraAspect>();

		_backgroundCamera = _uiManager.bgCamera;
		
		_camPos_00 = MRSceneObj.Instance.Find("CamPos_00");
		
		_camPos_01 = MRSceneObj.Instance.Find("CamPos_01");
		
		_camPos_02 = MRSceneObj.Instance.Find("CamPos_02");
		
		// With _uiOrder at 1, this puts the screen at x = MRUILogo._width, one screen to the right
		// of the logo.
		this.gameObject.transform.localPosition = new Vector3(MRUILogo._width * _uiOrder, 0, 0);

		//init normal menu
		_uiCommonMenu = (MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)];
		
		_levelsPanel = MRHelper.FindInChildren(this.gameObject, "Levels", false);
		
		_buttonBackToLogo = MRHelper.FindInChildren(gameObject, "buttonBackToLogo", false);
		
		_buttonNext = MRHelper.FindInChildren(gameObject, "buttonNext", false);

		_buttonFriend = MRHelper.FindInChildren(gameObject, "buttonFriends", false);

		// The press target is the Gui child of Notification, not the Notification object itself.
		_buttonNotification =MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "Notification", false), "Gui", false);
		
		UIEventListener.Get(this._buttonBackToLogo).onPress = new UIEventListener.BoolDelegate(HandlerBackEvent);
		
		UIEventListener.Get(this._buttonNext).onPress = new UIEventListener.BoolDelegate(onNextButtonPress);

		// The friend and notification buttons are optional. When either is absent, no handler is
		// registered for it.
		if(_buttonFriend != null)
			UIEventListener.Get(this._buttonFriend).onPress =  new UIEventListener.BoolDelegate(ButtonGameFriendPress);

		if(_buttonNotification != null)
			UIEventListener.Get(_buttonNotification).onPress =  new UIEventListener.BoolDelegate(ButtonNotificationPress);

		CampaignInfoMgr campaignInfo = CampaignInfoMgr.GetInstance();
		
		int numChapter = 0;

		// The first pass only counts visible chapters so the array is sized exactly. The second
		// pass uses the same filter, so the index never exceeds the count.
		foreach(ChapterInfo chapter in campaignInfo.Chapters.Values)
		{
            if(chapter.Visible)
			{
				numChapter ++;
			}
		}

		this._chapterSelectButtons = new MRChapterSelectButton[numChapter];
		
		Transform chapterGridPanel = MRHelper.FindInChildren(this._levelsPanel, "UIGrid", false).transform;

		int current_order = 0;

		foreach(KeyValuePair<int, ChapterInfo> pair in campaignInfo.Chapters)
		{
			ChapterInfo chapter = pair.Value;
            if(chapter.Visible)
			{
				// Materials and the UI manager are assigned before the button's own MRStart runs.
				MRChapterSelectButton mrButton = new MRChapterSelectButton(chapter,chapterGridPanel);

				mrButton.NormalMaterial = NormalMaterial;
				
				mrButton.GrayMaterial = GrayMaterial;

				mrButton.SetUIManager(_uiManager);

                this._chapterSelectButtons[current_order] = mrButton;

                mrButton.MRStart(this);

                current_order++;
			}
		}
		
		// Both start as None, so the first SwitchMenu call from MREnter takes the first-open
		// branch.
		this._currentMenu = MRLevelMenu.None;

		this._oldMenu = MRLevelMenu.None;
		
		//daily menu
		this._dailyEventButton = MRHelper.FindInChildren(gameObject, "Gui_DailyEvent", false);
		
		_dailyRewardsNotification = MRHelper.FindInChildren(_dailyEventButton, "GUI_Add", true);
		
		_dailyMissionButton = MRHelper.FindInChildren(gameObject, "Gui_Mission", false);
		
		_missionNotification = MRHelper.FindInChildren(_dailyMissionButton, "GUI_Add", true);
		
		this._missionRewardNum = MRHelper.FindInChildren(this._missionNotification, "Label_Add", true).GetComponent<UILabel>();

		this._specialModeButton = MRHelper.FindInChildren(this.gameObject, "Gui_SpecialMode", false);

		this._challengeNotification = MRHelper.FindInChildren(this._specialModeButton, "GUI_Add", true);

		this._challengeRewardNum = MRHelper.FindInChildren(this._specialModeButton, "Label_Add", true).GetComponent<UILabel>();

		// The gift badge is searched for under _buttonFriend, and its label is fetched only when
		// the badge was found.
		this._giftNotification = MRHelper.FindInChildren(this._buttonFriend, "GUI_Add", true);
        
		if(this._giftNotification != null)
			this._giftRewardNum = MRHelper.FindInChildren(this._buttonFriend, "Label_Add", true).GetComponent<UILabel>();
		
		UIEventListener.Get(this._dailyEventButton).onPress = new UIEventListener.BoolDelegate(buttonDailyEventPress);
		
		UIEventListener.Get(this._dailyMissionButton).onPress = new UIEventListener.BoolDelegate(buttonDailyMissionPress);

		UIEventListener.Get(this._specialModeButton).onPress = new UIEventListener.BoolDelegate(buttonSpecialModePress);
        
        // Collected after the chapter buttons are built under the grid, so their colliders are
        // included.
        this._deactivatedComponents = this.gameObject.GetComponentsInChildren<Collider>();

		// If the game was set to start on this screen, switch to it immediately.
		if (Global.startType == MRUIType.UIStage)
		{
			_uiManager.changeUI(MRUIType.UIStage, 0);
		}
    }

	/// <summary>
	/// MREnter calls this after UnlockChapterByStar, so the buttons are refreshed with the new
	/// unlock state.
	/// </summary>
	public void InitAllContent()
	{
		for (int i = 0; i < this._chapterSelectButtons.Length; i++)
		{
			this._chapterSelectButtons[i].InitContents();
		}
	}
	
	/// <summary>
	/// Returns the first button, in array order, whose chapter the profile reports as first
	/// unlocked, or null when there is none.
	/// </summary>
	public MRChapterSelectButton CheckIfUnlockNewChapter()
	{
		for (int i = 0; i < this._chapterSelectButtons.Length; i++)
		{
			if(Singleton<MRData>.Instance.UserProfile.IsChapterFirstUnlock(this._chapterSelectButtons[i].Chapter))
			{
				return this._chapterSelectButtons[i];
			}
        }
		return null;
	}
	
	/// <summary>
	/// Shows the mission badge with the number of completed missions, and hides it when that number
	/// is zero.
	/// </summary>
	public void updateNotification(MRUIDailyMission mission) 
	{
		int missionCompleteNum = mission.getMissionCompleteNum();

		if(missionCompleteNum > 0)
		{
			MRHelper.MRShowController(this._missionNotification);
			
			_missionRewardNum.text = missionCompleteNum.ToString();
		}
		else{
			MRHelper.MRHideController(this._missionNotification);
		}
	}

	/// <summary>
	/// Counts each challenge that is new or whose completeNum has reached its target _num. For
	/// example, completeNum 3 with _num 3 counts. The badge shows only after the tutorial is
	/// finished.
	/// </summary>
	public void updateChallengeNotification()
	{
		int completeChallengeNum = 0;

		foreach(MRChallengeProfile cp in Singleton<MRData>.Instance.UserProfile.ChallengeProfiles)
		{
			if(cp.isNew || cp.completeNum >= ChallengeInfoMgr.GetInstance().GetChallengeInfoById(cp.xmlId)._num)
			{
				completeChallengeNum ++;
            }
		}
		if(completeChallengeNum > 0 && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress==MRTutorialProgress.Finished)
		{
			MRHelper.MRShowController(this._challengeNotification);
			
			this._challengeRewardNum.text = completeChallengeNum.ToString();
		}
		else{
			MRHelper.MRHideController(this._challengeNotification);
		}
	}

	/// <summary>
	/// Whether the badge shows depends only on CheckNeedDailyEventReward.
	/// </summary>
	public void updateDailyRewardsNotification(bool isGetReward)
	{
		if (Singleton<MRData>.Instance.UserProfile.CheckNeedDailyEventReward())
		{
			MRHelper.MRShowController(this._dailyRewardsNotification);
		}
		else
		{
			MRHelper.MRHideController(this._dailyRewardsNotification);
		}
		
	}

    /// <summary>
    /// Acts only for the Chinese language setting. The badge shows pending gifts plus friend
    /// requests, with a null list counted as zero. For example, 2 gifts and 1 request show 3.
    /// </summary>
    public void UpdateFriendGiftNotification()
    {
        if (Global.language == LanguageENUM.CHINESE)
        {
            //update friend gift
            if ((Singleton<MRData>.Instance.UserProfile.FriendGifts != null && Singleton<MRData>.Instance.UserProfile.FriendGifts.Count > 0) ||
                (Singleton<MRData>.Instance.UserProfile.FriendsRequest != null && Singleton<MRData>.Instance.UserProfile.FriendsRequest.Count > 0))
            {
                MRHelper.MRShowController(this._giftNotification);

                int count = 0;
                if (Singleton<MRData>.Instance.UserProfile.FriendGifts != null)
                {
                    count+= Singleton<MRData>.Instance.UserProfile.FriendGifts.Count;
                }

                if (Singleton<MRData>.Instance.UserProfile.FriendsRequest != null)
                {
                    count += Singleton<MRData>.Instance.UserProfile.FriendsRequest.Count;
                }
                if (this._giftRewardNum != null)
                    this._giftRewardNum.text = count.ToString();
            }
            else
            {
                MRHelper.MRHideController(this._giftNotification);
            }
        }
    }


	/// <summary>
	/// Runs only when logged in. It loads the daily event profile from storage if it is missing,
	/// then opens the daily event popup with a 0.8 argument if a reward is due.
	/// </summary>
	private void ShowDailyRewardAuto()
	{
		if (Singleton<CALVINEX.GameManager>.Instance.IsLogin)
		{	
			if(Singleton<MRData>.Instance.UserProfile.DailyEventProfile==null)
			{				
				Singleton<MRData>.Instance.UserProfile.loadDailyEventProfilesFromStorage();
			}

			 if (Singleton<MRData>.Instance.UserProfile.CheckNeedDailyEventReward())
            {
				MRDailyEventProfile dep = Singleton<MRData>.Instance.UserProfile.DailyEventProfile;
				
				DailyEventInfo info = DailyEventInfoMgr.GetInstance().getInfoById(dep.count % (DailyEventInfoMgr.MaxCount + 1));

				_uiManager.openPopUI(MRUIType.UIDailyEvent, 0.8f);
            }
		}
	}
	
	/// <summary>
	/// The daily event popup needs a login; without one, the login confirmation popup opens
	/// instead. The sound plays whether or not pressCheck accepts the event.
	/// </summary>
	private void buttonDailyEventPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
			if (Singleton<CALVINEX.GameManager>.Instance.IsLogin)
			{
				if(Singleton<MRData>.Instance.UserProfile.DailyEventProfile==null)
				{				
					Singleton<MRData>.Instance.UserProfile.loadDailyEventProfilesFromStorage();
				}
				_uiManager.openPopUI(MRUIType.UIDailyEvent, 0.1f);
			}
			else
			{
				_uiManager.openPopUI(MRUIType.UIConfirmLogin, 0);
			}
		}
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
	
	private void buttonDailyMissionPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
			_uiManager.openPopUI(MRUIType.UIDailyMission, 0.1f);
		}
		
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}

	private void buttonSpecialModePress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
			_uiManager.openPopUI(MRUIType.UIDailyChallenge, 0.1f);
		}
		
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
	
	/// <summary>
	/// When set to true, the next MREnter resets the daily mission and challenge screens once and
	/// then clears the flag.
	/// </summary>
	private bool isFirstEnter;
	public bool IsFirstEnter{
		set{
			isFirstEnter = value;
		}
	}
	
	/// <summary>
	/// Setting Global.startType to UIStage makes a later MRStart switch straight to this screen.
	/// Colliders are re-enabled before the chapters are unlocked and refreshed.
	/// </summary>
	public override void MREnter()
	{
		base.MREnter();
		
		Global.startType = MRUIType.UIStage;
		
		this.SwitchMenu(MRLevelMenu.Race);
		
		this.enableAll();
		
		this.UnlockChapterByStar();

        this.InitAllContent();

		//play BGM
		MRAudioManager.Instance.playMusic(MusicType.Music_MainTitle, _uiManager.menuCamera);

        if (Global.language == LanguageENUM.CHINESE)
        {
            if(Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress==MRTutorialProgress.Finished)
            {
                this.ShowDailyRewardAuto();
            }
        }

		if(this._uiCommonMenu!=null)
		{	
			this._uiCommonMenu.SetUserData();

			this._uiCommonMenu.RefreshUserInfo();
		}

        if(this.isFirstEnter)
		{
            isFirstEnter = false;
            this.ResetStageShow();
        }

        UpdateFriendGiftNotification();
	}

    /// <summary>
    /// The UI slots for daily mission and daily challenge are cast to those classes, so they must
    /// hold them.
    /// </summary>
    public void ResetStageShow()
    {

        ((MRUIDailyMission)_uiManager.UIs[Convert.ToInt32(MRUIType.UIDailyMission)]).ResetDailyMission();
        ((MRUIDailyChallenge)_uiManager.UIs[Convert.ToInt32(MRUIType.UIDailyChallenge)]).ResetDailyChallenge();
    }

    private void ShakeStageUI()
    {
        iTween.ShakePosition(this.gameObject, iTween.Hash("y", 0.5f, "islocal", true, "time", 0.1f));
    }

	/// <summary>
	/// Walks the chapters in order, passing each button the previous chapter and the running star
	/// total. Each button returns the updated total for the next one, and the first chapter
	/// receives null.
	/// </summary>
	private void UnlockChapterByStar()
	{
		ChapterInfo lastChapter = null;
		
		int totalStars = 0;
		
		for (int i = 0; i < this._chapterSelectButtons.Length; i++)
		{
			totalStars = this._chapterSelectButtons[i].UnlockChapterByStar(lastChapter, totalStars);
			
			lastChapter = this._chapterSelectButtons[i].Chapter;
        }
	}

	//to stage selection
	private void onNextButtonPress(GameObject obj, bool pressed)
	{
		// Clears the chapter, records the current UI as startType and blocks UI events. It then
		// drops the background camera, slides the UI camera, and on a zero-delay timer starts the
		// fade and loads MonsterSelection2 in the onFadeIn callback.
		if(pressCheck(obj, pressed))
		{
			Global.selectedChapter = null;
			
			Global.startType = _uiManager.getCurrentUIType();
			
			UIManager.Instance.UIEventListenerCheck = true;

            iTween.MoveTo(_backgroundCamera,
                          iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f,
                                      "position", new Vector3(_backgroundCamera.transform.position.x, _backgroundCamera.transform.position.y - _camMoveDown, _backgroundCamera.transform.position.z)));

            // Keeps the local x and moves y to 300 - MRUILogo._width. MoveUIComplete runs when the
            // tween arrives.
            iTween.MoveTo(_camera.gameObject,
                          iTween.Hash("easeType", iTween.EaseType.easeInOutQuart,
                                      "time", 1f, "position", new Vector3(_camera.gameObject.transform.localPosition.x, - MRUILogo._width + 300, 0.00f),
                                       "islocal", true, "oncomplete", "MoveUIComplete",
                                      "oncompletetarget", this.gameObject));
            _uiCommonMenu.ChangeParent(false);
            MRTimerEvent.SetTimer(this, 0, () =>
            {
                MRFadeInOut fadeInOut = MRFadeInOut.Instance;

                fadeInOut.FadeIn();
                fadeInOut.onFadeIn = () =>
                {
                    // Character shaders are warmed up before the scene named in Global.loadName is
                    // loaded.
                    Global.loadName = "MonsterSelection2";
					
					MRHelper.warmUpAllCharacterShader();
					
					Application.LoadLevel(Global.loadName);
                };
            });
		}
		
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}

    /// <summary>
    /// The friend popup needs a login. Unlike the daily buttons, this handler plays the sound only
    /// when pressCheck accepts the press.
    /// </summary>
    private void ButtonGameFriendPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
            if (Singleton<CALVINEX.GameManager>.Instance.IsLogin)
            {
                _uiManager.openPopUI(MRUIType.UIGameFriend, 0.1f);
            }
            else
            {
                _uiManager.openPopUI(MRUIType.UIConfirmLogin, 0);
            }
			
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

	/// <summary>
	/// Completion callback for the camera tweens. It re-enables UI event handling and deactivates
	/// both the common menu and this screen.
	/// </summary>
	private void MoveUIComplete()
	{
		UIManager.Instance.UIEventListenerCheck = false;
		{
			_uiManager.getUIByType(MRUIType.UICommonMenu).gameObject.SetActive(false);
		}
		
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Restores the position MRStart gives the screen, here 2 - 1 = 1 logo width.
	/// </summary>
	public void ResetUIOrder()
	{
		this.gameObject.transform.localPosition = new Vector3(MRUILogo._width * (_uiOrderPre - 1), 0, 0);
	}

    /// <summary>
    /// Goes back to the logo: the background camera tweens to CamPos_00, the UI camera to its local
    /// origin, and SwitchMenu(None) resets the levels panel. Unlike BackToLogo, it leaves
    /// Global.startType unchanged.
    /// </summary>
    public void HandlerBackEvent(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
			_uiManager.changeUI(MRUIType.UILogo, 0);
			_uiManager.UIEventListenerCheck = true;
			
			iTween.MoveTo(_backgroundCamera,
			              iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f,
			            		  "position", _camPos_00.transform.position));

			iTween.MoveTo(_camera.gameObject,
			              iTween.Hash("easeType", iTween.EaseType.easeInOutQuart,
			            		  "time", 1f, "position", new Vector3(0, 0, 0),
			            		  "islocal", true, "oncomplete", "MoveUIComplete",
			            		  "oncompletetarget", this.gameObject));

			HandleButtonsOnLeave();
			_uiCommonMenu.ChangeParent(false);
		}
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.menuCamera);
	}
	
	/// <summary>
	/// Same transition as HandlerBackEvent, but with no press check and no sound, and it also sets
	/// Global.startType to UILogo.
	/// </summary>
	public void BackToLogo()
	{
		Global.startType = MRUIType.UILogo;
		_uiManager.changeUI(MRUIType.UILogo, 0);
		_uiManager.UIEventListenerCheck = true;
		
		iTween.MoveTo(_backgroundCamera,
		              iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f,
		            		  "position", _camPos_00.transform.position));
		
		iTween.MoveTo(_camera.gameObject,
		              iTween.Hash("easeType", iTween.EaseType.easeInOutQuart,
		            		  "time", 1f, "position", new Vector3(0, 0, 0),
		            		  "islocal", true, "oncomplete", "MoveUIComplete",
		            		  "oncompletetarget", this.gameObject));
		
		HandleButtonsOnLeave();
		_uiCommonMenu.ChangeParent(false);
	}

	#region change levels menu
	/// <summary>
	/// The first switch from None to a real menu resets the panel position, the clip centre and the
	/// clip offset, then shows the panel. Later switches repeat the reset only when going back to
	/// None. Both paths play the menu sound.
	/// </summary>
	private void SwitchMenu(MRLevelMenu currentMenu)
	{
		this._oldMenu = this._currentMenu;
		
		this._currentMenu = currentMenu;

		Vector4 srcRegion = new Vector4();

		if (_currentMenu != MRLevelMenu.None && _oldMenu == MRLevelMenu.None)
		{
			_levelsPanel.transform.localPosition = Vector3.zero;
			srcRegion = _levelsPanel.GetComponent<UIPanel>().baseClipRegion;
			// Only the NGUI clip centre is zeroed; the clip size in z and w is kept.
			srcRegion.x = 0;
			srcRegion.y = 0;
			_levelsPanel.GetComponent<UIPanel>().baseClipRegion = srcRegion;
			_levelsPanel.GetComponent<UIPanel>().clipOffset = Vector2.zero;
			
			MRHelper.MRShowController(this._levelsPanel);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Menu, _uiManager.menuCamera);

			return;
		}
		
		switch (_currentMenu)
		{
		case MRLevelMenu.None:
			_levelsPanel.transform.localPosition = Vector3.zero;
			srcRegion = _levelsPanel.GetComponent<UIPanel>().baseClipRegion;
			srcRegion.x = 0;
			srcRegion.y = 0;
			_levelsPanel.GetComponent<UIPanel>().baseClipRegion = srcRegion;
			_levelsPanel.GetComponent<UIPanel>().clipOffset = Vector2.zero;
			break;
		}
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Menu, _uiManager.menuCamera);
    }
	#endregion
	

	private void HandleButtonsOnLeave()
	{
		SwitchMenu(MRLevelMenu.None);
	}

	/// <summary>
	/// Stores the chosen chapter and hands over to stage selection. It stops that screen's energy
	/// spawning during the move and slides the UI camera to slot _uiOrder + 1, which is 2 widths.
	/// All colliders are disabled until OnCompleteMoveScreen runs.
	/// </summary>
	public void EnterLevels(MRChapterSelectButton chapterButton)
	{
		Global.selectedChapter = chapterButton.Chapter;
		
		_uiManager.changeUI(MRUIType.UIStageSlection, 0);
		_uiManager.UIEventListenerCheck = true;
		
		iTween.MoveTo(_backgroundCamera,
		              iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f,
		            		  "position", _camPos_02.transform.position));

		((MRUIStageSelection)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStageSlection)]).StopEnergySpawn();

		iTween.MoveTo (_camera.gameObject,
		               iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f,
		            		   "position", new Vector3((_uiOrder + 1)* MRUILogo._width, 0, 0), "islocal", true,
		            		   "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
		
		HandleButtonsOnLeave();

		disableAllExcept(null);
	}

	private void OnCompleteMoveScreen()
	{
		_uiManager.UIEventListenerCheck = false;
		
		// The coroutine runs on the GameManager, so it keeps going after this object is
		// deactivated on the next line.
		Singleton<CALVINEX.GameManager>.Instance.StartCoroutine(((MRUIStageSelection)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStageSlection)]).StartEnergySpawn());
		
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Enables colliders on obj and disables every other cached collider. With null, all of them
	/// are disabled.
	/// </summary>
	private void disableAllExcept(GameObject obj)
	{
		foreach (Component comp in _deactivatedComponents)
		{
			if (comp.gameObject != obj)
			{
				((Collider)comp).enabled = false;
			}
			else
			{
				((Collider)comp).enabled = true;
				
			}
			
		}
	}
	
	private void enableAll()
	{
		foreach (Component comp in _deactivatedComponents)
		{
			((Collider)comp).enabled = true;
			
		}
	}

	/// <summary>
	/// The _leaving flag makes repeated calls start only one transition. It picks chapter 0 and
	/// that chapter's level at index 2, and forces the fade alpha to 1. In onFadeIn it resolves the
	/// track, stores its scene in Global.loadName and loads LoadingMachine.
	/// </summary>
	public void EnterSpecialMode()
	{
		if(_leaving) return;
		_leaving = true;

		Global.selectedChapter = CampaignInfoMgr.GetInstance().GetChapterById(0);
		Global.selectedLevel = Global.selectedChapter.Levels[2];

		MRFadeInOut fadeInOut = MRFadeInOut.Instance;
		fadeInOut._alphaFadeValue = 1f;
		fadeInOut.FadeIn();

		fadeInOut.onFadeIn = () =>
		{
			Global.Track = TrackInfoMgr.GetInstance().GetTrackById(Global.selectedLevel.Track);
			Global.loadName = Global.Track.Scene;
			Global.loadName = TrackInfoMgr.GetInstance().GetTrackById(Global.selectedLevel.Track).Scene;
            Application.LoadLevel("LoadingMachine");
        };
	}
}
