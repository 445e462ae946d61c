/*
 * Runs a loot-chest popup as a small state machine polled from MRUpdate: the chest drops, shakes
 * while waiting for taps, opens, then reveals a coin or crystal reward and finally the OK button.
 * MRStart looks up the child objects, builds both reward effects under the LootDrop node and hides
 * everything. MREnter starts the drop, and InitReward picks the effect and label text, so it needs
 * MRStart to have run first. Pressing OK asks the daily event UI for today's reward, and the
 * profile-update event then credits the stored reward, or rolls back the daily count, before
 * closing the popup.
 */
using System;
using UnityEngine;
using System.Collections;

public class MRUILootDrop : MRUIPopBase
{
	private Camera _camera;

	public GameObject ButtonOk;
	
	private GrowUpInfo _growUpInfo;
	private UISprite _gui_got;

	private UILabel _label_got;
	private TweenScale _gotLabelTween;
	private UILabel _label_info;
	private TweenScale _infoLabelTween;

	private GameObject _dropObj;
	private GameObject _shakeObj;
	private GameObject _openObj;

	private Animation _dropAnimation;
	private Animation _shakeAnimation;
	private Animation _openAnimation;

	/// <summary>
	/// Read every frame by ChestDropEvent. It moves Drop, Shake, Open, Show, then Loop; None and
	/// Loop have no case there, so nothing advances in those states.
	/// </summary>
	private ChestDropState _state = ChestDropState.None;

	/// <summary>
	/// Seconds counted down by ShowStop during Open and Show; MRReset restores it to 0.5.
	/// </summary>
	private float _openTime = 0.5f;

	private ParticleSystem[]  _chestGlow;

	private GameObject _lootDrop;
	private Animation _lootDropAnimation;
	private Animator _lootDropAnimator;
	
	private GameObject _lootDropLabel;
	private TweenScale _lootLabelTween;
	
	/// <summary>
	/// Taps accepted on the shaking chest, capped at 3 by OnShakeClick.
	/// </summary>
	private int _shakeCount = 0;
	/// <summary>
	/// Makes MRUpdate call AwardInfo only once per showing; MRReset clears it.
	/// </summary>
	private bool _hasShowReward = false;

	private DailyEventInfo _info;
	
	private GameObject _coinLootDropObj;
	private GameObject _crystalLootDropObj;
	
	/// <summary>
	/// Kept from InitReward until the server reply, which credits it only on success.
	/// </summary>
	private MRCurrencyType _randomType;
	private int _randomAmount;

	public override void MRStart ()
	{
		_camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
		
		ButtonOk = MRHelper.FindInChildren(gameObject, "buttonOK", false);
		UIEventListener.Get(ButtonOk).onPress = OnOkButtonPress;

		_label_got = MRHelper.FindInChildren(gameObject, "Label_Got", false).GetComponent<UILabel>();
		_gotLabelTween = _label_got.gameObject.GetComponent<TweenScale>();
		_label_info = MRHelper.FindInChildren(gameObject, "Label_Info", false).GetComponent<UILabel>();
		_infoLabelTween = _label_info.gameObject.GetComponent<TweenScale>();

		_dropObj = MRHelper.FindInChildren(gameObject, "Chest_Drop_Animation", true);
		_dropAnimation = _dropObj.GetComponent<Animation>();
		_dropAnimation.wrapMode = WrapMode.Once;

		_shakeObj = MRHelper.FindInChildren(gameObject, "Chest_Shake_Animation", true);
		_shakeAnimation = _shakeObj.GetComponent<Animation>();
		_shakeAnimation.wrapMode = WrapMode.Once;

		UIEventListener.Get(_shakeObj).onClick = OnShakeClick;

		_openObj = MRHelper.FindInChildren(gameObject, "Chest_Open_Animation", true);
		_openAnimation = _openObj.GetComponent<Animation>();
		_openAnimation.wrapMode = WrapMode.Once;

		_chestGlow = MRHelper.FindInChildren(gameObject, "PFX_ChestGlow",true).GetComponentsInChildren<ParticleSystem>();

		_lootDrop = MRHelper.FindInChildren(gameObject, "LootDrop", true);
		_lootDropAnimation = _lootDrop.GetComponent<Animation>();
		_lootDropAnimation.Stop();
		_lootDropAnimator = _lootDrop.GetComponent<Animator>();
		_lootDropLabel = MRHelper.FindInChildren(gameObject, "Label_LootDrop",true);
		_lootLabelTween = _lootDropLabel.GetComponent<TweenScale>();
		
		// Needs _lootDrop already found, because both effects are parented under it.
		InitLootDropItem();
		
		_state = ChestDropState.Drop;

		MRHelper.MRHideController(ButtonOk);
		MRHelper.MRHideController(_dropObj);
		MRHelper.MRHideController(_shakeObj);
		MRHelper.MRHideController(_openObj);
		MRHelper.MRHideController(_lootDrop);
		MRHelper.MRHideController(_lootDropLabel);

		MRHelper.MRHideController(_label_got.gameObject);
		MRHelper.MRHideController(_label_info.gameObject);

		base.MRStart ();
		
		RegistEvent();
	}

