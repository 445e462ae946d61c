/*
 * Runs a popup panel that shows the stored player's nickname, id number, last server sync time and
 * picture. It lets the player pull user data from the server, push local data up, close the panel
 * or log out. MRStart wires the button listeners and subscribes to relogin and network-result
 * events. Network replies arrive through HandlerGetUserData and HandlerUpdateUserData, which act
 * only while this panel is the active UI, and end the pending state through SetProcessState.
 * BackToLogo logs out, restores the default picture, then resets or leaves the current scene
 * depending on its name.
 */
using UnityEngine;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;

public class MRUIUserInfo : MRUIPopBase
{	
	private Camera _camera;
	
	//Popup UI Info
	private GameObject UserInfo;
	public GameObject CloseButton;
	public GameObject UpdateButton;
	public GameObject LocalButton;
	public GameObject LogButton;
	public UITexture UserPicture;
	private Texture _defaultTexture;
	private UILabel UserName;
	public UILabel  MonsterName;
	public UILabel ServerInfo;
	public GameObject InProcess;
	public GameObject ProcessSuccess;
	public GameObject ProcessFail;

	/// <summary>
	/// Colliders of the panel's buttons, all disabled together while a request is pending so no
	/// second request can start before the reply. The list is filled in MRStart, so SetProcessState
	/// called before MRStart toggles nothing.
	/// </summary>
	private List<BoxCollider> buttonColliders = new List<BoxCollider>();

    /// <summary>
    /// Prefixes for the player level label and the favourite monster level labels on Page1.
    /// </summary>
    private const string LevelString = "Level ";
    private const string LvlString = "Lvl ";
    private GameObject wPage1 = null;

    private UITexture wUserPicture = null;
    private UILabel wNameLabel = null;
    private UILabel wStarAmountLabel = null;
    private UILabel wStarTotalLabel = null;
    private UILabel wPlayerLevelLabel = null;
    private UISlider wPlayerExpSlider = null;
    private UILabel wExpAmountLabel = null;
    private UILabel wExpNextLevelLabel = null;
    private UILabel tipLabel = null;
    private UILabel wTotalScoreLabel = null;
    private UILabel wGlobalRankLabel = null;
    private UILabel wRallyLevelLabel = null;
    private UILabel wRallyScoreLabel = null;
    private UILabel wRallyRankLabel = null;
    private GameObject wButtonLogObj = null;

    /// <summary>
    /// Widgets of one favourite-monster slot on Page1: the slot object, its sprite and its level
    /// label.
    /// </summary>
    public class FavoriteMonsterInfo
    {
        public GameObject MonsterObj = null;
        public UISprite MonsterSprite = null;
        public UILabel MonsterLevel = null;
    }

    /// <summary>
    /// Filled by InitWInfo in slot order; slots whose object is not found are skipped, so a list
    /// index need not match the number in the object name.
    /// </summary>
    private List<FavoriteMonsterInfo> wFMInfos = new List<FavoriteMonsterInfo>();

