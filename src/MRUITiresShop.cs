/*
 * Fatigue shop popup that sells fatigue recovery for crystals and, outside the Chinese build,
 * offers a rewarded-video option. MRStart builds two FatigueItem entries from one Button_fatigue
 * object and sends clicks on either entry to OnBuyFatigueBtnClick. Each time the popup is entered,
 * JudgePanelTab picks a tab from the current monster's fatigue, and RefreshUI sets positions and
 * prices from the rank 0 record of goods type 3 and the needed fatigue. Callers can register ok
 * and cancel callbacks through SuccessAction. A successful buy runs and clears the ok callbacks,
 * and closing runs and clears the cancel callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CALVINEX;

public class MRUITiresShop : MRUIPopBase
{
	public GameObject Shop1Tab;
	public GameObject Shop2Tab;
	public GameObject ChangeRacerBtn;
	public GameObject ClosePanelBtn;
	public GameObject CloseBtn;
	
	private GameObject videoLabel;
	private GameObject webLabel;
	
	private MRUICommon mMRUICommon;
	private MRUICommonMenu mMRUICommonMenu;

	/// <summary>
	/// Goods entry of type 3, loaded in MRStart. Every price and count comes from its rank 0
	/// record, so it must be set before RefreshUI runs or any buy click arrives.
	/// </summary>
	private CurrencyNodeInfo _nodeInfo;
	
	/// <summary>
	/// One purchase option. button and buttonBuy both lead to OnBuyFatigueBtnClick, which finds the
	/// item by either object. RefreshUI rewrites price and num each time the popup is entered.
	/// </summary>
	public class FatigueItem
	{
		public int id;
		public GameObject button;
		public GameObject buttonBuy;
		public UILabel cost;
		public UILabel count;
		public int     price;
		public int     num;
	}
	
	public Action okCallback;
	public Action cancleCallback;
	public Action<GameObject> okCallbackObj;
	public Action<GameObject> cancleCallbackObj;
	/// <summary>
	/// Passed to the GameObject callbacks when they fire. It is set only by the three-argument
	/// SuccessAction and is cleared together with those callbacks.
	/// </summary>
	private GameObject callbackButton;
	/// <summary>
	/// Row width used to place the two items. With 600, RefreshUI puts them at x = -100 and x =
	/// +100 (600 / 6 = 100).
	/// </summary>
	private float length = 600f;
	/// <summary>
	/// Holds exactly two items after MRStart. RefreshUI indexes 0 and 1 directly, so it must not
	/// run before MRStart.
	/// </summary>
	private List<FatigueItem> fatigueBtns = new List<FatigueItem> ();
	
	public override void MRStart(){
		// Starts the ad provider so OnChangeRacerBtnClick can call ShowVideo later.
		Singleton<MRAdFyber>.Instance.MRStart();
		
		MRHelper.MRHideController(Shop1Tab); 
		MRHelper.MRHideController(Shop2Tab);
		
		mMRUICommon = (MRUICommon)_uiManager.getUIByType(MRUIType.UICommon);
		mMRUICommonMenu = (MRUICommonMenu)_uiManager.getUIByType(MRUIType.UICommonMenu);
		
		
		UIEventListener.Get( ChangeRacerBtn ).onClick        = OnChangeRacerBtnClick;
		UIEventListener.Get( CloseBtn ).onClick              = OnClosePanelBtnClick;
		
		_nodeInfo       = CurrencyInfoMgr.GetInstance().GetGoodsBytype(3);
		
		GameObject template = MRHelper.FindInChildren (gameObject, "Button_fatigue", true);
		// Item 1 reuses the scene object itself. Item 2 is a clone placed under the same parent,
		// with local rotation and scale copied so it matches the original.
		for (int i = 1; i <= 2; i++) 
		{
			FatigueItem item = new FatigueItem ();
			if (i == 1)
			{
				item.button = template;
			} else 
			{
				item.button = Instantiate(template) as GameObject;
				item.button.transform.parent = template.transform.parent;
				item.button.transform.localRotation = template.transform.localRotation;
				item.button.transform.localScale = template.transform.localScale;
			}
			
			item.cost = MRHelper.FindInChildren(item.button, "Label_amount", true).GetComponent<UILabel>();
			item.count = MRHelper.FindInChildren(item.button, "count", true).GetComponent<UILabel>();
			item.id = i;
			
			item.count.text = "X" + _nodeInfo.GetInfoByRank(0).Count.ToString();
			item.price = _nodeInfo.GetInfoByRank(0).FatigueCrystals;
			item.cost.text = item.price.ToString();
			
			
			item.buttonBuy = MRHelper.FindInChildren(item.button, "button_buy", true);
			UIEventListener.Get(item.button).onClick = OnBuyFatigueBtnClick;
			UIEventListener.Get(item.buttonBuy).onClick = OnBuyFatigueBtnClick;
			fatigueBtns.Add (item);
		}
		
		ClosePanelBtn.SetActive(false);
		
		// In the Chinese build the video button and its two description labels are hidden. Each
		// label is looked up by name and skipped if it is not found.
		if(Global.language == LanguageENUM.CHINESE){   
			ChangeRacerBtn.SetActive(false);
			
			videoLabel = MRHelper.FindInChildren(gameObject, "Label_VieoDisc", true);
			webLabel = MRHelper.FindInChildren(gameObject, "Label_ConnectDisc", true);

			if(videoLabel != null){
				videoLabel.SetActive(false);
			}
			
			if(webLabel != null){
				webLabel.SetActive(false);
			}
			
		}
		
		base.MRStart();
	}
	
	/// <summary>
	/// When the language is not Chinese, or the need is 0 or 1, only item 0 is shown, centred at x
	/// = 0 with the single-unit offer. Otherwise item 1 sells the whole need. For example, with
	/// FatigueCrystals 5, Count 1 and need 3, item 1 costs 15 and shows X3.
	/// </summary>
	private void RefreshUI()
	{
		if (Global.language == LanguageENUM.CHINESE)
		{
			int num = Singleton<MRData>.Instance.UserProfile.GetNeedFatigue();
			if (num <= 1)
			{
				Vector3 localPos = fatigueBtns[0].button.transform.localPosition;
				fatigueBtns[0].button.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
				fatigueBtns[0].price = _nodeInfo.GetInfoByRank(0).FatigueCrystals;
				fatigueBtns[0].cost.text = fatigueBtns[0].price.ToString();
				fatigueBtns[0].num = _nodeInfo.GetInfoByRank(0).Count;
				fatigueBtns[0].count.text = "X" + fatigueBtns[0].num;
				
				fatigueBtns[1].button.SetActive(false);
			}
			else 
			{
				fatigueBtns[1].button.SetActive(true);
				Vector3 localPos = fatigueBtns[0].button.transform.localPosition;
				float x = length / ((3) * 2);
				fatigueBtns[0].button.transform.localPosition = new Vector3(-x, localPos.y, localPos.z);
				fatigueBtns[0].price = _nodeInfo.GetInfoByRank(0).FatigueCrystals;
				fatigueBtns[0].cost.text = fatigueBtns[0].price.ToString();
				fatigueBtns[0].num = _nodeInfo.GetInfoByRank(0).Count;
				fatigueBtns[0].count.text = "X" + fatigueBtns[0].num;
				
				fatigueBtns[1].button.transform.localPosition = new Vector3(x, localPos.y, localPos.z);
				fatigueBtns[1].price = _nodeInfo.GetInfoByRank(0).FatigueCrystals * num;
				fatigueBtns[1].cost.text = fatigueBtns[1].price.ToString();
				fatigueBtns[1].num = _nodeInfo.GetInfoByRank(0).Count * num;
				fatigueBtns[1].count.text = "X" + fatigueBtns[1].num;
			}
		}
		else
		{
			int num = Singleton<MRData>.Instance.UserProfile.GetNeedFatigue();
				Vector3 localPos = fatigueBtns[0].button.transform.localPosition;
				fatigueBtns[0].button.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
				fatigueBtns[0].price = _nodeInfo.GetInfoByRank(0).FatigueCrystals;
				fatigueBtns[0].cost.text = fatigueBtns[0].price.ToString();
				fatigueBtns[0].num = _nodeInfo.GetInfoByRank(0).Count;
				fatigueBtns[0].count.text = "X" + fatigueBtns[0].num;
				
				fatigueBtns[1].button.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// The tab and prices are refreshed before the base class enter runs.
	/// </summary>
	public override void MREnter (){
		JudgePanelTab();
		RefreshUI();
		
		base.MREnter();
	}
	
	public override void MRLeave (){
		base.MRLeave();
	}
	
	public override void MRReset (){
		base.MRReset();
	}
	
	public override void MRUpdate (){
		base.MRUpdate();
	}	
	
	private void HidePanel(){
		MRHelper.MRHideController(gameObject); 
	}
	
	private void ShowPanel(){
		MRHelper.MRShowController(gameObject);
	}
	
	/// <summary>
	/// Shows Tab_1 while the current monster's fatigue is not full and Tab_2 once it is full.
	/// Either way the panel itself is shown.
	/// </summary>
	private void JudgePanelTab(){
		
		if(!Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.IsFatigueFull){
			OpenShopWithTab(PanelTab.Tab_1);
		}
		else{
			OpenShopWithTab(PanelTab.Tab_2);
		}
	}	
	
	private void OpenShopWithTab(PanelTab Tab)
	{
		ShowPanel();
		switch(Tab){
		case PanelTab.Tab_1:
			Shop1Tab.SetActive(true);
			Shop2Tab.SetActive(false);
			break;
		case PanelTab.Tab_2:
			Shop1Tab.SetActive(false);
			Shop2Tab.SetActive(true);
			break;
		default:
			Shop1Tab.SetActive(false);
			Shop2Tab.SetActive(false);
			break;
			
		}
	}

	/// <summary>
	/// Needs internet access and a successful ShowVideo call. Otherwise it shows tip text 386 and
	/// returns. OnAdFinish is subscribed only after the video starts.
	/// </summary>
	private void OnChangeRacerBtnClick(GameObject go)
	{
		if (NetworkUtility.HasInternet ()!=true) 
		{
			_uiManager.openTopUI(MRUIType.UITip, 0f, true);
			string text = Singleton<MRLanguage>.Instance.GetText(386);
			((MRUITipPanel)(_uiManager.getUIByType(MRUIType.UITip))).ShowTip(text, true);
			return;
		}

		if (!Singleton<MRAdFyber>.Instance.ShowVideo() )
		{
			_uiManager.openTopUI(MRUIType.UITip, 0f, true);
			string text = Singleton<MRLanguage>.Instance.GetText(386);
			((MRUITipPanel)(_uiManager.getUIByType(MRUIType.UITip))).ShowTip(text, true);
			
			return;
		}

		Singleton<MRAdFyber>.Instance.AdFinishedSuccess += this.OnAdFinish;
		
	}

	/// <summary>
	/// For a finished video, recovers fatigue at a gold cost of 0, refreshes both currency bars,
	/// this shop and the win/lose panel, and shows the received tip with amount 1 when allowed. The
	/// handler unsubscribes on every call, whether or not the video finished.
	/// </summary>
	public void OnAdFinish(MRAdFormat format, bool finish, int value)
	{
		if (finish)
		{
			switch (format)
			{
			case MRAdFormat.MRVideo:
				Singleton<MRData>.Instance.UserProfile.RecoverFatigueByGold(0);
				if (mMRUICommon != null)
				{
					mMRUICommon.RefreshUserInfo();
				}
				
				if (mMRUICommonMenu != null )
				{
					mMRUICommonMenu.RefreshUserInfo();
				}
				
				JudgePanelTab();
				RefreshUI();
				((MRUIWinLose)(_uiManager.UIs[Convert.ToInt32(MRUIType.UIWinLose)])).RefreshUserInfo();
				
				if (((MRUITipPanel)(_uiManager.UIs[Convert.ToInt32(MRUIType.UITip)])).CanShowReceive)
				{
			    	((MRUITipPanel)(_uiManager.UIs[Convert.ToInt32(MRUIType.UITip)])).ShowReceived(2, 1);
			    	_uiManager.openTopUI(MRUIType.UITip, 0.0f, false);
				}
				break;
				
			}
		}
		Singleton<MRAdFyber>.Instance.AdFinishedSuccess -= this.OnAdFinish;
	}	

	private void OnClosePanelBtnClick(GameObject go)
	{
		// Hides first, drops the ok callbacks, then runs and clears the cancel callbacks. A second
		// close therefore does not fire them again.
		_uiManager.hidePopUI(MRUIType.UITiresShop, 0.3f, false);
		okCallback = null;
		okCallbackObj = null;
		if (cancleCallback != null)
		{
			cancleCallback ();
			cancleCallback = null;
		}
		if (cancleCallbackObj != null) 
		{
			cancleCallbackObj(callbackButton);
			cancleCallbackObj = null;
			callbackButton = null;
		}
	}
	
	
	/// <summary>
	/// A num of 1 buys one unit at the rank 0 price. Any other num buys the current GetNeedFatigue
	/// amount at num × price in a single call. If payment fails, this popup closes and the crystal
	/// shop opens.
	/// </summary>
	private void OnBuyFatigueBtnClick(GameObject go)
	{
		foreach (FatigueItem item in fatigueBtns)
		{
			if (item.button == go || item.buttonBuy == go)
			{				
				int num = (item.num == 1) ? 1 : Singleton<MRData>.Instance.UserProfile.GetNeedFatigue();
				int price = _nodeInfo.GetInfoByRank(0).FatigueCrystals;
				
				if ((num == 1 && Singleton<MRData>.Instance.UserProfile.RecoverFatigueByGold(price))
					|| (num  > 1 && Singleton<MRData>.Instance.UserProfile.RecoverAllFatigueByGold(num * price)))
				{
					
#region	            first,update my info,refresh UI
					if (mMRUICommon != null)
					{
						mMRUICommon.RefreshUserInfo();
					}
					// Saves right after payment so the new profile state is stored before any
					// callback runs.
					Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();
					
#endregion
					// With no callbacks registered, the shop stays open, refreshes, and shows the
					// received tip with the bought amount. If a caller is waiting, the shop closes
					// instead.
					if(okCallback == null && okCallbackObj == null){	
						JudgePanelTab();
						
						RefreshUI();
						
						if (((MRUITipPanel)(_uiManager.UIs[Convert.ToInt32(MRUIType.UITip)])).CanShowReceive)
						{
				    		((MRUITipPanel)(_uiManager.UIs[Convert.ToInt32(MRUIType.UITip)])).ShowReceived(2, num);
				    		_uiManager.openTopUI(MRUIType.UITip, 0.0f, false);
						}
					} else 
					{
						_uiManager.hidePopUI(MRUIType.UITiresShop, 0.3f, false);
					}
					
					// Firing an ok callback also drops the matching cancel callback, so a later
					// close does not run it.
					if (okCallback != null)
					{
						okCallback ();
						okCallback = null;
						cancleCallback = null;
					}
					if (okCallbackObj != null) 
					{
						okCallbackObj(callbackButton);
						okCallbackObj = null;
						cancleCallbackObj = null;
						callbackButton = null;
					}
				}
				else
				{
					_uiManager.hidePopUI(MRUIType.UITiresShop, 0.3f, false);
					_uiManager.openPopUI(MRUIType.UICrystalShop, 0.0f, false);
					
				}
				
				JudgePanelTab();
			}
		}
		
	}
	/// <summary>
	/// The next successful buy runs ok, and the next close runs cancle. Either event clears both.
	/// </summary>
	public void SuccessAction(Action ok, Action cancle)
	{
		okCallback = ok;
		cancleCallback = cancle;
	}
	public void SuccessAction(Action<GameObject> ok, Action<GameObject> cancle, GameObject obj)
	{
		okCallbackObj = ok;
		cancleCallbackObj = cancle;
		callbackButton = obj;
	}
}
