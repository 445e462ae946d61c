using System;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;
using UnityEngine;

public class MRUICommonInGame : MRUICommonBase
{
    private MRScene _scene;
    private Camera _camera;
	private string _energyText = "Moving consumes energy, be careful ... ";

    private List<GameObject> _guiHearts = new List<GameObject>();
	private MonsterLevelInfo monsterLevelInfo;
	private StaminaBaseInfo staminaInfo;

// Energy cave
// ---------------------------------------------------
#region
	private GameObject _energyBar;
	private TweenPosition _energyPosTween;
	private MRButtonTween _energyBarTween;
	private bool _isPlayBarTween = false;
	private GameObject _scorepoint;
	private Material _energyMaterialTop;
	private Material _energyMaterialBottom;
	private Material _energyMaterialLight;
	private Material _timeCircle;
	private ParticleSystem _energyGlowParticle;
	private GameObject _energyParticle;
	private GameObject _energyButtonEffect;

	private GameObject _timepoint;
	private GameObject _bosspoint;

	private GameObject _guiHeart1;
	private GameObject _guiHeart2;
	private GameObject _guiHeart3;

	private ParticleSystem _heartBreak1;
	private ParticleSystem _heartBreak2;
	private ParticleSystem _heartBreak3;

	private UILabel _hitLabel;

	private UILabel _hitTotalLabel;

	private UILabel _hitCompleteLabel;

	private UILabel _bossLossLabel;

	public bool _canUpdateEnergyBar = false;

	private TweenScale _hitTween;

	private ParticleSystem[] _hitParticle;

	private ParticleSystem[] _hitParticle1;

	private ParticleSystem[] _hitParticle2;

	private ParticleSystem[] _hitParticle3;

	private UILabel _pickupLabel;

	private UILabel _pickupTotalLabel;

	private UILabel _pickupCompleteLabel;

	private TweenScale _pickupTween;

	private ParticleSystem[] _pickupParticle;

	private ParticleSystem[] _pickupParticle1;

	private ParticleSystem[] _pickupParticle2;

	private ParticleSystem[] _pickupParticle3;

	private ParticleSystem[] _pickupSpecialParticle;

	private UILabel _timeLabel;
	public ParticleSystem[] _timeParticle;

	private UILabel _scoreLabel;
	private UILabel _conditionLabel;

	private GameObject _pausebutton;
	private GameObject _cheatbutton;
	private bool _isCheat;

	private GameObject _tutorialPanel;
	private List<GameObject> _tutorialChildren;

	private GameObject _skillDoubleTap;
	private TweenPosition _skillDoubleTapTween;
#endregion

	private ParticleSystem[] skillParticle;

	private MRRunnerController _mainController;
	private SkillManager _skillMgr;

	private MRShopAbilityProfile CurAbility;

	private MRBossSkillData[] skillDatas;

	/// <summary>
	/// 当前能力
	/// </summary>
	private MRSkillBase _curSkill;

	/// <summary>
	/// 技能按钮周围圈
	/// </summary>
	private MeshRenderer _ringRender;

	/// <summary>
	/// 技能按钮中间球
	/// </summary>
	private MeshRenderer _ballRender;

	/// <summary>
	/// 技能动画部分
	/// </summary>
	private Animation _masterAnimation;

	/// <summary>
	/// 技能例子
	/// </summary>
	private ParticleSystem _masterParticle;

	/// <summary>
	/// 持续时间
	/// </summary>
	private float Duration;

	/// <summary>
	/// 当前持续时间
	/// </summary>
	private float _curDuration;

	/// <summary>
	/// 冷却时间
	/// </summary>
	private float CDTime;

	/// <summary>
	/// 冷却内时间
	/// </summary>
	private float _cdInTime;

	/// <summary>
	/// 是否使用技能
	/// </summary>
	private bool _useSkill;

	/// <summary>
	/// 技能冷却
	/// </summary>
	private float _skillValue;

	/// <summary>
	/// 得分达标后的界面
	/// </summary>
	private GameObject _starScorePanel;

	/// <summary>
	/// 评分要求板
	/// </summary>
	private GameObject _starRequirements;

	/// <summary>
	/// 成就
	/// </summary>
	private GameObject _achievement;

	/// <summary>
	/// 成就评语
	/// </summary>
	private UILabel _achievementLabel;

	/// <summary>
	/// 评分板的动画
	/// </summary>
	private TweenPosition _scorePanelTween;

	/// <summary>
	/// 挑战
	/// </summary>
	private GameObject _challengePanel;
	private TweenPosition _challengeTween;

	/// <summary>
	/// 无限模式的分数栏
	/// </summary>
	private GameObject _scoreEndlessBar;

	/// <summary>
	/// 无限模式
	/// </summary>
	private UILabel _scoreEndlessLabel;

	/// <summary>
	/// 无限模式的分数
	/// </summary>
	private UILabel _scoreEndlessLevelLabel;

	/// <summary>
	/// 分数条
	/// </summary>
	private GameObject _scoreBar;

	/// <summary>
	/// 分数条动画
	/// </summary>
	private TweenScale _scoreBarTween;

	/// <summary>
	/// 分数条
	/// </summary>
	private UISlider _scoreBarSlidder;

	/// <summary>
	/// 获得分数
	/// </summary>
	private UILabel _getScore;

	/// <summary>
	/// 要求分数
	/// </summary>
	private UILabel _requierScore;
	private UILabel _getScoreTest;

	/// <summary>
	/// 星级
	/// </summary>
	private UISprite[] _starSprite;

	private UISprite[] _npcSprite;

	/// <summary>
	/// 星级动画
	/// </summary>
	private ParticleSystem[][] _starParticle;

	/// <summary>
	/// 关卡等级
	/// </summary>
	private GameObject _starLevel;

	/// <summary>
	/// 分数
	/// </summary>
	private int _curScore;

	/// <summary>
	/// 计数
	/// </summary>
	private int _curCount;

	/// <summary>
	/// 角标
	/// </summary>
	private GameObject _coinCounter;
	private TweenScale _scaleLabel;
	private UILabel _coinLabel;
	private ParticleSystem[] _coinParticle;

	/// <summary>
	/// 介绍能量条信息
	/// </summary>
	private GameObject _infoBG;
	private GameObject _infoLabel;
	private UILabel _infoText;

	/// <summary>
	/// 游戏内完成效果
	/// </summary>
	private GameObject _complete;

	private GameObject _failed;

	/// <summary>
	/// 完成的形象
	/// </summary>
	private GameObject[] _completeLabel = new GameObject[6];

	/// <summary>
	/// 完成时的例子
	/// </summary>
	private ParticleSystem[] _completeParticle;

	private ParticleSystem[] _failedParticle;

	/// <summary>
	/// 是否完成
	/// </summary>
	private bool iscomplete;

	/// <summary>
	/// 当前经验
	/// </summary>
	private float curxpProgress;

	/// <summary>
	/// 目标经验
	/// </summary>
	private float targetProgress;

	/// <summary>
	/// 经验条是否动
	/// </summary>
	private bool isupdate;

	private LevelInfo CurLevelInfo;

	/// <summary>
	/// 是否播放完成界面
	/// </summary>
	private bool isPlayCompletePFX;

	private MRCounter mMRCounter;

	/// <summary>
	/// 能级条是否启动
	/// </summary>
	private bool isstart;

	private int lastGet = -1;

	private UILabel _unlockskillLabel;

	private TweenPosition _unlockskillTween;

	private float _showSkillTime;

	private float _lastTime;

	private GameObject _showGetCoin;

	private UILabel _showGetCoinLabel;

	private TweenPosition _showGetCoinTween;

	private MRFadeInOut _fadeInOut;

	public ParticleSystem[] CompleteParticle
	{
		get
		{
			return _completeParticle;
		}
	}

	public GameObject CompleteLabel
	{
		get
		{
			int num = UnityEngine.Random.Range(0, 6);
			for (int i = 0; i < 6; i++)
			{
				_completeLabel[i].SetActive(false);
			}

			_completeLabel[num].SetActive(true);
			return _completeLabel[num];
		}
	}

	public GameObject Complete
	{
		get
		{
			return _complete;
		}
	}