    public override void MRStart()
	{
		_camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
		
		//Popup UI Info
		UserInfo = MRHelper.FindInChildren(gameObject,"UserInfo",false);
		// UserInfo is dereferenced directly here, while the listener and collider steps below
		// check it for null first.
		UserName = MRHelper.FindInChildren(UserInfo,"Name",false).GetComponent<UILabel>();
		// Assigning onPress replaces any earlier handler on that object rather than adding to it.
		UIEventListener.Get(CloseButton).onPress = ButtonClosePress;
        // The description label is optional; tipLabel stays null without it, and MREnter checks
        // for that before showing or hiding it.
        GameObject descriptionLabelObj = MRHelper.FindInChildren(gameObject, "Label_Description", false);
        if (descriptionLabelObj != null)
        {
            tipLabel = descriptionLabelObj.GetComponent<UILabel>();
        }
		UIEventListener.Get(UpdateButton).onPress = ButtonUpdatePress;
		UIEventListener.Get(LocalButton).onPress = ButtonLocalPress;
		UIEventListener.Get(LogButton).onPress = ButtonLogPress;
		if (UserInfo != null)
		{
			UIEventListener.Get(UserInfo).onPress = ButtonInfoPress;
		}
		buttonColliders.Add(CloseButton.GetComponent<BoxCollider>());
		buttonColliders.Add(UpdateButton.GetComponent<BoxCollider>());
		buttonColliders.Add(LocalButton.GetComponent<BoxCollider>());
		if (UserInfo != null)
		{
			buttonColliders.Add(UserInfo.GetComponent<BoxCollider>());
		}
		buttonColliders.Add(LogButton.GetComponent<BoxCollider>());

        // Log-out button is hidden in the MonsterSelection2 scene.
        if (Application.loadedLevelName == "MonsterSelection2")
        {
            LogButton.SetActive(false);
        }


		// Picture can come from the inspector; otherwise it is looked up under the child named
		// "Picture".
		if (UserPicture == null)
		{
			UserPicture = MRHelper.FindInChildren(gameObject,"Picture",false).GetComponent<UITexture>();
		}


		if (UserPicture != null)
		{
			// Keeps the picture's starting texture as the fallback restored by SetDefaultProfile,
			// SetStartUserInfo and BackToLogo.
			_defaultTexture = UserPicture.mainTexture;
		}


		// Subscriptions made here are removed in OnDestroy.
		base.MRStart ();
		RegiestEvent ();
    }

    /// <summary>
    /// Caches the Page1 widgets; if Page1 is not found every w-field stays null. It ends by
    /// replacing _defaultTexture with the Page1 picture's texture.
    /// </summary>
    private void InitWInfo()
    {
        wPage1 = MRHelper.FindInChildren(gameObject, "Page1", false);
        if (wPage1 != null)
        {
            wUserPicture = MRHelper.FindInChildren(MRHelper.FindInChildren(wPage1, "Sprite_ProfileWindow", false), "Picture", false).GetComponent<UITexture>();
            wNameLabel = MRHelper.FindInChildren(MRHelper.FindInChildren(wPage1, "Sprite_ProfileWindow", false), "Name", false).GetComponent<UILabel>();
            wStarAmountLabel = MRHelper.FindInChildren(MRHelper.FindInChildren(wPage1, "Sprite_Star", false), "Label_StarAmount", false).GetComponent<UILabel>();
            wStarTotalLabel = MRHelper.FindInChildren(MRHelper.FindInChildren(wPage1, "Sprite_Star", false), "Label_StarTotal", false).GetComponent<UILabel>();
            GameObject expObj = MRHelper.FindInChildren(wPage1, "gui_Exp", false);
            wPlayerLevelLabel = MRHelper.FindInChildren(expObj, "Label_PlayerLevel", false).GetComponent<UILabel>();
            wPlayerExpSlider = expObj.GetComponent<UISlider>();
            wExpAmountLabel = MRHelper.FindInChildren(expObj, "Label_ExpAmount", false).GetComponent<UILabel>();
            wExpNextLevelLabel = MRHelper.FindInChildren(expObj, "Label_ExpNextLevel", false).GetComponent<UILabel>();

            string monsterObjName = "Sprite_Monster0";
            string monsterLevelName = "Label_MonsterLevel0";
            GameObject wFMsObj = MRHelper.FindInChildren(wPage1, "FavoriteMonsters", false);
            // Looks up three slots by appending the index to each base name; for example, if slot
            // 1 is missing, slots 0 and 2 land at list indices 0 and 1.
            for (int i = 0; i < 3; i++)
            {
                GameObject wMonsterObj = MRHelper.FindInChildren(wFMsObj, monsterObjName + i.ToString(), false);
                if (wMonsterObj != null)
                {
                    FavoriteMonsterInfo tempFMInfo = new FavoriteMonsterInfo();
                    tempFMInfo.MonsterObj = wMonsterObj;
                    tempFMInfo.MonsterSprite = tempFMInfo.MonsterObj.GetComponent<UISprite>();
                    tempFMInfo.MonsterLevel = MRHelper.FindInChildren(tempFMInfo.MonsterObj, monsterLevelName + i.ToString(), false).GetComponent<UILabel>();
                    wFMInfos.Add(tempFMInfo);
                }
            }

            wTotalScoreLabel = MRHelper.FindInChildren(wPage1, "Label_TotalScore", false).GetComponent<UILabel>();
            wGlobalRankLabel = MRHelper.FindInChildren(wPage1, "Label_GlobalRanking", false).GetComponent<UILabel>();
            wRallyLevelLabel = MRHelper.FindInChildren(wPage1, "Label_BestRallyLevel", false).GetComponent<UILabel>();
            wRallyScoreLabel = MRHelper.FindInChildren(wPage1, "Label_BestRallyScore", false).GetComponent<UILabel>();
            wRallyRankLabel = MRHelper.FindInChildren(wPage1, "Label_RallyRank", false).GetComponent<UILabel>();
            wButtonLogObj = MRHelper.FindInChildren(wPage1, "ButtonLog", false);
            // Page1's log button shares the same logout handler as LogButton.
            UIEventListener.Get(wButtonLogObj).onPress = ButtonLogPress;
        }
        _defaultTexture = wUserPicture.mainTexture;
    }

