/*
 * Keeps the running tallies of one race (score, gold, crystals, defeated NPCs, combo and the
 * time-attack countdown) and turns them into HUD updates, star ratings, win checks and saved
 * mission and challenge progress. MRStart caches scene and UI references, builds the player's
 * floating health panel once, and ends with Reset. Reset first flushes the pending kill and pickup
 * counts and then zeroes the per-run tallies for a new run. While the race is InRace or Ending,
 * Update advances the score label roll, the flying coin and crystal effects, the combo and
 * countdown timers, and moves the health panels over the player and nearby NPCs. NPC panels come
 * from a pool of MRNpcInfo objects keyed by controller; GetControllers or GetSpeicalControllers
 * fill it and RemoveControllers releases it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// MRStart has to run before the first Update, because Update reads _scene, _mainController,
/// inGameUI and the cached panels that MRStart assigns.
/// </summary>
public class MRCounter : MonoBehaviour
{
    #region private

    private const float _coinLifeTime = 0.4f;

    private const float AddScoreTime = 1.0f;      //添加分数显示时间    
    /// <summary>
    /// This is also the delay that damageEffect, healEffect and pointsEffect wait before showing
    /// their label. It is also the tail of AddScoreTime during which Update rolls the score label
    /// upward.
    /// </summary>
    private const float ScoreStayTime = 0.2f;    //刷新分数显示停滞时间
    private const float AddCrystalsTime = 0.3f;    //水晶变化效果播放时间
    private const float AddGoldTime = 0.3f;    //金币变化效果播放时间
    /// <summary>
    /// This is how long a damage or heal label stays up after MonsterHurtEffect or
    /// MonsterRecoverEffect. Half of it is the further wait before CheckShowEffect shrinks the
    /// player's health panel away.
    /// </summary>
    private const float CHECKTIME = 2.0f;//检测时间
    /// <summary>
    /// RefreshNpcInfo doubles this for NPCs on an extra track, so panels appear within 4 world
    /// units normally and within 8 on an extra track.
    /// </summary>
    private const float SHOWDISTANCE= 4f;//NPC显示距离

    /// <summary>
    /// The score is raised through the Score property, which clamps at zero and refreshes the HUD;
    /// Reset writes this field directly and refreshes the HUD itself.
    /// </summary>
    private int _score = 0;
    private int _npcCount = 0;
    private int _crystals = 0;
    private int _gold = 0;

    private int _attackCount = 0;
    private int _currentCombo = 0;

    private int _supplyPackage = 0;//补给包次数

    private MRRunnerController _mainController;
    private MRScene _scene;
    /// <summary>
    /// This is the pool of coin spin effect instances. An instance counts as free while it is
    /// inactive, and GetCoinOrCrystalFX hands out the first free one.
    /// </summary>
    private List<GameObject> _coinFXs = new List<GameObject>();

    /// <summary>
    /// Added on top of every gold pickup in AddGold and AddGoldExtra before the reward rate
    /// multiplies it; Reset leaves it as it is.
    /// </summary>
    private int _extraGold = 0;
    private int _bonusRace = 0;
    private int _bonusScore = 0;
    /// <summary>
    /// Sum of the gold granted through AddGold and AddGoldExtra, _extraGold included, counted
    /// before _goldRewardRate multiplies it.
    /// </summary>
    private int _bonusBash = 0;
    private int _rewardGold = 0;

    private GameObject _coinEffectPS;

    private GameObject _crystalsEffectPS;

    /// <summary>
    /// Cached position of the coin label in _scoreGoldPanel space, where flying coins end.
    /// Vector3.zero means CreatGoldList has not computed it yet.
    /// </summary>
    private Vector3 _targetPosition = Vector3.zero;


    //Show Score in Screen
    private GameObject _addScoreObject;

    private ParticleSystem[] _flashAddScoreFX;
    private ParticleSystem[] _flashCoin;
    private ParticleSystem[] _flashScore;

    private GameObject _scoreGoldPanel;

    private UILabel _addScoreLabel;
    private UILabel _goldLabel;
    private UILabel _crystalsLabel;
    private UILabel _scoreLabel;
    /// <summary>
    /// Counts down from AddScoreTime after PlayAddScoreEffect; zero means no score roll is running.
    /// </summary>
    private float _addScoreTimeLeft;
    private UITweener[] _tweens;
    /// <summary>
    /// Rate, in points per second, at which Update rolls the score label toward the new total.
    /// </summary>
    private float _addScoreNumber = 0;
    /// <summary>
    /// Fractional score the label shows during a roll; it is truncated to an int for display.
    /// </summary>
    private float _currenScoreLabelText = 0;

    private Mesh _addMesh;

    /// <summary>
    /// Coins currently in flight. Update advances them each frame and returns finished ones to the
    /// pool by deactivating their objects.
    /// </summary>
    private List<MRFlyCoinEffect> _coinEffects = new List<MRFlyCoinEffect>();

    private int FXnum = 10;
    /// <summary>
    /// How many coin or crystal instances are added to a pool when every instance in it is already
    /// active.
    /// </summary>
    private int extraFXnum = 5;

    /// <summary>
    /// Its parent transform is the UI space that every pooled coin and crystal effect is placed
    /// under.
    /// </summary>
    private Animation _goldScaler;
    private Animation _scoreAnimation;

    /// <summary>
    /// MRStart replaces this with the laser camera in Boss mode. Every world-to-UI conversion in
    /// this class goes through it.
    /// </summary>
    private Camera _mainCamera;

    /// <summary>
    /// Per-axis factor from screen pixels to UIRoot units: the manual size divided by the screen
    /// size. MRStart sets it.
    /// </summary>
    private Vector2 _screenRect = Vector2.zero;

    private GameObject _guiCoinEffect;
    private ParticleSystem[] _guiCoinPS;
    private List<GameObject> _crystalFXs = new List<GameObject>();

    private List<MRFlyCrystalsEffect> _crystalsEffects = new List<MRFlyCrystalsEffect>();

    /// <summary>
    /// Seconds a combo survives without a new attack; AttackCombo refreshes the timer to this
    /// value.
    /// </summary>
    public float comboLifeTime = 2.0f;
    /// <summary>
    /// Remaining combo time. Zero means no combo is running, and Update zeroes the count when it
    /// reaches zero.
    /// </summary>
    private float _currentComboTime;

    #region points panel

    /// <summary>
    /// Floating panel over the player, with an HP bar and damage, heal and points labels. MRStart
    /// creates it once and it is reused across resets.
    /// </summary>
    private MRMonsterInfo _mRunnerInfo;


    private TweenScale _mHealthTween;
    private TweenPosition _mDamagePosition;
    private TweenAlpha _mDamageAlpha;
    private TweenPosition _mHealPosition;
    private TweenAlpha _mHealAlpha;

    private TweenPosition _mPointsPosition;
    private TweenAlpha _mPointsAlpha;

    private TweenColor _mHealthColor;


    private UILabel _mHealthLabel;

    private UILabel _mDamageLabel;

    private UILabel _mHealLabel;

    private UILabel _mPointsLabel;

    private string _mLifePoint;

    /// <summary>
    /// Amount shown by the last damage or heal label; damageEffect keeps the damage label hidden
    /// when this is zero.
    /// </summary>
    private int _mStrength = 1;

    /// <summary>
    /// False in Boss mode, where RefreshMonsterInfo leaves the player panel where it is.
    /// </summary>
    private bool _useMonsterInfo = true;

    private GameObject _screenDisplay;

    //部分显示
    private float _healthCheckTime;//检测时间

    private bool _needHealthCheck = false;//是否需要检测血量

    private float _damageCheckTime;//检测时间

    private bool _needDamageCheck = false;//是否需要检测伤害

    private float _healCheckTime;//检测时间

    private bool _needHealCheck = false;//是否需要检测恢复

    //用于重复使用
    private List<MRNpcInfo> _npcInfoList = new List<MRNpcInfo>();
    /// <summary>
    /// Maps each tracked NPC controller to its panel. The controller at index i of
    /// _npcControllerGroup is the key of entry i, and RefreshNpcInfo and resetNpcInfo walk the
    /// dictionary by that index, so both must grow and clear together.
    /// </summary>
    private Dictionary<MRNPCControllerBase, MRNpcInfo> _npcDictionary = new Dictionary<MRNPCControllerBase, MRNpcInfo>();

    /// <summary>
    /// Template panel found under onScreenDisplay. Copies of it become the NPC panels, and its
    /// parent also holds the player panel and the tap prompt.
    /// </summary>
    private GameObject _npcInfo;
    private List<MRNPCControllerBase> _npcControllerGroup = new List<MRNPCControllerBase>();
    private List<Renderer> _npcCenterGroup = new List<Renderer>();

    /// <summary>
    /// Scratch references that GetControllers, RefreshNpcInfo, RemoveControllers and the reset
    /// methods reassign to the components of the NPC panel they are working on.
    /// </summary>
    private TweenScale healthTween;
    private TweenPosition damagePosition;
    private TweenAlpha damageAlpha;
    private TweenColor healthColor;
    private UILabel healthLabel;
    private UILabel damageLabel;
    private UILabel comboLabel;
    private string lifePoint;

    /// <summary>
    /// Number of tracked NPCs that CanDirectAttack. The NPC thresholds in UpdateRaceCondition and
    /// in the star checks are fractions of this count.
    /// </summary>
    private int _totalNpcCount = 0;



    /// <summary>
    /// Default text put into each new NPC damage label. MRStart takes it from the current strength
    /// profile, and showDamageLabel takes it from the runner.
    /// </summary>
    private int strength = 1;


    /// <summary>
    /// Tap prompt shown by RefeshTapPosition; while it is visible the game runs at half speed.
    /// </summary>
    private GameObject _tapEffect;
    private TweenAlpha _tapTweenAlpha;
    private ParticleSystem[] _tapParticle;

    private ParticleSystem[] _trophyFX;
    private GameObject _trophyLabel;

    #endregion

    /************************OBJECTIVE******************/
    private LevelInfo _level;
    private MRMode _mode;
    /// <summary>
    /// Seconds left on the countdown. initTimeAttack sets it, Update lowers it while InRace and not
    /// paused, and addLeftTimeAttack changes it.
    /// </summary>
    private float _leftTimeAttack;
    private float _curxpProgress;
    /// <summary>
    /// While true, Update does not lower the countdown; Reset clears it.
    /// </summary>
    private bool _isTimePause = false;

    private MRUICommonInGame inGameUI = null;
    /// <summary>
    /// Whether the low-time warning particles are running, so that Update starts or stops them only
    /// when the countdown crosses the warning line.
    /// </summary>
    private bool isPlayParticle = false;

    private MissionInfo[] _missioninfo;
    private MRMissionProfile[] _missionProfile;
    /// <summary>
    /// In-run progress per mission. LoadAchievement seeds it from the saved profile and
    /// CheckAchievement raises it. The three mission arrays share the index of MissionInfoMgr.Info.
    /// </summary>
    private int[] _missionCompleteNum;

    private MRMonsterProfile _curMonster;

    private MRUICommonInGame _ingameUI;

    public MRObjectiveProfile[] finishObjective = new MRObjectiveProfile[0];
    public MRTrophyProfile[] finishTrophy = new MRTrophyProfile[0];

    /// <summary>
    /// Kills per FinishModeType in this run, including the PIG_ALL, GINO_ALL and NPC_ALL totals
    /// that addSum adds. SaveLoseData and SaveWinData flush it to the profile.
    /// </summary>
    private Dictionary<FinishModeType, int> _killedObjectDict = new Dictionary<FinishModeType, int>();
    /// <summary>
    /// Pickups per FinishModeType in this run; addPickupObjectCount keeps each value at zero or
    /// above.
    /// </summary>
    private Dictionary<FinishModeType, int> _pickupObjectDict = new Dictionary<FinishModeType, int>();

    /// <summary>
    /// Fraction of FinishParamAmount below which the low-time particles play.
    /// </summary>
    private float _leftTimeWarning = 0.25f;
    /// <summary>
    /// Hits allowed before a Boss race ends. updateFinishConditionUI replaces this default with the
    /// level's attackNum when that is non-zero.
    /// </summary>
    private int _hurtTotalNum = 3;
    #endregion

    public GameObject OnScreenDisplay
    {
        get { return _screenDisplay; }
    }

	public MRUICommonInGame CommonInGame
	{
		get{ return _ingameUI;}
	}

    /// <summary>
    /// Set by CheckStars or CheckGetStars. SaveWinData reads it, so one of those must run first.
    /// </summary>
    public int StarsEarned { get; set; }

    public float LeftTimeAttack
    {
        get { return _leftTimeAttack; }
    }

    public bool IsTimePause
    {
        get { return _isTimePause; }
        set { _isTimePause = value; }
    }

    public float CurxpProgress
    {
        get
        {
            return _curxpProgress;
        }

        set
        {
            _curxpProgress = value;
        }
    }

    public int BonusRace
    {
        get
        {
            return _bonusRace;
        }
    }

    public int BonusScore
    {
        get
        {
            return _bonusScore;
        }
    }

    public int BonusBash
    {
        get
        {
            return _bonusBash;
        }
    }

    public int RewardGold
    {
        get
        {
            return _rewardGold;
        }
    }

    public int ExtraGold
    {
        get
        {
            return _extraGold;
        }

        set
        {
            _extraGold = value;
        }
    }

    public int CurrentAttack
    {
        get { return _attackCount; }
    }

    public int CurrentCombo
    {
        get { return _currentCombo; }
        set { _currentCombo = value; }
    }

    public int Score
    {
        get { return _score; }
        set
        {
            // Clamps at zero, so 30 plus -50 stores 0. It then refreshes the HUD and plays the
            // score sound on the scene's main camera, so _scene must already be set.
            _score = value >= 0 ? value : 0;
            UpdateScore();
            MRAudioManager.Instance.playSound(SoundType.Sound_Level_GetScore, _scene.MainCamera.gameObject);
        }
    }

    public int NpcCount
    {
        get { return _npcCount; }
        set
        {
            // Clamps at zero. The HUD count is refreshed only in NPC and Challenge modes, the
            // modes that have NPC thresholds.
            _npcCount = value >= 0 ? value : 0;

            if (_scene != null)
            {
                if (_scene.CurrentLevel.Mode == MRMode.NPC || _scene.CurrentLevel.Mode == MRMode.Challenge)
                {
                    UpdateRaceCondition();
                }
            }
        }
    }

    public int TotalNpcCount
    {
        get
        {
            return _totalNpcCount;
        }
    }

    public int ScoreRewardRate
    {
        set { _scoreRewardRate = value; }
    }

    public int GoldRewardRate
    {
        set { _goldRewardRate = value; }
    }

    public int Crystals
    {
        get { return _crystals; }
        set
        {
            // The animated change is started from the old value before the new one is stored,
            // because the coroutine needs both. The tween itself begins one second later.
            StartCoroutine(UpdateCrystals(_crystals, value));
            _crystals = value;
        }
    }

    public int Gold
    {
        get { return _gold; }

        set
        {
			_gold = value;
            // _ingameUI must be set before Gold is assigned; MRStart fetches it before calling
            // Reset for this reason.
            _ingameUI.UpdateCoinInfo(value);
        }
    }

    public int SupplyPackage
    {
        get{ return _supplyPackage; }
        set{ _supplyPackage = value;}
    }

    public bool EndHurtCount
    {
        // True once the runner has been hit as many times as _hurtTotalNum allows.
        get { return _mainController.hurtedTime >= _hurtTotalNum; }
    }

    private int _scoreRewardRate = 1;
    private int _goldRewardRate = 1;

    public int normalDashScore = 20;

    public int bigDashScore = 40;

    public int hugeDashScore = 80;

    public int normalStart = 50;

    public int bigStart = 100;

    public int hugeStart = 200;

    public int lightAttack = 40;

    public int mediumAttack = 80;

    public int heavyAttack = 120;

    public int ultraAttack = 160;

    public int normalBreak = 20;

    public int dashBreak = 50;

    public int maxCombo = 500000;

    public int tutorialMove = 10;

    public int tutorialAttack = 10;

    public int tutorialDash = 10;

    public int tutorialCoinToGold = 10;

    public int[] comboScores = { 0, 100, 200, 400, 800 };

    public int comboExtraReward = 2;

    /// <summary>
    /// Waits one second, then has iTween drive an int from the old value to the new one over
    /// AddCrystalsTime, calling SetCrystalsValue on this object at each step. StopAllCoroutines in
    /// Reset cancels a pending wait.
    /// </summary>
    private System.Collections.IEnumerator UpdateCrystals(int currentValue, int targetValue)
    {
        yield return new WaitForSeconds(1.0f);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", currentValue, "to", targetValue, "time", AddCrystalsTime,
            "onUpdate", "SetCrystalsValue", "onCompleteTarget", this.gameObject));
    }

    /// <summary>
    /// Same pattern as UpdateCrystals but for gold, over AddGoldTime, with SetGoldValue as the step
    /// callback.
    /// </summary>
    private System.Collections.IEnumerator UpdateGold(int currentValue, int targetValue)
    {
        yield return new WaitForSeconds(1.0f);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", currentValue, "to", targetValue, "time", AddGoldTime,
            "onUpdate", "SetGoldValue", "onCompleteTarget", this.gameObject));
    }

    /// <summary>
    /// Grants gold as if it had been picked up at the runner, so it goes through AddGold with
    /// _extraGold and the reward rate applied.
    /// </summary>
    public void UpdateExtraGold(int targetValue)
    {
        Vector3 pos = _mainController.transform.position;
        AddGold(pos,targetValue);
    }

    public void SetCrystalsValue(int crystals)
    {

    }

    public void SetGoldValue(int gold)
    {

    }

    /// <summary>
    /// Starts the score roll toward value, the new total, while InRace. A roll that is already
    /// running is cut off by rewinding its tweens and hiding the popup. For example, going from 100
    /// to 150 gives a rate of 50 points per second, and the popup shows 50.
    /// </summary>
    private void PlayAddScoreEffect(int value)
    {
        if (_scene.State == MRRaceState.InRace)
        {
            if (_addScoreTimeLeft != 0)
            {
                foreach (var tween in _tweens)
                {
                    tween.ResetToBeginning();
                }

                MRHelper.MRHideController(_addScoreObject);

            }

            // The gain is spread over the whole AddScoreTime, but Update only applies it during
            // the final ScoreStayTime, so the label climbs part of the way and then snaps to the
            // real score.
            _addScoreNumber = (value - _score)/AddScoreTime;
            _currenScoreLabelText = _score;

            ApplyPlusAlpha(1.0f);

            foreach (var tween in _tweens)
            {
                tween.Play(true); // Force it to play forward even if dragging backwards.
            }
            foreach (var particle in _flashScore)
            {
                particle.Play();
            }

            _addScoreTimeLeft = AddScoreTime;
            _addScoreLabel.text = (value - _score).ToString();
            _addScoreLabel.alpha = 1.0f;
            MRHelper.MRShowController(_addScoreObject);

            foreach (ParticleSystem eachParticle in _flashAddScoreFX)
            {
                eachParticle.Play();
            }
        }
    }
		

    /// <summary>
    /// Must run before Reset and Update. The mission arrays are sized first because LoadAchievement
    /// and Reset index them by mission. _ingameUI and inGameUI are fetched before Reset because
    /// Reset writes the coin and score labels.
    /// </summary>
    public void MRStart()
    {
        _scene = MRScene.Instance;

		_missioninfo = new MissionInfo[MissionInfoMgr.GetInstance().Info.Count];
		_missionProfile = new MRMissionProfile[MissionInfoMgr.GetInstance().Info.Count];
		_missionCompleteNum = new int[MissionInfoMgr.GetInstance().Info.Count];

        if (inGameUI == null)
        {
            UIManager uiManager = _scene.SceneGUI.uiManager;           
            inGameUI = uiManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
        }

		_curMonster = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster;

        _ingameUI = _scene.InGameGUI.GetComponentInChildren<MRUICommonInGame>();

		LoadAchievement();

        _mainController = _scene.GetMainRunnerController();
        // Removing the handler before adding it keeps a single subscription when MRStart runs more
        // than once.
        _mainController.StateChanged -= RunnerStateChangedEventHandler;
        _mainController.StateChanged += RunnerStateChangedEventHandler;

        _scoreGoldPanel = _scene.SceneGUI.ScoreGoldPanel;
        _goldScaler = _scoreGoldPanel.transform.FindChild("Trk_Com_Coin").GetComponent<Animation>();
        _scoreAnimation = _scoreGoldPanel.transform.FindChild("Score").GetComponent<Animation>();
        _scoreLabel = inGameUI.ScoreLabel;

        _mainCamera = _scene.MainCamera;
        // Scale factors from screen pixels to UIRoot units. For example, a manual width of 1280 on
        // a 640-pixel-wide screen gives 2, so one pixel equals two UI units.
        _screenRect.x = UIManager.Instance.gameObject.GetComponent<UIRoot>().manualWidth;
        _screenRect.y = UIManager.Instance.gameObject.GetComponent<UIRoot>().manualHeight;
        _screenRect.x = _screenRect.x/Screen.width;
        _screenRect.y = _screenRect.y/Screen.height;

        // Boss levels draw the runner through a separate camera under Camera_Laser, so screen
        // positions for panels and coins are taken from that camera instead.
        if (_scene.CurrentLevel.Mode == MRMode.Boss)
        {
            _mainCamera = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "Camera_Laser", false), "MainCamera", true).GetComponent<Camera>();
        }
        else if(_scene.CurrentLevel.Mode == MRMode.Special)
        {
        }


        _level = _scene.CurrentLevel;
        _mode = _level.Mode;

        // In Boss mode the player panel is not repositioned; RefreshMonsterInfo returns early when
        // this flag is false.
        if(_mode == MRMode.Boss)
        {
            _useMonsterInfo = false;
        }
        else
        {
            _useMonsterInfo = true;
        }

        // The asset load is tried a second time when the first attempt returns null.
        _coinEffectPS = Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_PFX_CoinSpin") as GameObject;
        if (_coinEffectPS == null)
        {
            _coinEffectPS = Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_PFX_CoinSpin") as GameObject;
        }

        _crystalsEffectPS = Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_PFX_CrystalsSpin") as GameObject;
        if (_crystalsEffectPS == null)
        {
            _crystalsEffectPS = Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_PFX_CrystalsSpin") as GameObject;
        }


        _screenDisplay = MRHelper.FindInChildren(UIManager.Instance.gameObject, "onScreenDisplay", false);

        _npcInfo = MRHelper.FindInChildren(_screenDisplay, "npc00", true);

        strength = Singleton<MRData>.Instance.UserProfile.GetCurStrengthInfo().Strength;


        // The tap prompt sits beside the NPC template. Its particle group is lifted 50 units, and
        // the prompt starts hidden.
        _tapEffect = MRHelper.FindInChildren(_npcInfo.transform.parent.gameObject, "Tap", true);
        _tapTweenAlpha = MRHelper.FindInChildren(_tapEffect, "label_Tap", true).GetComponent<TweenAlpha>();
        _tapParticle = MRHelper.FindInChildren(_tapEffect, "Control_4Way", true).GetComponentsInChildren<ParticleSystem>();
            MRHelper.FindInChildren(_tapEffect, "Control_4Way", true).transform.localPosition = Vector3.up * 50.0f;
        _tapEffect.SetActive(false);


        // NGUI EventDelegates that call TweenAlphaOver and TweenReverseOver by name when the
        // player panel's tweens finish.
        EventDelegate alphaOver = new EventDelegate(this, "TweenAlphaOver");
        EventDelegate reverseOver = new EventDelegate(this, "TweenReverseOver");

        // The player panel is built only once. Later MRStart calls reuse it, and Reset restores
        // its state.
        if (_mRunnerInfo == null)
        {
            _mRunnerInfo = new MRMonsterInfo();
            _mRunnerInfo.runnerObj = MRHelper.FindInChildren(_npcInfo.transform.parent.gameObject, "Player", true);


            _mRunnerInfo.sliderEffect = _mRunnerInfo.runnerObj.AddComponent<MRUISliderEffect>();

            _mRunnerInfo.runnerHPBar = MRHelper.FindInChildren(_mRunnerInfo.runnerObj, "HP_Bar", true);
            _mRunnerInfo.runnerHealth = MRHelper.FindInChildren(_mRunnerInfo.runnerHPBar, "Health", true);
            _mRunnerInfo.runnerHPColor = MRHelper.FindInChildren(_mRunnerInfo.runnerHPBar, "HP_Foreground", true);
            _mRunnerInfo.runnerHPBarSlider = _mRunnerInfo.runnerHPBar.GetComponent<UISlider>();
            _mRunnerInfo.runnerDamage = MRHelper.FindInChildren(_mRunnerInfo.runnerObj, "labelDamage", true);
            _mRunnerInfo.runnerDamage.SetActive(false);

            _mRunnerInfo.runnerHeal = MRHelper.FindInChildren(_mRunnerInfo.runnerObj, "labelHeal", true);
            _mRunnerInfo.runnerHeal.SetActive(false);

            _mRunnerInfo.runnerPoints = MRHelper.FindInChildren(_mRunnerInfo.runnerObj, "labelPoints", true);
            _mRunnerInfo.runnerPoints.SetActive(false);

			// The cached HP starts at the current monster's health for its health level.
			// MonsterHurtEffect compares against this value to detect a drop.
			_mRunnerInfo.runnerHP = HealthLevelInfoMgr.Instance.GetHealthLevelInfo(_curMonster.MonsterID, _curMonster.HealthLevel).Health;


            _mHealthTween = _mRunnerInfo.runnerHPBar.GetComponent<TweenScale>();
            // When the scale tween finishes, TweenReverseOver hides the panel if the tween has
            // shrunk back to its start.
            _mHealthTween.onFinished.Add(reverseOver);


            _mHealthLabel = _mRunnerInfo.runnerHealth.GetComponent<UILabel>();


            _mHealthTween.enabled = true;
            _mRunnerInfo.sliderEffect._slider = _mRunnerInfo.runnerHPBar.GetComponent<UISlider>();




            _mDamageLabel = _mRunnerInfo.runnerDamage.GetComponent<UILabel>();


            _mDamageAlpha = _mRunnerInfo.runnerDamage.GetComponent<TweenAlpha>();
            _mDamagePosition = _mRunnerInfo.runnerDamage.GetComponent<TweenPosition>();
            // The damage, heal and points fades all share one finish handler, TweenAlphaOver.
            _mDamageAlpha.onFinished.Add(alphaOver);



            _mHealLabel = _mRunnerInfo.runnerHeal.GetComponent<UILabel>();


            _mHealAlpha = _mRunnerInfo.runnerHeal.GetComponent<TweenAlpha>();
            _mHealPosition = _mRunnerInfo.runnerHeal.GetComponent<TweenPosition>();
            _mHealAlpha.onFinished.Add(alphaOver);



            _mPointsLabel = _mRunnerInfo.runnerPoints.GetComponent<UILabel>();


            _mPointsAlpha = _mRunnerInfo.runnerPoints.GetComponent<TweenAlpha>();
            _mPointsPosition = _mRunnerInfo.runnerPoints.GetComponent<TweenPosition>();
            _mPointsAlpha.onFinished.Add(alphaOver);


            _mHealthColor = _mRunnerInfo.runnerHPColor.GetComponent<TweenColor>();

            // The panel stays hidden until the first hurt, heal or points event.
            _mRunnerInfo.runnerObj.SetActive(false);
        }

        Reset();
    }

    private void initTimeAttack ()
    {
        LevelInfo curLevel = _scene.CurrentLevel;
        MRMode mode = curLevel.Mode;

        if (mode == MRMode.TimeAttack)
        {
            _leftTimeAttack = curLevel.FinishParamAmount;
        }

        switch (mode)
        {
            case MRMode.Fight:
            case MRMode.Challenge:
            case MRMode.Collect:
                _leftTimeAttack = _scene.GetTrackLine(2).Length / 8.3f * 0.5f;

                break;
        }
    }

    /// <summary>
    /// Pre-fills both the coin pool and the crystal pool with num instances each.
    /// </summary>
    private void CreatePFXzone(int num)
    {
        
        CreateCoinFXs(num);
        CreateCrystalFXs(num);
    }


    /// <summary>
    /// Adds num inactive coin effects under the gold icon's parent, so they live in the same UI
    /// space as their flight target.
    /// </summary>
    private void CreateCoinFXs(int num)
    {
        for (int i = 0; i < num; i++)
        {
            GameObject newPS = (GameObject)Instantiate(_coinEffectPS);
            newPS.transform.parent = _goldScaler.transform.parent;
            newPS.SetActive(false);
            _coinFXs.Add(newPS);
        }
       
    }

    private void CreateCrystalFXs(int num)
    {
        for (int i = 0; i < num; i++)
        {
            GameObject newPS = (GameObject)Instantiate(_crystalsEffectPS);
            newPS.transform.parent = _goldScaler.transform.parent;
            newPS.SetActive(false);
            _crystalFXs.Add(newPS);
        }
       
    }


    /// <summary>
    /// Returns the first inactive instance from the requested pool, or null when all are in flight.
    /// In that case the callers grow the pool by extraFXnum and ask again.
    /// </summary>
    private GameObject GetCoinOrCrystalFX( bool iscoin)
    {
        if (iscoin)
        {
            for (int i = 0; i < _coinFXs.Count; i++)
            {
                // Inactive means free: Update and Reset deactivate an effect's object when it
                // finishes or is cleared.
                if (_coinFXs[i].activeSelf == false)
                {
                    return _coinFXs[i];
                }
            }

        }
        else
        {
            for (int i = 0; i < _crystalFXs.Count; i++)
            {
                if (_crystalFXs[i].activeSelf == false)
                {
                    return _crystalFXs[i];
                }
            }
        }


        return null;
    }


    /// <summary>
    /// Gives every vertex of _addMesh white with the given alpha, replacing the mesh's colour array
    /// in one assignment.
    /// </summary>
    public void ApplyPlusAlpha(float alpha)
    {
        Vector3[] vertices = _addMesh.vertices;
        Color[] colorArray = new Color[vertices.Length];

        for (int i = 0; i < vertices.Length; i++)
        {
            colorArray[i] = new Color(1.0f, 1.0f, 1.0f, alpha);
        }

        _addMesh.colors = colorArray;
    }


    /// <summary>
    /// Prepares the counter for a fresh run and refreshes every HUD element it drives.
    /// </summary>
    public void Reset()
    {
        // Saves the previous run's kill and pickup counts before the dictionaries below are
        // cleared; swapping these steps would lose those counts.
        SaveLoseData();

		_killedObjectDict.Clear ();
		_pickupObjectDict.Clear ();

        // Clears the in-run mission progress; LoadAchievement at the end reseeds it from the saved
        // profiles.
        System.Array.Clear(_missionCompleteNum,0,_missionCompleteNum.Length);

		_npcCount = 0;
        _score = 0;
        // Assigned through the property so that the coin label on the HUD shows 0 as well.
        Gold = 0;
        
        
        _crystals = 0;
 
        _attackCount = 0;
        _supplyPackage = 0;

        _scoreRewardRate = 1;
        _goldRewardRate = 1;

        _bonusRace = 0;
        _bonusBash = 0;
        _bonusScore = 0;

        _rewardGold = 0;
        _currentCombo = 0;

        _scoreLabel.text = 0.ToString();

        _addScoreNumber = 0;
        _currenScoreLabelText = 0;

        _addScoreTimeLeft = 0;

        inGameUI.IsComplete = false;

        // Undoes a pause, or the half speed that a visible tap prompt leaves behind.
        _isTimePause = false;
        if (Time.timeScale != 1.0f)
        {
            Time.timeScale = 1.0f;
        }


        resetMonsterInfo();
        resetNpcInfo();//重置头顶UI信息
        resetTapEffect();

        // Cancels pending crystal tweens, coin-spawning coroutines, delayed label reveals and any
        // queued ShowCombo.
        StopAllCoroutines();
        CancelInvoke();

        // Each pass removes the head of the list, so the index stays at 0 until the list is empty.
        // The instances go back to their pools by being deactivated.
        int coinEffectCount = 0;
        while (coinEffectCount < _coinEffects.Count)
        {
            _coinEffects[coinEffectCount].coinObject.SetActive(false);
            _coinEffects.RemoveAt(coinEffectCount);
        }
        int crystalsEffectCount = 0;
        while (crystalsEffectCount < _crystalsEffects.Count)
        {
            _crystalsEffects[crystalsEffectCount].crystalsObject.SetActive(false);
            _crystalsEffects.RemoveAt(crystalsEffectCount);
        }

        // Re-shows the onScreenDisplay root, which holds the NPC panels, the player panel and the
        // tap prompt, through MRScene's Counter.
        MRScene.Instance.Counter.OnScreenDisplay.SetActive(true);

        // The countdown is set before updateFinishConditionUI runs, because in TimeAttack a
        // leftover zero would make that call end the race at once.
        initTimeAttack();

        updateFinishConditionUI();

		if(_scene.CurrentLevel.Mode == MRMode.NPC || _scene.CurrentLevel.Mode == MRMode.Challenge)
		{
			UpdateRaceCondition();
			UpdateScore ();
		}
		else
		{
			UpdateScore();
		}

		inGameUI.Reset();

        // Reloads mission tiers and progress so that achievements count from the saved state.
        LoadAchievement();


    }


    /// <summary>
    /// In NPC and Challenge modes the HUD simply shows the score. Otherwise, level is the highest
    /// index of scoreRequirement that the score reaches, and it picks the next target. With
    /// requirements 1000, 3000 and 6000 and a score of 3500, index 1 matches, so ChangeScore gets
    /// 3500, target 6000, 2 stars and previous threshold 3000. Below 1000 the first threshold is
    /// the target with 0 stars.
    /// </summary>
    private void UpdateScore()
    {
        if(_scene != null && (_scene.CurrentLevel.Mode == MRMode.NPC || _scene.CurrentLevel.Mode == MRMode.Challenge))
        {
            inGameUI.ChangeScoreTest(_score);
        }
        else
        {
            LevelInfo levelInfo = _scene.CurrentLevel;
            int level = -1;
            LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(levelInfo.ParentChapter.Id)[levelInfo.Rank].Reward;
            for (int i = reward.scoreRequirement.Length - 1; i >= 0; i--)
            {
                if (_score >= reward.scoreRequirement[i])
                {
                    level = i;
                    break;
                }
            }
            if(level == -1)
            {
                inGameUI.ChangeScore(_score, reward.scoreRequirement[0], 0, 0);
            }
            else if(level < 2)
            {
                inGameUI.ChangeScore(_score, reward.scoreRequirement[level + 1], (level + 1), reward.scoreRequirement[level]);
            }
            else if (level == 2)
            {
                inGameUI.ChangeScore(_score, reward.scoreRequirement[level], (level + 1), reward.scoreRequirement[level]);
            }
        }
	}

    /// <summary>
    /// Same tier choice as UpdateScore, but for defeated NPCs, with each conditionRequirement
    /// scaled by _totalNpcCount and rounded. With 20 NPCs and requirements of 0.3, 0.6 and 0.9, the
    /// thresholds are 6, 12 and 18, so 13 defeated gives index 1 and ChangeNpcCount(13, 18, 2, 12).
    /// </summary>
    private void UpdateRaceCondition()
    {
        LevelInfo levelInfo = _scene.CurrentLevel;
        LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(levelInfo.ParentChapter.Id)[levelInfo.Rank].Reward;
        int level = -1;
        for (int i = reward.conditionRequirement.Length - 1; i >= 0; i--)
        {
            if (_npcCount >= Mathf.RoundToInt(_totalNpcCount* reward.conditionRequirement[i]))
            {
                level = i;
                break;
            }
        }

        if (level == -1)
        {

            inGameUI.ChangeNpcCount(_npcCount, Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[0]), 0, 0);
        }
        else if (level < 2)
        {
            inGameUI.ChangeNpcCount(_npcCount, Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[level + 1]), (level + 1), Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[level]));
        }
        else if (level == 2)
        {
            inGameUI.ChangeNpcCount(_npcCount, Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[level]), (level + 1), Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[level]));
        }
    }


    /// <summary>
    /// Per-frame driver. Everything except the end-of-race reset runs only while InRace or Ending.
    /// </summary>
    private void Update()
    {
        if (_scene.State == MRRaceState.InRace || _scene.State == MRRaceState.Ending)
        {
            // Score roll: the label holds still for the first part of AddScoreTime, climbs only
            // during the last ScoreStayTime seconds, then snaps to the true score when time runs
            // out. At 50 points per second it climbs about 10 points in those 0.2 s before the
            // snap.
            if (_addScoreTimeLeft > 0)
            {
                _addScoreTimeLeft -= Time.deltaTime;
                
                if (_addScoreTimeLeft <= ScoreStayTime)
                {
                    _currenScoreLabelText += _addScoreNumber * Time.deltaTime;
                    _scoreLabel.text = ((int)_currenScoreLabelText).ToString();
                    if (_addScoreTimeLeft <= 0)
                    {
                        _addScoreTimeLeft = 0;
                        _scoreLabel.text = _score.ToString();
                    }
                }
            }


		
            //逐个更新飞行金币的粒子效果
            int effectCount = 0;
            // Finished effects are removed without advancing the index; the others are stepped by
            // deltaTime and the index moves on.
            while (effectCount < _coinEffects.Count)
            {
                if (_coinEffects[effectCount].finished)
                {
                    _coinEffects[effectCount].coinObject.SetActive(false);
                    _coinEffects.RemoveAt(effectCount);
                }
                else
                {
                    _coinEffects[effectCount].Update(Time.deltaTime);
                    effectCount++;
                }
            }

            //逐个更新飞行水晶的粒子效果
            int crystalsEffectCount = 0;
            while (crystalsEffectCount < _crystalsEffects.Count)
            {
                if (_crystalsEffects[crystalsEffectCount].finished)
                {
                    _crystalsEffects[crystalsEffectCount].crystalsObject.SetActive(false);
                    _crystalsEffects.RemoveAt(crystalsEffectCount);
                }
                else
                {
                    _crystalsEffects[crystalsEffectCount].Update(Time.deltaTime);
                    crystalsEffectCount++;
                }
            }

            // An expired combo hides the combo display and resets the count, so the next
            // AttackCombo starts again at 1.
            if (_currentComboTime > 0)
            {
                _currentComboTime -= Time.deltaTime;
                if (_currentComboTime <= 0)
                {
                    _currentComboTime = 0;
                    _scene.SceneGUI.HidCombo();
                    _currentCombo = 0;
                }
            }

            // The countdown runs only while InRace and not paused. During Ending it is frozen, but
            // the warning and finish checks below still run.
            if (_leftTimeAttack > 0)
            {
                if (_isTimePause == false)
                {
                    if (_scene.State == MRRaceState.InRace)
                    {
                        _leftTimeAttack -= Time.deltaTime;
                    }
                   
                }

                // Warning particles start once the countdown drops below _leftTimeWarning of
                // FinishParamAmount (below 15 s of 60) and stop if added time lifts it back above.
                // isPlayParticle makes each switch happen once.
                if (_leftTimeAttack < _scene.CurrentLevel.FinishParamAmount*_leftTimeWarning && isPlayParticle == false)
                {
                    isPlayParticle = true;
                    foreach (var particle in inGameUI._timeParticle)
                    {
                        particle.Play();
                        particle.loop = true;
                    }
                }
                else if (_leftTimeAttack > _scene.CurrentLevel.FinishParamAmount * _leftTimeWarning && isPlayParticle == true)
                {
                    isPlayParticle = false;
                    foreach (var particle in inGameUI._timeParticle)
                    {
                        particle.Stop();
                    }

                }

                // Called every frame while time remains, so the race ends in the same frame that
                // the countdown reaches zero.
                updateFinishConditionUI();
            }
            else
            {
                foreach (var particle in inGameUI._timeParticle)
                {
                    particle.Stop();
                }
            }


            // After the first hit, the Boss hit counter is refreshed every frame, which also ends
            // a Boss race once the hits reach _hurtTotalNum.
            if (_mainController.hurtedTime > 0 && _mode != MRMode.Collect)
            {
                updateFinishConditionUI();
            }
        

            // The panel refreshes come after the timers so they see this frame's state;
            // CheckShowEffect then ages the label timers.
            RefreshMonsterInfo();


            RefreshNpcInfo();

            CheckShowEffect();
        }


        // After the race has ended, all floating panels are reset and hidden on every frame.
        if (_scene.State == MRRaceState.Ended)
        {
            resetNpcInfo();
            resetMonsterInfo();
        }

    }

    /// <summary>
    /// Maps a world point to local UI coordinates: the screen position relative to the screen
    /// centre, scaled by _screenRect. On a 640x480 screen with a factor of 2, a point at pixel
    /// (480, 240) becomes (320, 0). The other positioning code in this class repeats these steps
    /// inline.
    /// </summary>
    public Vector3 ConvertTransform(Vector3 point)
    {
        Vector3 pos = _mainCamera.WorldToScreenPoint(point);
        pos.x -= Screen.width / 2f;
        pos.y -= Screen.height / 2f;
        pos.x *= _screenRect.x;
        pos.y *= _screenRect.y;
        return pos;
    }

    /// <summary>
    /// Adds the crystals through the Crystals property, which animates the counter after a
    /// one-second delay.
    /// </summary>
    public void AddCrystals(Vector3 position, int crystals)
    {
        Vector3 pos = _mainCamera.WorldToScreenPoint(position);
        pos.x -= Screen.width/2f;
        pos.y -= Screen.height/2f;
        Crystals += crystals;
    }

    /// <summary>
    /// The amount plus _extraGold goes through CalculateGold, so the reward rate multiplies it,
    /// while _bonusBash records the amount before the rate. The runner's fly-coin effect plays,
    /// plus a second pickup effect while the gold rate is above 1.
    /// </summary>
    public void AddGold(Vector3 position, int gold)
    {
        Vector3 pos = _mainCamera.WorldToScreenPoint(_mainController.transform.position);
        pos.x -= Screen.width / 2f;
        pos.y -= Screen.height / 2f;
        pos.x *= _screenRect.x;
        pos.y *= _screenRect.y;


        CalculateGold(gold + _extraGold);
        _bonusBash += gold + _extraGold;

		_mainController.PickUpFlyCoinEffect ();

		if(_goldRewardRate > 1)
		{
			_mainController.pickUpCoinEffect ();
		}
    }

    /// <summary>
    /// Takes half the gold, rounded up, and returns half of the loss, again rounded up. With 7 gold
    /// the loss is (7+1)*0.5 = 4, leaving 3, and 2 is returned; with 0 gold the loss is 0. The
    /// negative amount is not scaled by the reward rate in CalculateGold.
    /// </summary>
    public int loseGold()
    {
        int loseGoldNum = (int)((float)(_gold + 1) * 0.5f);
        CalculateGold(-loseGoldNum);
        // Writes the label directly as well, after the Gold setter has already pushed the value to
        // the HUD.
        _ingameUI.CoinLabel.text = Gold.ToString();

        int returnNum = (int)((float)(loseGoldNum + 1) * 0.5f);
        return returnNum;
    }

    /// <summary>
    /// Like AddGold, but it launches one flying coin toward the coin label instead of playing the
    /// runner's pickup effects.
    /// </summary>
    public void AddGoldExtra(Vector3 position, int gold)
    {
        Vector3 pos = _mainCamera.WorldToScreenPoint(position);
        pos.x -= Screen.width / 2f;
        pos.y -= Screen.height / 2f;
        pos.x *= _screenRect.x;
        pos.y *= _screenRect.y;
        pos.z = 600;
        StartCoroutine(CreatGoldList(position, pos));
        CalculateGold(gold + _extraGold);
        _bonusBash += gold + _extraGold;
    }

    /// <summary>
    /// Spawns count flying coins 0.1 s apart and stops early once the race leaves InRace. Each coin
    /// starts 3 units above the runner's position at that moment and flies to the coin label; for
    /// example, a count of 3 spawns coins at 0, 0.1 and 0.2 s.
    /// </summary>
    private System.Collections.IEnumerator CreatGoldList(Vector3 position, Vector3 pos, int count = 1)
    {
        int i = 0;
        // The coin label target is computed once, in _scoreGoldPanel space, and kept at depth 600,
        // the same depth given to every start point.
        if (_targetPosition == Vector3.zero)
        {
            _targetPosition = _scoreGoldPanel.transform.InverseTransformPoint(_ingameUI.CoinLabel.transform.position);
            _targetPosition = new Vector3(_targetPosition.x, _targetPosition.y, pos.z);
        }
        while (i < count && _scene.State == MRRaceState.InRace)
        {
            pos = _mainCamera.WorldToScreenPoint(_mainController.transform.position + new Vector3(0, 3, 0));
            pos.x -= Screen.width / 2f;
            pos.y -= Screen.height / 2f;
            pos.x *= _screenRect.x;
            pos.y *= _screenRect.y;
            pos.z = 600;

            GameObject newPS = GetCoinOrCrystalFX(true);
            // When every pooled coin is active, the pool grows by extraFXnum before the request is
            // retried.
            if (newPS == null)
            {
                CreateCoinFXs(extraFXnum);
                newPS = GetCoinOrCrystalFX(true);
            }
            newPS.SetActive(true);
            newPS.transform.rotation = Quaternion.identity;
            newPS.transform.parent = _goldScaler.transform.parent;
            // Update advances this effect each frame and deactivates its object when it has
            // finished.
            _coinEffects.Add(new MRFlyCoinEffect(pos, _targetPosition, newPS));
            yield return new WaitForSeconds(0.1f);

            i++;
        }
    }

    /// <summary>
    /// Spawns one flying crystal from pos toward _targetPosition. Only CreatGoldList sets that
    /// target, so it is Vector3.zero until a coin has flown.
    /// </summary>
    private System.Collections.IEnumerator CreatCrystalsList(Vector3 position, Vector3 pos)
    {
        int i = 0;
        while (i < 1 && _scene.State == MRRaceState.InRace)
        {

            GameObject newPS = GetCoinOrCrystalFX(false);
            if (newPS == null)
            {
                CreateCrystalFXs(extraFXnum);
                newPS = GetCoinOrCrystalFX(false);
            }
            newPS.SetActive(true);
            newPS.transform.rotation = Quaternion.identity;
            newPS.transform.parent = _goldScaler.transform.parent;

            _crystalsEffects.Add(new MRFlyCrystalsEffect(pos, _targetPosition, newPS));
            yield return new WaitForSeconds(0.1f);

            i++;
        }
    }

    /// <summary>
    /// A zero amount is ignored. A positive amount with a transform away from the origin during the
    /// race is passed to SceneGUI.ShowRewardScore at that position instead of being added here.
    /// Anything else, negatives included, goes straight into Score, which clamps at zero.
    /// </summary>
    public void CalculateScore(int getScore, Transform trans = null)
    {
        if (getScore == 0)
        {
            return;
        }

        if (_scene.State == MRRaceState.InRace && getScore > 0 && trans != null && trans.position != Vector3.zero)
        {

            _scene.SceneGUI.ShowRewardScore(trans.position, getScore, true);
        }
        else
        {
            Score += getScore;
        }
        
    }

    /// <summary>
    /// Positive gold is multiplied by _goldRewardRate, so 5 at rate 2 adds 10; losses are applied
    /// unscaled.
    /// </summary>
    public void CalculateGold(int getGold)
    {
        if (getGold > 0)
        {
            Gold += (getGold * _goldRewardRate);
        }
        else
        {
            Gold += getGold;
        }
    }

    /// <summary>
    /// Counts a defeated NPC only in NPC and Challenge modes while InRace; the property then
    /// refreshes the HUD count.
    /// </summary>
    public void CalculateNpcCount()
    {
        if (_scene.CurrentLevel.Mode == MRMode.NPC || _scene.CurrentLevel.Mode == MRMode.Challenge)
        {
            if (_scene.State == MRRaceState.InRace)
            {
                NpcCount += 1;
            }
        }
    }

    /// <summary>
    /// Sets StarsEarned for the finished race. Boss: attackNum minus hits taken, so 3 - 1 gives 2
    /// stars and also adds scoreRequirement[1] to the score. NPC and Challenge: the highest NPC
    /// threshold reached. Other modes: the highest score threshold reached.
    /// </summary>
    public void CheckStars()
    {
        LevelInfo curLevel = _scene.CurrentLevel;

     

        LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(curLevel.ParentChapter.Id)[curLevel.Rank].Reward;

        StarsEarned = 0;
		if (curLevel.Mode == MRMode.Boss)
		{
            StarsEarned = curLevel.attackNum - _mainController.hurtedTime;
			if(StarsEarned > 0)
			{
				CalculateScore (reward.scoreRequirement[StarsEarned - 1]);
			}
			
		}
		else if (curLevel.Mode == MRMode.NPC)
		{
			for (int i = reward.conditionRequirement.Length - 1; i >= 0; i--)
			{
				if (_npcCount >= Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[i]))
				{
					StarsEarned = i + 1;

					break;
				}
			}
		}
		else if (curLevel.Mode == MRMode.TimeAttack)
		{
			for (int i = reward.timeRequirement.Length - 1; i >= 0; i--)
			{
				// timeRequirement holds percentages of the starting time. For example, 30 of 60 s
				// left is 0.5, which meets 40 but not 60 in the list 20, 40, 60, giving 2 stars.
				if (_leftTimeAttack / curLevel.FinishParamAmount >= reward.timeRequirement[i] / 100.0f)
				{
                    StarsEarned = i + 1;

					break;
				}
			}
		}
        else if (curLevel.Mode == MRMode.Challenge)
        {
			for (int i = reward.conditionRequirement.Length - 1; i >= 0; i--)
			{
				if (_npcCount >= Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[i]))
				{
					StarsEarned = i + 1;

					break;
				}
			}
        }
        else
        {
            for (int i = reward.scoreRequirement.Length - 1; i >= 0; i--)
            {
                if (Score >= reward.scoreRequirement[i])
                {
                    StarsEarned = i + 1;
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Returns false when no star condition holds: a Boss with no hits left, NPC or Challenge below
    /// the first NPC threshold or with the runner's HP at 0 or less, TimeAttack with no time left,
    /// or other modes below the first score threshold. The local StarsEarned only distinguishes
    /// zero from non-zero, so the loops need not stop at the highest match.
    /// </summary>
    public bool CheckBreakInRace()
    {
        bool isEnd = true;

        LevelInfo curLevel = _scene.CurrentLevel;
        LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(curLevel.ParentChapter.Id)[curLevel.Rank].Reward;
        int StarsEarned = 0;
        if (curLevel.Mode == MRMode.Boss)
        {
            StarsEarned = curLevel.attackNum - _mainController.hurtedTime;
            if (StarsEarned <= 0)
            {
                isEnd = false;
            }

        }
        else if (curLevel.Mode == MRMode.NPC)
        {
            for (int i = reward.conditionRequirement.Length - 1; i >= 0; i--)
            {
                if (_npcCount >= Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[i]))
                {
                    StarsEarned = i + 1;
                }
            }
            if (StarsEarned == 0 || _mainController.HP <= 0)
            {
                isEnd = false;
            }
        }
        else if (curLevel.Mode == MRMode.TimeAttack)
        {
            if (_leftTimeAttack <= 0)
            {
                isEnd = false;
            }

        }
        else if (curLevel.Mode == MRMode.Challenge)
		{
			for (int i = reward.conditionRequirement.Length - 1; i >= 0; i--)
			{
				if (_npcCount >= Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[i]))
				{
					StarsEarned = i + 1;
				}
			}

			if (StarsEarned == 0 || _mainController.HP <= 0)
			{
				isEnd = false;
			}
        }
        else
        {
            for (int i = reward.scoreRequirement.Length - 1; i >= 0; i--)
            {
                if (Score >= reward.scoreRequirement[i])
                {
                    StarsEarned = i + 1;
                }
            }
            if (StarsEarned == 0)
            {
                isEnd = false;
            }
        }

        return isEnd;
    }

    /// <summary>
    /// Boss: stars are attackNum minus hits taken, and scoreRequirement[stars - 1] is paid out as
    /// gold through CalculateGold, so the gold rate applies. Every other mode uses the NPC
    /// thresholds, whatever the mode's own goal is.
    /// </summary>
    public void CheckGetStars()
    {
        LevelInfo curLevel = _scene.CurrentLevel;

        LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(curLevel.ParentChapter.Id)[curLevel.Rank].Reward;

        StarsEarned = 0;

        if (curLevel.Mode == MRMode.Boss)
        {
            StarsEarned = curLevel.attackNum - _mainController.hurtedTime;
			if(StarsEarned > 0)
			{
				CalculateGold (reward.scoreRequirement[StarsEarned - 1]);
			}
        }
        else
        {
            for (int i = reward.conditionRequirement.Length - 1; i >= 0; i--)
            {
                if (_npcCount >= Mathf.RoundToInt(_totalNpcCount * reward.conditionRequirement[i]))
                {
                    StarsEarned = i + 1;

                    break;
                }
            }
        }
    }

    public void GameEnded(int rank)
    {
    }

    /// <summary>
    /// Raises the combo while the timer runs, or when starting from zero, and refreshes the timer
    /// on every attack. Attacks at 0, 1.5 and 3 s give combos 1, 2 and 3. An attack at 5.5 s
    /// follows an expiry at 5 s, where Update reset the count, so it starts again at 1. ShowCombo
    /// runs 0.1 s later.
    /// </summary>
    public void AttackCombo()
    {
        if (_currentComboTime > 0 || _currentCombo == 0)
        {
            _currentCombo++;
        }
        _currentComboTime = comboLifeTime;
        Invoke("ShowCombo",0.1f);
        _attackCount++;
    }

    /// <summary>
    /// The first attack of a chain adds nothing from the rate terms, because both use the combo
    /// minus one. The coin bonus is scaled by the runner's ComboAddition and offset by its
    /// ExtraAddition.
    /// </summary>
    private void ShowCombo()
    {
        _scene.SceneGUI.ShowCombo(_currentCombo, (int)((_currentCombo - 1)*MRNPCControllerBase._comboCoinrate)*_mainController.ComboAddition + _mainController.ExtraAddition, (int)((_currentCombo - 1)*MRNPCControllerBase._comboScorerate));
        
    }

    private void RunnerStateChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
    {
        switch (evt.currentState)
        {

            case MRRunnerState.RS_Dash1:
            case MRRunnerState.RS_Dash2:
            case MRRunnerState.RS_Dash3:
            case MRRunnerState.RS_StartDash1:
            case MRRunnerState.RS_StartDash2:
            case MRRunnerState.RS_StartDash3:
                
            case MRRunnerState.RS_BargeLeft_Normal:
            case MRRunnerState.RS_BargeRight_Normal:
            case MRRunnerState.RS_BargeLeft_Middle:
            case MRRunnerState.RS_BargeRight_Middle:
            case MRRunnerState.RS_BargeLeft_Big:
            case MRRunnerState.RS_BargeRight_Big:
            case MRRunnerState.RS_BargeLeft_Huge:
            case MRRunnerState.RS_BargeRight_Huge:

            
                break;
        }

        if(evt.oldState == MRRunnerState.RS_Jump && evt.currentState == MRRunnerState.RS_Jump_High)
        {

        }
        else if(evt.currentState== MRRunnerState.RS_Jump && evt.oldState == MRRunnerState.RS_Jump_High)
        {
  
        }
    }


    /// <summary>
    /// In Infinity races, a progress value below 0.1 fails the run and ends the race immediately.
    /// </summary>
    private void CheckEnergyEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
    {
		if (_level.RaceType == MRGamePlayType.Infinity && _scene.State == MRRaceState.InRace)
		{
			if (_curxpProgress < 0.1f)
			{
				StartCoroutine(inGameUI.OnFailed());
				_scene.EndRaceNow();
			}
		}
    }


    /// <summary>
    /// Adds NPC controllers that are not yet tracked, skipping the NPC_Cross, Npc_Fly_Fish,
    /// Npc_Wood_Barrel and Npc_Ball_Spike types and invincible ones, and gives each one a panel
    /// from the pool. Unlike GetControllers, it works on a non-empty dictionary; the Contains check
    /// keeps Dictionary.Add from throwing on a controller that is already tracked.
    /// </summary>
    public void GetSpeicalControllers()
    {
        foreach (var ncpController in _scene.GetNPCControllers())
        {
            if (!_npcControllerGroup.Contains(ncpController) && ncpController.type != StageObjectType.NPC_Cross && ncpController.type != StageObjectType.Npc_Fly_Fish
				&& ncpController.type != StageObjectType.Npc_Wood_Barrel && ncpController.type != StageObjectType.Npc_Ball_Spike && ncpController.IsInvincible == false)
            {
                _npcControllerGroup.Add(ncpController);

                if (ncpController.CanDirectAttack)
                {
                    _totalNpcCount += 1; //可攻击的敌人统计用于数据
                }

                MRNpcInfo npcInfo = null;
                bool isCreate = true;
                // A pooled MRNpcInfo marked unused is reused together with its existing panel; a
                // new copy of the template is built only when none is free.
                foreach (var info in _npcInfoList)
                {
                    if (info.isUsed == false)
                    {
                        isCreate = false;
                        npcInfo = info;
                        break;
                    }
                }


                if (isCreate == true)
                {
                    npcInfo = new MRNpcInfo();
                    npcInfo.npcObj = Instantiate(_npcInfo, Vector3.zero, Quaternion.identity) as GameObject;
                    npcInfo.npcObj.transform.parent = _npcInfo.transform.parent;
                    npcInfo.npcObj.transform.localScale = Vector3.one;
                    npcInfo.sliderEffect = npcInfo.npcObj.AddComponent<MRUISliderEffect>();
                    npcInfo.npcHPBar = MRHelper.FindInChildren(npcInfo.npcObj, "HP_Bar",true);
                    npcInfo.npcHealth = MRHelper.FindInChildren(npcInfo.npcHPBar, "Health",true);
                    npcInfo.npcHPBarSlider = npcInfo.npcHPBar.GetComponent<UISlider>();
                    npcInfo.npcHPColor = MRHelper.FindInChildren(npcInfo.npcHPBar, "HP_Foreground",true);
                    npcInfo.npcDamage = MRHelper.FindInChildren(npcInfo.npcObj, "labelDamage",true);

                    healthTween = npcInfo.npcHPBar.GetComponent<TweenScale>();
                    healthTween.enabled = true;


                    healthColor = npcInfo.npcHPColor.GetComponent<TweenColor>();
                    npcInfo.sliderEffect._slider = npcInfo.npcHPBar.GetComponent<UISlider>();

                    _npcInfoList.Add(npcInfo);
                }

                npcInfo.isUsed = true;
                npcInfo.npcObj.SetActive(false);
                npcInfo.npcDamage.SetActive(false);
                // The cached HP starts at the NPC's current HP, so RefreshNpcInfo animates the bar
                // only for later drops.
                npcInfo.npcHP = ncpController.HP;
                npcInfo.npcCombo = MRHelper.FindInChildren(npcInfo.npcObj, "labelCombo", true);
                npcInfo.npcCombo.SetActive(false);
                npcInfo.npcHealth.transform.localPosition = Vector3.zero;

                // The controller was appended to _npcControllerGroup above and is added to the
                // dictionary here, keeping the two in matching order.
                _npcDictionary.Add(ncpController, npcInfo);

                damageLabel = _npcDictionary[ncpController].npcDamage.GetComponent<UILabel>();
                damageLabel.text = strength.ToString();
            }
        }
    }

    /// <summary>
    /// Builds the full set of NPC panels, but only when nothing is tracked yet. After
    /// RemoveControllers has emptied the dictionary, it rebuilds the panels from the scene.
    /// _totalNpcCount restarts from zero here.
    /// </summary>
    public void GetControllers()
    {
        if (_npcDictionary.Count <= 0)
        {
            _totalNpcCount = 0;
            foreach (var ncpController in _scene.GetNPCControllers())
            {
                if (ncpController.type != StageObjectType.NPC_Cross && ncpController.type != StageObjectType.Npc_Fly_Fish
				&& ncpController.type != StageObjectType.Npc_Wood_Barrel && ncpController.type != StageObjectType.Npc_Ball_Spike && ncpController.IsInvincible == false)
                {
                    _npcControllerGroup.Add(ncpController);
                    
                    if (ncpController.CanDirectAttack)
                    {
                        _totalNpcCount += 1; //可攻击的敌人统计用于数据
                    }
                }
            }

            // Every entry, pooled or new, gets a fresh copy of the template panel and starts
            // hidden, with its damage and combo labels off.
            for (int i = 0; i < _npcControllerGroup.Count; i++)
            {
                MRNpcInfo npcInfo = null;
                bool isCreate = true;
                foreach (var info in _npcInfoList)
                {
                    if (info.isUsed == false)
                    {
                        isCreate = false;
                        npcInfo = info;
                        break;
                    }
                }


                if (isCreate == true)
                {
                    npcInfo = new MRNpcInfo();
                    _npcInfoList.Add(npcInfo);
                }

                npcInfo.isUsed = true;
                npcInfo.npcObj = Instantiate(_npcInfo, Vector3.zero, Quaternion.identity) as GameObject;
                npcInfo.npcObj.transform.parent = _npcInfo.transform.parent;
                npcInfo.npcObj.transform.localScale = Vector3.one;
                npcInfo.sliderEffect = npcInfo.npcObj.AddComponent<MRUISliderEffect>();
                npcInfo.npcObj.SetActive(false);
                npcInfo.npcHPBar = MRHelper.FindInChildren(npcInfo.npcObj, "HP_Bar",true);
                npcInfo.npcHealth = MRHelper.FindInChildren(npcInfo.npcHPBar, "Health",true);
                npcInfo.npcHPBarSlider = npcInfo.npcHPBar.GetComponent<UISlider>();
                npcInfo.npcHPColor = MRHelper.FindInChildren(npcInfo.npcHPBar, "HP_Foreground",true);
                npcInfo.npcDamage = MRHelper.FindInChildren(npcInfo.npcObj, "labelDamage",true);
                npcInfo.npcDamage.SetActive(false);
                npcInfo.npcHP = _npcControllerGroup[i].HP;
                npcInfo.npcCombo = MRHelper.FindInChildren(npcInfo.npcObj, "labelCombo",true);
                npcInfo.npcCombo.SetActive(false);

                healthTween = npcInfo.npcHPBar.GetComponent<TweenScale>();
                healthTween.enabled = true;

                healthColor = npcInfo.npcHPColor.GetComponent<TweenColor>();
                npcInfo.sliderEffect._slider = npcInfo.npcHPBar.GetComponent<UISlider>();

                npcInfo.npcHealth.transform.localPosition = Vector3.zero;
                _npcDictionary.Add(_npcControllerGroup[i], npcInfo);

                // Also records the NPC's first child Renderer in _npcCenterGroup at the same
                // index.
                _npcCenterGroup.Add(_npcControllerGroup[i].gameObject.GetComponentInChildren<Renderer>());
                damageLabel = _npcDictionary[_npcControllerGroup[i]].npcDamage.GetComponent<UILabel>();
                damageLabel.text = strength.ToString();
            }
        }

        Debug.Log("NPC总数:"+_totalNpcCount);
    }

    /// <summary>
    /// Releases every NPC panel: it hides and rewinds them, clears the tracking lists and the
    /// count, and marks each pooled MRNpcInfo unused so that GetControllers can reuse it.
    /// </summary>
    public void RemoveControllers()
    {
        resetNpcInfo();

        _npcControllerGroup.Clear();
        _npcDictionary.Clear();
        _totalNpcCount = 0;
        foreach (var info in _npcInfoList)
        {
            info.isUsed = false;

            healthTween = info.npcHPBar.GetComponent<TweenScale>();

            healthColor = info.npcHPColor.GetComponent<TweenColor>();
            damagePosition = info.npcDamage.GetComponent<TweenPosition>();
            damageAlpha = info.npcDamage.GetComponent<TweenAlpha>();


            // PlayForward followed by ResetToBeginning leaves the scale tween pointing forward and
            // rewound to its start.
            healthTween.PlayForward();
            healthTween.ResetToBeginning();
            if (healthTween.enabled == false)
            {
                healthTween.enabled = true;
            }

            info.npcHPBar.SetActive(false);

            damagePosition.ResetToBeginning();
            damageAlpha.ResetToBeginning();

            info.sliderEffect._slider.value = 1;
            info.npcDamage.SetActive(false);
            info.npcHPBar.SetActive(true);
            info.npcObj.SetActive(false);
            info.isPlayReverse = false;
        }
    }

    /// <summary>
    /// Shows the player panel for a hit of hurtValue, refreshes its HP text and restarts its grow
    /// tween.
    /// </summary>
    public void MonsterHurtEffect(int hurtValue)
    {
        _mStrength = hurtValue;
        _mLifePoint = _mainController.HP + "/" + _mainController.HPMax;
        if (_mHealthLabel.text != _mLifePoint)
        {
            _mHealthLabel.text = _mLifePoint;
        }

        // The label text is swapped only while its float tween sits at its start, so a number that
        // is already rising is not rewritten.
        if (_mDamageLabel.text != _mStrength.ToString() && _mDamagePosition.gameObject.transform.localPosition == Vector3.zero)
        {
            _mDamageLabel.text = _mStrength.ToString();
        }

        _mRunnerInfo.runnerObj.SetActive(true);
        _mRunnerInfo.runnerHealth.SetActive(true);
        _mHealthTween.ResetToBeginning();
        _mHealthTween.PlayForward();

        

        // When the cached HP is full, the slider is forced to 1 so the animation starts from a
        // full bar.
        if (_mRunnerInfo.runnerHP == _mainController.HPMax && _mRunnerInfo.sliderEffect._slider.value != 1)
        {
            _mRunnerInfo.sliderEffect._slider.value = 1;
        }


        // Finite State - HealthBar
        if (_mRunnerInfo.runnerHP > _mainController.HP || _mRunnerInfo.runnerHP == 0)
        {
            // The bar animates from the cached fraction to the new one; a cached 100 and an HP of
            // 60 out of 100 gives 1.0 to 0.6. A cached 0 also triggers the animation. The damage
            // number appears after ScoreStayTime through damageEffect.
            _mRunnerInfo.sliderEffect.changeHPEffect(((float) _mRunnerInfo.runnerHP/_mainController.HPMax), (((float)_mainController.HP / _mainController.HPMax)));
            _mRunnerInfo.runnerHP = _mainController.HP;
            if (_mRunnerInfo.runnerObj.activeSelf)
            {
                _mDamageLabel.text = _mStrength.ToString();
                _mDamagePosition.ResetToBeginning();
                _mDamageAlpha.ResetToBeginning();
                _mDamagePosition.PlayForward();
                _mDamageAlpha.PlayForward();
                StartCoroutine(damageEffect());
            }
        }

        if (_mHealthColor != null)
        {
            _mHealthColor.ResetToBeginning();
            _mHealthColor.PlayForward();
        }


        // The damage label hides after CHECKTIME; CheckShowEffect then shrinks the panel CHECKTIME
        // / 2 later, which is 2 s and 1 s with the current values.
        _needDamageCheck = true;
        _needHealthCheck = true;
        _damageCheckTime = CHECKTIME;
        _healthCheckTime = CHECKTIME/2;
    }

    /// <summary>
    /// A zero value shows no heal; in Challenge mode it adds one boss attack on the HUD instead.
    /// </summary>
    public void MonsterRecoverEffect(int value)
    {
        if (value == 0)
        {
            if (_scene.CurrentLevel.Mode == MRMode.Challenge)
            {
                _ingameUI.AddBossAttack(1);
            }
            return;
        }
        
        _mStrength = value;
        _mLifePoint = _mainController.HP + "/" + _mainController.HPMax;
        if (_mHealthLabel.text != _mLifePoint)
        {
            _mHealthLabel.text = _mLifePoint;
        }

        if (_mHealLabel.text != "+" + _mStrength.ToString() && _mHealPosition.gameObject.transform.localPosition == Vector3.zero)
        {
            _mHealLabel.text = "+" + _mStrength.ToString();
        }

        _mRunnerInfo.runnerObj.SetActive(true);
        _mRunnerInfo.runnerHealth.SetActive(true);
        // A panel that is already fully shown is left alone. One sitting at its start restarts,
        // and one that is shrinking away turns around and grows.
        if (_mHealthTween.direction == AnimationOrTween.Direction.Forward && _mHealthTween.value == _mHealthTween.from)
        {
            _mHealthTween.ResetToBeginning();
            _mHealthTween.PlayForward();

        }
        else if (_mHealthTween.direction == AnimationOrTween.Direction.Reverse)
        {
            _mHealthTween.PlayForward();
        }
        
        
        if (_mRunnerInfo.runnerHP == _mainController.HPMax && _mRunnerInfo.sliderEffect._slider.value != 1)
        {
            _mRunnerInfo.sliderEffect._slider.value = 1;
        } 
        
        // Animates when HP has risen above the cached value, or when the cache is at HPMax.
        if (_mRunnerInfo.runnerHP < _mainController.HP || _mRunnerInfo.runnerHP == _mainController.HPMax)
        {
            _mRunnerInfo.sliderEffect.changeHPEffect(((float)_mRunnerInfo.runnerHP / _mainController.HPMax), (((float)_mainController.HP / _mainController.HPMax)));
            _mRunnerInfo.runnerHP = _mainController.HP;
            if (_mRunnerInfo.runnerObj.activeSelf)
            {
                _mHealLabel.text = "+" + _mStrength.ToString();
                _mHealPosition.ResetToBeginning();
                _mHealAlpha.ResetToBeginning();
                _mHealPosition.PlayForward();
                _mHealAlpha.PlayForward();
                StartCoroutine(healEffect());
            }
        }

        // The heal label hides after CHECKTIME, and the panel shrinks CHECKTIME / 2 after that.
        _needHealCheck = true;
        _needHealthCheck = true;
        _healCheckTime = CHECKTIME;
        _healthCheckTime = CHECKTIME/2;
    }

    /// <summary>
    /// Shows value, with an optional prefix, in the points label of the player panel, with the
    /// health and damage parts hidden. The label appears after ScoreStayTime.
    /// </summary>
    public void MonsterPointsEffect(int value, string pre = null)
    {
        if (pre != null)
        {
            _mPointsLabel.text = pre + value.ToString();
        }
        else
        {
            _mPointsLabel.text = value.ToString();
        }
        
        _mRunnerInfo.runnerObj.SetActive(true);
        _mRunnerInfo.runnerHealth.SetActive(false);
        _mRunnerInfo.runnerDamage.SetActive(false);
        _mHealthTween.ResetToBeginning();
        
        if (_mRunnerInfo.runnerObj.activeSelf)
        {
            _mPointsPosition.ResetToBeginning();
            _mPointsAlpha.ResetToBeginning();
            _mPointsPosition.PlayForward();
            _mPointsAlpha.PlayForward();
            StartCoroutine(pointsEffect());
        }
        
    }

    /// <summary>
    /// Called from Update each frame. The damage and heal timers hide their labels when they run
    /// out. The health timer counts only once both have ended and no label is visible, and then
    /// shrinks the panel. In TutorialCutscene the panel stays up while HP is below the maximum.
    /// </summary>
    private void CheckShowEffect()
    {
        if (_needDamageCheck)
        {
            _damageCheckTime -= Time.deltaTime;
            if (_damageCheckTime < 0)
            {
                _needDamageCheck = false;
                _mRunnerInfo.runnerDamage.SetActive(false);
            }
        }

        if (_needHealCheck)
        {
            _healCheckTime -= Time.deltaTime;
            if (_healCheckTime < 0)
            {
                _needHealCheck = false;
                _mRunnerInfo.runnerHeal.SetActive(false);
            }
        }

        if (_needHealthCheck && !_needDamageCheck && !_needHealCheck && _mRunnerInfo.runnerHealth.activeSelf && !_mRunnerInfo.runnerHeal.activeSelf && !_mRunnerInfo.runnerDamage.activeSelf)
        {
            if (_scene.CurrentLevel.Mode == MRMode.TutorialCutscene && _mainController.HP != _mainController.HPMax)
            {
                return;
            }

            _healthCheckTime -= Time.deltaTime;
            if (_healthCheckTime < 0)
            {
                _needHealthCheck = false;
                _mHealthTween.PlayReverse();
            }
        }
    }

    /// <summary>
    /// Refreshs the monster information.
    /// Positions the player's health panel over the player on screen.
    /// </summary>
    private void RefreshMonsterInfo()
    {
        if (!_useMonsterInfo)
        {
            return;
        }


        if (_mRunnerInfo.runnerObj.activeSelf)
        {
            // Outside InRace and Ending the panel is hidden, but it is still positioned on this
            // frame.
            if (_scene.State != MRRaceState.InRace && _scene.State!=MRRaceState.Ending && _mRunnerInfo.runnerObj.activeSelf)
            {
                _mRunnerInfo.runnerObj.SetActive(false);
            }

            Vector3 pos = _mainCamera.WorldToScreenPoint(new Vector3( 
				_mainController.transform.position.x,_mainController.transform.position.y,_mainController.transform.position.z));
            pos.x -= Screen.width / 2f;
			pos.y -= Screen.height / 2f;
			pos.x *= _screenRect.x;
			pos.y *= _screenRect.y;

			// Places the panel 25 UI units below the runner's screen point.
			pos.y -= 25;

			_mRunnerInfo.runnerObj.transform.localPosition = pos;
		}
	}


    /// <summary>
    /// Returns the player panel to its hidden, full-health state, with all tweens rewound and the
    /// label timers cleared.
    /// </summary>
    private void resetMonsterInfo()
    {
        _mHealthLabel.text = _mainController.HPMax.ToString();
        _mRunnerInfo.runnerHP = _mainController.HPMax;
        _mHealthTween.ResetToBeginning();
        _mDamageAlpha.ResetToBeginning();
        _mDamagePosition.ResetToBeginning();
        _mHealAlpha.ResetToBeginning();
        _mHealPosition.ResetToBeginning();
        _mPointsAlpha.ResetToBeginning();
        _mPointsPosition.ResetToBeginning();
        _mRunnerInfo.runnerHeal.SetActive(false);
        _mRunnerInfo.runnerDamage.SetActive(false);
        _mRunnerInfo.runnerPoints.SetActive(false);
        if (_mRunnerInfo.runnerObj.activeSelf)
        {
            _mRunnerInfo.runnerObj.SetActive(false);
        }

        _damageCheckTime = CHECKTIME;
        _needDamageCheck = false;

        _healCheckTime = CHECKTIME;
        _needHealCheck = false;

        _healthCheckTime = CHECKTIME / 2;
        _needHealthCheck = false;
    }

    /// <summary>
    /// With refesh true, shows the tap prompt over target, halving Time.timeScale when it first
    /// appears, and then follows target on each call. With false, hides the prompt and restores
    /// normal speed. Reset also restores the time scale if the prompt was left up.
    /// </summary>
    public void RefeshTapPosition(Vector3 target,bool refesh)
    {
        if (refesh)
        {
            if (_tapEffect.activeSelf == false)
            {
                _tapEffect.SetActive(true);
                _tapTweenAlpha.ResetToBeginning();
                _tapTweenAlpha.PlayForward();
                foreach (var particle in _tapParticle)
                {
                    particle.Stop();
                    particle.Play();
                }
                Time.timeScale = 0.5f;
            }
            Vector3 pos = _mainCamera.WorldToScreenPoint(target);
            pos.x -= Screen.width / 2f;
            pos.y -= Screen.height / 2f;
            pos.x *= _screenRect.x;
            pos.y *= _screenRect.y;
            pos.y -= 25;
            _tapEffect.transform.localPosition = pos;
        }
        else
        {
            if (_tapEffect.activeSelf)
            {
                _tapEffect.SetActive(false);
                Time.timeScale = 1f;
            }
        }
    }


    /// <summary>
    /// Hides the prompt and rewinds its fade and particles without touching the time scale; Reset
    /// restores the time scale itself.
    /// </summary>
    private void resetTapEffect()
    {
        if (_tapEffect.activeSelf)
        {
            _tapEffect.SetActive(false);
        }

        _tapTweenAlpha.ResetToBeginning();
        foreach (var particle in _tapParticle)
        {
            particle.Stop();
        }

    }


    /// <summary>
    /// Runs each frame from Update over every tracked NPC, in _npcControllerGroup order.
    /// </summary>
    private void RefreshNpcInfo()
    {
        for(int i = 0;i< _npcDictionary.Count; i++)
        {
            // An active panel is kept over its NPC, 25 UI units low, and its HP and damage texts
            // are refreshed. The panel is hidden once the race leaves InRace.
            if (_npcDictionary[_npcControllerGroup[i]].npcObj.activeSelf)
            {
                if (_scene.State != MRRaceState.InRace)
                {
                    _npcDictionary[_npcControllerGroup[i]].npcObj.SetActive(false);
				}


                Vector3 pos = _mainCamera.WorldToScreenPoint(new Vector3(
                    _npcControllerGroup[i].transform.position.x, _npcControllerGroup[i].transform.position.y,
                    _npcControllerGroup[i].transform.position.z));

                pos.x -= Screen.width / 2f;
                pos.y -= Screen.height / 2f;
				pos.x *= _screenRect.x;
				pos.y *= _screenRect.y;

				pos.y -= 25;

				_npcDictionary[_npcControllerGroup[i]].npcObj.transform.localPosition = pos;


                healthTween = _npcDictionary[_npcControllerGroup[i]].npcHPBar.GetComponent<TweenScale>();

                healthColor = _npcDictionary[_npcControllerGroup[i]].npcHPColor.GetComponent<TweenColor>();
                damagePosition = _npcDictionary[_npcControllerGroup[i]].npcDamage.GetComponent<TweenPosition>();
                damageAlpha = _npcDictionary[_npcControllerGroup[i]].npcDamage.GetComponent<TweenAlpha>();


                healthLabel = _npcDictionary[_npcControllerGroup[i]].npcHealth.GetComponent<UILabel>();

                damageLabel = _npcDictionary[_npcControllerGroup[i]].npcDamage.GetComponent<UILabel>();

                lifePoint = _npcControllerGroup[i].HP + "/" + _npcControllerGroup[i].HPMax;
                if (healthLabel.text != lifePoint)
                {
                    healthLabel.text = lifePoint;
                }
                if (_npcControllerGroup[i].Damage != 0)
                {
                    if (damageLabel.text != _npcControllerGroup[i].Damage.ToString() && damagePosition.gameObject.transform.localPosition == Vector3.zero)
                    {
                        // During RS_BladeStorm the label shows the NPC's remaining HP instead of
                        // the damage.
                        if (_mainController.State == MRRunnerState.RS_BladeStorm)
                        {
                            damageLabel.text = _npcControllerGroup[i].HP.ToString();
                        }
                        else
                        {
                            damageLabel.text = _npcControllerGroup[i].Damage.ToString();
                        }
                            
                    }
                }
			}

            float distance = Vector3.Distance(_mainController.transform.position,_npcControllerGroup[i].gameObject.transform.position);

            // Panels show within SHOWDISTANCE, doubled on an extra track, or at any distance when
            // IsDot, and only for running NPCs. An NPC 6 units away shows on an extra track but
            // not on a normal one.
            if ((distance <= ((_npcControllerGroup[i].IsExtraTrack == false)?1f:2f) * SHOWDISTANCE || _npcControllerGroup[i].IsDot) && _npcControllerGroup[i].IsRunning)
            {
                if (_npcDictionary[_npcControllerGroup[i]].npcObj.activeSelf && healthTween.value == healthTween.from && _npcControllerGroup[i].IsDead==false)
                {
                    healthTween.ResetToBeginning();
                    healthTween.PlayForward();
                }
                // A hidden panel of a living NPC is switched on and starts to grow.
                if (!_npcDictionary[_npcControllerGroup[i]].npcObj.activeSelf && _npcControllerGroup[i].IsDead==false)
                {
                    _npcDictionary[_npcControllerGroup[i]].npcObj.SetActive(true);
                    healthTween.PlayForward();
                }

                if (_npcDictionary[_npcControllerGroup[i]].npcHP == _npcControllerGroup[i].HPMax && _npcDictionary[_npcControllerGroup[i]].sliderEffect._slider.value != 1)
                {
                    _npcDictionary[_npcControllerGroup[i]].sliderEffect._slider.value = 1;
                }

                // npcHP caches the last HP that was drawn. A drop, or a zero cache on a living
                // NPC, animates the bar from the old fraction to the new one and floats the damage
                // number.
                if ((_npcDictionary[_npcControllerGroup[i]].npcHP > _npcControllerGroup[i].HP ||
                    (_npcDictionary[_npcControllerGroup[i]].npcHP == 0) && _npcControllerGroup[i].IsDead == false))
                {
                    _npcDictionary[_npcControllerGroup[i]].sliderEffect.changeHPEffect(((float)_npcDictionary[_npcControllerGroup[i]].npcHP/_npcControllerGroup[i].HPMax), (((float)_npcControllerGroup[i].HP/_npcControllerGroup[i].HPMax)));
                    if (healthColor != null)
                    {
                        healthColor.ResetToBeginning();
                        healthColor.PlayForward();
                    }
                    _npcDictionary[_npcControllerGroup[i]].npcHP = _npcControllerGroup[i].HP;
                    if (_npcDictionary[_npcControllerGroup[i]].npcObj.activeSelf)
                    {
                        damageLabel.text = _npcControllerGroup[i].Damage.ToString();
                        damagePosition.ResetToBeginning();
                        damageAlpha.ResetToBeginning();
                        damagePosition.PlayForward();
                        damageAlpha.PlayForward();
                        StartCoroutine(damageEffect(i));
                    }
                }

                // A dead NPC loses its HP bar; the slider and the cache are restored to full once
                // the panel itself is hidden.
                if (_npcControllerGroup[i].IsDead && _npcDictionary[_npcControllerGroup[i]].npcHPBar.activeSelf)
                {
                    healthTween.PlayForward();
                    healthTween.ResetToBeginning();

                    _npcDictionary[_npcControllerGroup[i]].npcHPBar.SetActive(false);
                    _npcDictionary[_npcControllerGroup[i]].npcHPBarSlider.value = 1;
                    if (!_npcDictionary[_npcControllerGroup[i]].npcObj.activeSelf)
                    {
                        _npcDictionary[_npcControllerGroup[i]].npcHP = _npcControllerGroup[i].HPMax;
                        _npcDictionary[_npcControllerGroup[i]].sliderEffect._slider.value = 1;
                    }
                }
            }
            else
            {
                // Out of range: on the first frame the panel plays its shrink and hides the damage
                // label. After that, once the NPC is 5 or more units away, the panel is
                // deactivated and its bar restored; for a normal-track NPC, between 4 and 5 units
                // the shrunk panel stays active.
                if (!_npcDictionary[_npcControllerGroup[i]].isPlayReverse && _npcDictionary[_npcControllerGroup[i]].npcObj.activeSelf)
                {
                    _npcDictionary[_npcControllerGroup[i]].isPlayReverse = true;
                    healthTween.PlayReverse();
                    _npcDictionary[_npcControllerGroup[i]].npcDamage.SetActive(false);
                }
                else
                {

                    if (Vector3.Distance(_mainController.transform.position, _npcControllerGroup[i].gameObject.transform.position) >= 5f)
                    {
                        _npcDictionary[_npcControllerGroup[i]].npcDamage.SetActive(false);
                        _npcDictionary[_npcControllerGroup[i]].npcHPBar.SetActive(true);

                        _npcDictionary[_npcControllerGroup[i]].npcObj.SetActive(false);

                        // A dead NPC's cache and slider are restored to full so the panel starts
                        // clean if it is shown again.
                        if (_npcControllerGroup[i].IsDead)
                        {
                            _npcDictionary[_npcControllerGroup[i]].npcHP = _npcControllerGroup[i].HPMax;
                            _npcDictionary[_npcControllerGroup[i]].sliderEffect._slider.value = 1;
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Takes the runner's current Strength as the default text for NPC damage labels created
    /// afterwards.
    /// </summary>
    public void showDamageLabel()
    {
        strength = _mainController.Strength;
    }

    public void HideDamageLabel()
    {
        _mRunnerInfo.runnerDamage.SetActive(false);
    }

    private System.Collections.IEnumerator damageEffect(int i)
    {
        yield return new WaitForSeconds(ScoreStayTime);

    }


    /// <summary>
    /// After ScoreStayTime, shows the player's damage label unless the last amount was zero.
    /// </summary>
    private System.Collections.IEnumerator damageEffect()
    {
        yield return new WaitForSeconds(ScoreStayTime);
        if (_mStrength != 0)
        {
            _mRunnerInfo.runnerDamage.SetActive(true);
        }
        else
        {
            _mRunnerInfo.runnerDamage.SetActive(false);
        }

    }

    /// <summary>
    /// Shows the heal label once the ScoreStayTime delay has passed, so it appears after the bar
    /// has started moving.
    /// </summary>
    private System.Collections.IEnumerator healEffect()
    {
        yield return new WaitForSeconds(ScoreStayTime);
        _mRunnerInfo.runnerHeal.SetActive(true);
    }

    private System.Collections.IEnumerator pointsEffect()
    {
        yield return new WaitForSeconds(ScoreStayTime);
        _mRunnerInfo.runnerPoints.SetActive(true);
    }



    /// <summary>
    /// Finish handler of the player panel's scale tween. It acts only when the tween has ended at
    /// its from value, that is after shrinking, and then rewinds the tween forward and hides the
    /// panel.
    /// </summary>
    void TweenReverseOver()
    {
        if (_mHealthTween.value == _mHealthTween.from)
        {
            _mHealthTween.PlayForward();
            _mHealthTween.ResetToBeginning();
            _mRunnerInfo.runnerObj.SetActive(false);

        }
    }
    /// <summary>
    /// Shared finish handler for the damage, heal and points fades. The panel shrinks when the heal
    /// fade is at its start, or when it has finished and the damage fade is at either end; in
    /// TutorialCutscene only a finished heal fade shrinks it. Each label whose fade has reached its
    /// end is then hidden.
    /// </summary>
    void TweenAlphaOver()
    {
        if (_mHealAlpha.value == _mHealAlpha.from || (_mHealAlpha.value == _mHealAlpha.to && (_mDamageAlpha.value == _mDamageAlpha.from || _mDamageAlpha.value == _mDamageAlpha.to)))
        {
            if (_scene.CurrentLevel.Mode == MRMode.TutorialCutscene)
            {
                if (_mHealAlpha.value == _mHealAlpha.to)
                {
                    _mHealthTween.PlayReverse();
                }
            }
            else
            {
                _mHealthTween.PlayReverse();
            }
            
        }

        if (_mHealAlpha.value == _mHealAlpha.to)
        {
            _mRunnerInfo.runnerHeal.SetActive(false);
        }
        if (_mDamageAlpha.value == _mDamageAlpha.to)
        {
            _mRunnerInfo.runnerDamage.SetActive(false);
        }
        if (_mPointsAlpha.value == _mPointsAlpha.to)
        {
            _mRunnerInfo.runnerPoints.SetActive(false);
        }
    }





    /// <summary>
    /// Rewinds and hides every tracked NPC panel and syncs its cached HP to the NPC's current HP,
    /// while keeping the tracking itself.
    /// </summary>
    void resetNpcInfo()
    {
        for (int i = 0; i < _npcDictionary.Count; i++)
        {
            _npcDictionary[_npcControllerGroup[i]].npcHP = _npcControllerGroup[i].HP;
            healthTween = _npcDictionary[_npcControllerGroup[i]].npcHPBar.GetComponent<TweenScale>();
            damagePosition = _npcDictionary[_npcControllerGroup[i]].npcDamage.GetComponent<TweenPosition>();
            damageAlpha = _npcDictionary[_npcControllerGroup[i]].npcDamage.GetComponent<TweenAlpha>();

            healthTween.PlayForward();
            healthTween.ResetToBeginning();
            if (healthTween.enabled == false)
            {
                healthTween.enabled = true;
            }

            _npcDictionary[_npcControllerGroup[i]].npcHPBar.SetActive(false);

            damagePosition.ResetToBeginning();
            damageAlpha.ResetToBeginning();

            _npcDictionary[_npcControllerGroup[i]].sliderEffect._slider.value = 1;
            _npcDictionary[_npcControllerGroup[i]].npcDamage.SetActive(false);
            _npcDictionary[_npcControllerGroup[i]].npcHPBar.SetActive(true);
            _npcDictionary[_npcControllerGroup[i]].npcObj.SetActive(false);
            _npcDictionary[_npcControllerGroup[i]].isPlayReverse = false;
        }


    }

    public void ClearUIBarOnScreen()
    {
        resetNpcInfo();
        resetMonsterInfo();
    }


    /// <summary>
    /// Same reset for a single NPC. The controller must be tracked, or the dictionary lookup throws
    /// KeyNotFoundException.
    /// </summary>
    public void ResetNpcInfo(MRNPCControllerBase npcController)
    {

        _npcDictionary[npcController].npcHP = npcController.HP;
        healthTween = _npcDictionary[npcController].npcHPBar.GetComponent<TweenScale>();
        damagePosition = _npcDictionary[npcController].npcDamage.GetComponent<TweenPosition>();
        damageAlpha = _npcDictionary[npcController].npcDamage.GetComponent<TweenAlpha>();

        healthTween.PlayForward();
        healthTween.ResetToBeginning();
        if (healthTween.enabled == false)
        {
            healthTween.enabled = true;
        }

        _npcDictionary[npcController].npcHPBar.SetActive(false);

        damagePosition.ResetToBeginning();
        damageAlpha.ResetToBeginning();

        _npcDictionary[npcController].sliderEffect._slider.value = 1;
        _npcDictionary[npcController].npcDamage.SetActive(false);
        _npcDictionary[npcController].npcHPBar.SetActive(true);
        _npcDictionary[npcController].npcObj.SetActive(false);
        _npcDictionary[npcController].isPlayReverse = false;
    }


	/// <summary>
	/// Counts one kill of type, then updates achievement and challenge progress for that type.
	/// </summary>
	private void addType(FinishModeType type)
	{
		if (_killedObjectDict.ContainsKey(type)) {
			_killedObjectDict [type] += 1;
		} else {
			_killedObjectDict [type] = 1;
		}

		CheckAchivementAndChallenge (type);
	}

	/// <summary>
	/// Rolls a kill into group totals by enum order. Types above NONE and below CHICKEN count
	/// toward PIG_ALL; types from CHICKEN up to, but not including, NPC count toward GINO_ALL; both
	/// groups also count toward NPC_ALL. Reordering FinishModeType would change this grouping.
	/// </summary>
	private void addSum(FinishModeType type)
	{
		if (type < FinishModeType.CHICKEN && type > FinishModeType.NONE)
		{
			addType (FinishModeType.PIG_ALL);
			addType (FinishModeType.NPC_ALL);
		}
		else if (type < FinishModeType.NPC && type > FinishModeType.NONE)
		{
			addType (FinishModeType.GINO_ALL);
			addType (FinishModeType.NPC_ALL);
		}

	}
	/// <summary>
	/// One kill can therefore add to up to three keys: its own type, its group and NPC_ALL.
	/// </summary>
	public void addKillObjectCount(FinishModeType objectType)
	{
		addType (objectType);
		addSum (objectType);
		updateFinishConditionUI ();
	}

	/// <summary>
	/// count may be negative, and the total is floored at 0. A batch of more than one passes the
	/// special flag to the finish UI.
	/// </summary>
	public void addPickupObjectCount(FinishModeType objectType, int count)
	{
		if (_pickupObjectDict.ContainsKey (objectType)) {
			_pickupObjectDict [objectType] += count;

		} else {
			_pickupObjectDict [objectType] = count;
		}
		if (_pickupObjectDict [objectType] < 0) {
			_pickupObjectDict [objectType] = 0;
		}


		if (count > 1) {
			updateFinishConditionUI (true);
		} else {
			updateFinishConditionUI ();	
		}
			
		CheckAchivementAndChallenge (objectType);
	}

	/// <summary>
	/// For each mission, loads the saved profile, seeds in-run progress from it and picks the
	/// MissionInfo tier from starNum. Values up to 2 are used as they are, and higher values are
	/// reduced by one, so 3 becomes 2.
	/// </summary>
	private void LoadAchievement()
	{
		MissionInfoMgr mMInfoMf = MissionInfoMgr.GetInstance();

		for (int i = 0; i < MissionInfoMgr.GetInstance().Info.Count; i++) {

			_missionProfile [i] = Singleton<MRData>.Instance.UserProfile.GetMissionProfile (i);
            _missionCompleteNum[i] = _missionProfile[i].completeNum;

            if (_missionProfile [i] != null) {
				if (_missionProfile [i].starNum > 2) {
					_missioninfo [i] = mMInfoMf.GetInfoById (i).GetInfoById (_missionProfile [i].starNum - 1);
				} else {
					_missioninfo [i] = mMInfoMf.GetInfoById (i).GetInfoById (_missionProfile [i].starNum);
				}
			}
		}
	}

	private void CheckAchivementAndChallenge(FinishModeType type)
	{
		CheckAchievement (type);
		CheckChallenge (type);
	}

    /// <summary>
    /// A mission counts type only while it is not ALLCOMPLETE, its finish type matches and in-run
    /// progress is below the finish amount. The achievement therefore shows once, on the step that
    /// reaches the amount, such as going from 4 to 5 of 5.
    /// </summary>
    public void CheckAchievement(FinishModeType type)
	{
		for (int i = 0; i < MissionInfoMgr.GetInstance().Info.Count; i++) {
			_missionProfile [i] = Singleton<MRData>.Instance.UserProfile.GetMissionProfile (i);
			if (_missionProfile [i].state != MissionState.ALLCOMPLETE
                && _missionCompleteNum[i] < _missioninfo[i]._finishamount 
				&& _missioninfo [i]._finishtype == type) {

                _missionCompleteNum[i]++;
                if (_missionCompleteNum[i] >= _missioninfo[i]._finishamount)
                {
					_ingameUI.ShowAchievement (string.Format(_missioninfo[i]._discription,_missioninfo[i]._finishamount));
				}
			}
		}
	}

    /// <summary>
    /// Increments every challenge profile whose finish type matches, then lets
    /// ShowChallengeComplete announce the ones that have reached their target.
    /// </summary>
    public void CheckChallenge(FinishModeType type)
    {
        MRChallengeProfile[] profiles = Singleton<MRData>.Instance.UserProfile.ChallengeProfiles;
        for(int i=0;i<profiles.Length;i++)
        {
            ChallengeInfo challengeInfo = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(profiles[i].xmlId);
            if (challengeInfo._finishtype == type)
            {
                profiles[i].completeNum++;
				if (profiles[i].completeNum >= challengeInfo._num)
				{
					ShowChallengeComplete();
				}
            }
        }
    }

    /// <summary>
    /// Announces each challenge at or past its target that has not been shown yet: it marks the
    /// challenge shown, saves the profiles, adds its description and logs the event.
    /// </summary>
    private void ShowChallengeComplete()
    {
        MRChallengeProfile[] profiles = Singleton<MRData>.Instance.UserProfile.ChallengeProfiles;
        for (int i = 0; i < profiles.Length; i++)
        {
            ChallengeInfo challengeInfo = ChallengeInfoMgr.GetInstance().GetChallengeInfoById(profiles[i].xmlId);
            if (profiles[i].completeNum >= challengeInfo._num && profiles[i].hasShow == false)
            {
                profiles[i].hasShow = true;
                Singleton<MRData>.Instance.UserProfile.saveChallengeProfilesTostorage();
                Singleton<MRData>.Instance.UserProfile.ChallengeDiscription.Add(string.Format(challengeInfo._discription, challengeInfo._num));

                profiles[i].LogChallengeEvent("challenge_completed");

                _ingameUI.showChallengeComplete();
            }
        }
    }


    /// <summary>
    /// Adds time, or removes it when the value is negative, in TimeAttack while InRace, and never
    /// leaves less than zero. The finish check then ends the race if the countdown reached zero.
    /// </summary>
    public void addLeftTimeAttack(float time)
    {
        LevelInfo curLevel = _scene.CurrentLevel;
        MRMode mode = curLevel.Mode;

        if (mode == MRMode.TimeAttack && _scene.State == MRRaceState.InRace)
        {
            _leftTimeAttack += time;

            _leftTimeAttack = _leftTimeAttack > 0 ? _leftTimeAttack : 0;
        }

        updateFinishConditionUI();
    }

    /// <summary>
    /// Records one NOHIT mission step when the runner took no hits.
    /// </summary>
    private void checkPerfectRun()
	{     
		if(_mainController.hurtedTime == 0)
		{
            Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum(FinishModeType.NOHIT, 1);

            CheckAchivementAndChallenge(FinishModeType.NOHIT);
		}
	}

    /// <summary>
    /// Only updates achievements and challenges for CLEARHURDLE; SaveHurdleNum stores the count
    /// itself.
    /// </summary>
    public void checkClearHurdleNum()
    {
        if (_mainController.clearHurdleNum > 0)
        {
            CheckAchivementAndChallenge(FinishModeType.CLEARHURDLE);
        }
    }

    public void SaveHurdleNum(int value)
    {
        Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum(FinishModeType.CLEARHURDLE, value);
    }

	/// <summary>
	/// Stores the total stars across all levels as the RECORD_STAR mission value.
	/// </summary>
	public void CheckStarEarn()
	{
		Singleton<MRData>.Instance.UserProfile.SetMissionCompleteNum (FinishModeType.RECORD_STAR, Singleton<MRData>.Instance.UserProfile.GetTotalLevelStars ());
	}

    /// <summary>
    /// Turns each collected supply package into one extra unit of a randomly chosen equipped item,
    /// so 3 packages make three random picks, possibly of the same item. The count is saved and
    /// then zeroed.
    /// </summary>
    public void CheckSupplyPackage()
    {
        int itemIndex = 0;
        MREquippedItemProfile itemProfile = Singleton<MRData>.Instance.UserProfile.EquippedItemProfile;
        
        for (int i=0;i<_supplyPackage;i++)
        {
            // Random.Range with int bounds excludes the upper bound, so every pick is a valid
            // index.
            itemIndex = UnityEngine.Random.Range(0, itemProfile.EquippedItems.Count);
            itemProfile.EquippedItems[itemIndex].Count++;
        }
        Singleton<MRData>.Instance.UserProfile.saveEquippedItemProfileToStorage(itemProfile);
        _supplyPackage = 0;
    }

	/// <summary>
	/// Adds this run's kill and pickup counts to the profile's mission progress; Reset calls it
	/// before clearing them.
	/// </summary>
	public void SaveLoseData()
	{
		foreach (var item in _killedObjectDict) 
		{
			Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum (item.Key, item.Value);
		}

		foreach (var item in _pickupObjectDict) 
		{
			Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum (item.Key, item.Value);
		}	
        checkClearHurdleNum();
	}

	/// <summary>
	/// Saves progress for a won race and returns whether the win counts. StarsEarned must already
	/// be set by CheckStars or CheckGetStars. TutorialCutscene returns false.
	/// </summary>
	public bool SaveWinData()
	{
		LevelInfo curLevel = _scene.CurrentLevel;
		MRMode mode = curLevel.Mode;

        if (mode == MRMode.TutorialCutscene)
        {
            return false;
        }

		FinishModeType finishType = curLevel.FinishParamType;

		if (mode == MRMode.NPC || mode == MRMode.Challenge) {
			foreach (var item in _killedObjectDict) 
			{
				Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum (item.Key, item.Value);
			}
			checkPerfectRun ();
            checkClearHurdleNum();
            return true;
		}
		else if(mode == MRMode.Collect)
		{
			// A pickup of the level's finish type must have been recorded, since the dictionary
			// indexer throws KeyNotFoundException for a missing key.
			Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum (finishType, _pickupObjectDict [finishType]);
            checkClearHurdleNum();
            return true;
		}
		else if(mode == MRMode.TimeAttack)
        {
            // Without time left, TimeAttack falls through to the final return false.
            if (_leftTimeAttack > 0)
            {
                return true;
            }
         }
        else if (mode == MRMode.Boss)
        {
            // Boss levels clear isCurrencyUnlock and save the level profile on every call, win or
            // not.
            MRLevelProfile profile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(curLevel);
            profile.isCurrencyUnlock = false;
            Singleton<MRData>.Instance.UserProfile.saveSingleLevelProfilesToStorage(profile);

            // A Boss win needs fewer hits than attackNum and at least 3 stars.
            if (_mainController.hurtedTime < curLevel.attackNum && StarsEarned>=3)
            {
                
                foreach (var item in _killedObjectDict)
                {
                    Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum(item.Key, item.Value);
                }
                CheckBossLevelComplete(finishType, 1);
                checkPerfectRun();
                checkClearHurdleNum();
                return true;
            }

        }
		else if(mode == MRMode.Special)
		{
			checkClearHurdleNum();
			return true;
		}
        else if (StarsEarned > 0)
        {
            return true;
        }
            return false;
    }

    private void CheckBossLevelComplete(FinishModeType type, int value)
    {
        Singleton<MRData>.Instance.UserProfile.AddMissionCompleteNum(type, value);
        CheckAchivementAndChallenge(type);
    }

    /// <summary>
    /// True only for TimeAttack with time remaining.
    /// </summary>
    public bool CheckExtraModeCondition()
    {
        LevelInfo curLevel = _scene.CurrentLevel;
        MRMode mode = curLevel.Mode;

        if (mode == MRMode.TimeAttack)
        {
            if (_leftTimeAttack > 0)
            {
				return true;
			}
		} 

		return false;
	}

     /// <summary>
     /// Refreshes the finish counter and ends the race when its goal runs out: in Boss when hits
     /// reach _hurtTotalNum, and in TimeAttack when no time is left. isSpecial reaches the HUD only
     /// in Boss mode.
     /// </summary>
     public void updateFinishConditionUI(bool isSpecial = false)
    {
        if (inGameUI == null)
        {
            UIManager uiManager = _scene.SceneGUI.uiManager;           
            inGameUI = uiManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
        }

        LevelInfo curLevel = _scene.CurrentLevel;
        MRMode mode = curLevel.Mode;

        // A zero attackNum keeps the previous total, which is 3 at the start.
        if(curLevel.attackNum != 0)
        {
            _hurtTotalNum = curLevel.attackNum;
        }

        if (mode == MRMode.Boss)
        {
            if (_mainController.hurtedTime < _hurtTotalNum)
            {
                inGameUI.ChangeModeNum(mode, _mainController.hurtedTime, _hurtTotalNum, isSpecial);
            }
            else
            {
                inGameUI.ChangeModeNum(mode, _mainController.hurtedTime, _hurtTotalNum, isSpecial);
                _scene.EndRaceNow();
            }
        }
        else if (mode == MRMode.TimeAttack && _leftTimeAttack <= 0)
        {
            _scene.EndRaceNow();

        }
    }

    /// <summary>
    /// Flies coin coins to the coin label, 0.1 s apart, starting 3 units above the runner; the gold
    /// itself is not added here.
    /// </summary>
    public void GetJackpot(int coin,float duration)
    {
        Vector3 pos = _mainCamera.WorldToScreenPoint(_mainController.transform.position + new Vector3(0, 3, 0));
        pos.x -= Screen.width / 2f;
        pos.y -= Screen.height / 2f;
        pos.x *= _screenRect.x;
        pos.y *= _screenRect.y;
        pos.z = 600;
        StartCoroutine(CreatGoldList(_mainController.transform.position, pos, coin));
    }
}
