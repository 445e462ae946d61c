/*
 * Top-level panel that shows the outcome of a crystal purchase described by the static
 * gProductInfo, which must be set before the panel is entered. On entry, a product with an empty
 * ProductID is credited at once and shown as a success. Any other product shows the processing
 * state until a result handler records the outcome, awards crystals on success and logs analytics.
 * The three Show methods keep exactly one message visible and hide the ok button only while
 * processing. Pressing ok closes the panel, then restarts, continues or quits the race based on
 * the recorded result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MRUITransaction : MRUITopBase 
{
	private UILabel mCrystalAmount;
	
	/// <summary>
	/// Read by OnOkPressed. The result handlers set it, and it is reset to false after every ok
	/// press that passes pressCheck.
	/// </summary>
	private 		bool 			purchaseSuccess 				= false;
	private 		GameObject 		mOkButton 						= null;

	private 		GameObject 		mProcessingMessage 				= null;
	private 		GameObject 		mSuccessMessage 				= null;
	private 		GameObject 		mFailedMessage 					= null;
	
	/// <summary>
	/// Static so the opening code can assign it before the panel is entered. The result handlers
	/// use it without a null check.
	/// </summary>
	public static 	CurrencyInfo 	gProductInfo 					= null;
	
	private 		MRUICommon 		mCommonUI 						= null;
	private 		MRUICommonMenu 	mCommonUImenu 					= null;

	public override void MRStart ()
	{
		Debug.Log("Transaction Panel: Start");
		
		mCommonUI = 		(MRUICommon)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommon)];
		mCommonUImenu = 	(MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)];
		
		mOkButton = 		MRHelper.FindInChildren(gameObject, "okButton", true);
		
		mProcessingMessage = 	MRHelper.FindInChildren(gameObject, "Processing", true);
		mSuccessMessage = 		MRHelper.FindInChildren(gameObject, "TransationSuccess", true);
		mFailedMessage = 		MRHelper.FindInChildren(gameObject, "TransationFailed", true);
		mCrystalAmount = 		MRHelper.FindInChildren(gameObject, "label_CrystalAmount", false).GetComponent<UILabel>();
		
		UIEventListener.Get(mOkButton).onPress = OnOkPressed;
		
		ShowProcessingMessage();
		
		base.MRStart();
	}
	
	public override void MREnter(){
		Debug.Log("Transaction Panel: Enter");
		
		if (gProductInfo != null)
		{
			Debug.LogFormat("Transaction Panel: Purchasing product with ID {0}", gProductInfo.ProductID);
			
			mCrystalAmount.text = gProductInfo.GetCrystals.ToString();
			
			// An empty ProductID grants the crystals directly, without waiting for a store result.
			if (string.IsNullOrEmpty(gProductInfo.ProductID))
			{
				Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Crystal, gProductInfo.GetCrystals, string.Empty);
				
				ShowSuccessMessage();
			}
			else
			{
				ShowProcessingMessage();
			}
			
		}
		else
		{
			Debug.LogError("Transaction Panel: Need to set Product Info before opening.");
			ShowFailedMessage();
		}
		
		
		
		base.MREnter();
	}
	
	public override void MRLeave(){
		Debug.Log("Transaction Panel: Leave");
		
		// Resets the view so the next entry starts in the processing state.
		ShowProcessingMessage();
		
		
		base.MRLeave();
	}

	/// <summary>
	/// On success, shows the message, awards GetCrystals, refreshes both currency bars, and logs
	/// buy_crystals_success plus a charge event keyed by the crystal shop's OrderId. Any other
	/// result logs buy_crystals_failed.
	/// </summary>
	private void OnCrystalsPurchased(MRPurchaseResult result)
	{
		Debug.LogFormat("Transaction Panel: Purchase Result = {0}", result);
		
		// Succefful transaction
		if (result == MRPurchaseResult.Success)
		{
			ShowSuccessMessage();
			
			purchaseSuccess = true;
			
			Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Crystal, gProductInfo.GetCrystals, string.Empty);
			
			if (mCommonUI != null)
			{
				mCommonUI.RefreshUserInfo();
			}

			if (mCommonUImenu != null)
			{
				mCommonUImenu.RefreshUserInfo();
			}

			Dictionary<string, string> param = new Dictionary<string, string>();
			
			param.Add( "spent_money", gProductInfo.SpendMoney.ToString() );
			param.Add( "crystals_gained", gProductInfo.GetCrystals.ToString() );
			param.Add( "result", result.ToString() );
			
			Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_success", param);
			
			
			MRCrystalShop mrCrystalShop = (MRCrystalShop)_uiManager.getUIByType(MRUIType.UICrystalShop);
			string orderId = mrCrystalShop.OrderId;
			Singleton<MRAnalytics>.Instance.LogChargeSuccess(orderId,gProductInfo.Name + gProductInfo.SpendMoney.ToString() + "RMB");
		}
		else
		{
			ShowFailedMessage();
		
			purchaseSuccess = false;
			
			Dictionary<string, string> param = new Dictionary<string, string>();
			
			param.Add( "spent_money", gProductInfo.SpendMoney.ToString() );
			param.Add( "crystals_gained", gProductInfo.GetCrystals.ToString() );
			param.Add( "result", "failed" );
			
			Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_failed", param);
			
		}
	}

	
	/// <summary>
	/// Follows the same path as a successful OnCrystalsPurchased, but logs the literal success and
	/// sends no charge event.
	/// </summary>
	private void OnCrystalPurchasedSuccess()
	{
		ShowSuccessMessage();
		
		purchaseSuccess = true;
		
		Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Crystal, gProductInfo.GetCrystals, string.Empty);
		
		if (mCommonUI != null)
		{
			mCommonUI.RefreshUserInfo();
		}
		
		if (mCommonUImenu != null)
		{
			mCommonUImenu.RefreshUserInfo();
		}

		Dictionary<string, string> param = new Dictionary<string, string>();
			
		param.Add( "spent_money", gProductInfo.SpendMoney.ToString() );
		param.Add( "crystals_gained", gProductInfo.GetCrystals.ToString() );
		param.Add( "result", "success" );
			
		Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_success", param);
	}

	
	private void OnCrystalPurchasedFailed()
	{
		ShowFailedMessage();
		
		purchaseSuccess = false;
		
		Dictionary<string, string> param = new Dictionary<string, string>();
		
		param.Add( "spent_money", gProductInfo.SpendMoney.ToString() );
		param.Add( "crystals_gained", gProductInfo.GetCrystals.ToString() );
		param.Add( "result", "failed" );
		
		Singleton<MRAnalytics>.Instance.LogEvent("buy_crystals_failed", param);
		
	}
	
	//Show messages
	
	private void ShowProcessingMessage()
	{
		Debug.Log("Transaction Panel: Show Processing Message");
		
		mProcessingMessage.SetActive(true);
		mSuccessMessage.SetActive(false);
		mFailedMessage.SetActive(false);
		mOkButton.SetActive(false);
	}

	private void ShowSuccessMessage()
	{
		Debug.Log("Transaction Panel: Show Success Message");
		
		mProcessingMessage.SetActive(false);
		mSuccessMessage.SetActive(true);
		mFailedMessage.SetActive(false);
		mOkButton.SetActive(true);
	}

	private void ShowFailedMessage()
	{
		Debug.Log("Transaction Panel: Show Failed Message");
		
		mProcessingMessage.SetActive(false);
		mSuccessMessage.SetActive(false);
		mFailedMessage.SetActive(true);
		mOkButton.SetActive(true);
	}

	//On ok Pressed
	
	private void OnOkPressed(GameObject obj, bool pressed)
	{
		Debug.Log("Transaction Panel: Ok pressed");
		
		if (!pressCheck(obj, pressed))
		{
			return;
		}
		
		_uiManager.hideTopUI(MRUIType.UITransaction, 0f, true);
		
		// Outside a scene the panel only closes. In a race, success restarts and failure
		// continues. After the race has ended, success restarts and failure quits.
		if (MRScene.Instance) 
		{	
			if (MRScene.Instance.State == MRRaceState.InRace) 
			{
				if (purchaseSuccess) 
				{
					RestartLevel();
				} 
				else 
				{
					ConnitueLevel();
				}
			} else if (MRScene.Instance.State == MRRaceState.Ended) 
			{
				if (purchaseSuccess) 
				{
					RestartLevel();
				} 
				else 
				{
					QuitLevel();
				}
			}
		}
		
		purchaseSuccess = false;

		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);            
	}
    
	//Restart game	
	
	private void RestartLevel()
	{    	
		// Consumes fatigue only when the state is numerically past InRace. If Restart returns
		// false, pause and time scale are left unchanged.
		if ((int)MRScene.Instance.State > (int)MRRaceState.InRace)
		{
            Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
		}
		
		if (!MRScene.Instance.Restart())
		{
			return;
		}
		
		Time.timeScale = 1;
		
		MRScene.Instance.GamePause = false;
		
		MRScene.Instance.Counter.OnScreenDisplay.SetActive(true);
	}

	//Cancel Game Over, Continue
	
	private void ConnitueLevel()
	{
		MRScene.Instance.GamePause = false;
		
		MRScene.Instance.PrepareGame.SetCover(false);
		
		MRScene.Instance.ContinueGame();
		
		_uiManager.hidePopUI(MRUIType.UIPause, 0.0f, false);
		MRScene.Instance.Counter.OnScreenDisplay.SetActive(true);
	}

	private void QuitLevel()
	{
		MRScene scene = MRScene.Instance;
		
		// Quitting at or before InRace adds fatigue back to the current monster and saves.
		if ((int)scene.State <= (int)MRRaceState.InRace)
		{			
		    Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.AddFatigue();
		    Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();
			
		}
		
		scene.Quit();
		
		Time.timeScale = 1;
		
		MRScene.Instance.GamePause = false;
		
		MRFadeInOut m_fadeInOut = MRScene.Instance.FadeInOut;
		m_fadeInOut.FadeIn();
		m_fadeInOut.ShowLabel(false);
		// Loading waits for the fade-in. The callback destroys the shadow manager and MRData
		// objects, then loads the stage scene. For chapter 0 it also sets the start UI to UIStage.
		m_fadeInOut.onFadeIn = delegate {
			GameObject shadowObj = FS_ShadowManager.Manager().gameObject;
	        if (shadowObj != null)
	        {
	            DestroyObject(shadowObj);
	        }
	        if (Singleton<MRData>.Instance.gameObject != null)
	        {
	            DestroyObject(Singleton<MRData>.Instance.gameObject);
	        }

			if (Global.selectedChapter == CampaignInfoMgr.GetInstance().GetChapterById(0))
			{
				Global.startType = MRUIType.UIStage;
				Global.loadName = MRHelper.getStageScene();
			}
			else if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished) 
			{
				Global.loadName = MRHelper.getStageScene();
			}
			else if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished) 
			{
				Global.loadName = MRHelper.getStageScene();
			}
			else
			{
				Global.loadName = "MonsterSelection2";
				Global.startType = MRUIType.UIMonsterBuy;
			}
			Application.LoadLevel(Global.loadName);
		};
	}
}