	public GameObject ScoreBar
	{
		get
		{
            if (_scene.CurrentLevel.Mode == MRMode.Special)
            {
                return _scoreEndlessBar;
            }
            else
            {
                return _scoreBar;
            }
		}
	}

	public GameObject StarLevel
	{
		get
		{
			return _starLevel;
		}
	}

	public UILabel ScoreLabel
	{
		get
		{
			return _scoreLabel;
		}
	}

	public UILabel CoinLabel
	{
		get
		{
			return _coinLabel;
		}
	}

	public GameObject ScorePoint
	{
		get
		{
			return _scorepoint;
		}
	}

	public GameObject EnergyBar
	{
		get
		{
			return _energyBar;
		}
	}

	public GameObject Pausebutton
	{
		get
		{
			return _pausebutton;
		}
	}

	public GameObject BossPoint
	{
		get
		{
			return _bosspoint;
		}
	}

	public bool IsComplete
	{
		set
		{
			iscomplete = value;
		}
	}

	public bool IsCheat
	{
		get
		{
			return _isCheat;
		}
	}

	public bool canUpdateEnergyBar
	{
		get
		{
			return _canUpdateEnergyBar;
		}
		set
		{
			_canUpdateEnergyBar = value;
			if (_canUpdateEnergyBar)
				MRHelper.MRShowController(_energyBar);
			else
				MRHelper.MRHideController(_energyBar);
		}
	}

	public override void MRStart ()
	{
		iscomplete = false;
        isstart = false;
		_scene = MRScene.Instance;
		_camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
		CurLevelInfo = _scene.CurrentLevel;
		mMRCounter = _scene.Counter;

        MRMonsterProfile profile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster;
		monsterLevelInfo = profile.GetMonsterLevelInfo;
		staminaInfo = StaminaLevelInfoMgr.Instance.GetStaminaLevelInfo (profile.MonsterID, profile.StaminaLevel);

		// =================================
		_scorepoint = MRHelper.FindInChildren(gameObject, "scoreLabel");
		// --------------------------------------------
		// energy cave
		// --------------------------------------------
		_energyBar = MRHelper.FindInChildren(gameObject, "Gui_EnergyBar");

		_energyPosTween = _energyBar.GetComponent<TweenPosition>();
		_energyPosTween.enabled = false;

		_energyBarTween = _energyBar.GetComponent<MRButtonTween>();
		_isPlayBarTween = false;

		_energyParticle = MRHelper.FindInChildren(_energyBar, "ButtonEffect_Static", true);
		_energyMaterialTop = MRHelper.FindInChildren(_energyBar, "gui_EnergyBarTop").GetComponent<Renderer>().material;
		_energyMaterialBottom = MRHelper.FindInChildren(_energyBar, "gui_EnergyBarBottom").GetComponent<Renderer>().material;
		_energyMaterialLight = MRHelper.FindInChildren(_energyBar, "PFX_EnergyBar_Lightning").GetComponent<Renderer>().material;
		_energyGlowParticle = MRHelper.FindInChildren(_energyBar, "PFX_EnergyBar_Glow").GetComponent<ParticleSystem>();
		_energyButtonEffect = MRHelper.FindInChildren(_energyBar, "ButtonEffect", true);
		// dash boost cave
		_timepoint = MRHelper.FindInChildren(gameObject, "Gui_Timepoint");
		// --------------------------------------------
		// Boss Bar Cave
		// --------------------------------------------
		_bosspoint = MRHelper.FindInChildren(gameObject, "Gui_Bosscount");

        //===========获得分数==============

        _scoreLabel = _scorepoint.GetComponent<UILabel>();
		_starScorePanel = MRHelper.FindInChildren(gameObject.transform.parent.gameObject, "starScorePanel", true);
		_starRequirements = MRHelper.FindInChildren(_starScorePanel, "StarRequirements", true);
		_achievement = MRHelper.FindInChildren(_starScorePanel, "Achievement", true);
		_achievementLabel = MRHelper.FindInChildren(_achievement, "Label_Discription", true).GetComponent<UILabel>();
		_scorePanelTween = _starScorePanel.GetComponentInChildren<TweenPosition>();

		//===========完成挑战任务=============
		_challengePanel = MRHelper.FindInChildren(gameObject.transform.parent.gameObject, "challengeCompletePanel", true);
		_challengeTween = _challengePanel.GetComponentInChildren<TweenPosition>();

		//==========星级评价===============
		_scoreEndlessBar = MRHelper.FindInChildren(gameObject, "Score_BarEndless");
		_scoreEndlessLabel = MRHelper.FindInChildren(_scoreEndlessBar, "Label_Score").GetComponent<UILabel>();
		_scoreEndlessLevelLabel = MRHelper.FindInChildren(_scoreEndlessBar, "Label_Level").GetComponent<UILabel>();
		
		_scoreBar = MRHelper.FindInChildren(gameObject, "Score_Bar");
		_scoreBarTween = _scoreBar.GetComponent<TweenScale>();
		_scoreBarSlidder = _scoreBar.GetComponent<UISlider>();

		_getScore = MRHelper.FindInChildren(_scoreBar, "Label_Score").GetComponent<UILabel>();
		_requierScore = MRHelper.FindInChildren(_scoreBar, "Label_StarRequirement03").GetComponent<UILabel>();
		_getScoreTest = MRHelper.FindInChildren(_scoreBar, "Label_Score_Test").GetComponent<UILabel>();

		_starSprite = new UISprite[3];
		_starSprite[0] = MRHelper.FindInChildren(_scoreBar, "Star1").GetComponent<UISprite>();
		_starSprite[1] = MRHelper.FindInChildren(_scoreBar, "Star2").GetComponent<UISprite>();
		_starSprite[2] = MRHelper.FindInChildren(_scoreBar, "Star3").GetComponent<UISprite>();

		_starParticle = new ParticleSystem[3][];
		_starParticle[0] = _starSprite[0].GetComponentsInChildren<ParticleSystem>();
		_starParticle[1] = _starSprite[1].GetComponentsInChildren<ParticleSystem>();
		_starParticle[2] = _starSprite[2].GetComponentsInChildren<ParticleSystem>();

		_npcSprite = new UISprite[3];
		_npcSprite[0] = MRHelper.FindInChildren(_starScorePanel, "NPC00").GetComponent<UISprite>();
		_npcSprite[1] = MRHelper.FindInChildren(_starScorePanel, "NPC01").GetComponent<UISprite>();
		_npcSprite[2] = MRHelper.FindInChildren(_starScorePanel, "NPC02").GetComponent<UISprite>();

		//========关卡等级========
		_starLevel = MRHelper.FindInChildren(gameObject, "StarLevel");
		//
		//============角标===============
		_coinCounter = MRHelper.FindInChildren(gameObject, "GUI_CoinCounter");
		_scaleLabel = MRHelper.FindInChildren(_coinCounter, "ScaleLabel").GetComponent<TweenScale>();
		_coinLabel = MRHelper.FindInChildren(_scaleLabel.gameObject, "label_CoinCounter").GetComponent<UILabel>();
		_coinLabel.text = 0.ToString();
		_coinParticle = _coinLabel.gameObject.GetComponentsInChildren<ParticleSystem>();
		//
		//================================
		_guiHeart1 = MRHelper.FindInChildren(_bosspoint, "gui_Heart00");
		_guiHeart2 = MRHelper.FindInChildren(_bosspoint, "gui_Heart01");
		_guiHeart3 = MRHelper.FindInChildren(_bosspoint, "gui_Heart02");

		_guiHearts.Add (_guiHeart1);
		_guiHearts.Add (_guiHeart2);
		_guiHearts.Add (_guiHeart3);

		_heartBreak1 = MRHelper.FindInChildren(_bosspoint, "PFX_HeartBreak00").GetComponent<ParticleSystem>();
		_heartBreak2 = MRHelper.FindInChildren(_bosspoint, "PFX_HeartBreak01").GetComponent<ParticleSystem>();
		_heartBreak3 = MRHelper.FindInChildren(_bosspoint, "PFX_HeartBreak02").GetComponent<ParticleSystem>();

		_bossLossLabel = MRHelper.FindInChildren(_bosspoint, "Label_Lose").GetComponent<UILabel>();

		_timeLabel = MRHelper.FindInChildren(_timepoint, "Label_ScoreBonus").GetComponent<UILabel>();
		Vector3 localpos0 = _timeLabel.gameObject.transform.localPosition;
		_timeLabel.gameObject.transform.localPosition = new Vector3 (localpos0.x, localpos0.y, 0f);
		_timeParticle = _timepoint.GetComponentsInChildren<ParticleSystem>();
		_timeCircle = MRHelper.FindInChildren(_timepoint, "gui_TimeCircle").GetComponent<Renderer>().material;
		_conditionLabel = MRHelper.FindInChildren(gameObject, "Label_condition").GetComponent<UILabel>();
		_conditionLabel.gameObject.SetActive(false);

		// --------------------------------------------
		// Start pause dash count cave
		// --------------------------------------------
		_pausebutton = MRHelper.FindInChildren(gameObject, "GUI_ButtonPause");
		//-------------------
		_cheatbutton = Instantiate(_pausebutton,Vector3.zero,Quaternion.identity) as GameObject;
		_cheatbutton.transform.parent = _pausebutton.transform.parent;
		_cheatbutton.transform.localScale = Vector3.one;
		_cheatbutton.transform.localEulerAngles = new Vector3(0f,180f,0f);
		_cheatbutton.GetComponentInChildren<UISprite>().spriteName = "Bar_White";
		_cheatbutton.SetActive(false);

		//教程界面
		_tutorialPanel = MRHelper.FindInChildren(_uiManager.gameObject, "tutorialPanel", false);
		_tutorialChildren = new List<GameObject>();
		for(int i = 0, count = _tutorialPanel.transform.childCount; i < count; i ++)
		{
			_tutorialChildren.Add(_tutorialPanel.transform.GetChild(i).gameObject);
		}
		_skillDoubleTap = MRHelper.FindInChildren(gameObject, "Skill_DoubleTap");
		_skillDoubleTapTween = _skillDoubleTap.GetComponentInChildren<TweenPosition>();

		CurAbility = Singleton<MRData>.Instance.UserProfile.GetCurAbilityProfile();

		_infoBG = MRHelper.FindInChildren (_energyBar, "gui_BG");
		_infoLabel = MRHelper.FindInChildren (_energyBar, "Label_Introduce");

		_complete = MRHelper.FindInChildren(gameObject, "GUI_Complete");
		_failed = MRHelper.FindInChildren(gameObject, "GUI_Failed");

		_unlockskillLabel = MRHelper.FindInChildren (gameObject, "unlockskillLabel").GetComponent<UILabel>();
		_unlockskillTween = _unlockskillLabel.gameObject.GetComponent<TweenPosition>();
		_unlockskillTween.SetOnFinished (new EventDelegate.Callback (RecoverTimescale));
		_unlockskillLabel.transform.localPosition = new Vector3 (- MRUILogo._width, _unlockskillLabel.transform.localPosition.y, _unlockskillLabel.transform.localPosition.z);

		_showGetCoin = MRHelper.FindInChildren (gameObject, "showGetCoin");
		_showGetCoinLabel = MRHelper.FindInChildren (_showGetCoin, "GetCoin").GetComponent<UILabel> ();
		_showGetCoinTween = _showGetCoin.GetComponent<TweenPosition> ();
		MRHelper.MRHideController (_showGetCoin);



		GameObject label = MRHelper.FindInChildren(_complete, "label");
		if(label != null)
			label.SetActive(false);

		for (int i = 0; i < 6; i ++) 
		{
			_completeLabel[i] = MRHelper.FindInChildren(_complete, "label0" + i.ToString(), true);
		}
		_completeParticle = _complete.GetComponentsInChildren<ParticleSystem>();
		_failedParticle = _failed.GetComponentsInChildren<ParticleSystem>();

		//================
		MRHelper.MRHideController(_complete);
		MRHelper.MRHideController(_failed);
		MRHelper.MRHideController(_timepoint);
		MRHelper.MRHideController(_bossLossLabel.gameObject);
		MRHelper.MRHideController(_bosspoint);

		if (_ringRender != null)
			MRHelper.MRHideController(_ringRender.gameObject);
		MRHelper.MRHideController(_pausebutton);
		MRHelper.MRHideController(_scoreBar);
		MRHelper.MRHideController(_energyButtonEffect);
		MRHelper.MRHideController(_coinCounter);
        MRHelper.MRHideController(_scoreEndlessBar);
		if(_energyParticle != null)
			MRHelper.MRHideController(_energyParticle);
		if(_infoBG != null)
			MRHelper.MRHideController(_infoBG);
		if(_infoLabel != null)
			MRHelper.MRHideController(_infoLabel);
		// -----------------
		// 将Gui控件的OnPress对象绑定到回调函数
		//------------------
		UIEventListener.Get(_pausebutton).onPress = OnPauseButtonPress;
		UIEventListener.Get(_cheatbutton).onPress = OnCheatButtonPress;

		MRScene.Instance.RaceEventHandler -= OnRaceStart;
		MRScene.Instance.RaceEventHandler += OnRaceStart;
		MRScene.Instance.RaceEventHandler -= OnRaceEnd;
		MRScene.Instance.RaceEventHandler += OnRaceEnd;

		canUpdateEnergyBar = false;

        base.MRStart();
	}

