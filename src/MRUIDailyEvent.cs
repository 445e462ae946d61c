/*
 * Daily login reward pop-up laid out as a row of cells named DAY1, DAY2 and so on, plus an Extra
 * cell. MREnter works out today's cell from the profile count, attaches the tap handler to it,
 * draws the markers for collected and due cells, and fills every cell through InitUI. A tap either
 * claims a fixed reward through GetTodayReward, which records the day and increments the count, or
 * rolls a random coin or crystal amount for the loot-drop pop-up. A profile-update handler,
 * registered in MRStart and removed in OnDestroy, undoes the count increment when the update
 * reports failure.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// References to one day cell, gathered in MREnter: the cell itself, its collect button and its
/// selection marker.
/// </summary>
public class MRDailyInfo
{
	public GameObject button;
	public GameObject buttonCollect;
	public GameObject selectIcon;
}
public class MRUIDailyEvent : MRUIPopBase {

	GameObject _closeButton;
	/// <summary>
	/// One entry per DAYn cell in order, so index i is the cell for day i+1.
	/// </summary>
	List<MRDailyInfo> _dailyEventReward;
	UIScrollView _scrollView;
	UIGrid _grid;
	/// <summary>
	/// Number of grid children, used as the content width in cells when the scroll amount is
	/// computed.
	/// </summary>
	int _childcount;
	int _curCount;
	/// <summary>
	/// Set when getReward rolls a random reward, and passed on to DailyEventReward by
	/// GetTodayReward.
	/// </summary>
	MRCurrencyType _randomType;
	int _randomAmount;
	
	/// <summary>
	/// References for one reward cell, filled by InitUI. Item is the parent for a prefab that is
	/// instantiated for award type 4.
	/// </summary>
	public class DailyUIItem
	{
		public GameObject Obj;
		public UISprite Icon;
		public UILabel BonusAmount;
		public UILabel Description;
		public GameObject Item;
	}

	public override void MRStart()
	{
		_scrollView = this.gameObject.GetComponentInChildren<UIScrollView>();
		_grid = this.gameObject.GetComponentInChildren<UIGrid>();
		_childcount = _grid.transform.childCount;
		_closeButton = MRHelper.FindInChildren(this.gameObject, "GUI_X",false);
		_dailyEventReward = new List<MRDailyInfo>();
		UIEventListener.Get(_closeButton).onPress = buttonClosePress;
		base.MRStart();
		// Subscribes to profile-update results so that a failed claim can be undone.
		RegistEvent();
	}

	/// <summary>
	/// Undoes the count increment made in GetTodayReward when the update fails. It does this only
	/// while this pop-up is the active UI, so failures that arrive while another UI is active are
	/// not handled here.
	/// </summary>
	private void HandlerUpdateEvent(object obj, CALVINEX.UpdateProfileArg arg)
	{
		if(_uiManager.CurrentActiveUI ==  this)
		{	
			if(arg.code != CALVINEX.NetCode.RespondSuccess)
			{
				//还原
				Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count --;
				Debug.Log("Get Reward Error !");
			}
		}
	}

	public void RegistEvent()
	{
		// Removing the handler before adding it keeps a single subscription even if RegistEvent
		// runs more than once. Removing a handler that is not subscribed does nothing on a C#
		// event.
		UnRegistEvent();
		
		Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler += HandlerUpdateEvent;
	}

	public void UnRegistEvent()
	{
		if(Singleton<CALVINEX.MREventSystem>.Instance != null)
		{
			Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler -= HandlerUpdateEvent;
		}

	}

	/// <summary>
	/// Fills cells from DailyEventInfo ids 0, 1, 2 and so on until an id has no info. The first id
	/// without a matching DAYn cell is drawn into Extra and ends the loop. For example, with DAY1
	/// to DAY7, ids 0 to 6 fill the days and id 7 fills Extra.
	/// </summary>
	void InitUI()
	{
		// value switches to the alternate "New" fields once the stored count exceeds MaxCount. For
		// example, with MaxCount 7, a count of 8 selects them.
		bool value = false;
		if (Singleton<MRData>.Instance.UserProfile.DailyEventProfile != null && Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count > DailyEventInfoMgr.MaxCount)
		{
			value = true;
		}
		int iCount = 0;
		while (true) 
		{
			DailyEventInfo info = DailyEventInfoMgr.GetInstance().getInfoById(iCount);
			if (info != null) 
			{
				string strDescription = !value ? info.MenuDescription : info.MenuDescriptionNew;
				if(strDescription != null)
				{
					// The config text stores line breaks as a backslash followed by n; these are
					// turned into real newlines.
					strDescription = strDescription.Replace ("\\n", "\n");
				}

				DailyUIItem item = new DailyUIItem();
				item.Obj = MRHelper.FindInChildren (this.gameObject, "DAY" + (iCount + 1).ToString(), false);
				
				if(item.Obj != null)
				{
					item.Item = item.Item = MRHelper.FindInChildren(item.Obj, "Item", false);
					item.Icon = MRHelper.FindInChildren(item.Obj, "GUI_Icon", false).GetComponent<UISprite>();
					if(value)
					{
						// For award type 4, the sprite icon is hidden and a loaded prefab is
						// instantiated under Item instead.
						if(info.AwardTypeNew == 4)
						{
							item.Icon.gameObject.SetActive (false);
							if(item.Item != null)
							{
								item.Item.SetActive(true);
								GameObject o1 = Singleton<CALVINEX.MRAssetManager>.Instance.Load(info.MenuAtlasNew) as GameObject;
								GameObject o2 = GameObject.Instantiate(o1) as GameObject;
								o2.transform.SetParent(item.Item.transform, false);
							}
						}
						else
						{
							item.Icon.gameObject.SetActive (true);
							if(item.Item != null)
							{
								item.Item.SetActive(false);
							}
						}
					}
					else
					{
						if(info.Awardtype == 4)
						{
							item.Icon.gameObject.SetActive (false);
							if(item.Item != null)
							{
								item.Item.SetActive(true);
								GameObject o1 = Singleton<CALVINEX.MRAssetManager>.Instance.Load(info.MenuAtlas) as GameObject;
								GameObject o2 = GameObject.Instantiate(o1) as GameObject;
								o2.transform.SetParent(item.Item.transform, false);
							}
						}
						else
						{
							item.Icon.gameObject.SetActive (true);
							if(item.Item != null)
							{
								item.Item.SetActive(false);
							}
						}
					}
					item.BonusAmount = MRHelper.FindInChildren (item.Obj, "Label_BonusAmount", false).GetComponent<UILabel>();
					item.Description = MRHelper.FindInChildren (item.Obj, "Label_Discription", false).GetComponent<UILabel>();
				}
				else
				{
					// There is no DAYn cell for this id, so its info is drawn into the Extra cell
					// and the loop stops.
					item.Obj = MRHelper.FindInChildren (this.gameObject, "Extra", false);
					if(item.Obj != null)
					{
						item.Icon = MRHelper.FindInChildren (item.Obj, "GUI_Icon", false).GetComponent<UISprite> ();
						item.Description = MRHelper.FindInChildren (item.Obj, "Label_Discription", false).GetComponent<UILabel> ();
						if(info.MenuAtlas != null)
						{
							GameObject go = Singleton<CALVINEX.MRAssetManager>.Instance.Load( !value ? info.MenuAtlas : info.MenuAtlasNew) as GameObject;
							item.Icon.atlas = go.GetComponent<UIAtlas>();	
						}
						if(info.MenuIcon != null)
						{
							item.Icon.spriteName = !value ? info.MenuIcon : info.MenuIconNew;
						}
						if(info.MenuDescription != null)
						{
							item.Description.text = strDescription;								
						}
					}	
					break;			
				}
				// The atlas, sprite, amount and description are applied after the type branch, so
				// cells of type 4 still get their hidden icon set up.
				if(info.MenuAtlas != null)
				{
					GameObject go = Singleton<CALVINEX.MRAssetManager>.Instance.Load( !value ? info.MenuAtlas : info.MenuAtlasNew) as GameObject;
					item.Icon.atlas = go.GetComponent<UIAtlas>();						
				}
				if(info.MenuIcon != null)
				{
					item.Icon.spriteName = !value ? info.MenuIcon : info.MenuIconNew;
				}
				if(info.MenuValue != null)
				{
					item.BonusAmount.text = !value ? info.MenuValue : info.MenuValueNew;			
				}
				if(info.MenuDescription != null)
				{
					item.Description.text = strDescription;			
				}
			} 
			else
			{
				break;
			}
			iCount++;
		}
	}

	/// <summary>
	/// Finds today's cell index. _curCount is count modulo (MaxCount + 1). If today's reward was
	/// already claimed, it steps back one. For example, a count of 3 with a claim still due gives
	/// index 3 (DAY4), and the same count after claiming gives index 2 (DAY3).
	/// </summary>
	public override void MREnter()
	{
		if (Singleton<MRData>.Instance.UserProfile.DailyEventProfile != null)
			_curCount = Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count % (DailyEventInfoMgr.MaxCount + 1);
		if (!Singleton<MRData>.Instance.UserProfile.CheckNeedDailyEventReward ()) {
			if (_curCount == 0) {
				// An index of 0 wraps to 7 before the decrement, which gives index 6.
				_curCount = 7;
			}
			_curCount --;
		}

		// The cells are gathered again on every enter. Only the cell where i equals _curCount + 1
		// gets the tap handler on its body. Every collect button gets getReward but starts hidden.
		_dailyEventReward.Clear ();
		int i = 1;
		while (true) {
			MRDailyInfo mrDailyInfo = new MRDailyInfo();
			mrDailyInfo.button = MRHelper.FindInChildren(this.gameObject,"DAY"+i,false);
			if (mrDailyInfo.button != null) {
				mrDailyInfo.buttonCollect = MRHelper.FindInChildren(mrDailyInfo.button,"GUI_Collect", false);
				mrDailyInfo.buttonCollect.SetActive(false);
				UIEventListener.Get(mrDailyInfo.buttonCollect).onPress = getReward;
			} else {
				break;
			}
			mrDailyInfo.selectIcon = MRHelper.FindInChildren(mrDailyInfo.button,"Select",true);
			_dailyEventReward.Add(mrDailyInfo);
			if (_curCount + 1 == i) {
				UIEventListener.Get(mrDailyInfo.button).onPress = getReward;
			}
			i ++;
		}

		// English builds claim a fixed reward on opening without a tap.
		if (Global.language == LanguageENUM.ENGLISH && !IsRandomReward(Singleton<MRData>.Instance.UserProfile.GetTodayDailyEventInfo())) {
			GetTodayReward();
		}
		// ShowRewardHasCollect has to run first, because ShowRewardCanCollect then adjusts the
		// marker that it has just reset.
		ShowRewardHasCollect ();
		ShowRewardCanCollect ();

		base.MREnter();
		// InitUI runs after base.MREnter. isgetReward then clears the stage's daily-reward
		// notification.
		InitUI();
		isgetReward();
	}

	public override void MRLeave()
	{
		base.MRLeave();
	}

	public override void MRReset()
	{	
		base.MRReset();	
	}

	public override void MRUpdate ()
	{
		base.MRUpdate();
	}

	void buttonClosePress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj,pressed))
		{
			_uiManager.hidePopUI(MRUIType.UIDailyEvent,0.5f, false);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
		
	}


	/// <summary>
	/// Returns true only when the stored day of year is exactly yesterday's. Across a year change,
	/// such as day 1 after day 365, the difference is negative and it returns false.
	/// </summary>
	bool isContinue()
	{
		MRDailyEventProfile profile =  Singleton<MRData>.Instance.UserProfile.DailyEventProfile;
		int date = (int)System.DateTime.Now.DayOfYear;
		if(date - profile.date == 1)
			return true;
		return false;
	}

	void isgetReward()
	{
		MRDailyEventProfile profile =  Singleton<MRData>.Instance.UserProfile.DailyEventProfile;
		((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateDailyRewardsNotification(false);
	}

	/// <summary>
	/// Adjusts count by the number of days since the stored day. One day later, a count of 8 drops
	/// back to 7. A gap of more than one day resets it to 0. The same day, or a negative
	/// difference, leaves it unchanged.
	/// </summary>
	void checkContinue()
	{
		MRDailyEventProfile profile =  Singleton<MRData>.Instance.UserProfile.DailyEventProfile;
		int date = (int)System.DateTime.Now.DayOfYear;
		if(date - profile.date == 1)
		{
			if(profile.count == 8)
				profile.count = 7;
		}
		else if(date - profile.date > 1)
			profile.count = 0;
	}

	/// <summary>
	/// Past the fourth cell, scrolls so the current cell is in view. The drag amount is (_curCount
	/// - 4) cell widths divided by the scrollable width, which is all cells minus the panel width.
	/// For example, 7 cells of width 100 in a 400-wide panel at _curCount 6 give 200/300, about
	/// 0.67. It then marks cell _curCount - 1.
	/// </summary>
	void ShowReward()
	{
		_curCount = Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count % (DailyEventInfoMgr.MaxCount + 1);
		if (_curCount > 4) 
		{
			_scrollView.SetDragAmount((_curCount - 4) * _grid.cellWidth / (_childcount * _grid.cellWidth - _scrollView.panel.width), 0f, false);
		}
		for (int i = 0; i < _dailyEventReward.Count; i++) {
			if (i == _curCount - 1)
				_dailyEventReward [i].selectIcon.SetActive (true);
			else
				_dailyEventReward [i].selectIcon.SetActive (false);
		}
	}

	/// <summary>
	/// Type 3 rewards are rolled here and handed to the loot-drop pop-up, which opens in place of
	/// this one. Other reward types are claimed straight away.
	/// </summary>
	void getReward(GameObject obj, bool pressed)
	{
		if(pressCheck(obj,pressed))
		{
			DailyEventInfo info = Singleton<MRData>.Instance.UserProfile.GetTodayDailyEventInfo();
			if (IsRandomReward(info)) 
			{
				_uiManager.hidePopUI(MRUIType.UIDailyEvent,0f, false);
				_uiManager.openPopUI(MRUIType.UILootDrop, 0, true);
				// The integer Range(0, 2) returns 0 or 1, so the result is one of the enum's first
				// two values.
				_randomType = (MRCurrencyType) UnityEngine.Random.Range (0, 2);
				// The "New" minimum and maximum are used when CheckDailyEventDateNew is true. The
				// +1 is needed because the integer upper bound is exclusive, so a range of 10 to
				// 20 can yield 20.
				if(Singleton<MRData>.Instance.UserProfile.CheckDailyEventDateNew())
				{
					if(_randomType ==  MRCurrencyType.Coin)
						_randomAmount = UnityEngine.Random.Range (info.CoinValueMinNew, info.CoinValueMaxNew + 1);
					else if(_randomType ==  MRCurrencyType.Crystal)
						_randomAmount = UnityEngine.Random.Range (info.CrystalValueMinNew, info.CrystalValueMaxNew + 1);
				}
				else
				{
					if(_randomType ==  MRCurrencyType.Coin)
						_randomAmount = UnityEngine.Random.Range (info.CoinValueMin, info.CoinValueMax + 1);
					else if(_randomType ==  MRCurrencyType.Crystal)
						_randomAmount = UnityEngine.Random.Range (info.CrystalValueMin, info.CrystalValueMax + 1);
				}
				((MRUILootDrop)_uiManager.UIs[Convert.ToInt32(MRUIType.UILootDrop)]).InitReward(_randomType, _randomAmount);
			} 
			else 
			{
				GetTodayReward ();
				ShowRewardHasCollect ();
			}

			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}

	/// <summary>
	/// Changes nothing in the profile unless a reward is due. Otherwise it stores today's day and
	/// year from UnbiasedTime and builds rewardDate as the year digits followed by the unpadded day
	/// digits. It then increments count before the reward request is made.
	/// </summary>
	public void GetTodayReward()
	{
		if (Singleton<MRData>.Instance.UserProfile.CheckNeedDailyEventReward ()) {
			MRDailyEventProfile profile = Singleton<MRData>.Instance.UserProfile.DailyEventProfile;
			profile.date = UnbiasedTime.Instance.Now().DayOfYear;
			profile.year = UnbiasedTime.Instance.Now().Year;
			profile.rewardDate = profile.year.ToString() + profile.date.ToString();
			profile.count ++;
			// Offline, the increment is undone and a localized tip is shown. Online,
			// HandlerUpdateEvent undoes it if the profile update reports failure.
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				Singleton<MRData>.Instance.UserProfile.DailyEventReward (_randomType, _randomAmount);
			}
			else
			{
				Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count --;
				string text = Singleton<MRLanguage>.Instance.GetText(387);
				_uiManager.ShowTip (text);
			}
			((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).RefreshUserInfo();
		}
		((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).updateDailyRewardsNotification(true);
	}

	private bool IsRandomReward(DailyEventInfo info)
	{
		if (info == null)
			return false;
		if (Singleton<MRData>.Instance.UserProfile.CheckDailyEventDateNew())
			return info.AwardTypeNew == 3;
		return info.Awardtype == 3;
	}

	/// <summary>
	/// Claims today's reward using the current _randomType and _randomAmount, then plays the title
	/// sound.
	/// </summary>
	public void GetTodayRewardConfirm(GameObject obj, bool pressed)
	{
		if(pressCheck(obj,pressed))
		{
			GetTodayReward();
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}

	/// <summary>
	/// Marks today's cell using the same index rule as MREnter. When the reward is already claimed,
	/// the marker is shown with its sprite. When it is still due, the marker object is active but
	/// its sprite is hidden.
	/// </summary>
	void ShowRewardCanCollect()
	{
		if (Singleton<MRData>.Instance.UserProfile.DailyEventProfile != null)
			_curCount = Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count % (DailyEventInfoMgr.MaxCount + 1);

		if (!Singleton<MRData>.Instance.UserProfile.CheckNeedDailyEventReward ()) {
			if (_curCount == 0) {
				_curCount = 7;
			}
			_curCount --;
			_dailyEventReward [_curCount].selectIcon.SetActive (true);
			_dailyEventReward [_curCount].selectIcon.GetComponent<UISprite> ().enabled = true;
		} else {
			_dailyEventReward [_curCount].selectIcon.SetActive (true);
			_dailyEventReward [_curCount].selectIcon.GetComponent<UISprite> ().enabled = false;
		}
	}

	/// <summary>
	/// Shows the markers on every cell before _curCount, hides the markers on the rest and hides
	/// every collect button. Only the cell that is still due then gets its collect button back. For
	/// example, a count of 2 with a claim due marks cells 0 and 1 and shows collect on cell 2.
	/// </summary>
	void ShowRewardHasCollect()
	{
		if (Singleton<MRData>.Instance.UserProfile.DailyEventProfile != null)
			_curCount = Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count % (DailyEventInfoMgr.MaxCount + 1);
		for (int i = 0; i < _dailyEventReward.Count; i++) {
			if (i < _curCount) {
				_dailyEventReward[i].buttonCollect.SetActive(false);
				_dailyEventReward [i].selectIcon.SetActive (true);
				_dailyEventReward [i].selectIcon.GetComponent<UISprite> ().enabled = true;
			} else {
				_dailyEventReward[i].buttonCollect.SetActive(false);
				_dailyEventReward [i].selectIcon.SetActive (false);
				_dailyEventReward [i].selectIcon.GetComponent<UISprite> ().enabled = false;
			}
		}

		if (!Singleton<MRData>.Instance.UserProfile.CheckNeedDailyEventReward ()) {
			if (_curCount == 0) {
				_curCount = 7;
			}
			_curCount --;
			_dailyEventReward [_curCount].selectIcon.GetComponent<UISprite> ().enabled = true;
			_dailyEventReward[_curCount].buttonCollect.SetActive(false);
		} 
		else
		{
			_dailyEventReward[_curCount].buttonCollect.SetActive(true);
		}

	}

	/// <summary>
	/// Unsubscribes so the singleton's event no longer refers to this destroyed pop-up.
	/// </summary>
	void OnDestroy()
	{
		UnRegistEvent();
	}

}
