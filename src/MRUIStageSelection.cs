/*
 * Runs the stage-selection screen of a chapter. It builds one MRLevelSelectButton per stage window
 * of the chosen chapter and tracks which level and play mode are current. It also drives the
 * selected monster's XP bar, energy bar and training countdown. MRStart looks up every scene and
 * UI object once and must run before MREnter, which refreshes XP, energy, exercise state and the
 * level list each time the screen is shown. The selection lives in _curModeSelectButton and
 * _modeLevelInfo; the mode-button handlers, currentLevelCheck and OtherModeCheck read and rewrite
 * them, then recolor the mode buttons and swap tips. Countdowns run as coroutines that restart
 * themselves every second, and bar animations run as iTween value tweens whose onUpdate and
 * onComplete callbacks are methods here, named by string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;

/// <summary>
/// Screen controller that overrides the base class's MRStart, MREnter, MRLeave and MRUpdate
/// lifecycle hooks.
/// </summary>
public class MRUIStageSelection : MRUINormalBase {
	private const float FRESHTIPTIME = 5.0f;
	private const float EXPGROWSPEED = 3.0f;
	/// <summary>
	/// Number of energy segments built in MRStart and walked by RefreshEnergy, StopEnergySpawn and
	/// UseEnergy. The code also uses it as the threshold below which numbers get a leading zero in
	/// object names and timer text, so changing it changes both.
	/// </summary>
	private const int ENERGYBARCOUNT = 10;
	/// <summary>
	/// Pairs one requirement panel under the level info with up to three labels, one per star.
	/// LabelStarLevel stays null for a panel built without labels, and UpdateLevelRequirementInfo
	/// checks for that before writing.
	/// </summary>
	public class StarRequirement {
		public GameObject Obj = null;
		public UILabel[] LabelStarLevel = null;
	}
	
	private UnityEngine.Camera _camera;
	private ChapterInfo _chapter;
	/// <summary>
	/// Gate for level taps. It is false until StartEnergySpawn finishes and again after MRLeave, so
	/// onLevelItemClick ignores taps while the energy bar is still building.
	/// </summary>
	public bool _acceptLevel = false;
	/// <summary>
	/// Maps each level of the chapter to its button. Init rebuilds it, and currentLevelCheck uses
	/// it to find the button for the saved selected level.
	/// </summary>
	private Dictionary<LevelInfo, MRLevelSelectButton> _levelModeSelectGroup = new Dictionary<LevelInfo, MRLevelSelectButton>();
	/// <summary>
	/// Levels whose stage window has a high-score button; OnHighScore searches it by button to find
	/// the level.
	/// </summary>
	private Dictionary<LevelInfo, GameObject> _highScoreSelectGroup = new Dictionary<LevelInfo, GameObject>();
	/// <summary>
	/// Buttons in stage-window order. A button's index here also sets the scroll position in
	/// currentLevelCheck.
	/// </summary>
	private List<MRLevelSelectButton> _modeSelectButtons;
	/// <summary>
	/// Current level button. It is null when no unlocked level is selected or after a locked level
	/// is tapped, so most handlers check it or _modeLevelInfo before use.
	/// </summary>
	private MRLevelSelectButton _curModeSelectButton;
	
	private List<UILabel> _labelStarLevel = new List<UILabel>();
	
	private MRUICommonMenu _uiCommonMenu;
	private MRUISkipTraining _uiSkipTraining;
	
	private GameObject _rally;
	private GameObject _monsterPos;
	private GameObject _monsterStand;
	private GameObject _landMonster;
	private MRRunnerEquipment equip;
	
	private GameObject _nextButton;
	private GameObject _backButton;
	private GameObject _rallyButton;
	private GameObject _timeButton;
	private GameObject _challengeButton;
	private GameObject _friendButton;
	private GameObject _giftNotification;
	private UILabel _giftRewardNum;
	private GameObject _nextButtonEffect;
	private GameObject _invitefriend;
	
	public List<GameObject> _rallyList = new List<GameObject>();
	
	private GameObject _condtionLabel;
	private GameObject _levelInfo;
	private TweenScale _levelInfoScale;
	private GameObject _playerTip;
	private GameObject _playerPeep;
	private TweenScale[] _tipScale;
	private UILabel _tipLabel;
	/// <summary>
	/// A timed tip sets these; RefreshTipsInfo counts _tipTime down each frame and then swaps the
	/// tip back to the requirement panel.
	/// </summary>
	private bool _needRefreshTip = false;
	private float _tipTime = 0f;
	private TipInfo _curTip;
	
	private GameObject _backgroundCamera;
	private GameObject _camPos_00;
	private GameObject _camPos_01;
	private GameObject _camPos_02;
	
	/// <summary>
	/// _uiOrderPre stays at 3 and places the camera targets for neighboring screens. _uiOrder drops
	/// to 2 in MRStart and sets this panel's own x as _uiOrder times MRUILogo._width.
	/// </summary>
	private int _uiOrderPre = 3;
	private int _uiOrder = 3;
	
	private UILabel _levelLabel;
	private UILabel _nameLabel;
	private UILabel _curXpLabel;
	private UILabel _nextXpLabel;
	private GameObject _xpSlash;
	private GameObject _monsterInfo;
	private GameObject _characterXPBar;
	private GameObject _characterXP;
	private GameObject _characterXPStart;
	private GameObject _characterXPEnd;
	
	private ParticleSystem[] _loopParticle;
	private ParticleSystem[] _growParticle;
	private ParticleSystem[] _levelUpParticle;
	
	private GameObject _upgrade;
	private TweenPosition _upgradeTween;
	private GameObject _labelLevelUp;
	private TweenScale _levelUpScale;
	private TweenColor _levelUpColor;
	
	private GameObject _upgradeTimeObj;
	private UILabel _upgradeTimeLabel;
	private TweenPosition _upgradeTimeTweenPos;
	private TweenScale _upgradeTimeTweenScale;
	private int _upgradeTimeInSecond;
	
	/// <summary>
	/// _id holds the monster ID for level-table lookups during XP animation. _startLevel advances
	/// one level per GrowProgressByLevel call until it reaches the current level, and _endLevel is
	/// the level read in MRStart or ResetStageMonster.
	/// </summary>
	private int _id = 1001;
	private int _startLevel = 1;
	private int _endLevel = 1;
	
	private bool _isLevelUp;
	/// <summary>
	/// runProgress is the XP fraction the bar last showed. _startXP and _endXP are bar scales for
	/// the XPEffect chain. _levelSoundTime adds up frame time to pace the counter sound.
	/// </summary>
	private float runProgress;
	private float _startXP;
	private float _endXP;
	private float _levelSoundTime;
	
	private MRFadeInOut fadeInOut;
	
	private MRRandomAnimation _randomAnimation;
	
	private UIScrollView _scrollView;
	private UIGrid _grid;
	
	/// <summary>
	/// One requirement panel for each mode value 0 to 6, filled by InitLevelRequirementInfo.
	/// </summary>
	private Dictionary<MRMode, StarRequirement> _starRequirements = new Dictionary<MRMode, StarRequirement>();
	/// <summary>
	/// The level the mode buttons act on. When it is null, the rally and time handlers do nothing.
	/// </summary>
	private LevelInfo _modeLevelInfo = null;
	
	private GameObject _energyBar;
	private GameObject[] _energeBarLevels;
	private GameObject _energeBarContainer;
	private GameObject _energeBarContent;
	private GameObject _energeBarStart;
	private GameObject _energeBarEnd;
	private List<MRUIEnergyBarPFX> _energyPFXList = new List<MRUIEnergyBarPFX>();
	
	private GameObject CountDown;
	/// <summary>
	/// Fatigue value last seen by Updatetime; a change triggers RefreshEnergy.
	/// </summary>
	private int currentFatige = 0;
	private UILabel _timeCount;
	
	private ParticleSystem _tiredParticle;
	
	/// <summary>
	/// Ensures the entry camera tween in TweenUistagePanelNormal starts only once.
	/// </summary>
	private bool _isTweenPanel = false;
	private int _frameNum = 0;
	private GameObject _energyBarPFX;
	/// <summary>
	/// Set while the energy segments are spawned; RefreshEnergy returns at once when it is false.
	/// </summary>
	private bool _isEnergySpawn = false;
	private MRMeshColor _rallyFadeIn;
	private UILabel _rallyLabel;
	private UISprite _rallySprite;
	private MRMeshColor _timeFadeIn;
	private UILabel _timeLabel;
	private UISprite _timeSprite;
	private MRMeshColor _hardFadeIn;
	private UILabel _hardLabel;
	private UISprite _hardSprite;
	
	private GameObject _monsterTag;
	private UISprite[] _monsterTagSprites = new UISprite[3];
	private TweenPosition[] _monsterTagTweens = new TweenPosition[3];
	
	private TweenPosition _recommenedTab;
	private TweenPosition _RequiredTab;
	
	private GameObject _playRandomAnimation;
	
	/// <summary>
	/// Panel last matched by UpdateLevelRequirementInfo. Its first label reading "0" is the signal
	/// to hide the requirement panel.
	/// </summary>
	private StarRequirement _curStarRequirement;
	
	/// <summary>
	/// Set by BackToLogo so that the next MREnter rebuilds the monster model.
	/// </summary>
	private bool isFirstEnter = false;
	/// <summary>
	/// Maps the small tip numbers passed to SetTipsInfo to tip IDs. Index 0 is the default; for
	/// example, SetTipsInfo(2) shows tip 12.
	/// </summary>
	private int[] _tipIndex = new int[] { 10, 11, 12, 13, 14, 15, 16 };
	
// bonus
	private GameObject _dailyBonus;
	private GameObject _bonusCoin;
	private UILabel _bonusCoinLabel;
	private GameObject _bonusCrystal;
	private UILabel _bonusCrystalLabel;
	private GameObject _bonusBox;
	private GameObject _bonusItem;
	
	/// <summary>
	/// Scroll snapping values. The first stop's x is -32, each window is 206 units wide, Init
	/// resets scrollCount to the number of windows, and deltaScrollCount windows fit on screen.
	/// HandlePanelPos derives the leftmost stop from these.
	/// </summary>
	private int scrollStartPosX = -32;
	private int deltaPosX = 206;
	private int scrollCount = 13;
	private int deltaScrollCount = 4;
	
	public GameObject NextButton {
		get { return _nextButton; }
	}
	
	public GameObject BackButton {
		get { return _backButton; }
	}
	
	public GameObject RallyButton{
		get { return _rallyButton; }
	}
	
	public GameObject TimeButton{
		get { return _timeButton; }
	}
	
	public GameObject EnergyBarButton {
		get { return _energyBar; }
	}
	
	public int UpgradeTimeInSecond {
		get { return _upgradeTimeInSecond; }
	}
	public LevelInfo ModeLevelInfo {
		get { return _modeLevelInfo; }
	}
	
	/// <summary>
	/// On entry, the UI camera starts _height below its target and the background camera starts
	/// _camMoveDown below its anchor, and both ease up. onNextButtonPress reverses the move.
	/// </summary>
	private float _height = 640;
	public float _camMoveDown = 15;
	
	/// <summary>
	/// Runs once. It caches every scene and UI object this screen uses, spawns the monster model,
	/// wires the input handlers, builds the energy bar effects and places the screen. Every later
	/// refresh relies on these cached references.
	/// </summary>
	public override void MRStart ()
	{
		MRFadeInOut.Instance.FadeOut();
		base.MRStart ();
		
		// _uiOrder becomes 2 here, and every panel position below uses that value.
		_uiOrder--;
		
		_camera = _uiManager.gameObject.GetComponentInChildren<UnityEngine.Camera>();
		_backgroundCamera = MRSceneObj.Instance.Find("backgroundCamera");
		_camPos_00 = MRSceneObj.Instance.Find("CamPos_00");
		_camPos_01 = MRSceneObj.Instance.Find("CamPos_01");
		_camPos_02 = MRSceneObj.Instance.Find("CamPos_02");
		
		_levelInfo = MRHelper.FindInChildren(gameObject, "Gui_Info.", false);
		_levelInfoScale = _levelInfo.GetComponent<TweenScale>();
		
		_playerTip = MRHelper.FindInChildren(gameObject, "PlayerTip", true);
		_playerTip.SetActive(true);
		_playerPeep = MRHelper.FindInChildren(_playerTip, "Tut_Peep", false);
		_tipLabel = MRHelper.FindInChildren(_playerTip, "Label_Tip01", false).GetComponent<UILabel>();
		_tipScale = _playerTip.GetComponentsInChildren<TweenScale>();

        _landMonster = MRSceneObj.Instance.Find("IslandMonster");
		_monsterPos = MRHelper.FindInChildren(_landMonster, "SelectedMonster_Pos", false);
		_tiredParticle = MRHelper.FindInChildren(_landMonster, "PFX_Tired", false).GetComponent<ParticleSystem>();

		//Init Label For LevelInfo
		GameObject tempGameObjOfInitLabel = null;
		// Walks Label_StarLevel01, 02 and so on until a name is missing. Below ENERGYBARCOUNT only
		// the zero-padded name counts. Setting i to -1 ends the loop, because the increment leaves
		// 0, which fails i >= 1.
		for (int i = 1; i >= 1; i++) {
			tempGameObjOfInitLabel = MRHelper.FindInChildren(_levelInfo, "Label_StarLevel0" + i.ToString(), false);
			if(tempGameObjOfInitLabel != null){
				_labelStarLevel.Add(tempGameObjOfInitLabel.GetComponent<UILabel>());
			} else {
				tempGameObjOfInitLabel = MRHelper.FindInChildren(_levelInfo, "Label_StarLevel" + i.ToString(), false);
				if(tempGameObjOfInitLabel != null && i >= ENERGYBARCOUNT){
					_labelStarLevel.Add(tempGameObjOfInitLabel.GetComponent<UILabel>());
				} else {
					i = -1;
				}
			}
		}
		
		// Must follow the _levelInfo lookup above, because the requirement panels are its
		// children.
		InitLevelRequirementInfo();
		
		_levelLabel = MRHelper.FindInChildren(gameObject, "Label_MonsterLevel", false).GetComponent<UILabel>();
		_nameLabel = MRHelper.FindInChildren(gameObject, "Label_MonsterName", false).GetComponent<UILabel>();
		_curXpLabel = MRHelper.FindInChildren(gameObject, "Label_MonsterXP", false).GetComponent<UILabel>();
		_nextXpLabel = MRHelper.FindInChildren(gameObject, "Label_MonsterXP_NextLevel", false).GetComponent<UILabel>();
		_xpSlash = MRHelper.FindInChildren(gameObject, "Label_MonsterXP_Slash", false);
		
		_monsterInfo = MRHelper.FindInChildren(gameObject, "MonsterInfo", false);
		
		_characterXPBar = MRSceneObj.Instance.Find("CharacterXP_Bar");
		_characterXP = MRHelper.FindInChildren(_characterXPBar, "CharacterXP", false);
		_characterXPStart = MRHelper.FindInChildren(_characterXPBar, "CharacterXP_Start", false);
		_characterXPEnd = MRHelper.FindInChildren(_characterXPBar, "CharacterXP_End", false);
		
		_loopParticle = MRHelper.FindInChildren(_characterXP, "PFX_BarLoop", false).GetComponentsInChildren<ParticleSystem>();
		_growParticle = MRHelper.FindInChildren(_characterXP, "PFX_BarGrow", false).GetComponentsInChildren<ParticleSystem>();
		_levelUpParticle= MRHelper.FindInChildren(_characterXPBar, "PFX_LevelUp", false).GetComponentsInChildren<ParticleSystem>();
		
		// All bar particles start stopped; XPEffectNext and ProgressGrow start whichever ones fit
		// the fill.
		foreach(ParticleSystem particle in _loopParticle){particle.Stop();}
		foreach(ParticleSystem particle in _growParticle){particle.Stop();}
		foreach(ParticleSystem particle in _levelUpParticle){particle.Stop();}
		
		// The requirement panel and the tip start hidden until a level is selected.
		MRHelper.MRHideController(_levelInfo);
		MRHelper.MRHideController(_playerTip);
        
        _nextButton = MRHelper.FindInChildren(gameObject, "buttonNext", false);
		_upgrade = MRHelper.FindInChildren(_nextButton, "Upgrade", true);
		_upgradeTween = _upgrade.GetComponent<TweenPosition>();
		MRHelper.MRHideController(_upgrade);
		_backButton = MRHelper.FindInChildren(gameObject, "buttonBack", false);
		_nextButtonEffect = MRHelper.FindInChildren(_nextButton, "ButtonEffect", true);
		_invitefriend = MRHelper.FindInChildren(gameObject, "Gui_Invite friend", false);
		
		_rallyButton = MRHelper.FindInChildren(gameObject, "buttonRally", false);
		_timeButton = MRHelper.FindInChildren(gameObject, "buttonTime", false);
		_challengeButton = MRHelper.FindInChildren(gameObject, "buttonChallenge", false);

		// Each mode button gets an MRMeshColor that holds its three looks: FromColor for the
		// selected mode, grey OtherColor for an unlocked mode that is not selected, and
		// half-transparent ToColor for a locked mode. CheckButtonModeMesh applies them.
		_rallyFadeIn = _rallyButton.GetComponent<MRMeshColor>();
		if(_rallyFadeIn == null){ _rallyFadeIn = _rallyButton.AddComponent<MRMeshColor>(); }
		_rallyFadeIn.FromColor = UnityEngine.Color.white;
		_rallyFadeIn.OtherColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);
		_rallyFadeIn.ToColor = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
		_rallyFadeIn.SetColorMeshes(false);
		_rallyLabel = _rallyButton.GetComponentInChildren<UILabel>();
		_rallySprite = _rallyButton.GetComponentInChildren<UISprite>();
		
		_timeFadeIn = _timeButton.GetComponent<MRMeshColor>();
		if(_timeFadeIn == null){ _timeFadeIn = _timeButton.AddComponent<MRMeshColor>(); }
		_timeFadeIn.FromColor = UnityEngine.Color.white;
		_timeFadeIn.OtherColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);
		_timeFadeIn.ToColor = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
		_timeFadeIn.SetColorMeshes(false);
		_timeLabel = _timeButton.GetComponentInChildren<UILabel>();
		_timeSprite = _timeButton.GetComponentInChildren<UISprite>();
		
		_hardFadeIn = _challengeButton.GetComponent<MRMeshColor>();
		if(_hardFadeIn == null){ _hardFadeIn = _challengeButton.AddComponent<MRMeshColor>(); }
		_hardFadeIn.FromColor = UnityEngine.Color.white;
		_hardFadeIn.OtherColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);
		_hardFadeIn.ToColor = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
		_hardFadeIn.SetColorMeshes(false);
		_hardLabel = _challengeButton.GetComponentInChildren<UILabel>();
		_hardSprite = _challengeButton.GetComponentInChildren<UISprite>();
		
		_friendButton = MRHelper.FindInChildren(gameObject, "buttonFriends", false);
		_giftNotification = MRHelper.FindInChildren(_friendButton, "GUI_Add", true);
		// The badge label is looked up only when the badge object exists.
		// UpdateFriendGiftNotification writes to it.
		if(_giftNotification != null) {
			_giftRewardNum = MRHelper.FindInChildren(_friendButton, "Label_Add", true).GetComponent<UILabel>();
		}
		
		_labelLevelUp = MRHelper.FindInChildren(gameObject, "Label_LevelUp", true);
		_levelUpScale = _labelLevelUp.GetComponent<TweenScale>();
		_levelUpScale.ResetToBeginning();
		_levelUpColor = _labelLevelUp.GetComponent<TweenColor>();
		_levelUpColor.ResetToBeginning();
		MRHelper.MRHideController(_labelLevelUp);
		
		_isLevelUp = false;
		
		_upgradeTimeObj = MRHelper.FindInChildren(_monsterInfo, "gui_UpgradeTime", true);
		_upgradeTimeLabel = MRHelper.FindInChildren(_upgradeTimeObj, "Label_TimeRemaining", false).GetComponent<UILabel>();
		_upgradeTimeTweenPos = _upgradeTimeObj.GetComponent<TweenPosition>();
		_upgradeTimeTweenScale = _upgradeTimeObj.GetComponent<TweenScale>();
		// Pressing the training timer's collider opens the skip-training offer.
		UIEventListener.Get(_upgradeTimeObj.GetComponentInChildren<BoxCollider>().gameObject).onPress = OnSkipTrainingPressed;

		// Monster IDs are the selected character index plus Global.MONSTER_INDEX_START. The same
		// sum recurs wherever the selected monster is looked up.
		MonsterInfo monsterInfoData = MonsterInfoMgr.GetInstance().getInfoById(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START);
		MRMonsterProfile monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START);
		
		string _modelName = null;
		// Uses the model variant stored in the profile when the list has that index, and the
		// default Model otherwise. For example, MonsterModel 2 with a two-entry list falls back to
		// Model.
		if (monsterInfoData.ModelList.Length > monsterProfile.MonsterModel) {
			_modelName = monsterInfoData.ModelList[monsterProfile.MonsterModel];
		} else {
			_modelName = monsterInfoData.Model;
		}
		GameObject orgobj = Singleton<MRAssetManager>.Instance.Load(_modelName) as GameObject;
		if (orgobj == null) {
            orgobj = Singleton<MRAssetManager>.Instance.Load(_modelName) as GameObject;
        }
		// The spawned model is parented to the stand anchor with its local transform reset, so
		// ResetStageMonster can swap it in place.
		_monsterStand = GameObject.Instantiate(orgobj) as GameObject;
		_monsterStand.transform.parent = _monsterPos.transform;
		_monsterStand.transform.localPosition = Vector3.zero;
		_monsterStand.transform.localRotation = Quaternion.identity;
		_monsterStand.transform.localScale = Vector3.one;
		// A camera inside the model prefab is switched off.
		if(MRHelper.FindInChildren(_monsterStand, "Camera", false) != null)
		MRHelper.FindInChildren(_monsterStand, "Camera", false).SetActive(false);
		
		// MRRandomAnimation drives the rest and exercise poses that RefreshEnerge and
		// RefreshExercise set.
		_randomAnimation = _monsterStand.AddComponent<MRRandomAnimation>();
		
		GameObject warningTip = MRHelper.FindInChildren(_monsterStand, "WarningTip", false);
		if(warningTip != null) MRHelper.MRHideController(warningTip);

		// Puts on the saved equipment before the screen appears.
		UpdateMonsterEquipment();
		
		MRCharacterProfile characterProfile =  Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		
		_nameLabel.text = monsterInfoData.Name;
		if(characterProfile == null){
			SetLanguageText(_levelLabel, 1);
		}
		else{
			SetLanguageText(_levelLabel, characterProfile.CurMonster.Level);
		}
		// The level label and XP text start from the saved level; XPEffectNext later animates from
		// the previous values.
		int _level = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.Level;
		int _exp = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.Experience;
		_endLevel = _level;
		
		MonsterLevelInfo _levelinfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID , _level);
		_curXpLabel.text = _exp.ToString();
		_nextXpLabel.text = _levelinfo.EXP.ToString();
		
		// Three tag sprites, Monster00 to Monster02, match the fixed arrays of size 3 that
		// UpdateAcceptMonster fills.
		_monsterTag = MRHelper.FindInChildren(gameObject, "MonsterTag", false);
		for(int i = 0; i < _monsterTagSprites.Length; i++){
			_monsterTagSprites[i] = MRHelper.FindInChildren(_monsterTag, "Monster0" + i.ToString(), false).GetComponent<UISprite>();	
			_monsterTagTweens[i] = _monsterTagSprites[i].GetComponent<TweenPosition>();
		}
		if(MRHelper.FindInChildren(_monsterTag, "RecommenedTab", true) != null)
			_recommenedTab = MRHelper.FindInChildren(_monsterTag, "RecommenedTab", true).GetComponent<TweenPosition>();
		if(MRHelper.FindInChildren(_monsterTag, "RequiredTab", true) != null)
			_RequiredTab = MRHelper.FindInChildren(_monsterTag, "RequiredTab", true).GetComponent<TweenPosition>();
		
		UIEventListener.Get(_nextButton).onPress = onNextButtonPress;
		UIEventListener.Get(_backButton).onPress = onBackButtonPress;
		UIEventListener.Get(_invitefriend).onPress = onInviteFriendPress;
		
		if(_rallyButton != null){
			UIEventListener.Get(_rallyButton).onPress = onRallyButtonPress;
		}
		if(_timeButton != null){
			UIEventListener.Get(_timeButton).onPress = onTimeButtonPress;
		}
		if(_challengeButton != null){
			UIEventListener.Get(_challengeButton).onPress = onChallengeButtonPress;
		}

        _modeSelectButtons = new List<MRLevelSelectButton>();
        if (_friendButton != null){
            UIEventListener.Get(_friendButton).onPress = ButtonGameFriendPress;
        }
		
		// Collects rally panels by name, in order, until the first missing one. hideChapterStage
		// later hides all but the current chapter's panel.
		for(int i = 0; ; ++i){
			string rallyName;
			if(i < ENERGYBARCOUNT){
				rallyName = "Rally0" + (i + 1).ToString();
			} else {
				rallyName = "Rally" + (i + 1).ToString();
			}
			GameObject temp = MRHelper.FindInChildren(gameObject, rallyName, true);
			if(temp != null){
				_rallyList.Add(temp);
			} else {
				break;
			}
		}
		// Stage buttons are built here only when a chapter other than chapter 0 is selected;
		// MREnter calls Init again on every entry.
		if (Global.selectedChapter != null && Global.selectedChapter != CampaignInfoMgr.GetInstance().GetChapterById(0)) {
			Init();
		}
		
		_energyBar = MRSceneObj.Instance.Find("EnergyBar");
		_energyBarPFX = MRHelper.FindInChildren(_energyBar, "EnergyBar_PFX", false);
		
		// Builds the ten segment effect sets from EnergyOn_00…09 and EnergyOff_00…09. Each segment
		// has on and off variants with spawn and loop particles, plus a use effect on the on side
		// and a gain effect on the off side.
		for(int i = 0; i < ENERGYBARCOUNT; i++){
			MRUIEnergyBarPFX _PFX = new MRUIEnergyBarPFX();
			if(i < ENERGYBARCOUNT){
				_PFX.EnergyOnSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_0" + i.ToString(), false), "EnergySpawnOn", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOnLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_0" + i.ToString(), false), "EnergyLoopOn", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOnUse = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_0" + i.ToString(), false), "EnergyUse", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOffSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_0" + i.ToString(), false), "EnergySpawnOff", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOffLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_0" + i.ToString(), false), "EnergyLoopOff", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOffGain = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_0" + i.ToString(), false), "EnergyGain", false).GetComponentsInChildren<ParticleSystem>();
			} else {
				_PFX.EnergyOnSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString(), false), "EnergySpawnOn", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOnLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString(), false), "EnergyLoopOn", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOnUse = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString(), false), "EnergyUse", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOffSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString(), false), "EnergySpawnOff", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOffLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString(), false), "EnergyLoopOff", false).GetComponentsInChildren<ParticleSystem>();
				_PFX.EnergyOffGain = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString(), false), "EnergyGain", false).GetComponentsInChildren<ParticleSystem>();
			}
			_energyPFXList.Add(_PFX);
		}
		
		// The regen countdown starts visible; RefreshEnerge hides it when energy is full.
		CountDown = MRHelper.FindInChildren(gameObject, "gui_EnergyRegenCountDown", true);
		CountDown.SetActive(true);
		_timeCount = CountDown.GetComponentInChildren<UILabel>();
		
		_playRandomAnimation = MRHelper.FindInChildren(_monsterInfo, "PlayAnimation", false);
		UIEventListener.Get(_playRandomAnimation).onClick = OnChangeMonsterAnimationClick;
		
		// TweenUIstagePanel starts the fade-out. The normal pass then places the cameras and
		// starts the entry tweens once, guarded by _isTweenPanel.
		fadeInOut = GameObject.FindObjectOfType<MRFadeInOut>();
		TweenUIstagePanel(fadeInOut);
		if(_isTweenPanel == false) {
	    _isTweenPanel = true;
		TweenUistagePanelNormal (fadeInOut);
		}

		// Needs _monsterStand, _energyBar and the cameras, so it runs after all of them exist.
		InitMonsterPos();
		
		// When the game starts on this screen, the UI manager switches to it directly.
		if(Global.startType == MRUIType.UIStageSlection){
			_uiManager.changeUI(MRUIType.UIStageSlection, 0);
		}
		
		// Daily bonus setup comes last and depends only on objects under this panel.
		InitBonus();
	}
	
	/// <summary>
	/// Shows a number through the language table: the id plus 267 is the text ID passed to
	/// MRUILanguageSetting, which is added to the label if it is missing.
	/// </summary>
	private void SetLanguageText(UILabel label, int id){
		MRUILanguageSetting setting = label.GetComponent<MRUILanguageSetting>();
		if(setting == null) { setting = label.gameObject.AddComponent<MRUILanguageSetting>(); }
		setting.SetText(id + 267);
	}
	
	/// <summary>
	/// Puts the panel at x = MRUILogo._width × 2, based on the fixed _uiOrderPre of 3.
	/// </summary>
	public void ResetUIOrder() {
		gameObject.transform.localPosition = new Vector3(MRUILogo._width * (_uiOrderPre - 1), 0, 0);
	}
	
	public bool IsFirstEnter{
		set{ isFirstEnter = value; }
	}
	
	/// <summary>
	/// Runs each time the screen opens. Order matters: XP and energy refresh before Init rebuilds
	/// the level list, and the final UpdateAcceptMonster reads _curModeSelectButton, which Init's
	/// currentLevelCheck must have set.
	/// </summary>
	public override void MREnter ()
	{
		base.MREnter ();
		
		Global.UseHelpMonster = false;
		// Records this screen as the start type; the panel-placement methods read it on the next
		// entry.
		Global.startType = MRUIType.UIStageSlection;
		_tiredParticle.Stop();
		MRAudioManager.Instance.playMusic (MusicType.Music_MainTitle,_uiManager.menuCamera, false);

		// After BackToLogo the selected monster may have changed, so the stand model is rebuilt
		// once.
		if(isFirstEnter){
			isFirstEnter = false;
			ResetStageMonster();
		}
		
		XPEffectNext();
		RefreshEnerge();
		
		RefreshExercise();
		CheckShowMonsterInfo();
		
		Init();
		
		ShowLevelUP();
		
		UpdateAcceptMonster(_curModeSelectButton.Level);

        // The common menu is fetched lazily from the UI table by its enum index.
        if (_uiCommonMenu == null)
            _uiCommonMenu = (MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)];
        if (_uiCommonMenu != null)
        {
            _uiCommonMenu.SetUserData();
            _uiCommonMenu.RefreshUserInfo();
        }
		
		UpdateFriendGiftNotification();
	}
	
	/// <summary>
	/// Destroys the spawned stand model, if any, without spawning a replacement.
	/// </summary>
	public void RemoveOldStageMoster(){
		if (_monsterStand != null){
            Destroy(_monsterStand);
        }
	}
	
	/// <summary>
	/// Repeats MRStart's model setup for the monster now selected. It destroys the old model,
	/// spawns the new variant, equips it and resets the name, level and XP labels.
	/// </summary>
	public void ResetStageMonster(){
		MonsterInfo monsterInfoData = MonsterInfoMgr.GetInstance().getInfoById(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START);
		MRMonsterProfile monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START);
		
		string _modelName = null;
		if (monsterInfoData.ModelList.Length > monsterProfile.MonsterModel) {
			_modelName = monsterInfoData.ModelList[monsterProfile.MonsterModel];
		} else {
			_modelName = monsterInfoData.Model;
		}
		GameObject orgobj = Singleton<MRAssetManager>.Instance.Load(_modelName) as GameObject;
		if (orgobj == null) {
            orgobj = Singleton<MRAssetManager>.Instance.Load(_modelName) as GameObject;
        }
		
		// The old model is destroyed only after the new prefab has loaded, just before the
		// replacement takes its place in the same anchor.
		if (_monsterStand != null){
            Destroy(_monsterStand);
        }
		_monsterStand = GameObject.Instantiate(orgobj) as GameObject;
		_monsterStand.transform.parent = _monsterPos.transform;
		_monsterStand.transform.localPosition = Vector3.zero;
		_monsterStand.transform.localRotation = Quaternion.identity;
		_monsterStand.transform.localScale = Vector3.one;
		if(MRHelper.FindInChildren(_monsterStand, "Camera", false) != null)
			MRHelper.FindInChildren(_monsterStand, "Camera", false).SetActive(false);
		
		_randomAnimation = _monsterStand.AddComponent<MRRandomAnimation>();
		
		GameObject warningTip = MRHelper.FindInChildren(_monsterStand, "WarningTip", false);
		if(warningTip != null) MRHelper.MRHideController(warningTip);
		
		UpdateMonsterEquipment();
		
		MRCharacterProfile characterProfile =  Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		
		_nameLabel.text = monsterInfoData.Name;
		if(characterProfile == null){
			SetLanguageText(_levelLabel, 1);
		}
		else{
			SetLanguageText(_levelLabel, characterProfile.CurMonster.Level);
		}
		int _level = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.Level;
		int _exp = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.Experience;
		_endLevel = _level;
		
		MonsterLevelInfo _levelinfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID , _level);
		_curXpLabel.text = _exp.ToString();
		_nextXpLabel.text = _levelinfo.EXP.ToString();

		// Shows the countdown again; the next RefreshEnerge hides it if energy is full.
		CountDown.SetActive(true);
	}

	private void ShakeStageUI()
	{
		// Shakes the panel by 0.5 in local y for 0.1 s.
		iTween.ShakePosition(this.gameObject, iTween.Hash("y",0.5f,"islocal",true,"time",0.1f) );
	}
	
	public override void MRLeave ()
	{
		base.MRLeave ();
		// Leaving blocks level taps until the energy bar spawns again.
		_acceptLevel = false;
	}
	
	/// <summary>
	/// Asks the chapter screen whether a new chapter became unlocked and plays a timed camera
	/// sequence to show it. For chapter ID 2 it goes back to the logo screen after 1.2 s, shows
	/// mode-selection unlock info 0.8 s later, enters the campaign after 0.5 s more and shows the
	/// chapter's unlock info after another 0.8 s. For any other chapter it switches to the chapter
	/// screen at once and shows the unlock info 1.2 + 0.8 = 2.0 s after the call.
	/// </summary>
	private void CheckIfNewChapterUnlock(){
		MRChapterSelectButton UnlockChapter = ((MRUIStage)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)]).CheckIfUnlockNewChapter();
		
		if(UnlockChapter != null){
			if(UnlockChapter.Id == 2){
				MRTimerEvent.SetTimer(this, 1.2f, delegate(){
					_uiManager.changeUI(MRUIType.UILogo, 0);
			
					iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", _camPos_01.transform.position));
					
					// The UI camera's target x is MRUILogo._width × (_uiOrderPre - 2), one slot
					// left of this panel's x of _width × 2.
					iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new UnityEngine.Vector3(MRUILogo._width * (_uiOrderPre - 2), 0, 0), "islocal", true));
					
					((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).ChangeParent(false);
					
					MRTimerEvent.SetTimer(this, 0.8f, delegate(){
						((MRUIModeSelection)_uiManager.UIs[Convert.ToInt32(MRUIType.UIModeSelection)]).ShowUnlockInfo();
						
						MRTimerEvent.SetTimer(this, 0.5f, delegate(){
							((MRUIModeSelection)_uiManager.UIs[Convert.ToInt32(MRUIType.UIModeSelection)]).CampaignEnter();
							
							MRTimerEvent.SetTimer(this, 0.8f, () =>
							{
								UnlockChapter.ShowUnlockInfo();
							});
						});
					});
				});
			} else {
				_uiManager.changeUI(MRUIType.UIStage, 0);
				Global.startType = MRUIType.UIStage;
				MRTimerEvent.SetTimer(this, 1.2f, delegate(){
					iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", _camPos_01.transform.position));
					
					// Same target slot as the chapter-2 branch; the common menu is reparented with
					// true here and with false there.
					iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new UnityEngine.Vector3((_uiOrderPre - 2) * MRUILogo._width, 0, 0), "islocal", true));
					
					((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).ChangeParent(true);
					
					MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
			
					MRTimerEvent.SetTimer(this, 0.8f, () =>
					{
						UnlockChapter.ShowUnlockInfo();
					});
				});
			}
		}
	}
	
	/// <summary>
	/// During the SkillPage tutorial step, the upgrade hint on the next button slides in.
	/// </summary>
	private void ShowLevelUP(){
		if(Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.SkillPage){
			MRHelper.MRShowController(_upgrade);
			_upgradeTween.PlayForward();
		}
	}
	
	/// <summary>
	/// Public refresh that other screens can call. It replays the XP animation, re-reads energy and
	/// re-places the info labels.
	/// </summary>
	public void RefreshMonsterXPInfo(){
		XPEffectNext();
		RefreshEnerge();
		InitMonsterInfoLabelPos();
	}
	
	/// <summary>
	/// Shifts the island left by (orthographic size − 1) × 3 and the XP and energy bars by
	/// (orthographic size − 1) × 6. For example, size 1.5 moves the island 1.5 units and the bars 3
	/// units. It then lifts the play-animation hotspot so its lower edge lines up with the
	/// monster's on-screen height.
	/// </summary>
	private void InitMonsterPos(){
		float _fov = _uiManager.menuCamera.GetComponent<UnityEngine.Camera>().orthographicSize;
		_landMonster.transform.localPosition = new Vector3(_landMonster.transform.localPosition.x - (_fov - 1f) * 3f, _landMonster.transform.localPosition.y, _landMonster.transform.localPosition.z);
		_characterXPBar.transform.localPosition = new Vector3(_characterXPBar.transform.localPosition.x - (_fov - 1f) * 6f, _characterXPBar.transform.localPosition.y, _characterXPBar.transform.localPosition.z);
		_energyBar.transform.localPosition = new Vector3(_energyBar.transform.localPosition.x - (_fov - 1f) * 6f, _energyBar.transform.localPosition.y, _energyBar.transform.localPosition.z);
		
		// The monster's position goes from world to screen through the background camera, then
		// from screen to world through the UI camera. Half the collider's scaled height is added
		// so the box sits above that point.
		_playRandomAnimation.transform.position = new Vector3(_playRandomAnimation.transform.position.x, _camera.ScreenToWorldPoint(_backgroundCamera.GetComponent<UnityEngine.Camera>().WorldToScreenPoint(_monsterStand.transform.position)).y + _playRandomAnimation.transform.lossyScale.y * _playRandomAnimation.GetComponent<BoxCollider>().size.y / 2f,_playRandomAnimation.transform.position.z);
	}
	
	/// <summary>
	/// Every frame, keeps the info labels on the XP bar, polls presses on the energy bar and counts
	/// down timed tips.
	/// </summary>
	public override void MRUpdate ()
    {
		InitMonsterInfoLabelPos();
		if(_frameNum < 1){
			_frameNum++;
		}
		
		ClickEnergeBar();
		RefreshTipsInfo();
	}
	
	/// <summary>
	/// Opens the energy shop when a ray from the background camera through the press point hits an
	/// object named EnergyBar within 100 units. This happens only while no tires shop, daily event,
	/// mission or challenge popup is active, the UI camera's event mask equals 512 and the
	/// next-button effect is hidden.
	/// </summary>
	private void ClickEnergeBar(){
		if(Input.touchCount > 0 || Input.GetMouseButton(0)){
			if(!_uiManager.UIs[Convert.ToInt32(MRUIType.UITiresShop)].gameObject.activeSelf
				&& !_uiManager.UIs[Convert.ToInt32(MRUIType.UIDailyEvent)].gameObject.activeSelf
				&& !_uiManager.UIs[Convert.ToInt32(MRUIType.UIDailyMission)].gameObject.activeSelf
				&& !_uiManager.UIs[Convert.ToInt32(MRUIType.UIDailyChallenge)].gameObject.activeSelf
				&& (int)_uiManager.mUICamera.eventReceiverMask == 512
				&& !_nextButtonEffect.activeSelf){
				// Handheld devices use the first touch and desktops use the mouse; other device
				// types keep the zero vector.
				Vector3 _inputPos = new Vector3 ();
				if (SystemInfo.deviceType == DeviceType.Handheld){
					_inputPos = Input.touches[0].position;
				}
				else if(SystemInfo.deviceType == DeviceType.Desktop){
					_inputPos = Input.mousePosition;
				}
				Ray _ray = _backgroundCamera.GetComponent<Camera>().ScreenPointToRay(_inputPos);
				RaycastHit _hit;
				if(Physics.Raycast(_ray, out _hit, 100f)){
					if(_hit.collider.gameObject.name == "EnergyBar"){
						_uiManager.openPopUI(MRUIType.UITiresShop, 0, true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Multi-touch event handler with the same ray test as ClickEnergeBar, but it matches the
	/// object named EnergyBarContainer.
	/// </summary>
	void touchDown(object sender, MRMultiTouchEventArg arg){
		Vector3 _inputPos = new Vector3 (arg.touchInfo.currentPosition.x, arg.touchInfo.currentPosition.y, 0f);
		Ray _ray = _backgroundCamera.GetComponent<Camera>().ScreenPointToRay(_inputPos);
		RaycastHit _hit;
		
		if(Physics.Raycast(_ray, out _hit, 100f)){
			if(_hit.collider.gameObject.name == "EnergyBarContainer"){
				_uiManager.openPopUI(MRUIType.UITiresShop, 0, true);
			}
		}
	}
	
	/// <summary>
	/// Starts a fade-out at speed 100 for every start type. Only for start types other than the
	/// chapter, stage-selection and endless screens does it also move the panel to its own slot.
	/// </summary>
	private void TweenUIstagePanel(MRFadeInOut fadeInOut){
		if(Global.startType == MRUIType.UIStage){
			fadeInOut.FadeOut();
			fadeInOut.fadeSpeed = 100f;
		} else if (Global.startType == MRUIType.UIStageSlection
           || Global.startType == MRUIType.UIEndlessSelection) {
            fadeInOut.FadeOut();
            fadeInOut.fadeSpeed = 100f;		
		} else {
            if (fadeInOut == null)
                fadeInOut = GameObject.FindObjectOfType<MRFadeInOut>();
			
			fadeInOut.FadeOut();
			fadeInOut.fadeSpeed = 100f;
			gameObject.transform.localPosition = new Vector3(_uiOrder * MRUILogo._width, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Resets the fade speed to 1 and sets up the entry motion according to the screen the player
	/// came from. The panel sits at _uiOrder × width, the UI camera starts 640 below and the
	/// background camera starts 15 under its anchor, then both ease up over 1 s. The chapter-screen
	/// case starts the UI camera one slot left and uses CamPos_01; the stage-selection and endless
	/// cases use CamPos_02.
	/// </summary>
	private void TweenUistagePanelNormal(MRFadeInOut fadeInOut){
		fadeInOut.fadeSpeed = 1f;
		
		if(Global.startType == MRUIType.UIStage){
			gameObject.transform.localPosition = new Vector3(_uiOrder * MRUILogo._width, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
			_camera.transform.localPosition = new Vector3(MRUILogo._width * (_uiOrder - 1), -_height, 0);
			
			if(_backgroundCamera != null){
				_backgroundCamera.transform.localPosition = new Vector3(_camPos_01.transform.position.x, _camPos_01.transform.position.y - _camMoveDown, _camPos_01.transform.position.z);
			}
			
			iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeOutQuart, "time", 1f, "position", _camPos_01.transform.position));
			iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeOutQuart, "time", 1f, "position", new Vector3(_camera.gameObject.transform.localPosition.x, 0, 0), "islocal", true));
		} else if (Global.startType == MRUIType.UIStageSlection){
			gameObject.transform.localPosition = new Vector3(_uiOrder * MRUILogo._width, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
			_camera.transform.localPosition = new Vector3(_uiOrder * MRUILogo._width, -_height, 0);
			
			if(_backgroundCamera != null){
				_backgroundCamera.transform.localPosition = new Vector3(_camPos_02.transform.position.x, _camPos_02.transform.position.y - _camMoveDown, _camPos_02.transform.position.z);
			}
			
			iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeOutQuart, "time", 1f, "position", _camPos_02.transform.position));
			// Only this branch names OnCompleteMoveScreen as its completion callback. That
			// callback spawns the energy bar, and the spawn is what unlocks level taps.
			iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeOutQuart, "time", 1f, "position", new Vector3(_camera.gameObject.transform.localPosition.x, 0, 0), "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", gameObject));
		} else if (Global.startType == MRUIType.UIEndlessSelection) {
			gameObject.transform.localPosition = new Vector3(_uiOrder * MRUILogo._width, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
			_camera.transform.localPosition = new Vector3((_uiOrder - 1) * MRUILogo._width, -_height, 0);
			
			if(_backgroundCamera != null){
				_backgroundCamera.transform.localPosition = new Vector3(_camPos_02.transform.position.x, _camPos_02.transform.position.y - _camMoveDown, _camPos_02.transform.position.z);
			}
			
			iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeOutQuart, "time", 1f, "position", _camPos_02.transform.position));
			iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeOutQuart, "time", 1f, "position", new Vector3(_camera.gameObject.transform.localPosition.x, 0, 0), "islocal", true));
		}
	}
	
	/// <summary>
	/// Projects the 3D XP bar into the UI: world to viewport through the background camera,
	/// viewport to world through the UI camera, then 80 units right in local space. It runs every
	/// frame so the labels follow the camera tweens.
	/// </summary>
	void InitMonsterInfoLabelPos(){
		Vector3 BarScreenPoint = _backgroundCamera.GetComponent<UnityEngine.Camera>().WorldToViewportPoint(_characterXPBar.transform.position);
		Vector3 BarWorldPoint = _camera.GetComponent<UnityEngine.Camera>().ViewportToWorldPoint(BarScreenPoint);
		_monsterInfo.transform.position = new Vector3 (BarWorldPoint.x, BarWorldPoint.y, 0f);
		_monsterInfo.transform.localPosition = new Vector3(_monsterInfo.transform.localPosition.x + 80f, _monsterInfo.transform.localPosition.y, 0);
	}
	
	/// <summary>
	/// Finds or adds the equipment component on the spawned model; a newly added one is started
	/// before SetDefaultMonsterEquipment applies items to it.
	/// </summary>
	public void UpdateMonsterEquipment(){
		equip = _monsterStand.GetComponentInChildren<MRRunnerEquipment>();
        if (equip == null){
            equip = _monsterStand.AddComponent<MRRunnerEquipment>();
            equip.MRStart();
        }
        SetDefaultMonsterEquipment();
	}
	
	/// <summary>
	/// Applies every shop item the selected monster has in state EQUIP; items with no profile are
	/// skipped.
	/// </summary>
	private void SetDefaultMonsterEquipment(){
		foreach (ShopInfo shopInfo in ShopInfoMgr.GetInstance().Infos.Values){
            MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START, shopInfo.Id);
            if (profile != null){
                if (profile.ItemState == ItemState.EQUIP){
                    RefreshMosnter(shopInfo.Id, shopInfo.Type);
                }
            }
        }
	}
	
	void RefreshMosnter(int _id, ShopEnum _shopEnum){
		MRShopUIItem.RefreshMosnter(equip, _id, _shopEnum);
	}
	
	/// <summary>
	/// Sets the rest pose, tired particles and countdown from the current monster's fatigue, which
	/// counts usable energy units. At zero the monster rests and the tired effect plays. Between
	/// zero and the limit the countdown keeps running if its object is active. At or above the
	/// limit the countdown hides and the tired effect clears.
	/// </summary>
	void RefreshEnerge()
    {
		MRCharacterProfile characterProf = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		MRMonsterProfile monsterProf = characterProf.CurMonster;
		
		int _fatiguelimit = monsterProf.currentfatigueLimit;
		int _currentFatige = monsterProf.currentfatigue;

		if(_currentFatige < _fatiguelimit){
			if (CountDown.activeSelf) {
				ShowCountDown(monsterProf);
			}
			if(_currentFatige == 0){
				_randomAnimation.SetRest(true, RandomState.RS_Rest);
				if(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue == 0){
					_tiredParticle.Play();
				}
			} else {
				_randomAnimation.SetRest(false, RandomState.RS_Rest);
				_tiredParticle.Stop();
				_tiredParticle.Clear();
			}
		} else {
			CountDown.SetActive(false);
			_randomAnimation.SetRest(false, RandomState.RS_Rest);
			_tiredParticle.Stop();
			_tiredParticle.Clear();
		}
	}
    
    /// <summary>
    /// Same rest and countdown logic as RefreshEnerge, run against the selected monster's profile,
    /// followed by aligning the segment effects. It does nothing unless StartEnergySpawn has run
    /// without a StopEnergySpawn since.
    /// </summary>
    void RefreshEnergy()
    {
        if(!_isEnergySpawn){
			return;
		}
        
        int _id = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProf = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		MRMonsterProfile monsterProf = characterProf.GetMRMonsterProfile(_id);
		
		int _fatiguelimit = monsterProf.currentfatigueLimit;
		int _currentFatige = 0;
		
		if (monsterProf == null) {
            monsterProf = new MRMonsterProfile(_id);
            _currentFatige = _fatiguelimit;
        } else {
            _currentFatige = monsterProf.currentfatigue;
        }
        
        if(_currentFatige < _fatiguelimit){
			if (CountDown.activeSelf) {
				ShowCountDown(monsterProf);
			}
			if(_currentFatige == 0){
				_randomAnimation.SetRest(true, RandomState.RS_Rest);
				if(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue == 0){
					_tiredParticle.Play();
				}
			} else {
				_randomAnimation.SetRest(false, RandomState.RS_Rest);
				_tiredParticle.Stop();
				_tiredParticle.Clear();
			}
		} else {
			CountDown.SetActive(false);
			_randomAnimation.SetRest(false, RandomState.RS_Rest);
			_tiredParticle.Stop();
			_tiredParticle.Clear();
		}
        
        // Segments below the fatigue value stay lit. With fatigue 3, for example, segments 0 to 2
        // stay on, any lit segment from 3 up plays its use effect, and any dark segment below 3
        // plays its gain effect.
        for(int i = 0; i < ENERGYBARCOUNT; ++i){
            if(_energyPFXList[i].On && i > _currentFatige - 1){
                _energyPFXList[i].EnergyUse(this);
            } else if(!_energyPFXList[i].On && i <= _currentFatige - 1){
                _energyPFXList[i].EnergyGain(this);
            }
        }
    }
	
	/// <summary>
	/// Puts the monster into or out of its exercise pose and, while it is exercising, starts the
	/// one-second training countdown.
	/// </summary>
	private void RefreshExercise (){
		MRMonsterProfile _monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster;
		_randomAnimation.SetRest(_monsterProfile.InExercise, RandomState.RS_Exercise);
		
		if(_monsterProfile.InExercise){
			StartCoroutine(UpdatetExerciseTime(_monsterProfile));
		}
	}
	
	private void CheckShowMonsterInfo (){
		MRMonsterProfile _monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster;
		
		// Outside active training, the XP numbers and bars show and the training timer hides.
		// During training they swap, and the energy effects stop.
		if(_monsterProfile.ReadyToRecoverRest() || !_monsterProfile.InExercise){
			_curXpLabel.gameObject.SetActive(true);
			_nextXpLabel.gameObject.SetActive(true);
			_xpSlash.SetActive(true);
			_energyBar.SetActive(true);
			_characterXPBar.SetActive(true);
			_upgradeTimeObj.SetActive(false);
		} else {
			_curXpLabel.gameObject.SetActive(false);
			_nextXpLabel.gameObject.SetActive(false);
			_xpSlash.SetActive(false);
			_energyBar.SetActive(false);
			_characterXPBar.SetActive(false);
			
			StopEnergySpawn();
			
			_upgradeTimeObj.SetActive(true);
		}
	}
	
	/// <summary>
	/// Coroutine that builds the energy bar one segment every 0.075 s, lit for each unit of current
	/// fatigue and dark for the rest of the limit; a limit of 5 takes 0.375 s. _acceptLevel turns
	/// true only when it ends. It indexes _energyPFXList by segment, so the limit must not exceed
	/// the ENERGYBARCOUNT sets built in MRStart.
	/// </summary>
	public IEnumerator StartEnergySpawn(){
		_isEnergySpawn = true;
		_energyBarPFX.SetActive(true);
		int id = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProf = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProf = characterProf.GetMRMonsterProfile(id);
		
		monsterProf.CheckFatigueLimit();
		
		int _fatiguelimit = monsterProf.currentfatigueLimit;
        int _currentFatige = 0;
		
        if (monsterProf == null) {
            monsterProf = new MRMonsterProfile(id);
            _currentFatige = _fatiguelimit;
        } else {
            _currentFatige = monsterProf.currentfatigue;
        }
		
		for(int i = 0; i < _fatiguelimit; i++){
			if(i < _currentFatige){
				_energyPFXList[i].EnergySpawn(true, this);
			} else {
				_energyPFXList[i].EnergySpawn(false, this);
			}
			yield return new WaitForSeconds(0.075f);
		}
		_acceptLevel = true;
	}
	
	/// <summary>
	/// Clears _isEnergySpawn so RefreshEnergy leaves the segments alone, stops every segment's
	/// particles and hides the effect root.
	/// </summary>
	public void StopEnergySpawn(){
		_isEnergySpawn = false;
		for(int i = 0; i < ENERGYBARCOUNT; ++i){
			_energyPFXList[i].StopAll();
		}
		_energyBarPFX.SetActive(false);
	}

	
	/// <summary>
	/// Coroutine that launches a level. It spends fatigue through the profile, plays the use effect
	/// on the highest lit segment only and waits 0.5 s. It then fades in and, once the fade
	/// completes, resolves the selected level's track, stores its scene in Global.loadName and
	/// loads LoadingMachine.
	/// </summary>
	private IEnumerator UseEnergy(){
		// A zero wait pushes the work to a later frame.
		yield return new WaitForSeconds(0f);
		Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
		for(int i = ENERGYBARCOUNT - 1; i >= 0; --i){
			if(_energyPFXList[i].On){
				_energyPFXList[i].EnergyUse(this);
				break;
			}
		}
		yield return new WaitForSeconds(0.5f);
		MRFadeInOut fadeInOut = MRFadeInOut.Instance;
		fadeInOut.FadeIn ();
		fadeInOut.onFadeIn = delegate {
            Global.Track = TrackInfoMgr.GetInstance().GetTrackById(Global.selectedLevel.Track);
			Global.loadName = Global.Track.Scene;
			Application.LoadLevel("LoadingMachine");
		};
	}
	
	/// <summary>
	/// iTween completion callback from the stage-selection entry tween, invoked by name. The energy
	/// spawn runs on the GameManager instance rather than on this component, so its lifetime
	/// follows that object. The animation hotspot is re-aligned here because the camera has stopped
	/// moving.
	/// </summary>
	private void OnCompleteMoveScreen(){
		
		Singleton<CALVINEX.GameManager>.Instance.StartCoroutine(StartEnergySpawn());
		_playRandomAnimation.transform.position = new Vector3(_playRandomAnimation.transform.position.x, _camera.ScreenToWorldPoint(_backgroundCamera.GetComponent<Camera>().WorldToScreenPoint(_monsterStand.transform.position)).y + _playRandomAnimation.transform.lossyScale.y * _playRandomAnimation.GetComponent<BoxCollider>().size.y / 2f,_playRandomAnimation.transform.position.z);
	}
	
	/// <summary>
	/// Each call starts another Updatetime chain.
	/// </summary>
	private void ShowCountDown(MRMonsterProfile _monsterProfile){
		CountDown.SetActive(true);
		StartCoroutine(Updatetime(_monsterProfile));
	}
	
	/// <summary>
	/// Shows the time left until the next energy unit as mm:ss. It restarts itself every second
	/// until fatigue reaches the limit, then hides the countdown and refreshes the segments.
	/// Remaining seconds are the negated gap from now to recoverendtime, so 125 s gives minute 2,
	/// second 5 and the text 02:05.
	/// </summary>
	private IEnumerator Updatetime(MRMonsterProfile _monsterProfile){
		int _currentFatige = _monsterProfile.currentfatigue;
		if(_currentFatige < _monsterProfile.currentfatigueLimit){
			double _dtime = (UnbiasedTime.Instance.Now() - MRGameUtility.GetFromUTCTime(_monsterProfile.recoverendtime)).TotalSeconds;
			int _time = -(int)_dtime;
			if(_time>0){
				int minute = _time / 60;
				int sec = _time % 60;
				// Updates the segment effects when energy has changed since the last tick.
				if(currentFatige != _currentFatige){
					currentFatige = _currentFatige;
					RefreshEnergy();
				}
				string minuteStr;
				// Values under ENERGYBARCOUNT (10) get a leading zero.
				if(minute < ENERGYBARCOUNT) minuteStr = "0" + minute.ToString();
				else minuteStr = minute.ToString();
				string secStr;
				if(sec < ENERGYBARCOUNT) secStr = "0" + sec.ToString();
				else secStr = sec.ToString();
				_timeCount.text = minuteStr + ":" + secStr;
			}
			yield return new WaitForSeconds(1f);
			// Each tick starts a fresh coroutine on this component instead of looping, so the
			// chain runs only while this component can run coroutines.
			StartCoroutine(Updatetime(_monsterProfile));
		} else {
			CountDown.SetActive(false);
			RefreshEnergy();
		}
		yield return null;
	}
	
	/// <summary>
	/// Training countdown that uses the same one-second restart. It stores the remaining seconds in
	/// _upgradeTimeInSecond, which gates and prices skipping. When training ends it restores the
	/// normal info view and respawns the energy bar on the GameManager.
	/// </summary>
	private IEnumerator UpdatetExerciseTime(MRMonsterProfile _monsterProfile){
		int _currentFatige = _monsterProfile.currentfatigue;
		if(_monsterProfile.InExercise){
			double _dtime = (UnbiasedTime.Instance.Now() - _monsterProfile.RestEndTime).TotalSeconds;
			int _time = -(int)_dtime;
			_upgradeTimeInSecond = _time;
			if(_time>0){
				int minute = _time / 60;
				int sec = _time % 60;
				
				string minuteStr;
				if(minute < ENERGYBARCOUNT) minuteStr = "0" + minute.ToString();
				else minuteStr = minute.ToString();
				string secStr;
				if(sec < ENERGYBARCOUNT) secStr = "0" + sec.ToString();
				else secStr = sec.ToString();
				_upgradeTimeLabel.text = minuteStr + ":" + secStr;
			}
			yield return new WaitForSeconds(1f);
			StartCoroutine(UpdatetExerciseTime(_monsterProfile));
		} else {
			RefreshExercise();
			CheckShowMonsterInfo();
			
			Singleton<CALVINEX.GameManager>.Instance.StartCoroutine(StartEnergySpawn());
		}
		yield return null;
	}
	
	/// <summary>
	/// Animates the monster XP bar from the previously shown values to the current ones, then
	/// stores the current level and XP as previous and saves the profile, so a later call with no
	/// new XP draws a still bar. Unchanged values are drawn directly. The same level with more XP
	/// tweens the fraction at 3 s per full bar; for example, 20 of 100 rising to 50 tweens 0.2 to
	/// 0.5 over 0.9 s. A level gain fills a full bar and hands over to GrowProgressByLevel.
	/// </summary>
	private void XPEffectNext(){
		MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		
		int preLevel = characterProfile.CurMonster.PreLevel;
		int level = characterProfile.CurMonster.Level;
		int preExp = characterProfile.CurMonster.PreExperience;
		int exp = characterProfile.CurMonster.Experience;
		
		_id = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID;
		MonsterLevelInfo _levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(_id, level);
		float _scaleXp = (float)exp / (float)_levelInfo.EXP;
		
		// The bar has three pieces: a start cap scaled uniformly below a 0.05 fraction, a middle
		// piece up to 0.9, and an end piece above that.
		if(preLevel == level && preExp == exp){
			if(_scaleXp < 0.05f){
				_characterXP.SetActive(false);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(false);
				
				float _tempScale = _scaleXp / 0.05f;
				_characterXPStart.transform.localScale = _tempScale * Vector3.one;
			} else if (_scaleXp >= 0.05f && _scaleXp <= 0.9f) {
				_characterXP.SetActive(true);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(false);
				
				_characterXPStart.transform.localScale = Vector3.one;
				
				// Linear map 1.1647059 × f + (1 − 0.9 × 1.1647059), which gives scale 1 at f = 0.9
				// and about 0.01 at f = 0.05, so the middle piece grows from nearly zero.
				float _slopeXp = 1.1647059f;
				float _intercept = 1f - 0.9f * _slopeXp;
				float _tempScale = _slopeXp * _scaleXp  + _intercept;
				_characterXP.transform.localScale = new Vector3(_tempScale, 1f, 1f);

				foreach(ParticleSystem particle in _loopParticle){
					particle.Play();
				}
			} else if (_scaleXp > 0.9f) {
				_characterXP.SetActive(true);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(true);
				
				_characterXPStart.transform.localScale = Vector3.one;
				_characterXP.transform.localScale = Vector3.one;
				
				// End-piece scale f/9 + 8/9 runs from about 0.989 at 0.9 to exactly 1 at a full
				// bar.
				float _part_X_XPBar = 0.11111111f;
				float _startScale_XPBar = 1f - _part_X_XPBar;
				float _tempScale = _part_X_XPBar * _scaleXp + _startScale_XPBar;
				_characterXPEnd.transform.localScale = new Vector3(_tempScale, 1f, 1f);
			}
		} else if (preLevel == level && preExp < exp) {
			runProgress = (float)preExp / (float)_levelInfo.EXP;
			iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", runProgress,
                    "to", _scaleXp,
                    "time", (_scaleXp - runProgress) * 3f,
                    "onUpdate", "ProgressGrow",
                    "onComplete", "EndParticleEffectNext",
                    "onCompleteTarget", gameObject));
		} else if (preLevel < level) {
			// Level gain: the first tween uses the previous level's table, filling from the old XP
			// fraction to a full bar, with the labels showing the previous level.
			_startLevel = preLevel;
			_levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(_id, preLevel);
			_scaleXp = 1f;
			runProgress = (float)preExp / (float)_levelInfo.EXP;
			
			SetLanguageText(_levelLabel, preLevel);
			_nextXpLabel.text = _levelInfo.EXP.ToString();
			
			iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", runProgress,
                    "to", _scaleXp,
                    "time", (_scaleXp - runProgress) * 3f,
                    "onUpdate", "ProgressGrow",
                    "onComplete", "GrowProgressByLevel",
                    "onCompleteTarget", gameObject));
		}
		// Runs after the tweens start; they read _startLevel, _id and runProgress rather than
		// these locals.
		preExp = exp;
		preLevel = level;
		characterProfile.CurMonster.PreExperience = preExp;
		characterProfile.CurMonster.PreLevel = level;
		Singleton<MRData>.Instance.UserProfile.saveCharacterProfileToStorage(characterProfile);
	}
	
	/// <summary>
	/// Completion callback for each full-bar tween during a level gain. While _startLevel is below
	/// _endLevel it plays the level-up particles. If level-up points are unspent and no 1.5 s
	/// level-up display is running, it also shows the label, upgrade hint and sound. It then
	/// advances _startLevel and either tweens from 0 to the final fraction at the current level, or
	/// fills another full bar over 3 s and calls itself again. For example, going from level 3 to 5
	/// fills the rest of the level-3 bar, one whole level-4 bar, and then the level-5 bar up to the
	/// final fraction.
	/// </summary>
	private void GrowProgressByLevel(){
		MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
		if(_startLevel < _endLevel){
			foreach(ParticleSystem particle in _levelUpParticle){
				if(particle.isPlaying == false) particle.Play();
			}
			if(_labelLevelUp.activeSelf == false && !_isLevelUp && characterProfile.CurMonster.LevelUpPoint > 0){
				_isLevelUp = true;

				MRHelper.MRShowController(_upgrade);
				_upgradeTween.PlayForward();

				MRHelper.MRShowController(_labelLevelUp);
				_levelUpScale.PlayForward();
				_levelUpColor.PlayForward();
				MRAudioManager.Instance.playSound (SoundType.Music_lvl_victory, this._uiManager.menuCamera);
				// After 1.5 s the level-up label resets and hides, and _isLevelUp clears so a
				// later level can show it again.
				MRTimerEvent.SetTimer(this, 1.5f, () =>
				{
					_isLevelUp = false;
					_levelUpScale.ResetToBeginning();
					_levelUpColor.ResetToBeginning();
					MRHelper.MRHideController(_labelLevelUp);
				});
			}
		}
		
		_startLevel++;
		SetLanguageText(_levelLabel, _startLevel);
		_nextXpLabel.text = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(_id, _startLevel).EXP.ToString();
		
		if(_startLevel == characterProfile.CurMonster.Level){
			int _exp = characterProfile.CurMonster.Experience;
			MonsterLevelInfo _levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(_id, characterProfile.CurMonster.Level);
			float _scaleXp = (float)_exp / (float)_levelInfo.EXP;
			iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", 0,
                    "to", _scaleXp,
                    "time", _scaleXp * 3f,
                    "onUpdate", "ProgressGrow",
                    "onComplete", "EndParticleEffectNext",
                    "onCompleteTarget", gameObject));
		} else {
			iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", 0,
                    "to", 1,
                    "time", 3f,
                    "onUpdate", "ProgressGrow",
                    "onComplete", "GrowProgressByLevel",
                    "onCompleteTarget", gameObject));
		}
	}
	
	/// <summary>
	/// onUpdate target for the level-gain tweens. It stores runProgress, shows XP as that fraction
	/// of the level-_startLevel requirement (0.4 of 250 shows 100) and redraws the three bar pieces
	/// with the same piecewise scale as XPEffectNext. Grow particles play only in the middle band.
	/// </summary>
	private void ProgressGrow(float value){
		// Plays the counter sound roughly every 0.08 s of accumulated frame time, and stays silent
		// while the monster is training.
		if(_levelSoundTime <= 0.08f){
			_levelSoundTime += Time.deltaTime;
			if(_levelSoundTime > 0.08f){
				_levelSoundTime = 0;
				if(!Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.InExercise){
					MRAudioManager.Instance.playSound (SoundType.sound_UI_CounterPing, this._uiManager.bgCamera);
				}
			}
		}
		runProgress = value;
		_curXpLabel.text = ((int)((float)runProgress * (float)MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(_id, _startLevel).EXP)).ToString();
		
		if(value < 0.05f){
			_characterXP.SetActive(false);
			_characterXPStart.SetActive(true);
			_characterXPEnd.SetActive(false);
			
			float _tempScale;
			_tempScale = value / 0.05f;
			_characterXPStart.transform.localScale = _tempScale * Vector3.one;
			
			foreach(ParticleSystem prticle in _loopParticle){
				if(prticle.isPlaying == true) prticle.Stop();
			}
			foreach(ParticleSystem prticle in _growParticle){
				prticle.Stop();
			}
		} else if (value >= 0.05f && value <= 0.9f) {
			_characterXP.SetActive(true);
			_characterXPStart.SetActive(true);
			_characterXPEnd.SetActive(false);
			
			float _slopeXp = 1.1647059f;
			float _intercept = 1f - 0.9f * _slopeXp;
			float _tempScale = _slopeXp * value + _intercept;
			_characterXP.transform.localScale = new Vector3(_tempScale, 1f, 1f);
			
			foreach(ParticleSystem prticle in _loopParticle){
				prticle.Stop();
			}
			foreach(ParticleSystem prticle in _growParticle){
				if(prticle.isPlaying == false) prticle.Play();
			}
		} else if (value > 0.9f) {
			_characterXP.SetActive(true);
			_characterXPStart.SetActive(true);
			_characterXPEnd.SetActive(true);
			
			_characterXPStart.transform.localScale = Vector3.one;
			_characterXP.transform.localScale = Vector3.one;
			
			float _part_X_XPBar = 0.11111111f;
			float _startScale_XPBar = 1f - _part_X_XPBar;
			float _tempScale = _part_X_XPBar * value + _startScale_XPBar;
			_characterXPEnd.transform.localScale = new Vector3(_tempScale, 1f, 1f);
			
			foreach(ParticleSystem prticle in _loopParticle){
				if(prticle.isPlaying == true) prticle.Stop();
			}
			foreach(ParticleSystem prticle in _growParticle){
				if(prticle.isPlaying == true) prticle.Stop();
			}
		}
	}
	
	/// <summary>
	/// Completion callback. It sets the label to the stored XP and leaves loop particles running
	/// only when the final fraction lies in the middle band from 0.05 to 0.9.
	/// </summary>
	private void EndParticleEffectNext(){
		_curXpLabel.text = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.Experience.ToString();
		if(runProgress >= 0.05f && runProgress <= 0.9f){
			foreach(ParticleSystem prticle in _loopParticle){
				if(prticle.isPlaying == false) prticle.Play();
			}
			foreach(ParticleSystem prticle in _growParticle){
				if(prticle.isPlaying == true) prticle.Stop();
			}
		} else {
			foreach(ParticleSystem prticle in _loopParticle){
				if(prticle.isPlaying == true) prticle.Stop();
			}
			foreach(ParticleSystem prticle in _growParticle){
				if(prticle.isPlaying == true) prticle.Stop();
			}
		}
	}
	
	/// <summary>
	/// Same bar drawing as XPEffectNext, but driven by the account-wide experience profile and
	/// GrowUpInfoMgr and animated through the Scale* callbacks instead of ProgressGrow. The
	/// level-gain branch draws nothing.
	/// </summary>
	private void XPEffect(){
		MRExperienceProfile prevExp = Singleton<MRData>.Instance.UserProfile.ExperienceProfile;
		
		int _level = Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel;
		int _exp = Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience;
		int _grouthExp = GrowUpInfoMgr.GetInstance().GetExpByLevel(_level);
		float _scaleXp = (float)_exp / (float)_grouthExp;
		
		
		if(prevExp.level == _level && prevExp.experience == _exp){
			if(_scaleXp < 0.05f){
				_characterXP.SetActive(false);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(false);
				
				float _tempScale = _scaleXp / 0.05f;
				_characterXPStart.transform.localScale = _tempScale * Vector3.one;
			} else if (_scaleXp >= 0.05f && _scaleXp <= 0.9f) {
				_characterXP.SetActive(true);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(false);
				
				_characterXPStart.transform.localScale = Vector3.one;
				
				float _slopeXp = 1.1647059f;
				float _intercept = 1f - 0.9f * _slopeXp;
				float _tempScale = _slopeXp * _scaleXp  + _intercept;
				_characterXP.transform.localScale = new Vector3(_tempScale, 1f, 1f);

				foreach(ParticleSystem particle in _loopParticle){
					particle.Play();
				}
			} else if (_scaleXp > 0.9f) {
				_characterXP.SetActive(true);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(true);
				
				_characterXPStart.transform.localScale = Vector3.one;
				_characterXP.transform.localScale = Vector3.one;
				
				float _part_X_XPBar = 0.11111111f;
				float _startScale_XPBar = 1f - _part_X_XPBar;
				float _tempScale = _part_X_XPBar * _scaleXp + _startScale_XPBar;
				_characterXPEnd.transform.localScale = new Vector3(_tempScale, 1f, 1f);
			}
		} else if (prevExp.level == _level && prevExp.experience < _exp) {
			if(_scaleXp < 0.05f){
				_characterXP.SetActive(false);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(false);
				
				// Inside the start cap the tween runs in cap scale, fraction / 0.05, so a fraction
				// going from 0.01 to 0.03 becomes 0.2 to 0.6.
				_startXP = ((float)prevExp.experience / (float)_grouthExp) / 0.05f;
				_endXP = _scaleXp / 0.05f;
				
				iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", _startXP,
                    "to", _endXP,
                    "time", 1f,
                    "onUpdate", "ScaleTimeStart",
                    "onCompleteTarget", gameObject));
				
				
			} else if (_scaleXp >= 0.05f && _scaleXp <= 0.9f) {
				_characterXP.SetActive(true);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(false);
				
				float _slopeXp = 1.1647059f;
				float _intercept = 1f - 0.9f * _slopeXp;
				float _tempScale = _slopeXp * _scaleXp + _intercept;
				float _tempScalePre = (float)prevExp.experience / (float)_grouthExp;
				
				_startXP = _slopeXp * _tempScalePre + _intercept;
				_endXP = _tempScale;

				// If the previous fill was still in the cap, the cap grows to full first and
				// ScaleEffect then fills the middle piece.
				if(_tempScalePre < 0.05f){
					iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", _tempScalePre / 0.05f,
                    "to", 1f,
                    "time", 1f,
                    "onUpdate", "ScaleTimeStart",
                    "onComplete", "ScaleEffect",
                    "onCompleteTarget", gameObject));
				} else {
					_characterXPStart.transform.localScale = Vector3.one;
					iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", _startXP,
                    "to", _endXP,
                    "time", 2f,
                    "onUpdate", "ScaleTime",
                    "onComplete", "EndParticleEffect",
                    "onCompleteTarget", gameObject));
				}

			} else if (_scaleXp > 0.9f) {
				_characterXP.SetActive(true);
				_characterXPStart.SetActive(true);
				_characterXPEnd.SetActive(true);
				
				_characterXPStart.transform.localScale = Vector3.one;
				_characterXP.transform.localScale = Vector3.one;
				
				float _slopeXp = 1.1647059f;
				float _intercept = 1f - 0.9f * _slopeXp;
				float _tempStartScale = _slopeXp * _scaleXp  + _intercept;
				
				float _part_X_XPBar = 0.11111111f;
				float _startScale_XPBar = 1f - _part_X_XPBar;
				float _tempEndScale = _part_X_XPBar * _scaleXp + _startScale_XPBar;
				
				float _tempScalePre = (float)prevExp.experience / (float)_grouthExp;
				
				_startXP = _slopeXp * _tempScalePre + _intercept;
				_endXP = _tempEndScale;
				
				// Ending in the end band: from the cap the fill runs cap, then middle, then end
				// through ScaleEffectStart and ScaleEffectEnd; from the middle it fills the middle
				// to 1 and then the end; from the end band it only moves the end piece.
				if(_tempScalePre < 0.05f){
					iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", _tempScalePre / 0.05f,
                    "to", 1f,
                    "time", 1f,
                    "onUpdate", "ScaleTimeStart",
                    "onComplete", "ScaleEffectStart",
                    "onCompleteTarget", gameObject));
				} else if(_tempScalePre >= 0.05f && _tempScalePre <= 0.9f){
					_characterXPStart.transform.localScale = Vector3.one;
					iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", _startXP,
                    "to", 1f,
                    "time", 2f,
                    "onUpdate", "ScaleTime",
                    "onComplete", "ScaleEffectEnd",
                    "onCompleteTarget", gameObject));
				} else {
					_startXP = _part_X_XPBar * _tempScalePre + _startScale_XPBar;
					
					_characterXPStart.transform.localScale = Vector3.one;
					_characterXP.transform.localScale = Vector3.one;
					
					iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", _startXP,
                    "to", _endXP,
                    "time", 1f,
                    "onUpdate", "ScaleTimeEnd",
                    "onCompleteTarget", gameObject));
				}
			}
		} else if (prevExp.level < _level) {
		}
	}
	
	/// <summary>
	/// Second stage after the cap fills. It switches to grow particles and scales the middle piece
	/// from 0.01 to _endXP over 1 s, finishing in EndParticleEffect.
	/// </summary>
	private void ScaleEffect(){
		foreach(ParticleSystem particle in _loopParticle){
			particle.Stop();
		}
		foreach(ParticleSystem prticle in _growParticle){
			prticle.Play();
		}
		iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", 0.01f,
                    "to", _endXP,
                    "time", 1f,
                    "onUpdate", "ScaleTime",
                    "onComplete", "EndParticleEffect",
                    "onCompleteTarget", gameObject));
	}
	/// <summary>
	/// Fills the middle piece from 0.01 to full over 1 s with particles off, then hands over to
	/// ScaleEffectEnd.
	/// </summary>
	private void ScaleEffectStart(){
		foreach(ParticleSystem particle in _loopParticle){
			particle.Stop();
		}
		foreach(ParticleSystem prticle in _growParticle){
			prticle.Stop();
		}
		
		iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", 0.01f,
                    "to", 1f,
                    "time", 1f,
                    "onUpdate", "ScaleTime",
                    "onComplete", "ScaleEffectEnd",
                    "onCompleteTarget", gameObject));
	}
	/// <summary>
	/// Final stage: the end piece jumps from 0.1 to _endXP in 0.1 s.
	/// </summary>
	private void ScaleEffectEnd(){
		foreach(ParticleSystem particle in _loopParticle){
			particle.Stop();
		}
		foreach(ParticleSystem prticle in _growParticle){
			prticle.Stop();
		}
		
		iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", 0.1f,
                    "to", _endXP,
                    "time", 0.1f,
                    "onUpdate", "ScaleTimeEnd",
                    "onCompleteTarget", gameObject));
	}
	
	/// <summary>
	/// onUpdate setters. The start cap scales on all axes, while the middle and end pieces scale
	/// only along x.
	/// </summary>
	private void ScaleTimeStart(float value){
		_characterXPStart.transform.localScale = value * Vector3.one;
	}
	private void ScaleTime(float value){
		_characterXP.transform.localScale = new Vector3(value, 1f, 1f);
	}
	private void ScaleTimeEnd(float value){
		_characterXPEnd.transform.localScale = new Vector3(value, 1f, 1f);
	}
	/// <summary>
	/// Bar at rest: loop particles on, grow particles off.
	/// </summary>
	private void EndParticleEffect(){
		foreach(ParticleSystem particle in _loopParticle){
			particle.Play();
		}
		foreach(ParticleSystem prticle in _growParticle){
			prticle.Stop();
		}
	}
	/// <summary>
	/// Rebuilds the level list for Global.selectedChapter. It shows that chapter's rally panel,
	/// hides the others and creates one MRLevelSelectButton per stage window with its handlers
	/// wired. It then picks the current level and snaps the scroll. It must run before anything
	/// that reads _curModeSelectButton.
	/// </summary>
	public void Init(){
		_chapter = Global.selectedChapter;
		hideChapterStage();
		_rally = MRHelper.FindInChildren(gameObject, "Rally0" + _chapter.Id.ToString(), true);
		if(_rally.activeSelf == false) {
                MRHelper.MRShowController(_rally);
        }
		
		_modeSelectButtons.Clear();
		_levelModeSelectGroup.Clear();
		_highScoreSelectGroup.Clear();
		Dictionary<int, LevelInfo> _levelforChapter = CampaignInfoMgr.GetInstance().GetLevelsByChapter(_chapter.Id);
		// Window names are StageWindow_00 to StageWindow_09, then StageWindow_10 onward. The loop
		// stops at the first missing window or once every chapter level has a window, so
		// scrollCount ends equal to the button count.
		for(int i = 0; ; i++){
			string textname;
			if(i < ENERGYBARCOUNT){
				textname = "StageWindow_0" + i.ToString();
			} else {
				textname = "StageWindow_" + i.ToString();
			}
			GameObject stageButton = MRHelper.FindInChildren(_rally, textname, false);
			// Chapter levels are keyed from 1, so window i shows level i + 1.
			int levelID = i + 1;
			if(stageButton != null && i < _levelforChapter.Count){
			            var levelSelectButton = new MRLevelSelectButton();
			            _modeSelectButtons.Add(levelSelectButton);
			            UIEventListener.Get(stageButton).onClick = onLevelItemClick;
			            UIEventListener.Get(stageButton).onPress = HandlePanelPos;

			            // The star count comes from the level's saved profile.
			            levelSelectButton.Init(_levelforChapter[levelID], stageButton, Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_levelforChapter[levelID]).starNum);


			            levelSelectButton.updateContents();
			            _levelModeSelectGroup.Add(levelSelectButton.Level, levelSelectButton);
			            var highScore = MRHelper.FindInChildren(levelSelectButton.Button, "Button_HighScores", true);
			            if (highScore != null){
			                UIEventListener.Get(highScore).onClick = OnHighScore;
			                _highScoreSelectGroup.Add(levelSelectButton.Level, highScore);
			            }
			            if (levelSelectButton.RallyButton != null){
			                UIEventListener.Get(levelSelectButton.RallyButton).onPress = onRallyButtonPress;
			            }
			            if (levelSelectButton.TimeButton != null){
			                UIEventListener.Get(levelSelectButton.TimeButton).onPress = onTimeButtonPress;
			            }
			            if (levelSelectButton.ChallengeButton != null){
			                UIEventListener.Get(levelSelectButton.ChallengeButton).onPress = onChallengeButtonPress;
			            }
			            scrollCount = i + 1;
			} else {
				break;
			}
		}
		
		currentLevelCheck();

		// Snaps the scroll as if a press had just ended.
		HandlePanelPos(gameObject, false);
	}
	
	/// <summary>
	/// After a press ends, waits as many seconds as the scroll view's absolute x momentum, then
	/// springs the list at strength 8 to the nearest window stop, or back to the nearest edge when
	/// dragged past it. The leftmost stop is -32 − 206 × (scrollCount − 4). With 13 windows that is
	/// -1886, and a position of -500 snaps to -1886 + 206 × round(1386 / 206) = -444.
	/// </summary>
	private void HandlePanelPos (GameObject obj, bool pressed){
		if (!pressed){
			if(_scrollView == null) _scrollView = _rally.GetComponentInChildren<UIScrollView>();
			
			var scrollViewMomentumX = Mathf.Abs(_scrollView.currentMomentum.x);
			MRTimerEvent.SetTimer(this, scrollViewMomentumX, () => {
				Vector3 _scrollViewPosition = _scrollView.transform.localPosition;
				Vector3 _endPosition = Vector3.zero;
				int leftmostScrollPosition = scrollStartPosX - deltaPosX * (scrollCount - deltaScrollCount);
				if(_scrollViewPosition.x > leftmostScrollPosition && _scrollViewPosition.x < scrollStartPosX){
					int _temp = Mathf.RoundToInt((-leftmostScrollPosition + _scrollViewPosition.x) / deltaPosX);
					_endPosition = new Vector3(leftmostScrollPosition + deltaPosX * _temp, _scrollViewPosition.y, _scrollViewPosition.z);
					SpringPanel.Begin(_scrollView.gameObject, _endPosition, 8f);
				}
				else if(_scrollViewPosition.x < leftmostScrollPosition){
					int _temp = Mathf.RoundToInt((-leftmostScrollPosition + _scrollViewPosition.x) / deltaPosX);
					_endPosition = new Vector3(leftmostScrollPosition, _scrollViewPosition.y, _scrollViewPosition.z);
					_scrollView.restrictWithinPanel = false;
					SpringPanel.Begin(_scrollView.gameObject, _endPosition, 8f);
				}
				else if(_scrollViewPosition.x > scrollStartPosX){
					int _temp = Mathf.RoundToInt((-leftmostScrollPosition + _scrollViewPosition.x) / deltaPosX);
					_endPosition = new Vector3(scrollStartPosX, _scrollViewPosition.y, _scrollViewPosition.z);
					_scrollView.restrictWithinPanel = false;
					SpringPanel.Begin(_scrollView.gameObject, _endPosition, 8f);
				}
			});
		}
	}
	
	/// <summary>
	/// Hides every active rally panel except the one named for the current chapter.
	/// </summary>
	private void hideChapterStage(){
		foreach(GameObject child in _rallyList){
			if(child.activeSelf){
				if(child.name != "Rally0" + _chapter.Id.ToString()){
					MRHelper.MRHideController(child);
				}
			}
		}
	}
	
	/// <summary>
	/// On release, runs the entry motion in reverse, with both cameras easing down over 1 s. It
	/// detaches the common menu and fades into the MonsterSelection2 scene, warming character
	/// shaders just before the load.
	/// </summary>
	private void onNextButtonPress(GameObject obj, bool pressed)
    {
        if(pressCheck(obj, pressed))
        {
			_uiManager.SetCameraMaskLayer(ENERGYBARCOUNT);
			// Remembers the launching screen so that placement on the next entry uses the matching
			// branch.
			Global.startType = _uiManager.getCurrentUIType();
			
			iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInQuart, "time", 1f, "position", new Vector3(_backgroundCamera.transform.position.x, _backgroundCamera.transform.position.y - _camMoveDown, _backgroundCamera.transform.position.z)));
			iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInQuart, "time", 1f, "position", new Vector3(_camera.gameObject.transform.localPosition.x, -_height, 0), "islocal", true));

			((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).ChangeParent(false);
			MRTimerEvent.SetTimer(this, 0, () =>
	        {
				MRFadeInOut fadeInOut = MRFadeInOut.Instance;
				fadeInOut.FadeIn();
				
				fadeInOut.onFadeIn = delegate{
	            	Global.loadName = "MonsterSelection2";
	            	MRHelper.warmUpAllCharacterShader();
	            	Application.LoadLevel(Global.loadName);
				};
	        });
			MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }
	
	/// <summary>
	/// iTween completion callback after going back; it deactivates this panel once the camera has
	/// left.
	/// </summary>
	private void MoveUIComplete() {
		gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Returns to the chapter screen. The background camera moves to CamPos_01, the UI camera moves
	/// one slot left, and MoveUIComplete deactivates this panel when the move ends.
	/// </summary>
	private void onBackButtonPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
			_uiManager.changeUI(MRUIType.UIStage,0);
            Global.startType = MRUIType.UIStage;
			iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", _camPos_01.transform.position));

            iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new UnityEngine.Vector3((_uiOrderPre - 2) * MRUILogo._width, 0, 0), "islocal", true, "oncomplete", "MoveUIComplete", "oncompletetarget", gameObject));
			
			((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).ChangeParent(true);
		}
		MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
	
	/// <summary>
	/// Leaves for the logo screen. It stops this component's coroutines (the countdowns and
	/// UseEnergy), clears the tired effect, moves both cameras and the common menu, and sets
	/// isFirstEnter so the next MREnter rebuilds the monster model.
	/// </summary>
	public void BackToLogo(){
		StopAllCoroutines();
		_tiredParticle.Stop();
		_tiredParticle.Clear();
		
		_uiManager.changeUI(MRUIType.UILogo, 0);
        Global.startType = MRUIType.UILogo;
	
		iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", _camPos_01.transform.position));
		
		iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new UnityEngine.Vector3((_uiOrderPre - 3) * MRUILogo._width, 0, 0), "islocal", true));
		_uiCommonMenu = (MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)];
		_uiCommonMenu.ChangeParent(false);
		iTween.MoveTo(_uiCommonMenu.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new UnityEngine.Vector3((_uiOrderPre - 2) * MRUILogo._width, 0, 0), "islocal", true));
		isFirstEnter = true;
	}
	
	/// <summary>
	/// Opens the friend list on the current level's scores; without internet it shows a tip from
	/// the language table instead.
	/// </summary>
	private void onInviteFriendPress(GameObject obj, bool pressed){
		if(pressCheck(obj, pressed))
		{
            if (CALVINEX.NetworkUtility.HasInternet() == false)
            {
			    _uiManager.openTopUI(MRUIType.UITip,0,true);
			    string text = Singleton<MRLanguage>.Instance.GetText(386);
			    (_uiManager.getUIByType(MRUIType.UITip) as MRUITipPanel).ShowTip(text);
                return;
            }
            
			MRUIFriendList friendlistUI = (MRUIFriendList)_uiManager.UIs[Convert.ToInt32 (MRUIType.UIFriendList)];
			friendlistUI.IsOverallScore = false;
			friendlistUI.LevelInfo = _modeLevelInfo;
			friendlistUI._isShowCurrentLevel = false;
			((MRUIFriendList)_uiManager.UIs [Convert.ToInt32 (MRUIType.UIFriendList)]).SetCurLevelInfo (_modeLevelInfo);
			_uiManager.openPopUI (MRUIType.UIFriendList,0,true);
			((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).gameObject.SetActive(false);
		}
		MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
	
	/// <summary>
	/// On release with a current level, switches every level of the chapter to Fight mode. It shows
	/// the requirement panel when the monster is accepted and a tip when it is not, then refreshes
	/// locks, the other buttons, mode particles and colors.
	/// </summary>
	private void onRallyButtonPress(GameObject obj, bool pressed)
    {
		if (pressCheck (obj, pressed) && _modeLevelInfo != null) {
			MRLevelProfile levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile (_modeLevelInfo);
			Singleton<MRData>.Instance.UserProfile.SetAllLevelMode (levelProfile.CurLevelInfo.ParentChapter.Id, MRMode.Fight);
			_curModeSelectButton.updateContents ();
			if (!_curModeSelectButton.AcceptMonsterCheck (MRMode.Fight)) {
				MRHelper.MRHideController (_levelInfo);
				MRHelper.MRShowController (_playerTip);
				MRHelper.MRHideController (_playerPeep);
				CheckCurLevelTip ();
			} else {
				MRHelper.MRShowController (_levelInfo);
				MRHelper.MRHideController (_playerTip);
				if (_levelInfoScale != null) {
					_levelInfoScale.ResetToBeginning ();
					_levelInfoScale.PlayForward ();
				}
			}
			
			UpdateLevelRequirementInfo();
		
			_curModeSelectButton.UpdateAcceptMonster();
			_curModeSelectButton.CheckCurModeLock (levelProfile, MRMode.Count);
			RestLevelModeCheck ();
		
			CheckButtonModeEffect ();
			CheckButtonModeMesh ();
			_curModeSelectButton.SetCurrentMode ();
			UpdateAcceptMonster(_curModeSelectButton.Level);
        }
		MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }
	
	/// <summary>
	/// Switches the chapter to TimeAttack only when the level's default mode is Fight, time mode is
	/// unlocked and the monster is accepted for it. Tip 1 follows a switch when CheckCurLevelTip
	/// passes, tip 2 when time mode is locked; otherwise CheckCurLevelTip picks the tip.
	/// </summary>
	private void onTimeButtonPress(GameObject obj, bool pressed)
    {
		if(pressCheck(obj, pressed) && _modeLevelInfo != null){
			MRLevelProfile levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_modeLevelInfo);
			_curModeSelectButton.UpdateAcceptMonster();
			if(_modeLevelInfo.DefaultMode == MRMode.Fight && levelProfile.UnlockTimeMode() && _curModeSelectButton.AcceptMonsterCheck(MRMode.TimeAttack)){
				Singleton<MRData>.Instance.UserProfile.SetAllLevelMode(levelProfile.CurLevelInfo.ParentChapter.Id, MRMode.TimeAttack);
				_curModeSelectButton.updateContents();
				if(!_curModeSelectButton.AcceptMonsterCheck(MRMode.Count)){
					MRHelper.MRHideController(_levelInfo);
					MRHelper.MRShowController(_playerTip);
					MRHelper.MRHideController(_playerPeep);
					CheckCurLevelTip();
				} else {
					MRHelper.MRHideController(_levelInfo);
					MRHelper.MRShowController(_playerTip);
					MRHelper.MRHideController(_playerPeep);
					if(CheckCurLevelTip()){
						SetTipsInfo(1);
					}
				}
			} else {
				MRHelper.MRHideController(_levelInfo);
				MRHelper.MRShowController(_playerTip);
				MRHelper.MRHideController(_playerPeep);
				if(!levelProfile.UnlockTimeMode()){
					SetTipsInfo(2);
				} else if(!_curModeSelectButton.AcceptMonsterCheck(MRMode.TimeAttack)){
					CheckCurLevelTip();
				}
			}
			_curModeSelectButton.UpdateAcceptMonster();
			_curModeSelectButton.CheckCurModeLock(levelProfile, MRMode.Count);
			RestLevelModeCheck();
			
			CheckButtonModeEffect();
			CheckButtonModeMesh();
			_curModeSelectButton.SetCurrentMode();
			UpdateAcceptMonster(_curModeSelectButton.Level);
		}
		MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }
	
	/// <summary>
	/// Challenge counterpart of onTimeButtonPress, using tips 3 and 4. Unlike the other two
	/// handlers, it refreshes particles and colors even when no level is current.
	/// </summary>
	private void onChallengeButtonPress(GameObject obj, bool pressed)
    {
		if(pressCheck(obj, pressed)){
			if(_modeLevelInfo != null){
				MRLevelProfile levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_modeLevelInfo);
				_curModeSelectButton.UpdateAcceptMonster();
				if(_modeLevelInfo.DefaultMode == MRMode.Fight && levelProfile.UnlockChallengeMode() && _curModeSelectButton.AcceptMonsterCheck(MRMode.Challenge)){
					Singleton<MRData>.Instance.UserProfile.SetAllLevelMode(levelProfile.CurLevelInfo.ParentChapter.Id, MRMode.Challenge);
					_curModeSelectButton.updateContents();
					if(!_curModeSelectButton.AcceptMonsterCheck(MRMode.Count)){
						MRHelper.MRHideController(_levelInfo);
						MRHelper.MRShowController(_playerTip);
						MRHelper.MRHideController(_playerPeep);
						CheckCurLevelTip();
					} else {
						MRHelper.MRHideController(_levelInfo);
						MRHelper.MRShowController(_playerTip);
						MRHelper.MRHideController(_playerPeep);
						if(CheckCurLevelTip()){
							SetTipsInfo(3);
						}
					}
				} else {
					MRHelper.MRHideController(_levelInfo);
					MRHelper.MRShowController(_playerTip);
					MRHelper.MRHideController(_playerPeep);
					if(!levelProfile.UnlockChallengeMode()){
						SetTipsInfo(4);
					} else if(!_curModeSelectButton.AcceptMonsterCheck(MRMode.Challenge)){
						CheckCurLevelTip();
					}
				}
				_curModeSelectButton.UpdateAcceptMonster();
				_curModeSelectButton.CheckCurModeLock(levelProfile, MRMode.Count);
				RestLevelModeCheck();
			}
			CheckButtonModeEffect();
			CheckButtonModeMesh();
			if(_curModeSelectButton != null){
				_curModeSelectButton.SetCurrentMode();
				UpdateAcceptMonster(_curModeSelectButton.Level);
			}
		}
		MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }
	
	/// <summary>
	/// Opens the friend popup when logged in, and the login prompt otherwise.
	/// </summary>
	private void ButtonGameFriendPress(GameObject obj, bool pressed){
        if (pressCheck(obj, pressed))
        {
			bool _isLogin = Singleton<CALVINEX.GameManager>.Instance.IsLogin;
			if(_isLogin == true) _uiManager.openPopUI (MRUIType.UIGameFriend, 0.1f, true);
			else _uiManager.openPopUI (MRUIType.UIConfirmLogin, 0, true);
			MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);		
        }
    }
	
	/// <summary>
	/// Applies only to the Chinese language setting. The friend-button badge shows pending gifts
	/// plus requests, so 2 gifts and 1 request show 3, and it hides when both are empty; a null
	/// list counts as zero.
	/// </summary>
	public void UpdateFriendGiftNotification() {
		
		if(Global.language == LanguageENUM.CHINESE){
			if( (Singleton<MRData>.Instance.UserProfile.FriendGifts != null && Singleton<MRData>.Instance.UserProfile.FriendGifts.Count > 0) 
				|| (Singleton<MRData>.Instance.UserProfile.FriendsRequest != null && Singleton<MRData>.Instance.UserProfile.FriendsRequest.Count > 0) ) {
					
				MRHelper.MRShowController(_giftNotification);
				int _num = 0;
				if(Singleton<MRData>.Instance.UserProfile.FriendGifts != null){
					_num += Singleton<MRData>.Instance.UserProfile.FriendGifts.Count;
				}
				if(Singleton<MRData>.Instance.UserProfile.FriendsRequest != null){
					_num += Singleton<MRData>.Instance.UserProfile.FriendsRequest.Count;
				}
				_giftRewardNum.text = _num.ToString();
			} else {
				MRHelper.MRHideController(_giftNotification);
			}
		}
	}
	
	void EnterLevel(){
		
	}
	
	/// <summary>
	/// Handles a tap on a stage window, ignoring all taps until _acceptLevel is set. The first tap
	/// on an unlocked level marks it current and shows its requirements. A second tap while its
	/// marker is visible starts the level, except when its mode is locked or the monster is
	/// training (which offers to skip training) or energy is empty (which opens the energy shop).
	/// Locked levels show a tip chosen by mode, and every other button loses its marker.
	/// </summary>
	private void onLevelItemClick(GameObject button){
		foreach (var b in _modeSelectButtons){
            if (b.Button == button){
                // Returning here also skips the click sound at the end.
                if(_acceptLevel == false){return;}
                if (b.locked == false){
					_curModeSelectButton = b;
					_curModeSelectButton.UpdateAcceptMonster();
					UpdateAcceptMonster(_curModeSelectButton.Level);
					LevelInfo level = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(b.Level).CurLevelInfo;
					// The level becomes the chapter's saved selection only when the monster is
					// accepted in its mode.
					if(_curModeSelectButton.AcceptMonsterCheck(MRMode.Count)){
						Singleton<MRData>.Instance.UserProfile.SetSelectedLevel(level.ParentChapter.Id, level);
					}
					if (b.CurrentLevel.activeSelf){
						if(b.ModeLock || Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.InExercise){
							if(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.InExercise){
								// Replays the training timer's position and scale tweens before
								// offering to skip training.
								if(_upgradeTimeTweenPos != null){
									_upgradeTimeTweenPos.enabled = true;
									_upgradeTimeTweenPos.ResetToBeginning();
									_upgradeTimeTweenPos.PlayForward();
								}
								if(_upgradeTimeTweenScale != null){
									_upgradeTimeTweenScale.enabled = true;
									_upgradeTimeTweenScale.ResetToBeginning();
									_upgradeTimeTweenScale.PlayForward();
								}

								SkipTraining();
							}
							return;
						}
						if((Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue)<=0){
							_uiManager.openPopUI(MRUIType.UITiresShop, 0f, true);
							MRUITiresShop _tiresUI = (MRUITiresShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UITiresShop)];
							// SuccessAction receives this handler and the button, so a successful
							// purchase replays the same tap.
							_tiresUI.SuccessAction(onLevelItemClick, null, button);
							return;
						}

						Global.selectedLevel = level;
						b.LevelMonsterDifficultyCheck();
						button.GetComponentInChildren<ParticleSystem>().Play();

						Global.startType = _uiManager.getCurrentUIType();
						StartCoroutine(UseEnergy());
						
						// With every collider off, no more input is taken while the level loads.
						disableAllExcept(null);
						
						// Analytics payload: mode, gameplay name, monster ID, and equipped_item_0,
						// equipped_item_1 and so on for each equipped item.
						Dictionary<string,string> _eventParam = new Dictionary<string,string>();
						_eventParam.Add("game_mode", level.Mode.ToString());
						_eventParam.Add("level_name", level.Gameplay);
						_eventParam.Add("monster_id", Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID.ToString());
						var equipItems = Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems;
						for(int i = 0; i < equipItems.Count; i++){
							_eventParam["equipped_item_" + i] = equipItems[i].Item;
						}
						Singleton<MRAnalytics>.Instance.LogEvent("start_level", _eventParam);
						Singleton<MRAnalytics>.Instance.LogEvent(EventName.enter+EventName.level);
					}	else {
						LevelReward _levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(b.Level.ParentChapter.Id)[b.Level.Rank].Reward;
						UpdateLevelRequirementInfo(_levelReward);
						
						MRTutorialProgress _progress = Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress;
						if(_progress != MRTutorialProgress.BoughtMonster){
							MRHelper.MRShowController(b.CurrentLevel);
						}
						
						if(_curStarRequirement != null && _curStarRequirement.LabelStarLevel != null){
							// When the first star value reads "0", both the requirement panel and
							// the tip hide.
							if(_curStarRequirement.LabelStarLevel[0].text == "0"){
								MRHelper.MRHideController(_levelInfo);
								MRHelper.MRHideController(_playerTip);
							}
						}
						
						_modeLevelInfo = b.Level;
					}
                } else {
					MRHelper.MRHideController(_levelInfo);
					MRHelper.MRShowController(_playerTip);
					// Tips for locked levels are 2 for TimeAttack, 4 for Challenge and 6
					// otherwise; the selection is then cleared.
					if(b != null && b.Level.Mode == MRMode.TimeAttack){
						SetTipsInfo(2);
					} else if(b != null && b.Level.Mode == MRMode.Challenge){
						SetTipsInfo(4);
					} else {
						SetTipsInfo(6);
					}
                    _curModeSelectButton = null;
					_modeLevelInfo = null;
				}
				// Re-evaluates the mode buttons and tips for whatever is now selected, including
				// the cleared case.
				OtherModeCheck();
            } else {
				MRHelper.MRHideController(b.CurrentLevel);
			}
        }
		MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
	
	/// <summary>
	/// Starts Global.selectedLevel directly, with the same energy spend, input lockout and
	/// analytics as the second tap in onLevelItemClick. The caller must set Global.selectedLevel
	/// first.
	/// </summary>
	public void StartSelectLevel(){
		StartCoroutine(UseEnergy());

		disableAllExcept(null);

		Dictionary<string,string> _eventParam = new Dictionary<string,string>();
		_eventParam.Add("game_mode", Global.selectedLevel.Mode.ToString());
		_eventParam.Add("level_name", Global.selectedLevel.Gameplay);
		_eventParam.Add("monster_id", Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID.ToString());
		var equipItems = Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems;
		for(int i = 0; i < equipItems.Count; i++){
			_eventParam["equipped_item_" + i] = equipItems[i].Item;
		}
		Singleton<MRAnalytics>.Instance.LogEvent("start_level", _eventParam);
		Singleton<MRAnalytics>.Instance.LogEvent(EventName.enter+EventName.level);
	}
	
	/// <summary>
	/// Offers the skip only when more than 3 seconds remain. The popup's OK handler is wired the
	/// first time the popup is looked up.
	/// </summary>
	private void OnSkipTrainingPressed(GameObject obj, bool pressed){
		
		if (pressCheck (obj, pressed) && _upgradeTimeInSecond > 3){
			if(_uiSkipTraining == null){
				_uiSkipTraining = (MRUISkipTraining)_uiManager.UIs[Convert.ToInt32(MRUIType.UISkipTraining)];
				UIEventListener.Get(_uiSkipTraining.OKBtn).onPress = SkipExerciseTimeConfirmPress;
			}
			
    		_uiManager.openPopUI(MRUIType.UISkipTraining, 0, true);
			MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
    	}

	}
	
	/// <summary>
	/// Same offer without a press check or sound; onLevelItemClick calls it when a level is tapped
	/// during training.
	/// </summary>
	private void SkipTraining () {
		if (_upgradeTimeInSecond > 3){
			if(_uiSkipTraining == null){
				_uiSkipTraining = (MRUISkipTraining)_uiManager.UIs[Convert.ToInt32(MRUIType.UISkipTraining)];
				UIEventListener.Get(_uiSkipTraining.OKBtn).onPress = SkipExerciseTimeConfirmPress;
			}
			
			_uiManager.openPopUI(MRUIType.UISkipTraining, 0, true);
		}
	}
	
	/// <summary>
	/// Confirms the skip. It is free while the tutorial is unfinished; otherwise
	/// UpgradeTimeCrystalMgr prices it from the remaining seconds. If the crystals are spent, the
	/// rest is recovered at once and the user info refreshes. If not, the offer closes and the
	/// crystal shop opens.
	/// </summary>
	void SkipExerciseTimeConfirmPress(GameObject obj, bool pressed){
		if (pressCheck (obj, pressed)){

			int id = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START;
			MRCharacterProfile _characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
			MRMonsterProfile _monsterProfile = _characterProfile.GetMRMonsterProfile(id);
			
			MonsterLevelInfo _monsterLevelInfo = _monsterProfile.GetMonsterLevelInfo;
			
			int _cost = 0;
			if(Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished){
				_cost = 0;
			}else{
				_cost = UpgradeTimeCrystalMgr.Instance.GetCrystalByTime(_upgradeTimeInSecond);
			}
			
			if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Crystal, _cost, EventName.other+":"+ EventName.skip + EventName.exercise)){
				_monsterProfile.RecoverAllRest ();
				if (_uiCommonMenu == null)
					_uiCommonMenu = (MRUICommonMenu)_uiManager.UIs [Convert.ToInt32 (MRUIType.UICommonMenu)];
				_uiCommonMenu.RefreshUserInfo ();

				_uiManager.hidePopUI(MRUIType.UISkipTraining, 0, false);
			} else {
				_uiManager.hidePopUI(MRUIType.UISkipTraining, 0, false);
				_uiManager.openPopUI(MRUIType.UICrystalShop, 0, true);
			}
			MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.bgCamera);
		}
	}

	/// <summary>
	/// Finds the level behind a tapped high-score button and opens the friend list on that level's
	/// scores, hiding the common menu.
	/// </summary>
	private void OnHighScore (GameObject button){
		foreach (var b in _highScoreSelectGroup){
			if (b.Value == button){
				LevelInfo level = b.Key;
				MRUIFriendList friendlistUI = (MRUIFriendList)_uiManager.UIs[Convert.ToInt32 (MRUIType.UIFriendList)];
				friendlistUI.IsOverallScore = false;
				friendlistUI.LevelInfo = level;
				friendlistUI._isShowCurrentLevel = true;
				((MRUIFriendList)_uiManager.UIs [Convert.ToInt32 (MRUIType.UIFriendList)]).SetCurLevelInfo (level);
				_uiManager.openPopUI (MRUIType.UIFriendList,0,true);
				((MRUICommonMenu)_uiManager.UIs[Convert.ToInt32(MRUIType.UICommonMenu)]).gameObject.SetActive(false);
				break;
			}
		}
	}
	
	private void OnChangeMonsterAnimationClick(GameObject obj){
		_monsterStand.GetComponent<MRRandomAnimation>().PlayRandomAnimation();
	}
	
	# region
	/// <summary>
	/// Runs 1.2 s after currentLevelCheck finds a newly unlocked level. It clears the level's
	/// first-unlock flag, saves the level as selected if the tutorial is finished, re-runs
	/// currentLevelCheck and refreshes every button before playing the unlock effect.
	/// </summary>
	private void completeScrollView(MRLevelSelectButton b){
		Singleton<MRData>.Instance.UserProfile.GetLevelProfile(b.Level).isFirstUnlcok = false;
		if(Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished)
			Singleton<MRData>.Instance.UserProfile.SetSelectedLevel(_chapter.Id, b.Level);
		
		currentLevelCheck();
		
		for(int i = 0; i < _modeSelectButtons.Count; ++i){
			_modeSelectButtons[i].updateContents();
		}
		
		b.ShowLevelUnlcok();
	}
	
	/// <summary>
	/// Shows which monsters the level accepts in its current mode as up to three tag sprites, each
	/// named by the monster's EnglishName. A key of "0" or a null level hides the tag; with two
	/// accepted monsters, slots 0 and 1 fill and slot 2 hides.
	/// </summary>
	public void UpdateAcceptMonster(LevelInfo level){
		if(level != null){
			AcceptMonsters _acceptMonsters = level.AllAcceptMonsters[level.Mode];
			if(_acceptMonsters.key == "0"){
				MRHelper.MRHideController(_monsterTag);
			} else {
				MRHelper.MRShowController(_monsterTag);
				for(int i = 0; i < _monsterTagSprites.Length; i++){
					if(i >= _acceptMonsters.MonsterID.Length){
						MRHelper.MRHideController(_monsterTagSprites[i].gameObject);
					} else {
						_monsterTagSprites[i].spriteName = MonsterInfoMgr.GetInstance().getInfoById(_acceptMonsters.MonsterID[i]).EnglishName;
						MRHelper.MRShowController(_monsterTagSprites[i].gameObject);
						_monsterTagTweens[i].ResetToBeginning();
						_monsterTagTweens[i].PlayForward();
					}
				}
			}
		} else {
			MRHelper.MRHideController(_monsterTag);
		}
	}
	
	/// <summary>
	/// Sets the horizontal drag amount to value × 0.1 plus half a window's share, 0.5 /
	/// scrollCount.
	/// </summary>
	private void updateScrollView(float value){
		if(_grid == null) _grid = this.gameObject.GetComponentInChildren<UIGrid>();
		if(_scrollView == null) _scrollView = _rally.GetComponentInChildren<UIScrollView>();
		
		float remaining = 0.5f / scrollCount;
		_scrollView.SetDragAmount((float)value * 0.1f + remaining, 0, false);
	}	
	
	/// <summary>
	/// Chooses the current level button and scrolls to it. Scanning in order, each unlocked level
	/// already seen becomes current, or the chapter's saved selection takes over once the tutorial
	/// is finished, so without a saved choice the last such level wins. The first locked level ends
	/// the scan and scrolls the current button two slots in. The first newly unlocked level does
	/// the same, defaulting to button 0, and schedules completeScrollView. With neither, the scroll
	/// uses three slots and the requirements refresh.
	/// </summary>
	private void currentLevelCheck(){
		MRHelper.MRHideController(_levelInfo);
		MRHelper.MRHideController(_playerTip);
		
		_curModeSelectButton = null;
		bool flag = true;
		float posValue = 0f;
		// Half a window's share of the drag range, for example 0.05 with 10 windows.
		float remaining = 0.5f / scrollCount;
		
		for(int i = 0; i < _modeSelectButtons.Count; i++){
			MRHelper.MRHideController(_modeSelectButtons[i].CurrentLevel);
			LevelInfo level = Singleton<MRData>.Instance.UserProfile.GetSelectedLevel(_modeSelectButtons[i].Level.ParentChapter.Id);
			if(!Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_modeSelectButtons[i].Level) && !Singleton<MRData>.Instance.UserProfile.IsLevelFirstUnlock(_modeSelectButtons[i].Level)){
				if(level != null && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished
					&& level.ParentChapter.Id == _chapter.Id && _levelModeSelectGroup.ContainsKey(level)){
					_curModeSelectButton = _levelModeSelectGroup[level];
				} else {
					_curModeSelectButton = _modeSelectButtons[i];
				}
				_modeLevelInfo = _curModeSelectButton.Level;
			} else {
				if(Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_modeSelectButtons[i].Level)){
					flag = false;
					if(_curModeSelectButton != null){
						_grid = this.gameObject.GetComponentInChildren<UIGrid>();
						_rally = MRHelper.FindInChildren(this.gameObject, "Rally0" + _chapter.Id.ToString(), false);
						_scrollView = _rally.GetComponentInChildren<UIScrollView>();
						// Puts the current button two slots in: index 5 with 10 windows gives 0.3
						// + 0.05 = 0.35, and a negative result clamps to 0.
						posValue = (float)(_modeSelectButtons.IndexOf(_curModeSelectButton) - 2) * 0.1f + remaining;
						_scrollView.SetDragAmount((posValue > 0 ) ? posValue : 0 , 0, false);
						RefreshLevelInfo(_curModeSelectButton);
					}
					return;
				} else if(!Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_modeSelectButtons[i].Level) && Singleton<MRData>.Instance.UserProfile.IsLevelFirstUnlock(_modeSelectButtons[i].Level)){
					flag = false;
					if(_curModeSelectButton == null) _curModeSelectButton = _modeSelectButtons[0];
					if(_curModeSelectButton != null){
						_grid = this.gameObject.GetComponentInChildren<UIGrid>();
						_rally = MRHelper.FindInChildren(this.gameObject, "Rally0" + _chapter.Id.ToString(), false);
						_scrollView = _rally.GetComponentInChildren<UIScrollView>();
						posValue = (float)(_modeSelectButtons.IndexOf(_curModeSelectButton) - 2) * 0.1f + remaining;
						_scrollView.SetDragAmount((posValue > 0 ) ? posValue : 0 , 0, false);
						
						// The lambda captures the loop variable i; the return just after keeps i
						// at this index.
						MRTimerEvent.SetTimer(this, 1.2f, () =>
			            {
							completeScrollView(_modeSelectButtons[i]);
			            });
						
						RefreshLevelInfo(_curModeSelectButton);
						return;
					}
				}
			}
		}
		
		if(flag && _curModeSelectButton != null){
			_grid = this.gameObject.GetComponentInChildren<UIGrid>();
			_rally = MRHelper.FindInChildren(this.gameObject, "Rally0" + _chapter.Id.ToString(), false);
			_scrollView = _rally.GetComponentInChildren<UIScrollView>();
			
			UIGrid _grids = this.gameObject.GetComponentInChildren<UIGrid>();
			UIScrollView _scrollViews = this.gameObject.GetComponentInChildren<UIScrollView>();
			
			posValue = (float)(_modeSelectButtons.IndexOf(_curModeSelectButton) - 3) * 0.1f + remaining;
			_scrollViews.SetDragAmount((posValue > 0 ) ? posValue : 0 , 0, false);
			
			MRHelper.MRShowController(_curModeSelectButton.CurrentLevel);
			
			LevelReward _levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(_curModeSelectButton.Level.ParentChapter.Id)[_curModeSelectButton.Level.Rank].Reward;
			UpdateLevelRequirementInfo(_levelReward);
		
			// Hides the panel and tip when the first star value is "0" or when no requirement
			// panel has been matched yet.
			if(_curStarRequirement != null && _curStarRequirement.LabelStarLevel != null && _curStarRequirement.LabelStarLevel[0].text == "0" || _curStarRequirement == null){
					MRHelper.MRHideController(_levelInfo);
					MRHelper.MRHideController(_playerTip);
			}
			
			_modeLevelInfo = _curModeSelectButton.Level;
		}
		
		OtherModeCheck();
	}
	#endregion
	
	/// <summary>
	/// Builds one StarRequirement for each mode value 0 to 6 from panels under _levelInfo. Values 0
	/// and 6 share NPCRequirements, 2 uses BonusRequirements, 3 uses BossRequirements without
	/// labels, and 1, 4 and 5 share ScoreRequirements. Because panels are shared, showing one
	/// mode's panel can also show another's.
	/// </summary>
	private void InitLevelRequirementInfo(){
		for(int i = 0; i < 7; i++){
			StarRequirement _starRequirement = new StarRequirement();
			if(i == 0 || i == 6){
				_starRequirement.Obj = MRHelper.FindInChildren(_levelInfo, "NPCRequirements", false);
				
				if(_starRequirement.Obj != null){
					_starRequirement.LabelStarLevel = new UILabel[3];
					_starRequirement.LabelStarLevel[0] = MRHelper.FindInChildren(_starRequirement.Obj, "StarScore_1", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[1] = MRHelper.FindInChildren(_starRequirement.Obj, "StarScore_2", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[2] = MRHelper.FindInChildren(_starRequirement.Obj, "StarScore_3", false).GetComponent<UILabel>();
				}
			} else if(i == 2){
				_starRequirement.Obj = MRHelper.FindInChildren(_levelInfo, "BonusRequirements", false);
				
				if(_starRequirement.Obj != null){
					_starRequirement.LabelStarLevel = new UILabel[3];
					_starRequirement.LabelStarLevel[0] = MRHelper.FindInChildren(_starRequirement.Obj, "StarScore_1", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[1] = MRHelper.FindInChildren(_starRequirement.Obj, "StarScore_2", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[2] = MRHelper.FindInChildren(_starRequirement.Obj, "StarScore_3", false).GetComponent<UILabel>();
				}
			} else if(i == 3){
				_starRequirement.Obj = MRHelper.FindInChildren(_levelInfo, "BossRequirements", false);
			} else if(i == 1){
				_starRequirement.Obj = MRHelper.FindInChildren(_levelInfo, "ScoreRequirements", false);
			
				if(_starRequirement.Obj != null){
					_starRequirement.LabelStarLevel = new UILabel[3];
					_starRequirement.LabelStarLevel[0] = MRHelper.FindInChildren(_starRequirement.Obj, "Label_StarLevel01", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[1] = MRHelper.FindInChildren(_starRequirement.Obj, "Label_StarLevel02", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[2] = MRHelper.FindInChildren(_starRequirement.Obj, "Label_StarLevel03", false).GetComponent<UILabel>();
				}
			} else {
				_starRequirement.Obj = MRHelper.FindInChildren(_levelInfo, "ScoreRequirements", false);
				
				if(_starRequirement.Obj != null){
					_starRequirement.LabelStarLevel = new UILabel[3];
					_starRequirement.LabelStarLevel[0] = MRHelper.FindInChildren(_starRequirement.Obj, "Label_StarLevel01", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[1] = MRHelper.FindInChildren(_starRequirement.Obj, "Label_StarLevel02", false).GetComponent<UILabel>();
					_starRequirement.LabelStarLevel[2] = MRHelper.FindInChildren(_starRequirement.Obj, "Label_StarLevel03", false).GetComponent<UILabel>();
				}
			}
			_starRequirements.Add((MRMode)i, _starRequirement);
		}
	}
	
	/// <summary>
	/// Shows the current mode's requirement panel, fills its three star labels and stores it in
	/// _curStarRequirement; reward defaults to the current level's reward. Special hides its panel.
	/// Fight and Challenge show round(NPC count × condition), Collect shows the score, and
	/// TimeAttack shows time × FinishParamAmount / 100, truncated and at least 1 (50 × 120 × 0.01
	/// gives 60s). Other panels hide unless they are the object just shown.
	/// </summary>
	private void UpdateLevelRequirementInfo(LevelReward reward = null){
		if(reward == null){
			reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(_curModeSelectButton.Level.ParentChapter.Id)[_curModeSelectButton.Level.Rank].Reward;
		}
		if(_levelInfo != null){
			GameObject tempObj = null;
			foreach(KeyValuePair<MRMode, StarRequirement> pair in _starRequirements){			
				if(_curModeSelectButton != null && _curModeSelectButton.Level.Mode == pair.Key){
					if(pair.Key == MRMode.Special){
						pair.Value.Obj.SetActive(false);
					} else {
						pair.Value.Obj.SetActive(true);
						tempObj = pair.Value.Obj;
					}
					
					if(pair.Value.LabelStarLevel != null){
						for(int i = 0; i < pair.Value.LabelStarLevel.Length; i++){
							if(pair.Value.LabelStarLevel[i] != null){
								if(pair.Key == MRMode.Collect){
									pair.Value.LabelStarLevel[i].text = reward.scoreRequirement[i].ToString();
								} else if (pair.Key == MRMode.Fight){
									pair.Value.LabelStarLevel[i].text = Mathf.RoundToInt(MRHelper.GetNpcCountInLevel(_curModeSelectButton.Level) * reward.conditionRequirement[i]).ToString();
								} else if(pair.Key == MRMode.TimeAttack){
									float _timeSec = reward.timeRequirement[i] * _curModeSelectButton.Level.FinishParamAmount * 0.01f;
									pair.Value.LabelStarLevel[i].text = ((int)((_timeSec > 1f ) ? _timeSec : 1f)).ToString() + "s";
								} else if(pair.Key == MRMode.Challenge){
									pair.Value.LabelStarLevel[i].text = Mathf.RoundToInt(MRHelper.GetNpcCountInLevel(_curModeSelectButton.Level) * reward.conditionRequirement[i]).ToString();
								}
							}
						}
					}
					
					_curStarRequirement = pair.Value;
				} else if(pair.Value.Obj != tempObj){
					pair.Value.Obj.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows a level's marker, except during the BoughtMonster, SkillPage and Upgrade tutorial
	/// steps, and chooses between its requirement panel and a tip. If the monster is not accepted,
	/// the level's mode is set to Count and saved. The requirement panel shows only when the
	/// monster meets the chapter's required level; otherwise the first LevelTip appears with the
	/// peep graphic.
	/// </summary>
	private void RefreshLevelInfo(MRLevelSelectButton showCurrentLevel){
		switch(Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress){
		case MRTutorialProgress.BoughtMonster:
		case MRTutorialProgress.SkillPage:
		case MRTutorialProgress.Upgrade:
			break;
		default:
			MRHelper.MRShowController(showCurrentLevel.CurrentLevel);
			break;
		}
		if(!showCurrentLevel.AcceptMonsterCheck(MRMode.Count)){
			MRLevelProfile _ml = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_modeLevelInfo);
			_ml.CurLevelInfo.SetLevelMode(MRMode.Count);
			Singleton<MRData>.Instance.UserProfile.saveSingleLevelProfilesToStorage(_ml);
		}
		LevelReward _levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(showCurrentLevel.Level.ParentChapter.Id)[showCurrentLevel.Level.Rank].Reward;
		UpdateLevelRequirementInfo(_levelReward);
		
		if(_curStarRequirement.LabelStarLevel != null && _curStarRequirement.LabelStarLevel[0].text == "0"){
			MRHelper.MRHideController(_levelInfo);
			MRHelper.MRHideController(_playerTip);
		} else if(showCurrentLevel.Level.Mode == MRMode.Special){
			MRHelper.MRHideController(_levelInfo);
		} else if(_chapter.RequiredLevel <= Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.Level){
				MRHelper.MRShowController(_levelInfo);
				MRHelper.MRHideController(_playerTip);
				if(_levelInfoScale != null){
					_levelInfoScale.ResetToBeginning();
					_levelInfoScale.PlayForward();
				}
		} else {
			MRHelper.MRShowController(_playerTip);
			MRHelper.MRShowController(_playerPeep);
			
			TipInfo[] _info = TipInfoMgr.GetInstance().GetTipsByType(TipType.LevelTip);
			if(_info.Length < 1) return;
			
			// Index 1 is clamped to the tip count, and the return above rules out an empty list.
			int _indexTips = 1;
			_indexTips = _indexTips > _info.Length ? _info.Length : _indexTips;
			
			_tipLabel.text = _info[_indexTips - 1].Info;
			foreach(TweenScale temp in _tipScale){
				temp.ResetToBeginning();
				temp.PlayForward();
			}
			
			MRHelper.MRHideController(_levelInfo);
		}
		_modeLevelInfo = showCurrentLevel.Level;
		OtherModeCheck();
	}
	
	/// <summary>
	/// After the tutorial, for levels whose default mode is Fight, shows the three mode buttons
	/// (hidden for the chapter-1 level whose requirement is "none"), then shows the requirement
	/// panel or a mode tip and updates mode locks. Other default modes and unfinished tutorials
	/// hide the buttons. Finally it re-checks the tip, applies a neutral lock when none was set,
	/// tells every button which one is current and refreshes the mode particles.
	/// </summary>
	private void OtherModeCheck(){
		bool flagUnlockLevel = false;
		if(_modeLevelInfo != null && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished){
			if(_modeLevelInfo.DefaultMode == MRMode.Fight){
				MRLevelProfile _levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_modeLevelInfo);
				if(_modeLevelInfo.Requirement == "none" && _modeLevelInfo.ParentChapter.Id == 1){
					MRHelper.MRHideController(_rallyButton);
					MRHelper.MRHideController(_timeButton);
					MRHelper.MRHideController(_challengeButton);
				} else {
					MRHelper.MRShowController(_rallyButton);
					MRHelper.MRShowController(_timeButton);
					MRHelper.MRShowController(_challengeButton);
				}
				if(_curModeSelectButton != null && _curModeSelectButton.AcceptMonsterCheck(MRMode.Count)){
					if(_modeLevelInfo.Mode == MRMode.Fight){
						if(!CheckCurLevelTip()){
							MRHelper.MRHideController(_levelInfo);
							MRHelper.MRShowController(_playerTip);
						} else {
							MRHelper.MRShowController(_levelInfo);
							MRHelper.MRHideController(_playerTip);
							if(_levelInfoScale != null){
								_levelInfoScale.ResetToBeginning();
								_levelInfoScale.PlayForward();
							}
						}
					} else if(_modeLevelInfo.Mode == MRMode.TimeAttack){
						MRHelper.MRHideController(_levelInfo);
						MRHelper.MRShowController(_playerTip);
						MRHelper.MRHideController(_playerPeep);
						if(!_levelProfile.UnlockTimeMode()){
							SetTipsInfo(2);
						} else if(CheckCurLevelTip()){
							SetTipsInfo(1);
						}
						_curModeSelectButton.CheckCurModeLock(_levelProfile, _modeLevelInfo.Mode);
						flagUnlockLevel = true;
					} else if(_modeLevelInfo.Mode == MRMode.Challenge){
						MRHelper.MRHideController(_levelInfo);
						MRHelper.MRShowController(_playerTip);
						MRHelper.MRHideController(_playerPeep);
						if(!_levelProfile.UnlockChallengeMode()){
							SetTipsInfo(4);
						} else if(CheckCurLevelTip()){
							SetTipsInfo(3);
						}
						_curModeSelectButton.CheckCurModeLock(_levelProfile, _modeLevelInfo.Mode);
						flagUnlockLevel = true;
					} else {
						_curModeSelectButton.CheckCurModeLock(_levelProfile, MRMode.Count);
						flagUnlockLevel = true;
					}
				} else {
					MRHelper.MRHideController(_levelInfo);
					MRHelper.MRShowController(_playerTip);
					MRHelper.MRHideController(_playerPeep);
					CheckCurLevelTip();
				}
				CheckButtonModeMesh();
			} else{
				MRHelper.MRHideController(_rallyButton);
				MRHelper.MRHideController(_timeButton);
				MRHelper.MRHideController(_challengeButton);
				if(!CheckCurLevelTip()){
					MRHelper.MRHideController(_levelInfo);
					MRHelper.MRShowController(_playerTip);
				} else {
					MRHelper.MRShowController(_levelInfo);
					MRHelper.MRHideController(_playerTip);
					if(_levelInfoScale != null){
						_levelInfoScale.ResetToBeginning();
						_levelInfoScale.PlayForward();
					}
				}
			}
		} else {
			MRHelper.MRHideController(_rallyButton);
			MRHelper.MRHideController(_timeButton);
			MRHelper.MRHideController(_challengeButton);
		}
		if(_curModeSelectButton != null){
			if(!CheckCurLevelTip()){
				MRHelper.MRHideController(_levelInfo);
				MRHelper.MRShowController(_playerTip);
			}
			if(!flagUnlockLevel){
				_curModeSelectButton.CheckCurModeLock(null, MRMode.Count);
			}
		}
		foreach(MRLevelSelectButton b in _modeSelectButtons){
			b.SetModeButton(_curModeSelectButton);
		}
		CheckButtonModeEffect();
	}
	
	/// <summary>
	/// Refreshes content, accepted monsters and mode locks for every unlocked button other than the
	/// current one.
	/// </summary>
	private void RestLevelModeCheck(){
		for(int i = 0; i < _modeSelectButtons.Count; i++){
			if(_curModeSelectButton != _modeSelectButtons[i] && !Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_modeSelectButtons[i].Level)){
				_modeSelectButtons[i].updateContents();
				_modeSelectButtons[i].UpdateAcceptMonster();
				_modeSelectButtons[i].LockModeCheck();
			}
		}
	}
	
	/// <summary>
	/// Plays the particles of the mode button matching the current level's mode and stops the other
	/// two; hidden buttons are skipped.
	/// </summary>
	private void CheckButtonModeEffect(){
		if(_curModeSelectButton != null){
			if(_curModeSelectButton.Level.Mode == MRMode.Fight){
				if(_rallyButton.activeSelf){
					foreach(ParticleSystem t in _rallyButton.GetComponentsInChildren<ParticleSystem>()){
						t.Play();
					}
				}
				if(_timeButton.activeSelf){
					foreach(ParticleSystem t in _timeButton.GetComponentsInChildren<ParticleSystem>()){
						t.Stop();
					}
				}
				if(_challengeButton.activeSelf){
					foreach(ParticleSystem t in _challengeButton.GetComponentsInChildren<ParticleSystem>()){
						t.Stop();
					}
				}
			} else if(_curModeSelectButton.Level.Mode == MRMode.TimeAttack){
				if(_timeButton.activeSelf){
					foreach(ParticleSystem t in _timeButton.GetComponentsInChildren<ParticleSystem>()){
						t.Play();
					}
				}
				if(_rallyButton.activeSelf){
					foreach(ParticleSystem t in _rallyButton.GetComponentsInChildren<ParticleSystem>()){
						t.Stop();
					}
				}
				if(_challengeButton.activeSelf){
					foreach(ParticleSystem t in _challengeButton.GetComponentsInChildren<ParticleSystem>()){
						t.Stop();
					}
				}
			} else if(_curModeSelectButton.Level.Mode == MRMode.Challenge){
				if(_challengeButton.activeSelf){
					foreach(ParticleSystem t in _challengeButton.GetComponentsInChildren<ParticleSystem>()){
						t.Play();
					}
				}
				if(_rallyButton.activeSelf){
					foreach(ParticleSystem t in _rallyButton.GetComponentsInChildren<ParticleSystem>()){
						t.Stop();
					}
				}
				if(_timeButton.activeSelf){
					foreach(ParticleSystem t in _timeButton.GetComponentsInChildren<ParticleSystem>()){
						t.Stop();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Colors the three mode buttons from their MRMeshColor: FromColor for the current mode,
	/// OtherColor for unlocked modes not selected, ToColor for a locked time or challenge mode. The
	/// first pass colors by _modeLevelInfo's mode. The second, keyed on the current button's level
	/// mode, also sets each mesh's selection state.
	/// </summary>
	private void CheckButtonModeMesh(){
		if(_curModeSelectButton != null && _modeLevelInfo != null){
			MRLevelProfile _levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_modeLevelInfo);
			
			if(_modeLevelInfo.Mode != MRMode.Fight){
				_rallyLabel.color = _rallyFadeIn.OtherColor;
				_rallySprite.color = _rallyFadeIn.OtherColor;
			} else {
				_rallyLabel.color = _rallyFadeIn.FromColor;
				_rallySprite.color = _rallyFadeIn.FromColor;
			}
			
			if(!_levelProfile.UnlockTimeMode()){
				_timeFadeIn.SetColorMeshes(true);
				_timeLabel.color = _timeFadeIn.ToColor;
				_timeSprite.color = _timeFadeIn.ToColor;
			} else if(_modeLevelInfo.Mode != MRMode.TimeAttack){
				_timeLabel.color = _timeFadeIn.OtherColor;
				_timeSprite.color = _timeFadeIn.OtherColor;
			} else {
				_timeLabel.color = _timeFadeIn.FromColor;
				_timeSprite.color = _timeFadeIn.FromColor;
			}
			
			if(!_levelProfile.UnlockChallengeMode()){
				_hardFadeIn.SetColorMeshes(true);
				_hardLabel.color = _hardFadeIn.ToColor;
				_hardSprite.color = _hardFadeIn.ToColor;
			} else if(_modeLevelInfo.Mode != MRMode.Challenge){
				_hardLabel.color = _hardFadeIn.OtherColor;
				_hardSprite.color = _hardFadeIn.OtherColor;
			} else {
				_hardLabel.color = _hardFadeIn.FromColor;
				_hardSprite.color = _hardFadeIn.FromColor;
			}
			
			if(_curModeSelectButton.Level.Mode == MRMode.Fight){
				_rallyFadeIn.SelectColorMeshes(true);
				
				if(!_levelProfile.UnlockTimeMode()){
					_timeFadeIn.SetColorMeshes(true);
					_timeLabel.color = _timeFadeIn.ToColor;
					_timeSprite.color = _timeFadeIn.ToColor;
				} else {
					_timeFadeIn.SelectColorMeshes(false);
					_timeLabel.color = _timeFadeIn.OtherColor;
					_timeSprite.color = _timeFadeIn.OtherColor;
				}
				
				if(!_levelProfile.UnlockChallengeMode()){
					_hardFadeIn.SetColorMeshes(true);
					_hardLabel.color = _hardFadeIn.ToColor;
					_hardSprite.color = _hardFadeIn.ToColor;
				} else {
					_hardFadeIn.SelectColorMeshes(false);
					_hardLabel.color = _hardFadeIn.OtherColor;
					_hardSprite.color = _hardFadeIn.OtherColor;
				}
				
			} else if(_curModeSelectButton.Level.Mode == MRMode.TimeAttack){
				_timeFadeIn.SelectColorMeshes(true);
				_timeLabel.color = _timeFadeIn.FromColor;
				_timeSprite.color = _timeFadeIn.FromColor;
				
				_rallyFadeIn.SelectColorMeshes(false);
				_rallyLabel.color = _rallyFadeIn.OtherColor;
				_rallySprite.color = _rallyFadeIn.OtherColor;
				
				if(!_levelProfile.UnlockChallengeMode()){
					_hardFadeIn.SetColorMeshes(true);
					_hardLabel.color = _hardFadeIn.ToColor;
					_hardSprite.color = _hardFadeIn.ToColor;
				} else {
					_hardFadeIn.SelectColorMeshes(false);
					_hardLabel.color = _hardFadeIn.OtherColor;
					_hardSprite.color = _hardFadeIn.OtherColor;
				}
			} else if(_curModeSelectButton.Level.Mode == MRMode.Challenge){
				_hardFadeIn.SelectColorMeshes(true);
				_hardLabel.color = _hardFadeIn.FromColor;
				_hardSprite.color = _hardFadeIn.FromColor;
				
				_rallyFadeIn.SelectColorMeshes(false);
				_rallyLabel.color = _rallyFadeIn.OtherColor;
				_rallySprite.color = _rallyFadeIn.OtherColor;
				
				if(!_levelProfile.UnlockTimeMode()){
					_timeFadeIn.SetColorMeshes(true);
					_timeLabel.color = _timeFadeIn.ToColor;
					_timeSprite.color = _timeFadeIn.ToColor;
				} else {
					_timeFadeIn.SelectColorMeshes(false);
					_timeLabel.color = _timeFadeIn.OtherColor;
					_timeSprite.color = _timeFadeIn.OtherColor;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the monster's level meets the chapter requirement and the current
	/// button, if any, accepts the monster. Otherwise it shows tip index 0 for a low monster level
	/// or index 5 for a monster that is not accepted, and returns false.
	/// </summary>
	private bool CheckCurLevelTip(){
		if(_chapter.RequiredLevel > Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.Level){
			SetTipsInfo();
		} else if(_curModeSelectButton != null && !_curModeSelectButton.AcceptMonsterCheck(MRMode.Count)){
			SetTipsInfo(5);
		} else {
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Shows tip _tipIndex[index] and replays its pop-in tweens. A tip with nonzero Time starts the
	/// RefreshTipsInfo countdown, which swaps back to the requirement panel.
	/// </summary>
	private void SetTipsInfo(int index = 0){
		_curTip = TipInfoMgr.GetInstance().GetInfoByID(_tipIndex[index]);
		_tipLabel.text = _curTip.Info;
		
		foreach(TweenScale temp in _tipScale){
			temp.ResetToBeginning();
			temp.PlayForward();
		}
		
		if(_curTip.Time != 0f){
			_needRefreshTip = true;
			_tipTime = _curTip.Time;
		}
	}
	
	/// <summary>
	/// Shows tip 1 for a time level or tip 3 for a challenge level when CheckCurLevelTip passes.
	/// </summary>
	private void SetTipsInfoByMode(){
		if(CheckCurLevelTip()){
			if(_curModeSelectButton.Level.Mode == MRMode.TimeAttack){
				SetTipsInfo(1);
			} else if(_curModeSelectButton.Level.Mode == MRMode.Challenge){
				SetTipsInfo(3);
			}
		}
	}
	
	/// <summary>
	/// Counts a timed tip down by frame time while a level is set. At zero it shows the requirement
	/// panel again, refreshes its values and clears the flag; tips whose Time is 0 never start it.
	/// </summary>
	private void RefreshTipsInfo(){
		if(_needRefreshTip && _modeLevelInfo != null && _tipTime > 0f){
			_tipTime -= Time.deltaTime;
			if(_tipTime <= 0f){
				MRHelper.MRShowController(_levelInfo);
				MRHelper.MRHideController(_playerTip);
				if(_levelInfoScale != null){
					_levelInfoScale.ResetToBeginning();
					_levelInfoScale.PlayForward();
				}
				UpdateLevelRequirementInfo();
				_needRefreshTip = false;
				_tipTime = 0f;
			}
		}
	}
	
	/// <summary>
	/// Sets up the daily bonus panel, which is hidden for Chinese. For English, when a bonus is
	/// due, it shows one of four reward kinds from the entry for day modulo 7, so day 9 reads entry
	/// 2. Coin and crystal kinds show AwardShow text, or AwardShowNew once the day passes TotalDay,
	/// with literal \n sequences turned into line breaks.
	/// </summary>
	private void InitBonus(){
		_dailyBonus = MRHelper.FindInChildren(this.gameObject, "DailyBonus", false);
		
		if(Global.language == LanguageENUM.CHINESE){
			_dailyBonus.SetActive(false);
		} else if(Global.language == LanguageENUM.ENGLISH){
			if(_dailyBonus != null){
		
				_bonusCoin = MRHelper.FindInChildren(_dailyBonus, "BonusCoin", false);
				_bonusCoinLabel= MRHelper.FindInChildren(_bonusCoin, "Label_BonusAmountCoins", false).GetComponent<UILabel>();
				
				_bonusCrystal = MRHelper.FindInChildren(_dailyBonus, "BonusCrystal", false);
				_bonusCrystalLabel = MRHelper.FindInChildren(_bonusCrystal, "Label_BonusAmountCoins", false).GetComponent<UILabel>();
				
				_bonusBox = MRHelper.FindInChildren(_dailyBonus, "BonusLuckyBox", false);
				
				_bonusItem = MRHelper.FindInChildren(_dailyBonus, "BonusItem", false);
				
				
				BonusInfo _bonusInfo = BonusInfoMgr.GetInstance().getInfoById(Singleton<MRData>.Instance.UserProfile.DailyBonusProfile.day % 7);
				
			 	if(_bonusInfo != null && Singleton<MRData>.Instance.UserProfile.CheckNeedDailyBonus()) {
					_dailyBonus.SetActive(true);
					
					if(_bonusInfo.Awardtype == 1){
						_bonusCoin.SetActive(true);
						_bonusCrystal.SetActive(false);
						_bonusBox.SetActive(false);
						_bonusItem.SetActive(false);
						string _Award = Singleton<MRData>.Instance.UserProfile.DailyBonusProfile.day > BonusInfoMgr.GetInstance().TotalDay ? _bonusInfo.AwardShowNew : _bonusInfo.AwardShow;
						_Award = _Award.Replace("\\n","\n");
						_bonusCoinLabel.text = _Award;
					} else if(_bonusInfo.Awardtype == 2){
						_bonusCoin.SetActive(false);
						_bonusCrystal.SetActive(true);
						_bonusBox.SetActive(false);
						_bonusItem.SetActive(false);
						string _Award = Singleton<MRData>.Instance.UserProfile.DailyBonusProfile.day > BonusInfoMgr.GetInstance().TotalDay ? _bonusInfo.AwardShowNew : _bonusInfo.AwardShow;
						_Award = _Award.Replace("\\n","\n");
						_bonusCrystalLabel.text = _Award;
					} else if(_bonusInfo.Awardtype == 3){
						_bonusCoin.SetActive(false);
						_bonusCrystal.SetActive(false);
						_bonusBox.SetActive(true);
						_bonusItem.SetActive(false);
					} else if(_bonusInfo.Awardtype == 4){
						_bonusCoin.SetActive(false);
						_bonusCrystal.SetActive(false);
						_bonusBox.SetActive(false);
						_bonusItem.SetActive(true);
					}
				} else {
					_dailyBonus.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Enables only the colliders on obj and disables every other collider under the UI manager;
	/// passing null disables them all.
	/// </summary>
	private void disableAllExcept(GameObject obj){
		Collider[] allCollider = _uiManager.GetComponentsInChildren<Collider>();
		
		foreach(Component com in allCollider){
			if(com.gameObject != obj){
				(com as Collider).enabled = false;
			} else {
				(com as Collider).enabled = true;
			}
		}
	}
}
