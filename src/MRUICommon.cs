/*
 * Drives a shared top-bar panel and the selected monster's status displays: currency, tries and
 * player-level labels with floating change indicators, a UI XP bar and a scene-space character XP
 * bar, a ten-slot energy particle bar, an energy countdown and an exercise timer. MRStart must run
 * first, since it finds every label, tween and particle group by child name and caches them in the
 * fields the other methods use. RefreshXpBar is the main entry point: it shows or hides the bars
 * by exercise state, fills the XP labels, then calls RefreshEnerge and RefreshExercise, which
 * start one-second coroutines that restart themselves. Those coroutines and the energy spawn all
 * run on this behaviour and are cut short by its StopAllCoroutines calls, so starting one timer
 * cancels whatever else is running. Tween slides the displays in or out, and MRUpdate checks each
 * frame for a raycast tap on the energy bar that opens the tries shop.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CALVINEX;

public class MRUICommon : MRUICommonBase
{
    private Camera _camera;
    private GameObject cameraGO;

    /// <summary>
    /// The text of these labels also serves as the last shown value: ShowAddCoinAndGold parses it
    /// back with int.Parse to work out the change, so it must always hold an integer.
    /// </summary>
    private UILabel _coinLabel;
    private UILabel _goldLabel;

    /// <summary>
    /// Floating change labels. Each shares its object with a position tween and a color tween,
    /// which play when the new value differs from what the matching label last showed.
    /// </summary>
    private UILabel _addCoinLabel;
    private UILabel _addGoldLabel;
    private UILabel _addTriesLabel;

    private TweenPosition _addCoinTweenP;
    private TweenPosition _addGoldTweenP;
    private TweenPosition _addTriesTweenP;

    private TweenColor _addCoinTweenC;
    private TweenColor _addGoldTweenC;
    private TweenColor _addTriesTweenC;

    private GameObject _guiExpObj;
    private UILabel _triesLabel;
    private UILabel _levelLabel;
    /// <summary>
    /// Material instance of the player XP bar renderer; RefreshUserInfo moves its texture offset to
    /// show progress through the current level.
    /// </summary>
    private Material _expMaterial;
    private UITexture _playerProfile;

    public GameObject AddCoinBtn;
    public GameObject AddGoldBtn;
    public GameObject AddTiresBtn;

    /// <summary>
    /// Friend point widgets are optional. Without them _friendPointLabel stays null and
    /// RefreshUserInfo skips it.
    /// </summary>
    private GameObject _guiFriendPointObj;
    private UILabel _friendPointLabel;
    private GameObject _friendPointAddObj;

    //xp
    private GameObject XpBar;
    /// <summary>
    /// These labels sit under the UI child "XP_Bar", held in XpBar. That is a separate object from
    /// XPbar, the scene's "CharacterXP_Bar".
    /// </summary>
    private UILabel _currentXp;
    private UILabel _levelXp;

    //count down
    private GameObject CountDown;
    private TweenScale _countDownTween;
    private UILabel _timeCount;

    /// <summary>
    /// Optional exercise-timer widget. When it is absent, _exerciseCount stays null and
    /// UpdateExerciseTime only stores the time.
    /// </summary>
    GameObject _upgradeTimeObj;
    private UILabel _exerciseCount;
    /// <summary>
    /// Remaining exercise time as "mm:ss" and in seconds, written each second by UpdateExerciseTime
    /// and exposed read-only through the properties below.
    /// </summary>
    string _exerciseTime;
    int _exerciseTimeInSeconds;

    //character XP
    GameObject _characterXP;
    /// <summary>
    /// Start cap, middle section and end cap of the scene XP bar. XPEffectNext activates and scales
    /// them piecewise by the experience ratio.
    /// </summary>
    GameObject _characterXPStart;
    GameObject _characterXPEnd;

    private TweenScale _xpbarTween;
    private TweenScale _characterTween;

    //energebar
    GameObject[] _energeBarLevels;
    GameObject _energeBarContainer;
    GameObject _energeBarContent;
    GameObject _energeBarStart;
    GameObject _energeBarEnd;
    private TweenScale _energeBarContainerTween;
    private TweenScale _energeBarLevelsTween;
    private GameObject barLevels;
    // EnergyBar_PFX
    GameObject _energyBarPFX;
    /// <summary>
    /// One effect set per energy slot, added in slot order by MRStart. StartEnergySpawn and
    /// RefreshEnergy index it by slot number, so valid indices are 0 to ENERGYBARCOUNT - 1.
    /// </summary>
    List<MRUIEnergyBarPFX> _energyPFXList = new List<MRUIEnergyBarPFX>();
    const int ENERGYBARCOUNT = 10;
    /// <summary>
    /// True between StartEnergySpawn and StopEnergySpawn. RefreshEnergy returns at once while it is
    /// false.
    /// </summary>
    bool _isEnergySpawn;

    MRUIShopMgr mMRUIShopMgr;
    
    //xpbar_characters
    MRMonsterSelection _monsterSelection;
    public MRMonsterSelection MonsterSelection
    {
        get
        {
            return _monsterSelection;
        }
        set
        {
            _monsterSelection = value;
        }
    }

    /// <summary>
    /// Keyed by the selection index Global.inSelectionMonster, not by the monster id. A value is
    /// true while that monster rests at zero fatigue, so the rest particles can play once when it
    /// leaves rest.
    /// </summary>
    Dictionary<int, bool> _monsterRest = new Dictionary<int, bool>();
    public Dictionary<int, bool> MonsterRest
    {
        get
        {
            return _monsterRest;
        }
    }
    public GameObject EnergeBarContainer
    {
        get
        {
            return _energeBarContainer;
        }
    }
    public GameObject EnergyBar_PFX
    {
        get
        {
            return _energyBarPFX;
        }
    }
    public GameObject CharacterXpBar
    {
        get
        {
            return XPbar;
        }
    }
    public string ExerciseTime
    {
        get
        {
            return _exerciseTime;
        }
    }

    public int ExerciseTimeInSeconds
    {
        get
        {
            return _exerciseTimeInSeconds;
        }
    }
    /// <summary>
    /// Scene object "CharacterXP_Bar" found through MRSceneObj; distinct from the UI child XpBar
    /// despite the similar name.
    /// </summary>
    GameObject XPbar;

    /// <summary>
    /// Caches every widget, tween and particle group, wires the button handlers, does a first
    /// refresh, and leaves the displays collapsed. The other methods read these fields, so they
    /// depend on this having run.
    /// </summary>
    public override void MRStart()
    {
        base.MRStart();

        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        mMRUIShopMgr = (MRUIShopMgr)_uiManager.getUIByType(MRUIType.UIShop);
        cameraGO = _uiManager.bgCamera;
        // The selection component on the background camera provides the per-monster random
        // animations and the tired particle that the energy methods drive.
        _monsterSelection = cameraGO.GetComponent<MRMonsterSelection>();

        _coinLabel = MRHelper.FindInChildren(gameObject, "Label_Coin").GetComponent<UILabel>();
        _goldLabel = MRHelper.FindInChildren(gameObject, "Label_Gold").GetComponent<UILabel>();

        GameObject p = MRHelper.FindInChildren(gameObject, "Label_AddCoin");
        _addCoinLabel = p.GetComponent<UILabel>();
        _addCoinTweenP = p.GetComponent<TweenPosition>();
        _addCoinTweenC = p.GetComponent<TweenColor>();

        p = MRHelper.FindInChildren(gameObject, "Label_AddCrystal");
        _addGoldLabel = p.GetComponent<UILabel>();
        _addGoldTweenP = p.GetComponent<TweenPosition>();
        _addGoldTweenC = p.GetComponent<TweenColor>();

        p = MRHelper.FindInChildren(gameObject, "Label_AddTries");
        _addTriesLabel = p.GetComponent<UILabel>();
        _addTriesTweenP = p.GetComponent<TweenPosition>();
        _addTriesTweenC = p.GetComponent<TweenColor>();

        _guiExpObj = MRHelper.FindInChildren(gameObject, "gui_Exp");
        _guiExpObj.SetActive(false);
        _levelLabel = MRHelper.FindInChildren(gameObject, "Label_CharacterLevel").GetComponent<UILabel>();
        _triesLabel = MRHelper.FindInChildren(gameObject, "Label_Tries").GetComponent<UILabel>();
        _expMaterial = MRHelper.FindInChildren(gameObject, "gui_XpBar").GetComponent<Renderer>().material;
        _playerProfile = MRHelper.FindInChildren(gameObject, "Sprite_PlayerProfile").GetComponent<UITexture>();

        AddCoinBtn = MRHelper.FindInChildren(gameObject, "gui_BuyCoin");
        AddGoldBtn = MRHelper.FindInChildren(gameObject, "gui_BuyCrystal");
        AddTiresBtn = MRHelper.FindInChildren(gameObject, "gui_BuyTries");

        // These particles play when a monster leaves the resting state; see RefreshEnerge.
        _restParticles = MRSceneObj.Instance.Find("GO_PFX_MonsterSelect").GetComponentsInChildren<ParticleSystem>();

        _guiFriendPointObj = MRHelper.FindInChildren(gameObject, "gui_FriendPoint");
        if (_guiFriendPointObj != null)
        {
            _friendPointLabel = _guiFriendPointObj.GetComponentInChildren<UILabel>();
            _friendPointAddObj = MRHelper.FindInChildren(_guiFriendPointObj, "gui_BuyFriendPoint");
            if (_friendPointAddObj != null)
            {
                UIEventListener.Get(_friendPointAddObj).onPress = OnFriendPointAddBtnPress;
            }
        }


        //xp
        XpBar = MRHelper.FindInChildren(gameObject, "XP_Bar");
        _xpbarTween = XpBar.GetComponent<TweenScale>();
        _currentXp = MRHelper.FindInChildren(XpBar, "Label_MonsterXP").GetComponent<UILabel>();
        _levelXp = MRHelper.FindInChildren(XpBar, "Label_MonsterXP_NextLevel").GetComponent<UILabel>();

        // The countdown is switched on briefly because GetComponentInChildren without the
        // include-inactive flag skips inactive objects, so the label would not be found while the
        // countdown is hidden.
        CountDown = MRHelper.FindInChildren(gameObject, "gui_EnergyRegenCountDown", true);
        _countDownTween = CountDown.GetComponent<TweenScale>();
        CountDown.SetActive(true);
        _timeCount = CountDown.GetComponentInChildren<UILabel>();
        CountDown.SetActive(false);

        XPbar = MRSceneObj.Instance.Find("CharacterXP_Bar");
        _characterTween = XPbar.GetComponent<TweenScale>();

        _characterXP = MRHelper.FindInChildren(XPbar, "CharacterXP");
        _characterXPStart = MRHelper.FindInChildren(XPbar, "CharacterXP_Start");
        _characterXPEnd = MRHelper.FindInChildren(XPbar, "CharacterXP_End");

        _upgradeTimeObj = MRHelper.FindInChildren(gameObject, "gui_UpgradeTime");
        if (_upgradeTimeObj != null)
        {
            _exerciseCount = MRHelper.FindInChildren(_upgradeTimeObj, "Label_TimeRemaining").GetComponent<UILabel>();
            MRHelper.MRHideController(_upgradeTimeObj);
        }

        _energyBarPFX = MRSceneObj.Instance.Find("EnergyBar_PFX");
        // Slot i reads children "EnergyOn_0" + i and "EnergyOff_0" + i, for example "EnergyOn_03".
        // Each child holds particle groups for spawn and loop, plus use (on side) or gain (off
        // side); the added zero yields two-digit names for slots 0 to 9.
        for (int i = 0; i < ENERGYBARCOUNT; i++)
        {
            MRUIEnergyBarPFX energyBarPFX = new MRUIEnergyBarPFX();

            if (i < ENERGYBARCOUNT)
            {
                energyBarPFX.EnergyOnSpawn =
                    MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + "0" + i.ToString()), "EnergySpawnOn")
                        .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOnLoop =
                    MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + "0" + i.ToString()), "EnergyLoopOn")
                        .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOnUse =
                    MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + "0" + i.ToString()), "EnergyUse")
                        .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOffSpawn =
                   MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + "0" + i.ToString()), "EnergySpawnOff")
                       .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOffLoop =
                   MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + "0" + i.ToString()), "EnergyLoopOff")
                       .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOffGain =
                   MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + "0" + i.ToString()), "EnergyGain")
                       .GetComponentsInChildren<ParticleSystem>();
            }
            else
            {
                energyBarPFX.EnergyOnSpawn =
                    MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergySpawnOn")
                            .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOnLoop =
                    MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergyLoopOn")
                            .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOnUse =
                    MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOn_" + i.ToString()), "EnergyUse")
                            .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOffSpawn =
                   MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergySpawnOff")
                           .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOffLoop =
                   MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergyLoopOff")
                           .GetComponentsInChildren<ParticleSystem>();
                energyBarPFX.EnergyOffGain =
                   MRHelper.FindInChildren(MRHelper.FindInChildren(_energyBarPFX, "EnergyOff_" + i.ToString()), "EnergyGain")
                           .GetComponentsInChildren<ParticleSystem>();

            }
            _energyPFXList.Add(energyBarPFX);
        
        }
        // Hidden until StartEnergySpawn activates it; ClickEnergeBar also ignores taps while it is
        // inactive.
        _energyBarPFX.SetActive(false);


        UIEventListener.Get(AddCoinBtn).onPress = OnAddCoinBtnPress;
        UIEventListener.Get(AddGoldBtn).onPress = OnAddGoldBtnPress;
        UIEventListener.Get(AddTiresBtn).onPress = OnAddTiresBtnPress;
        UIEventListener.Get(_guiExpObj).onPress = OnPlayerProfileBtnPress;
        // Runs a first refresh with isfresh false. The scene bar is then hidden and the XP tween
        // reversed, so both start collapsed until Tween(true).
        RefreshXpBar();

        XPbar.SetActive(false);
        _xpbarTween.PlayReverse();
    }

    public override void MREnter()
    {
        base.MREnter();
    }

    /// <summary>
    /// Lines the UI XP bar up with the scene XP bar. The scene bar's world position goes through
    /// the background camera to viewport space, then back to world space through the UI camera; z
    /// is zeroed in world and then in local space so the widget stays on the UI plane.
    /// </summary>
    void InitMonsterInfoLabelPos()
    {
        Vector3 _screenPos = cameraGO.GetComponent<Camera>().WorldToViewportPoint(XPbar.transform.position);
        Vector3 _worldPos = _camera.GetComponent<Camera>().ViewportToWorldPoint(_screenPos);
        XpBar.transform.position = new Vector3(_worldPos.x, _worldPos.y, 0f);
        XpBar.transform.localPosition = new Vector3(XpBar.transform.localPosition.x, XpBar.transform.localPosition.y, 0f);
    }

    
    int freshMonsterID;
    /// <summary>
    /// Rebuilds the selected monster's XP and status displays. With isfresh true the exercise state
    /// decides between the timer and the bars and may start or stop the energy effect; with isfresh
    /// false it only sets bar visibility. Either way it then refreshes XP labels, energy and
    /// exercise.
    /// </summary>
    public void RefreshXpBar(bool isfresh = false)
    {
        // Profiles are looked up by id = selection index + MONSTER_INDEX_START. A null profile
        // means the selected monster has none, and it is then shown locked.
        int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);

        if (isfresh)
        {
            // Fresh path: while the monster is exercising and not yet ready to recover, the
            // exercise timer replaces both bars and the energy effect is torn down.
            if (monsterProfile != null && monsterProfile.InExercise && !monsterProfile.ReadyToRecoverRest())
            {

                MRHelper.MRShowController(_upgradeTimeObj);

                XpBar.SetActive(false); // experience bar
                XPbar.SetActive(false); // character bar
                StopEnergySpawn();
            }
            else
            {
                MRHelper.MRHideController(_upgradeTimeObj);

                XpBar.SetActive(true);
                XPbar.SetActive(true);
                // The energy spawn coroutine starts only when the selected index equals
                // freshMonsterID.
                if (freshMonsterID == Global.inSelectionMonster)
                {
                    freshMonsterID = Global.inSelectionMonster;
                    StartCoroutine(StartEnergySpawn());
                }
            }
        }
        else
        {
            // Non-fresh path: the bars show only for a monster that is exercising and ready to
            // recover rest. The timer object is hidden in both cases.
            if (monsterProfile != null && monsterProfile.InExercise && monsterProfile.ReadyToRecoverRest())
            {

                XpBar.SetActive(true);
                XPbar.SetActive(true);
            }
            else
            {
                XpBar.SetActive(false);
                XPbar.SetActive(false);
            }
            MRHelper.MRHideController(_upgradeTimeObj);
        }

        // Labels show current experience against the requirement for the profile's level. With no
        // profile they show 0 against the level-1 requirement, and the bar is drawn locked.
        if (monsterProfile != null)
        {
            _currentXp.text = monsterProfile.Experience.ToString();
            _levelXp.text = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(id, monsterProfile.Level).EXP.ToString();

            XPEffectNext();
        }
        else
        {
            _currentXp.text = "0";
            _levelXp.text = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(id, 1).EXP.ToString();
            XPEffectNext(true);
        }
        // Order matters. RefreshEnerge may start the countdown coroutine, and RefreshExercise then
        // stops all coroutines if the monster is exercising, so in that case only the exercise
        // timer keeps running.
        RefreshEnerge();
        RefreshExercise();

    }

    /// <summary>
    /// Draws the scene XP bar from the ratio r = experience / level requirement, split into three
    /// ranges: start cap only, start cap plus a growing middle, or full middle plus a growing end
    /// cap. With islock the experience is forced to 0, which shows the empty start state.
    /// </summary>
    void XPEffectNext(bool islock = false)
    {

        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        int preLvel = characterProfile.CurMonster.PreLevel;
        int curLvel = characterProfile.CurMonster.Level;

        int preexp = characterProfile.CurMonster.PreExperience;

        int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);
        int _exp = monsterProfile != null ? monsterProfile.Experience : 0;
        // The requirement is looked up with CurMonster.Level, while the experience comes from the
        // selected monster's profile.
        MonsterLevelInfo _id = MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(id, curLvel);
        if (islock)
        {
            _exp = 0;
        }
        float _sliderValue = (float)_exp / (float)_id.EXP;
        // Below 0.05 only the start cap shows, scaled by r / 0.05; for example r = 0.025 gives
        // scale 0.5.
        if (_sliderValue < 0.05f)
        {
            _characterXP.SetActive(false);
            _characterXPStart.SetActive(true);
            _characterXPEnd.SetActive(false);
            float _s = _sliderValue / 0.05f;
            _characterXPStart.transform.localScale = _s * Vector3.one;
        }
        else if (_sliderValue >= 0.05f && _sliderValue <= 0.9f)
        {
            _characterXP.SetActive(true);
            _characterXPStart.SetActive(true);
            _characterXPEnd.SetActive(false);
            _characterXPStart.transform.localScale = Vector3.one;

            // Linear map with _b chosen so r = 0.9 gives x-scale 1.0: s = 1.1647059 * r + (1 -
            // 1.0482353). So r = 0.05 gives about 0.01 and r = 0.5 about 0.534.
            float _k = 1.1647059f;
            float _b = 1.0f - 0.9f * _k;

            float _s = _k * _sliderValue + _b;
            _characterXP.transform.localScale = new Vector3(_s, 1f, 1f);
        }
        else if (_sliderValue > 0.9f)
        {
            _characterXP.SetActive(true);
            _characterXPStart.SetActive(true);
            _characterXPEnd.SetActive(true);
            _characterXPStart.transform.localScale = Vector3.one;
            _characterXP.transform.localScale = Vector3.one;

            // End cap x-scale is r / 9 + 8 / 9, so r = 0.9 gives about 0.989 and r = 1.0 gives
            // exactly 1.0.
            float _k = 0.11111111f;
            float _b = 1.0f - _k;
            float _s = _k * _sliderValue + _b;

            _characterXPEnd.transform.localScale = new Vector3(_s, 1f, 1f);
        }

    }

    //energe
    void RefreshEnerge()
    {
        // Syncs the selected monster's rest state and countdown with its fatigue. Below the limit
        // the countdown starts. At zero fatigue the monster enters rest; above zero, or at the
        // limit, it leaves rest.
        int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
        // Seeds the rest flag so the dictionary indexer reads below cannot throw
        // KeyNotFoundException.
        if (!_monsterRest.ContainsKey(Global.inSelectionMonster))
        {
            _monsterRest.Add(Global.inSelectionMonster, false); ;
        }
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);
        // A missing profile is replaced by a new MRMonsterProfile so that fatigue and limit can
        // still be read.
        if (monsterProfile == null)
            monsterProfile = new MRMonsterProfile(id);

        int currentFatige = monsterProfile.currentfatigue;
        // Below the limit the countdown starts. At zero the monster is put into the rest animation
        // and the tired particle plays. Above zero it leaves rest, and the rest particles play
        // only if it was resting before.
        if (currentFatige < monsterProfile.currentfatigueLimit)
        {
            ShowCountDown(monsterProfile);
            if (currentFatige == 0)
            {
                _monsterRest[Global.inSelectionMonster] = true;
                if (_monsterSelection.RandomAnimations.ContainsKey(Global.inSelectionMonster))
                {
                    _monsterSelection.RandomAnimations[Global.inSelectionMonster].SetRest(true, RandomState.RS_Rest);
                   
                    MonsterSelection._tiredParticle.Play();
                }
            }
            else
            {
                if (_monsterRest[Global.inSelectionMonster])
                {
                    foreach (ParticleSystem _p in _restParticles)
                    {
                        _p.Play();
                    }
                }
                _monsterRest[Global.inSelectionMonster] = false;
                if (_monsterSelection.RandomAnimations.ContainsKey(Global.inSelectionMonster))
                {
                    _monsterSelection.RandomAnimations[Global.inSelectionMonster].SetRest(false, RandomState.RS_Rest);
                    MonsterSelection._tiredParticle.Stop();
                }
            }

        }
        else
        {
            // At the limit no countdown is needed; the monster leaves rest the same way as in the
            // branch above.
            CountDown.SetActive(false);
            if (_monsterRest[Global.inSelectionMonster])
            {
                foreach (ParticleSystem _p in _restParticles)
                {
                    _p.Play();
                }
            }
            _monsterRest[Global.inSelectionMonster] = false;
            if (_monsterSelection.RandomAnimations.ContainsKey(Global.inSelectionMonster))
            {
                _monsterSelection.RandomAnimations[Global.inSelectionMonster].SetRest(false, RandomState.RS_Rest);
                MonsterSelection._tiredParticle.Stop();
            }
        }
    }

    /// <summary>
    /// Does the same rest and countdown sync as RefreshEnerge, then lights or empties energy slots
    /// to match fatigue. It only acts while the energy bar is spawned.
    /// </summary>
    void RefreshEnergy()
    {
        if (!_isEnergySpawn)
        {
            return;
        }
        int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
        if (!_monsterRest.ContainsKey(Global.inSelectionMonster))
        {
            _monsterRest.Add(Global.inSelectionMonster, false); ;
        }
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);
        // Unlike RefreshEnerge, a missing profile counts as full (fatigue = limit). No countdown
        // starts, and the slots below the limit are lit.
        int currentFatige = 0;
        if (monsterProfile == null)
        {
            monsterProfile = new MRMonsterProfile(id);
            currentFatige = monsterProfile.currentfatigueLimit;
        }
        else
        {
            currentFatige = monsterProfile.currentfatigue;
        }


        if (currentFatige < monsterProfile.currentfatigueLimit)
        {
            ShowCountDown(monsterProfile);
            if (currentFatige == 0)
            {
                _monsterRest[Global.inSelectionMonster] = true;
                if (_monsterSelection.RandomAnimations.ContainsKey(Global.inSelectionMonster))
                {
                    _monsterSelection.RandomAnimations[Global.inSelectionMonster].SetRest(true, RandomState.RS_Rest);
                   
                    MonsterSelection._tiredParticle.Play();
                }
            }
            else
            {
                if (_monsterRest[Global.inSelectionMonster])
                {
                    foreach (ParticleSystem _p in _restParticles)
                    {
                        _p.Play();
                    }
                }
                _monsterRest[Global.inSelectionMonster] = false;
                if (_monsterSelection.RandomAnimations.ContainsKey(Global.inSelectionMonster))
                {
                    _monsterSelection.RandomAnimations[Global.inSelectionMonster].SetRest(false, RandomState.RS_Rest);
                    MonsterSelection._tiredParticle.Stop();
                }
            }

        }
        else
        {
            CountDown.SetActive(false);
            if (_monsterRest[Global.inSelectionMonster])
            {
                foreach (ParticleSystem _p in _restParticles)
                {
                    _p.Play();
                }
            }
            _monsterRest[Global.inSelectionMonster] = false;
            if (_monsterSelection.RandomAnimations.ContainsKey(Global.inSelectionMonster))
            {
                _monsterSelection.RandomAnimations[Global.inSelectionMonster].SetRest(false, RandomState.RS_Rest);
                MonsterSelection._tiredParticle.Stop();
            }
        }





        // Slots below fatigue should be on and the rest off. Example: with fatigue 3, a lit slot 4
        // plays EnergyUse and an unlit slot 1 plays EnergyGain; slots already in the right state
        // are left alone.
        for (int i = 0; i < ENERGYBARCOUNT; i++)
        {
            if (_energyPFXList[i].On && i > currentFatige - 1)
            {
                _energyPFXList[i].EnergyUse(this);
            }
            else if (!_energyPFXList[i].On && i <= currentFatige - 1)
            {
                _energyPFXList[i].EnergyGain(this);
            }
        }
    }

    /// <summary>
    /// Starts the exercise timer if the selected monster is exercising and puts its animation into
    /// or out of the exercise state. It does nothing unless the selection has a RandomAnimations
    /// entry.
    /// </summary>
    public void RefreshExercise()
    {
        int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);
        if (monsterProfile == null)
            monsterProfile = new MRMonsterProfile(id);
        if (_monsterSelection.RandomAnimations.ContainsKey(Global.inSelectionMonster))
        {
            if (monsterProfile.InExercise)
            {
                // StopAllCoroutines also cancels a running countdown or energy spawn, so only the
                // new exercise timer keeps running.
                StopAllCoroutines();
                StartCoroutine(UpdateExerciseTime(monsterProfile));

            }
            _monsterSelection.RandomAnimations[Global.inSelectionMonster].SetRest(monsterProfile.InExercise, RandomState.RS_Exercise);
        }

    }

    /// <summary>
    /// Activates the energy bar and spawns each slot up to the fatigue limit, one every 0.075 s,
    /// lit for slots below current fatigue. Example: limit 5 and fatigue 2 spawn slots 0 and 1 on
    /// and 2 to 4 off over about 0.375 s. A limit above ENERGYBARCOUNT would index past
    /// _energyPFXList.
    /// </summary>
    public IEnumerator StartEnergySpawn()
    {
        _isEnergySpawn = true;
        _energyBarPFX.SetActive(true);
        int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
        MRCharacterProfile characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        MRMonsterProfile monsterProfile = characterProfile.GetMRMonsterProfile(id);
                //fatigue
        int _fatiguelimit = 0;
        int _currentFatige = 0;
        if (monsterProfile == null)
        {
            monsterProfile = new MRMonsterProfile(id);
            _fatiguelimit = monsterProfile.currentfatigueLimit;
            _currentFatige = _fatiguelimit;
        }
        else
        {
            // CheckFatigueLimit runs before the limit is read, so the slot count uses its result.
            monsterProfile.CheckFatigueLimit();
            _fatiguelimit = monsterProfile.currentfatigueLimit;
            _currentFatige = monsterProfile.currentfatigue;
        }

        for (int i = 0; i < _fatiguelimit; i++)
        {
            if (i < _currentFatige)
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
    /// Clears the spawn flag, stops every slot's particles and hides the bar. It stops all
    /// ENERGYBARCOUNT slots, not only those up to the limit.
    /// </summary>
    public void StopEnergySpawn()
    {
        _isEnergySpawn = false;
        for (int i = 0; i < ENERGYBARCOUNT; i++)
        {
            _energyPFXList[i].StopAll();
        }
        _energyBarPFX.SetActive(false);
    }

    private void OnCompleteMoveScreen()
    {
        StartCoroutine(StartEnergySpawn());

    }

    /// <summary>
    /// Shows the countdown and restarts its coroutine. StopAllCoroutines also cancels the exercise
    /// timer and any energy spawn in progress.
    /// </summary>
    void ShowCountDown(MRMonsterProfile monsterProfile)
    {
        CountDown.SetActive(true);

        StopAllCoroutines();
        StartCoroutine(Updatetime(monsterProfile));

    }

    //count down part
    int currentFatige = -1;
    /// <summary>
    /// Countdown tick. Remaining time is recoverendtime minus now, from UnbiasedTime. Each tick
    /// updates the "mm:ss" label, refreshes energy and user info when fatigue changed, and starts a
    /// new copy of itself after one second until fatigue reaches the limit.
    /// </summary>
    IEnumerator Updatetime(MRMonsterProfile monsterProfile)
    {
        int _currentFatige = monsterProfile.currentfatigue;

        if (_currentFatige < monsterProfile.currentfatigueLimit)
        {
            // Example: if recovery ends 125 s from now, _dtime is -125, _time is 125, giving 2 min
            // 5 s and the label "02:05". When _time is 0 or less the label keeps its last text.
            double _dtime = (UnbiasedTime.Instance.Now() - MRGameUtility.GetFromUTCTime(monsterProfile.recoverendtime)).TotalSeconds;
            int _time = -(int)_dtime;
            if (_time > 0)
            {
                int _min = _time / 60;
                int _second = _time % 60;
                // The field currentFatige starts at -1, so the first tick always refreshes. Later
                // ticks refresh only on a change, which stops the nested ShowCountDown restart
                // from refreshing again.
                if (currentFatige != _currentFatige)
                {
                    currentFatige = _currentFatige;
                    RefreshEnerge();
                    RefreshEnergy();
                    RefreshUserInfo();
                }
                
                string _minStr;
                if (_min < 10)
                {
                    _minStr = "0" + _min.ToString();
                }
                else
                {
                    _minStr = _min.ToString();
                }

                string _secondStr;
                if (_second < 10)
                {
                    _secondStr = "0" + _second.ToString();
                }
                else
                {
                    _secondStr = _second.ToString();
                }

                _timeCount.text = _minStr + ":" + _secondStr;
            }
            yield return new WaitForSeconds(1f);
            // The loop is a chain: each tick starts the next one. It ends when fatigue reaches the
            // limit or when StopAllCoroutines runs.
            StartCoroutine(Updatetime(monsterProfile));
        }
        else
        {
            
            // Fatigue is full: the countdown is hidden and energy and user info are refreshed one
            // last time.
            CountDown.SetActive(false);
            RefreshEnerge();
            RefreshEnergy();
            RefreshUserInfo();
        }

        yield return null;
    }

    /// <summary>
    /// Exercise tick. While the monster is exercising, it writes the remaining time to
    /// ExerciseTime, ExerciseTimeInSeconds and the optional label, then starts a new copy after one
    /// second. When exercise ends it calls RefreshXpBar(true) to restore the bars.
    /// </summary>
    IEnumerator UpdateExerciseTime(MRMonsterProfile monsterProfile)
    {
        if (monsterProfile.InExercise)
        {
            // Remaining seconds are RestEndTime minus now. For example, 61 s gives "01:01". At 0
            // or less the stored values keep their last setting.
            double _dtime = (UnbiasedTime.Instance.Now() - monsterProfile.RestEndTime).TotalSeconds;
            int _time = -(int)_dtime;
            if (_time > 0)
            {
                int _min = _time / 60;
                int _second = _time % 60;

                string _minStr;
                if (_min < 10)
                {
                    _minStr = "0" + _min.ToString();
                }
                else
                {
                    _minStr = _min.ToString();
                }

                string _secondStr;
                if (_second < 10)
                {
                    _secondStr = "0" + _second.ToString();
                }
                else
                {
                    _secondStr = _second.ToString();
                }

                _exerciseTime = _minStr + ":" + _secondStr;
                if (_exerciseCount != null)
                {
                    _exerciseCount.text = _minStr + ":" + _secondStr;
                }
                _exerciseTimeInSeconds = _time;
            }

            yield return new WaitForSeconds(1f);
            StartCoroutine(UpdateExerciseTime(monsterProfile));
        }
        else//end
        {
            // Exercise is over: the fresh refresh hides the timer and brings back the bars and the
            // energy effect.
            RefreshXpBar(true);
        }
        yield return null;
    }

    /// <summary>
    /// Slides the XP bars and the countdown in (forward) or out (reverse). Forward starts the
    /// energy spawn unless the monster is exercising. Reverse tears down the energy effect and
    /// hides the exercise timer.
    /// </summary>
    public void Tween(bool isforward)
    {
        if (isforward)
        {
            // Positioning needs the scene bar where it is shown, so it runs only on the first
            // forward tween.
            if(!_isFirst)
            {
                _isFirst = true;
                InitMonsterInfoLabelPos();
            }
            _xpbarTween.PlayForward();
            _characterTween.PlayForward();

            _countDownTween.PlayForward();
           
            // The profile is used without a null check here, so the selected monster must have
            // one.
            if (!Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START).InExercise)
            {
                 StartCoroutine(StartEnergySpawn());
            }
            else
            {
                StopEnergySpawn();
            }
        }
        else
        {
            
            _xpbarTween.PlayReverse();
            _characterTween.PlayReverse();

            _countDownTween.PlayReverse();
            
            StopEnergySpawn();
            MRHelper.MRHideController(_upgradeTimeObj);

        }
    }
    bool _isFirst;
    ParticleSystem[] _restParticles;

    /// <summary>
    /// Runs each frame to check for a tap on the energy bar.
    /// </summary>
    public override void MRUpdate()
    {
        ClickEnergeBar();
    }

    /// <summary>
    /// Refreshes currency, tries, player level, XP texture, avatar and friend points from the user
    /// profile. Changes since the last refresh are shown with the floating labels.
    /// </summary>
    public void RefreshUserInfo()
    {
        int _character = Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel;
        int _characterCurrentExp = Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience;
        
            int currentFtige=0;
        // If CurMonster's id differs from the selected monster's id, tries show CurMonster's
        // fatigue limit; otherwise they show CurMonster's current fatigue.
        if(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID!=MonsterInfoMgr.GetInstance().getInfoById(Global.inSelectionMonster+Global.MONSTER_INDEX_START).Id){
        currentFtige=Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigueLimit;
        }else{
       currentFtige= Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue;
        }
        // Fraction of the player's level completed; for example 30 of 120 XP gives 0.25, which
        // becomes the texture's x offset.
        float _expRatio = (float)_characterCurrentExp / (float)GrowUpInfoMgr.GetInstance().GetExpByLevel(_character);
        // Both Show calls compare new values with the labels' current text, so they must run
        // before the labels are overwritten below.
        ShowAddCoinAndGold();
        ShowAddTries(currentFtige);
        _coinLabel.text = Singleton<MRData>.Instance.UserProfile.NormalCurrency.ToString();
        _goldLabel.text = Singleton<MRData>.Instance.UserProfile.SpecialCurrency.ToString();
        _triesLabel.text = currentFtige.ToString();
        _levelLabel.text = _character.ToString();
        _expMaterial.SetTextureOffset("_MainTex", new Vector2(_expRatio, 0f));
        if (Global.PlayerTexture != null)
        {
            _playerProfile.mainTexture = Global.PlayerTexture;
        }
        if (_friendPointLabel != null)
        {
            _friendPointLabel.text = Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
        }
    }

    /// <summary>
    /// Shows coin and gold changes as the new currency minus the value parsed from each label. A
    /// label whose text is not an integer makes int.Parse throw.
    /// </summary>
    private void ShowAddCoinAndGold()
    {
        int _coinChange = Singleton<MRData>.Instance.UserProfile.NormalCurrency - int.Parse(_coinLabel.text);
        int _goldChange = Singleton<MRData>.Instance.UserProfile.SpecialCurrency - int.Parse(_goldLabel.text);

        if (_coinChange != 0)
        {
            // Positive changes get a "+" and negative ones keep their minus sign: label 100 and
            // currency 150 give "+50", currency 80 gives "-20".
            _addCoinLabel.text = (_coinChange <= 0 ? string.Empty : "+") + _coinChange;
            _addCoinTweenC.ResetToBeginning();
            _addCoinTweenC.PlayForward();

            // Gains play the position tween forward and losses play it in reverse, so the
            // indicator moves in opposite directions.
            if (_coinChange > 0)
            {
                _addCoinTweenP.PlayForward();
                _addCoinTweenP.ResetToBeginning();
                _addCoinTweenP.PlayForward();
            }
            else
            {
                _addCoinTweenP.PlayReverse();
                _addCoinTweenP.ResetToBeginning();
                _addCoinTweenP.PlayReverse();
            }
        }

        if (_goldChange != 0)
        {
            _addGoldLabel.text = (_goldChange <= 0 ? string.Empty : "+") + _goldChange;
            _addGoldTweenC.ResetToBeginning();
            _addGoldTweenC.PlayForward();

            if (_goldChange > 0)
            {
                _addGoldTweenP.PlayForward();
                _addGoldTweenP.ResetToBeginning();
                _addGoldTweenP.PlayForward();
            }
            else
            {
                _addGoldTweenP.PlayReverse();
                _addGoldTweenP.ResetToBeginning();
                _addGoldTweenP.PlayReverse();
            }
        }

    }

    /// <summary>
    /// Same change display as ShowAddCoinAndGold, comparing the given tries value with the number
    /// in _triesLabel.
    /// </summary>
    private void ShowAddTries(int currentValue)
    {
        int _triesChange = currentValue - int.Parse(_triesLabel.text);

        if (_triesChange != 0)
        {
            _addTriesLabel.text = (_triesChange <= 0 ? string.Empty : "+") + _triesChange;
            _addTriesTweenC.ResetToBeginning();
            _addTriesTweenC.PlayForward();

            if (_triesChange > 0)
            {
                _addTriesTweenP.PlayForward();
                _addTriesTweenP.ResetToBeginning();
                _addTriesTweenP.PlayForward();
            }
            else
            {
                _addTriesTweenP.PlayReverse();
                _addTriesTweenP.ResetToBeginning();
                _addTriesTweenP.PlayReverse();
            }
        }
    }

    private void OnLimitSaleButtonClick(GameObject obj)
    {
        _uiManager.openPopUI(MRUIType.UISaleOffer, 0f, true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
    }

    /// <summary>
    /// Opens the coin shop popup with the select sound when pressCheck accepts the press. The gold,
    /// tries and profile handlers below follow the same pattern with their own popups.
    /// </summary>
    public void OnAddCoinBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UICoinShop, 0f, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    public void OnAddGoldBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UICrystalShop, 0f, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    public void OnAddTiresBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
           
            _uiManager.openPopUI(MRUIType.UITiresShop, 0f, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }

    public void OnPlayerProfileBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UIUserInfo, 0f, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
        }
    }
    /// <summary>
    /// Opens the tip panel as a top UI and shows localized text 438 in it.
    /// </summary>
    public void OnFriendPointAddBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.openTopUI(MRUIType.UITip, 0f, true);
            string s = Singleton<MRLanguage>.Instance.GetText(438);
            ((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(s, false, null);
        }
    }

    /// <summary>
    /// While a touch or the left mouse button is held, casts a ray from the background camera. A
    /// hit on the "EnergyBar_PFX" collider opens the tries shop; this repeats each frame the press
    /// lasts.
    /// </summary>
    private void ClickEnergeBar()
    {
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            // A tap only counts when the energy bar is active, none of the listed popups is open,
            // the UI camera's event mask equals exactly 512, and the tutorial is finished.
            if (_energyBarPFX.activeSelf && !((MRUIMonsterInfo)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIMonsterInfo)]).gameObject.activeSelf &&
                !((MRUIShopMgr)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIShop)]).gameObject.activeSelf &&
                !((MRUITiresShop)this._uiManager.UIs[Convert.ToInt32(MRUIType.UITiresShop)]).gameObject.activeSelf &&
                !((MRCoinShop)this._uiManager.UIs[Convert.ToInt32(MRUIType.UICoinShop)]).gameObject.activeSelf &&
                !((MRUIPowerUpList)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIPowerUpList)]).gameObject.activeSelf &&
                !((MRUIBuyCoin)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIBuyCoin)]).gameObject.activeSelf &&
                !((MRUITutorial)this._uiManager.UIs[Convert.ToInt32(MRUIType.UITutorial)]).gameObject.activeSelf &&
                !((MRCrystalShop)this._uiManager.UIs[Convert.ToInt32(MRUIType.UICrystalShop)]).gameObject.activeSelf &&
                !((MRUILevelUpSkill)this._uiManager.UIs[Convert.ToInt32(MRUIType.UILevelUpSkill)]).gameObject.activeSelf &&
                !((MRUIConfirmDialog)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIConfirm)]).gameObject.activeSelf &&
                !((MRUITryMonster)this._uiManager.UIs[Convert.ToInt32(MRUIType.UITryMonster)]).gameObject.activeSelf &&
                !((MRUIPurchasedMonster)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIMonsterPurchased)]).gameObject.activeSelf &&
                !((MRUITransaction)this._uiManager.UIs[Convert.ToInt32(MRUIType.UITransaction)]).gameObject.activeSelf &&
                !((MRUITipPanel)this._uiManager.UIs[Convert.ToInt32(MRUIType.UITip)]).gameObject.activeSelf &&
                (int)_uiManager.mUICamera.eventReceiverMask == 512 &&
                Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished)
            {
                Vector3 _screenPos = Vector3.zero;

                // Handheld devices use the first touch and desktops use the mouse. On other device
                // types the position stays at zero.
                if (SystemInfo.deviceType == DeviceType.Handheld)
                {
                    _screenPos = Input.touches[0].position;
                }
                else if (SystemInfo.deviceType == DeviceType.Desktop)
                {
                    _screenPos = Input.mousePosition;
                }


                Ray _ray = cameraGO.GetComponent<Camera>().ScreenPointToRay(_screenPos);
                RaycastHit _hit;
                // The ray is limited to 100 units, and only the first collider hit is checked by
                // name.
                if (Physics.Raycast(_ray, out _hit, 100f))
                {
                    string _name = _hit.collider.gameObject.name;
                    if (_name == "EnergyBar_PFX")
                    {
                        _uiManager.openPopUI(MRUIType.UITiresShop, 0f, true);
                    }
                }
            }
        }
    }
}
