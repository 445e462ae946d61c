/*
 * Runs the monster selection screen: a mouth animation closes, chews and reopens to swap the
 * monster shown on a stand, and a board then shows that monster's unlock cost or select state.
 * startSelectMonster starts a cycle, Update steps it through Close, Chew and Open on countdown
 * timers, and the mouth's animation events move the cached models away and then build the new
 * stand. Model instances are cached per slot index in _monsters, with their MRRandomAnimation in
 * _randomAnimations. Slot indexes are turned into profile and info ids by adding
 * Global.MONSTER_INDEX_START, and the selected slot is always read from Global.inSelectionMonster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MRMonsterSelection : MonoBehaviour
{
	/// <summary>
	/// Board data from GetPrice: unlockType picks the coin, crystal or stage-name display in
	/// changeBoardInfo, and text is what the board shows.
	/// </summary>
	public struct MonsterUnlock
	{
		public int unlockType;

		public string text;

		public int price;

		public string monsterName;
	}

	
	/// <summary>
	/// Model instances keyed by slot index, so a monster seen before is reused; changeMonsterStand
	/// replaces an entry when its model path changes.
	/// </summary>
	private Dictionary<int, GameObject> _monsters = new Dictionary<int, GameObject>();
	private Dictionary<int, MRRandomAnimation> _randomAnimations = new Dictionary<int, MRRandomAnimation>();

	

	private MRData _data;
	
	private GameObject _monsterStandBox;
	
	private GameObject _monsterStand;
	
	private UILabel _monsterName;
	
	private UILabel _monsterLevel;
	
	private GameObject _monsterSupport;
	
	private TweenScale _monsterNameScale;
	
	private TweenScale _monsterLevelScale;
	
	/// <summary>
	/// Seconds spent in each mouth state before Update moves on; a full cycle lasts 1.33 + 0.3 +
	/// 1.27 = 2.9 seconds.
	/// </summary>
	private float _closeMouthTime = 1.33f;
	
	private float _mouthEatingTime = 0.3f;
	
	private float _openMouthTime = 1.27f;
	
	/// <summary>
	/// Board flip length; board info is swapped at half of it, 0.25 seconds in.
	/// </summary>
	private float _boardTime = 0.5f;
	
	private float _tweenTime = 1f;
	
	private UIManager _uiManager;
	
	[HideInInspector]
	public GameObject monsterUI;
	
	/// <summary>
	/// True from startSelectMonster until the mouth has fully reopened; while it is set, further
	/// select requests start no new cycle.
	/// </summary>
	private bool _isActionSelect;
	
	private bool _isSelectIndexChange;
	
	private Animator _mouthAnimator;
	
	private Animator _boardAnimator;
	
	private Animator _animalAnimator;
	
	private Animator _monsterAnimator;
	
	/// <summary>
	/// Countdown for the current mouth state; Update calls that state's handler when it reaches
	/// zero.
	/// </summary>
	private float _playLeftTime;
	
	private float _boardLeftTime;
	
	private float _boardHalfLeftTime;
	
	private MouthState _mouthState;
	
	private MonsterState[] _monsterStates;
	
	private GameObject _coinIcon;
	
	private GameObject _crystalIcon;
	
	private GameObject _costLabel;
	
	private GameObject _selectLabel;
	
	private AnimationEventManager _monsterEventMgr;
	
	private AnimationEventManager _mouthEventMgr;
	
	public MonsterState[] monsterStates
	{
		get
		{
			return _monsterStates;
		}
	}
	
	public MouthState MouthState
	{
		get
		{
			return _mouthState;
		}
	}
	
	public bool isActionSelect
	{
		get
		{
			return _isActionSelect;
		}
	}
	
	public GameObject MonsterStand
	{
		get
		{
			return _monsterStand;
		}
	}
	
	public TweenScale MonsterNameScale
	{
		get
		{
			return _monsterNameScale;
		}
	}
	
	public TweenScale MonsterLevelScale
	{
		get
		{
			return _monsterLevelScale;
		}
	}
	
	public Dictionary<int, MRRandomAnimation> RandomAnimations
	{
		get
		{
			return _randomAnimations;
		}
	}

	
	
	

	
	public HandChangeBoardInfo handChangeBoardInfo;

	public HandleOpenMouth handleOpenMouth;

	public HandleMonserClick handleMonserClick;

	
	private GameObject cameraGO;

	/// <summary>
	/// Eases the background camera back to the CamPos00 pose, the reverse of the move Start makes
	/// toward CamPos01.
	/// </summary>
	public void ItweenCameraBack()
	{
		iTween.MoveTo(cameraGO, iTween.Hash(new object[]{
			"easeType", iTween.EaseType.easeInCirc,
			"time", _tweenTime,
			"position", _camPos_00.transform.position
		}));
		iTween.RotateTo(cameraGO, iTween.Hash(new object[]{
			"easeType", iTween.EaseType.easeInCirc,
			"time", _tweenTime,
			"rotation", _camPos_00.transform.localEulerAngles
		}));
	}
	private GameObject _camPos_00;
	private GameObject _camPos_01;
	private bool _ishold = false;
	/// <summary>
	/// Target rotation set by rotateMonster; updateRotation eases the stand toward it every frame.
	/// </summary>
	float _deltaX;
	MRUICommon _commonUI;

	private void Start()
	{

		Debug.Log("------find camera----start" + Time.realtimeSinceStartup);
		_camPos_00 = MRSceneObj.Instance.Find("CamPos00");
		_camPos_01 = MRSceneObj.Instance.Find("CamPos01");

		cameraGO = MRSceneObj.Instance.Find("backgroundCamera");
		
		Debug.Log("----------end" + Time.realtimeSinceStartup);
		// Snaps the camera to the first pose before tweening, so the move always starts from
		// CamPos00 whatever pose the scene loaded with.
		cameraGO.transform.localPosition = _camPos_00.transform.localPosition;
		cameraGO.transform.localEulerAngles = _camPos_00.transform.localEulerAngles;
		
		iTween.MoveTo(cameraGO, iTween.Hash(new object[]{
			"easeType", iTween.EaseType.easeOutCirc,
			"time", _tweenTime,
			"delay", 0.1f,
			"position", _camPos_01.transform.position
		}));
		iTween.RotateTo(cameraGO, iTween.Hash(new object[]{
			"easeType", iTween.EaseType.easeOutCirc,
			"time", _tweenTime,
			"delay", 0.1f,
			"rotation", _camPos_01.transform.localEulerAngles
		}));


		GameObject gameObject = null;
		if (Singleton<MRData>.Instance != null) {
			gameObject = Singleton<MRData>.Instance.gameObject;
		}
		_tiredParticle = MRSceneObj.Instance.Find ("PFX_Tired").GetComponent<ParticleSystem> ();
		_uiManager = UIManager.Instance;
		_uiManager.MRStart();
		Debug.Log("------find monsterPos----start" + Time.realtimeSinceStartup);
		_monsterStandBox = MRSceneObj.Instance.Find("MonsterPosition") as GameObject;
		_monsterStand = null;
		GameObject mouth = MRSceneObj.Instance.Find("MonsterSelectionMouth") as GameObject;
		_mouthAnimator = mouth.GetComponent<Animator>();
		GameObject selection = MRSceneObj.Instance.Find("MonsterSelection") as GameObject;
		GameObject board = MRHelper.FindInChildren(selection, "Board", false);
		_boardAnimator = board.GetComponent<Animator>();
		GameObject buttonEffect = MRHelper.FindInChildren(board, "ButtonEffect", true);
		if (buttonEffect != null)
		{
			buttonEffect.SetActive(false);
		}
		GameObject boardGUI = MRHelper.FindInChildren(board, "Board_GUI", false);
		_coinIcon = MRHelper.FindInChildren(boardGUI, "gui_Coin", false);
		_crystalIcon = MRHelper.FindInChildren(boardGUI, "gui_Crystal", false);
		_costLabel = MRHelper.FindInChildren(boardGUI, "Label_Cost", false);
		_selectLabel = MRHelper.FindInChildren(boardGUI, "Label_Select", false);
		// Board widgets start hidden; changeBoardInfo shows the right ones once the first cycle
		// reaches its half-flip.
		MRHelper.MRHideController(_coinIcon);
		MRHelper.MRHideController(_crystalIcon);
		MRHelper.MRHideController(_costLabel);
		MRHelper.MRHideController(_selectLabel);
		updateMonsterStatesData();
		Debug.Log("----------end" + Time.realtimeSinceStartup);
		_mouthEventMgr = mouth.GetComponent<AnimationEventManager>();
		// Mouth animation events by index: 0 fires at close, 1 at chew, 2 at open, which drive
		// onMouthCloseFinish and onMouthOpenFinish.
		_mouthEventMgr.AnimationDatas[0].onHandleEventTime = new HandleEventTime(onMouthCloseFinish);
		_mouthEventMgr.AnimationDatas[1].onHandleEventTime = new HandleEventTime(onMouthChewFinish);
		_mouthEventMgr.AnimationDatas[2].onHandleEventTime = new HandleEventTime(onMouthOpenFinish);

		// Starts the first cycle now; its later steps read _commonUI and the name labels only from
		// Update, after the rest of Start has assigned them.
		startSelectMonster(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId, false);

		_commonUI = (MRUICommon)(_uiManager.UIs[Convert.ToInt32(MRUIType.UICommon)]);
		MRUIMonsterBuy monsterBuy = (MRUIMonsterBuy)(_uiManager.UIs[Convert.ToInt32(MRUIType.UIMonsterBuy)]);
		_monsterName = MRHelper.FindInChildren(monsterBuy.gameObject, "Label_MonsterName", true).GetComponent<UILabel>();
		_monsterLevel = MRHelper.FindInChildren(monsterBuy.gameObject, "Label_MonsterLevel", true).GetComponent<UILabel>();
		_monsterSupport = MRHelper.FindInChildren(monsterBuy.gameObject, "Button_SelectForSupport", false);
		if (_monsterSupport != null)
		{
			_monsterSupport.SetActive(false);
		}
		_monsterNameScale = _monsterName.gameObject.GetComponent<TweenScale>();
		_monsterLevelScale = _monsterLevel.gameObject.GetComponent<TweenScale>();
		GameObject fadeInOut = MRSceneObj.Instance.Find("GO_FadeInOut") as GameObject;
		MRFadeInOut mrfadeInOut = fadeInOut.GetComponent<MRFadeInOut>();
		mrfadeInOut.FadeOut();
		if (UIManager.Instance != null)
		{
			UIManager.Instance.UIEventListenerCheck = true;
		}
		MRAudioManager.Instance.playMusic(MusicType.Music_MainTitle, cameraGO, false);
		// Name and level labels start shrunk and grow again in handleOpenMouthAnimationed.
		_monsterNameScale.PlayReverse();
		_monsterLevelScale.PlayReverse();
		Debug.Log ("----------end" + Time.realtimeSinceStartup);
	}

	private void Update()
	{
		ShowMonsterRest();
		updateRotation();
		// Mouth state machine: each handler sets the next state and a new _playLeftTime, giving
		// Close, then Chew, then Open, then the end of the cycle.
		if (_playLeftTime > 0f)
		{
			_playLeftTime -= Time.deltaTime;
			if (_playLeftTime <= 0f)
			{
				switch (_mouthState)
				{
				case MouthState.Open:
					handleOpenMouthAnimationed();
					break;
				case MouthState.Close:
					handleCloseMouthAnimationed();
					break;
				case MouthState.Chew:
					handleEatingAnimationed();
					break;
				}
			}
		}
		// Board flip: Board_Select is set by updateMonsterState and cleared after _boardTime,
		// while the info change fires halfway through.
		if (_boardLeftTime > 0f)
		{
			_boardLeftTime -= Time.deltaTime;
			if (_boardLeftTime <= 0f)
			{
				_boardAnimator.SetBool("Board_Select", false);
			}
		}
		if (_boardHalfLeftTime > 0f)
		{
			_boardHalfLeftTime -= Time.deltaTime;
			if (_boardHalfLeftTime <= 0f)
			{
				changeBoardInfo();
			}
		}
		// Once the monster animator has reached the idle start state, the trigger is cleared so
		// the state does not restart.
		if (_monsterEventMgr != null && _monsterEventMgr.curStateName == "Base Layer.RS_Idle_Start")
		{
			_monsterAnimator.SetBool("RS_Idle_Start", false);
			_monsterEventMgr.endEventCheck();
		}
		
	}

	MRRunnerEquipment equip;
	void InitMonsterInfoLabelPos(){

		// Maps a UI bar from the background camera into viewport space and then into the menu
		// camera's world, so a label can sit over that bar, then shifts it 60 local units left.
		Vector3 v = cameraGO.GetComponent<Camera>().WorldToViewportPoint(_commonUI.EnergyBar_PFX.transform.position);
		Vector3 po = _uiManager.menuCamera.GetComponent<Camera> ().ViewportToWorldPoint (v);
		_monsterLevel.transform.position = new Vector3(po.x, po.y, 0);
		_monsterLevel.transform.localPosition = new Vector3(_monsterLevel.transform.localPosition.x - 60, _monsterLevel.transform.localPosition.y, 0);
		v = cameraGO.GetComponent<Camera>().WorldToViewportPoint(_commonUI.CharacterXpBar.transform.position);
		po = _uiManager.menuCamera.GetComponent<Camera> ().ViewportToWorldPoint (v);
		_monsterName.transform.position = new Vector3(po.x, po.y, 0);
		_monsterName.transform.localPosition = new Vector3(_monsterName.transform.localPosition.x - 60, _monsterName.transform.localPosition.y, 0);
	
	}
	private bool _isFirst = false;
	public bool _isleaveUI;
	/// <summary>
	/// Reuses the stand's equipment component or adds and starts one, then redresses the monster
	/// from the shop profile.
	/// </summary>
	public void UpdateMonsterEquipment()
	{
		equip = _monsterStand.GetComponentInChildren<MRRunnerEquipment>();
		if (equip == null)
		{
			equip = _monsterStand.AddComponent<MRRunnerEquipment>();
			equip.MRStart();
		}
		SetDefaultMonsterEquipment();
	}

	/// <summary>
	/// Clears head, hand and feet, then applies each shop item whose profile for the selected
	/// monster is in the EQUIP state; items with no profile are skipped.
	/// </summary>
	private void SetDefaultMonsterEquipment()
	{
		ClearEquipMent();
		foreach (ShopInfo info in ShopInfoMgr.GetInstance().Infos.Values)
		{
			MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START, info.Id);
			if (profile != null)
			{
				if (profile.ItemState == ItemState.EQUIP)
				{
					RefreshMosnter(info.Id, info.Type);
				}
			}
		}
	}

	private void ClearEquipMent()
	{

		equip.clearHead();
		equip.clearHand();
		equip.clearFeet();

		
	}

	private void RefreshMosnter(int index, ShopEnum _shopEnum)
	{
		MRShopUIItem.RefreshMosnter(equip, index, _shopEnum);
	}

	/// <summary>
	/// Final step of a cycle: clears the busy flag, fills the name and level labels and grows them
	/// unless _isleaveUI is set.
	/// </summary>
	private void handleOpenMouthAnimationed()
	{
		_isActionSelect = false;
		if (handleOpenMouth != null) {
			handleOpenMouth();
		}
		if (_isSelectIndexChange)
		{
			_isSelectIndexChange = false;
		}
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		MRMonsterProfile mrmonsterProfile = characterProfile.GetMRMonsterProfile(id);
		MonsterInfo infoById = MonsterInfoMgr.GetInstance().getInfoById(id);
		
		if (!_monsterName.gameObject.activeSelf && !_monsterLevel.gameObject.activeSelf)
		{
			_monsterName.gameObject.SetActive(true);
			_monsterLevel.gameObject.SetActive(true);
		}
		_commonUI.RefreshXpBar(true);
		_monsterName.text = infoById.Name;
		// A monster with no profile is shown as level 1.
		if (mrmonsterProfile == null)
		{
			SetLanguageText(_monsterLevel, 1);
		}
		else
		{
			SetLanguageText(_monsterLevel, mrmonsterProfile.Level);
		}

		if (!_isleaveUI) {
			_monsterNameScale.PlayForward();
			_monsterLevelScale.PlayForward();
			_commonUI.Tween(true);

		}
		// Label positions are computed only on the first cycle that completes.
		if (!_isFirst) {
			_isFirst = true;
			InitMonsterInfoLabelPos();
		}



		ShowMonsterRest ();
	}

	/// <summary>
	/// Shows a language text picked by offsetting the value by 267, so level 3 requests entry 270;
	/// a language setting component is added if the label lacks one.
	/// </summary>
	private void SetLanguageText(UILabel label, int id)
	{
		MRUILanguageSetting setting = label.GetComponent<MRUILanguageSetting>();
		if (setting == null)
		{
			setting = label.gameObject.AddComponent<MRUILanguageSetting>();
		}
		setting.SetText(id + 267);
	}

	/// <summary>
	/// Chew finished: reopens the mouth and starts the board flip for the selected monster.
	/// </summary>
	private void handleEatingAnimationed()
	{
		_mouthAnimator.SetBool("Mouth_Open", true);
		_mouthAnimator.SetBool("Mouth_Close", false);
		_mouthState = MouthState.Open;
		_playLeftTime = _openMouthTime;
		updateMonsterState(Global.inSelectionMonster);
		_mouthEventMgr.startEventCheck("Base Layer.MS_OpenMouth");
	}

	/// <summary>
	/// Close finished: shrinks the labels and common UI while the mouth chews.
	/// </summary>
	private void handleCloseMouthAnimationed()
	{
		_monsterNameScale.PlayReverse();
		_monsterLevelScale.PlayReverse();
		_commonUI.Tween(false);
		_mouthState = MouthState.Chew;
		_playLeftTime = _mouthEatingTime;
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Monster_Open, cameraGO);
	}

	public void startSelectMonster(int index, bool canMoveListInAnimation = false)
	{
		// _isActionSelect is set while a cycle runs and cleared when the mouth opens again.
		if (_isActionSelect)
		{
			_isSelectIndexChange = true;
		}
		else
		{
			_isActionSelect = true;
			_mouthState = MouthState.Close;
			_playLeftTime = _closeMouthTime;
			_mouthAnimator.SetBool("Mouth_Close", true);
			_mouthAnimator.SetBool("Mouth_Open", false);
			_mouthEventMgr.startEventCheck("Base Layer.MS_CloseMouth");
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Monster_Close, cameraGO);
		}
	}

	/// <summary>
	/// Shows the monster in slot index on the stand, building a new instance when none is cached or
	/// the cached one came from another model path. Negative indexes are ignored.
	/// </summary>
	public void changeMonsterStand(int index)
	{
		if (index < 0)
		{
			return;
		}
		MonsterInfo infoById = MonsterInfoMgr.GetInstance().getInfoById(index + Global.MONSTER_INDEX_START);
		MRMonsterProfile monster = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(index + Global.MONSTER_INDEX_START);
		
		string path = null;
		// A profile's chosen MonsterModel picks from ModelList only when it is in range; otherwise
		// the default Model path is used.
		if (monster != null && infoById.ModelList.Length > monster.MonsterModel )
		{
			path= infoById.ModelList[monster.MonsterModel];
		}
		else
			path = infoById.Model;
		// Unity names instances after their prefab plus "(Clone)", so a name mismatch means the
		// monster's model choice has changed since caching.
		if (!_monsters.ContainsKey(index) || _monsters[index].name != path + "(Clone)")
		{
			GameObject original = Singleton<CALVINEX.MRAssetManager>.Instance.Load(path) as GameObject;
			if (original == null)
			{
				original = (Singleton<CALVINEX.MRAssetManager>.Instance.Load(path) as GameObject);
			}
			_monsterStand = UnityEngine.Object.Instantiate<GameObject>(original);
			MRRandomAnimation mrrandomAnimation = _monsterStand.AddComponent<MRRandomAnimation>();
			mrrandomAnimation.Start();
			if (!_randomAnimations.ContainsKey(index))
			{
				_randomAnimations.Add(index, mrrandomAnimation);
			}
			else
			{
				_randomAnimations[index] = mrrandomAnimation;
			}
			// Exercising monsters play the exercise rest state; all others start out not resting.
			if (monster != null && monster.InExercise)
			{
				mrrandomAnimation.SetRest(monster.InExercise , RandomState.RS_Exercise);
			}
			else
			{
				mrrandomAnimation.SetRest(false , RandomState.RS_Rest);
			}
			_tiredParticle.Stop();
			if (!_monsters.ContainsKey(index))
			{
				_monsters.Add(index, _monsterStand);
			}
			else
			{
				// The replaced instance for the same slot is destroyed so only one model per slot
				// exists.
				UnityEngine.Object.Destroy(_monsters[index]);
				_monsters[index] = _monsterStand;
			}
		}
		else
		{

			_monsterStand = _monsters[index];
			if (monster != null && monster.InExercise)
			{
				_monsterStand.GetComponent<MRRandomAnimation>().SetRest(monster.InExercise , RandomState.RS_Exercise);
			}
			else
			{
				_monsterStand.GetComponent<MRRandomAnimation>().SetRest(false , RandomState.RS_Rest);
			}
			_tiredParticle.Stop();
		}
		// Only the stand currently shown plays random animations; every other cached model is
		// stopped and reset.
		foreach (GameObject monster2 in _monsters.Values)
		{
			if (monster2 == _monsterStand)
			{
				monster2.GetComponent<MRRandomAnimation>()._playRandom = true;
			}
			else
			{
				monster2.GetComponent<MRRandomAnimation>()._playRandom = false;
				monster2.GetComponent<MRRandomAnimation>().Reset();
			}
		}
		if (MRHelper.FindInChildren(_monsterStand, "Camera", true) != null)
		{
			MRHelper.FindInChildren(_monsterStand, "Camera", true).SetActive(false);
		}
		// Parents the model under the stand box at the origin with unit scale.
		_monsterStand.transform.parent = _monsterStandBox.transform;
		_monsterStand.transform.localPosition = new Vector3(0f, 0f, 0f);
		_monsterStand.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		_monsterStand.transform.localScale = new Vector3(1f, 1f, 1f);
		GameObject desaturatedModel = MRHelper.FindInChildren(_monsterStand, path + "_DESAT", true);
		GameObject model = MRHelper.FindInChildren(_monsterStand, path, true);
		// Any locked state shows the desaturated child, named after the model path plus "_DESAT",
		// in place of the normal model.
		if ((_monsterStates[index] == MonsterState.Lock) || (_monsterStates[index] == MonsterState.LockCanNotTry) || (_monsterStates[index] == MonsterState.LockCanTry))
		{
			if (desaturatedModel != null)
			{
				desaturatedModel.SetActive(true);
			}
			if (model != null)
			{
				model.SetActive(false);
			}
		}
		else
		{
			if (desaturatedModel != null)
			{
				desaturatedModel.SetActive(false);
			}
			if (model != null)
			{
				model.SetActive(true);
			}
		}
		// Rebuilds the slot states; the checks above read the states from before this call.
		updateMonsterStatesData();
		GameObject obj = MRHelper.FindInChildren(_monsterStand, "WarningTip", false);
		if (obj != null)
		{
			MRHelper.MRHideController(obj);
		}
		_monsterAnimator = _monsterStand.GetComponentInChildren<Animator>();
		UIEventListener uieventListener = _monsterStand.GetComponentInChildren<UIEventListener>();
		if (uieventListener != null)
		{
			// Touch on the monster is routed to onMonsterClick, and the listener object is moved
			// to layer 0.
			uieventListener.onClick = new UIEventListener.VoidDelegate(onMonsterClick);
			uieventListener.gameObject.layer = 0;
		}
		_monsterEventMgr = _monsterStand.GetComponentInChildren<AnimationEventManager>();
		if (_monsterEventMgr != null)
		{
			if (_monsterEventMgr.animationDatas.Length >= 1)
			{
				// Animation event 0 ends the touch reaction and event 1 ends the stand walk
				// reaction.
				_monsterEventMgr.animationDatas[0].onHandleEventTime += new HandleEventTime(onMonsterTouchFinish);
			}
			if (_monsterEventMgr.animationDatas.Length >= 2)
			{
				_monsterEventMgr.animationDatas[1].onHandleEventTime += new HandleEventTime(onStandTouchFinish);
			}
		}
		_monsters[index].transform.localPosition = Vector3.zero;
	}
	/// <summary>
	/// Sets the rest display for the profile of the saved selected character: exercising, exhausted
	/// at zero fatigue with the tired particles, or plain rest.
	/// </summary>
	public void CheckMonsterNormalState() {
		MRMonsterProfile  monster = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START);
	
		MRRandomAnimation randomAnimation = _monsterStand.GetComponent<MRRandomAnimation>();
		if (randomAnimation != null) {
			
			if (monster.InExercise) {
				randomAnimation.SetRest(monster.InExercise , RandomState.RS_Exercise);
				_tiredParticle.Stop();
			}
			else {
				if (monster.currentfatigue == 0)
				{
				randomAnimation.SetRest(true , RandomState.RS_Rest);
				_tiredParticle.Play();
				}
				else {
					randomAnimation.SetRest(false , RandomState.RS_Rest);
					_tiredParticle.Stop();
				}
			}
		}
	}

	public ParticleSystem _tiredParticle;
	

	/// <summary>
	/// Starts a board flip; Update clears it after _boardTime and changes the board info halfway.
	/// </summary>
	public void updateMonsterState(int monsterIndex)
	{
		_boardLeftTime = _boardTime;
		_boardHalfLeftTime = _boardTime / 2f;
		_boardAnimator.SetBool("Board_Select", true);
	}

	public void rotateMonster(float delta)
	{
		// Turns a drag amount into a target rotation; a drag of 10 gives -0.2.
		_deltaX = -delta / 50f;
	}

	public void rotateMonsterComplete()
	{
		_deltaX = 0f;
	}

	/// <summary>
	/// Each frame moves the rotation's y part 20% of the way to the target, so from 0 toward -0.2
	/// the first frame gives -0.04; after rotateMonsterComplete the target is 0 and the model eases
	/// back.
	/// </summary>
	private void updateRotation()
	{
		if (_monsterStand != null)
		{
			float target;
			Quaternion currentRot = _monsterStand.transform.localRotation;
			if (currentRot.y != _deltaX)
			{
				target = _deltaX;
				target = Mathf.Lerp(_monsterStand.transform.localRotation.y, target, 0.2f);
				_monsterStand.transform.localRotation = new Quaternion(0f, target, 0f, 1f);
			}
		}
	}

	/// <summary>
	/// Builds the board data for the selected monster. The Chinese language path uses the monster's
	/// own unlock type and value, where type 2 shows a campaign stage name; other languages price
	/// by how many monsters are owned and keep unlockType 0, so the coin icon is shown.
	/// </summary>
	public static MonsterUnlock GetPrice()
	{
		MonsterUnlock result = default(MonsterUnlock);
		if (Global.language == LanguageENUM.CHINESE)
		{
			MonsterInfo infoById = MonsterInfoMgr.GetInstance().getInfoById(Global.inSelectionMonster + 1001);
			
				result.unlockType = infoById.unlockType_CN;
				switch (infoById.unlockType_CN)
				{
				case 0:
				{
					int num = 0;
					foreach (MRMonsterProfile monsterProfile in Singleton<MRData>.Instance.UserProfile.CharacterProfile.Monsters)
					{
						if (MonsterInfoMgr.GetInstance().getInfoById(monsterProfile.MonsterID).unlockType_CN == 0)
						{
							num++;
						}
					}
					int num2 = infoById.unlockValue_CN;
					result.text = num2.ToString();
					result.price = num2;
					// A price of zero or less is shown with language text 370 in place of the
					// number.
					result.text = ((result.price <= 0) ? Singleton<MRLanguage>.Instance.GetText(370) : result.text);
					result.monsterName = infoById.Name;
					break;
				}
				case 1:
					result.text = infoById.unlockValue_CN.ToString();
					result.price = infoById.unlockValue_CN;
					result.text = ((result.price <= 0) ? Singleton<MRLanguage>.Instance.GetText(370) : result.text);
					result.monsterName = infoById.Name;
					break;
				case 2:
					result.text = CampaignInfoMgr.GetInstance().GetLevelInfoByKey(infoById.unlockCondition).StageName;
					break;
				}
		}
		else
		{
			// With three monsters owned, the price is GetCostByID(3).
			int num3 = MonsterCostInfoMgr.Instance.GetCostByID(Singleton<MRData>.Instance.UserProfile.CharacterProfile.Monsters.Count);
			result.price = num3;
			result.text = num3.ToString();
			result.text = ((result.price <= 0) ? Singleton<MRLanguage>.Instance.GetText(370) : result.text);
		}
		return result;
	}

	/// <summary>
	/// Fills the board for the selected slot's state; states without a case here leave the board
	/// widgets as they were.
	/// </summary>
	public void changeBoardInfo()
	{
		if (handChangeBoardInfo != null) {
			handChangeBoardInfo();
		}
		MonsterState monsterState = _monsterStates[Global.inSelectionMonster];

		MonsterUnlock price = GetPrice();
		string text = price.text;
		int unlockType = price.unlockType;
		switch (monsterState)
		{
		case MonsterState.Lock:
			MRHelper.MRHideController(_selectLabel);
			MRHelper.MRShowController(_costLabel);
			MRHelper.MRHideController(_crystalIcon);
			MRHelper.MRHideController(_coinIcon);
			// Type 1 shows the crystal icon and type 0 the coin icon; type 2 swaps the cost label
			// for the select label holding the stage name.
			if (unlockType == 1)
			{
				MRHelper.MRShowController(_crystalIcon);
			}
			else if (unlockType == 0)
			{
				MRHelper.MRShowController(_coinIcon);
			}
			else if (unlockType == 2)
			{
				MRHelper.MRShowController(_selectLabel);
				MRHelper.MRHideController(_costLabel);
				_selectLabel.GetComponent<UILabel>().text = text;
			}
			_costLabel.GetComponent<UILabel>().text = text;
			break;
		// Select and Selected share their text and differ only in label color.
		case MonsterState.Select:
			MRHelper.MRHideController(_coinIcon);
			MRHelper.MRHideController(_crystalIcon);
			MRHelper.MRHideController(_costLabel);
			MRHelper.MRShowController(_selectLabel);
			_selectLabel.GetComponent<UILabel>().color = new Color(0.7019608f, 0.8509804f, 1f);
			_selectLabel.GetComponent<UILabel>().text = Singleton<MRLanguage>.Instance.GetText(126);
			break;
		case MonsterState.Selected:
			MRHelper.MRHideController(_coinIcon);
			MRHelper.MRHideController(_crystalIcon);
			MRHelper.MRHideController(_costLabel);
			MRHelper.MRShowController(_selectLabel);
			_selectLabel.GetComponent<UILabel>().color = new Color(1f, 0.8627451f, 0.19607843f);
			_selectLabel.GetComponent<UILabel>().text = Singleton<MRLanguage>.Instance.GetText(126);
			break;
		case MonsterState.LockCanTry:
			MRHelper.MRHideController(_selectLabel);
			MRHelper.MRHideController(_crystalIcon);
			MRHelper.MRShowController(_coinIcon);
			MRHelper.MRShowController(_costLabel);
			_costLabel.GetComponent<UILabel>().text = "TRY";
			break;
		}
	}

	/// <summary>
	/// The click handler runs first; the touch animation starts only when the monster event manager
	/// reports no tracked state.
	/// </summary>
	public void onMonsterClick(GameObject ob)
	{
		if (handleMonserClick != null) {
			handleMonserClick();
		}
		if (_monsterEventMgr == null || _monsterEventMgr.curStateName != "null")
		{
			return;
		}
		_monsterAnimator.SetBool("RS_Touch", true);
		_monsterEventMgr.startEventCheck("Base Layer.RS_Touch");
	}
	public void ShowMonsterRest(){
	}
	public void onMonsterTouchFinish()
	{
		_monsterAnimator.SetBool("RS_Touch", false);
	}

	/// <summary>
	/// Only the two models named here have a walk reaction; the stand's rotation is copied from the
	/// clicked object for the walk.
	/// </summary>
	public void onStandClick(GameObject ob)
	{
		if (_monsterStand.name == "KuruBrothers_01(Clone)" || _monsterStand.name == "Mika_01(Clone)")
		{
			_monsterStand.transform.localEulerAngles = ob.transform.localEulerAngles;
			_monsterAnimator.SetBool("RS_Walk_Look", true);
			_monsterEventMgr.startEventCheck("Base Layer.RS_Touch_Walk");
		}
	}

	public void onStandTouchFinish()
	{
		if (_monsterStand.name == "KuruBrothers_01(Clone)" || _monsterStand.name == "Mika_01(Clone)")
		{
			_monsterStand.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			_monsterAnimator.SetBool("RS_Walk_Look", false);
		}
	}

	/// <summary>
	/// At mouth close, every cached model is moved to y 1000; changeMonsterStand puts the shown one
	/// back at the origin.
	/// </summary>
	public void onMouthCloseFinish()
	{
		foreach (KeyValuePair<int, GameObject> keyValue in _monsters)
		{
			keyValue.Value.transform.localPosition = new Vector3(0f, 1000f, 0f);
		}
	}

	public void onMouthChewFinish()
	{
	}

	/// <summary>
	/// At mouth open, builds and dresses the selected monster, then plays rest when it has no
	/// fatigue left or the idle start animation otherwise.
	/// </summary>
	public void onMouthOpenFinish()
	{
		changeMonsterStand(Global.inSelectionMonster);
		UpdateMonsterEquipment();
		MRHelper.MRShowController(_monsterStand);
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		if (!_commonUI.MonsterRest.ContainsKey(Global.inSelectionMonster))
		{
			_commonUI.MonsterRest.Add(Global.inSelectionMonster, false);
		}
		MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		MRMonsterProfile mrmonsterProfile = characterProfile.GetMRMonsterProfile(id);
		// A missing profile counts as fatigue at its limit of 5, so a monster not yet owned plays
		// idle rather than rest.
		int currentfatigueLimit = 5;
		if (mrmonsterProfile != null)
			currentfatigueLimit = mrmonsterProfile.currentfatigueLimit;

		int currentfatigue = 0;
		if (mrmonsterProfile == null)
		{
			mrmonsterProfile = new MRMonsterProfile(id);
			currentfatigue = currentfatigueLimit;
		}
		else
		{
			currentfatigue = mrmonsterProfile.currentfatigue;
		}
		if (currentfatigue == 0)
		{
			
			
			if (_randomAnimations.ContainsKey(Global.inSelectionMonster))
			{
				_randomAnimations[Global.inSelectionMonster].SetRest(true , RandomState.RS_Rest);
				_tiredParticle.Play();
			}
		}
		else
		{
			_monsterAnimator.SetBool("RS_Pending", false);
			_monsterAnimator.SetBool("RS_Idle_Start", true);
			_monsterEventMgr.startEventCheck("Base Layer.RS_Idle_Start");
		}
	}

	/// <summary>
	/// Recomputes the eight slot states from the profile: unlocked with no tries gives Selected for
	/// the saved selection and Select otherwise, one or more tries gives LockCanTry even when
	/// unlocked, and anything else gives Lock.
	/// </summary>
	public void updateMonsterStatesData()
	{
		if (_monsterStates == null)
		{
			_monsterStates = new MonsterState[8];
		}
		MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		for (int i = 0; i < 8; i++)
		{
				if (characterProfile.MonsterUnlock[i] && characterProfile.MonsterTry[i] < 1)
				{
					// The saved selection is compared with the slot index itself, with no
					// MONSTER_INDEX_START offset.
					if (Singleton<MRData>.Instance.UserProfile.SelectedCharacterId == i)
					{
						_monsterStates[i] = MonsterState.Selected;
						MRMonsterShow.instance.ChangeSelectedEffect();
					}
					else
					{
						_monsterStates[i] = MonsterState.Select;
					}
				}
				else if (characterProfile.MonsterTry[i] >= 1)
				{
					_monsterStates[i] = MonsterState.LockCanTry;
				}
				else
				{
					_monsterStates[i] = MonsterState.Lock;
				}
			
		}
	}

	void ShowEnergyWhenMouseOpen(){
		StartCoroutine(((MRUICommon)(_uiManager.UIs[Convert.ToInt32 (MRUIType.UICommon)])).StartEnergySpawn());
	}
	void HideEnergyWhenMouseClose(){
		((MRUICommon)(_uiManager.UIs[Convert.ToInt32 (MRUIType.UICommon)])).StopEnergySpawn();
	}

}