	public override void MREnter ()
	{
		Drop();
		base.MREnter ();
	}

	/// <summary>
	/// Acts only while this popup is the active UI. On success it credits _randomType and
	/// _randomAmount and refreshes the common menu; on failure it decrements the daily event count.
	/// Both paths close the popup.
	/// </summary>
	private void HandlerUpdateEvent(object obj, CALVINEX.UpdateProfileArg arg)
	{
		if (_uiManager.CurrentActiveUI == this) {
			if (arg.code == CALVINEX.NetCode.RespondSuccess) {
				Singleton<MRData>.Instance.UserProfile.DailyEventReward(_randomType, _randomAmount);
				((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).RefreshUserInfo();
				_uiManager.hidePopUI(MRUIType.UILootDrop);
			} else {
				Singleton<MRData>.Instance.UserProfile.DailyEventProfile.count--;
				Debug.Log("Get Reward Error !");
				_uiManager.hidePopUI(MRUIType.UILootDrop);
			}

		}
	}
	
	public void RegistEvent()
	{
		// Removing first keeps repeated calls from adding a second subscription.
		UnRegistEvent();

		Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler += HandlerUpdateEvent;
	}

	public void UnRegistEvent()
	{
		if (Singleton<CALVINEX.MREventSystem>.Instance != null) {
		    Singleton<CALVINEX.MREventSystem>.Instance.UpdateProfileHandler -= HandlerUpdateEvent;
		}
	}	
	
	public override void MRLeave ()
	{
		base.MRLeave ();
	}
	
	/// <summary>
	/// Rewinds the counters, timer and state, and hides the chest stages and OK button. Label
	/// tweens are reset so PlayForward runs them again next time.
	/// </summary>
	public override void MRReset ()
	{
		base.MRReset ();
		_shakeCount = 0;
		_openTime = 0.5f;
		_state = ChestDropState.None;

		MRHelper.MRHideController(ButtonOk);
		MRHelper.MRHideController(_dropObj);
		MRHelper.MRHideController(_shakeObj);
		MRHelper.MRHideController(_openObj);
		MRHelper.MRHideController(_lootDrop);

		_gotLabelTween.ResetToBeginning();
		_infoLabelTween.ResetToBeginning();
		_hasShowReward = false;
	}
	
	public override void MRUpdate ()
	{
		base.MRUpdate ();
		if (gameObject.activeSelf) {
			ChestDropEvent();
		}
		
		// Fires on the first frame the loot drop is visible, then is latched off.
		if (_lootDrop.activeSelf && !_hasShowReward) {
			AwardInfo();
			_hasShowReward = true;
		}
	}
	/// <summary>
	/// For example, Coins with amount 100 gives "100" followed by AwardUpCoin and shows only the
	/// coin effect. Other currency types leave the label and effects as they were.
	/// </summary>
	public void InitReward(MRCurrencyType type, int amount)
	{
		_randomType = type;
		_randomAmount = amount;
		_info = Singleton<MRData>.Instance.UserProfile.GetTodayDailyEventInfo();
		
		if (type == MRCurrencyType.Coins) {
			_label_info.text = amount.ToString() + _info.AwardUpCoin;
			_crystalLootDropObj.SetActive(false);
			_coinLootDropObj.SetActive(true);
		} else if (type == MRCurrencyType.Crystal) {
			_label_info.text = amount.ToString() + _info.AwardUpCrystal;
			_coinLootDropObj.SetActive(false);
			_crystalLootDropObj.SetActive(true);
		}
	}
	
	private void InitLootDropItem()
	{
		// Asset names always come from the first daily event entry. Each effect is created once,
		// keeps its local transform through SetParent(..., false), copies the LootDrop layer and
		// starts inactive.
		DailyEventInfo info = DailyEventInfoMgr.GetInstance().Infos[0];
		
		UnityEngine.Object obj_coinEffect = Singleton<CALVINEX.MRAssetManager>.Instance.Load(info.AwardCoinName) as GameObject;
		_coinLootDropObj = Instantiate(obj_coinEffect) as GameObject;
		_coinLootDropObj.transform.SetParent(_lootDrop.transform, false);
		_coinLootDropObj.layer = _lootDrop.layer;
		_coinLootDropObj.SetActive(false);
		obj_coinEffect = null;
		
		
		UnityEngine.Object obj_crystalEffect = Singleton<CALVINEX.MRAssetManager>.Instance.Load(info.AwardCrystalName) as GameObject;
		_crystalLootDropObj = Instantiate(obj_crystalEffect) as GameObject;
		_crystalLootDropObj.transform.SetParent(_lootDrop.transform, false);
		_crystalLootDropObj.layer = _lootDrop.layer;
		_crystalLootDropObj.SetActive(false);
		obj_crystalEffect = null;

	}

	/// <summary>
	/// Each step waits for its animation to stop before calling the matching Over method. Open and
	/// Show both tick ShowStop, so the 0.5 s timer starts when the chest opens. At 60 fps it goes
	/// below zero after about 31 frames. If the open animation is still playing then, the Animator
	/// flag is cleared, but the OK button waits for Show.
	/// </summary>
	private void ChestDropEvent()
	{
		switch (_state) {
			case ChestDropState.Drop: {
					if (!_dropAnimation.isPlaying) {
						DropOver();
					}
					break;
			}
			case ChestDropState.Shake: {
					if (!_shakeAnimation.isPlaying) {
						ShakeOver();
					}
					break;
			}
			case ChestDropState.Open: {
					if (!_openAnimation.isPlaying) {
						OpenOver();
					}
					ShowStop();
					break;
			}
			case ChestDropState.Show: {
					ShowStop();
					break;
			}
		}
	}

	private void Drop()
	{
		MRHelper.MRShowController(_dropObj);
		_dropAnimation.Play();
		_state = ChestDropState.Drop;
	}

	private void DropOver()
	{
		_dropAnimation.Stop();
		foreach (ParticleSystem glow in _chestGlow) {
			glow.Play();
		}
		MRHelper.MRHideController(_dropObj);
		MRHelper.MRShowController(_shakeObj);

		_state = ChestDropState.Shake;
	}

	/// <summary>
	/// Each accepted tap restarts the shake from the beginning and plays the tap sound; taps after
	/// the third are ignored.
	/// </summary>
	private void OnShakeClick(GameObject obj)
	{
		if (_shakeCount < 3) {
			_shakeCount ++;
			_shakeAnimation.Stop();
			_shakeAnimation.Play();
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_LootDropTap, _uiManager.menuCamera);
		} 
	}