	private void RegiestEvent()
	{
		// A relogin request from the SDK takes the same logout path as the log button.
		Singleton<MRMSDK>.Instance.ReLoginEvent += BackToLogo;
		Singleton<CALVINEX.MREventSystem>.Instance.GetUserDataHandler += HandlerGetUserData;
		Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler += HandlerUpdateUserData;
	}
	/// <summary>
	/// Removes the three handlers added by RegiestEvent so the singletons stop calling into this
	/// destroyed panel; each singleton is skipped when its Instance is null.
	/// </summary>
	private void UnRegistEvent()
	{
		if (Singleton<MRMSDK>.Instance != null) 
		{	
			Singleton<MRMSDK>.Instance.ReLoginEvent -= BackToLogo;
		}

		if (Singleton<CALVINEX.MREventSystem>.Instance != null)
		{
			Singleton<CALVINEX.MREventSystem>.Instance.GetUserDataHandler -= HandlerGetUserData;
			Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler -= HandlerUpdateUserData;
		}
	}
	

	/// <summary>
	/// Reply to UpdateAllUserData. It is ignored unless this panel is the current UI; otherwise it
	/// shows the success or failure marker and re-enables the buttons.
	/// </summary>
	private void HandlerUpdateUserData(object obj,CALVINEX.UpdateProfileArg arg)
	{
        if (this == _uiManager.CurrentActiveUI ) {
			if( arg.code == CALVINEX.NetCode.RespondSuccess)
			{	
				SetProcessState(false,true);
			}
			else 
			{
				SetProcessState(false,false);
			}
		}
		
	}

	/// <summary>
	/// Reply to GetUserData. On success, only the Date is copied into the stored profile;
	/// ServerInfo is not redrawn here, so the new time appears on the next MREnter.
	/// </summary>
	private void HandlerGetUserData(object obj,CALVINEX.GetUserDataArg arg)
	{
		
		if ( this == _uiManager.CurrentActiveUI) 
		{
			if( arg.code == CALVINEX.NetCode.RespondSuccess)
			{
				Singleton<MRData>.Instance.UserProfile.Date = arg.data.Date;
				SetProcessState(false,true);
			}
			else
			{
				SetProcessState(false,false);
			}
			
		}
	}
	//double check IsLogin when enter
	public override void MREnter()
	{
        // Clears all three state markers, then fills the labels from the stored profile each time
        // the panel opens.
        base.MREnter();
        InProcess.SetActive(false);
		ProcessSuccess.SetActive(false);
		ProcessFail.SetActive(false);
		UserName.text = Singleton<MRData>.Instance.UserProfile.NickName;
		MonsterName.text = Singleton<MRData>.Instance.UserProfile.MrID.ToString();
		// A Date of 0 is treated as never synced and leaves the label empty; any other value goes
		// through MRGameUtility.GetFromUTCTime before display.
		long date = Singleton<MRData>.Instance.UserProfile.Date;
		string str = string.Empty;
		if( date != 0)
		{
			str =  CALVINEX.MRGameUtility.GetFromUTCTime(date).ToString();
		}
		ServerInfo.text = str;
		// The description tip is shown only while the game manager reports no login.
		if(!Singleton<CALVINEX.GameManager>.Instance.IsLogin)
		{
            if (tipLabel != null)
            {
                tipLabel.gameObject.SetActive(true);
            }
        }
		else
		{
            if (tipLabel != null)
            {
                tipLabel.gameObject.SetActive(false);
            }		
		}
    }