	/// <summary>
	/// 初始化星级评价栏
	/// </summary>
	public void InitScoreLabelInfo()
	{
        if (mMRCounter == null)
        {
            mMRCounter = _scene.Counter;
        }
	
		//设置分数信息
		UILabel score_1 = MRHelper.FindInChildren(_starScorePanel, "StarScore_1", true).GetComponent<UILabel>();
		UILabel score_2 = MRHelper.FindInChildren(_starScorePanel, "StarScore_2", true).GetComponent<UILabel>();
		UILabel score_3 = MRHelper.FindInChildren(_starScorePanel, "StarScore_3", true).GetComponent<UILabel>();
		
        LevelReward levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(_scene.CurrentLevel.ParentChapter.Id)[_scene.CurrentLevel.Rank].Reward;

		if (_scene.CurrentLevel.Mode == MRMode.Challenge || _scene.CurrentLevel.Mode == MRMode.Fight) {
			score_1.text = Mathf.RoundToInt (mMRCounter.TotalNpcCount * levelReward.conditionRequirement [0]).ToString ();
			score_2.text = Mathf.RoundToInt (mMRCounter.TotalNpcCount * levelReward.conditionRequirement [1]).ToString ();
			score_3.text = Mathf.RoundToInt (mMRCounter.TotalNpcCount * levelReward.conditionRequirement [2]).ToString ();
			_npcSprite[0].spriteName = _scene.CurrentLevel.ParentChapter.MonsterTag;
			_npcSprite[1].spriteName = _scene.CurrentLevel.ParentChapter.MonsterTag;
			_npcSprite[2].spriteName = _scene.CurrentLevel.ParentChapter.MonsterTag;
		} else if (_scene.CurrentLevel.Mode == MRMode.Collect) {
			score_1.text = levelReward.scoreRequirement [0].ToString ();
			score_2.text = levelReward.scoreRequirement [1].ToString ();
			score_3.text = levelReward.scoreRequirement [2].ToString ();
		} else if (_scene.CurrentLevel.Mode == MRMode.Boss) {
			score_1.text = 1.ToString ();
			score_2.text = 2.ToString ();
			score_3.text = 3.ToString ();
		} else if (_scene.CurrentLevel.Mode == MRMode.TimeAttack) {
			score_1.text = levelReward.timeRequirement [0].ToString () + "%";
			score_2.text = levelReward.timeRequirement [1].ToString () + "%";
			score_3.text = levelReward.timeRequirement [2].ToString () + "%";
        }
        else
        {
            MRHelper.FindInChildren(_starScorePanel, "StarScore_1", true).GetComponent<UILabel>().text =
                levelReward.scoreRequirement[0].ToString();
            MRHelper.FindInChildren(_starScorePanel, "StarScore_2", true).GetComponent<UILabel>().text =
                levelReward.scoreRequirement[1].ToString();
            MRHelper.FindInChildren(_starScorePanel, "StarScore_3", true).GetComponent<UILabel>().text =
                levelReward.scoreRequirement[2].ToString();
        }
	}