	/// <summary>
	/// Polled every frame once the shake animation is idle. With fewer than 3 taps it does nothing
	/// unless the language is Chinese, so the chest stays in Shake.
	/// </summary>
	private void ShakeOver()
	{
		if (_shakeCount >= 3 || Global.language == LanguageENUM.CHINESE) {
			_shakeAnimation.Stop();
					
			foreach (ParticleSystem glow in _chestGlow) {
				glow.Stop();
			}
			
			MRHelper.MRHideController(_shakeObj);
			MRHelper.MRShowController(_openObj);
					
			_openAnimation.Play();

			_state = ChestDropState.Open;
			
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_LootDropOpen, _uiManager.menuCamera);
					
			// The victory music follows the open sound after a 0.5 s delay.
			StartCoroutine(playShowSound());
		}
	}

	private void OpenOver()
	{
		_openAnimation.Stop();
		MRHelper.MRHideController(_openObj);
		MRHelper.MRShowController(_lootDrop);
		MRHelper.MRShowController(_label_got.gameObject);
		
		_gotLabelTween.PlayForward();
		
		MRHelper.MRShowController(_label_info.gameObject);
		
		_infoLabelTween.PlayForward();
		
		_state = ChestDropState.Show;
	}

	private void ShowStop()
	{
		// Once the timer passes zero it stops decrementing, and the Animator flag is set to false
		// on every later call.
		if (_openTime < 0) {
			_lootDropAnimator.SetBool("LootDrop_Show", false);
			if (_state == ChestDropState.Show) {
				ShowOver();
			}
		} else {
			_openTime -= Time.deltaTime;
		}
	}

	private void ShowOver()
	{
		MRHelper.MRShowController(ButtonOk);

		_state = ChestDropState.Loop;
	}
	
	private IEnumerator playShowSound()
	{
		yield return new WaitForSeconds(0.5f);
		MRAudioManager.Instance.playSound(SoundType.Music_lvl_victory, _uiManager.menuCamera);
	}
	
	/// <summary>
	/// pressCheck decides whether this press counts. OK is then hidden, so the reward is requested
	/// once while HandlerUpdateEvent's reply is pending.
	/// </summary>
	void OnOkButtonPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed)){
			((MRUIDailyEvent)_uiManager.UIs[Convert.ToInt32(MRUIType.UIDailyEvent)]).GetTodayReward();
			MRHelper.MRHideController(ButtonOk);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}

	private void AwardInfo()
	{
	}
	
	void OnDestroy()
	{
		// Drops the subscription so the event system no longer calls into a destroyed popup.
		UnRegistEvent();
	}
}
