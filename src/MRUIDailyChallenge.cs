/*
 * Manages a list of daily challenges shown in fixed UI slots. MRStart builds one slot per child
 * named Achievement_00n and hides them. If isHasChallenge finds nothing to hand out, it adds one
 * random challenge to the user profile. Each time the pop-up is entered, RefreshUI lays the slots
 * out again from the profile's ChallengeProfiles array, so slot i always shows profile i. The
 * cancel and collect buttons share handlers that find the pressed slot and act on the profile at
 * that slot's index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MRUIDailyChallenge : MRUIPopBase {
	GameObject _closeButton;
	/// <summary>
	/// Public and static, so this value sets both the number of slots and the target number of
	/// active challenges for every instance.
	/// </summary>
	public static int _challengeNum = 3;

    GameObject _tip;

	List<Challenge> _dailyChallenges = new List<Challenge>();

	public override void MRStart()
	{	
		base.MRStart();
				
		for(int index = 0; index < _challengeNum; index++)
		{
			Challenge newChallenge = new Challenge();
			// Slot names are built from the index counted from 1. Index 0 gives "Achievement_001",
			// and a tenth slot would be looked up as "Achievement_0010".
			newChallenge._gameobject = MRHelper.FindInChildren(this.gameObject, "Achievement_00"+(index+1).ToString(),false);
			newChallenge._discription = MRHelper.FindInChildren(newChallenge._gameobject, "Label_Discription", false).GetComponent<UILabel>();
			newChallenge._progressSlider = MRHelper.FindInChildren(newChallenge._gameobject,"ProgressBar",false).GetComponent<UISlider>();
			newChallenge._progressLabel = MRHelper.FindInChildren(newChallenge._gameobject,"Label_Progress",false).GetComponent<UILabel>();
			newChallenge._rewardLabel =  MRHelper.FindInChildren(newChallenge._gameobject,"Label_RewardCoins",false).GetComponent<UILabel>();
			newChallenge._closeBtn = MRHelper.FindInChildren(newChallenge._gameobject,"GUI_X",false);
			newChallenge._name = MRHelper.FindInChildren(newChallenge._gameobject,"Label_Title",false).GetComponent<UILabel>();
			newChallenge._collectBtn = MRHelper.FindInChildren(newChallenge._gameobject,"GUI_Collect",true);
			// All slots share these two handlers. The handlers tell the slots apart by comparing
			// the pressed object with each slot's buttons.
			UIEventListener.Get(newChallenge._closeBtn).onPress = buttonCancleChallenge;
			UIEventListener.Get(newChallenge._collectBtn).onPress = buttonCollectChallenge;
			// Slots start hidden, and RefreshUI turns on only as many as there are profiles.
			MRHelper.MRHideController(newChallenge._gameobject);
			_dailyChallenges.Add(newChallenge);
		}
		
		// At most one challenge is created per call, even when several are missing.
		if(!isHasChallenge())
			createChallenge();
		
		((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateChallengeNotification();
		
		_closeButton = MRHelper.FindInChildren(this.gameObject,"GUI_X",false);
        _tip = MRHelper.FindInChildren(this.gameObject, "Label_NewTitleEveryDay", true);
		UIEventListener.Get(_closeButton).onPress = buttonClosePress;
	}
	
	public override void MREnter()
	{
		base.MREnter();		
		RefreshUI();
	}
	
	/// <summary>
	/// Repeats the check from start time so a new day can add a challenge without rebuilding the
	/// slots.
	/// </summary>
	public void ResetDailyChallenge()
	{
		if(!isHasChallenge())
			createChallenge();

		((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateChallengeNotification();
	}

	
	public override void MRReset()
	{
		base.MRReset();	
		
		// Only the stored challenge descriptions are cleared here; ChallengeProfiles is not
		// touched by this method.
		Singleton<MRData>.Instance.UserProfile.ChallengeDiscription.Clear();
	}
	
	/// <summary>
	/// Expects no more profiles than _challengeNum, because profile i is drawn directly into
	/// _dailyChallenges[i].
	/// </summary>
	void RefreshUI()
	{
		// The tip label is shown only while fewer than _challengeNum challenges exist.
		if(Singleton<MRData>.Instance.UserProfile.ChallengeProfiles.Length < _challengeNum)
		{
			MRHelper.MRShowController(_tip);
		}
		else
		{
			MRHelper.MRHideController(_tip);
		}
		 
		// Every slot is turned off first, so a slot left over after a cancel stays hidden.
		foreach(Challenge c in _dailyChallenges)
			c._gameobject.SetActive(false);
		
		for(int i =0; i < Singleton<MRData>.Instance.UserProfile.ChallengeProfiles.Length;i++)
		{
			_dailyChallenges[i]._gameobject.SetActive(true);
			ChallengeInfo info = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(Singleton<MRData>.Instance.UserProfile.ChallengeProfiles[i].xmlId);
			
			MRHelper.MRShowController(_dailyChallenges[i]._gameobject);
		
			// id is the slot's index into ChallengeProfiles, and the cancel and collect handlers
			// use it to reach the profile.
			_dailyChallenges[i].id = i;
			// The target count info._num is passed in as the format argument.
			_dailyChallenges[i]._discription.text = string.Format(info._discription, info._num);
			// Float division gives the slider fraction: 3 of 5 gives 0.6. A target of zero would
			// give infinity or NaN.
			_dailyChallenges[i]._progressSlider.value = (float)Singleton<MRData>.Instance.UserProfile.ChallengeProfiles[i].completeNum/(float)info._num;
			_dailyChallenges[i]._progressLabel.text = Singleton<MRData>.Instance.UserProfile.ChallengeProfiles[i].completeNum.ToString()+" / "+info._num.ToString();
			_dailyChallenges[i]._rewardLabel.text = info._coins.ToString();
			_dailyChallenges[i]._name.text = info._name;
			// Once completeNum reaches the target, the collect button replaces the progress bar.
			// For example, 5 of 5 shows collect and 4 of 5 shows the bar.
			if(Singleton<MRData>.Instance.UserProfile.ChallengeProfiles[i].completeNum >= info._num)
			{
				_dailyChallenges[i]._collectBtn.SetActive(true);
				_dailyChallenges[i]._progressSlider.gameObject.SetActive(false);
				
			}
			else
			{
				_dailyChallenges[i]._collectBtn.SetActive(false);
				_dailyChallenges[i]._progressSlider.gameObject.SetActive(true);
			}
			
			
			
		}
		
		
		// isNew is cleared before logging, so each challenge logs "new_challenge" only once.
		foreach(var item in Singleton<MRData>.Instance.UserProfile.ChallengeProfiles)
		{
			if(item.isNew)
			{
				item.isNew = false;
				item.LogChallengeEvent("new_challenge");
			}

		    // The save runs inside the loop, once per profile, whether or not a flag changed.
		    Singleton<MRData>.Instance.UserProfile.saveChallengeProfilesTostorage();
		}
		
		((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateChallengeNotification();
	}
	
	/// <summary>
	/// Returns true when no challenge should be created. That is the case when the full count
	/// already exists (and the challenge day is saved), or when the stored day matches today. Only
	/// DayOfYear is compared, so the same day number in another year also counts as a match.
	/// </summary>
	bool isHasChallenge()
	{
		if(Singleton<MRData>.Instance.UserProfile.ChallengeProfiles.Length >= _challengeNum)
		{
			Singleton<MRData>.Instance.UserProfile.SaveChallengeDay();
			return true;
		}
		else
		{
			if(Singleton<MRData>.Instance.UserProfile.LoadChallengeDay() == System.DateTime.Now.DayOfYear)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Builds the indices 0..Count-1 for all definitions, removes those already in use, and picks
	/// one of the rest at random. For example, 10 definitions with 3 in use leave 7 candidates.
	/// </summary>
	void createChallenge()
	{
		MRChallengeProfile profile = new MRChallengeProfile();
		
		// The new profile's id is the current array length, which is the next slot index.
		profile.id = Singleton<MRData>.Instance.UserProfile.ChallengeProfiles.Length;
		profile.completeNum = 0;
		List<int> allChallengeIndex = new List<int>();
		int[] curChallengeIndex = Singleton<MRData>.Instance.UserProfile.CurrentChallengeID();
		for(int i=0; i<ChallengeInfoMgr.GetInstance()._infos.Count; i++)
			allChallengeIndex.Add(i);	
		
		for(int i=0; i<curChallengeIndex.Length;i++)
			if(allChallengeIndex.Contains(curChallengeIndex[i]))
				allChallengeIndex.Remove(curChallengeIndex[i]);
		
		// The integer Random.Range excludes its upper bound, so every remaining index can be
		// picked. If every definition is already in use, the list is empty and indexing it throws.
		profile.xmlId = allChallengeIndex[UnityEngine.Random.Range(0,allChallengeIndex.Count)];
		Singleton<MRData>.Instance.UserProfile.CreateNewChallenge(profile);
		profile.LogChallengeEvent("challenge_created");
	}
	
	
	
	/// <summary>
	/// The pop-up is hidden only when pressCheck accepts the press.
	/// </summary>
	void buttonClosePress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj,pressed))
		{
			_uiManager.hidePopUI(MRUIType.UIDailyChallenge,0.5f, false);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}
	
	void buttonCancleChallenge(GameObject obj, bool pressed)
	{
		if(pressCheck(obj,pressed))
		{
			// Looks for the slot whose close button was pressed and cancels the profile at that
			// slot's index.
			foreach(Challenge item in _dailyChallenges)
			{
				if(item._closeBtn == obj)
				{
					Singleton<MRData>.Instance.UserProfile.CancleChallenge(item.id);
					// RefreshUI lays the slots out again from the updated profile array, then
					// returns so no other slot is checked.
					RefreshUI();
					return;
				}
			}
		}
	}
	
	void buttonCollectChallenge(GameObject obj, bool pressed)
	{
		if(pressCheck(obj,pressed))
		{
			foreach(Challenge item in _dailyChallenges)
			{
				if(item._collectBtn == obj)
				{
					// finish is set before CompleteChallenge. The user data is then sent through
					// the net request manager, and both the challenge list and the common menu's
					// user info are redrawn.
					Singleton<MRData>.Instance.UserProfile.ChallengeProfiles[item.id].finish = true;
					Singleton<MRData>.Instance.UserProfile.CompleteChallenge(item.id);
					Singleton<CALVINEX.NetRequestManager>.Instance.UpdateUserData();
					RefreshUI();

					((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).RefreshUserInfo();

					
					// Each collect button belongs to exactly one slot, so the first match ends the
					// search.
					return;
				}
			}
		}
	}
}
