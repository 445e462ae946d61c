/*
 * Runs the level-up chest sequence as a state machine that MRUpdate advances each frame: Drop
 * plays the fall, Shake waits for taps, Open plays the opening, Show reveals the reward, and Loop
 * waits for the OK button. MRStart caches the child objects, builds the reward previews and hides
 * everything; MREnter stops the background music and starts the drop. Each state polls its
 * Animation until it stops, then calls the matching Over method, which swaps the visible objects
 * and sets the next state. MRReset restores fields and visibility so the screen can be entered
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
///<summary>
///播放宝箱掉落动画
///</summary>
public class MRUILevelUP : MRUITopBase {
	UnityEngine.Camera _camera;
	UnityEngine.GameObject ButtonOk;
	
	
	private UISprite _gui_got;
	private UILabel _label_got;
	private TweenScale _gotLabelTween;
	private UILabel _label_info;
	private TweenScale _infoLabelTween;
	private UnityEngine.GameObject _dropObj;
	private UnityEngine.GameObject _shakeObj;
	private UnityEngine.GameObject _openObj;
	
	private UnityEngine.Animation _dropAnimation;
	private UnityEngine.Animation _shakeAnimation;
	private UnityEngine.Animation _openAnimation;
	
	private UnityEngine.ParticleSystem[] _chestGlow;
	
	private UnityEngine.GameObject _lootDrop;
	private UnityEngine.Animation _lootDropAnimation;
	private UnityEngine.Animator _lootDropAnimator;
	private UnityEngine.GameObject _lootDropLabel;
	private TweenScale _lootLabelTween;
	
	/// <summary>
	/// Current stage of the chest sequence; None makes ChestDropEvent do nothing until Drop sets a
	/// stage.
	/// </summary>
	private ChestDropState _state = ChestDropState.None;
	/// <summary>
	/// Taps on the shaking chest, capped at 3 by OnShakeClick and checked by ShakeOver.
	/// </summary>
	private int _shakeCount = 0;
	private Dictionary<int,GameObject> _dropItems = new Dictionary<int, GameObject>();
	/// <summary>
	/// Reward previews keyed 1 and 2, the award types that AwardInfo compares against
	/// GetAwardTypeByLevel.
	/// </summary>
	private Dictionary<int,GameObject> _rewardGroup = new Dictionary<int, GameObject>();
	/// <summary>
	/// Countdown in seconds that ShowStop consumes before the reveal can end; MRReset sets it back
	/// to 0.5.
	/// </summary>
	private float _openTime = 0.5f;
	private bool _isOk = false;
	private bool _isShowAd = false;
	
	private bool _hasShowReward = false;
	
	/// <summary>
	/// Handles the ad provider's AdFinishedSuccess event. A finished video credits value crystals
	/// and swaps the win/lose popup for the reward popup; a finished interstitial loads the next
	/// level. The handler unsubscribes itself in every case, so each subscription handles one ad
	/// result.
	/// </summary>
	public void OnAdFinish(MRAdFormat format,bool finish,int value)
	{
		if(finish )
		{
			switch(format)
			{
			case MRAdFormat.VIDEO:
				
				Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Crystal,value,EventName.PlayAd);
				
				_uiManager.hidePopUI(MRUIType.UIWinLose,.25f);
				_uiManager.openPopUI(MRUIType.UIReward , .3f);
				break;
				
			case MRAdFormat.INTERSTITIAL:
				LoadLevel();
				break;
					
			
			}
			
			
		}
		Singleton<MRAdFyber>.Instance.AdFinishedSuccess-= OnAdFinish;
	}
	
	public override void MRStart () {
		_camera = _uiManager.gameObject.GetComponentInChildren<UnityEngine.Camera>();
		ButtonOk = MRHelper.FindInChildren(gameObject,"buttonOK",false);
		UIEventListener.Get(ButtonOk).onPress = OnOkButtonHidePress;
		
		_label_got = MRHelper.FindInChildren(gameObject, "Label_Got",false).GetComponent<UILabel>();
		_gotLabelTween = _label_got.gameObject.GetComponent<TweenScale>();
		_label_info = MRHelper.FindInChildren(gameObject, "Label_Info",false).GetComponent<UILabel>();
		_infoLabelTween = _label_info.gameObject.GetComponent<TweenScale>();
		
		_dropObj = MRHelper.FindInChildren(gameObject, "Chest_Drop_Animation");
		_dropAnimation = _dropObj.GetComponent<Animation>();
		_dropAnimation.wrapMode = WrapMode.Once;
		
		_shakeObj = MRHelper.FindInChildren(gameObject, "Chest_Shake_Animation");
		_shakeAnimation = _shakeObj.GetComponent<Animation>();
		_shakeAnimation.wrapMode = WrapMode.Once;
		UIEventListener.Get(_shakeObj).onClick = OnShakeClick;
		_openObj = MRHelper.FindInChildren(gameObject, "Chest_Open_Animation");
		_openAnimation = _openObj.GetComponent<Animation>();
		_openAnimation.wrapMode = WrapMode.Once;
		
		_chestGlow = MRHelper.FindInChildren(gameObject,"PFX_ChestGlow").GetComponentsInChildren<UnityEngine.ParticleSystem>();
		
		_lootDrop = MRHelper.FindInChildren(gameObject,"LootDrop");
		_lootDropAnimation = _lootDrop.GetComponent<Animation>();
		_lootDropAnimation.Stop();
		_lootDropAnimator = _lootDrop.GetComponent<Animator>();
		_lootDropLabel = MRHelper.FindInChildren(gameObject,"Label_LootDrop");
		_lootLabelTween = _lootDropLabel.GetComponent<TweenScale>();
		
		InitReward();
		// All stage objects start hidden; Drop, called from MREnter, shows the first one.
		_state = ChestDropState.Drop;
		MRHelper.MRHideController(ButtonOk);
		MRHelper.MRHideController(_dropObj);
		MRHelper.MRHideController(_shakeObj);
		MRHelper.MRHideController(_openObj);
		MRHelper.MRHideController(_lootDrop);
		MRHelper.MRHideController(_lootDropLabel);
		MRHelper.MRHideController(_label_got.gameObject);
		MRHelper.MRHideController(_label_info.gameObject);
		
		base.MRStart();
	}
	
	public override void MREnter() {
		if(MRScene.Instance != null)
			MRScene.Instance.StopBackGroundMusic();
		
		Drop();
		base.MREnter();
	}
	
	public override void MRLeave() {
		base.MRLeave();
	}
	
	//清理数据重新复用
	public override void MRReset() {
		base.MRReset();
		_shakeCount = 0;
		_openTime = 0.5f;
		_isOk = false;
		// None halts ChestDropEvent until MREnter calls Drop again, and the tweens are rewound so
		// the labels replay from their beginning values.
		_state = ChestDropState.None;
		MRHelper.MRHideController(ButtonOk);
		MRHelper.MRHideController(_dropObj);
		MRHelper.MRHideController(_shakeObj);
		MRHelper.MRHideController(_openObj);
		MRHelper.MRHideController(_lootDrop);
		_lootLabelTween.ResetToBeginning();
		_gotLabelTween.ResetToBeginning();
		_infoLabelTween.ResetToBeginning();
		
		_hasShowReward = false;
	}
	
	public override void MRUpdate() {
		base.MRUpdate();
		if(this.gameObject.activeSelf)
		{
			ChestDropEvent();
		}
		// _lootDrop becomes active in OpenOver; _hasShowReward limits AwardInfo to one run per
		// reveal, and MRReset clears it.
		if(_lootDrop.activeSelf && !_hasShowReward)
		{
			AwardInfo();
			_hasShowReward = true;
		}
	}
	
	private void InitReward() {
		// The previews are built only once, so a repeated MRStart adds no duplicate keys. Each
		// instance is parented under _lootDrop, then given the prefab's local position, rotation
		// and scale.
		if(_dropItems.Count == 0) {
			RewardInfoMgr rInfoMgr = RewardInfoMgr.GetInstance();
			GameObject item1 = Singleton<CALVINEX.MRAssetManager>.Instance.Load(rInfoMgr.getInfoById(0).AwardName(true)) as GameObject;
			if(item1 != null) {
				Transform trans = item1.transform;
				GameObject inst = (GameObject)GameObject.Instantiate(item1);
				inst.transform.parent = _lootDrop.transform;
				inst.transform.localPosition = trans.localPosition;
				inst.transform.localRotation = trans.localRotation;
				inst.transform.localScale = trans.localScale;
				_dropItems.Add (0, inst);
				_rewardGroup.Add (1, inst);
			}
			
			GameObject item2 = Singleton<CALVINEX.MRAssetManager>.Instance.Load(rInfoMgr.getInfoById(0).AwardName(false)) as GameObject;
			if(item2 != null) {
				Transform trans = item2.transform;
				GameObject inst = (GameObject)GameObject.Instantiate(item2);
				inst.transform.parent = _lootDrop.transform;
				inst.transform.localPosition = trans.localPosition;
				inst.transform.localRotation = trans.localRotation;
				inst.transform.localScale = trans.localScale;
				_dropItems.Add (1, inst);
				_rewardGroup.Add (2, inst);
			}
		}
	}
	
	/// <summary>
	/// Open and Show both call ShowStop, so the _openTime countdown starts together with the
	/// opening animation. The sequence leaves Show only after OpenOver has set Show and the
	/// countdown has gone below zero.
	/// </summary>
	private void ChestDropEvent() {
		switch(_state) {
		case ChestDropState.Drop:
			if(!_dropAnimation.isPlaying) {
				DropOver();
			}
			break;
		case ChestDropState.Shake:
			if(!_shakeAnimation.isPlaying) {
				ShakeOver();
			}
			break;
		case ChestDropState.Open:
			if(!_openAnimation.isPlaying) {
				OpenOver();
			}
			ShowStop();
			break;
		case ChestDropState.Show:
			ShowStop();
			break;
		default:
			break;
		}
	}
	
	private void Drop() {
		MRHelper.MRShowController(_dropObj);
		_dropAnimation.Play();
		_state = ChestDropState.Drop;
	}
	
	
	
	private void DropOver () {
		_dropAnimation.Stop();
		foreach(ParticleSystem p in _chestGlow) {
			p.Play();
		}
		MRHelper.MRHideController(_dropObj);
		MRHelper.MRShowController(_shakeObj);
		MRHelper.MRShowController(_lootDropLabel);
		_lootLabelTween.PlayForward();
		_state = ChestDropState.Shake;
	}
	
	private void OnShakeClick(GameObject obj) {
		// Each of the first three taps restarts the shake animation and plays the tap sound; any
		// further taps are ignored.
		if(_shakeCount < 3) {
			_shakeCount++;
			_shakeAnimation.Stop();
			_shakeAnimation.Play();
			
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_LootDropTap,MRScene.Instance.MainCamera.gameObject);
			
		}
	}
	
	private void ShakeOver() {
		// Runs on every frame the shake animation is not playing. In other languages it waits
		// until three taps have been made; in Chinese it opens the chest without counting taps.
		if(_shakeCount >= 3 || Global.language == LanguageENUM.CHINESE) {
			_shakeAnimation.Stop();
			foreach(ParticleSystem p in _chestGlow) {
				p.Stop();
			}
			MRHelper.MRHideController(_shakeObj);
			// Playing the label tween in reverse returns it to its from value, and ShowStop
			// watches for that value to hide the label.
			_lootLabelTween.PlayReverse();
			MRHelper.MRShowController(_openObj);
			
			_openAnimation.Play();
			_state = ChestDropState.Open;
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_LootDropOpen,MRScene.Instance.MainCamera.gameObject);
			StartCoroutine(playShowSound());
		}
	}
	
	private void OpenOver() {
		_openAnimation.Stop();
		MRHelper.MRHideController(_openObj);
		MRHelper.MRShowController(_lootDrop);
		MRHelper.MRShowController(_label_got.gameObject);
		_gotLabelTween.PlayForward();
		MRHelper.MRShowController(_label_info.gameObject);
		_infoLabelTween.PlayForward();
		_state = ChestDropState.Show;
	}
	
	private void ShowStop() {
		// The countdown subtracts deltaTime on each call: from 0.5 with 0.02-second frames, it
		// drops below zero after about 26 calls. ShowOver runs only in Show, so an opening
		// animation that outlasts the countdown still finishes first.
		if(_openTime <0){
			_lootDropAnimator.SetBool("LootDrop_Show",false);
			if(_state == ChestDropState.Show) {
				ShowOver();
			}
		}else {
			_openTime -= Time.deltaTime;
		}
		
		//判断文字显示
		if(_lootLabelTween.value == _lootLabelTween.from && _lootDropLabel.activeSelf) {
			MRHelper.MRHideController(_lootDropLabel);
		}
	}
	
	//掉落物展示结束
	private void ShowOver() {
		MRHelper.MRShowController(ButtonOk);
		// Loop has no case in ChestDropEvent, so nothing advances until OK is pressed. UIs is
		// indexed by the MRUIType value and cast to MRUIWinLose.
		_state = ChestDropState.Loop;
		((MRUIWinLose)_uiManager.UIs[Convert.ToInt32(MRUIType.UIWinLose)]).RefreshUserInfo();
		
	}
	
	private IEnumerator playShowSound() {
		yield return new WaitForSeconds(0.5f);
		MRAudioManager.Instance.playSound(SoundType.Music_lvl_victory, MRScene.Instance.MainCamera.gameObject);
	}
	
	private void OnOkButtonPress(GameObject obj, bool pressed) {
		if(pressCheck(obj, pressed))
		{
			if(_isOk ==false)
			{
				if(Global.language ==LanguageENUM.ENGLISH 
				&& _isShowAd == false
				&&Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished 
				&&Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.CanLevelUp == false)
				{
					_isShowAd = true;
					Singleton<MRAdFyber>.Instance.ShowInterstitial();
					Singleton<MRAdFyber>.Instance.AdFinishedSuccess+= OnAdFinish;
				}
				else
				{
					
					LoadLevel ();
					MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic,MRScene.Instance.MainCamera.gameObject);
				}
			}
			
		}
	}
	
	
	private void OnOkButtonRestartPress(GameObject obj, bool pressed) {
		if(pressCheck(obj, pressed))
		{
			MRScene.Instance.Restart();
			MRReset();
			UIManager.Instance.hideTopUI(MRUIType.UILevelUp,0,true);
			
			if(((MRUIWinLose)_uiManager.UIs[Convert.ToInt32(MRUIType.UIWinLose)]).gameObject.activeSelf)
			{
				UIManager.Instance.hidePopUI(MRUIType.UIWinLose);
			}
			((MRUIWinLose)_uiManager.UIs[Convert.ToInt32(MRUIType.UIWinLose)]).ReShowCommonUI();
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic,MRScene.Instance.MainCamera.gameObject);
		}
	}
	
	/// <summary>
	/// This handler is wired to the OK button: it resets this screen, hides it and sets the
	/// win/lose screen's level-up condition.
	/// </summary>
	private void OnOkButtonHidePress(GameObject obj, bool pressed) {
		if(pressCheck(obj, pressed)) {
			MRReset();
			_uiManager.hideTopUI(MRUIType.UILevelUp,0,true);
			
			((MRUIWinLose)_uiManager.UIs[Convert.ToInt32(MRUIType.UIWinLose)]).SetNeedlevelUpCondition(true);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
			
		}
	}
	
	public void SetButtonPress(bool isRestart) {
		UIEventListener.Get(ButtonOk).onPress = OnOkButtonHidePress;
	}
	
	/// <summary>
	/// Sets _isOk, then starts the fade. Only when the fade-in completes does it hide this screen,
	/// destroy the shadow manager's object and begin loading Global.loadName asynchronously.
	/// </summary>
	private void LoadLevel() {
		_isOk = true;
		MRFadeInOut fadeInOut = MRScene.Instance.FadeInOut;
 			fadeInOut.FadeIn();
		
		fadeInOut.ShowLabel(false);
		
		fadeInOut.onFadeIn = delegate() {
			_uiManager.hideTopUI(MRUIType.UILevelUp,0,true);
			GameObject obj = FS_ShadowManager.Manager().gameObject;

			GameObject.DestroyObject(obj);
			
			Application.LoadLevelAsync(Global.loadName);
			
		};
	}
	
	/// <summary>
	/// Uses the character's current level to pick an award type. It shows the preview with the
	/// matching key, then fills the labels with the shared "got" text and with the level's award
	/// value followed by the matching suffix. Any other type leaves the labels and previews
	/// unchanged.
	/// </summary>
	private void AwardInfo () {
		int level = Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel;
		if(RewardInfoMgr.GetInstance().GetAwardTypeByLevel(level) == 1) {
			_rewardGroup[1].SetActive(true);
			_rewardGroup[2].SetActive(false);
			_label_got.text = RewardInfoMgr.GetInstance().getInfoById(0).Awardgot;
			_label_info.text = RewardInfoMgr.GetInstance().GetAwardValueByLevel(level) + RewardInfoMgr.GetInstance().getInfoById(0).AwardUp(true);
			
		}
		else if(RewardInfoMgr.GetInstance().GetAwardTypeByLevel(level) == 2) {
			_rewardGroup[1].SetActive(false);
			_rewardGroup[2].SetActive(true);
			_label_got.text = RewardInfoMgr.GetInstance().getInfoById(0).Awardgot;
			_label_info.text = RewardInfoMgr.GetInstance().GetAwardValueByLevel(level) + RewardInfoMgr.GetInstance().getInfoById(0).AwardUp(false);
		}
	}
}
