/*
 * Runs the end-of-race popup. It shows a win or lose panel, works out and stores the race rewards,
 * and plays the count-up animations. MRStart looks up every widget once, picks one win panel from
 * the level's place in its chapter and its mode, and subscribes to scene race events. When a race
 * reaches Ended, the handler opens the popup, and CheckWinOrLose awards currency and experience,
 * saves the profiles and calls win() or lose(). On a win, iTween value tweens call methods by name
 * on this object and chain the NPC or time counter into coins, coin transfer, crystals, crystal
 * transfer, monster experience and the XP transfer label that MRUpdate watches. The reward in
 * currency, the counter in _counter and the flags _skipCount, _inCount, _nextButtonEffect and
 * needlevelup are shared by these steps and by the buttons, which either finish every count at
 * once or leave, open a shop or restart the race.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;

using Object = UnityEngine.Object;

public class MRUIWinLose : MRUIPopBase
{
	#region public properties
	/// <summary>
	/// Spin particles for coins and crystals. When the inspector leaves one empty, MRStart loads
	/// its spin prefab, places it under the scene's parent and keeps the first ParticleSystem found
	/// in it. The crystal transfer coroutines play _goldParticle once the transfer label hides;
	/// WinEffectReset stops both.
	/// </summary>
	public ParticleSystem _coinParticle;
	public ParticleSystem _goldParticle;

	/// <summary>
	/// No code in this class assigns these. ScoreEffect and ScoreCountEffect play scoreParticle
	/// when the score count starts, and the crystal count methods play crystalsParticle, so both
	/// must come from the inspector before a win effect runs.
	/// </summary>
	public ParticleSystem coinsParticle;
    public ParticleSystem crystalsParticle;
	public ParticleSystem scoreParticle;

	/// <summary>
	/// MRStart overwrites these public fields with the children of the chosen win panel that have
	/// these names, and hides them at once. The transfer coroutines show one for 1.25 seconds with
	/// the awarded amount, then hide it again.
	/// </summary>
	public GameObject TransferCoins;
	public GameObject TransferCrystals;
	#endregion

	#region Private Proerties
	private Camera _camera;

    /// <summary>
    /// The panel used for a win, chosen in MRStart: the finish-rally panel on a chapter's last
    /// level, the fight panel in Normal mode, the time panel in TimeAttack, otherwise the common
    /// panel. Stars, score labels, bonus group, energy bar, exp bar and advertise items are all
    /// looked up under it, so changing the choice changes which widgets exist.
    /// </summary>
    private GameObject _winPanel;
    private GameObject _winCommonPanel;
    private GameObject _winFightPanel;
    private GameObject _winTimePanel;
    private GameObject _winBossPanel;
    private GameObject _losePanel;
    private GameObject _starScorePanel;

    /// <summary>
    /// Lives under the parent object, not under this popup. It is hidden at start and shown only
    /// after the last level of a chapter when a next chapter exists, with the player's star count
    /// for the chapter.
    /// </summary>
    private GameObject _finishRallyPanel;
    private GameObject _finishRallyNextBtn;

    /// <summary>
    /// Star count and star total for the chapter, filled from the x and y of the vector that
    /// GetStars returns.
    /// </summary>
    private UILabel _starAmountLabel;
    private UILabel _starTotalLabel;

    private UILabel _endlessPanelLevelLabel;

    /// <summary>
    /// Shown whenever this popup opens from a race end or a shop close, and hidden before any
    /// button leaves it.
    /// </summary>
    private MRUIHighScoreList _highScoreList;
	
	/// <summary>
	/// Two variants of the finishing creature. MRStart turns on exactly the one matching the
	/// language and turns off the other, together with its MRAnimationEffect child.
	/// </summary>
	private GameObject _winCreature;
	private GameObject _winCreature_CHN;

    /// <summary>
    /// Tip shown on the lose panel from the third loss in a row onward; _tipScale holds its scale
    /// tweens, which are replayed each time it appears.
    /// </summary>
    private GameObject _playerTip;
	// Graphic Assets
	private GameObject _commonPanel;
	private GameObject _overlay;
	/// <summary>
	/// Header totals for coins, crystals and tries. RefreshUserInfo writes them from the profile,
	/// and the transfer coroutines rewrite the coin and crystal totals when their animation ends.
	/// </summary>
	private UILabel _coinLabel;
	private UILabel _goldLabel;
	private UILabel _triesLabel;
	
	private UILabel _scoreLabel;

	/// <summary>
	/// Count-up labels of the win panel. MRStart searches for them among inactive children too, and
	/// every tween update writes its current value into them.
	/// </summary>
	private UILabel scoreLabel;

	private UILabel coinsLabel;
	private UILabel crystalsLabel;

    // Scorce
    private int curCoinsValue;
    private int curCrystalsValue;
    private int curScoreValue;

	// Monster Growing Var
	 GameObject _guiExpObj;
	 UITexture _playerProfile;
	 UILabel _levelLabel;
	 /// <summary>
	 /// The bar's fill is the x texture offset of _MainTex, set to current experience divided by
	 /// the experience needed at the current character level.
	 /// </summary>
	 Material _expMaterial;
	
	ParticleSystem _expGrowParticle;
	ParticleSystem _expGrowLevelParticle;

	/// <summary>
	/// Always three entries, Gui_Star1 to Gui_Star3, any of which may be null. An unearned star
	/// uses the grey sprite at alpha 0.863; an earned star turns gold and plays its child
	/// particles.
	/// </summary>
	GameObject[] guiStars;
	/// <summary>
	/// Linear map from bar fraction to the level particle's local x: x = A * v + B, with B the x of
	/// Pos_0 and A the distance to Pos_1. With Pos_0 at -100 and Pos_1 at 100, a fraction of 0.25
	/// puts the particle at -50.
	/// </summary>
	float _expGrowStartPos;
	float _expGrowEndPos;
	float _growFactorA;
	float _growFactorB;

	/// <summary>
	/// Daily bonus panel with three mutually exclusive icons (coin, crystal, chest);
	/// CheckDailyBonus shows at most one icon and writes its text.
	/// </summary>
	GameObject _dailyBonus;
	GameObject _dailyBonusCoin;
	UILabel _dailyCoinLabel;
	GameObject _dailyBonusCrystal;
	UILabel _dailyCrystalLabel;
	GameObject _dailyBonusChest;

	/// <summary>
	/// Perk panel with one icon for the double-coin item and one for the double-exp item;
	/// CheckBonusPerk shows each icon only when that item is equipped.
	/// </summary>
	GameObject _perkBonus;
	GameObject _perkBonus_00;
	GameObject _perkBonus_01;

	/// <summary>
	/// Local positions the two bonus panels had at start. The swap in CheckWinOrLose runs only when
	/// both differ from Vector3.zero, which is the value they keep when a panel was not found.
	/// </summary>
	private Vector3 _dailyBonusPos = Vector3.zero;
	private Vector3 _perkBonusPos = Vector3.zero;

	/// <summary>
	/// XP transfer label under the monster exp bar. TransferExpEffect activates it, and MRUpdate
	/// hides it once its Animator's first layer is 95% through, then opens the level-up UI or grows
	/// the character bar.
	/// </summary>
	GameObject _transferXpObj;
    UILabel _transferXpText;
    Animator _transferXpAnimator;
	
	/// <summary>
	/// Amount labels inside the transfer objects, set to the awarded coins or crystals just before
	/// the transfer animation plays.
	/// </summary>
	public UILabel TransfercoinsLabel;
	public UILabel TransfercrystalsLabel;
	Animation _transferCoinAnimation;
	Animation _transferCrystalAnimation;

	/// <summary>
	/// Scale tweens and text label of the player tip, found in MRStart while the tip is temporarily
	/// active.
	/// </summary>
	private TweenScale[] _tipScale;
	private UILabel _tipLabel;

    // Project share
    GameObject _spriteQQ;
    GameObject _spriteWX;

    bool _updateGameCenterScores = false;
    bool _updateFacebookScores = false;
    #endregion

    #region Energy Var
    /// <summary>
    /// Number of energy slots. MRStart adds one MRUIEnergyBarPFX per slot when the energy bar
    /// exists, and RefreshEnergy, StopEnergySpawn and UseEnergy index every slot up to this count.
    /// </summary>
    private const int ENERGYBARCOUNT = 10;

    GameObject _energyBarPFX;

    /// <summary>
    /// One entry per energy slot, in slot order; index 0 is the first slot to light and the last
    /// slot to be used.
    /// </summary>
    List<MRUIEnergyBarPFX> _energyPFXList = new List<MRUIEnergyBarPFX>();

    /// <summary>
    /// Set by StartEnergySpawn and cleared by StopEnergySpawn; RefreshEnergy returns at once while
    /// it is false.
    /// </summary>
    bool _isEnergySpawn = false;
    #endregion

    #region EXP
    /// <summary>
    /// Monster experience bar of the win panel; the exp label and the upgrade label are toggled so
    /// that only one shows.
    /// </summary>
    GameObject _expMonsterBar;
    GameObject _labelExp;
    GameObject _labelUpgrade;

    /// <summary>
    /// Total seconds for the monster exp fill, shared equally among the levels it spans: _expTime =
    /// 1.5 / (end level - start level + 1), so the same level gives 1.5 seconds and one level
    /// crossed gives 0.75 seconds per segment.
    /// </summary>
    private const float EXPTIME = 1.5f;

    /// <summary>
    /// Seconds for each score, coin or crystal count at normal speed; the fast counts use playTime
    /// / rate instead.
    /// </summary>
    private float playTime = 1.5f;

    UISlider _expSlider;

    UILabel _curExpText;
    UILabel _nextExpText;

    // for level up char
    int _startLevel;
    int _endLevel;

    /// <summary>
    /// Slider denominator for OnUpdateExpEffect: the EXP needed at the level currently being
    /// animated.
    /// </summary>
    float _limitExp;

    float _startExp;
    float _endExp;

    float _expTime;
    #endregion

    #region wincommon
    /// <summary>
    /// Header buy buttons. Their colliders are turned on by win() and by
    /// SetNeedlevelUpCondition(true), and turned off while a level-up is pending.
    /// </summary>
    GameObject _guiBuyCoinButton;
    GameObject _guiBuyCrystalButton;
    GameObject _guiBuyTiresButton;
    #endregion

    #region NPCCounter
    // New npc counter
    private const float NPCCOUNTTIME = 1.5f;

    /// <summary>
    /// Highest number of NPC icons looked up (NPC00 to NPC10); the lookup stops at the first
    /// missing name.
    /// </summary>
    private const int NpcInfoCount = 11;
    private const int NpcStarCount = 3;

    /// <summary>
    /// Bar fractions and timings of the new NPC counter: each star occupies about a third of the
    /// bar, and each third takes NpcEachCountTime seconds to fill.
    /// </summary>
    private const float NpcCountStarTime = 1.5f;
    private const float NpcEachCountTime = 0.5f;
    private const float NpcOneStarValue = 0.333f;
    private const float NpcTwoStarsValue = 0.666f;
    private const float NpcThreeStarsValue = 1f;

    //for npc counter
    GameObject _npcCounter;
    float _npcCountTime;
    int _curNpcStar;
    int _curNpcIndex;

    //for time attack
    GameObject _guiTimePoint;
    MeshRenderer _guiTimeCircle;
    UILabel _guitimelabel;
    ParticleSystem[] _timeStarEarnedParticles;

    /// <summary>
    /// Length of the time-point count, and _curTimeRate is the highest time threshold already
    /// celebrated, so each threshold plays its particles once.
    /// </summary>
    float _timeTime = NPCCOUNTTIME;
    float _curTimeRate;

    /// <summary>
    /// Countdown set to WINEFFECTTIME when an effect starts or is finished at once; MRUpdate lowers
    /// it each frame and stops it at zero.
    /// </summary>
    private float _winEffectTime;

    private MRScene _scene;
    private MRCounter _counter;

    //for win effect
    bool _curWin = false;
    private int _bonusLevel;

    /// <summary>
    /// Set by CheckLevelUp when the award lifts the character to the next level. While it is set,
    /// the next, retry, upgrade and gear presses open the exp-up UI instead of leaving, and no
    /// interstitial ad is shown.
    /// </summary>
    bool needlevelup = false;

    /// <summary>
    /// Optional tween of the finishing creature, replayed from its start in win().
    /// </summary>
    private TweenPosition FinsishAni;

    private const float WINEFFECTTIME = 1.6f;

    /// <summary>
    /// Cached in MRStart; holds the character level and experience and the per-monster profiles
    /// that the level-up checks change.
    /// </summary>
    private MRCharacterProfile _characterProfile;

    //UI user won coin and crystal to add
    private MRCurrency currency;

    //Speed of count
    private float _curSpeedRate = 4f;

    /// <summary>
    /// Button gates. A leave button acts when (_skipCount &amp;&amp; _nextButtonEffect) ||
    /// !_inCount; otherwise the press finishes all counts at once. In Normal mode counting sets
    /// _inCount true and _skipCount false, so the first press snaps the counts and clears _inCount,
    /// and the second press leaves.
    /// </summary>
    bool _skipCount = true;
    bool _inCount = true;

    bool _nextButtonEffect = true;

    /// <summary>
    /// Frame time summed by the count update callbacks; a counter ping plays each time it passes
    /// 0.08 seconds, after which it starts again from zero.
    /// </summary>
    private float _countSoundTime = 0f;

    /// <summary>
    /// Podium prefab for a chapter's last level. It is parked at (1000, 1000, 1000) until the win
    /// moves it to the origin, and MRReset parks it again.
    /// </summary>
    private GameObject monsterStand = null;
    #endregion

    #region Local var
    private LevelReward _levelReward;

    /// <summary>
    /// Set when the star coroutines finish; the next tap in MRUpdate speeds up the star particles
    /// once.
    /// </summary>
    bool _scoreCountFinish = false;

    /// <summary>
    /// Set on the first tap during ScoreEffect's count so that SkipCountEffect runs only once per
    /// count.
    /// </summary>
    bool _touchScreen = false;

    /// <summary>
    /// Allows at most one interstitial or advertise-item video for the life of this popup object.
    /// </summary>
    bool _isShowAd = false;
    #endregion

    #region Event Section
    /// <summary>
    /// Sum of best scores over every level profile and every mode index below MRMode.Idle, computed
    /// once in MRStart and reported by UpdateGameCenterScores.
    /// </summary>
    long _totalScore;

    private MRUICommonInGame ingame;

    /// <summary>
    /// The share button: Button_Social in the Chinese setup, Button_Facebook otherwise. MREnter
    /// hides it each time the popup opens.
    /// </summary>
    GameObject facebookButton;

    // New Npc count
    private GameObject _npcCountNewObj;
    /// <summary>
    /// New NPC counter: a slider with one star effect per third, and one background sprite per
    /// chapter, of which only the current chapter's is turned on.
    /// </summary>
    private UISlider _npcBarSlider;
    private List<NpcCountInfo> _npcCountInfos = new List<NpcCountInfo>();
    private List<NpcStarInfo> _npcStarInfos = new List<NpcStarInfo>();
    private List<NpcCountStarEffect> _npcCountStarEffects = new List<NpcCountStarEffect>();
    private List<UISprite> _npcBGSprites = new List<UISprite>();
    /// <summary>
    /// Slider target computed in NpcCounterEffect, kept so that the completion and the skip can
    /// both snap the bar and fire the stars for the same value.
    /// </summary>
    private float _npcCountEndValue;

    //for advertise
    GameObject _advertiseItemsObj;
    private List<MRUIAdvertiseItem> _advertiseItems = new List<MRUIAdvertiseItem>();
    private List<MRShopUIItem> _shopUIItems = new List<MRShopUIItem>();
    private List<MRShopUIItem> _showUiItems = new List<MRShopUIItem>();
    private List<MRShopUIItem> _selectUIItems = new List<MRShopUIItem>();
    /// <summary>
    /// Number of advertise slots; at most this many items are shown.
    /// </summary>
    private const int _adItemCount = 3;
    #endregion

    #region New api
    /// <summary>
    /// Does all lookups and wiring once. The finish-rally panel is found first because choosing the
    /// win panel can depend on it, and every later win-panel lookup goes through _winPanel. It ends
    /// by hiding every panel, so nothing is visible until a race end calls win() or lose().
    /// </summary>
    public override void MRStart()
    {
        // Finsih rally
        _finishRallyPanel = MRHelper.FindInChildren(transform.parent.gameObject, "FinishRallyPanel");
        _finishRallyNextBtn = MRHelper.FindInChildren(_finishRallyPanel, "ButtonNextRace");

        _starAmountLabel = MRHelper.FindInChildren(_finishRallyPanel, "Label_StarAmount").GetComponent<UILabel>();
        _starTotalLabel = MRHelper.FindInChildren(_finishRallyPanel, "Label_StarTotal").GetComponent<UILabel>();
        // The finish-rally panel's next button leads to the same handler as the win panel's next
        // button.
        UIEventListener.Get(_finishRallyNextBtn).onPress = this.onNextButtonPress;
        MRHelper.MRHideController(_finishRallyPanel);

		_scene = MRScene.Instance;
		UIManager _UIManager = _scene.SceneGUI.uiManager;
		_camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
		
		ingame = _UIManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
		
		// Reward tables of this level, found by indexing the chapter's level collection with Rank;
		// OnUpdateTimeEffect reads its time thresholds.
		_levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(_scene.CurrentLevel.ParentChapter.Id)[_scene.CurrentLevel.Rank].Reward;

		#region SetPanel
		_winCommonPanel = MRHelper.FindInChildren(gameObject, "Winpanel_Common");
    	_winFightPanel = MRHelper.FindInChildren(gameObject, "Winpanel");
    	_winTimePanel = MRHelper.FindInChildren(gameObject, "Winpanel_Time");
    	_winBossPanel = MRHelper.FindInChildren(gameObject, "Winpanel_Boss");

        // Rank equal to the chapter's level count marks the chapter's last level, which uses the
        // finish-rally panel as its win panel. The same test decides below whether the podium is
        // loaded and whether advertise items are built.
        if (Global.selectedLevel.Rank == Global.selectedLevel.ParentChapter.Levels.Count)
        {
            _winPanel = _finishRallyPanel;
        }
        else if (_scene.CurrentLevel.Mode == MRMode.Normal)
        {
            _winPanel = _winFightPanel;
        }
        else if(_scene.CurrentLevel.Mode == MRMode.TimeAttack)
        {
            _winPanel = _winTimePanel;
        }
        else
        {
            _winPanel = _winCommonPanel;
        }

        // Either creature may be missing from the chosen panel, hence the null checks; when
        // present, its animation component, that component's object and the creature itself are
        // switched together.
        _winCreature = MRHelper.FindInChildren(_winPanel, "finishAnimal");
		_winCreature_CHN = MRHelper.FindInChildren(_winPanel, "finishAnimal_CHN");
		
		if (Global.language == LanguageENUM.CHINESE)
		{
			if(_winCreature != null)
			{
				_winCreature.GetComponentInChildren<MRAnimationEffect>().enabled = false;
                _winCreature.GetComponentInChildren<MRAnimationEffect>().gameObject.SetActive(false);
				_winCreature.SetActive(false);
			}
			if(_winCreature_CHN != null)
			{
				_winCreature_CHN.GetComponentInChildren<MRAnimationEffect>().enabled = true;
                _winCreature_CHN.GetComponentInChildren<MRAnimationEffect>().gameObject.SetActive(true);
				_winCreature_CHN.SetActive(true);
			}
		}
		else
		{
			if(_winCreature != null)
			{
				_winCreature.GetComponentInChildren<MRAnimationEffect>().enabled = true;
                _winCreature.GetComponentInChildren<MRAnimationEffect>().gameObject.SetActive(true);
				_winCreature.SetActive(true);
			}
			if(_winCreature_CHN != null)
			{
				_winCreature_CHN.GetComponentInChildren<MRAnimationEffect>().enabled = false;
                _winCreature_CHN.GetComponentInChildren<MRAnimationEffect>().gameObject.SetActive(false);
				_winCreature_CHN.SetActive(false);
			}
		}

        // The high-score list sits beside this popup under the same parent, not inside it.
        _highScoreList = MRHelper.FindInChildren(transform.parent.gameObject, "HighScoreListPanel").GetComponent<MRUIHighScoreList>();

		// These lookups replace whatever the inspector assigned, so the transfer objects always
		// belong to the chosen win panel.
		TransferCoins = MRHelper.FindInChildren(_winPanel, "TransferCoins");
        if (TransferCoins != null)
        {
            TransfercoinsLabel = TransferCoins.GetComponentInChildren<UILabel>();
            TransferCoins.SetActive(false);
        }

        TransferCrystals = MRHelper.FindInChildren(_winPanel, "TransferCrystals");
        if(TransferCrystals != null)
		{
			TransfercrystalsLabel = TransferCrystals.GetComponentInChildren<UILabel>();
			TransferCrystals.SetActive(false);
		}
		
		_losePanel = MRHelper.FindInChildren(gameObject, "LosePanel");

		// Label used only for the Special mode result, which sets its text from a language id; a
		// Normal win hides it.
		_endlessPanelLevelLabel = MRHelper.FindInChildren(_winPanel, "Label_LevelCleared").GetComponent<UILabel>();
		_overlay = MRHelper.FindInChildren(gameObject, "Overlay_BackGround_Fade");

		_starScorePanel = MRHelper.FindInChildren(_uiManager.gameObject, "starScorePanel");

		// The English event-cleared label is always hidden when the panel has one.
		GameObject tempObj = MRHelper.FindInChildren(_winPanel, "Label_EventCleared_ENG");
        if(tempObj != null)
        {
            tempObj.SetActive(false);
        }

        // Found including inactive objects and switched on so its tweens and label can be
        // collected; the tip is hidden again below unless a help monster is in use.
        _playerTip = MRHelper.FindInChildren(gameObject, "PlayerTip", true);
        _playerTip.SetActive(true);
        _tipScale = _playerTip.GetComponentsInChildren<TweenScale>();
        _tipLabel = _playerTip.GetComponentInChildren<UILabel>();
		
		#endregion
		
		_commonPanel = MRHelper.FindInChildren(gameObject, "CommonPanel");
		_guiBuyCoinButton = MRHelper.FindInChildren(_commonPanel, "gui_BuyCoin");
		_guiBuyCrystalButton = MRHelper.FindInChildren(_commonPanel, "gui_BuyCrystal");
		_guiBuyTiresButton = MRHelper.FindInChildren(_commonPanel, "gui_BuyTries");
		// Each buy button hides this popup and opens its shop after installing a close handler
		// that reopens this popup.
		UIEventListener.Get(_guiBuyCoinButton).onPress = this.OnBuyCoinButtonPress;
		UIEventListener.Get(_guiBuyCrystalButton).onPress = this.OnBuyCrystalButtonPress;
		UIEventListener.Get(_guiBuyTiresButton).onPress = this.OnBuyTiresButtonPress;

        // init perk and daily bonus group
        GameObject bonusGroup = MRHelper.FindInChildren(_winPanel, "Bonus");
        if ( bonusGroup != null )
        {
            _perkBonus = MRHelper.FindInChildren(bonusGroup, "BonusPerks_BG");
            if (_perkBonus != null)
            {
                _perkBonus_00 = MRHelper.FindInChildren(_perkBonus, "Perk_00");
                _perkBonus_01 = MRHelper.FindInChildren(_perkBonus, "Perk_01");

                _perkBonusPos = _perkBonus.transform.localPosition;
            }

            _dailyBonus = MRHelper.FindInChildren(bonusGroup, "DailyBonus_BG");
            if(_dailyBonus != null)
            {
			    // Icons and labels are searched among inactive children because the daily bonus
			    // panel starts hidden.
			    _dailyBonusCoin = MRHelper.FindInChildren(_dailyBonus, "Sprite_Coin", true);
                _dailyCoinLabel = MRHelper.FindInChildren(_dailyBonusCoin, "Label_DailyCoinBonus", true).GetComponent<UILabel>();
			
			    _dailyBonusCrystal = MRHelper.FindInChildren(_dailyBonus, "Sprite_Crystal", true);
                _dailyCrystalLabel = MRHelper.FindInChildren(_dailyBonusCrystal, "Label_DailyCrystalBonus", true).GetComponent<UILabel>();
			
			    _dailyBonusChest = MRHelper.FindInChildren(_dailyBonus, "Sprite_LuckyChest", true);

                _dailyBonusPos = _dailyBonus.transform.localPosition;
            }
        }

        _coinLabel = MRHelper.FindInChildren(_commonPanel, "Label_Coin").GetComponent<UILabel>();
        _goldLabel = MRHelper.FindInChildren(_commonPanel, "Label_Gold").GetComponent<UILabel>();

        _triesLabel = MRHelper.FindInChildren(_commonPanel, "Label_Tries").GetComponent<UILabel>();
		
		// including ic, ig, et, xp
        _guiExpObj = MRHelper.FindInChildren(gameObject, "gui_Exp");
		
		// The glow particle is optional. The level particle also defines the two end points that
		// _growFactorA and _growFactorB are built from, so without it the bar growth moves no
		// particle.
		GameObject expGrowParticleObj = MRHelper.FindInChildren(_guiExpObj, "PFX_EnergyBar_Glow");
		if(expGrowParticleObj != null)
		{
			_expGrowParticle = expGrowParticleObj.GetComponent<ParticleSystem>();
		}
		
		GameObject expGrowLevelParticleObj = MRHelper.FindInChildren(_guiExpObj, "PFX_BarLevel");
		if(expGrowLevelParticleObj != null)
		{
			_expGrowLevelParticle = expGrowLevelParticleObj.GetComponent<ParticleSystem>();
			_expGrowStartPos = MRHelper.FindInChildren(_guiExpObj, "Pos_0").transform.localPosition.x;
			_expGrowEndPos = MRHelper.FindInChildren(_guiExpObj, "Pos_1").transform.localPosition.x;
			_growFactorB = _expGrowStartPos;
			_growFactorA = _expGrowEndPos - _growFactorB;
		}

		_levelLabel = MRHelper.FindInChildren(gameObject, "Label_CharacterLevel").GetComponent<UILabel>();
        // Reading Renderer.material gives this renderer its own copy of the material, so changing
        // the texture offset leaves other renderers sharing the original untouched.
        _expMaterial = MRHelper.FindInChildren(gameObject, "gui_XpBar").GetComponent<Renderer>().material;

		_playerProfile = MRHelper.FindInChildren(gameObject, "Sprite_PlayerProfile").GetComponent<UITexture>();

        // When the first Load returns null, the load is tried once more before instantiating. The
        // copy is placed under the scene's parent rather than under this popup.
        if (_coinParticle == null)
        {
			GameObject slotGo = Singleton<MRAssetManager>.Instance.Load("GO_PFX_CoinSpin") as GameObject;

            if (slotGo == null)
            {
                // try to load again
                slotGo = Singleton<MRAssetManager>.Instance.Load("GO_PFX_CoinSpin") as GameObject;
            }

            GameObject obj = Object.Instantiate(slotGo) as GameObject;
            obj.transform.parent = _scene.transform.parent;
			_coinParticle = obj.GetComponentInChildren<ParticleSystem>();
        }

        if (_goldParticle == null)
        {
			GameObject slotGo = Singleton<MRAssetManager>.Instance.Load("GO_PFX_CrystalsSpin") as GameObject;
			
			if (slotGo == null)
            {
                // try to load again
				slotGo = Singleton<MRAssetManager>.Instance.Load("GO_PFX_CrystalsSpin") as GameObject;
            }

			GameObject obj = Object.Instantiate(slotGo) as GameObject;
            obj.transform.parent = _scene.transform.parent;
			_goldParticle = obj.GetComponentInChildren<ParticleSystem>();
        }

        // The transfer animations have playAutomatically turned off, so they run only when a
        // transfer coroutine calls Play.
        GameObject scoreObj = MRHelper.FindInChildren(_winPanel, "Label_Score");
        GameObject coinObj = MRHelper.FindInChildren(_winPanel, "Label_Coins");
        if (coinObj != null)
        {
            _transferCoinAnimation = MRHelper.FindInChildren(coinObj, "TransferCoins", true).GetComponent<Animation>();

            _transferCoinAnimation.playAutomatically = false;
        }
		GameObject crystalObj = MRHelper.FindInChildren(_winPanel, "Label_Crystal");
		if (crystalObj != null)
		{
			_transferCrystalAnimation = MRHelper.FindInChildren(crystalObj, "TransferCrystals", true).GetComponent<Animation>();
			_transferCrystalAnimation.playAutomatically = false;
		}

        // The finish-rally panel is hidden by now: its labels are found among hidden objects too.
        if (scoreObj != null)
        {
            scoreLabel = scoreObj.GetComponentInChildren<UILabel>(true);
        }
        if (coinObj != null)
        {
            coinsLabel = coinObj.GetComponentInChildren<UILabel>(true);
        }
        if (crystalObj != null)
        {
            crystalsLabel = crystalObj.GetComponentInChildren<UILabel>(true);
        }

        // Cleared here so a new popup starts without a pending level-up; CheckLevelUp sets it
        // again when needed.
        needlevelup = false;

        // Each star starts grey at alpha 0.863; the win count turns earned stars gold.
        guiStars = new GameObject[3] { MRHelper.FindInChildren(_winPanel, "Gui_Star1"),
                                MRHelper.FindInChildren(_winPanel, "Gui_Star2"),
                                MRHelper.FindInChildren(_winPanel, "Gui_Star3")};
        if(guiStars != null)
        {
           foreach(GameObject obj in guiStars)
           {
               if (obj != null)
               {
                   obj.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.863f);
                   obj.GetComponent<UISprite>().spriteName = "Star_Grey_WinPanel";
               }
           }
        }

        #region Energy
        // One slot entry per index 0 to 9, read from children named EnergyOn_00 to EnergyOn_09 and
        // EnergyOff_00 to EnergyOff_09, each with spawn, loop and use or gain particle groups.
        _energyBarPFX = MRHelper.FindInChildren(_winPanel, "EnergyBar_PFX");
        if(_energyBarPFX != null)
        {
            for( int i = 0; i < ENERGYBARCOUNT; ++i)
            {
                MRUIEnergyBarPFX _ebPFX = new MRUIEnergyBarPFX();

                if ( i < ENERGYBARCOUNT )
                {
                    _ebPFX.EnergyOnSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + 0.ToString() + i.ToString()), "EnergySpawnOn").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOnLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + 0.ToString() + i.ToString()), "EnergyLoopOn").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOnUse = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + 0.ToString() + i.ToString()), "EnergyUse").GetComponentsInChildren<ParticleSystem>();

                    _ebPFX.EnergyOffSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + 0.ToString() + i.ToString()), "EnergySpawnOff").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOffLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + 0.ToString() + i.ToString()), "EnergyLoopOff").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOffGain = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + 0.ToString() + i.ToString()), "EnergyGain").GetComponentsInChildren<ParticleSystem>();
                }
                else
                {
                    _ebPFX.EnergyOnSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergySpawnOn").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOnLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergyLoopOn").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOnUse = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergyUse").GetComponentsInChildren<ParticleSystem>();

                    _ebPFX.EnergyOffSpawn = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergySpawnOff").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOffLoop = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergyLoopOff").GetComponentsInChildren<ParticleSystem>();
                    _ebPFX.EnergyOffGain = MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergyGain").GetComponentsInChildren<ParticleSystem>();
                }

                _energyPFXList.Add(_ebPFX);
            }
        }
        #endregion
		
		#region exp
		// The exp and upgrade labels are found among inactive children because at most one of them
		// is visible.
		_expMonsterBar = MRHelper.FindInChildren(_winPanel, "ExpMonsterBar");
		if(_expMonsterBar != null)
		{
			_labelExp = MRHelper.FindInChildren(_expMonsterBar, "Label_Exp", true);
			_labelUpgrade = MRHelper.FindInChildren(_expMonsterBar, "Label_Upgrade", true);
			_expSlider = _expMonsterBar.GetComponent<UISlider>();
			_curExpText = MRHelper.FindInChildren(_expMonsterBar, "Label_ExpAmount").GetComponent<UILabel>();
			_nextExpText = MRHelper.FindInChildren(_expMonsterBar, "Label_ExpNextLvl").GetComponent<UILabel>();

            // The Animator of this label decides in MRUpdate when the transfer has finished.
            _transferXpObj = MRHelper.FindInChildren(_expMonsterBar, "Label_TransferXP", true);

            if (_transferXpObj != null)
            {
                _transferXpText = _transferXpObj.GetComponent<UILabel>();
                _transferXpAnimator = _transferXpObj.GetComponent<Animator>();
            }
		}
		#endregion

		#region New Npc Counter
         // new npc counter
         _npcCounter = MRHelper.FindInChildren(_winFightPanel, "NPC_Counter");
         if (_npcCounter != null)
         {
            for (int i = 0; i < NpcInfoCount; i++)
            {
                GameObject npcObj = null;
                if (i < 10)
                {
                    npcObj = MRHelper.FindInChildren(_npcCounter, "NPC0" + i.ToString(), true);
                }
                else
                {
                    npcObj = MRHelper.FindInChildren(_npcCounter, "NPC" + i.ToString(), true);
                }

                if (npcObj != null)
                {
                    NpcCountInfo npcInfo = new NpcCountInfo();
                    npcInfo.NpcObj = npcObj;
                    npcInfo.NpcSprite = npcObj.GetComponent<UISprite>();
                    npcInfo.NpcSprite.spriteName = _scene.CurrentLevel.ParentChapter.MonsterTag ;
                    npcInfo.NpcTween = npcObj.GetComponent<TweenScale>();
                    npcInfo.NpcParticles = npcObj.GetComponentsInChildren<ParticleSystem>();
                    _npcCountInfos.Add(npcInfo);
                }
                else
                {
                    break;
                }
            }

             // init star
             for (int i = 1; i <= NpcStarCount; i++)
             {
                 GameObject starObj = null;
                 starObj = MRHelper.FindInChildren(_npcCounter, "Star" + i.ToString(), true);
                 if(starObj != null)
                 {
                     NpcStarInfo starInfo = new NpcStarInfo();
                     starInfo.StarObj = starObj;
                     starInfo.StarObj.SetActive(true);
                     starInfo.StarScale = starObj.GetComponentInChildren<TweenScale>();
                     _npcStarInfos.Add(starInfo);
                 }
                 else
                 {
                     break;
                 }
             }
         }

         // The new counter is looked up under the whole popup rather than a single panel.
         InitNewNpcCountEffect();

         #endregion

         #region Init Time Attack
         // Time-attack widgets are always looked up under the time panel, whatever the level mode.
         _guiTimePoint = MRHelper.FindInChildren(_winTimePanel, "Gui_Timepoint");
         _guiTimeCircle = MRHelper.FindInChildren(_guiTimePoint, "gui_TimeCircle").GetComponent<MeshRenderer>();
         _guitimelabel = MRHelper.FindInChildren(_guiTimePoint, "Label_ScoreBonus").GetComponent<UILabel>();
         _timeStarEarnedParticles = MRHelper.FindInChildren(_guiTimePoint, "PFX_StarEarned").GetComponentsInChildren<ParticleSystem>();

         #endregion

         #region Init FinsishAnimation
         GameObject finishAni = MRHelper.FindInChildren(_winPanel, "A_Npc_FinishRace_Creature_GUI");
        if(finishAni != null)
            FinsishAni = finishAni.GetComponent<TweenPosition>();

        _characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        #endregion

        #region Init NextButton
        // The next and retry buttons are wired here and again by SetButton for the panel that is
        // shown, so a press reaches the same handlers either way.
        GameObject btn = MRHelper.FindInChildren(gameObject, "ButtonNextRace");
        GameObject losebtn = MRHelper.FindInChildren(_losePanel, "ButtonAgain");
        facebookButton = MRHelper.FindInChildren(_winPanel, "Button_Facebook");
        if (Global.language == LanguageENUM.CHINESE)
        {
            facebookButton = MRHelper.FindInChildren(_winPanel, "Button_Social");
        }

        if (btn != null)
            UIEventListener.Get(btn).onPress = this.onNextButtonPress;
        if (losebtn != null)
            UIEventListener.Get(losebtn).onPress = this.onReplayButtonPress;
        if (facebookButton != null)
        {
            UIEventListener.Get(facebookButton).onPress = this.onFacebookButtonPress;
            if (Global.language == LanguageENUM.CHINESE)
            {
                _spriteQQ = MRHelper.FindInChildren(facebookButton, "Sprite_QQ", true);
                _spriteWX = MRHelper.FindInChildren(facebookButton, "Sprite_Wechat", true);
                if (_spriteQQ != null)
                {
                    _spriteQQ.SetActive(false);
                }

                if (_spriteWX != null)
                {
                    _spriteWX.SetActive(false);
                }
            }
        }
        #endregion

            
        // Advertise items are built only when this is not the chapter's last level; on the last
        // level _advertiseItemsObj stays null and CheckShowAdvertise returns early.
        if (Global.selectedLevel.Rank != Global.selectedLevel.ParentChapter.Levels.Count)
        {
            InitAdvertiseItems();
        }


        // Every panel starts hidden; win() or lose() shows exactly one of the win and lose panels.
        MRHelper.MRHideController(_winPanel);
        MRHelper.MRHideController(_winCommonPanel);
        MRHelper.MRHideController(_winFightPanel);
        MRHelper.MRHideController(_winTimePanel);
        MRHelper.MRHideController(_winBossPanel);
        MRHelper.MRHideController(_losePanel);

        if (Global.UseHelpMonster)
        {
        }
        else
        {
            MRHelper.MRHideController(_playerTip);
        }

        // This subscription is the entry point: the handler runs CheckWinOrLose when the scene's
        // race state becomes Ended.
        MRScene.Instance.RaceEventHandler += this.HandleMRSceneInstanceRaceEventHandler;

        // The podium is loaded only for a chapter's last level and parked far off until the win
        // moves it to the origin.
        if (Global.selectedLevel.Rank == Global.selectedLevel.ParentChapter.Levels.Count)
        {
            GameObject monsterPoleObj = Singleton<MRAssetManager>.Instance.Load("RallyComplete") as GameObject;
            
            monsterStand = GameObject.Instantiate(monsterPoleObj) as GameObject;
            monsterStand.transform.localPosition = new Vector3(1000, 1000, 1000);
        }

        // The loop skips any mode index at or beyond a profile's bestScores length, so shorter
        // score arrays add only what they hold. Two profiles with best scores 100 and 250 in mode
        // 0 give a total of 350.
        _totalScore = 0;
        foreach(MRLevelProfile profile in Singleton<MRData>.Instance.UserProfile.LevelProfiles)
        {
            for (int i = 0; i < (int)MRMode.Idle; i++)
            {
                if(profile.bestScores.Length > i)
                {
                    _totalScore += profile.bestScores[i].score;
                }
            }
        }

        base.MRStart();
    }

    /// <summary>
    /// The share button is hidden every time the popup is entered.
    /// </summary>
    public override void MREnter()
    {
        base.MREnter();

        ShowShareIcon();
    }

    /// <summary>
    /// Hides the share button.
    /// </summary>
    void ShowShareIcon()
    {
        if (facebookButton != null)
        {
            facebookButton.SetActive(false);
        }
    }

    public override void MRUpdate()
    {
        #region Stop Counter
        // After a star count has finished, the first click or touch raises all star particle
        // playback to _curSpeedRate, and clearing the flag keeps this to one time.
        if (_scoreCountFinish)
        {
             if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
             {
                 _scoreCountFinish = false;

                 for (int i = 0; i < guiStars.Length; i++)
                 {
                     if (guiStars[i] != null)
                     {
                         ParticleSystem[] particle = guiStars[i].GetComponentsInChildren<ParticleSystem>();
                         foreach (ParticleSystem per in particle)
                         {
                             per.playbackSpeed = _curSpeedRate;
                         }
                     }
                 }
             }
         }

        // Clamped to zero so it never stays negative.
        if(_winEffectTime > 0)
        {
            _winEffectTime -= Time.deltaTime;
            if(_winEffectTime < 0)
            {
                _winEffectTime = 0;
            }
        }

        // Runs only while the XP transfer label is active. Once its first-layer state is at least
        // 95% through, the label is hidden; a pending level-up then turns off the buy buttons and
        // opens the exp-up UI, and otherwise the character bar grows toward its new fraction.
        if (_transferXpObj != null && _transferXpObj.activeSelf)
        {
            if (_transferXpAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
            {
                _transferXpObj.SetActive(false);
                if(needlevelup)
                {
                    needlevelup = false;
                    SetNeedlevelUpCondition(false);
                    _uiManager.openTopUI(MRUIType.UIExpUp, 0f);
                }
                else
                {
                    GrowExpEffect();
                }
            }
        }
        #endregion

        base.MRUpdate();
    }

    #endregion

    #region Event Callback
    /// <summary>
    /// Reacts only to the Ended state. The first tutorial level gets no popup, tutorial cutscenes
    /// only bank the collected currency, and every other level opens this popup and runs the full
    /// result check.
    /// </summary>
    void HandleMRSceneInstanceRaceEventHandler (object sender, MREventArgs evt)
	{
		MRRaceStateEventArgs e = evt as MRRaceStateEventArgs;
		
		if(e.currentState == MRRaceState.Ended)
		{
			LevelInfo level = _scene.CurrentLevel;
            // First tutorial level: marks it complete and awards the counter's gold and crystals
            // as they are, with no star bonus or scaling. The tutorial moves from EnterLevel1 to
            // EnterLevel2 only when it is at EnterLevel1, and user data is then synced.
            if (level.Mode == MRMode.Normal && level.RaceType == MRGamePlayType.Tutorial && level.Rank == 1)
            {
                Singleton<MRData>.Instance.UserProfile.SetLevelComplete(level, true);
                //Add user award gold and crystal
                currency = new MRCurrency();
                _counter = _scene.Counter;

                currency.gold += _counter.Gold;
                currency.crystal += _counter.Crystals;
                Singleton<MRData>.Instance.UserProfile.AwardCurrency(currency, EventName.getinlevel);

                if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.EnterLevel1)
                {
                    Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress = MRTutorialProgress.EnterLevel2;
                    Singleton<NetRequestManager>.Instance.UpdateUserData();
                }

                Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();

                Singleton<MRData>.Instance.UserProfile.saveTutorialProfileToStorage();
            }
            else if (level.Mode != MRMode.TutorialCutscene)
			{
                // The popup opens before CheckWinOrLose so that the panels which win() or lose()
                // show are inside an opened popup.
                _uiManager.openPopUI(MRUIType.UIWinLose, 0);

                _highScoreList.ShowHighScore();

                CheckWinOrLose();

                // _curWin is set inside CheckWinOrLose, so this test sees this race's result; a
                // win at rank 2 while the tutorial is at UsePerk moves it on to Upgrade.
                if (_curWin)
                {
                    if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.UsePerk && level.Rank == 2)
                    {
                        Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress = MRTutorialProgress.Upgrade;
                        Singleton<MRData>.Instance.UserProfile.saveTutorialProfileToStorage();
                        Singleton<NetRequestManager>.Instance.UpdateUserData();
                    }
                }
            }
			else if (level.Mode == MRMode.TutorialCutscene)
			{
                // Cutscenes award the raw counter currency without opening the popup.
                currency = new MRCurrency();
                _counter = _scene.Counter;

                currency.gold += _counter.Gold;
                currency.crystal += _counter.Crystals;
                Singleton<MRData>.Instance.UserProfile.AwardCurrency(currency, EventName.getinlevel);
			}
		}
		else if(e.currentState == MRRaceState.Ending)
		{
		}
	}

    public void OpenWinLose()
    {
		_uiManager.openPopUI(MRUIType.UIWinLose, 0.0f);
	}

	#endregion

    #region Win and Lose
    /// <summary>
    /// Decides the outcome, computes and stores every reward, and then shows the win or lose panel.
    /// The three branches are the Special mode (always treated as a win), the normal win test, and
    /// the lose path; the profile saves at the end run for all three.
    /// </summary>
    private void CheckWinOrLose()
	{
        // Time scale is forced back to 1 because the count tweens and WaitForSeconds run on scaled
        // time.
        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }
		_counter = _scene.Counter;
		
		MRUserProfile userProfile = Singleton<MRData>.Instance.UserProfile;
		MRLevelProfile curProfile = _scene.LevelProfile;

        _scene.ResetRelayBatonMonsters();

        // The header totals are filled before the award, so they show the old values until the
        // transfer coroutines rewrite them after the award.
        RefreshUserInfo();
		
		if(userProfile != null && curProfile != null)
		{
			LevelInfo level = _scene.CurrentLevel;

			LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(level.ParentChapter.Id)[level.Rank].Reward;
			
			MRRunnerController runCtrl = _scene.GetMainRunnerController();

            #region Hide panels
            ingame.gameObject.SetActive(false);
            _scene.SceneGUI.ScoreGoldPanel.SetActive(false);
			// The play count rises for wins and losses alike.
			curProfile.playCount++;
			// Stars are checked before any branch reads StarsEarned.
			_counter.CheckStars();
			
			// These stay at zero for the Special mode; only the normal win fills them from the
			// reward tables.
			int bonusCoins = 0;
			int bonusCrystal = 0;
			
			// The best time keeps the smaller of the stored time and this run's reach time.
			float bonustime = runCtrl.ReachTime;
			if(bonustime < curProfile.bestTime)
			{
				curProfile.bestTime = bonustime;
			}
			
			_winEffectTime = 0;
			#endregion
			
			#region SpecialLevel
            // Special mode counts as a win without the HP or star test. Gold is round((counter
            // gold + 0) * (1 + EquipCoinPercent)): 120 gold with 0.25 gives 150. Crystals are not
            // scaled.
            if (Global.selectedLevel.Mode == MRMode.Special)
            {    
                _counter.SaveWinData();
                
                currency = new MRCurrency();
                currency.gold += Mathf.RoundToInt((_counter.Gold + bonusCoins) * (1f + runCtrl.Runner.Equipment.GetEquipInfo().EquipCoinPercent));
                currency.crystal += _counter.Crystals + bonusCrystal;

                bool scoreRefresh = curProfile.bestScores[(int)(Global.selectedLevel.Mode)].score < _counter.Score; // NOTE : fix index issue from 2-50s scene
                curProfile.EarnScore(_counter.Score);

                //score star
                curProfile.EarnStars(_counter.StarsEarned);

                MRGlobalUserData globalData = userProfile.GlobalUserData;
                globalData.finishedRaceTimes++;
                globalData.speedupTimesGlobal += runCtrl.SpeedUpTimes;
                globalData.unHurtRaceTimes = globalData.unHurtRaceTimes + (runCtrl.IsHurted ? 0 : 1);
                
                // Experience is (RoundLevel - 1) * (exp[0] + round(exp[0] * EquipExpPercent)):
                // with RoundLevel 4, exp[0] 100 and 10%, that is 3 * 110 = 330.
                CheckLevelUp((_scene.SpecialData.RoundLevel - 1) * (Global.selectedLevel.Reward.exp[0] + Mathf.RoundToInt( Global.selectedLevel.Reward.exp[0] * runCtrl.Runner.Equipment.GetEquipInfo().EquipExpPercent )));
 			
				// Effects start before the award below. The coin and crystal transfers read the
				// profile totals only after their count tweens end, by which time the award has
				// been made.
				PlayWinEffectInOrder();
                userProfile.saveGlobalDataToStorage(globalData);
                
				userProfile.AwardCurrency(currency, EventName.getinlevel);
				
				win();
			
				// The labels are zeroed right after the tweens start; the first tween update
				// writes over them.
				if (scoreLabel != null)
				{
					scoreLabel.text = 0.ToString();
				}
				coinsLabel.text = 0.ToString();
				crystalsLabel.text = 0.ToString();
				
				//Gui_Star
				foreach(GameObject star in guiStars)
				{
					if (star != null)
                    {
					    star.SetActive(false);
                    }
				}
				
				_endlessPanelLevelLabel.gameObject.SetActive(true);
                // The label text is the language entry whose id is the scene's SpecialNpcLevel
                // plus 267.
                SetLanguageText(_endlessPanelLevelLabel, _scene.SpecialNpcLevel + 267);
				
                // The score is posted only when the profile's MrID is not 0 and this score beat
                // the previous best. This branch posts the counter's score, while the normal win
                // posts the stored best.
                if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
                {
                    if (scoreRefresh)
                    {
                        UpdateScoreInfo info = new UpdateScoreInfo();
                        info.score = _counter.Score;
                        info.key = curProfile.key;
                        info.time = MRGameUtility.GetUTCTime();
                        info.type = (int)Global.selectedLevel.Mode;
                        info.userid = Singleton<MRData>.Instance.UserProfile.UserID;
                        NetRequestManager.Instance.MarkScore(info);
                    }
                }

				userProfile.saveSingleLevelProfilesToStorage(curProfile);
				
                _updateGameCenterScores = true;
            }
			#endregion
			#region Normal Level
			else if( ( _scene.GetMainRunnerController().HP > 0 && _counter.StarsEarned > 0 && _scene.CheckIsNormalMode() ) 
				|| ( _counter.CheckExtraModeCondition() )
                || ( ingame.IsCheat )
			    )
			{
				// Stays false while rewards are computed and becomes true once the effects have
				// started.
				_curWin = false;
				_counter.SaveWinData();
				
				// Compared before EarnScore, so it is measured against the previous best.
				bool scoreRefresh = curProfile.bestScores[(int)(Global.selectedLevel.Mode)].score < _counter.Score; // NOTE : fix index issue from 2-50s scene
			
				curProfile.EarnScore(_counter.Score);
				curProfile.EarnStars(_counter.StarsEarned);
				
                // Bonuses index the reward tables by stars - 1. With 2 stars, coins[1] = 200 and a
                // mode coin rate of 1.5, bonusCoins is 300; crystals[1] is taken as is.
                if (_counter.StarsEarned > 0)
                {
                    bonusCoins = (int)(reward.coins[_counter.StarsEarned - 1] * reward.modeCoinRate[(int)_scene.CurrentLevel.Mode]);
                    bonusCrystal = reward.crystals[_counter.StarsEarned - 1];
                }

                // The first result with three stars in a mode sets that mode's finish flag; later
                // three-star results leave it unchanged.
                if (_scene.CurrentLevel.Mode == MRMode.Normal && _counter.StarsEarned > 2 && curProfile.isRallyFinish == false)
                {
                    curProfile.isRallyFinish = true;
                }
                else if (_scene.CurrentLevel.Mode == MRMode.TimeAttack && _counter.StarsEarned > 2 && curProfile.isTimeFinish == false)
                {
                    curProfile.isTimeFinish = true;
                }
                else if (_scene.CurrentLevel.Mode == MRMode.Challenge && _counter.StarsEarned > 2 && curProfile.isChallengeFinish == false)
                {
                    curProfile.isChallengeFinish = true;
                }

                // The double-life item is used only when equipped and when the runner has no relay
                // baton pending.
                if (userProfile.CheckEquippedItem(MRDefine.DOUBLELife) && !_scene.GetMainRunnerController().NeedRelayBaton)
                {
                    userProfile.UseEquippedItem(MRDefine.DOUBLELife);
                }

                #region TotalNpc Count
				// init the count time
                if (_npcCounter != null && _npcCounter.activeSelf)
                {
                    // The older counter restarts at stage 0, and its step time shrinks as stars
                    // rise (see NPCCOUNTTIME).
                    _curNpcStar = 0;
                    _npcCountTime = NPCCOUNTTIME / ((_counter.StarsEarned + 1) >= 3 ? 3 : (_counter.StarsEarned + 1));
                }
				#endregion
				
				#region DailyBonus
				MRDailyBonusProfile dailyBonus = userProfile.DailyBonusProfile;
				
				// The bonus table entry is chosen by the stored day modulo 7, so day 9 reads entry
				// 2.
				BonusInfo curBonusInfo = BonusInfoMgr.GetInstance().getInfoById(dailyBonus.day % 7);
				
				float coinScale = 1f;
				int crystalBonus = 0;
				
				// The perk icons reflect what is equipped before the double-coin and double-exp
				// items are used below.
				CheckBonusPerk(userProfile);
                // Only the English setup applies the daily bonus. Type 1 adds to the coin scale (a
                // value of 0.5 makes 1.5), and type 2 gives flat crystals. The day is read again
                // after CheckDailyBonus, which has by then overwritten it with today's day of the
                // year.
                if (Global.language == LanguageENUM.ENGLISH)
                {
                    bool isDailyBonusDay = CheckDailyBonus(dailyBonus, curBonusInfo);

                    if (isDailyBonusDay && curBonusInfo != null)
                    {
                        if (curBonusInfo.Awardtype == 1)
                        {
                            coinScale += dailyBonus.day > BonusInfoMgr.GetInstance().TotalDay ? curBonusInfo.AwardValueNew : curBonusInfo.Awardvalue;
                        }
                        else if (curBonusInfo.Awardtype == 2)
                        {
                            crystalBonus = (int)(dailyBonus.day > BonusInfoMgr.GetInstance().TotalDay ? curBonusInfo.AwardValueNew : curBonusInfo.Awardvalue);
                        }
                    }

                    // When no daily bonus is shown, the daily panel moves to the perk panel's
                    // place and the perk panel to the daily panel's; on a bonus day both go back
                    // to their start places.
                    if (_perkBonusPos != Vector3.zero && _dailyBonusPos != Vector3.zero)
                    {
                        if (!isDailyBonusDay)
                        {
                            _dailyBonus.transform.localPosition = _perkBonusPos;
                            _perkBonus.transform.localPosition = _dailyBonusPos;
                        }
                        else
                        {
                            _dailyBonus.transform.localPosition = _dailyBonusPos;
                            _perkBonus.transform.localPosition = _perkBonusPos;
                        }
                    }
                }
                else if(_dailyBonus != null)
                {
                    _dailyBonus.SetActive(false);
                }
				#endregion
				
				#region SinglePlayerPerk
				// The factor returned for the double-coin item multiplies the counter's gold in
				// place, so the gold formula below already includes it.
				int userCoinBonusFactor = userProfile.UseEquippedItem(MRDefine.DOUBLECOINITEM);
				_counter.Gold *= userCoinBonusFactor;
				
				int userExpBonusFactor = Singleton<MRData>.Instance.UserProfile.UseEquippedItem(MRDefine.DOUBLEEXPITEM);
				#endregion
				
				#region Exp
				// Star experience is exp[stars - 1] * (1 + EquipExpPercent), then times the mode
				// rate, truncated, then times the double-exp factor. With 100, 20%, rate 1 and
				// factor 2, this gives 120 and then 240.
				float totalExp = _counter.StarsEarned <= 0 ? 0f : reward.exp[_counter.StarsEarned - 1] + reward.exp[_counter.StarsEarned - 1] * runCtrl.Runner.Equipment.GetEquipInfo().EquipExpPercent;
				
				CheckLevelUp((_counter.StarsEarned <= 0 ? 0 : (int)(totalExp * reward.modeExpRate[(int)_scene.CurrentLevel.Mode])) * userExpBonusFactor);
				#endregion
				
				#region SupplyPackage
				_counter.CheckSupplyPackage();
				#endregion
				
				#region Add Currency
				//Add user award gold and crystal
				currency = new MRCurrency();
                // Normal difficulty also multiplies by the chapter's MonsterRewardCoin. Counter
                // gold 100, bonus 300, reward 1, coin scale 1.5 and equipment 0.1 give round(400 *
                // 1.5 * 1.1) = 660.
                if (Global.LevelDifficulty == LevelMonsterDifficulty.Normal)
                {
                    currency.gold += Mathf.RoundToInt((_counter.Gold + bonusCoins) * curProfile.CurLevelInfo.ParentChapter.MonsterRewardCoin * coinScale * (1f + runCtrl.Runner.Equipment.GetEquipInfo().EquipCoinPercent));
                }
                else
                {
                    currency.gold += Mathf.RoundToInt((_counter.Gold + bonusCoins) * coinScale * (1f + runCtrl.Runner.Equipment.GetEquipInfo().EquipCoinPercent));
                }
				// Crystals are the counter's crystals plus the star bonus plus the daily crystal
				// bonus, with no scaling.
				currency.crystal += _counter.Crystals + bonusCrystal + crystalBonus;
				#endregion
				
				// Global stats count finished races, add the speed-ups used, and count the race as
				// unhurt when the runner was never hurt.
				MRGlobalUserData globalData = userProfile.GlobalUserData;
                globalData.finishedRaceTimes++;
                globalData.speedupTimesGlobal += runCtrl.SpeedUpTimes;
                globalData.unHurtRaceTimes = globalData.unHurtRaceTimes + (runCtrl.IsHurted ? 0 : 1);

                userProfile.SetLevelComplete(level, true);
				
				//Post high score to the server
                if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
                {
                    if (scoreRefresh)
                    {
                        UpdateScoreInfo info = new UpdateScoreInfo();
                        // This posts the stored best after EarnScore, not the raw counter score.
                        info.score = curProfile.bestScores[(int)(Global.selectedLevel.Mode)].score;
                        info.key = curProfile.key;
                        info.time = MRGameUtility.GetUTCTime();
                        info.type = (int)Global.selectedLevel.Mode;
                        info.userid = Singleton<MRData>.Instance.UserProfile.UserID;
                        NetRequestManager.Instance.MarkScore(info);
                    }
                }
				
				PlayWinEffectInOrder();
                _curWin = true;

                // Monster unlocks are checked against the level just completed.
                UnlockMonsterByUnlockLevel();

                userProfile.saveGlobalDataToStorage(globalData);
                userProfile.AwardCurrency(currency, EventName.getinlevel);

                #region put here
                // On a chapter's last level the runner goes to the podium. The camera plays its
                // finish animation (the boss camera in Boss mode, none in Special), the runner is
                // placed at MonPos_01, turned 180 degrees about Y when the scene runs backward,
                // and stopped. All panels hide, and after a 2-second fade timer the finish-rally
                // panel shows when a next chapter exists; otherwise win() runs.
                if (Global.selectedLevel.Rank == Global.selectedLevel.ParentChapter.Levels.Count)
                {
                    // get itween to show finish animation and monster stand show

                    if (Global.selectedLevel.Mode != MRMode.Boss && Global.selectedLevel.Mode != MRMode.Special)
                    {
                        MRCameraManager.Instance.CameraTradittional.StopAnimation();
                        MRCameraManager.Instance.CameraTradittional.ResetForFinishLevel();
                        MRCameraManager.Instance.CameraTradittional.PlayAnimationEvent("Camera_Finish");
                    }
                    else if (Global.selectedLevel.Mode == MRMode.Boss)
                    {
                        MRCameraManager.Instance.CameraLaser.StopAnimation();
                        MRCameraManager.Instance.CameraLaser.ResetForFinishLevel();
                        MRCameraManager.Instance.CameraLaser.PlayAnimationEvent("Camera_Finish_Boss");
                    }

                    monsterStand.transform.localPosition = Vector3.zero;

                    GameObject monsterRunPos = MRHelper.FindInChildren(monsterStand, "MonPos_01");

                    if (!_scene.IsForward)
                    {
                        _scene.GetMainRunnerController().RotateObj.transform.localEulerAngles += 180 * Vector3.up;
                    }


                    _scene.GetMainRunnerController().transform.position = monsterRunPos.transform.position;
                    _scene.GetMainRunnerController().transform.localRotation = Quaternion.identity;
                    _scene.GetMainRunnerController().ChangeState(MRRunnerState.RS_Podium_Win);
                    _scene.GetMainRunnerController().Runner._stop = true;

                    // hide backgrouns
                    _scene.GetMainRunnerController().hideWarning();

                    MRHelper.MRHideController(_commonPanel);
                    MRHelper.MRHideController(_overlay);
                    MRHelper.MRHideController(_winPanel);
                    MRHelper.MRHideController(_losePanel);
                    MRTimerEvent.SetTimer(MRScene.Instance.FadeInOut, 2.0f, () =>
                    {
                        ChapterInfo nextChapter = CampaignInfoMgr.GetInstance().GetChapterById(Global.selectedChapter.Id + 1);
                        if (nextChapter != null)
                        {
                            MRHelper.MRShowController(_finishRallyPanel);

                            Vector2 stars = Singleton<MRData>.Instance.UserProfile.GetStars(Global.selectedChapter);
                            _starAmountLabel.text = stars.x.ToString();
                            _starTotalLabel.text = stars.y.ToString();

                            SetButton(_finishRallyPanel);
                        }
                        else
                        {
                            win();
                        }
                    });
                }
                else
                {
                    win();
                }
                #endregion

                //Gui_Star
                foreach (GameObject star in guiStars)
				{
                    if (star != null)
                    {
					    star.SetActive(true);
                    }
				}

				_endlessPanelLevelLabel.gameObject.SetActive(false);
				
				
                if (scoreLabel != null)
                {
                    scoreLabel.text = 0.ToString();
                }
				
                coinsLabel.text = 0.ToString();
                crystalsLabel.text = 0.ToString();
            }
			#endregion
			#region Lose
			else
			{
				// lose() runs before the counter saves its lose data.
				lose();
				
				_counter.SaveLoseData();
			}
			
			#endregion
			
			// The monster's use count is not raised while a help monster is in use.
			if(!Global.UseHelpMonster)
            {
                Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.SetUseCount();
            }
			
			#region SetProfile
			// other profile
            if (Singleton<MRData>.Instance.UserProfile.BasicGameData != null)
            {
                // Without basic game data the level check and its save are skipped and only a log
                // line is written.
                Singleton<MRData>.Instance.UserProfile.CheckBasicUserLevel();
                Singleton<MRData>.Instance.UserProfile.saveBasicUserGameDataToStorage();
            }
            else
            {
                Debug.Log("basic user game data null when level up");
            }
			
			userProfile.saveCharacterProfilesToStorage();
			userProfile.saveLevelStarsProgressProfile();

            if (_scene.TutorialMode)
            {
                userProfile.saveTutorialProfileToStorage();
            }

            // Runs once after all local saves in every branch.
            NetRequestManager.Instance.UpdateAllUserData();

			#endregion
		}
	}

    /// <summary>
    /// Gives the label an MRUILanguageSetting on first use and reuses it after that, so each call
    /// only changes the text id or string.
    /// </summary>
    private void SetLanguageText(UILabel label, int id)
    {
        MRUILanguageSetting lan = label.GetComponent<MRUILanguageSetting>();
        if (lan == null)
        {
            lan = label.gameObject.AddComponent<MRUILanguageSetting>();
        }
        lan.SetText(id);
    }
    private void SetLanguageText(UILabel label, string text)
    {
        MRUILanguageSetting lan = label.GetComponent<MRUILanguageSetting>();
        if (lan == null)
        {
            lan = label.gameObject.AddComponent<MRUILanguageSetting>();
        }
        lan.SetText(text);
    }

    /// <summary>
    /// Check the level by id to unlock monster
    /// </summary>
    private void UnlockMonsterByUnlockLevel()
    {
        // Monsters whose unlockType_CN is 2 and whose unlock condition equals this level's key are
        // unlocked; the index passed is the dictionary key minus MONSTER_INDEX_START.
        foreach (KeyValuePair<int, MonsterInfo> kv in MonsterInfoMgr.GetInstance().Infos)
        { 
            if (kv.Value.unlockType_CN == 2 && kv.Value.unlockCondition == _scene.CurrentLevel.Key)
            {
                Singleton<MRData>.Instance.UserProfile.UnLockMonster(kv.Key - Global.MONSTER_INDEX_START);
            }
        }
    }

	#endregion

    #region Grow UI Effect
    /// <summary>
    /// Applies an experience award to the character and then the same award to the selected
    /// monster. When the character is below MaxLevel and reaches the requirement, experience goes
    /// to 0 and needlevelup is set. At level 5 needing 1000 with 900 held and 250 awarded,
    /// experience becomes 0 and the transfer label reads 100. Otherwise the sum is stored and
    /// saved.
    /// </summary>
    private void CheckLevelUp(int bonusExp)
	{
		int charlevel = _characterProfile.characterLevel;
        int charLevelUpReqExp = GrowUpInfoMgr.GetInstance().GetExpByLevel(charlevel);

		int curExp = _characterProfile.currentExperience;
        if (charlevel < GrowUpInfoMgr.MaxLevel && (curExp + bonusExp) >= charLevelUpReqExp)
		{
			_characterProfile.currentExperience = 0;
			Singleton<MRData>.Instance.UserProfile.LootReward();
			needlevelup = true;

            if (_transferXpText != null)
            {
                // The label shows only what was needed to reach the level, not the whole award.
                _transferXpText.text = (charLevelUpReqExp - curExp).ToString();
            }

            ((MRUIExpUp)_uiManager.UIs[Convert.ToInt32(MRUIType.UIExpUp)]).SetStartExp(curExp, charlevel);
		}
		else
		{
			// Below the requirement the award is simply added, and the profile is saved at once.
			_characterProfile.currentExperience = bonusExp + curExp;

            Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();

            if (_transferXpText != null)
            {
                _transferXpText.text = bonusExp.ToString();
            }
		}
		
        CheckMonsterLevelUp(bonusExp);
	}

    /// <summary>
    /// Applies the award to the selected monster, scaled by the runner's ExtraExp and truncated.
    /// Reaching the level's EXP below the max level caps the experience at EXP and sets CanLevelUp.
    /// At the max level experience is pinned to EXP. Otherwise it adds up: 450 held, 100 awarded
    /// and EXP 500 give CanLevelUp with 500 stored.
    /// </summary>
    private void CheckMonsterLevelUp(int bonusExp)
    {
        bonusExp = (int)(bonusExp * _scene.GetMainRunnerController().ExtraExp);

        MRMonsterProfile monProf = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START);
        MonsterLevelInfo levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(monProf.MonsterID, monProf.Level);

        LevelInfo level = _scene.CurrentLevel;

        LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(level.ParentChapter.Id)[level.Rank].Reward;

        // On rank 2 during an unfinished tutorial the monster always receives 200, whatever the
        // award.
        if (level.Rank == 2 && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished)
        {
            bonusExp = 200;
        }

        // The start snapshot is taken before the write and the end snapshot after it;
        // MonsterExpEffect animates between the two.
        _startLevel = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).Level;
        _startExp = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).Experience;

        if (levelInfo.Level < MonsterLevelInfoMgr.MonsterMaxLevel && (monProf.Experience + bonusExp) >= levelInfo.EXP)
        {
            _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).CanLevelUp = true;
            _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).Experience = levelInfo.EXP;
        }
        else if (levelInfo.Level == MonsterLevelInfoMgr.MonsterMaxLevel)
        {
            _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).Experience = levelInfo.EXP;
        }
        else
        {
            _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).Experience = bonusExp + monProf.Experience;
        }

        _endLevel = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).Level;
        _endExp = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).Experience;

        // One level gives 1.5 seconds; each extra level crossed shares the same 1.5 seconds.
        _expTime = EXPTIME / (_endLevel - _startLevel + 1);

        Singleton<MRData>.Instance.UserProfile.saveCharacterProfileToStorage(_characterProfile);
		
        Singleton<MRData>.Instance.UserProfile.savePlayerExperienceProgressProfile();
        Singleton<MRData>.Instance.UserProfile.saveMonsterExperienceProgressProfile();
    }

    /// <summary>
    /// Checks the bonus perk.
    /// </summary>
    private void CheckBonusPerk(MRUserProfile userProfile)
	{
		// Each perk icon shows only while its item is equipped, and the perk panel shows when at
		// least one icon does.
		bool perkBonus = false;
		if(_perkBonus_00 != null)
		{
			if(userProfile.CheckEquippedItem(MRDefine.DOUBLECOINITEM))
			{
				_perkBonus_00.SetActive(true);
                perkBonus = true;
			}
			else
			{
				_perkBonus_00.SetActive(false);
			}
		}
		
		if(_perkBonus_01 != null)
		{
			if(userProfile.CheckEquippedItem(MRDefine.DOUBLEEXPITEM))
			{
				_perkBonus_01.SetActive(true);
                perkBonus = true;
			}
			else
			{
				_perkBonus_01.SetActive(false);
			}
		}

		if(_perkBonus != null && perkBonus != false)
		{
			_perkBonus.SetActive(true);
		}
		else if(_perkBonus != null)
		{
			_perkBonus.SetActive(false);
		}
	}

    /// <summary>
    /// Returns true and shows the matching icon only when info exists and the profile's reward-day
    /// check passes. Type 1 fills the coin label, type 2 the crystal label, type 3 shows the chest
    /// without text. The text uses the newer wording once the day is past TotalDay, and a literal
    /// backslash-n in it becomes a line break.
    /// </summary>
    private bool CheckDailyBonus(MRDailyBonusProfile profile, BonusInfo info)
	{
		if(info != null && profile.CheckRewardDay())
		{
            if (info.Awardtype == 1)
            {
                if (_dailyBonus != null)
                {
                    _dailyBonus.SetActive(true);
                    _dailyBonusCoin.SetActive(true);
                    _dailyBonusCrystal.SetActive(false);
                    _dailyBonusChest.SetActive(false);

                    string dailyBonusText = profile.day > BonusInfoMgr.GetInstance().TotalDay ? info.AwardGotNew : info.Awardgot;
                    dailyBonusText = dailyBonusText.Replace("\\n", "\n");
                    _dailyCoinLabel.text = dailyBonusText;
                }
            }
            else if (info.Awardtype == 2)
            {
                if (_dailyBonus != null)
                {
                    _dailyBonus.SetActive(true);
                    _dailyBonusCoin.SetActive(false);
                    _dailyBonusCrystal.SetActive(true);
                    _dailyBonusChest.SetActive(false);

                    string dailyBonusText = profile.day > BonusInfoMgr.GetInstance().TotalDay ? info.AwardGotNew : info.Awardgot;
                    dailyBonusText = dailyBonusText.Replace("\\n", "\n");
                    _dailyCrystalLabel.text = dailyBonusText;
                }
            }
            else if (info.Awardtype == 3)
            {
                if (_dailyBonus != null)
                {
                    _dailyBonus.SetActive(true);
                    _dailyBonusCoin.SetActive(false);
                    _dailyBonusCrystal.SetActive(false);
                    _dailyBonusChest.SetActive(true);
                }
            }

            // save daily bonus profile
            profile.day = UnbiasedTime.Instance.Now().DayOfYear;
            profile.year = UnbiasedTime.Instance.Now().Year;
            profile.rewardDay = profile.year.ToString() + profile.day.ToString();
            Singleton<MRData>.Instance.UserProfile.saveDailyBonusProfilesToStorage(profile);

            return true;
		}
		else
		{
			// Without a reward day every icon is hidden and false is returned, so the caller
			// applies no award.
			if(_dailyBonus != null)
			{
                _dailyBonus.SetActive(false);
                _dailyBonusCoin.SetActive(false);
                _dailyBonusCrystal.SetActive(false);
                _dailyBonusChest.SetActive(false);
			}
            return false;
		}
	}
	
	/// <summary>
	/// Shows the win panel. The analytics name is the stage name plus the mode's name, plus the
	/// rank only in Collect mode. It turns the buy buttons back on, replays the creature tween,
	/// clears the lose streak, wires the buttons and shows an upgrade button when the monster can
	/// level up.
	/// </summary>
	private void win()
	{
        LevelInfo level = _scene.CurrentLevel;
        string rank = string.Empty;
        if (level.Mode == MRMode.Collect)
        {
            rank = level.Rank.ToString();
        }
        Singleton<MRAnalytics>.Instance.LogMissionComplete(level.StageName + EventName.levelMode[(int)level.Mode] + rank);
		Singleton<MRAnalytics>.Instance.LogEvent(EventName.level + EventName.complete + ":" + level.StageName + EventName.levelMode[(int)level.Mode] + rank);
			
		// Hide meters, score gui
        MRScene.Instance.SceneGUI.HidCombo();
        
        MRHelper.MRHideController(_losePanel);
        MRHelper.MRShowController(_winPanel);

	    _guiBuyCoinButton.GetComponent<BoxCollider>().enabled = true;
	    _guiBuyCrystalButton.GetComponent<BoxCollider>().enabled = true;
	    _guiBuyTiresButton.GetComponent<BoxCollider>().enabled = true;
		
		_guiExpObj.SetActive(true);


        if (FinsishAni != null)
        {
            FinsishAni.ResetToBeginning();
            FinsishAni.PlayForward();
        }
		
		Global.LoseCount = 0;
		SetButton(_winPanel);

        if (_characterProfile.CurMonster.CanLevelUp)
        {
            SetUpgradeButton(_winPanel);
        }

        _updateGameCenterScores = true;

        //Advertise items
        CheckShowAdvertise();
    }
	
    /// <summary>
    /// Shows the lose panel and logs the failure with the run distance truncated to a whole number.
    /// </summary>
    private void lose()
	{
        LevelInfo level = _scene.CurrentLevel;
        string rank = string.Empty;
        if (level.Mode == MRMode.Collect)
        {
            rank = level.Rank.ToString();
        }
        Singleton<MRAnalytics>.Instance.LogMissionFailed(
					level.StageName + EventName.levelMode[(int)level.Mode] + rank,
					EventName.version + EventName.failed);

        Dictionary<string, object> loseEvParams = new Dictionary<string, object>();
        loseEvParams.Add("距离", ((int)_scene.GetMainRunnerController().Distance()).ToString());
        Singleton<MRAnalytics>.Instance.LogEvent(EventName.level + EventName.failed + ":" + level.StageName + EventName.levelMode[(int)level.Mode] + rank + EventName.version, loseEvParams);
		
        // Hide meters, score gui
		MRScene.Instance.SceneGUI.HidCombo();
		
        MRHelper.MRHideController(_winPanel);
        MRHelper.MRShowController(_losePanel);

        SetGuiExpObjActive(true);

        //Player tip
        if (Global.LoseCount < 2)
        {
            Global.LoseCount += 1;
            MRHelper.MRHideController(_playerTip);
        }
        else
        {
            TipInfo[] tips = TipInfoMgr.GetInstance().GetLoseTipsByType(TipType.LoseTip);
            if(tips.Length >= 1)
            {
                MRHelper.MRShowController(_playerTip);
                // Random.Range with int bounds never returns the upper bound, so the index always
                // falls inside tips.
                _tipLabel.text = tips[UnityEngine.Random.Range(0, tips.Length)].Info;
                foreach (TweenScale ts in _tipScale)
                {
                    ts.ResetToBeginning();
                    ts.PlayForward();
                }
            }
        }
		
		SetButton(_losePanel);
		
		SubmitResultToAnalytics(0, false);
	}
	
	#region ButtionPress

    /// <summary>
    /// Rewires the buttons of whichever panel is shown, searching inactive children too. The
    /// watch-ad button is hidden in the Chinese setup; otherwise it shows the crystal reward and
    /// opens a video. Retry is hidden on the win panel during the tutorial and whenever a help
    /// monster is in use.
    /// </summary>
    private void SetButton(GameObject obj)
	{
        GameObject btn = MRHelper.FindInChildren(obj, "ButtonNextRace",true);
        GameObject losebtn = MRHelper.FindInChildren(obj, "ButtonAgain",true);
        GameObject watchAdbtn = MRHelper.FindInChildren(obj, "ButtonWatchAd", true);
		
        if (btn != null)
		{
            UIEventListener.Get(btn).onPress = this.onNextButtonPress;
		}
		if (losebtn != null)
		{
            UIEventListener.Get(losebtn).onPress = this.onReplayButtonPress;
		}
		
        if (watchAdbtn != null)
        {
			if (Global.language == LanguageENUM.CHINESE)
			{
				watchAdbtn.SetActive(false);
			}
			else
			{
				UILabel CrystalLable = MRHelper.FindInChildren(watchAdbtn, "Label_CystalVideoReward", true).GetComponent<UILabel>();
				CrystalLable.text = "+" + MRAdFyber.adRewardCrystal.ToString();
                UIEventListener.Get(watchAdbtn).onPress = this.onWatchAdButtonPress;
			}
		}
		
		if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished && obj == _winPanel)
        {
            losebtn.SetActive(false);
        }

        if(Global.UseHelpMonster)
        {
            losebtn.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces the next button with the upgrade button on the given panel.
    /// </summary>
    private void SetUpgradeButton(GameObject obj)
    {
        GameObject btn = MRHelper.FindInChildren(obj, "ButtonNextRace", true);
        GameObject upgradeBtn = MRHelper.FindInChildren(obj, "ButtonUpgrade", true);

        MRHelper.MRHideController(btn);
        MRHelper.MRShowController(upgradeBtn);

        UIEventListener.Get(upgradeBtn).onPress = this.OnUpgradeButtonPress;
    }

    /// <summary>
    /// Refreshs the user info.
    /// </summary>
    public void RefreshUserInfo()
    {
        int currentfatigue = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue;

        _coinLabel.text = Singleton<MRData>.Instance.UserProfile.NormalCurrency.ToString();
        _goldLabel.text = Singleton<MRData>.Instance.UserProfile.SpecialCurrency.ToString();
		_triesLabel.text = currentfatigue.ToString();
		
        int mobLevel = Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel;
        int mobExp = Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience;
        // The bar fraction is experience divided by the requirement for the current level: 300 of
        // 1200 gives a texture offset of 0.25.
        float barValue = (float)mobExp / (float)(GrowUpInfoMgr.GetInstance().GetExpByLevel(mobLevel));

        _levelLabel.text = mobLevel.ToString();
		_expMaterial.SetTextureOffset("_MainTex", new Vector2(barValue, 0f));
		
		if(Global.PlayerTexture != null)
		{
			_playerProfile.mainTexture = Global.PlayerTexture;
		}
    }

    private void PlayEndlessEffect()
    {

    }

    #region Effect
    /// <summary>
    /// Starts the score, coin and crystal counts together at normal speed and then the mode's extra
    /// effect; mode value 0 and TimeAttack add their counter, and other modes reset the exp bar
    /// before filling it.
    /// </summary>
    private void PlayWinEffect()
    { 
        _skipCount = false;
        _scoreCountFinish = false;

        CoinEffect(1f, 0);
        CrystalEffect(1f, 0);
        ScoreEffect(1f, 0);


        #region Effect
        if ((int)_scene.CurrentLevel.Mode == 0)
        {
            MonsterExpEffect();
            NpcCounterEffect();
            _winEffectTime = WINEFFECTTIME;
        }
        else if (_scene.CurrentLevel.Mode == MRMode.TimeAttack)
        {
            MonsterExpEffect();
            TimePointEffect();
            _winEffectTime = WINEFFECTTIME;
        }
        else
        {
            MonsterExpInit();
            MonsterExpEffect();
            _winEffectTime = WINEFFECTTIME;
        }
        #endregion
    }

    /// <summary>
    /// Starts the win animation. In mode value 0 and TimeAttack it runs as one chain: the NPC or
    /// time counter completes into the coin count, then the coin transfer, crystal count, crystal
    /// transfer, monster exp fill and XP transfer, with the stars and score counting alongside.
    /// Other modes run the three counts in parallel and fill the exp bar at once. The score is then
    /// reported and logged.
    /// </summary>
    private void PlayWinEffectInOrder()
    {
        #region Effect
        if ((int)_scene.CurrentLevel.Mode == 0)
        {
            // Counting is marked as running and not skippable, so the first button press finishes
            // the counts instead of leaving.
            _inCount = true;
            _skipCount = false;
            _nextButtonEffect = false;


            NpcCounterEffect();
            StartCoroutine(StarCountEffect());
            ScoreCountEffect();
            MonsterExpInit();
        }
        else if (_scene.CurrentLevel.Mode == MRMode.TimeAttack)
        {
            _inCount = true;
            _skipCount = false;
            _nextButtonEffect = false;

            TimePointEffect();
            StartCoroutine(StarCountEffect());
            ScoreCountEffect();
            MonsterExpInit();
        }
        else
        {
            _skipCount = false;
            _scoreCountFinish = false;

            CoinEffect(1f, 0);
            CrystalEffect(1f, 0);
            ScoreEffect(1f, 0);
            MonsterExpInit();
            MonsterExpEffect();
        }
        #endregion

        #region GameCenter
        LevelInfo level = _scene.CurrentLevel;
        Singleton<MRGameCenter>.Instance.ReportScore(level.Gameplay, level.Mode, _counter.Score);
        #endregion

        SubmitResultToAnalytics(_counter.Score, true);
        
        _winEffectTime = WINEFFECTTIME;
    }

    /// <summary>
    /// Restarts the three counts from their current values at _curSpeedRate, with the score five
    /// times faster: at rate 4, coins take 0.375 seconds and the score 0.075.
    /// </summary>
    private void PlayWinEffectSpeedUp()
    {
        CoinEffect(_curSpeedRate, curCoinsValue);
        CrystalEffect(_curSpeedRate, curCrystalsValue);
        ScoreEffect(_curSpeedRate * 5.0f, curScoreValue);
    }

    /// <summary>
    /// Puts the effect state back for a retry: flags as after a finished count, XP label hidden,
    /// stars grey, spin particles and bar particles stopped, and every tween and coroutine on this
    /// object stopped.
    /// </summary>
    private void WinEffectReset()
    {
        _skipCount = true;
        _scoreCountFinish = false;
        _touchScreen = false;
        _nextButtonEffect = true;

        if (_transferXpObj != null)
        {
            _transferXpObj.SetActive(false);
        }

        //score star
        foreach (GameObject star in guiStars)
        {
            if(star != null)
            {
                //Gui_Star
                star.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.863f);
                star.GetComponent<UISprite>().spriteName = "Star_Grey_WinPanel";
            }
        }
        _coinParticle.Stop();
        _goldParticle.Stop();
		OnCompleteExpGrowEffect();
        iTween.Stop(gameObject);
        StopAllCoroutines();
    }

    /// <summary>
    /// Counts the score up from startValue. At rate 1 it completes into CoinEffectStar, which
    /// lights stars one by one; at any other rate it completes into SkipCountStar, which lights
    /// them on a shortened schedule.
    /// </summary>
    private void ScoreEffect(float rate = 1f, int startValue = 0)
    {
        scoreParticle.Play();
		_countSoundTime = 0f;

        for (int i = 0; i < guiStars.Length; i++)
        {
            if (guiStars[i] != null)
            {
                ParticleSystem[] particle = guiStars[i].GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem per in particle)
                {
                    per.playbackSpeed = rate;
                }
            }
        }

        if (rate == 1f)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", startValue, "to", _counter.Score, "time", playTime / rate, "onupdate", "onUpdateScore", "onComplete", "CoinEffectStar", "onCompleteTarget", this.gameObject));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", startValue, "to", _counter.Score, "time", playTime / rate, "onupdate", "onUpdateScore", "onComplete", "SkipCountStar", "onCompleteTarget", this.gameObject));
        }
    }

    /// <summary>
    /// Score count of the chained win; it has no completion step because the stars run in their own
    /// coroutine.
    /// </summary>
    private void ScoreCountEffect()
    {
        scoreParticle.Play();
        _countSoundTime = 0f;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", _counter.Score, "time", playTime, "onupdate", "OnUpdateScoreCount"));
    }

    /// <summary>
    /// Turns the star gold and plays its particles after the given delay.
    /// </summary>
    private IEnumerator StarShinningEffect(float time, int index)
    {
        yield return new WaitForSeconds(time);
        if (guiStars[index] != null)
        {
            guiStars[index].GetComponent<UISprite>().color = new Color(1f, 0.918f, 0.235f, 1f);
            guiStars[index].GetComponent<UISprite>().spriteName = "Star_Gold_WinPanel";

            ParticleSystem[] particle = guiStars[index].GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem per in particle)
            {
                per.Play();
            }
        }
    }

    /// <summary>
    /// Tween update: plays a throttled ping, writes the value, and on the first click or touch
    /// during an unskipped count switches to the fast count.
    /// </summary>
    private void onUpdateScore(float value)
    {
		if(_countSoundTime <= 0.08f)
		{
			_countSoundTime += Time.deltaTime;
			if(_countSoundTime > 0.08f)
			{
				_countSoundTime = 0f;
				MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPing, MRScene.Instance.MainCamera.gameObject);
			}
		}
        curScoreValue = (int)value;
        if (scoreLabel != null)
        {
            scoreLabel.text = ((int)value).ToString();
        }
        if (_skipCount == false && _touchScreen == false)
        {
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {
                _touchScreen = true;
                SkipCountEffect();
            }
        }
    }

    /// <summary>
    /// Same as onUpdateScore without the tap-to-skip check.
    /// </summary>
    private void OnUpdateScoreCount(float value)
    {
		if(_countSoundTime <= 0.08f)
		{
			_countSoundTime += Time.deltaTime;
			if(_countSoundTime > 0.08f)
			{
				_countSoundTime = 0f;
				MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPing, MRScene.Instance.MainCamera.gameObject);
			}
		}
        curScoreValue = (int)value;
        if (scoreLabel != null)
        {
            scoreLabel.text = ((int)value).ToString();
        }
    }

    private void FinishScoreCountAtOnce()
    {
        if (scoreLabel != null)
        {
            scoreLabel.text = _counter.Score.ToString();
        }
    }

    // Coin Effect

    private void CoinEffect(float rate = 1.0f, float startValue = 0)
    {
        if (currency.gold == 0)
        {
            return;
        }

		iTween.ValueTo(gameObject, iTween.Hash("from", startValue, "to", currency.gold, "time", playTime / rate, "onupdate", "onUpdateCoin", "onComplete", "CoinTransfer", "onCompleteTarget", this.gameObject));
    }

    /// <summary>
    /// With no gold the chain skips straight to the crystal count, so the remaining steps still
    /// run.
    /// </summary>
    private void CoinCountEffect()
    {
        if (currency.gold == 0)
        {
            CrystalCountEffect();
            return;
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", currency.gold, "time", playTime, "onupdate", "onUpdateCoin", "onComplete", "OnCompleteCoinNext", "onCompleteTarget", this.gameObject));
        }
    }

    private void OnCompleteCoinNext()
    {
        StartCoroutine(CoinTransferEffect());
    }

    /// <summary>
    /// Waits 0.5 seconds before each earned star and greys unearned ones at once: with 2 stars the
    /// stars turn gold at 0.5 and 1.0 seconds and the third greys right after. Finishing sets the
    /// flags so the next tap only speeds up particles.
    /// </summary>
    private IEnumerator CoinEffectStar()
    {
        for (int i = 0; i < guiStars.Length; i++)
        {
            if (i < _counter.StarsEarned)
            {
                yield return new WaitForSeconds(0.5f);
                if (guiStars[i] != null)
                {
                    guiStars[i].GetComponent<UISprite>().color = new Color(1f, 0.918f, 0.235f, 1f);
                    guiStars[i].GetComponent<UISprite>().spriteName = "Star_Gold_WinPanel";
                    ParticleSystem[] particle = guiStars[i].GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem per in particle)
                    {
                        per.Play();
                    }
                }

            }
            else
            {
                if (guiStars[i] != null)
                {
                    guiStars[i].GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.863f);
                    guiStars[i].GetComponent<UISprite>().spriteName = "Star_Grey_WinPanel";
                }
            }
        }

        _scoreCountFinish = true; //do not skip the next counter
        _skipCount = true;
		_countSoundTime = 0f;
    }

    /// <summary>
    /// Snaps the coin label to the reward, the header to the profile total, and hides both coin
    /// transfer objects.
    /// </summary>
    private void FinishCoinCountAtOnce()
    {
        coinsLabel.text = currency.gold.ToString();
        _coinLabel.text = Singleton<MRData>.Instance.UserProfile.NormalCurrency.ToString();
		
		if(TransferCoins != null)
		{
			TransferCoins.SetActive(false);
		}
		if(_transferCoinAnimation != null)
		{
			_transferCoinAnimation.gameObject.SetActive(false);
		}
    }

    private IEnumerator StarCountEffect()
    {
        for (int i = 0; i < guiStars.Length; i++)
        {
            if (i < _counter.StarsEarned)
            {
                yield return new WaitForSeconds(0.5f);
                if (guiStars[i] != null)
                {
                    guiStars[i].GetComponent<UISprite>().color = new Color(1f, 0.918f, 0.235f, 1f);
                    guiStars[i].GetComponent<UISprite>().spriteName = "Star_Gold_WinPanel";
                    ParticleSystem[] particle = guiStars[i].GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem per in particle)
                    {
                        per.Play();
                    }
                }

            }
            else
            {
                if (guiStars[i] != null)
                {
                    guiStars[i].GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.863f);
                    guiStars[i].GetComponent<UISprite>().spriteName = "Star_Grey_WinPanel";
                }
            }
        }

        _scoreCountFinish = true; //do not skip the next counter
        _skipCount = true;
		_countSoundTime = 0f;
    }

    /// <summary>
    /// Stars light on a shortened schedule of 0.5 * i * playTime / rate: at rate 4 that is 0,
    /// 0.1875 and 0.375 seconds.
    /// </summary>
    private void SkipCountStar()
    {
        for (int i = 0; i < guiStars.Length; i++)
        {
            if (guiStars[i] != null)
            {
                ParticleSystem[] particle = guiStars[i].GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem per in particle)
                {
                    per.playbackSpeed = _curSpeedRate;
                }
            }
        }
        for (int i = 0; i < guiStars.Length; i++)
        {
            if (i < _counter.StarsEarned)
            {
                StartCoroutine(StarShinningEffect(0.5f * i * playTime / _curSpeedRate, i));

            }
            else
            {
                if (guiStars[i] != null)
                {
                    guiStars[i].GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.863f);
                    guiStars[i].GetComponent<UISprite>().spriteName = "Star_Grey_WinPanel";
                }
            }
        }

        // NPC SKIP COUNTER
        _skipCount = true;
		_countSoundTime = 0f;
    }

    /// <summary>
    /// Clears the tap flag after a tenth of a second.
    /// </summary>
    private IEnumerator EndTouchScreen()
    {
        yield return new WaitForSeconds(0.1f);
        _touchScreen = false;
    }

    private void onUpdateCoin(float value)
    {
		if(_countSoundTime <= 0.08f)
		{
			_countSoundTime += Time.deltaTime;
			if(_countSoundTime > 0.08f)
			{
				_countSoundTime = 0f;
				MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPing, MRScene.Instance.MainCamera.gameObject);
			}
		}
        curCoinsValue = (int)value;
        coinsLabel.text = ((int)value).ToString();
    }

	/// <summary>
	/// Shows the transfer label with the awarded gold for 1.25 seconds, then writes the header. The
	/// total is read when the coroutine starts, after the count tween, so it already includes the
	/// award made in CheckWinOrLose.
	/// </summary>
	IEnumerator CoinTransfer()
	{
		//Play sounds
		MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPingFinish, MRScene.Instance.MainCamera.gameObject);

		int Curgold = Singleton<MRData>.Instance.UserProfile.NormalCurrency;
		int Targetgold = Curgold;
		
		TransferCoins.SetActive(true);
		TransfercoinsLabel.text = currency.gold.ToString();
		_transferCoinAnimation.gameObject.SetActive(true);
		_transferCoinAnimation.Play();
		
		yield return new WaitForSeconds(1.25f);

		TransferCoins.SetActive(false);
		_coinLabel.text = Targetgold.ToString();
	}
	
	/// <summary>
	/// Same as CoinTransfer, then continues the chain with the crystal count.
	/// </summary>
	IEnumerator CoinTransferEffect()
	{
		//Play sounds
		MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPingFinish, MRScene.Instance.MainCamera.gameObject);

		int Curgold = Singleton<MRData>.Instance.UserProfile.NormalCurrency;
		int Targetgold = Curgold;
		
		TransferCoins.SetActive(true);
		TransfercoinsLabel.text = currency.gold.ToString();
		_transferCoinAnimation.gameObject.SetActive(true);
		_transferCoinAnimation.Play();
		
		yield return new WaitForSeconds(1.25f);

		TransferCoins.SetActive(false);
		_coinLabel.text = Targetgold.ToString();
		
		CrystalCountEffect();
	}

	#region Crystal Effect
	/// <summary>
	/// With no crystals there is no tween and no crystal transfer.
	/// </summary>
	private void CrystalEffect(float rate = 1f, float startValue = 0)
	{
		if (currency.crystal == 0)
		{
			return;
		}
        crystalsParticle.Play();
		_countSoundTime = 0f;
        iTween.ValueTo(gameObject, iTween.Hash("from", startValue, "to", currency.crystal, "time", playTime / rate, "onupdate", "onUpdateCrystal", "onComplete", "CrystalTransfer", "onCompleteTarget", this.gameObject));
	}
	
	/// <summary>
	/// With no crystals the chain skips straight to the monster exp fill.
	/// </summary>
	private void CrystalCountEffect()
	{
		if (currency.crystal == 0)
		{
			MonsterExpEffect();
			return;
		}
		else
		{
			crystalsParticle.Play();
			_countSoundTime = 0f;
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", currency.crystal, "time", playTime, "onupdate", "onUpdateCrystal", "onComplete", "OnCompleteCrystalNext", "onCompleteTarget", this.gameObject));
		}
	}

    private void OnCompleteCrystalNext()
    {
        StartCoroutine(CrystalTransferEffect());
    }

    private void onUpdateCrystal(float value)
    {
		if(_countSoundTime <= 0.08f)
		{
			_countSoundTime += Time.deltaTime;
			if(_countSoundTime > 0.08f)
			{
				_countSoundTime = 0f;
				MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPing, MRScene.Instance.MainCamera.gameObject);
			}
		}
        curCrystalsValue = (int)value;
        crystalsLabel.text = ((int)value).ToString();
    }
	
	/// <summary>
	/// Shows the crystal transfer for 1.25 seconds, plays the crystal spin particle, and writes the
	/// header total read when the coroutine started.
	/// </summary>
	IEnumerator CrystalTransfer()
	{
		//Play sounds
		MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPingFinish, MRScene.Instance.MainCamera.gameObject);
	
		int Curcrystal = Singleton<MRData>.Instance.UserProfile.SpecialCurrency;
		int Targetcrystal = Curcrystal;
		
		TransferCrystals.SetActive(true);
		TransfercrystalsLabel.text = currency.crystal.ToString();
		_transferCrystalAnimation.gameObject.SetActive(true);
		_transferCrystalAnimation.Play();
		
		yield return new WaitForSeconds(1.25f);
		
		TransferCrystals.SetActive(false);
		
		_goldParticle.Play();
		
		_goldLabel.text = Targetcrystal.ToString();
	}
	
	/// <summary>
	/// Same as CrystalTransfer, then starts the monster exp fill, the next step of the chain.
	/// </summary>
	IEnumerator CrystalTransferEffect()
	{
		//Play sounds
		MRAudioManager.Instance.playSound(SoundType.sound_UI_CounterPingFinish, MRScene.Instance.MainCamera.gameObject);

		int Curcrystal = Singleton<MRData>.Instance.UserProfile.SpecialCurrency;
		int Targetcrystal = Curcrystal;
		
		TransferCrystals.SetActive(true);
		TransfercrystalsLabel.text = currency.crystal.ToString();
		_transferCrystalAnimation.gameObject.SetActive(true);
		_transferCrystalAnimation.Play();
		
		yield return new WaitForSeconds(1.25f);
		
		TransferCrystals.SetActive(false);
		
		_goldParticle.Play();
		
		_goldLabel.text = Targetcrystal.ToString();
		MonsterExpEffect();
	}

    /// <summary>
    /// Snaps the crystal label and header and hides both crystal transfer objects.
    /// </summary>
    private void FinishCrystalCountAtOnce()
    {
        crystalsLabel.text = currency.crystal.ToString();
        _goldLabel.text = Singleton<MRData>.Instance.UserProfile.SpecialCurrency.ToString();
		
		if(TransferCrystals != null)
		{
			TransferCrystals.SetActive(false);
		}
		if(_transferCrystalAnimation != null)
		{
			_transferCrystalAnimation.gameObject.SetActive(false);
		}
    }
	#endregion

    /// <summary>
    /// Rewinds, stops and hides both transfer animations so a retry or shop opening starts clean.
    /// </summary>
    private void resetFlyEffect()
	{
		_transferCoinAnimation.Rewind();
		_transferCoinAnimation.Stop();
        _transferCoinAnimation.gameObject.SetActive(false);
		
		_transferCrystalAnimation.Rewind();
		_transferCrystalAnimation.Stop();
        _transferCrystalAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops every tween and coroutine on this object, including the star coroutine, and restarts
    /// the counts fast from their current values; SkipCountStar then handles the stars.
    /// </summary>
    private void SkipCountEffect()
    {
        iTween.Stop(gameObject);
        StopAllCoroutines();
        PlayWinEffectSpeedUp();
    }

    #region Npc counter
    /// <summary>
    /// Star effects are read from Star1 to Star3. Background sprites NPC_1 upward are collected
    /// until the first missing name, and only the one whose number equals the chapter id is turned
    /// on.
    /// </summary>
    private void InitNewNpcCountEffect()
    {
        _npcCountNewObj = MRHelper.FindInChildren(gameObject, "NPC_Counter_New");

        if(_npcCountNewObj != null)
        {
            for (int i = 1; i <= NpcStarCount; ++i)
            {
                GameObject starObj = MRHelper.FindInChildren(_npcCountNewObj, "Star" + i.ToString());
                if(starObj != null)
                {
                    NpcCountStarEffect effect = new NpcCountStarEffect();
                    effect.StarTweenScale = starObj.GetComponentsInChildren<TweenScale>();
                    effect.StarTweenColor = starObj.GetComponentInChildren<TweenColor>();
                    effect.StarParticle = starObj.GetComponentInChildren<ParticleSystem>();
                    _npcCountStarEffects.Add(effect);
                }
            }

            GameObject bgObj = MRHelper.FindInChildren(_npcCountNewObj, "NPC_BG");
            for (int i = 1; i < 100; ++i)
            {
                GameObject npcBg = MRHelper.FindInChildren(bgObj, "NPC_" + i.ToString(), true);
                if(npcBg == null)
                {
                    break;
                }
                
                _npcBGSprites.Add(npcBg.GetComponent<UISprite>());
                if (i == MRScene.Instance.CurrentLevel.ParentChapter.Id)
                {
                    npcBg.SetActive(true);
                }
            }

            _npcBarSlider = MRHelper.FindInChildren(_npcCountNewObj, "NPCBar").GetComponent<UISlider>();
        }
    }

    /// <summary>
    /// Drives both NPC counters. The older one animates stage by stage, and the new one fills a
    /// slider to a fraction that depends on stars earned; each counter completes into the coin
    /// count.
    /// </summary>
    private void NpcCounterEffect()
    {
        LevelInfo level = _scene.CurrentLevel;
        LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(level.ParentChapter.Id)[level.Rank].Reward;

        if (_npcCounter != null && _npcCounter.activeSelf)
        {
            int ncount = 0;
            if (_curNpcStar == 0)
            {
                // Stage 0 lights round(total * requirement[0]) icons: with 20 NPCs and 0.3 that is
                // 6. Later stages light the difference between the previous and the current
                // requirement counts.
                ncount = Mathf.RoundToInt(_counter.TotalNpcCount * reward.conditionRequirement[_curNpcStar]);

                for (int i = 0; i < _npcCountInfos.Count; i ++)
                {
                    _npcCountInfos[i].Reset();
                }
            }
            else if(_curNpcStar < NpcStarCount)
            {
                ncount = Mathf.RoundToInt(_counter.TotalNpcCount * reward.conditionRequirement[_curNpcStar - 1]) - Mathf.RoundToInt(_counter.TotalNpcCount * reward.conditionRequirement[_curNpcStar]);

                for (int i = 0; i < _npcCountInfos.Count; i++)
                {
                    _npcCountInfos[i].Reset();
                }
            }
            else
            {
                OnCompleteNpcNext();
                return;
            }

            // Icons are lit from the end of the list backward, and _curNpcIndex ends at the lowest
            // icon lit, which is where the tween starts.
            for (int i = 0; i < ncount; ++i)
            {
                int index = _npcCountInfos.Count - 1 - i;
                if (index >= 0)
                {
                    _curNpcIndex = index;
                    _npcCountInfos[index].Init();
                }
            }

            // At the last earned stage the tween runs only when the NPC count went past the stage
            // threshold, and it stops at the icon matching the shortfall to the next threshold;
            // otherwise the chain moves straight on to coins.
            if (_curNpcStar == _counter.StarsEarned)
            {
                if (_curNpcStar > 0 && _curNpcStar < NpcStarCount 
                    && _counter.NpcCount > Mathf.RoundToInt(_counter.TotalNpcCount * reward.conditionRequirement[_curNpcStar - 1]))
                {
                    _npcCountInfos[_curNpcIndex].NpcEffect();
                    int toValue = (_npcCountInfos.Count - 1 - (Mathf.RoundToInt(_counter.TotalNpcCount * reward.conditionRequirement[_curNpcStar]) - _counter.NpcCount));
                    iTween.ValueTo(gameObject, iTween.Hash("from", _curNpcIndex, "to", toValue, "time", _npcCountTime, "onUpdate", "OnUpdateNpcEffect", "onComplete", "OnCompleteNpcNext", "onCompleteTarget", this.gameObject));
                }
                else
                {
                    OnCompleteNpcNext();
                }
            }
            else if(_curNpcStar < _counter.StarsEarned)
            {
                _npcCountInfos[_curNpcIndex].NpcEffect();
                iTween.ValueTo(gameObject, iTween.Hash("from", _curNpcIndex, "to", _npcCountInfos.Count - 1, "time", _npcCountTime, "onUpdate", "OnUpdateNpcEffect", "onComplete", "OnCompleteNpcEffect", "onCompleteTarget", this.gameObject));
            }
        }

        if(_npcCountNewObj != null)
        {
            foreach(NpcCountStarEffect ncse in _npcCountStarEffects)
            {
                ncse.Reset();
            }

            _npcBarSlider.value = 0f;

            // The stage is overwritten with the stars earned. No stars means no slider tween, so
            // this counter does not continue the chain.
            _curNpcStar = _counter.StarsEarned;
            if (_curNpcStar >= 1 && _curNpcStar < 2)
            {
                // One star: cur = (npc/total - req[0]) / req[1]. With 12 of 20, req[0] 0.4 and
                // req[1] 0.4, cur is 0.5, so the bar ends at 0.4995 after 0.75 seconds.
                float cur = ((float)_counter.NpcCount / (float)_counter.TotalNpcCount - reward.conditionRequirement[0]) / reward.conditionRequirement[1];
                _npcCountEndValue = NpcOneStarValue + cur * NpcOneStarValue;
                float time = NpcEachCountTime + cur * NpcEachCountTime;
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", _npcCountEndValue, "time", time, "onUpdate", "OnUpdateNewCounterEffect", "onComplete", "OnCompleteNewNpcNext", "onCompleteTarget", this.gameObject));
            }
            else if (_curNpcStar >= 2 && _curNpcStar < NpcStarCount)
            {
                // Two stars: the progress past the first two requirements over req[2] adds up to
                // one more third; the base time is two thirds' worth, 1.0 seconds.
                float cur = ((float)_counter.NpcCount / (float)_counter.TotalNpcCount - reward.conditionRequirement[0] - reward.conditionRequirement[1]) / reward.conditionRequirement[2];
                _npcCountEndValue = NpcTwoStarsValue + cur * NpcOneStarValue;
                float time = NpcEachCountTime * 2 + cur * NpcEachCountTime;
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", _npcCountEndValue, "time", time, "onUpdate", "OnUpdateNewCounterEffect", "onComplete", "OnCompleteNewNpcNext", "onCompleteTarget", this.gameObject));
            }
            else if (_curNpcStar >= 3)
            {
                // Three stars fill the bar to 1 over NpcCountStarTime.
                _npcCountEndValue = NpcThreeStarsValue;
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", NpcThreeStarsValue, "time", NpcCountStarTime, "onUpdate", "OnUpdateNewCounterEffect", "onComplete", "OnCompleteNewNpcNext", "onCompleteTarget", this.gameObject));
            }
        }
    }

    /// <summary>
    /// Plays an icon's effect only when the tween reaches a new index, so each icon fires once.
    /// </summary>
    private void OnUpdateNpcEffect(int value)
    {
        if(_curNpcIndex != value)
        {
            _curNpcIndex = value;
            _npcCountInfos[_curNpcIndex].NpcEffect();
        }
    }

    /// <summary>
    /// Fires star 1 and star 2 as the bar passes their fractions; star 3 fires only in the
    /// completion, since the bar reaches 1 at the very end.
    /// </summary>
    private void OnUpdateNewCounterEffect(float value)
    {
        _npcBarSlider.value = value;

        if(!_npcCountStarEffects[0].IsEffect && value >= NpcOneStarValue)
        {
            _npcCountStarEffects[0].Effect();
        }
        if (!_npcCountStarEffects[1].IsEffect && value >= NpcTwoStarsValue)
        {
            _npcCountStarEffects[1].Effect();
        }
    }

    /// <summary>
    /// Advances the stage, plays the matching star and resets the others, then runs the next stage.
    /// </summary>
    private void OnCompleteNpcEffect()
    {
        _curNpcStar += 1;
        if (_curNpcStar < NpcStarCount)
        {
            for (int i = 0; i < _npcStarInfos.Count; i++)
            {
                if (i == _curNpcStar)
                {
                    _npcStarInfos[i].StarEffect();
                }
                else
                {
                    _npcStarInfos[i].Reset();
                }
            }
        }
        NpcCounterEffect();
    }

    private void OnCompleteNpcNext()
    {
        CoinCountEffect();
    }

    /// <summary>
    /// Snaps the bar to its target and fires any stars not yet fired, then continues the chain with
    /// coins.
    /// </summary>
    private void OnCompleteNewNpcNext()
    {
        _npcBarSlider.value = _npcCountEndValue;

        if (!_npcCountStarEffects[0].IsEffect && _npcCountEndValue >= NpcOneStarValue)
        {
            _npcCountStarEffects[0].Effect();
        }
        if (!_npcCountStarEffects[1].IsEffect && _npcCountEndValue >= NpcTwoStarsValue)
        {
            _npcCountStarEffects[1].Effect();
        }
        if (!_npcCountStarEffects[2].IsEffect && _npcCountEndValue >= NpcThreeStarsValue)
        {
            _npcCountStarEffects[2].Effect();
        }

        CoinCountEffect();
    }

    /// <summary>
    /// Only the new counter snaps; the older one keeps whatever state it stopped in.
    /// </summary>
    private void FinishNpcCountAtOnce()
    {
        LevelInfo level = _scene.CurrentLevel;
        LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(level.ParentChapter.Id)[level.Rank].Reward;

        if (_npcCountNewObj != null)
        {
            _npcBarSlider.value = _npcCountEndValue;

            if (!_npcCountStarEffects[0].IsEffect && _npcCountEndValue >= NpcOneStarValue)
            {
                _npcCountStarEffects[0].Effect();
            }
            if (!_npcCountStarEffects[1].IsEffect && _npcCountEndValue >= NpcTwoStarsValue)
            {
                _npcCountStarEffects[1].Effect();
            }
            if (!_npcCountStarEffects[2].IsEffect && _npcCountEndValue >= NpcThreeStarsValue)
            {
                _npcCountStarEffects[2].Effect();
            }
        }
    }
    #endregion


    #region TimeAttack
    /// <summary>
    /// Counts the time left up from 0 over 1.5 seconds and completes into the coin count.
    /// </summary>
    private void TimePointEffect()
    {
        _curTimeRate = 0;

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", _counter.LeftTimeAttack, "time", _timeTime, "onUpdate", "OnUpdateTimeEffect", "onComplete", "OnCompleteTimeNext", "onCompleteTarget", this.gameObject));
    }

    private void OnCompleteTimeNext()
    {
        CoinCountEffect();
    }

    /// <summary>
    /// Values under 10 are padded with a leading 0, so 7 shows as 07. The bar is the value over
    /// FinishParamAmount: 30 of 60 is 0.5. The else-if chain celebrates at most one threshold per
    /// update, and the shader value is capped at 1.
    /// </summary>
    private void OnUpdateTimeEffect(float value)
    {
        if( value < 10 )
        {
            _guitimelabel.text = "0" + ((int)value).ToString();
        }
        else
        {
         _guitimelabel.text = ((int)value).ToString();
        }
            
        float barValue = value / _scene.CurrentLevel.FinishParamAmount;
        if( barValue > _levelReward.timeRequirement[0] && _curTimeRate < _levelReward.timeRequirement[0] )
        {
            _curTimeRate = _levelReward.timeRequirement[0];
            for (int i = 0; i < _timeStarEarnedParticles.Length; i++)
            {
                _timeStarEarnedParticles[i].Play();
            }
        }
        else if (barValue > _levelReward.timeRequirement[1] && _curTimeRate < _levelReward.timeRequirement[1])
        {
            _curTimeRate = _levelReward.timeRequirement[1];
            for (int i = 0; i < _timeStarEarnedParticles.Length; i++)
            {
                _timeStarEarnedParticles[i].Play();
            }
        }
        else if (barValue > _levelReward.timeRequirement[2] && _curTimeRate < _levelReward.timeRequirement[2])
        {
            _curTimeRate = _levelReward.timeRequirement[2];
            for (int i = 0; i < _timeStarEarnedParticles.Length; i++)
            {
                _timeStarEarnedParticles[i].Play();
            }
        }

        _guiTimeCircle.material.SetFloat("_TimeValue", barValue >= 1 ? 1 : barValue);
    }

    /// <summary>
    /// Writes the final time and bar without playing the threshold particles.
    /// </summary>
    private void FinishTimeCountAtOnce()
    {
        if (_counter.LeftTimeAttack < 10)
        {
            _guitimelabel.text = "0" + ((int)_counter.LeftTimeAttack).ToString();
        }
        else
        {
            _guitimelabel.text = ((int)_counter.LeftTimeAttack).ToString();
        }

        float barValue = _counter.LeftTimeAttack / _scene.CurrentLevel.FinishParamAmount;
        _guiTimeCircle.material.SetFloat("_TimeValue", barValue >= 1 ? 1 : barValue);
    }
    #endregion

    #region Monster Exp
    /// <summary>
    /// Sets the bar to the start experience over the EXP of _startLevel, and shows the upgrade
    /// label instead of the exp label when the start is already full and the monster can level up.
    /// </summary>
    private void MonsterExpInit()
    {
        MRMonsterProfile monProf = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START);
        MonsterLevelInfo levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(monProf.MonsterID, _startLevel);

        MRHelper.MRShowController(_labelExp);
        MRHelper.MRHideController(_labelUpgrade);

        _curExpText.text = ((int)_startExp).ToString();
        _nextExpText.text = levelInfo.EXP.ToString();

        _expSlider.value = (float)_startExp / (float)levelInfo.EXP;

        if ( _startExp == levelInfo.EXP && _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START).CanLevelUp )
        {
            MRHelper.MRHideController(_labelExp);
            MRHelper.MRShowController(_labelUpgrade);
		}
		else
		{
			MRHelper.MRShowController(_labelExp);
		    MRHelper.MRHideController(_labelUpgrade);	
		}
    }

    /// <summary>
    /// Same level: one tween from start to end experience, completing into OnCompleteExpNext.
    /// Higher end level: tween to this level's cap, then OnCompleteExpEffect raises the level and
    /// repeats. Neither branch runs when _startLevel is above _endLevel.
    /// </summary>
    private void MonsterExpEffect()
    {
        MRMonsterProfile monProf = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START);
        MonsterLevelInfo levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(monProf.MonsterID, _startLevel);

        _curExpText.text = ((int)_startExp).ToString();
        _nextExpText.text = levelInfo.EXP.ToString();

        _limitExp = levelInfo.EXP;

        if (_startLevel == _endLevel)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", _startExp, "to", _endExp, "time", _expTime, "onUpdate", "OnUpdateExpEffect", "onComplete", "OnCompleteExpNext", "onCompleteTarget", this.gameObject));
        }
        else if (_startLevel < _endLevel)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", _startExp, "to", (float)levelInfo.EXP, "time", _expTime, "onUpdate", "OnUpdateExpEffect", "onComplete", "OnCompleteExpEffect", "onCompleteTarget", this.gameObject));
        }
    }

    private void OnUpdateExpEffect(float value)
    {
        _curExpText.text = ((int)value).ToString();
        _expSlider.value = (float)value / (float)_limitExp;
    }

    /// <summary>
    /// The next level's fill starts from zero experience.
    /// </summary>
    private void OnCompleteExpEffect()
    {
        _startLevel += 1;
        _startExp = 0;

        MonsterExpEffect();
    }

    /// <summary>
    /// Clears _inCount, so the next button press leaves; it shows the upgrade label when the
    /// monster is full and can level up, then starts the XP transfer that MRUpdate watches.
    /// </summary>
    private void OnCompleteExpNext()
    {
        _inCount = false;
        MRMonsterProfile monProf = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START);
        MonsterLevelInfo levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(monProf.MonsterID, _startLevel);
        if ( monProf.Experience == levelInfo.EXP && monProf.CanLevelUp )
        {
			MRHelper.MRHideController(_labelExp);
            MRHelper.MRShowController(_labelUpgrade);
        }

        TransferExpEffect();
    }

    /// <summary>
    /// Snaps the monster bar and labels to the stored profile and the character bar to its
    /// fraction, stops the bar particles and hides the XP transfer, so MRUpdate no longer triggers
    /// the next step.
    /// </summary>
    private void FinishExpCountAtOnce()
    {
        MRMonsterProfile monProf = _characterProfile.GetMRMonsterProfile(Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START);
        MonsterLevelInfo levelInfo = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(monProf.MonsterID, monProf.Level);

        _curExpText.text = ((int)monProf.Experience).ToString();
        _nextExpText.text = levelInfo.EXP.ToString();

        _expSlider.value = (float)monProf.Experience / (float)levelInfo.EXP;

        if (monProf.Experience == levelInfo.EXP)
        {
            MRHelper.MRHideController(_labelExp);
            MRHelper.MRShowController(_labelUpgrade);
        }
		_expMaterial.SetTextureOffset("_MainTex", new Vector2((float)Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience / (float)GrowUpInfoMgr.GetInstance().GetExpByLevel(Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel), 0f));
		OnCompleteExpGrowEffect();
		
		if(_transferXpObj != null)
		{
			_transferXpObj.SetActive(false);
		}
    }

    private void TransferExpEffect()
    {
        if(_transferXpObj != null)
        {
            _transferXpObj.SetActive(true);
        }
    }
	#endregion
	
	#region CharGrow
	/// <summary>
	/// Grows the character bar over 1 second from its current texture offset to the new experience
	/// fraction, with both bar particles playing.
	/// </summary>
	private void GrowExpEffect()
	{
		float startBarValue = _expMaterial.GetTextureOffset("_MainTex").x;
        float endBarValue = (float)Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience / (float)GrowUpInfoMgr.GetInstance().GetExpByLevel(Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel);

		iTween.ValueTo(gameObject, iTween.Hash("from", startBarValue, "to", endBarValue, "time", 1.0f, "onUpdate", "OnUpdateExpGrowEffect", "onComplete", "OnCompleteExpGrowEffect", "onCompleteTarget", this.gameObject));
		if(_expGrowParticle != null)
		{
			_expGrowParticle.Play();
		}
		if(_expGrowLevelParticle != null)
		{
			_expGrowLevelParticle.Play();
		}
	}
	
	private void OnUpdateExpGrowEffect(float value)
	{
		_expMaterial.SetTextureOffset("_MainTex", new Vector2(value, 0f));
		// The level particle moves along x with the bar through the linear factors set in MRStart.
		_expGrowLevelParticle.transform.localPosition = new Vector3(_growFactorA*value+_growFactorB, _expGrowLevelParticle.transform.localPosition.y, _expGrowLevelParticle.transform.localPosition.z);
	}
	
	private void OnCompleteExpGrowEffect()
	{
		if(_expGrowLevelParticle != null)
		{
			_expGrowLevelParticle.Stop();
		}
		if(_expGrowParticle != null)
		{
			_expGrowParticle.Stop();
		}
	}
	#endregion

    #region Energy
    /// <summary>
    /// Lit slots at or above the fatigue count play their use effect, and unlit slots below it
    /// light: with fatigue 3, slots 0 to 2 end lit and 3 to 9 dark.
    /// </summary>
    private void RefreshEnergy()
    {
        if (!_isEnergySpawn)
            return;

        int id = Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);

        int fatiguelimit = monsterProfile.currentfatigueLimit;

        int currentFatige = 0;
        if (monsterProfile == null)
        {
            monsterProfile = new MRMonsterProfile(id);
            currentFatige = fatiguelimit;
        }
        else
        {
            currentFatige = monsterProfile.currentfatigue;
        }


        for (int i = 0; i < ENERGYBARCOUNT; ++i)
        {
            if (_energyPFXList[i].On && i > (currentFatige - 1))
            {
                _energyPFXList[i].EnergyUse(this);
            }
            else if (!_energyPFXList[i].On && i <= (currentFatige - 1))
            {
                _energyPFXList[i].EnergyGain(this);
            }
        }
    }

    /// <summary>
    /// Coroutine that spawns one slot every 0.075 seconds up to the monster's fatigue limit, lit
    /// below the current fatigue and dark from there on.
    /// </summary>
    public IEnumerator StartEnergySpawn()
    {
        _isEnergySpawn = true;

        _energyBarPFX.SetActive(true);
		
        int id = Singleton<MRData>.Instance.UserProfile.OwnSelectedCharacterID + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);

        int fatiguelimit = monsterProfile.currentfatigueLimit;

        int currentFatige = 0;
        if (monsterProfile == null)
        {
            monsterProfile = new MRMonsterProfile(id);
            currentFatige = fatiguelimit;
        }
        else
        {
            currentFatige = monsterProfile.currentfatigue;
        }

        for (int i = 0; i < fatiguelimit; ++i)
        {
            if (i < currentFatige)
            {
                _energyPFXList[i].EnergySpawn(true, this);
            }
            else
            {
                _energyPFXList[i].EnergySpawn(false, this);
            }
            
            yield return new WaitForSeconds(0.075f);
        }
    }

    /// <summary>
    /// Stops every slot's particles and hides the energy bar.
    /// </summary>
    public void StopEnergySpawn()
    {
        _isEnergySpawn = false;
        for (int i = 0; i < ENERGYBARCOUNT; ++i)
        {
            _energyPFXList[i].StopAll();
        }
        _energyBarPFX.SetActive(false);
    }

    /// <summary>
    /// Takes one fatigue from the profile, then plays the use effect on the highest lit slot only.
    /// </summary>
    private void UseEnergy()
    {
		Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
		
        if (_energyBarPFX != null)
        {
            for (int i = (ENERGYBARCOUNT-1); i >= 0; --i)
            {
                if (_energyPFXList[i].On)
                {
                    _energyPFXList[i].EnergyUse(this);
                    break;
                }
            }
        }
    }

	#endregion
	
    /// <summary>
    /// Stops every tween and coroutine on this object and snaps all counts in mode value 0 and
    /// TimeAttack; in other modes only the character bar is snapped.
    /// </summary>
    private void FinishCountEffectAtOnce()
    {
        iTween.Stop(gameObject);
        StopAllCoroutines();

        if ((int)_scene.CurrentLevel.Mode == 0)
        {
            StopCoroutine(CoinTransferEffect());
            StopCoroutine(CrystalTransferEffect());

            FinishNpcCountAtOnce();
            FinishCoinCountAtOnce();
            FinishCrystalCountAtOnce();
            FinishScoreCountAtOnce();
			FinishExpCountAtOnce();
        }
        else if (_scene.CurrentLevel.Mode == MRMode.TimeAttack)
        {
            StopCoroutine(CoinTransferEffect());
            StopCoroutine(CrystalTransferEffect());
			
            FinishTimeCountAtOnce();
            FinishCoinCountAtOnce();
            FinishCrystalCountAtOnce();
            FinishScoreCountAtOnce();
            FinishExpCountAtOnce();
        }
        else
        {
			// update exp
			_expMaterial.SetTextureOffset("_MainTex", new Vector2((float)Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience / (float)GrowUpInfoMgr.GetInstance().GetExpByLevel(Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel), 0f));
			OnCompleteExpGrowEffect();
        }

        _winEffectTime = WINEFFECTTIME;
    }

	#endregion
	
	#region UI Functions
    #region Button OnClick
    /// <summary>
    /// False turns off the header buy-button colliders, true turns them back on.
    /// </summary>
    public void SetNeedlevelUpCondition(bool isNeed = false)
	{
		if (!isNeed)
	    {
	        _guiBuyCoinButton.GetComponent<BoxCollider>().enabled = false;
	        _guiBuyCrystalButton.GetComponent<BoxCollider>().enabled = false;
	        _guiBuyTiresButton.GetComponent<BoxCollider>().enabled = false;
	    }
	    else
	    {
	        _guiBuyCoinButton.GetComponent<BoxCollider>().enabled = true;
	        _guiBuyCrystalButton.GetComponent<BoxCollider>().enabled = true;
	        _guiBuyTiresButton.GetComponent<BoxCollider>().enabled = true;
		}
	}	

	#region WinLose press
	/// <summary>
	/// With internet, in the English setup, before any ad, without a pending level-up and after the
	/// tutorial, the first press shows one interstitial and returns; OnAdFinish then calls
	/// LoadLevel on success. Otherwise it goes straight to LoadLevel.
	/// </summary>
	private void onNextButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if (NetworkUtility.HasInternet())
            {
                if (Global.language == LanguageENUM.ENGLISH && !_isShowAd && !needlevelup && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished)
                {
                    _isShowAd = true;
                    Singleton<MRAdFyber>.Instance.ShowInterstitial();
                    Singleton<MRAdFyber>.Instance.AdFinishedSuccess += OnAdFinish;
                    return;
                }
                else
                {
                    LoadLevel();
                }
            }
            else
            {
                LoadLevel();
            }

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }

    /// <summary>
    /// Leaves only when counting is over or skippable; during a count the first call snaps
    /// everything and clears _inCount. A pending level-up keeps the popup up and turns off the buy
    /// buttons before handing over to onCloseFriendListPress.
    /// </summary>
    private void LoadLevel()
    {
        if ((_skipCount && _nextButtonEffect) || !_inCount)
        {
            if(needlevelup)
            {
                SetNeedlevelUpCondition(false);
            }
            else
            {
                _uiManager.hidePopUI(MRUIType.UIWinLose, 0);
            }
            _highScoreList.HideHighScore();
            onCloseFriendListPress(gameObject, true);

            _nextButtonEffect = false;
        }
        else if (_inCount)
        {
            _inCount = false;
            FinishCountEffectAtOnce();
        }
    }

    /// <summary>
    /// Same two-press gate as LoadLevel, but leaves for the monster upgrade screen.
    /// </summary>
    private void OnUpgradeButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if ((_skipCount && _nextButtonEffect) || !_inCount)
            {
                if (needlevelup)
                {
                    SetNeedlevelUpCondition(false);
                }
                else
                {
                    _uiManager.hidePopUI(MRUIType.UIWinLose, 0);
                }
                _highScoreList.HideHighScore();
                ChangeSceneToUpgrade();
                _nextButtonEffect = false;
            }
            else if( _inCount)
            {
                _inCount = false;
                FinishCountEffectAtOnce();
            }

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }

    /// <summary>
    /// With a level-up pending it picks the next scene by whether the monster can level up and
    /// opens the exp-up UI. Otherwise it fades in and, once faded, destroys the shadow manager's
    /// object and loads the stage scene, also setting the stage start screen for chapter 0.
    /// </summary>
    private void onCloseFriendListPress(GameObject obj, bool pressed)
    {
        if (needlevelup)
        {
            needlevelup = false;
            if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.CanLevelUp)
            {
                Global.loadName = "MonsterSelection2";
                Global.startType = MRUIType.UIMonsterInfo;
            } 
            else
            {
                Global.loadName = MRHelper.getStageScene();
                Global.startType = MRUIType.UIStageSlection;
            }
            ((MRUILevelUP)_uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUp)]).SetButtonPress(false);
            _uiManager.openTopUI(MRUIType.UIExpUp, 0.5f);
        }
        else
        {
            MRFadeInOut fadeIn = MRScene.Instance.FadeInOut;

            fadeIn.FadeIn();
            fadeIn.ShowLabel(false);

            fadeIn.onFadeIn = delegate()
            {
                GameObject shadowObj = FS_ShadowManager.Manager().gameObject;
                // destory all UI
                DestroyObject(shadowObj);

                if (Global.selectedChapter == CampaignInfoMgr.GetInstance().GetChapterById(0))
                {
                    Global.startType = MRUIType.UIStage;
                    Global.loadName = MRHelper.getStageScene();
                }
                else
                {
                    Global.loadName = MRHelper.getStageScene();
                }
                Application.LoadLevel(Global.loadName);
            };
        }
    }

    /// <summary>
    /// Installs a close handler that reopens this popup, then swaps this popup for the coin shop.
    /// </summary>
    private void OnBuyCoinButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRCoinShop ui = (MRCoinShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UICoinShop)];
            UIEventListener.Get(ui.CloseBtn).onClick = this.CoinOpenWinLoseAgain;

            _uiManager.hidePopUI(MRUIType.UIWinLose, 0);
            _uiManager.openPopUI(MRUIType.UICoinShop, 0);
            _highScoreList.HideHighScore();

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }
    
    /// <summary>
    /// Reopens this popup after the shop closes and refreshes the header totals, which a purchase
    /// may have changed.
    /// </summary>
    private void CoinOpenWinLoseAgain(GameObject obj)
    {
        _uiManager.hidePopUI(MRUIType.UICoinShop, 0);
        _uiManager.openPopUI(MRUIType.UIWinLose, 0);
        _highScoreList.ShowHighScore();
		
        RefreshUserInfo();
        
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    private void OnBuyCrystalButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRCrystalShop ui = (MRCrystalShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UICrystalShop)];
            UIEventListener.Get(ui.CloseBtn).onClick = this.CrystalOpenWinLoseAgain;

            _uiManager.hidePopUI(MRUIType.UIWinLose, 0);
            _uiManager.openPopUI(MRUIType.UICrystalShop, 0);
            _highScoreList.HideHighScore();

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }
    
    private void CrystalOpenWinLoseAgain(GameObject obj)
    {
        _uiManager.hidePopUI(MRUIType.UICrystalShop, 0);
        _uiManager.openPopUI(MRUIType.UIWinLose, 0);
        _highScoreList.ShowHighScore();
		
        RefreshUserInfo();
        
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    private void OnBuyTiresButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRUITiresShop ui = (MRUITiresShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UITiresShop)];
            UIEventListener.Get(ui.CloseBtn).onClick = this.TiresOpenWinLoseAgain;

            _uiManager.hidePopUI(MRUIType.UIWinLose, 0);
            _uiManager.openPopUI(MRUIType.UITiresShop, 0);
            _highScoreList.HideHighScore();

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }
    
    /// <summary>
    /// Also refreshes the energy slots, since buying tries changes fatigue.
    /// </summary>
    private void TiresOpenWinLoseAgain(GameObject obj)
    {
        _uiManager.hidePopUI(MRUIType.UITiresShop, 0);
        _uiManager.openPopUI(MRUIType.UIWinLose, 0);
        _highScoreList.ShowHighScore();

        RefreshUserInfo();
		RefreshEnergy();
        
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Leaves for MonsterSelection2, opening the buy screen during the tutorial and the info screen
    /// after it. With a level-up pending it sets the target and opens the exp-up UI instead of
    /// fading out.
    /// </summary>
    private void ChangeSceneToUpgrade()
    {
        if (needlevelup)
        {
            if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.CanLevelUp)
            {
                Global.loadName = "MonsterSelection2";
                if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished)
                {
                    Global.startType = MRUIType.UIMonsterBuy;
                }
                else
                {
                    Global.startType = MRUIType.UIMonsterInfo;
                }
            }
            else
            {
                Global.loadName = MRHelper.getStageScene();
                Global.startType = MRUIType.UIStageSlection;
            }
            
            needlevelup = false;
            ((MRUILevelUP)_uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUp)]).SetButtonPress(false);
            _uiManager.openTopUI(MRUIType.UIExpUp, 0.5f);
        }
        else
        {
            MRFadeInOut fadeIn = MRScene.Instance.FadeInOut;

            fadeIn.FadeIn();
            fadeIn.ShowLabel(false);

            fadeIn.onFadeIn = delegate()
            {
                GameObject obj = FS_ShadowManager.Manager().gameObject;
                // destory all UI
                DestroyObject(obj);

                Global.loadName = "MonsterSelection2";
                if (Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished)
                {
                    Global.startType = MRUIType.UIMonsterBuy;
                }
                else
                {
                    Global.startType = MRUIType.UIMonsterInfo;
                }
                Application.LoadLevel(Global.loadName);
            };
        }
    }

    /// <summary>
    /// Without internet a tip with language text 386 is shown; otherwise a video is requested, and
    /// OnAdFinish awards the crystals only when it succeeds.
    /// </summary>
    private void onWatchAdButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if (!NetworkUtility.HasInternet())
            {
                _uiManager.openTopUI(MRUIType.UITip, 0.0f);
                string str = Singleton<MRLanguage>.Instance.GetText(386);
                ((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(str);
                return;
            }

            if (Singleton<MRAdFyber>.Instance.ShowVideo())
            {
                Singleton<MRAdFyber>.Instance.AdFinishedSuccess += OnAdFinish;
            }
            else
            {
                _uiManager.openTopUI(MRUIType.UITip, 0.0f);
                string str = "YOUR NETWORK IS BAD, Can't Get Reward!";
                ((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(str);
            }
        }
    }

    /// <summary>
    /// Logs a retry with the mode, level and equipped items. A pending level-up snaps the counts
    /// and opens the exp-up UI. With no fatigue left the tries shop opens with replay and close
    /// callbacks. Otherwise the race resets and restarts after one fatigue is used.
    /// </summary>
    private void onReplayButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            #region Analytics
            LevelInfo level = _scene.CurrentLevel;
            
            Dictionary<string, string> evParams = new Dictionary<string, string>();
            evParams.Add("game_mode", level.Mode.ToString());
            evParams.Add("level_name", level.Gameplay);
            evParams.Add("monster_id", Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID.ToString());
            
            List<MREquippedItem> equipmentItems = Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems;
            for (int i = 0; i < equipmentItems.Count; ++i)
            {
                evParams["equipped_item_" + i] = equipmentItems[i].Item;
            }
            
            Singleton<MRAnalytics>.Instance.LogEvent("level_retry", evParams);
            #endregion
            
            _highScoreList.HideHighScore();
			
			if(needlevelup)
			{
				FinishCountEffectAtOnce();
				
				SetNeedlevelUpCondition(false);
				needlevelup = false;
				((MRUILevelUP)_uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUp)]).SetButtonPress(true);
				_uiManager.openTopUI(MRUIType.UIExpUp, 0.5f);
			}
			else
			{
                if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue <= 0)
                {
                    if (_curWin)
                    {
                        FinishCountEffectAtOnce();
                    }
                    resetFlyEffect();

                    MRUITiresShop TiresUI = (MRUITiresShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UITiresShop)];
                    TiresUI.SuccessAction(onFatigueReplayClick, onFatigueCloseClick);

                    MRCrystalShop uis = (MRCrystalShop)_uiManager.UIs[Convert.ToInt32(MRUIType.UICrystalShop)];
                    UIEventListener.Get(uis.CloseBtn).onClick = this.openReplayAgain;

                    // Leaving this popup for the tries shop returns here without restarting the
                    // race.
                    _uiManager.hidePopUI(MRUIType.UIWinLose, 0.1f);
                    _uiManager.openPopUI(MRUIType.UITiresShop, 0.5f);

                    MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
                    return;
                }

                // Parks the podium, clears effects and transfers, restores the in-game HUD and
                // greys the stars before restarting.
                MRReset();
                WinEffectReset();
                resetFlyEffect();

                ingame.gameObject.SetActive(true);
                _scene.SceneGUI.ScoreGoldPanel.SetActive(true);

                foreach (GameObject star in guiStars)
                {
                    if (star != null)
                    {
                        //Gui_Star
                        star.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.863f);
                        star.GetComponent<UISprite>().spriteName = "Star_Grey_WinPanel";
                    }
                }

                UseEnergy();

				_uiManager.hidePopUI(MRUIType.UIWinLose, 0.3f);
				MRScene.Instance.Restart();
			}
            
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }

    #endregion

    public void ReShowCommonUI()
    {
        ingame.gameObject.SetActive(true);
        _scene.SceneGUI.ScoreGoldPanel.SetActive(true);
    }

	/// <summary>
	/// The collider is off for the duration of the press so that a second tap cannot start another
	/// share. The screenshot file name and the image path both use pass.png under the persistent
	/// data path.
	/// </summary>
	private void onFacebookButtonPress(GameObject obj, bool pressed)
	{
        if (pressCheck(obj, pressed))
        {
			obj.GetComponent<Collider>().enabled = false;

            String path = Application.persistentDataPath + "/pass.png";
            Application.CaptureScreenshot("pass.png");

            cn.sharesdk.unity3d.ShareContent content = new cn.sharesdk.unity3d.ShareContent();
            content.SetImagePath(path);
            content.SetShareType((int)(cn.sharesdk.unity3d.ContentType.Image));
            content.SetTitle("MR");
            
            Singleton<GameManager>.Instance.ShareSDK.ShareContent(cn.sharesdk.unity3d.PlatformType.WeChatMoments, content);

            Debug.Log("Share on wechat ");

			obj.GetComponent<Collider>().enabled = true;
        }
    }
    #endregion
    #region Diverse
    /// <summary>
    /// Activating the strip also refreshes its totals, level and bar.
    /// </summary>
    public void SetGuiExpObjActive(bool isActive)
    {
        _guiExpObj.SetActive(isActive);
        if (isActive)
        {
            RefreshUserInfo();
        }
    }

    /// <summary>
    /// When a podium was used, it goes back off view and the runner returns to its local origin and
    /// can move again.
    /// </summary>
    public override void MRReset()
    {
        if (monsterStand != null)
        {
            monsterStand.transform.localPosition = new Vector3(1000, 1000, 1000);

            _scene.mainRunner.transform.localPosition = Vector3.zero;
            _scene.GetMainRunnerController().Runner._stop = false;
        }
    }

    //Fatigue press
    private void onFatigueReplayClick()
    {
		if(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue > 0)
		{
			MRScene.Instance.Restart();
			
			Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
			ReShowCommonUI();
			_uiManager.hidePopUI(MRUIType.UITiresShop, 0.3f);
		}
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }
    /// <summary>
    /// Closing the tries shop brings back this popup and the high-score list with the in-game HUD
    /// hidden.
    /// </summary>
    private void onFatigueCloseClick()
    {
		ingame.gameObject.SetActive(false);
		_highScoreList.ShowHighScore();
        _uiManager.openPopUI(MRUIType.UIWinLose, 0.3f);

        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }
    /// <summary>
    /// Closing the crystal shop here leads back to the tries shop.
    /// </summary>
    private void openReplayAgain(GameObject obj)
    {
        _uiManager.hidePopUI(MRUIType.UICrystalShop, 0.3f);
        _uiManager.openPopUI(MRUIType.UITiresShop, 0.5f);
    }
	
	/// <summary>
	/// Reports the summed best score under the overall board with the Special mode.
	/// </summary>
	private void UpdateGameCenterScores()
	{
        Singleton<MRGameCenter>.Instance.ReportScore("overall", MRMode.Special, _totalScore);
	}

    #endregion

    #endregion

    #region New Advertise In WinPanel
    /// <summary>
    /// One advertise slot: Obj is the pressable background, Pos the anchor that the chosen shop
    /// item is moved under, and the cost objects show either the coin price or the crystal price.
    /// </summary>
    private class MRUIAdvertiseItem
    {
        public GameObject Obj;
        public GameObject Pos;
        public UILabel ItemName;
        public UILabel ItemState;

        public GameObject ItemCoinObj;
        public UILabel ItemCostCoin;

        public GameObject ItemCrystalObj;
        public UILabel ItemCostCrystal;

        public MRShopUIItem ShopItem;

        public MRUIAdvertiseItem()
        {

        }
    }

    private void CheckShowAdvertise()
    {
        // A chapter's last level builds no advertise items (see MRStart).
        if (_advertiseItemsObj == null)
        {
            return;
        }
        // Hidden while a help monster is used or the tutorial is unfinished; otherwise a fresh
        // random set of items is chosen.
        if(Global.UseHelpMonster || Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished)
        {
            _advertiseItemsObj.SetActive(false);
        }
        else
        {
            SetRandomAdvertiseItems();
        }
    }

    private void InitAdvertiseItems()
    {
        InitShowUIItems();
        InstantiateItemByInfo();
    }
    
    /// <summary>
    /// Slot parts are named Item00_BG, Item00, Label_Item00 and so on for each slot. The Chinese
    /// setup swaps the name label to the Chinese TrueType font.
    /// </summary>
    private void InitShowUIItems()
    {
        _advertiseItemsObj = MRHelper.FindInChildren(_winPanel, "AdvertiseItems", true);

        for (int i = 0; i < _adItemCount; i ++)
        {
            MRUIAdvertiseItem advertiseItems = new MRUIAdvertiseItem();
            if (i < ENERGYBARCOUNT)
            {
                advertiseItems.Obj = MRHelper.FindInChildren(_advertiseItemsObj, "Item0" + i.ToString() + "_BG");
                advertiseItems.Pos= MRHelper.FindInChildren(advertiseItems.Obj, "Item0" + i.ToString());
                advertiseItems.Pos.transform.localScale = Vector3.one;
                advertiseItems.ItemName = MRHelper.FindInChildren(advertiseItems.Obj, "Label_Item0" + i.ToString()).GetComponent<UILabel>();
                if (Global.language == LanguageENUM.CHINESE)
                {
                    advertiseItems.ItemName.bitmapFont = null;
                    advertiseItems.ItemName.trueTypeFont = Singleton<MRLanguage>.Instance.chineseTTF;
                }
                advertiseItems.ItemState = MRHelper.FindInChildren(advertiseItems.Obj, "Label_ItemStats0" + i.ToString()).GetComponent<UILabel>();
                advertiseItems.ItemCoinObj = MRHelper.FindInChildren(advertiseItems.Obj, "Label_ItemCostCoin0" + i.ToString(), true);
                if (advertiseItems.ItemCoinObj != null)
                {
                    advertiseItems.ItemCostCoin = advertiseItems.ItemCoinObj.GetComponent<UILabel>();
                }

                advertiseItems.ItemCrystalObj = MRHelper.FindInChildren(advertiseItems.Obj, "Label_ItemCostCrystal0" + i.ToString(), true);
                if (advertiseItems.ItemCrystalObj != null)
                {
                    advertiseItems.ItemCostCrystal = advertiseItems.ItemCrystalObj.GetComponent<UILabel>();
                }
            }
            else
            {
                advertiseItems.Obj = MRHelper.FindInChildren(_advertiseItemsObj, "Item" + i.ToString() + "_BG");
                advertiseItems.Pos= MRHelper.FindInChildren(advertiseItems.Obj, "Item" + i.ToString());
                advertiseItems.Pos.transform.localScale = Vector3.one;
                advertiseItems.ItemName = MRHelper.FindInChildren(advertiseItems.Obj, "Label_Item" + i.ToString()).GetComponent<UILabel>();
                if (Global.language == LanguageENUM.CHINESE)
                {
                    advertiseItems.ItemName.bitmapFont = null;
                    advertiseItems.ItemName.trueTypeFont = Singleton<MRLanguage>.Instance.chineseTTF;
                }
                advertiseItems.ItemState = MRHelper.FindInChildren(advertiseItems.Obj, "Label_ItemStats" + i.ToString()).GetComponent<UILabel>();
                advertiseItems.ItemCoinObj = MRHelper.FindInChildren(advertiseItems.Obj, "Label_ItemCostCoin" + i.ToString(), true);
                if (advertiseItems.ItemCoinObj != null)
                {
                    advertiseItems.ItemCostCoin = advertiseItems.ItemCoinObj.GetComponent<UILabel>();
                }

                advertiseItems.ItemCrystalObj = MRHelper.FindInChildren(advertiseItems.Obj, "Label_ItemCostCrystal" + i.ToString(), true);
                if (advertiseItems.ItemCrystalObj != null)
                {
                    advertiseItems.ItemCostCrystal = advertiseItems.ItemCrystalObj.GetComponent<UILabel>();
                }
            }
            UIEventListener.Get(advertiseItems.Obj).onPress = this.OnAdvertiseItemPress;
            _advertiseItems.Add(advertiseItems);
        }
        
    }

    /// <summary>
    /// Builds a hidden holder for each head, hand and feet item whose first MonsterID is the
    /// current monster and whose reward monster is not it, skipping items already bought or
    /// equipped. Each holder gets an MRShopUIItem and, when found, its MenuItem_ model scaled to
    /// 219.
    /// </summary>
    private void InstantiateItemByInfo()
    {
        MonsterInfo monsterInfo = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.GetMonsterInfo;
        for(int i = (int)ShopEnum.HEAD; i <= (int)ShopEnum.FEET; ++i)
        {
            ShopInfo[] shopInfos = ShopInfoMgr.GetInstance().getInfoByType((ShopEnum)i);
            for(int j = 0; j < shopInfos.Length; ++j)
            {
                if(shopInfos[j].MonsterID[0] != monsterInfo.Id || shopInfos[j].RewardMonster == monsterInfo.Id)
                {
                    continue;
                }

                MRMonsterItemShopCollect collect = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopCollect(monsterInfo.Id);
                MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetItemShopProfile(collect, shopInfos[j].Id);
                if(profile.ItemState == ItemState.BUY || profile.ItemState == ItemState.EQUIP)
                {
                    continue;
                }

                GameObject obj = new GameObject(((ShopEnum)i).ToString() + j.ToString());
                MRShopUIItem uiItem = obj.AddComponent<MRShopUIItem>();
                obj.transform.parent = _advertiseItemsObj.transform;
                obj.transform.localScale = _advertiseItemsObj.transform.localScale;
                obj.transform.localPosition = Vector3.zero;

                string kind = string.Empty;
                if(i == (int)ShopEnum.HEAD)
                {
                    kind = "Head";
                }
                else if( i == (int)ShopEnum.HAND)
                {
                    kind = "Hand";
                }
                else if( i == (int)ShopEnum.FEET)
                {
                    kind = "Feet";
                }

                _shopUIItems.Add(uiItem);

                string kindSuccess = null;
                if(kind != "Head")
                {
                    kindSuccess = "_L";
                }

                GameObject modelTemplate = Singleton<MRAssetManager>.Instance.Load("MenuItem_" + shopInfos[j].prefab) as GameObject;
                if (modelTemplate != null)
                {
                    GameObject modelPrefab = UnityEngine.Object.Instantiate(modelTemplate) as GameObject;
                    modelPrefab.transform.parent = obj.transform;
                    modelPrefab.transform.localPosition = Vector3.zero;
                    modelPrefab.transform.localScale = new Vector3(219, 219, 219);
                    modelPrefab.transform.localEulerAngles = Vector3.zero;
                }

                uiItem.ItemID = shopInfos[j].Id;
                uiItem._itemEnum = shopInfos[j].Type;

                obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Keeps items whose coin or crystal price the player can afford, then draws up to three
    /// distinct ones without replacement: with 5 affordable, 3 are drawn; with 2, both. Chosen
    /// items move under the slot anchors with their price and text, and unused slots hide.
    /// </summary>
    private void SetRandomAdvertiseItems()
    {
        _showUiItems.Clear();
        List<int> indexList = new List<int>();
        List<int> arrayList = new List<int>();
        _selectUIItems.Clear();
        for (int i = 0; i < _shopUIItems.Count; i ++)
        {
            _shopUIItems[i].gameObject.transform.SetParent(_advertiseItemsObj.transform, false);
            _shopUIItems[i].gameObject.SetActive(false);
            ShopInfo info = ShopInfoMgr.GetInstance().getInfoById(_shopUIItems[i].ItemID);
            if(info.priceType == GoodsType.Coin && Singleton<MRData>.Instance.UserProfile.NormalCurrency >= info.Price)
            {
                _showUiItems.Add(_shopUIItems[i]);
            }
           else if(info.priceType == GoodsType.Crystal && Singleton<MRData>.Instance.UserProfile.SpecialCurrency >= info.Price)
            {
                _showUiItems.Add(_shopUIItems[i]);
            }
        }
        for(int i = 0; i < _showUiItems.Count; ++ i )
        {
            indexList.Add(i); 
        }

        for (int i = 0; i < _adItemCount; i ++ )
        {
            if(i < _showUiItems.Count)
            {
                int index = indexList[UnityEngine.Random.Range(0, indexList.Count)];
                arrayList.Add(index);
                indexList.Remove(index);
            }
        }

        for (int i = 0; i < arrayList.Count; i ++)
        {
            _selectUIItems.Add(_showUiItems[arrayList[i]]);
        }

        if (_selectUIItems.Count > 0)
        {
            _advertiseItemsObj.SetActive(true);
        }
        else
        {
            _advertiseItemsObj.SetActive(false);
        }
        for (int i = 0; i < _advertiseItems.Count; ++i )
        {
            if (i < _selectUIItems.Count)
            {
                _advertiseItems[i].Obj.SetActive(true);
                _advertiseItems[i].ShopItem = _selectUIItems[i];
                _advertiseItems[i].ShopItem.gameObject.transform.SetParent(_advertiseItems[i].Pos.transform, false);
                _advertiseItems[i].ShopItem.gameObject.SetActive(true);
                ShopInfo _itemInfo = ShopInfoMgr.GetInstance().getInfoById(_selectUIItems[i].ItemID);
                if (_itemInfo.priceType == GoodsType.Coin)
                {
                    _advertiseItems[i].ItemCoinObj.SetActive(true);
                    _advertiseItems[i].ItemCostCoin.text = _itemInfo.Price.ToString();
                    _advertiseItems[i].ItemCrystalObj.SetActive(false); 
                }
                else if (_itemInfo.priceType == GoodsType.Crystal)
                {
                    _advertiseItems[i].ItemCrystalObj.SetActive(true);
                    _advertiseItems[i].ItemCostCrystal.text = _itemInfo.Price.ToString();
                    _advertiseItems[i].ItemCoinObj.SetActive(false);
                }
                _advertiseItems[i].ItemName.text = _itemInfo.Name;
                _advertiseItems[i].ItemState.text = _itemInfo.attribute; 
            }
            else
            {
                _advertiseItems[i].Obj.SetActive(false);
            }

			MeshRenderer[] meshes = _advertiseItems[i].Obj.GetComponentsInChildren<MeshRenderer>(true);
			foreach(MeshRenderer mesh in meshes)
			{
				// Setting the value on sharedMaterial changes it for every renderer that uses that
				// material.
				mesh.sharedMaterial.SetFloat("_MaxY",10000f);
			}
        }
    }

    /// <summary>
    /// During an unfinished tutorial, before any ad and without a pending level-up, the press shows
    /// a video and returns. Otherwise the two-press gate leads to the gear shop, and the pressed
    /// slot's item is logged and stored as the shop selection.
    /// </summary>
    private void OnAdvertiseItemPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            if (!_isShowAd && !needlevelup && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished)
            {
                _isShowAd = true;
                Singleton<MRAdFyber>.Instance.ShowVideo();
                Singleton<MRAdFyber>.Instance.AdFinishedSuccess += OnAdFinish;
                return;
            }
            else
            {
                if ((_skipCount && _nextButtonEffect) || !_inCount)
                {
                    if (needlevelup)
                    {
                        SetNeedlevelUpCondition(false);
                    }
                    else
                    {
                        _uiManager.hidePopUI(MRUIType.UIWinLose, 0.5f);
                    }
                    ChangeSceneToGear();
                    _nextButtonEffect = false;
                }
                else if(_inCount)
                {
                    _inCount = false;
                    FinishCountEffectAtOnce();
                }
            }
            for(int i = 0; i < _advertiseItems.Count; ++ i)
            {
                if(obj == _advertiseItems[i].Obj)
                {
                    MRShopUIItem itemShop = _advertiseItems[i].ShopItem;
                    Global.SelectShopItem = itemShop._itemEnum;
                    Dictionary<string, string> evParams = new Dictionary<string, string>
                    {
                        {"id", itemShop.id.ToString()},
                        {"item_id", itemShop.ItemID.ToString()},
                        {"prefab", itemShop.Prefab},
                        {"item_enum", itemShop._itemEnum.ToString()}
                    };
                    Singleton<MRAnalytics>.Instance.LogEvent("win_screen_item_click", evParams);
                }
            }
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
        }
    }

    /// <summary>
    /// A completed interstitial continues with LoadLevel, and a completed video awards its crystals
    /// and refreshes the header. The handler unsubscribes every time, finished or not.
    /// </summary>
    public void OnAdFinish(MRAdFormat format, bool finish, int value)
    {
        if (finish)
        { 
            switch(format)
            {
                case MRAdFormat.INTERSTITIAL:
                    LoadLevel();
                    break;
                case MRAdFormat.VIDEO:
                    Singleton<MRData>.Instance.UserProfile.AwardCurrency(MRCurrencyType.Crystal, value, EventName.PlayAd);
                    RefreshUserInfo();
                    break;
            }
        }
        Singleton<MRAdFyber>.Instance.AdFinishedSuccess -= OnAdFinish;
    }

    /// <summary>
    /// Leaves for the shop screen of MonsterSelection2, or with a level-up pending sets that target
    /// and opens the exp-up UI.
    /// </summary>
    private void ChangeSceneToGear()
    {
        if (needlevelup)
        {
            needlevelup = false;
            Global.loadName = "MonsterSelection2";
            Global.startType = MRUIType.UIShop;
            ((MRUILevelUP)_uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUp)]).SetButtonPress(false);
            _uiManager.openTopUI(MRUIType.UIExpUp, 0.5f);
        }
        else
        {
            MRFadeInOut fadeIn = MRScene.Instance.FadeInOut;

            fadeIn.FadeIn();
            fadeIn.ShowLabel(false);

            fadeIn.onFadeIn = delegate()
            {
                GameObject obj = FS_ShadowManager.Manager().gameObject;
                // destory all UI
                DestroyObject(obj);

                Global.loadName = "MonsterSelection2";
                Global.startType = MRUIType.UIShop;
                Application.LoadLevel(Global.loadName);
            };
        }
    }

	/// <summary>
	/// Logs the result with score, mode, level, monster, NPCs hit, HP left and one entry per
	/// equipped item.
	/// </summary>
	private void SubmitResultToAnalytics(int score, bool wasLevelWon)
	{
		LevelInfo level = _scene.CurrentLevel;
        
		Dictionary<string, string> evParams = new Dictionary<string, string>();
		evParams.Add("game_mode", level.Mode.ToString());
		evParams.Add("level_name", level.Gameplay);
		evParams.Add("monster_id", Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID.ToString());
		evParams.Add("score", score.ToString());
		evParams.Add("result", (wasLevelWon ? "win" : "lose"));
        
        // Add these parameters for better analysis
        evParams.Add("monsters_bashed", _counter.NpcCount.ToString());
		evParams.Add("health_remaining", _scene.GetMainRunnerController().HP.ToString());
		
		List<MREquippedItem> equipmentItems = Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.EquippedItems;
		for (int i = 0; i < equipmentItems.Count; ++i)
		{
			evParams["equipped_item_" + i] = equipmentItems[i].Item;
		}
		
		Singleton<MRAnalytics>.Instance.LogEvent("level_complete", evParams);
	}
    #endregion

    /// <summary>
    /// One icon of the older NPC counter: Init shows it fully opaque, NpcEffect fades it to 40%
    /// alpha, replays its scale tween and restarts its particles, and Reset stops the particles and
    /// hides it.
    /// </summary>
    private class NpcCountInfo
    {
        public GameObject NpcObj;
        public UISprite NpcSprite;
        public TweenScale NpcTween;
        public ParticleSystem[] NpcParticles;

        private Color fromColor = Color.white;
        private Color toColor = new Color(1f, 1f, 1f, 0.4f);

        public NpcCountInfo()
        {

        }

        public void Init()
        {
            NpcObj.SetActive(true);
            NpcSprite.color = fromColor;
        }

        public void NpcEffect()
        {
            NpcSprite.color = toColor;
            NpcTween.ResetToBeginning();
            NpcTween.PlayForward();
            for (int i = 0; i < NpcParticles.Length; i ++)
            {
                NpcParticles[i].Stop(false);
                NpcParticles[i].Play(false);
            }
        }

        public void Reset()
        {
            NpcSprite.color = fromColor;
            for (int i = 0; i < NpcParticles.Length; i++)
            {
                NpcParticles[i].Stop(false);
            }
            NpcObj.SetActive(false);
        }
    }

    /// <summary>
    /// One star of the older counter, shown with a scale tween and hidden on reset.
    /// </summary>
    private class NpcStarInfo
    {
        public GameObject StarObj;

        public TweenScale StarScale;

        public NpcStarInfo()
        {

        }

        public void StarEffect()
        {
            StarObj.SetActive(true);
            StarScale.PlayForward();
        }

        public void Reset()
        {
            StarScale.ResetToBeginning();
            StarObj.SetActive(false);
        }
    }

    /// <summary>
    /// One star of the new counter. IsEffect stops it firing twice; Reset snaps the scale and
    /// colour to their tween start values and turns the tweens off.
    /// </summary>
    class NpcCountStarEffect
    {
        public TweenScale[] StarTweenScale;
        public TweenColor StarTweenColor;
        public ParticleSystem StarParticle;
        public bool IsEffect;

        public NpcCountStarEffect()
        {

        }

        public void Effect()
        {
            foreach (TweenScale scale in StarTweenScale)
            {
                scale.enabled = true;
                scale.PlayForward();
            }
            StarTweenColor.enabled = true;
            StarTweenColor.PlayForward();
            StarParticle.Play();
            IsEffect = true;
        }

        public void Reset()
        {
            foreach (TweenScale scale in StarTweenScale)
            {
                scale.ResetToBeginning();
                scale.gameObject.transform.localScale = scale.from;
                scale.enabled = false;
            }
            StarTweenColor.ResetToBeginning();
            StarTweenColor.gameObject.GetComponent<UISprite>().color = StarTweenColor.from;
            StarTweenColor.enabled = false;
            StarParticle.Stop();
            IsEffect = false;
        }
    }
    #endregion
    #endregion
}