	public void Reset()
	{
		_bosspoint.SetActive(false);
		MRHelper.MRHideController(_pausebutton);
		_scoreBar.SetActive(false);
		MRHelper.MRHideController(_coinCounter);
        _scoreEndlessBar.SetActive(false);
		MRHelper.MRHideController(_achievement);
		MRHelper.MRShowController(_starRequirements);
		_coinLabel.text = 0.ToString();
		if(_getScore != null)
			_getScore.text = 0.ToString();
		if(_bossLossLabel != null && _bossLossLabel.gameObject.activeSelf)
		{
			_bossLossLabel.gameObject.SetActive(false);
		}
		isPlayCompletePFX = false;
		_isPlayBarTween = false;
		_energyPosTween.value = _energyPosTween.from;
		if(_challengeTween.direction == AnimationOrTween.Direction.Forward)
			_challengeTween.ResetToBeginning();
		_currenBuffs.Clear ();
        ShowDoubleTap(false);
	}

	public override void MRUpdate ()
	{
		RefreshEnergyInfo();
		TimeAttackUpdate();
		SkillBuffUpdate ();
		if (_scene.CurrentLevel.Mode == MRMode.Special) 
		{
			_scoreEndlessLevelLabel.text = _scene.SpecialData.RoundLevel.ToString();
		}

		base.MRUpdate ();

		if (_showSkillTime > 0) {
			if (Time.realtimeSinceStartup - _lastTime < 0.3f) {
				_showSkillTime -= Time.realtimeSinceStartup - _lastTime;
				if (_showSkillTime <= 0) {
					hideUnlockSkill();
				}
			}
			_lastTime = Time.realtimeSinceStartup;
		}
	}

	#region
	public void ShowDoubleTap(bool show = true)
	{
		_skillDoubleTapTween.Play (show);
	}
	#endregion

	/// <summary>
	/// 显示完成挑战的界面
	/// </summary>
	public void showChallengeComplete()
	{
		string[] arrText = Singleton<MRData>.Instance.UserProfile.ChallengeDiscription.ToArray();
		if(arrText.Length == 1)
		{
			MRHelper.FindInChildren(_challengePanel, "discription", false).GetComponent<UILabel>().text = arrText[0];
		}
		else if(arrText.Length == 2)
		{
			GameObject labelObj = MRHelper.FindInChildren(_challengePanel, "discription", false);
			GameObject label1 = (GameObject)Instantiate(labelObj);
			label1.transform.parent = labelObj.transform.parent;
			label1.transform.localPosition = new Vector3(0f, -11f, 0f);

			labelObj.transform.localPosition = new Vector3(0f, 11f, 0f);
			label1.transform.localScale = Vector3.one;

			labelObj.GetComponent<UILabel>().text = arrText[0];
			label1.GetComponent<UILabel>().text = arrText[1];
		}
		else if(arrText.Length == 3)
		{
			GameObject labelObj = MRHelper.FindInChildren(_challengePanel, "discription", false);
			GameObject label1 = (GameObject)Instantiate(labelObj);
			GameObject label2 = (GameObject)Instantiate(labelObj);
			label1.transform.parent = labelObj.transform.parent;
			label2.transform.parent = labelObj.transform.parent;
			
			labelObj.transform.localPosition = new Vector3(0f, -16f, 0f);
			label1.transform.localPosition = new Vector3(0f, 0f, 0f);
			label2.transform.localPosition = new Vector3(0f, 16f, 0f);
			label1.transform.localScale = Vector3.one;
			label2.transform.localScale = Vector3.one;
			
			labelObj.GetComponent<UILabel>().text = arrText[0];
			label1.GetComponent<UILabel>().text = arrText[1];
			label2.GetComponent<UILabel>().text = arrText[2];
		}

		if(arrText.Length > 0)
		{
			_challengeTween.ResetToBeginning();
			_challengeTween.PlayForward();
		}

		MRTimerEvent.SetTimer(_scene, 2f, delegate() {
			_challengeTween.PlayReverse();
		});
	}

	//解锁技能界面
	public void showUnlockskill(MRSkillType type)
	{
		_unlockskillLabel.transform.localPosition = new Vector3 (- MRUILogo._width, _unlockskillLabel.transform.localPosition.y, _unlockskillLabel.transform.localPosition.z);

		_unlockskillTween.from = _unlockskillLabel.transform.localPosition;
		_unlockskillTween.to = new Vector3 (0, _unlockskillLabel.transform.localPosition.y, _unlockskillLabel.transform.localPosition.z);
		_unlockskillTween.delay = 0;
		_unlockskillTween.ResetToBeginning ();
		_unlockskillTween.PlayForward ();

		_unlockskillLabel.text = Singleton<MRLanguage>.Instance.GetText(210) + " - " + AbilityInfoMgr.Instance.GetInfoByType(type).Name;

		unlockTweenDir = true;
	}

	bool unlockTweenDir;

	void hideUnlockSkill()
	{
		_unlockskillTween.from = new Vector3 (0, _unlockskillLabel.transform.localPosition.y, _unlockskillLabel.transform.localPosition.z);
		_unlockskillTween.to = new Vector3 (MRUILogo._width, _unlockskillLabel.transform.localPosition.y, _unlockskillLabel.transform.localPosition.z);
		_unlockskillTween.delay = 1;
		_unlockskillTween.ResetToBeginning ();
		_unlockskillTween.PlayForward ();
		unlockTweenDir = false;
	}
	
	void RecoverTimescale()
	{
		if (unlockTweenDir) {
			hideUnlockSkill();
		}
	}

	public void ResetStaminaOfMonster(MRMonsterProfile monsterProfile)
	{
		staminaInfo = StaminaLevelInfoMgr.Instance.GetStaminaLevelInfo(monsterProfile.MonsterID, monsterProfile.StaminaLevel);
	}

	private void RefreshEnergyInfo()
	{
		if (_energyMaterialTop == null)
			return;

		if(!canUpdateEnergyBar)
			return;

		float currEnergy = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentstamina;
		float progress = currEnergy * 1.0f / (
                    staminaInfo.Stamina
                    * (_scene.CurrentLevel.Mode != MRMode.Special ? 1f : _scene.SpecialData.MonsterData.SpeedIncrement)
                );

		if (curxpProgress != progress)
		{
			if(isupdate)
				return;

			targetProgress = progress;
			isupdate = true;
			OnUpdateEnergy(targetProgress);
		}
	}

	private void OnUpdateEnergy(float value)
	{
		curxpProgress = value;
        if (mMRCounter == null)
        {
            mMRCounter = _scene.Counter;
        }
        mMRCounter.CurxpProgress = curxpProgress;

		if (curxpProgress == targetProgress)
		{
			isupdate = false;
		}

		value = Mathf.Clamp(value, 0.0f, 1.0f);
		_energyMaterialTop.SetFloat("_EnergyLevel", value);
		_energyMaterialBottom.SetFloat("_EnergyLevel", value);
		_energyMaterialLight.SetFloat("_EnergyLevel", value);

		if(_scene.State == MRRaceState.InRace || _scene.State == MRRaceState.Starting)
		{
			if(value < 0.99f && !_isPlayBarTween && _mainController.IsEnergyDash)
			{
				_isPlayBarTween = true;
				_energyPosTween.PlayForward();
			}
			else if(value >= 0.99f && _isPlayBarTween && !_mainController.IsEnergyDash)
			{
				_isPlayBarTween = false;
				_energyPosTween.PlayReverse();
			}
			if(value < 0.372f)
			{
				if(!_energyGlowParticle.isPlaying)
				{
					_energyGlowParticle.Play();
				}
			}
			else
			{
				_energyGlowParticle.Stop();
			}
		}
	}

	public void UpdateCoinInfo(int gold)
	{
		_scaleLabel.ResetToBeginning();
		_scaleLabel.PlayForward();
		iTween.ValueTo(gameObject, iTween.Hash("from", int.Parse(_coinLabel.text), "to", gold, "time", 0.1f, "onupdate", "UpdateCoinLabel"));
	}

	private void UpdateCoinLabel(int value)
	{
		_coinLabel.text = value.ToString();
	}

