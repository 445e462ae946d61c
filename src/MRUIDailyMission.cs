/*
 * Drives a popup of daily missions where each UI slot shows one mission's current star level,
 * progress and reward. MRStart builds the slots once: it orders mission ids by progress ratio,
 * binds slot i to mission missionId[i] and to the Achievement_0NN widget group, then loads saved
 * progress. Progress lives in the user profile; LoadMissionInfo copies it into _achievement and
 * SaveMissionInfo writes it back, both keyed through missionId. CheckMission promotes finished
 * missions to COMPLETE, checkStars marks three-star missions ALLCOMPLETE, and updateContent
 * redraws each slot from that state. Collecting a reward raises the star count, resets progress,
 * saves, pays out and redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CALVINEX;

public class MRUIDailyMission : MRUIPopBase
{	
	private Camera 					_camera;
	private List<GameObject> 		_achieveObj = new List<GameObject>();
	private GameObject 				_closeButton;
	public const int 				_missionNum = 10;	// total misstion num
	/// <summary>
	/// Count of missions from MissionInfoMgr; every per-slot loop runs to this bound, and it must
	/// be set before SortMissionBigToSmall runs.
	/// </summary>
	private int 					misstionNum;
	private int[] 					missionId;		// mission id order by completion, highest first
	/// <summary>
	/// Per slot, the mission data for the slot's current star level, recomputed by CheckMission and
	/// updateContent.
	/// </summary>
	private MissionInfo[] 			_missionInfo;
	/// <summary>
	/// Per slot runtime state (stars, progress, mission state) plus the widgets that show it.
	/// </summary>
	private Achievement[] 			_achievement;

	public override void MRStart()
	{
		_camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
		MissionInfoMgr missioninfomgr 		= MissionInfoMgr.GetInstance();
		_missionInfo 						= new MissionInfo[MissionInfoMgr.GetInstance().Info.Count];
		_closeButton 						= MRHelper.FindInChildren(gameObject, "GUI_X", false);			
		misstionNum 						= MissionInfoMgr.GetInstance().Info.Count;
		_achievement 						= new Achievement[MissionInfoMgr.GetInstance().Info.Count];
		// Depends on misstionNum from the line above, since the sort loops over that many ids.
		missionId 							= SortMissionBigToSmall();

		for(int i = 0; i < misstionNum; i++)
		{
			_achievement[i] 				= new Achievement();
			_achievement[i].MRStart();
			// Widget names are zero-padded to three digits: slot 0 maps to Achievement_001 and
			// slot 9 to Achievement_010.
			if(i < 9)
			{
				_achieveObj.Add(MRHelper.FindInChildren(gameObject, "Achievement_00" + (i + 1), false));
			}
			else if(i >= 9)
			{
				_achieveObj.Add(MRHelper.FindInChildren(gameObject, "Achievement_0" + (i + 1), false));
			}
			
			// Placeholder id; LoadMissionInfo replaces it with the profile's id when a profile
			// exists.
			_achievement[i]._id 			= i;
			for(int j = 0; j < 3; j++)
			{
				_achievement[i]._stars[j] 			= MRHelper.FindInChildren(_achieveObj[i], "Sprite_Star" + (j + 1), false)
															.GetComponent<UISprite>();
			}
			_achievement[i]._condition 				= MRHelper.FindInChildren(_achieveObj[i] , "Label_Condition", false);
			_achievement[i]._discription 			= MRHelper.FindInChildren(_achieveObj[i] , "Label_Discription", false);
			_achievement[i]._progressBar 			= MRHelper.FindInChildren(_achieveObj[i] , "ProgressBar", false);
			_achievement[i]._reward   				= MRHelper.FindInChildren(_achieveObj[i] , "GUI_Reward", false);
			_achievement[i]._rewardCoins  			= MRHelper.FindInChildren(_achievement[i]._reward , "Label_RewardCoins", false);
			_achievement[i]._rewardCrystals 		= MRHelper.FindInChildren(_achievement[i]._reward , "Label_RewardCrystals", false);
			_achievement[i]._collectButton 			= MRHelper.FindInChildren(_achieveObj[i] , "GUI_Collect", true);
			_achievement[i]._completedUI 			= MRHelper.FindInChildren(_achieveObj[i] , "GUI_Completed", true);
			UIEventListener.Get(_achievement[i]._collectButton).onPress	= buttonGotPress;
			

			// Uses _starNum before saved progress is loaded; CheckMission below recomputes this
			// entry after LoadMissionInfo.
			_missionInfo[i]							= missioninfomgr.GetInfoById(missionId[i])
														.GetInfoById(_achievement[i]._starNum);		
		}
	
		UIEventListener.Get(_closeButton).onPress 	= buttonClosePress;

		// Loading must come first, because CheckMission compares the loaded completeNum with the
		// level's finishamount.
		LoadMissionInfo();
		CheckMission();
		((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateNotification(this);
		base.MRStart();
	}

	public override void MREnter()
	{	
		updateContent();
		base.MREnter();
	}

	/// <summary>
	/// Re-reads saved progress and re-checks completion without redrawing the widgets, then
	/// refreshes the stage's notification.
	/// </summary>
	public void ResetDailyMission()
	{
		LoadMissionInfo();
		CheckMission();	
		((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateNotification(this);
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
	/// Order matters: load, promote to COMPLETE, promote three-star missions to ALLCOMPLETE, then
	/// draw from the resulting states.
	/// </summary>
	public void updateContent()
	{
		LoadMissionInfo();
		CheckMission();
		checkStars();
		
		for(int i = 0; i < misstionNum; i++)
		{	
			MissionInfoMgr missioninfomgr		= MissionInfoMgr.GetInstance();
			// A starNum above 2 is read as level starNum - 1, so 3 maps to level 2, while 0, 1 and
			// 2 map to themselves.
			if(_achievement[i]._starNum > 2)
			{
				_missionInfo[i]					= missioninfomgr.GetInfoById(missionId[i])
													.GetInfoById(_achievement[i]._starNum - 1);
			}
			else
			{
				_missionInfo[i]					= missioninfomgr.GetInfoById(missionId[i])
													.GetInfoById(_achievement[i]._starNum);	
			}

			switch(_achievement[i]._missionState)
			{
				case MissionState.NOCOMPLETE:
					for(int j = 0; j < _achievement[i]._starNum; j++)
					{	
						_achievement[i]._stars[j].spriteName 				= "StarOn";
					}
					int num 												= _missionInfo[i]._finishamount;
					// The description template receives the target amount as its {0} argument.
					string str												= string.Format(_missionInfo[i]._discription, num);
					
					_achievement[i]._condition.GetComponent<UILabel>().text 			= _missionInfo[i]._condition;
					_achievement[i]._discription.GetComponent<UILabel>().text 			= str;
					
					MRHelper.MRShowController(_achievement[i]._progressBar.gameObject);
					// Float division: 3 done of a target of 10 gives a bar value of 0.3 and the
					// label "3/10".
					_achievement[i]._progressBar.GetComponent<UISlider>().value 		= (float)_achievement[i]._completeNum 
																							/ _missionInfo[i]._finishamount;	
					_achievement[i]._progressBar.GetComponentInChildren<UILabel>().text = _achievement[i]._completeNum 
																							+ "/" 
																							+ _missionInfo[i]._finishamount;
					_achievement[i]._rewardCoins.GetComponent<UILabel>().text 			= _missionInfo[i]._rewardCoins.ToString();
					_achievement[i]._rewardCrystals.GetComponent<UILabel>().text 		= _missionInfo[i]._rewardCrystals.ToString();
					MRHelper.MRShowController(_achievement[i]._reward);
					MRHelper.MRHideController(_achievement[i]._collectButton);
					MRHelper.MRHideController(_achievement[i]._completedUI);
					break;

				// Target reached: the bar is hidden and the collect button shown so the reward can
				// be claimed.
				case MissionState.COMPLETE:
					for(int j = 0; j < _achievement[i]._starNum; j++)
					{
						_achievement[i]._stars[j].spriteName 							= "StarOn";
					}
					_achievement[i]._condition.GetComponent<UILabel>().text 			= _missionInfo[i]._condition;
					_achievement[i]._discription.GetComponent<UILabel>().text 			= string.Format
																							(
																								_missionInfo[i]._discription,
																								_missionInfo[i]._finishamount
																							);
					_achievement[i]._rewardCoins.GetComponent<UILabel>().text 			= _missionInfo[i]._rewardCoins.ToString();
					_achievement[i]._rewardCrystals.GetComponent<UILabel>().text 		= _missionInfo[i]._rewardCrystals.ToString();
					MRHelper.MRHideController(_achievement[i]._progressBar);
					MRHelper.MRShowController(_achievement[i]._reward);
					MRHelper.MRShowController(_achievement[i]._collectButton);
					MRHelper.MRHideController(_achievement[i]._completedUI);
					break;

				// All three stars earned: reward and collect button are hidden and only the
				// completed marker shows.
				case MissionState.ALLCOMPLETE:
					for(int j = 0; j < _achievement[i]._starNum; j++)
					{
						_achievement[i]._stars[j].spriteName 							= "StarOn";
					}
					_achievement[i]._condition.GetComponent<UILabel>().text 			= _missionInfo[i]._condition;
					_achievement[i]._discription.GetComponent<UILabel>().text 			= string.Format
																							(
																								_missionInfo[i]._discription,
																								_missionInfo[i]._finishamount
																							);
					MRHelper.MRHideController(_achievement[i]._progressBar);
					MRHelper.MRHideController(_achievement[i]._reward);
					MRHelper.MRHideController(_achievement[i]._collectButton);
					MRHelper.MRShowController(_achievement[i]._completedUI);
					break;
			}
		}
	}	

	/// <summary>
	/// Only NOCOMPLETE slots are promoted, so a slot already COMPLETE or ALLCOMPLETE is not logged
	/// again. Example: completeNum 10 against finishamount 10 becomes COMPLETE.
	/// </summary>
	private void CheckMission()
	{
		MissionInfoMgr missioninfomgr				= MissionInfoMgr.GetInstance();
		for(int i = 0; i < misstionNum; i++)
		{	
			if(_achievement[i]._starNum > 2)
			{
				_missionInfo[i]						= missioninfomgr.GetInfoById(missionId[i])
															.GetInfoById(_achievement[i]._starNum - 1);
			}
			else
			{
				_missionInfo[i]						= missioninfomgr.GetInfoById(missionId[i])
															.GetInfoById(_achievement[i]._starNum);	
			}
			if(_achievement[i]._missionState == MissionState.NOCOMPLETE
				&& _achievement[i]._completeNum >= _missionInfo[i]._finishamount)
					{
						_achievement[i]._missionState 	= MissionState.COMPLETE;
						LogAchievementEvent("achievement_completed", _achievement[i]);
					}
		}
	}

	/// <summary>
	/// Slots whose mission has no profile are skipped; all edits are persisted by a single storage
	/// save at the end.
	/// </summary>
	private void SaveMissionInfo()
	{
		for(int i = 0; i < misstionNum; i++)
		{
			int tid = missionId[i];

			var missionProfile 						= Singleton<MRData>.Instance.UserProfile.GetMissionProfile(tid);
			if(missionProfile == null)
				continue;
			
			missionProfile.starNum 					= _achievement[i]._starNum;
			missionProfile.completeNum 				= _achievement[i]._completeNum;
			missionProfile.state 					= _achievement[i]._missionState;
		}

		Singleton<MRData>.Instance.UserProfile.saveMissionProfilesTostorage();
	}

	/// <summary>
	/// Slots without a profile keep whatever values they already hold.
	/// </summary>
	private void LoadMissionInfo()
	{	
		for(int i = 0; i < misstionNum; i++)
		{
			var missionProfile = Singleton<MRData>.Instance.UserProfile.GetMissionProfile(missionId[i]);
			
			if(missionProfile != null)
			{
				_achievement[i]._id 			= missionProfile.id;
				_achievement[i]._starNum 		= missionProfile.starNum;
				_achievement[i]._completeNum 	= missionProfile.completeNum;
				_achievement[i]._missionState 	= missionProfile.state;
			}
		}		
	}

	/// <summary>
	/// Returns mission ids ordered by completion ratio, highest first; missions without a profile
	/// score 0. Example: ratios {0: 0.5, 1: 1.0, 2: 0} give [1, 0, 2].
	/// </summary>
	public int[] SortMissionBigToSmall()
	{
		Dictionary<int, float> idToComplete 	= new Dictionary<int, float>();
		List<int> tempMissionId 				= new List<int>();

		for(int i = 0; i < misstionNum; i++)
		{
			// The profile is fetched by the loop index i, which is also the id stored as the key
			// below.
			var missionProfile = Singleton<MRData>.Instance.UserProfile.GetMissionProfile(i);

			if(missionProfile != null)
			{
				// The mission data is looked up by the profile's own id, while the dictionary key
				// is i.
				var missionInfo = MissionInfoMgr.GetInstance().GetInfoById(missionProfile.id);

				// starNums must not be great than 3.
				var currentMissionInfo = missionInfo.GetInfoById(missionProfile.starNum < 3 ? missionProfile.starNum : 2);

				// The counts are cast to float so 4 of 8 gives 0.5 rather than 0.
				idToComplete.Add(i, (float)missionProfile.completeNum / (float)currentMissionInfo._finishamount);
			}
			else
			{
				idToComplete.Add(i, 0f);
			}
		}

		idToComplete 							= SortDictionary_Asc(idToComplete);

		foreach (KeyValuePair<int, float> i in idToComplete)
		{
			tempMissionId.Add(i.Key);				
		}

		return tempMissionId.ToArray();
	}

	/// <summary>
	/// Orders entries by value, highest first, by comparing s2 to s1; it empties and refills the
	/// dictionary it was given and returns that same instance. List.Sort is not stable, so tied
	/// values have no fixed order.
	/// </summary>
	private Dictionary<int, float> SortDictionary_Asc(Dictionary<int, float> dic)
	{
		List<KeyValuePair<int, float>> tempDic = new List<KeyValuePair<int, float>>(dic);
		
		tempDic.Sort((KeyValuePair<int, float> s1, KeyValuePair<int, float> s2) =>
		{
			return s2.Value.CompareTo(s1.Value);
		});
		
		dic.Clear();
		
		foreach(KeyValuePair<int, float> i in tempDic)
			dic.Add(i.Key, i.Value);
		
		return dic;
	}

	/// <summary>
	/// Hides the popup over 0.5 seconds, then refreshes the stage's notification.
	/// </summary>
	private void buttonClosePress(GameObject obj, bool pressed)
	{
		if (pressCheck(obj,pressed))
		{
			_uiManager.hidePopUI(MRUIType.UIDailyMission, 0.5f, false);
			((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateNotification(this);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}		
	}

	/// <summary>
	/// Runs on every updateContent, so each three-star mission logs achievement_all_completed on
	/// each redraw. Nothing here saves, so ALLCOMPLETE is re-derived from starNum on each call.
	/// </summary>
	private void checkStars()
	{
		for(int i = 0; i < MissionInfoMgr.GetInstance().Info.Count; i++)
		{
			if(_achievement[i]._starNum == 3)
			{
				_achievement[i]._missionState 	= MissionState.ALLCOMPLETE;
				LogAchievementEvent("achievement_all_completed", _achievement[i]);
			}
		}
	}

	/// <summary>
	/// Finds the slot owning the pressed collect button. Its reward is read from _missionInfo,
	/// which still holds the level just finished, then starNum rises by one and progress resets to
	/// 0. Example: starNum 2 pays level 2's reward and becomes 3, and the updateContent call below
	/// marks it ALLCOMPLETE.
	/// </summary>
	void buttonGotPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
			MRCurrency awardCurrency 		= new MRCurrency();

			for(int i = 0; i < MissionInfoMgr.GetInstance().Info.Count; i ++)
			{
				if(obj == _achievement[i]._collectButton)
				{
					// The state saved below is NOCOMPLETE even at three stars; checkStars turns it
					// into ALLCOMPLETE during the redraw.
					_achievement[i]._missionState 						= MissionState.NOCOMPLETE;
					_achievement[i]._starNum 							+= 1;
					_achievement[i]._completeNum 						= 0;
					awardCurrency.gold 									= _missionInfo[i]._rewardCoins;
					awardCurrency.crystal 								= _missionInfo[i]._rewardCrystals;
					SaveMissionInfo();
					LogAchievementEvent("achievement_star_gained", _achievement[i]);
				}

			}	
			
			// If no slot matched, the MRCurrency is awarded as constructed, with no fields set
			// here.
			Singleton<MRData>.Instance.UserProfile.AwardCurrency(awardCurrency, EventName.achivement);
			
			updateContent();	
			((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateNotification(this);
			((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).RefreshUserInfo();
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title,_uiManager.menuCamera);
		}
	}

	/// <summary>
	/// Counts slots whose reward is ready to collect, after CheckMission has promoted any newly
	/// finished missions.
	/// </summary>
	public int getMissionCompleteNum()
	{
		CheckMission();
		int num												= 0;
		MissionInfoMgr missioninfomgr						= MissionInfoMgr.GetInstance();
		for(int i = 0; i < missioninfomgr.Info.Count; i++)
		{
			if(_achievement[i]._missionState == MissionState.COMPLETE)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Sends the mission id, the star count and the state name as string parameters.
	/// </summary>
	void LogAchievementEvent(string eventName, Achievement achievement)
	{
		var parameters = new Dictionary<string, string>()
		{
			{ "id", achievement._id.ToString() },
			{ "stars", achievement._starNum.ToString() },
			{ "mission_state", achievement._missionState.ToString() }
		};
		Singleton<MRAnalytics>.Instance.LogEvent(eventName, parameters);
	}
}