    /// <summary>
    /// Puts the fallback texture back on both picture widgets, skipping either one that was never
    /// found.
    /// </summary>
    public void SetDefaultProfile()
    {
        if (UserPicture != null)
        {
            UserPicture.mainTexture = _defaultTexture;
        }
        if (wUserPicture != null)
        {
            wUserPicture.mainTexture = _defaultTexture;
        }
    }

	/// <summary>
	/// Coroutine that downloads the profile picture from the stored ProfileUrl. On error it logs
	/// and leaves the current picture; on success it swaps in the downloaded texture. In both cases
	/// it disposes the request.
	/// </summary>
	IEnumerator LoadUserInfo()
	{
		WWW www = new WWW(Singleton<MRData>.Instance.UserProfile.ProfileUrl);
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		}
		else
		{
			UserPicture.mainTexture = www.texture;
		}
		www.Dispose();

	}

    /// <summary>
    /// Sets the shown name and picture, falling back to the default texture when tex is null.
    /// </summary>
    public void SetStartUserInfo(string name , Texture tex)
    {
        UserName.text = name;
        if (UserPicture != null)
        {
            if (tex != null)
            {
                UserPicture.mainTexture = tex;
            }
            else
            {
                UserPicture.mainTexture = _defaultTexture;
            }
        }
    }

	public override void MRLeave()
	{
		base.MRLeave();
	    
	}
	
	public override void MRReset (){
		base.MRReset();
	}
	public override void MRUpdate()
	{
		base.MRUpdate();
	}

	void OnDestroy()
	{
		UnRegistEvent ();
	}

	/// <summary>
	/// Hides this popup, then plays a sound chosen by scene; outside the title and
	/// monster-selection scenes it also reopens the win/lose popup with a 0.2 delay.
	/// </summary>
	private void ButtonClosePress( GameObject obj , bool pressed )
	{
        if (pressCheck (obj, pressed)) {
            _uiManager.hidePopUI(MRUIType.UIUserInfo, 0f, false);
            if (Application.loadedLevelName == "TitleScreen_00")
            {
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
            }
            else if (Application.loadedLevelName == "MonsterSelection2")
            {
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
            }
            else
            {
                _uiManager.openPopUI(MRUIType.UIWinLose, 0.2f, true);
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
            }
		}
	}

	private void ButtonUpdatePress( GameObject obj , bool pressed )
	{
        if (pressCheck (obj, pressed)) {
			// Offline, no request is sent and the failure marker shows at once, leaving the
			// buttons enabled.
			if( Application.internetReachability != NetworkReachability.NotReachable)
			{
				// Buttons stay disabled until HandlerGetUserData ends the pending state.
				SetProcessState (true);
				Singleton<CALVINEX.NetRequestManager>.Instance.GetUserData();
			}
			else
			{
				SetProcessState(false,false);
			}
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}

	private void ButtonLocalPress( GameObject obj , bool pressed )
	{
        if (pressCheck (obj, pressed)){

			if( Application.internetReachability != NetworkReachability.NotReachable)
			{
				// A MrID of 0 skips the upload entirely: no marker changes, but the sound below
				// still plays.
				if(Singleton<MRData>.Instance.UserProfile.MrID != 0)
				{
					SetProcessState(true);
					Singleton<CALVINEX.NetRequestManager>.Instance.UpdateAllUserData();
					// Shows the profile's Date as a plain number taken before the reply arrives,
					// unlike the formatted time MREnter writes.
					ServerInfo.text = Singleton<MRData>.Instance.UserProfile.Date.ToString();
				}
			}
			else 
			{
				SetProcessState(false,false);
			}
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}

	private void ButtonInfoPress( GameObject obj , bool pressed )
	{
        if (pressCheck (obj, pressed)) {
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

	/// <summary>
	/// With isProcess true, it shows the pending marker and disables every button collider. With
	/// false, it hides that marker, shows the success or failure marker chosen by isSuccess and
	/// re-enables the colliders. isSuccess only matters on the false path.
	/// </summary>
	private void SetProcessState(bool isProcess,bool isSuccess = true)
	{
        if (isProcess) {
			InProcess.SetActive(true);
			ProcessSuccess.SetActive(false);
			ProcessFail.SetActive(false);

			foreach( BoxCollider collider in buttonColliders){
				collider.enabled = false;
			}

		}else{
			InProcess.SetActive(false);
			if(isSuccess)
			{
				ProcessSuccess.SetActive(true);
				ProcessFail.SetActive(false);
			}
			else
			{
				ProcessSuccess.SetActive(false);
				ProcessFail.SetActive(true);
			}

            foreach( BoxCollider collider in buttonColliders){
				collider.enabled = true;
			}
		}
	}



    /// <summary>
    /// Fills Page1 from the stored profile, so InitWInfo must have run first.
    /// </summary>
    private void SetWPlayerInfo()
    {
        if (Global.PlayerTexture != null)
        {
            // The shared player texture wins over the default when one is set.
            wUserPicture.mainTexture = Global.PlayerTexture;
        }
        else
        {
            wUserPicture.mainTexture = _defaultTexture;
        }
        wNameLabel.text = Singleton<MRData>.Instance.UserProfile.NickName;
        wStarAmountLabel.text = Singleton<MRData>.Instance.UserProfile.LevelStarsProgress.ToString();
        wStarTotalLabel.text = Singleton<MRData>.Instance.UserProfile.GetTotalLevelStars().ToString();
        wPlayerLevelLabel.text = LevelString + Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel.ToString();
        int currentExperience = Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience;
        wExpAmountLabel.text = currentExperience.ToString();
        // The experience requirement for the current level is the slider's denominator; for
        // example, 150 of 600 gives a value of 0.25.
        int nextLevelRequireExp = GrowUpInfoMgr.GetInstance().GetExpByLevel(Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel);
        wExpNextLevelLabel.text = nextLevelRequireExp.ToString();
        wPlayerExpSlider.value = ((float)currentExperience / (float)nextLevelRequireExp);

        // Sorting a copy leaves the profile's own monster list in its original order.
        List<MRMonsterProfile> mmPs = new List<MRMonsterProfile>();
        mmPs.AddRange(Singleton<MRData>.Instance.UserProfile.CharacterProfile.Monsters);
        if (mmPs.Count > 1) { 
            mmPs.Sort(SortMonsterSequence);
        }
        for (int i = 0; i < wFMInfos.Count; i++)
        {
            // Slots are filled from the most used monsters down, and a monster with a UseCount of
            // 0 hides its slot. For example, counts 5, 0 and 3 sort to 5, 3, 0, so two slots are
            // shown and the third is hidden.
            if (mmPs.Count > i && mmPs[i].UseCount != 0)
            {
                wFMInfos[i].MonsterObj.SetActive(true);
                wFMInfos[i].MonsterSprite.spriteName =
                  MonsterInfoMgr.GetInstance().getInfoById(mmPs[i].MonsterID).Name;
                wFMInfos[i].MonsterLevel.text =
                  LvlString + mmPs[i].Level.ToString();
            }
            else
            {
                wFMInfos[i].MonsterObj.SetActive(false);
            }
        }

        wTotalScoreLabel.text = Singleton<MRData>.Instance.UserProfile.GetTotalLevelsScore().ToString();
    }

    /// <summary>
    /// Comparer that orders by UseCount from highest to lowest; equal counts return 0, and
    /// List.Sort does not keep their original order.
    /// </summary>
    private int SortMonsterSequence(MRMonsterProfile a, MRMonsterProfile b)
    {
        if (a.UseCount < b.UseCount)
        {
            return 1;
        }
        else if (a.UseCount > b.UseCount)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    private void ButtonLogPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            BackToLogo();
        }
    }

    /// <summary>
    /// Logs out and restores the default picture on both widgets, then branches on the loaded scene
    /// name.
    /// </summary>
    public void BackToLogo()
    {		
        Singleton<CALVINEX.GameManager>.Instance.Logout();
        if (UserPicture != null)
        {
            UserPicture.mainTexture = _defaultTexture;
        }
        if (wUserPicture != null)
        {
            wUserPicture.mainTexture = _defaultTexture;
        }
        // On the title screen, it hides all UI and lets whichever stage panel the game started
        // from run its own logout reset.
        if (Application.loadedLevelName == "TitleScreen_00")
        {
            InitStageData();
            _uiManager.HideAllUI(0f, MRUIType.None);
            if (Global.startType == MRUIType.UIStage)
            {
                MRUIStage uiStage = (MRUIStage)_uiManager.getUIByType(MRUIType.UIStage);
                uiStage.BackToLogo();
                
            }
            else if (Global.startType == MRUIType.UIStageSlection)
            {
                MRUIStageSelection uiStageSelect = (MRUIStageSelection)_uiManager.getUIByType(MRUIType.UIStageSlection);
                uiStageSelect.BackToLogo();
                
            }

            MRUIUserInfo userInfo = (MRUIUserInfo)UIManager.Instance.getUIByType(MRUIType.UIUserInfo);
            userInfo.SetDefaultProfile();

            //将stageSelection中怪物移除
            MRUIStageSelection stageSelect = (MRUIStageSelection)UIManager.Instance.getUIByType(MRUIType.UIStageSlection);
            stageSelect.RemoveOldStageMoster();

            // Both stage panels are flagged to run their first-entry path again.
            MRUIStage uiStageBase = (MRUIStage)_uiManager.getUIByType(MRUIType.UIStage);
            uiStageBase.IsFirstEnter = true;
            MRUIStageSelection uiStageSelectBase = (MRUIStageSelection)_uiManager.getUIByType(MRUIType.UIStageSlection);
            uiStageSelectBase.IsFirstEnter = true;
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
        else if (Application.loadedLevelName == "MonsterSelection2")
        {
            // In MonsterSelection2, the monster-buy panel handles the switch instead.
            MRUIMonsterBuy uiMonsterBuy = (MRUIMonsterBuy)_uiManager.getUIByType(MRUIType.UIMonsterBuy);
            uiMonsterBuy.ChangeToStageEffect();
        }
        else{
            // In any other scene, it clears the start type and fades out. When the fade-in
            // callback runs, it plays a click and loads the stage scene named by
            // MRHelper.getStageScene, also storing that name in Global.loadName.
            Global.startType = MRUIType.None;
            MRFadeInOut mask = MRFadeInOut.Instance;
            mask.FadeIn();
            mask.onFadeIn = () =>
            {
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
                Global.loadName = MRHelper.getStageScene();
                Application.LoadLevel(Global.loadName);
            };
        }
    }

    /// <summary>
    /// Clears the monsters left on the stage-selection panel from the previous session.
    /// </summary>
    void InitStageData()
    {
		MRUIStageSelection stageSelect = (MRUIStageSelection)_uiManager.getUIByType(MRUIType.UIStageSlection);
		stageSelect.RemoveOldStageMoster();
    }
}