	public void CheckShowStartPause()
	{
		if(Global.selectedLevel.Mode != MRMode.TutorialCutscene && Global.selectedLevel.Mode != MRMode.Boss)
			MRHelper.MRShowController(_pausebutton);
	}

	/// <summary>
	/// 改变菜单界面
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void ChangModeIcon(MRMode mode)
	{
        LevelReward levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(_scene.CurrentLevel.ParentChapter.Id)[
                                        _scene.CurrentLevel.Rank
                                    ].Reward;
		switch(mode)
		{
		case MRMode.Fight:
			if(CurLevelInfo.RaceType != MRGamePlayType.Tutorial ||
				(CurLevelInfo.RaceType == MRGamePlayType.Tutorial && CurLevelInfo.Rank == 2))
			{
				MRHelper.MRShowController(_scoreBar);
			}
			MRHelper.MRHideController(_timepoint);
			_conditionLabel.text = string.Format(Global.StarCondition, levelReward.scoreRequirement[0], levelReward.scoreRequirement[1], levelReward.scoreRequirement[2]);
			MRHelper.MRHideController(_bosspoint);
			MRHelper.MRShowController(_coinCounter);
            MRHelper.MRHideController(_scoreEndlessBar);
			break;
		case MRMode.Collect:
			MRHelper.MRHideController(_timepoint);
			_conditionLabel.text = string.Format(Global.StarCondition, levelReward.scoreRequirement[0], levelReward.scoreRequirement[1], levelReward.scoreRequirement[2]);
			MRHelper.MRHideController(_bosspoint);
			MRHelper.MRShowController(_scoreBar);
			MRHelper.MRHideController(_coinCounter);
            MRHelper.MRHideController(_scoreEndlessBar);
			break;
		case MRMode.Boss:
			MRHelper.MRHideController(_timepoint);
			_conditionLabel.text = Global.BossCondition;
			MRHelper.MRShowController(_bosspoint);
			MRHelper.MRHideController(_bossLossLabel.gameObject);
			MRHelper.MRShowController(_pausebutton);
			MRHelper.MRHideController(_coinCounter);
			break;
		case MRMode.TutorialCutscene:
			MRHelper.MRHideController(_timepoint);
			MRHelper.MRHideController(_bosspoint);
			MRHelper.MRHideController(_pausebutton);
			MRHelper.MRHideController(_scoreBar);
			MRHelper.MRHideController(_coinCounter);
            MRHelper.MRHideController(_scoreEndlessBar);
			_conditionLabel.text = string.Empty;
			break;
		case MRMode.TimeAttack:
			MRHelper.MRShowController(_timepoint);
			MRHelper.MRHideController(_bosspoint);
			_conditionLabel.text = Global.TimeAttackCondition;
			MRHelper.MRHideController(_scoreBar);
            MRHelper.MRHideController(_scoreEndlessBar);
			break;
		case MRMode.Challenge:
			MRHelper.MRHideController(_timepoint);
			_conditionLabel.text = string.Format(Global.StarCondition, levelReward.scoreRequirement[0], levelReward.scoreRequirement[1], levelReward.scoreRequirement[2]);
			MRHelper.MRHideController(_bosspoint);
			MRHelper.MRShowController(_coinCounter);
            MRHelper.MRHideController(_scoreEndlessBar);
			MRHelper.MRShowController(_scoreBar);
			break;
		case MRMode.Special:
			MRHelper.MRHideController(_timepoint);
			MRHelper.MRHideController(_bosspoint);
			MRHelper.MRShowController(_pausebutton);
			MRHelper.MRHideController(_scoreBar);
			MRHelper.MRShowController(_coinCounter);
			MRHelper.MRHideController(_starScorePanel);
            MRHelper.MRShowController(_scoreEndlessBar);
			_conditionLabel.text = string.Empty;
			break;
		}
	}

	public void OnRaceStart (object sender, MREventArgs evt)
	{
		MRRaceStateEventArgs args = (MRRaceStateEventArgs)evt;

		if(Global.selectedLevel.Mode != MRMode.TutorialCutscene && Global.selectedLevel.Mode != MRMode.Boss 
			&& args.currentState == MRRaceState.InRace)
			MRHelper.MRShowController(_pausebutton);

		if (Global.selectedLevel.RaceType == MRGamePlayType.Tutorial)
		{
			if((Global.selectedLevel.Rank == 2 && !Singleton<MRData>.Instance.UserProfile.TutorialProfile.completeSkillTutorial) 
				|| Global.selectedLevel.Rank == 1)
			{
				MRHelper.MRHideController(_pausebutton);
			}
		}

		if (args.currentState == MRRaceState.Starting 
			&& CurLevelInfo.RaceType != MRGamePlayType.Tutorial && Global.selectedLevel.Mode != MRMode.Boss)
		{
			_scorePanelTween.PlayForward();
		}

		if(args.currentState == MRRaceState.Starting || args.currentState == MRRaceState.InRace)
		{
			_energyGlowParticle.Stop();
			_isPlayBarTween = false;
			_isCheat = false;
		}


		if (args.currentState == MRRaceState.InRace)
		{
			ChangModeIcon(Global.selectedLevel.Mode);

			isstart = true;
			_conditionLabel.text = string.Empty;
			if(CurLevelInfo.RaceType != MRGamePlayType.Tutorial && Global.selectedLevel.Mode != MRMode.Boss)
				_scorePanelTween.PlayReverse();


			if (_scene.CurrentLevel.RaceType == MRGamePlayType.BossBattle)
			{
				MRHelper.MRShowController(_bosspoint.gameObject);
			}
		}

		//技能能量条的动画表现
		_mainController = _scene.GetMainRunnerController();
		_skillMgr = _mainController.skillMgr;
		skillDatas = _skillMgr.skillDatas;

		if (CurAbility != null)
		{
			switch(CurAbility.Info.AbilityType)
			{
			case MRSkillType.CoinCatcher:
				_curSkill = _mainController.GetComponent<MRSkillCoinCatcher>();
				break;
			case MRSkillType.AttackBehind:
				_curSkill = _mainController.GetComponent<MRSkillAttackBehind>();
				break;
			case MRSkillType.MagicBean:
				_curSkill = _mainController.GetComponent<MRSkillMagicBean>();
				break;
			case MRSkillType.ThrowBomb:
				_curSkill = _mainController.GetComponent<MRSkillThrowBomb>();
				break;
			case MRSkillType.MagicShield:
				_curSkill = _mainController.GetComponent<MRSkillMagicShield>();
				break;
			case MRSkillType.BladeStorm:
				_curSkill = _mainController.GetComponent<MRSkillBladeStorm>();
				break;
			case MRSkillType.Dash:
				_curSkill = _mainController.GetComponent<MRSkillDash>();
				break;
			case MRSkillType.Tsunami:
				_curSkill = _mainController.GetComponent<MRSkillTsunami>();
				break;
			case MRSkillType.Giant:
				_curSkill = _mainController.GetComponent<MRSkillGiant>();
				break;
			}

			Duration = _curSkill.Duration;
			CDTime = _curSkill.CDTime;
			if (_ballRender != null)
				_ballRender.material.SetFloat("_TextureTime", _skillValue);
			if (_masterAnimation != null)
				_masterAnimation.GetComponent<Animation>()["RingGlow"].speed = 4/ CDTime;
		}

		_cheatbutton.transform.localPosition = new Vector3(489f, -250f, 2.4f);

	}

	public void OnRaceEnd(object sender , MREventArgs evt)
	{
		MRRaceStateEventArgs args = (MRRaceStateEventArgs)evt;
		if(args.currentState == MRRaceState.Ending 
			|| args.currentState == MRRaceState.Ended)
		{
			if(_pausebutton.activeSelf)
			{
				MRHelper.MRHideController(_pausebutton);
				pressReset();
			}
		}
	}

