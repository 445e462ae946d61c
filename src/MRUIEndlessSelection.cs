/*
 * Endless-mode selection screen with one button per chapter, each bound to that chapter's last
 * level. MRStart builds the buttons and positions the panel by slot order, MREnter refreshes lock
 * state and best scores, and a press checks lock and fatigue before fading out and loading the
 * level's scene. Global.startType links the two ends: a press records the current UI there, and a
 * later MRStart that finds this screen in it switches straight to it.
 */
using UnityEngine;
using System.Collections.Generic;
using CALVINEX;
using System;

public class MRUIEndlessSelection : MRUINormalBase
{
	/// <summary>
	/// Base slot used by ResetUIOrder; 2 + 3 puts the panel at slot 5.
	/// </summary>
	private int _uiOrderPre = 2;
	private int _uiOrder = 2;
	private GameObject _campaignBtn;
	List<MREndlessSelectionButton> _endlessSelectionButtons = new List<MREndlessSelectionButton>();
	
	// Use this for initialization
	public override void MRStart()
	{
		base.MRStart();
		
		// 2 + 3 = 5, so the panel sits five logo widths along x; a second MRStart would move it to
		// 8.
		_uiOrder += 3;
		gameObject.transform.localPosition = new Vector3(MRUILogo._width * _uiOrder, 0, 0);

		GameObject levelsObj = MRHelper.FindInChildren(gameObject, "Levels", true);
		for(int i = 0; i < 6; ++i)
		{
			Dictionary<int, LevelInfo> levels = CampaignInfoMgr.GetInstance().GetLevelsByChapter(i + 1);
			GameObject obj = MRHelper.FindInChildren(levelsObj, "LevelWindow_new"+(i+1), true);
			// Looks up the level whose key equals the chapter's level count, e.g. key 10 in a
			// ten-level chapter; with keys 1..Count that is the last level.
			MREndlessSelectionButton endlessSelectionBtn = new MREndlessSelectionButton(obj, levels[levels.Count]);
			endlessSelectionBtn.MRStart();
			_endlessSelectionButtons.Add(endlessSelectionBtn);
			UIEventListener.Get(obj).onClick = EnterintoEndlessMode;
		}

		// When startType names this screen, the stage's level list is hidden and this screen is
		// shown at once; otherwise this screen's own level list is hidden.
		if (Global.startType == MRUIType.UIEndlessSelection)
		{
			MRUIStage stage = _uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)] as MRUIStage;
			if (stage != null)
				MRHelper.FindInChildren(stage.gameObject, "Levels", true).SetActive(false);
            _uiManager.changeUI(MRUIType.UIEndlessSelection, 0);
		}
		else
			MRHelper.FindInChildren(gameObject, "Levels", true).SetActive(false);
	}
	
	public override void MREnter()
	{
		base.MREnter();

		MRUIStageSelection stageSelect = _uiManager.UIs[Convert.ToInt32(MRUIType.UIStageSlection)] as MRUIStageSelection;
		
		if(stageSelect != null)
		{	
			stageSelect.RefreshMonsterXPInfo();
		}

		foreach(MREndlessSelectionButton btn in _endlessSelectionButtons)
        {
			btn.RefreshUI();
        }
	}

	/// <summary>
	/// Restores the starting x position from _uiOrderPre, however far _uiOrder has moved.
	/// </summary>
	public void ResetUIOrder()
	{
		gameObject.transform.localPosition = new Vector3(MRUILogo._width * (_uiOrderPre + 3), 0, 0);
	}

	void EnterintoEndlessMode(GameObject obj)
	{
		foreach(MREndlessSelectionButton btn in _endlessSelectionButtons)
		{
			if(btn._gameobject == obj)
			{
				LevelInfo info = btn._levelinfo;
				// A locked level ends the search with nothing started.
				if(Singleton<MRData>.Instance.UserProfile.IsLevelLocked(info)) 
				{
					break;
				}
				
				// With no fatigue left, the tires shop opens instead of the level.
				if(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue <= 0)
				{
					_uiManager.openPopUI(MRUIType.UITiresShop, 0.0f, true);
					break;
				}

				Global.selectedLevel = info;
				obj.GetComponentInChildren<ParticleSystem>().Play();
				// Read by the startType check in MRStart.
				Global.startType = _uiManager.getCurrentUIType();
				// Limits the UI camera's event layers to the mask 0x400 while the transition runs.
				_uiManager.mUICamera.eventReceiverMask = 0x400;
				MRTimerEvent.SetTimer(this, 0.0f,
				() => {
					MRFadeInOut fadeInOut = MRFadeInOut.Instance;
					fadeInOut.FadeIn();
					fadeInOut.onFadeIn = () => 
					{
						Global.Track = TrackInfoMgr.GetInstance().GetTrackById(Global.selectedLevel.Track);
						Global.loadName = Global.Track.Scene;
						Application.LoadLevel("LoadingMachine");
						
						// Fatigue is only spent once the fade has finished and the level load has
						// been requested.
						Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
					};
				});
			}
		}
	}
}

/// <summary>
/// Wraps one chapter's level window: MRStart finds its child widgets once, and RefreshUI shows
/// either the lock or the best score.
/// </summary>
public class MREndlessSelectionButton
{
	public LevelInfo _levelinfo;
	public GameObject _gameobject;
	GameObject _highscore;
	UILabel _highscoreLabel;
	GameObject _guilock;
	GameObject _guicoin;
	GameObject _lockButton;
	UISprite _levelWindow;
	UILabel _titleTabel;

	public MREndlessSelectionButton(GameObject obj, LevelInfo info)
	{
		_gameobject = obj;
		_levelinfo = info;
	}

	public void MRStart()
	{
		_highscore = MRHelper.FindInChildren(_gameobject, "HighScore", true);
		_highscoreLabel = MRHelper.FindInChildren(_highscore, "Label_HighScore", true).GetComponent<UILabel>();
		_guilock = MRHelper.FindInChildren(_gameobject, "gui_lock", true);
		_guicoin = MRHelper.FindInChildren(_guilock, "gui_Coin", true);
		_lockButton = MRHelper.FindInChildren(_guilock, "gui_Buy", true);
		_levelWindow = MRHelper.FindInChildren(_gameobject, "LevelWindow", true).GetComponent<UISprite>();
		_titleTabel = MRHelper.FindInChildren(_gameobject, "Label_Title", true).GetComponent<UILabel>();

		// The buy button and coin icon are hidden when present; _guicoin is only touched if the
		// buy button was found.
		if (_lockButton != null)
		{
			_lockButton.gameObject.SetActive(false);
			_guicoin.gameObject.SetActive(false);
		}
	}

	public void RefreshUI()
	{
		if (Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_levelinfo))
		{
			_highscore.gameObject.SetActive(false);
			_guilock.gameObject.SetActive(true);
			// Locked levels are greyed out: the window is tinted to 0.6 and the title to 0.5.
			_levelWindow.color = new Color(0.6f, 0.6f, 0.6f, 1f);
            _titleTabel.color = new Color(0.5f, 0.5f, 0.5f);
		}
		else
		{
			_highscore.gameObject.SetActive(true);
			_guilock.gameObject.SetActive(false);

			var currentLevelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_levelinfo);

			// The best score is indexed by the level's Mode value.
			_highscoreLabel.text = currentLevelProfile.bestScores[(int)_levelinfo.Mode].score.ToString();
			_levelWindow.color = Color.white;
            _titleTabel.color = Color.white;
		}
	}
}
