/*
 * Drives one level entry on a level-select screen by wrapping its button GameObject and the child
 * widgets found under it by name. Init must run first: it caches those children, builds the trophy
 * mark and lock overlays from loaded assets, and sets up the three mode buttons. updateContents
 * then greys or whitens the labels, best score and stars from the user profile. CheckCurModeLock
 * and LockModeCheck choose between the lock overlay and the play widget, and SetModeButton and
 * SetCurrentMode show and tint the mode buttons. Profile data is read fresh from
 * Singleton<MRData>.Instance.UserProfile on each call rather than cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MRLevelSelectButton
{
    /// <summary>
    /// Init fills this from the profile's CurLevelInfo, and every mode-dependent method reads its
    /// Mode and DefaultMode.
    /// </summary>
    private LevelInfo _level = null;

    /// <summary>
    /// 返回关卡信息
    /// </summary>
    public LevelInfo Level
    {
        get { return _level; }
    }

    private GameObject _sprite;
    private GameObject _button;

    /// <summary>
    /// 关卡的button
    /// </summary>
    public GameObject Button
    {
        get { return _button; }
    }

    private GameObject _bestScore;

    private GameObject _currentLevel;

    /// <summary>
    /// 当前Level
    /// </summary>
    public GameObject CurrentLevel
    {
        get { return _currentLevel; }
    }

    private GameObject _levelPlay;
    private GameObject _rallyButton;
    private GameObject _timeButton;
    private GameObject _challengeButton;

    public GameObject RallyButton
    {
        get { return _rallyButton; }
    }

    public GameObject TimeButton
    {
        get { return _timeButton; }
    }

    public GameObject ChallengeButton
    {
        get { return _challengeButton; }
    }

    private UILabel _rallyLabel;
    private GameObject _rallyActive;
    /// <summary>
    /// InitModeButton appends every UISprite under the rally button here, inactive ones included,
    /// so SetCurrentMode can tint the whole button at once; the time and hard lists below work the
    /// same way.
    /// </summary>
    private List<UISprite> _rallySprite = new List<UISprite>();

    private UILabel _timeLabel;
    private GameObject _timeActive;
    private List<UISprite> _timeSprite = new List<UISprite>();

    private UILabel _hardLabel;
    private GameObject _hardActive;
    private List<UISprite> _hardSprite = new List<UISprite>();

    /// <summary>
    /// The selected mode's button is drawn in _fromColor, an unlocked but unselected mode in the
    /// grey _otherColor, and a locked mode in the half-transparent _toColor.
    /// </summary>
    private Color _fromColor = Color.white;
    private Color _otherColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    private Color _toColor = new Color(1, 1, 1, 0.5f);

    /// <summary>
    /// 是否锁住某一个模式
    /// </summary>
    public bool ModeLock
    {
        get
        {
            // _trophyLock stays null for the first level of chapter 1 and when the Trophy_Lock
            // asset fails to load, so ModeLock reports false for those buttons.
            if (_trophyLock != null)
            {
                return _trophyLock.activeSelf;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Init seeds this from its num argument, and updateContents replaces it with the profile's
    /// star count for the current mode.
    /// </summary>
    private int _starNum;

    private UILabel _stageTitle;
    private UILabel _timeOfDay;
    private UILabel _levelDifficultya;

    private UILabel _score;

    private ParticleSystem[] _levelUnlockParticle;
    private GameObject _levelUnlockLabel;

    public MRUserProfile userProfile;

    // 3颗星
    private GameObject[] _stars = new GameObject[3];

    /// <summary>
    /// 收集物的数量
    /// </summary>
    private int _tagCount = 3;

    /// <summary>
    /// 放置默认的位置
    /// </summary>
    private Vector3 _defaultPos = Vector3.zero;
    /// <summary>
    /// 放置收集物的步进
    /// </summary>
    private Vector3 _deltaPos = new Vector3(-40, 0, 0);

    /// <summary>
    /// 锁住之前显示的奖杯
    /// </summary>
    private GameObject _trophyMark;
    /// <summary>
    /// These are set only when Init creates a new Trophy_Mark copy; they point at the Trophy_Got
    /// markers under its Trophy_Time and Trophy_Challenge children.
    /// </summary>
    private GameObject _trophyTimeGot;
    private GameObject _trophyChalGot;

    /// <summary>
    /// 锁住关卡显示
    /// </summary>
    private GameObject _trophyLock;

    /// <summary>
    /// Init resets this to false, and updateContents recomputes it for the current mode.
    /// </summary>
    private bool _locked = false;

    /// <summary>
    /// 是否锁住
    /// </summary>
    public bool locked
    {
        get { return _locked; }
        set { _locked = value; }
    }

    private GameObject _monsterTag;

    /// <summary>
    /// 收集物
    /// </summary>
    private List<GameObject> _monsterTags = new List<GameObject>();
    private List<UISprite> _tagSprites = new List<UISprite>();
    private List<UISprite> _monsterSprites = new List<UISprite>();


    /// <summary>
    /// 初始化一个关卡
    /// </summary>
    public void Init(LevelInfo level, GameObject button, int num)
    {
        // _level comes from the profile lookup rather than straight from the argument, but the
        // rank and chapter check below still reads the argument.
        MRLevelProfile levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(level);
        _level = levelProfile.CurLevelInfo;
        _button = button;
        _locked = false;
        _starNum = num;
        userProfile = Singleton<MRData>.Instance.UserProfile;

        // updateContents reads a UISprite from _sprite without a null check, so the button needs a
        // LevelWindow child.
        _sprite = MRHelper.FindInChildren(_button, "LevelWindow", false);
        _currentLevel = MRHelper.FindInChildren(_button, "CurrentLevel", true);

        // The Play widget is searched under CurrentLevel, so _currentLevel has to be found before
        // this line.
        _levelPlay = MRHelper.FindInChildren(_currentLevel, "Play", true);

        GameObject title = MRHelper.FindInChildren(_button, "Label_Title", false);
        GameObject timeOfDay = MRHelper.FindInChildren(_button, "Label_TimeOfDay", false);
        GameObject difficult = MRHelper.FindInChildren(_button, "Label_LevelDifficulty", false);
        // The score label is looked up only when BestScore_BG exists, and updateContents writes
        // _score only under that same condition.
        _bestScore = MRHelper.FindInChildren(_button, "BestScore_BG", true);
        if (_bestScore != null)
        {
            GameObject score = MRHelper.FindInChildren(_button, "Label_Number", false);
            if (score != null)
            {
                _score = score.GetComponent<UILabel>();
            }
        }

        if (title != null)
        {
            _stageTitle = title.GetComponent<UILabel>();
        }
        if (timeOfDay != null)
        {
            _timeOfDay = timeOfDay.GetComponent<UILabel>();
        }
        if (difficult != null)
        {
            _levelDifficultya = difficult.GetComponent<UILabel>();
        }

        // The unlock effect is optional here, but ShowLevelUnlcok uses its particles and label
        // without checks. The label starts hidden until that method shows it.
        GameObject levelUnlock = MRHelper.FindInChildren(_button, "LevelUnlockEffect", false);
        if (levelUnlock != null)
        {
            _levelUnlockParticle = levelUnlock.GetComponentsInChildren<ParticleSystem>();
            _levelUnlockLabel = MRHelper.FindInChildren(levelUnlock, "Label_unlocked", true);
            MRHelper.MRHideController(_levelUnlockLabel);
        }

        // The mode buttons are cached before the trophy setup, and SetModeButton and
        // SetCurrentMode rely on these fields.
        InitModeButton();

        // The first level of chapter 1 gets neither a trophy mark nor a lock overlay.
        if (level.Rank == 1 && level.ParentChapter.Id == 1)
        {
        }
        else
        {
            // The trophy mark is built only for levels whose default mode is Normal, and only
            // while this instance has none yet.
            if (_level.DefaultMode == MRMode.Normal && _trophyMark == null)
            {
                GameObject trophyMark =
                    Singleton<CALVINEX.MRAssetManager>.Instance.Load("Trophy_Mark") as GameObject;
                if (trophyMark != null)
                {
                    // An instantiated copy is named after its asset with "(Clone)" appended, so a
                    // mark left on this button by an earlier Init is reused instead of being
                    // stacked again.
                    _trophyMark = MRHelper.FindInChildren(_button, "Trophy_Mark(Clone)", true);
                    if (_trophyMark == null)
                    {
                        _trophyMark = Object.Instantiate(trophyMark) as GameObject;
                        _trophyMark.transform.SetParent(_button.transform, false);
                        _trophyTimeGot = MRHelper.FindInChildren(MRHelper.FindInChildren(_trophyMark, "Trophy_Time", false), "Trophy_Got", false);
                        _trophyChalGot = MRHelper.FindInChildren(MRHelper.FindInChildren(_trophyMark, "Trophy_Challenge", false), "Trophy_Got", false);
                    }
                    // A Got marker stays visible only for a mode the profile marks as finished,
                    // and the whole mark is then hidden until something shows it.
                    if (!levelProfile.isTimeFinish)
                    {
                        MRHelper.MRHideController(_trophyTimeGot);
                    }
                    if (!levelProfile.isChallengeFinish)
                    {
                        MRHelper.MRHideController(_trophyChalGot);
                    }
                    MRHelper.MRHideController(_trophyMark);
                }
            }
            if (_trophyLock == null)
            {
                GameObject trophyLock =
                    Singleton<CALVINEX.MRAssetManager>.Instance.Load("Trophy_Lock") as GameObject;
                if (trophyLock != null)
                {
                    // The lock overlay is parented under CurrentLevel rather than the button, is
                    // reused when a copy already exists, and starts hidden. CheckCurModeLock and
                    // LockModeCheck are what show it.
                    _trophyLock = MRHelper.FindInChildren(_button, "Trophy_Lock(Clone)", true);
                    if (_trophyLock == null)
                    {
                        _trophyLock = Object.Instantiate(trophyLock) as GameObject;
                        _trophyLock.transform.SetParent(_currentLevel.transform, false);
                    }
                }
                MRHelper.MRHideController(_trophyLock);
            }
            else
            {
                MRHelper.MRHideController(_trophyLock);
            }
        }
    }

    public void ResetModeButton()
    {
    }

    /// <summary>
    /// Finds the three mode buttons and caches each one's first UILabel, all of its UISprites and
    /// its Sprite_Active marker. The true argument to the GetComponent calls includes inactive
    /// children. A button that is not found leaves its fields null and its sprite list empty.
    /// </summary>
    private void InitModeButton()
    {

        _rallyButton = MRHelper.FindInChildren(_button, "buttonRally", true);
        _timeButton = MRHelper.FindInChildren(_button, "buttonTime", true);
        _challengeButton = MRHelper.FindInChildren(_button, "buttonChallenge", true);

        if (_rallyButton != null)
        {
            _rallyLabel = _rallyButton.GetComponentInChildren<UILabel>(true);
            _rallySprite.AddRange(_rallyButton.GetComponentsInChildren<UISprite>(true));
            _rallyActive = MRHelper.FindInChildren(_rallyButton, "Sprite_Active", true);
        }
        if (_timeButton != null)
        {
            _timeLabel = _timeButton.GetComponentInChildren<UILabel>(true);
            _timeSprite.AddRange(_timeButton.GetComponentsInChildren<UISprite>(true));
            _timeActive = MRHelper.FindInChildren(_timeButton, "Sprite_Active", true);
        }
        if (_challengeButton != null)
        {
            _hardLabel = _challengeButton.GetComponentInChildren<UILabel>(true);
            _hardSprite.AddRange(_challengeButton.GetComponentsInChildren<UISprite>(true));
            _hardActive = MRHelper.FindInChildren(_challengeButton, "Sprite_Active", true);
        }
    }

    /// <summary>
    /// Plays every particle system in the unlock effect and replays the label's colour, scale and
    /// position tweens. Each tween is reset before PlayForward so a repeat showing starts from the
    /// beginning rather than from the tween's last state.
    /// </summary>
    public void ShowLevelUnlcok()
    {
        foreach (var particle in _levelUnlockParticle)
        {
            particle.Play();
        }

        MRHelper.MRShowController(_levelUnlockLabel);

        _levelUnlockLabel.GetComponent<TweenColor>().ResetToBeginning();
        _levelUnlockLabel.GetComponent<TweenScale>().ResetToBeginning();
        _levelUnlockLabel.GetComponent<TweenPosition>().ResetToBeginning();

        _levelUnlockLabel.GetComponent<TweenColor>().PlayForward();
        _levelUnlockLabel.GetComponent<TweenScale>().PlayForward();
        _levelUnlockLabel.GetComponent<TweenPosition>().PlayForward();
    }

    /// <summary>
    /// 更新该button显示的内容
    /// </summary>
    public void updateContents()
    {
        // For TimeAttack and Challenge, the button counts as locked when the profile's unlock
        // check for that mode returns false; every other mode uses the level-wide IsLevelLocked.
        if (_level.Mode == MRMode.TimeAttack)
        {
            _locked = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level).UnlockTimeMode();
            _locked = !_locked;
        }
        else if (_level.Mode == MRMode.Challenge)
        {
            _locked = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level).UnlockChallengeMode();
            _locked = !_locked;
        }
        else
        {
            _locked = Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_level);
        }

        // starNums is indexed by the integer value of the current mode, so each mode keeps its own
        // star count.
        _starNum = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level).starNums[(int)_level.Mode];

        // The condition reduces to "locked or unlocked for the first time", so a newly unlocked
        // level is drawn greyed out and without its best score, the same as a locked one.
        if (_locked
            || (!_locked && Singleton<MRData>.Instance.UserProfile.IsLevelFirstUnlock(_level)))
        {
            if (_stageTitle != null)
            {
                _stageTitle.color = new Color(0.5f, 0.5f, 0.5f);
            }
            if (_timeOfDay != null)
            {
                _timeOfDay.color = new Color(0.5f, 0.5f, 0.5f);
            }
            if (_levelDifficultya != null)
            {
                _levelDifficultya.color = new Color(0.2f, 0.3f, 0.4f);
            }
            _sprite.GetComponent<UISprite>().color = new Color(0.6f, 0.6f, 0.6f, 1);
            if (_bestScore != null
                && _bestScore.activeSelf)
            {
                MRHelper.MRHideController(_bestScore);
            }
        }
        else
        {
            if (_stageTitle != null)
            {
                _stageTitle.color = Color.white;
            }
            if (_timeOfDay != null)
            {
                _timeOfDay.color = Color.white;
            }
            if (_levelDifficultya != null)
            {
                _levelDifficultya.color = Color.white;
            }
            _sprite.GetComponent<UISprite>().color = Color.white;

            if (_bestScore != null)
            {
                if (!_bestScore.activeSelf)
                {
                    MRHelper.MRShowController(_bestScore);
                }
                // If bestScores has no slot for the current mode index, the label shows 0. For
                // example, with a length of 1 and a mode index of 2, the label shows 0.
                if (Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level).bestScores.Length > (int)_level.Mode)
                {
                    _score.text =
                        Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level).bestScores[(int)_level.Mode].score.ToString();
                }
                else
                {
                    _score.text = 0.ToString();
                }
            }
        }

        // Stars are drawn at half alpha when locked, and the first _starNum of them use StarOn.
        // For example, a _starNum of 2 lights Star01 and Star02 and leaves Star03 as StarOff; 3 or
        // more lights all three, and 0 lights none.
        for (int i = 0; i < 3; ++i)
        {
            _stars[i] = MRHelper.FindInChildren(Button, "Star0" + (i + 1), false);

            if (_stars[i] != null)
            {
                if (_locked)
                {
                    _stars[i].GetComponent<UISprite>().color = new Color(1, 1, 1, 0.5f);
                }
                else
                {
                    _stars[i].GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
                }

                if (i < _starNum)
                {
                    _stars[i].GetComponent<UISprite>().spriteName = "StarOn";
                }
                else
                {
                    _stars[i].GetComponent<UISprite>().spriteName = "StarOff";
                }
            }
            
        }
    }

    /// <summary>
    /// 检查当前打开的模式，是否需要再显示锁住
    /// </summary>
    /// <param name="levelProfile"></param>
    public void CheckCurModeLock(MRLevelProfile levelProfile = null, MRMode mode = MRMode.Count)
    {
        // Shows either the lock overlay or the Play widget, never both. Without a profile, the
        // choice follows the level's current mode. With a profile, it follows the mode argument,
        // where the default Count and Normal count as unlocked and TimeAttack and Challenge depend
        // on the profile's unlock checks. In that second path, any other mode value changes
        // nothing.
        if (levelProfile == null)
        {
            levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level);
            LevelInfo level = levelProfile.CurLevelInfo;

            if (levelProfile.CurLevelInfo.Mode == MRMode.Normal)
            {
                MRHelper.MRHideController(_trophyLock);
                MRHelper.MRShowController(_levelPlay);
            }
            else if (levelProfile.CurLevelInfo.Mode == MRMode.TimeAttack)
            {
                if (levelProfile.UnlockTimeMode())
                {
                    MRHelper.MRHideController(_trophyLock);
                    MRHelper.MRShowController(_levelPlay);
                }
                else
                {
                    MRHelper.MRHideController(_levelPlay);
                    MRHelper.MRShowController(_trophyLock);
                }
            }
            else if (levelProfile.CurLevelInfo.Mode == MRMode.Challenge)
            {
                if (levelProfile.UnlockChallengeMode())
                {
                    MRHelper.MRHideController(_trophyLock);
                    MRHelper.MRShowController(_levelPlay);
                }
                else
                {
                    MRHelper.MRHideController(_levelPlay);
                    MRHelper.MRShowController(_trophyLock);
                }
            }
            else
            {
                MRHelper.MRHideController(_trophyLock);
                MRHelper.MRShowController(_levelPlay);
            }
        }
        else
        {
            if (mode == MRMode.Count)
            {
                MRHelper.MRHideController(_trophyLock);
                MRHelper.MRShowController(_levelPlay);
            }
            else if (mode == MRMode.TimeAttack)
            {
                if (levelProfile.UnlockTimeMode())
                {
                    MRHelper.MRHideController(_trophyLock);
                    MRHelper.MRShowController(_levelPlay);
                }
                else
                {
                    MRHelper.MRHideController(_levelPlay);
                    MRHelper.MRShowController(_trophyLock);
                }
            }
            else if (mode == MRMode.Normal)
            {
                MRHelper.MRHideController(_trophyLock);
                MRHelper.MRShowController(_levelPlay);
            }
            else if (mode == MRMode.Challenge)
            {
                if (levelProfile.UnlockChallengeMode())
                {
                    MRHelper.MRHideController(_trophyLock);
                    MRHelper.MRShowController(_levelPlay);
                }
                else
                {
                    MRHelper.MRHideController(_levelPlay);
                    MRHelper.MRShowController(_trophyLock);
                }
            }
        }
    }

    /// <summary>
    /// Decides like the first path of CheckCurModeLock but touches only the lock overlay. When
    /// AcceptMonsterCheck fails for the current mode, the overlay is shown whatever the mode's
    /// unlock state.
    /// </summary>
    public void LockModeCheck()
    {
        MRLevelProfile levelProfile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level);
        LevelInfo level = levelProfile.CurLevelInfo;

        if (AcceptMonsterCheck(MRMode.Count))
        {
            if (levelProfile.CurLevelInfo.Mode == MRMode.Normal)
            {
                MRHelper.MRHideController(_trophyLock);
            }
            else if (levelProfile.CurLevelInfo.Mode == MRMode.TimeAttack)
            {
                if (levelProfile.UnlockTimeMode())
                {
                    MRHelper.MRHideController(_trophyLock);
                }
                else
                {
                    MRHelper.MRShowController(_trophyLock);
                }
            }
            else if (levelProfile.CurLevelInfo.Mode == MRMode.Challenge)
            {
                if (levelProfile.UnlockChallengeMode())
                {
                    MRHelper.MRHideController(_trophyLock);
                }
                else
                {
                    MRHelper.MRShowController(_trophyLock);
                }
            }
            else
            {
                MRHelper.MRHideController(_trophyLock);
            }
        }
        else
        {
            MRHelper.MRShowController(_trophyLock);
        }
    }
    
    /// <summary>
    /// 检查当前Mode通关所需要的Monster是否已拥有
    /// </summary>
    public bool AcceptMonsterCheck(MRMode mode = MRMode.Count)
    {
        // Count stands for "use the level's current mode". An accept list whose key is "0" places
        // no restriction. Otherwise the selected character id plus Global.MONSTER_INDEX_START must
        // appear in MonsterID; for example, a selected id of 2 matches an entry equal to
        // MONSTER_INDEX_START + 2.
        if (mode == MRMode.Count)
        {
            mode = _level.Mode;
        }
       
        AcceptMonsters monster = _level.AllAcceptMonsters[mode];

        if (monster.key == "0")
        {
            return true;
        }
        for (int i = 0; i < monster.MonsterID.Length; ++i)
        {
            if (monster.MonsterID[i] == Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same matching as AcceptMonsterCheck for the current mode, but writes the global
    /// difficulty instead. It sets Normal when there is no restriction, Easy when the selected
    /// character is listed, and Hard otherwise.
    /// </summary>
    public void LevelMonsterDifficultyCheck()
    {
        AcceptMonsters monster = _level.AllAcceptMonsters[_level.Mode];

        if (monster.key == "0")
        {
            Global.LevelDifficulty = LevelMonsterDifficulty.Normal;
            return;
        }

        for (int i = 0; i < monster.MonsterID.Length; ++i)
        {
            if (monster.MonsterID[i] == Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START)
            {
                Global.LevelDifficulty = LevelMonsterDifficulty.Easy;
                return;
            }
        }

        Global.LevelDifficulty = LevelMonsterDifficulty.Hard;
    }
    
    public void UpdateAcceptMonster()
    {
    }

    public void SetModeButton(MRLevelSelectButton curLevelSelectButton)
    {
        // Applies only to levels whose default mode is Normal, except the one with key "cs.0.1";
        // buttons for other levels are left as they are. The three mode buttons appear only on the
        // selected entry once the tutorial is finished, and are hidden on every other entry.
        if (_level.DefaultMode == MRMode.Normal && _level.Key != "cs.0.1")
        {
            if ((this == curLevelSelectButton)
            && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished)
            {
                MRHelper.MRShowController(_rallyButton);
                MRHelper.MRShowController(_timeButton);
                MRHelper.MRShowController(_challengeButton);

                SetCurrentMode();
            }
            else
            {
                MRHelper.MRHideController(_rallyButton);
                MRHelper.MRHideController(_timeButton);
                MRHelper.MRHideController(_challengeButton);
            }
        }
    }

    /// <summary>
    /// The first three blocks tint each button that exists: _toColor when its mode is locked,
    /// _otherColor when unlocked but not selected, and _fromColor for the current mode. The block
    /// after them shows the current mode's Sprite_Active marker, hides the other two and applies
    /// the same tints again. For example, in Challenge mode with time mode still locked, rally is
    /// grey, time is half-transparent white, and challenge is white with its marker shown.
    /// </summary>
    public void SetCurrentMode()
    {
        MRLevelProfile profile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level);
        if (_rallyButton != null)
        {
            if (_level.Mode != MRMode.Normal)
            {
                _rallyLabel.color = _otherColor;
                foreach (var item in _rallySprite)
                {
                    item.color = _otherColor;
                }
            }
            else
            {
                _rallyLabel.color = _fromColor;
                foreach (var item in _rallySprite)
                {
                    item.color = _fromColor;
                }
            }
        }
        if (_timeButton != null)
        {
            if (!profile.UnlockTimeMode())
            {
                _timeLabel.color = _toColor;
                foreach (var item in _timeSprite)
                {
                    item.color = _toColor;
                }
            }
            else if (_level.Mode != MRMode.TimeAttack)
            {
                _timeLabel.color = _otherColor;
                foreach (var item in _timeSprite)
                {
                    item.color = _otherColor;
                }
            }
            else
            {
                _timeLabel.color = _fromColor;
                foreach (var item in _timeSprite)
                {
                    item.color = _fromColor;
                }
            }
        }
        if (_challengeButton != null)
        {
            if (!profile.UnlockChallengeMode())
            {
                _hardLabel.color = _toColor;
                foreach (var item in _hardSprite)
                {
                    item.color = _toColor;
                }
            }
            else if (_level.Mode != MRMode.Challenge)
            {
                _hardLabel.color = _otherColor;
                foreach (var item in _hardSprite)
                {
                    item.color = _otherColor;
                }
            }
            else
            {
                _hardLabel.color = _fromColor;
                foreach (var item in _hardSprite)
                {
                    item.color = _fromColor;
                }
            }
        }

        // A mode other than Normal, TimeAttack or Challenge leaves the active markers unchanged.
        if (_level.Mode == MRMode.Normal)
        {
            MRHelper.MRShowController(_rallyActive);
            MRHelper.MRHideController(_timeActive);
            MRHelper.MRHideController(_hardActive);

            if (!profile.UnlockTimeMode())
            {
                _timeLabel.color = _toColor;
                foreach (var item in _timeSprite)
                {
                    item.color = _toColor;
                }
            }
            else
            {
                _timeLabel.color = _otherColor;
                foreach (var item in _timeSprite)
                {
                    item.color = _otherColor;
                }
            }

            if (!profile.UnlockChallengeMode())
            {
                _hardLabel.color = _toColor;
                foreach (var item in _hardSprite)
                {
                    item.color = _toColor;
                }
            }
            else
            {
                _hardLabel.color = _otherColor;
                foreach (var item in _hardSprite)
                {
                    item.color = _otherColor;
                }
            }
        }
        else if (_level.Mode == MRMode.TimeAttack)
        {
            MRHelper.MRShowController(_timeActive);
            MRHelper.MRHideController(_rallyActive);
            MRHelper.MRHideController(_hardActive);

            _timeLabel.color = _fromColor;
            foreach (var item in _timeSprite)
            {
                item.color = _fromColor;
            }

            _rallyLabel.color = _otherColor;
            foreach (var item in _rallySprite)
            {
                item.color = _otherColor;
            }

            if (!profile.UnlockChallengeMode())
            {
                _hardLabel.color = _toColor;
                foreach (var item in _hardSprite)
                {
                    item.color = _toColor;
                }
            }
            else
            {
                _hardLabel.color = _otherColor;
                foreach (var item in _hardSprite)
                {
                    item.color = _otherColor;
                }
            }
        }
        else if (_level.Mode == MRMode.Challenge)
        {
            MRHelper.MRShowController(_hardActive);
            MRHelper.MRHideController(_timeActive);
            MRHelper.MRHideController(_rallyActive);

            _hardLabel.color = _fromColor;
            foreach (var item in _hardSprite)
            {
                item.color = _fromColor;
            }

            _rallyLabel.color = _otherColor;
            foreach (var item in _rallySprite)
            {
                item.color = _otherColor;
            }

            if (!profile.UnlockTimeMode())
            {
                _timeLabel.color = _toColor;
                foreach (var item in _timeSprite)
                {
                    item.color = _toColor;
                }
            }
            else
            {
                _timeLabel.color = _otherColor;
                foreach (var item in _timeSprite)
                {
                    item.color = _otherColor;
                }
            }
        }
    }
}