	/// <summary>
	/// 改变顺序 @get 获得数 total总数
	/// </summary>
	/// <param name="mode">关卡类型.</param>
	/// <param name="get">Get.</param>
	/// <param name="total">Total.</param>
	/// <param name="isspecial">If set to <c>true</c> isspecial.</param>
	public void ChangeModeNum(MRMode mode, int get, int total, bool isspecial = false)
	{
		if(lastGet == get)
			return;
		switch(mode)
		{
		case MRMode.Fight:
			break;
		case MRMode.Collect:
			break;
		case MRMode.TimeAttack:
			break;
		case MRMode.Boss:
			setBossAttack(get, total, isspecial);
			break;
		case MRMode.Special:
			break;
		case MRMode.Challenge:
			break;
		}

		lastGet = get;
	}

	private void OnPauseButtonPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{
            _uiManager.openPopUI(MRUIType.UIPause, 0f, true);

            if (_scene.State > MRRaceState.Starting)
            {
                MRScene.Instance.Counter.OnScreenDisplay.SetActive(false);
                _scene.PauseGame();
            }

            if (_scene.State == MRRaceState.Starting)
            {
                _scene.PrepareGame.SetCover(true);
            }
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
		}
	}

	private void OnCheatButtonPress(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed) && _scene.State == MRRaceState.InRace)
		{
			if(_mainController.Runner.SpeedAffector == 1.0f)
			{
				_mainController.Runner.SpeedAffector = 10.0f;
				_isCheat = true;
			}
			else if(_mainController.Runner.SpeedAffector == 10.0f)
			{
				_mainController.Runner.SpeedAffector = 1.0f;
				_isCheat = false;
			}
		}
	}

	private void OnSkillButtonClickEffect()
	{
		foreach (ParticleSystem item in skillParticle) 
		{
			item.Play();
		}
		_masterAnimation.Stop();
		_masterAnimation.Play("RingGlow");
		_masterAnimation.GetComponent<Animation>()["RingGlow"].speed = 0;
	}

	private void OnSkillCDEffect()
	{
		_cdInTime = CDTime - _curSkill._cdInTime;
		_curDuration = _curSkill.curduration;

		_ballRender.material.SetFloat("_TextureTime", _curDuration / Duration);

		if (!_ringRender.gameObject.activeSelf && _cdInTime > 0)
		{
			MRHelper.MRShowController(_ringRender.gameObject);
		}
		else if(_ringRender.gameObject.activeSelf && _cdInTime <= 0)
		{
			MRHelper.MRHideController(_ringRender.gameObject);
		}
		_ringRender.material.SetFloat("_TextureTime", _cdInTime / CDTime);

		if (!_masterAnimation.isPlaying && _curDuration <= 0)
		{
			_masterAnimation.GetComponent<Animation>()["RingGlow"].speed = 4 / CDTime;
			_masterAnimation.Stop();
			_masterAnimation.Play("RingGlow");
		}

		_masterAnimation.GetComponent<Animation>()["RingGlow"].time = 4 * (_cdInTime / CDTime);

		if (_curSkill.isSkillFinished && CurAbility.count > 0)
		{
			_skillValue = 0;
			_useSkill = false;
			_masterAnimation.Stop();
			_masterParticle.Stop();
		}
	}

	private void OnSkillCD()
	{
		if (_useSkill)
		{
			OnSkillCDEffect();
		}
		else 
		{
			if (_skillValue <= 1)
			{
				_skillValue += Time.deltaTime;
			}

			_ballRender.material.SetFloat("_TextureTime",_skillValue);
		}
	}

	#region 
	/**
	 * Scene UI
	 */
	private void SetPickupPoint(int get, int total, bool isspecial)
	{
		_pickupLabel.text = get.ToString();
		_pickupTotalLabel.text = total.ToString();
		if(get >= total)
		{
			MRHelper.MRShowController(_pickupCompleteLabel.gameObject);
		}
		else
		{
			MRHelper.MRHideController(_pickupCompleteLabel.gameObject);
		}
		_pickupTween.ResetToBeginning();
		_pickupTween.PlayForward();
		if(get < total)
		{
			_pickupParticle = _pickupParticle1;
		}
		else if(get == total)
		{
			_pickupParticle = _pickupParticle2;
		}
		else
		{
			_pickupParticle = _pickupParticle3;
		}
		
		if(isspecial)
		{
			foreach(ParticleSystem item in _pickupSpecialParticle)
			{
				item.Play();
			}
		}
		else
		{
			foreach(ParticleSystem item in _pickupParticle)
			{
				item.Play();
			}
		}
	}

	private void SetHitPoint(int get, int total, bool isspecial)
	{
		_hitLabel.text = get.ToString();
		_hitTotalLabel.text = total.ToString();
		if(get >= total)
		{
			MRHelper.MRShowController(_hitCompleteLabel.gameObject);
		}
		else
		{
			MRHelper.MRHideController(_hitCompleteLabel.gameObject);
		}
		_hitTween.ResetToBeginning();
		_hitTween.PlayForward();
		if(get == 0)
			return;
		if(get < total)
		{
			_hitParticle = _hitParticle1;
		}
		else if(get == total)
		{
			_hitParticle = _hitParticle2;
		}
		else
		{
			_hitParticle = _hitParticle3;
		}
		foreach(ParticleSystem item in _hitParticle)
		{
			item.Play();
		}
	}

	private void SetTimeAttack(string text, bool isspecial)
	{
	}

	private void setBossAttack(int get, int total, bool isspecial)
	{
		if(get == 1)
		{
			_guiHeart1.GetComponent<ParticleSystem>().Stop();
			MRHelper.MRHideController(_guiHeart1);
			_heartBreak1.Play();

		}
		else if(get == 2)
		{
			_guiHeart2.GetComponent<ParticleSystem>().Stop();
			MRHelper.MRHideController(_guiHeart2);
			_heartBreak2.Play();

		}
		else if(get == 3)
		{
			_guiHeart3.GetComponent<ParticleSystem>().Stop();
			
			MRHelper.MRHideController(_guiHeart3);
			_heartBreak3.Play();
			
			MRHelper.MRShowController(_bossLossLabel.gameObject);
		}
		else
		{
			_guiHeart1.GetComponent<ParticleSystem>().Play();
			MRHelper.MRShowController(_guiHeart1);
			_guiHeart2.GetComponent<ParticleSystem>().Play();
			MRHelper.MRShowController(_guiHeart2);
			_guiHeart3.GetComponent<ParticleSystem>().Play();
			MRHelper.MRShowController(_guiHeart3);
			
			MRHelper.MRHideController(_bossLossLabel.gameObject);
		}
	}

	public void AddBossAttack(int count = 1)
	{
		for (int i = _guiHearts.Count - 1; i >= 0; i--) 
		{
			if(!_guiHearts[i].activeSelf)
			{
				_guiHearts[i].GetComponent<ParticleSystem>().Play();
				MRHelper.MRShowController(_guiHearts[i]);
				count -= 1;
			}
			if(count <= 0)
			{
				break;
			}
		}
	}

	#endregion
	
	private void UpdateSlider(float value)
	{
		_scoreBarSlidder.value = value;
	}

	private void UpdateScore(float value)
	{
		_curScore = (int)value;
		if(mMRCounter != null && _curScore != mMRCounter.Score)
		{
			_getScore.text = ((_curScore / 10) * 10).ToString();
		}
		else
		{
			_getScore.text = value.ToString();
		}
	}

	public void ChangeScoreTest(float score)
	{
		_getScoreTest.text = score.ToString();
	}
	public void ChangeScore(float getscore, float requirescore, int starNum, float beginScore)
	{
		float slidervalue = 0;

		if(_scene.CurrentLevel.Mode == MRMode.Special)
		{
			_scoreEndlessLabel.text = getscore.ToString();
			return;
		}

		_requierScore.text = requirescore.ToString();
		//if reach 3 stars
		if (starNum == 3) 
        {
			slidervalue = 1;
			_requierScore.text = Singleton<MRLanguage>.Instance.GetText(373);
		} 
        else if (starNum > 0)
        {
			slidervalue = (getscore - beginScore) / (requirescore - beginScore);
		} 
        else 
        {
			slidervalue = (getscore - beginScore) / (requirescore - beginScore);
		}

		iTween.ValueTo(gameObject,
			iTween.Hash("from", _curScore, "to", (int)getscore, "time", 0.15f, "onupdate", "UpdateScore"));
		iTween.ValueTo(gameObject,
			iTween.Hash("from", _scoreBarSlidder.value, "to", slidervalue, "time", 0.15f, "onupdate", "UpdateSlider"));
		_scoreBarTween.ResetToBeginning();
		_scoreBarTween.PlayForward();

		for(int i = 0; i < 3; i ++)
		{
			if(i < starNum)
			{
				if(_starSprite[i].spriteName != "StarGold_Small_Game")
				{
					foreach(ParticleSystem item in _starParticle[i])
					{
						item.Play();
					}
					_starSprite[i].spriteName = "StarGold_Small_Game";
				}
			}
			else
			{
				if(_starSprite[i].spriteName != "Star_Grey_WinPanel")
				{
					foreach(ParticleSystem item in _starParticle[i])
					{
						item.Stop();
					}
					_starSprite[i].spriteName = "Star_Grey_WinPanel";
				}
			}
		}

        LevelReward levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(CurLevelInfo.ParentChapter.Id)[
                                      CurLevelInfo.Rank
                                  ].Reward;

		if(!isPlayCompletePFX 
			&& getscore >= levelReward.scoreRequirement[0]
			&& _scene.CurrentLevel.Mode != MRMode.TutorialCutscene )
		{
			isPlayCompletePFX = true;
			if(gameObject.activeSelf 
				&& _scene.CurrentLevel.Rank != 1 
				&& _scene.CurrentLevel.ParentChapter.Id != 1)
			{
				StartCoroutine(OnComplete());
			}
		}
	}

	private void UpdateCount(float value)
	{
		_curCount = (int)value;
		if(mMRCounter != null && _curCount != mMRCounter.NpcCount)
		{
			_getScore.text = _curCount.ToString();
		}
		else
		{
			_getScore.text = value.ToString();
		}
	}

	public void ChangeNpcCount(float npcCount, float requireCount, int starNum, float beginCount)
	{
		float slidervalue = 0;
		_requierScore.text = requireCount.ToString();
		//if reach 3 stars
		if (starNum == 3) {
			slidervalue = 1.0f;
			_requierScore.text = Singleton<MRLanguage>.Instance.GetText(373);
		} else if (starNum > 0) {
			slidervalue = (npcCount - beginCount) / (requireCount - beginCount);
		} else {
			slidervalue = (npcCount - beginCount) / (requireCount - beginCount);
		}
		iTween.ValueTo(gameObject,
			iTween.Hash("from", _curCount, "to", (int)npcCount, "time", 0.15f, "onupdate", "UpdateCount"));

		iTween.ValueTo(gameObject,
			iTween.Hash("from", _scoreBarSlidder.value, "to", slidervalue, "time", 0.15f, "onupdate", "UpdateSlider"));
		_scoreBarTween.ResetToBeginning();
		_scoreBarTween.PlayForward();
		
		for(int i = 0; i < 3; i ++)
		{
			if(i < starNum)
			{
				if(_starSprite[i].spriteName != "StarGold_Small_Game")
				{
					foreach(ParticleSystem item in _starParticle[i])
					{
						item.Play();
					}
					_starSprite[i].spriteName = "StarGold_Small_Game";
				}
			}
			else
			{
				if(_starSprite[i].spriteName != "Star_Grey_WinPanel")
				{
					foreach(ParticleSystem item in _starParticle[i])
					{
						item.Stop();
					}
					_starSprite[i].spriteName = "Star_Grey_WinPanel";
				}
			}
		}
		
        LevelReward levelReward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(CurLevelInfo.ParentChapter.Id)[
                                        CurLevelInfo.Rank
                                    ].Reward;
		if(!isPlayCompletePFX 
			&& npcCount >= Mathf.RoundToInt(_scene.Counter.TotalNpcCount * levelReward.conditionRequirement[2])
			&& _scene.CurrentLevel.Mode != MRMode.TutorialCutscene)
		{
			isPlayCompletePFX = true;
            if (gameObject.activeSelf
				&& _scene.CurrentLevel.Rank != 1 
				&& _scene.CurrentLevel.ParentChapter.Id != 1)
			{
				StartCoroutine(OnComplete());
			}
		}
	}

	public void ShowAchievement(string text)
	{
		MRHelper.MRHideController(_starRequirements);
		MRHelper.MRShowController(_achievement);
		_achievementLabel.text = text;
		_scorePanelTween.PlayForward();
		MRAudioManager.Instance.playSound(SoundType.Sound_Level_Victory, MRScene.Instance.MainCamera.gameObject);
		MRTimerEvent.SetTimer (_uiManager, 2f, delegate() {
			_scorePanelTween.PlayReverse();
		});
	}

	private void TimeAttackUpdate()
	{
		if(CurLevelInfo.Mode == MRMode.TimeAttack)
		{
            if (mMRCounter == null)
            {
                mMRCounter = _scene.Counter;
            }
            float fleft = Mathf.Clamp(mMRCounter.LeftTimeAttack / CurLevelInfo.FinishParamAmount, 0f, 1f);
            _timeCircle.SetFloat("_TimeValue", fleft);
            if (mMRCounter.LeftTimeAttack > 0)
            {
                _timeLabel.text = ((int)mMRCounter.LeftTimeAttack).ToString();
            }
            else
            {
                _timeLabel.text = 0.ToString();
            }
		}
	}

	public void CalculateTime()
	{
		iTween.ValueTo(gameObject,
		               iTween.Hash("from", mMRCounter.LeftTimeAttack, "to", 0, "time", 0.5f, "onupdate", "updateTimeLabel"));
		iTween.ValueTo(gameObject,
		               iTween.Hash("from", mMRCounter.Score, "to", mMRCounter.Score + mMRCounter.LeftTimeAttack,
		            "time", 0.5f, "onupdate", "updateScoreLabel"));
	}

	private void updateTimeLabel(int value)
	{
	}

	private void updateScoreLabel(int value)
	{
		mMRCounter.Score = value;
	}

	private IEnumerator OnComplete()
	{
		if (_scene.CurrentLevel.RaceType == MRGamePlayType.BossBattle)
		{
			yield break;	
		}
		else
		{
			if(!iscomplete)
			{
				MRHelper.MRShowController(_complete);
				GameObject obj = CompleteLabel;
				UITweener tween = obj.GetComponent<UITweener>();
				tween.ResetToBeginning();
				tween.Play(true);

				foreach(ParticleSystem item in _completeParticle)
				{
					item.Play();
				}

				iscomplete = true;
				obj.GetComponent<TweenScale>().PlayForward();

				yield return new WaitForSeconds(2f);
				MRHelper.MRHideController(_complete);
			}
		}
	}

	public IEnumerator OnFailed()
	{
		if(!iscomplete)
		{
			MRHelper.MRShowController(_failed);
			foreach(ParticleSystem item in _failedParticle)
			{
				item.Play();
			}
			iscomplete = true;
			yield return new WaitForSeconds(1f);
			MRHelper.MRHideController(_failed);
		}
	}

	//吸金币动画
	public void ShowGetCoin(int coin, float duration, Vector3 pos)
	{
		MRHelper.MRShowController (_showGetCoin);
		_showGetCoinTween.from = pos;
		_showGetCoinTween.to = new Vector3 (pos.x, pos.y + 60f, pos.z);
			_showGetCoinTween.ResetToBeginning ();
			_showGetCoinTween.PlayForward ();
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", coin, "time", duration, "onupdate", "updateCoin", "oncomplete", "hideCoin"));
	}

	private void updateCoin(int value)
	{
		_showGetCoinLabel.text = value.ToString();
	}
	private void hideCoin()
	{
        MRTimerEvent.SetTimer(this, 0.5f, delegate() {
			MRHelper.MRHideController (_showGetCoin);
		});
	}
    #region 换能力
    public class SkillBuff
    {
        public SkillBuff PreBuff;
        public SkillBuff NextBuff;
        public BuffInfo Info;
        public MRSkillBase Skill;

        public GameObject Parent;
        public MRUICommonInGame Mono;
        public GameObject Obj;

        public ParticleSystem[] LoopParticles;
        public ParticleSystem[] OnParticles;
        public ParticleSystem[] OffParticles;
        public UILabel TimeLabel;
        public UILabel CountLabel;

        public bool On = false;

        public Vector3 Position = Vector3.zero;
        public Vector3 PrePosition = Vector3.zero;
        private List<Vector3> TargetPosition = new List<Vector3> ();

        private string path = "UI/UIActiveSkill/";
        private float deltaDistance = 59.5f;

        public void Init(MRUICommonInGame mono, GameObject parent, Vector3[] pos, BuffInfo pInfo, MRRunnerController controller)
        {
            Mono = mono;
            Parent = parent;

            for (int i = 0; i < pos.Length; i++)
            {
                if (!TargetPosition.Contains (pos [i])) {
                    TargetPosition.Add (pos [i]);
                }
            }
            Info = pInfo;
            Skill = controller.skillMgr.GetSkillBytype (Info.SkillType);

            GameObject obj = Singleton<CALVINEX.MRAssetManager>.Instance.Load(Info.Prefab) as GameObject;
            Obj = (GameObject)MonoBehaviour.Instantiate(obj);

            LoopParticles = MRHelper.FindInChildren (Obj, "PFX_Loop").GetComponentsInChildren<ParticleSystem> ();
            OnParticles = MRHelper.FindInChildren (Obj, "PFX_On").GetComponentsInChildren<ParticleSystem> ();
            OffParticles = MRHelper.FindInChildren (Obj, "PFX_Off").GetComponentsInChildren<ParticleSystem> ();

            if (MRHelper.FindInChildren (Obj, "Label_TimeRemaining") != null) {
                TimeLabel = MRHelper.FindInChildren (Obj, "Label_TimeRemaining").GetComponent<UILabel> ();
            }
            if (MRHelper.FindInChildren (Obj, "Label_TimeRemaining") != null) {
                CountLabel = MRHelper.FindInChildren (Obj, "Label_TimeRemaining").GetComponent<UILabel> ();
            }

            Obj.transform.SetParent (parent.transform, false);

            ResetBuff ();
        }

        public void StartBuff(int posIndex)
        {
            if (!Obj.activeSelf) {
                Obj.SetActive (true);
            }
            SetPosition (posIndex);
            foreach (ParticleSystem item in OnParticles) {
                item.Play ();
            }
            foreach (ParticleSystem item in LoopParticles) {
                item.Play ();
            }
            foreach (ParticleSystem item in OffParticles) {
                item.Stop ();
            }
        }
        public void StopBuff()
        {
            foreach (ParticleSystem item in OnParticles) {
                item.Stop ();
            }
            foreach (ParticleSystem item in LoopParticles) {
                item.Stop ();
            }
            foreach (ParticleSystem item in OffParticles) {
                item.Play ();
            }
        }

        public IEnumerator IStopBuff()
        {
            yield return new WaitForSeconds (0.5f);
            if (Obj.activeSelf) {
                Obj.SetActive (false);    
            }
            if (NextBuff != null) {
                NextBuff.MovePosition ();
                NextBuff = null;
            }
            SetPosition (-1);
        }
        public void ResetBuff()
        {
            foreach (ParticleSystem item in OnParticles) {
                item.Stop ();
            }
            foreach (ParticleSystem item in LoopParticles) {
                item.Stop ();
            }
            foreach (ParticleSystem item in OffParticles) {
                item.Stop ();
            }
            SetPosition (-1);
            if (Obj.activeSelf) {
                Obj.SetActive (false);
            }
            On = false;
            PreBuff = null;
            NextBuff = null;
        }

        public void SetPosition(int posIndex)
        {
            if (posIndex == -1) {
                Position = Vector3.zero;
            } else if (posIndex < TargetPosition.Count) {
                Position = TargetPosition [posIndex];
            } else {
                Position = TargetPosition [TargetPosition.Count - 1] + Vector3.up * deltaDistance * (posIndex - TargetPosition.Count + 1);
            }
            Obj.transform.localPosition = Position;
        }

        public void MovePosition()
        {
            if (PrePosition != Vector3.zero) {
                if (NextBuff != null) {
                    NextBuff.PrePosition = Position;
                    NextBuff.MovePosition ();
                }
                Position = PrePosition;
            }
            Obj.transform.localPosition = Position;
        }

        public void SetBuff(SkillBuff pre, SkillBuff next, int posIndex)
        {
            if (NextBuff != null) {
                NextBuff.SetBuff (NextBuff, next, posIndex + 1);
            } else {
                NextBuff = next;
                next.PreBuff = pre;
                next.NextBuff = null;
                next.StartBuff (posIndex);
                next.On = true;
            }
        }

        public void RemoveBuff()
        {
            if (PreBuff != null) {
                PreBuff.NextBuff = NextBuff;
            }
            if (NextBuff != null) {
                NextBuff.PrePosition = Position;
                NextBuff.PreBuff = PreBuff;
            }
            PreBuff = null;
            On = false;
            StopBuff ();
            Mono.StartCoroutine (IStopBuff ());
            Mono.RemoveSkillBuff (this);
        }

        public void Update()
        {
            if (On) {
                if (Skill.IsSkillEffectOn ()) {
                    if (TimeLabel != null && Skill.curduration != 0) {
                        TimeLabel.text = ((int)Skill.curduration).ToString();
                    }
                    if (CountLabel != null && Skill.UsageCount != 0) {
                        CountLabel.text = Skill.UsageCount.ToString();
                    }
                } else {
                    RemoveBuff ();
                }
            }
        }
    }

    [HideInInspector]
    public List<Vector3> _buffTransformList = new List<Vector3>();
    List<SkillBuff> _skillBuffs = new List<SkillBuff>();
    List<SkillBuff> _currenBuffs = new List<SkillBuff>();

    GameObject _activeSkillPanel;

    public void InitSkillBuff()
    {
        _activeSkillPanel = MRHelper.FindInChildren(_uiManager.gameObject, "ActiveSkillPanel");

        int i = 0;
        while (true) {
            GameObject obj = MRHelper.FindInChildren (_activeSkillPanel, "Skill0" + i.ToString (), true);
            if (obj == null) {
                break;    
            } else {
                if (!_buffTransformList.Contains (obj.transform.localPosition)) {
                    _buffTransformList.Add (obj.transform.localPosition);
                }
            }
            i++;
        }

        #region 初始化缓存池
        if (_skillBuffs.Count == 0) {
            SkillBuff buff = new SkillBuff ();
            _skillBuffs.Add (buff);
        }
        foreach (var item in BuffInfoMgr.GetInstance().Infos)
        {
            SkillBuff buff = new SkillBuff();
            buff.Init(this, _activeSkillPanel, _buffTransformList.ToArray(), item.Value, _scene.GetMainRunnerController());
            _skillBuffs.Add(buff);
        }
        #endregion

        MRScene.Instance.RaceEventHandler += HandleSceneStateBuffEvent;
    }

    public void AddSkillBuff(int buffID)
    {
        foreach (SkillBuff buff in _skillBuffs) {
            if (buff.Info != null) {
                if (buff.Info.ID == buffID) {
                    if (_currenBuffs.Contains (buff) == false) {
                        _skillBuffs [0].SetBuff (_skillBuffs [0], buff, 0);
                        _currenBuffs.Add (buff);
                    }
                }
            }
        }
    }

    public void RemoveSkillBuff(SkillBuff buff)
    {
        if (_currenBuffs.Contains (buff)) {
            _currenBuffs.Remove (buff);
        }
    }

    public void SkillBuffUpdate()
    {
        foreach (SkillBuff buff in _skillBuffs) 
        {
            if(buff.Info != null)
            {
                if(buff.On)
                {
                    buff.Update();
                }
            }
        }
    }

    public void SetBuffPanelActive()
    {
        MRHelper.MRShowController(_activeSkillPanel);
    }

	public void HandleSceneStateBuffEvent (object sender, MREventArgs evt)
	{
		MRRaceStateEventArgs args = (MRRaceStateEventArgs)evt;

        if (args.currentState == MRRaceState.InRace)
        {
            MRHelper.MRShowController(_activeSkillPanel);
        }
        else 
        {
            MRHelper.MRHideController(_activeSkillPanel);
        }
	}

    void OnDestroy()
    {
        if(MRScene.Instance != null)
        {
            MRScene.Instance.RaceEventHandler -= HandleSceneStateBuffEvent;
        }
    }

    #endregion
}
