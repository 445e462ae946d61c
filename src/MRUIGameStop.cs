/*
 * Pause pop-up shown during a race: MRStart wires four press handlers, and each handler acts only
 * when pressCheck accepts the press. Continue and Mute both clear GamePause, resume the race once
 * it is past BeginGame, hide the UIPause pop-up and show the in-game pause button again; Mute also
 * flips Global.Ismute and AudioListener.pause. Menu quits the race, resets time scale and fades
 * out, and loads the next scene when the fade completes. Again restarts the race, but when fatigue
 * is used up it opens the tires shop, whose callbacks either restart or return to the pause
 * pop-up.
 */
using UnityEngine;

public class MRUIGameStop : MRUIPopBase
{
    private Camera _camera;

    public GameObject ButtonMenu;
    public GameObject ButtonMute;
    public GameObject ButtonContinue;
    public GameObject ButtonAgain;

    private MRScene mMRScene;
	private MRUICommonInGame commonInGame;

    public override void MRStart()
    {
        mMRScene = MRScene.Instance;

        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();

        UIEventListener.Get(ButtonMenu).onPress = OnMenuBtnPress;
        UIEventListener.Get(ButtonMute).onPress = OnMuteBtnPress;
        UIEventListener.Get(ButtonContinue).onPress = OnContinueBtnPress;
        UIEventListener.Get(ButtonAgain).onPress = OnAgainBtnPress;

        // When the helper monster is in use, only the Again button's collider is turned off here,
        // so that button stops receiving presses.
        if (Global.UseHelpMonster)
        {
            ButtonAgain.GetComponentInChildren<BoxCollider>().enabled = false;
        }
        base.MRStart();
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

    void OnContinueBtnPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
			MRScene.Instance.GamePause = false;

            // Only a race past BeginGame is resumed and gets its on-screen counter back; before
            // that, only the pause flag, cover and pop-up are reset.
            if(MRScene.Instance.State > MRRaceState.BeginGame)
            {
                mMRScene.ContinueGame();
				MRScene.Instance.Counter.OnScreenDisplay.SetActive(true);
            }

            MRScene.Instance.PrepareGame.SetCover(false);
			_uiManager.hidePopUI(MRUIType.UIPause);

			// The common in-game UI is looked up on first use and cached in commonInGame for later
			// presses of Continue or Mute.
			if (commonInGame == null) {
				commonInGame = MRScene.Instance.SceneGUI.uiManager.getUIByType (MRUIType.UICommonInGame) as MRUICommonInGame;
			}

			// MRShowController is called only when the pause button is inactive, so a button that
			// is already visible is left untouched.
			if (!commonInGame.Pausebutton.activeSelf) {
				MRHelper.MRShowController (commonInGame.Pausebutton);
			}

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
		}
    }

    void OnMenuBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // Leaving at or before BeginGame adds fatigue to the current monster and saves the
            // profiles right away, before the scene is left.
            if (mMRScene.State <= MRRaceState.BeginGame)
            {
                Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.AddFatigue();
                Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();
            }

            mMRScene.Quit();

            // Time.timeScale survives scene loads in Unity, so it is set back to 1 here, and the
            // pause flag cleared, before the fade and load begin.
            Time.timeScale = 1;
            MRScene.Instance.GamePause = false;

            // Game Over.
            MRFadeInOut fadeInOut = MRScene.Instance.FadeInOut;
            fadeInOut.FadeIn();
            fadeInOut.ShowLabel(false);
            // Runs only when the fade-in finishes: it destroys the shadow manager object, chooses
            // Global.loadName (chapter 0 also sets startType to UIStage), logs a level-exit event
            // with the stage name and then loads that scene.
            fadeInOut.onFadeIn = () =>
            {
                GameObject show = FS_ShadowManager.Manager().gameObject;
                if (show != null)
                {
                    GameObject.DestroyObject(show);
                }

                if (Global.selectedChapter == CampaignInfoMgr.GetInstance().GetChapterById(0))
                {
                    // Goto Home.
                    Global.startType = MRUIType.UIStage;
                    Global.loadName = MRHelper.getStageScene();
                }
                else
                {
                    if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished)
                    {
                        // Goto Home.
                        Global.loadName = MRHelper.getStageScene();
                    }
                    else if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished)
                    {
                        // Goto Home.
                        Global.loadName = MRHelper.getStageScene();
                    }
                    else
                    {
                        Global.loadName = "MonsterSelection2";
                        Global.startType = MRUIType.UIMonsterBuy;
                    }
                }

                LevelInfo levelInfo = mMRScene.CurrentLevel;
                Singleton<MRAnalytics>.Instance.LogEvent(EventName.level + EventName.exit + ":" + levelInfo.StageName);
                Application.LoadLevel(Global.loadName);
            };
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }

    void OnMuteBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            Global.Ismute = !Global.Ismute;
            AudioListener.pause = Global.Ismute;

            MRScene.Instance.GamePause = false;

            if (MRScene.Instance.State > MRRaceState.BeginGame)
            {
                mMRScene.ContinueGame();
                MRScene.Instance.Counter.OnScreenDisplay.SetActive(true);
            }

            MRScene.Instance.PrepareGame.SetCover(false);
            _uiManager.hidePopUI(MRUIType.UIPause);

            if (commonInGame == null)
            {
                commonInGame = MRScene.Instance.SceneGUI.uiManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
            }

            if (!commonInGame.Pausebutton.activeSelf)
            {
                MRHelper.MRShowController(commonInGame.Pausebutton);
            }

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }

    void OnAgainBtnPress( GameObject obj ,bool pressed)
    {
        if (pressCheck(obj, pressed))
        {

            _uiManager.hidePopUI( MRUIType.UIPause );

            // With the race past BeginGame and no fatigue left, the restart is put off: time runs
            // again but GamePause stays true, the tires shop gets the replay and close callbacks,
            // the crystal shop's close button is pointed at OnRestartAgain, the tires shop opens,
            // and the handler returns without restarting.
            if (MRScene.Instance.State > MRRaceState.BeginGame && Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue <= 0)
            {
                Time.timeScale = 1;
                MRScene.Instance.GamePause = true;
                // UIs is indexed by the integer value of the MRUIType, so the cast expects that
                // slot to hold an MRUITiresShop.
                MRUITiresShop tireShop = (MRUITiresShop)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UITiresShop)];
                tireShop.SuccessAction(onFatigueReplayClick, onFatigueCloseClick);
                MRCrystalShop crystalShop = (MRCrystalShop)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UICrystalShop)];
                UIEventListener.Get(crystalShop.CloseBtn).onClick = OnRestartAgain;
                _uiManager.openPopUI(MRUIType.UITiresShop, 0.5f);

                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
                return;
            }
            else if (MRScene.Instance.State > MRRaceState.BeginGame)
            {
                Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
            }

            // If Restart reports failure the handler stops there, leaving time scale, pause flag
            // and counter unchanged, with the pause pop-up already hidden.
            if (mMRScene.Restart() == false)return;

            Time.timeScale = 1;
            MRScene.Instance.GamePause = false;
            MRScene.Instance.Counter.OnScreenDisplay.SetActive(true);
            
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }

    }

    void onFatigueReplayClick()
    {
        // Called from the tires shop: only when the monster has fatigue does it consume one use,
        // log a level-restart event, restart, resume and have the win/lose UI re-show the common
        // UI; the click sound plays in either case.
        if(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue > 0)
        {
            if (MRScene.Instance.State > MRRaceState.BeginGame)
            {
                Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
            }
            LevelInfo levelInfo = MRScene.Instance.CurrentLevel;
            Singleton<MRAnalytics>.Instance.LogEvent(EventName.level + EventName.restart + ":" + levelInfo.StageName);
            MRScene.Instance.Restart();
            Time.timeScale = 1;
            MRScene.Instance.GamePause = false;
            MRScene.Instance.Counter.OnScreenDisplay.SetActive(true);
            ((MRUIWinLose)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UIWinLose)]).ReShowCommonUI();
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    void onFatigueCloseClick()
    {
        // Closing the tires shop without a replay brings back the pause pop-up.
        _uiManager.openPopUI(MRUIType.UIPause, 0.1f);
    }

    /// <summary>
    /// Target of the crystal shop close button that OnAgainBtnPress rebinds: it hides the crystal
    /// shop and reopens the pause pop-up.
    /// </summary>
    void OnRestartAgain(GameObject obj){
        _uiManager.hidePopUI( MRUIType.UICrystalShop );
        _uiManager.openPopUI(MRUIType.UIPause, 0.1f);
        
    }
}
