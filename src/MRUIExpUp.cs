/*
 * Plays the experience-gain animation on a top-level screen. MRStart caches the bar, labels,
 * particles and OK button, and fills them from the stored profile; SetStartExp then replaces those
 * values with the ones to animate from, and MREnter starts the chain. TransferGuiExp slides the
 * bar from one marker to another, then OnCompleteTransfer calls GrowExp, whose iTween value drives
 * OnUpdateGrow until OnCompleteGrow shows the next level and empties the bar. Fill is shown as the
 * x texture offset of the bar material, and a glow particle follows the same fraction along a line
 * between two markers. OK closes this screen and opens the level-up screen.
 */
using UnityEngine;

public class MRUIExpUp : MRUITopBase
{
    private GameObject _guiExpObj;
    private TweenScale _tweenScaleEffect;

    private Vector3 _guiStartPos;
    private Vector3 _guiEndPos;

    private UILabel _characterLevelLabel;

    private MeshRenderer _xpMeshRenderer;
    private UITexture _playerProfileTex;
    private ParticleSystem _energyGrowParticle;

    private Vector3 _growLevelPos = Vector3.zero;
    private ParticleSystem _energyGrowLevelParticle;
    private ParticleSystem _energyLevelUpParticle;
    /// <summary>
    /// _growLevelFactorA and _growLevelFactorB map a fill fraction to an x position as x = A *
    /// fraction + B, so fraction 0 lands on marker Pos_0 and fraction 1 lands on Pos_1.
    /// </summary>
    private float _growLevelFactorA;
    private float _growLevelFactorB;

    private UILabel _expAmountLabel;
    private UILabel _expNextLevelLabel;
    private UILabel _expSlashLabel;

    private GameObject _buttonOK;

    /// <summary>
    /// _startExp and _startLevel hold the values given to SetStartExp; _endExp is the experience
    /// required at that level, and the fill animation runs up to it.
    /// </summary>
    private int _startExp;
    private int _endExp;
    private int _startLevel;

    /// <summary>
    /// Easing, duration and start delay of the slide from the start marker to the end marker in
    /// TransferGuiExp.
    /// </summary>
    public iTween.EaseType TransferType = iTween.EaseType.easeInOutQuad;
    public float TransferTime = 1f;
    public float TransferDelay = 0.5f;

    /// <summary>
    /// GrowTime is the length of the fill from _startExp to _endExp; BackTime is the length of the
    /// bar reset that follows it.
    /// </summary>
    public float GrowTime = 1;
    public float BackTime = 0.5f;

    public override void MRStart()
    {
        _guiExpObj = MRHelper.FindInChildren(this.gameObject, "gui_Exp", false);
        _tweenScaleEffect = _guiExpObj.GetComponent<TweenScale>();

        _guiStartPos = MRHelper.FindInChildren(this.gameObject, "gui_ExpPos00", false).transform.localPosition;
        _guiEndPos = MRHelper.FindInChildren(this.gameObject, "gui_ExpPos01", false).transform.localPosition;

        _characterLevelLabel = MRHelper.FindInChildren(_guiExpObj, "Label_CharacterLevel", false).GetComponent<UILabel>();

        _xpMeshRenderer = MRHelper.FindInChildren(_guiExpObj, "gui_XpBar", false).GetComponent<MeshRenderer>();
        _playerProfileTex = MRHelper.FindInChildren(_guiExpObj, "Sprite_PlayerProfile", false).GetComponent<UITexture>();
        _energyGrowParticle = MRHelper.FindInChildren(_guiExpObj, "PFX_EnergyBar_Glow", false).GetComponent<ParticleSystem>();
        _energyGrowLevelParticle = MRHelper.FindInChildren(_guiExpObj, "PFX_BarLevel", false).GetComponent<ParticleSystem>();
        _energyLevelUpParticle = MRHelper.FindInChildren(_guiExpObj, "PFX_LevelUpGlow", false).GetComponent<ParticleSystem>();

        // With Pos_0 at x -100 and Pos_1 at x 100, B is -100 and A is 200, so a half-full bar puts
        // the particle at x 0.
        float a, b;
        a = MRHelper.FindInChildren(_guiExpObj, "Pos_0", false).transform.localPosition.x;
        b = MRHelper.FindInChildren(_guiExpObj, "Pos_1", false).transform.localPosition.x;
        _growLevelFactorB = a;
        _growLevelFactorA = b - a;

        _expAmountLabel = MRHelper.FindInChildren(this.gameObject, "Label_ExpAmount", false).GetComponent<UILabel>();
        _expNextLevelLabel = MRHelper.FindInChildren(this.gameObject, "Label_ExpNextLvl", false).GetComponent<UILabel>();
        _expSlashLabel = MRHelper.FindInChildren(this.gameObject, "Label_Slash", false).GetComponent<UILabel>();

        // GetComponentsInChildren skips inactive objects, so the OK button must be active at this
        // point; if several colliders are named buttonOK, the last one found is kept.
        BoxCollider[] colliders = this.gameObject.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider bc in colliders)
        {
            if (bc.name == "buttonOK")
            {
                _buttonOK = bc.gameObject;
            }
        }

        UIEventListener.Get(_buttonOK).onClick = OnOkButtonClick;

        // Init uses every reference found above, so it has to stay after the lookups.
        Init();

        base.MRStart();
    }

    /// <summary>
    /// Puts the bar at its start marker and fills level, portrait, labels and bar from the stored
    /// profile; SetStartExp can later overwrite these values.
    /// </summary>
    private void Init()
    {
        _guiExpObj.transform.localPosition = _guiStartPos;

        _characterLevelLabel.text = Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel.ToString();

        if (Global.PlayerTexture != null)
        {
            _playerProfileTex.mainTexture = Global.PlayerTexture;
        }

        float exp = Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience;
        _expAmountLabel.text = exp.ToString();
        float nextLevelExp = GrowUpInfoMgr.GetInstance().GetExpByLevel(Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel);
        _expNextLevelLabel.text = nextLevelExp.ToString();

        // The fill fraction is experience over the amount needed for the current level; for
        // example, 30 of 120 gives an x offset of 0.25.
        _xpMeshRenderer.material.SetTextureOffset("_MainTex", new Vector2(exp / nextLevelExp, 0f));
    }

    public override void MREnter()
    {
        // After the base entry, the results screen's own experience bar is hidden while this
        // screen shows one; MRLeave turns it back on.
        base.MREnter();

        ((MRUIWinLose)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UIWinLose)]).SetGuiExpObjActive(false);

        TransferGuiExp();
    }

    public override void MRLeave()
    {
        base.MRLeave();

        ((MRUIWinLose)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UIWinLose)]).SetGuiExpObjActive(true);
    }

    public override void MRReset()
    {
        base.MRReset();
    }

    public override void MRUpdate()
    {
        base.MRUpdate();
    }

    private void OnOkButtonClick(GameObject obj)
    {
        // Leaves for the level-up screen; the click sound plays on the main camera's object.
        _uiManager.hideTopUI(MRUIType.UIExpUp, 0f);
        _uiManager.openTopUI(MRUIType.UILevelUp, 0.2f);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Clic, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// exp传输
    /// </summary>
    private void TransferGuiExp()
    {
        // The button and the numbers stay hidden while the bar moves; OnCompleteTransfer brings
        // the labels back and OnCompleteGrow brings the button back.
        _buttonOK.SetActive(false);

        _expAmountLabel.gameObject.SetActive(false);
        _expNextLevelLabel.gameObject.SetActive(false);
        _expSlashLabel.gameObject.SetActive(false);

        // Resetting the position lets the slide replay from the start each time the screen is
        // entered.
        _guiExpObj.transform.localPosition = _guiStartPos;

        if (_tweenScaleEffect != null)
        {
            _tweenScaleEffect.ResetToBeginning();
            _tweenScaleEffect.PlayForward();
        }

        // When the move ends, iTween calls OnCompleteTransfer on this object by name, so renaming
        // that method breaks the chain.
        iTween.MoveTo(_guiExpObj, iTween.Hash("easeType", TransferType,
                                                "time", TransferTime,
                                                "delay", TransferDelay,
                                                "position", _guiEndPos,
                                                "islocal", true,
                                                "onComplete", "OnCompleteTransfer",
                                                "onCompleteTarget", this.gameObject));
    }

    private void OnCompleteTransfer()
    {
        //显示文字标签
        _expAmountLabel.gameObject.SetActive(true);
        _expNextLevelLabel.gameObject.SetActive(true);
        _expSlashLabel.gameObject.SetActive(true);

        GrowExp();
    }

    /// <summary>
    /// Must run after MRStart, which finds the labels and bar, and before MREnter, so that GrowExp
    /// animates from these values. For example, exp 30 at a level needing 120 shows 30 / 120 and a
    /// bar offset of 0.25.
    /// </summary>
    public void SetStartExp(int exp, int level)
    {
        _startExp = exp;
        _startLevel = level;
        _endExp = GrowUpInfoMgr.GetInstance().GetExpByLevel(_startLevel);

        _characterLevelLabel.text = _startLevel.ToString();
        _expAmountLabel.text = _startExp.ToString();
        _expNextLevelLabel.text = _endExp.ToString();

        _xpMeshRenderer.material.SetTextureOffset("_MainTex", new Vector2((float)_startExp / (float)_endExp, 0f));
    }

    /// <summary>
    /// exp成长动画
    /// </summary>
    private void GrowExp()
    {
        _energyGrowParticle.Play();

        // The particle's y and z are saved so that only x changes during the fill.
        _growLevelPos = _energyGrowLevelParticle.transform.localPosition;
        _energyGrowLevelParticle.transform.localPosition = new Vector3(_growLevelFactorA * ((float)_startExp / (float)_endExp) + _growLevelFactorB,
                                                                        _growLevelPos.y, _growLevelPos.z);
        _energyGrowLevelParticle.Play();

        // Counts from _startExp to _endExp over GrowTime, calling OnUpdateGrow at each step and
        // OnCompleteGrow at the end; both are found by name.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", _startExp,
                                                    "to", _endExp,
                                                    "time", GrowTime,
                                                    "onupdate", "OnUpdateGrow",
                                                    "onComplete", "OnCompleteGrow",
                                                    "onCompleteTarget", this.gameObject));
    }

    /// <summary>
    /// Keeps particle, bar and number in step with the animated value; when value equals _endExp
    /// the fraction is 1 and the particle reaches Pos_1.
    /// </summary>
    private void OnUpdateGrow(int value)
    {
        _energyGrowLevelParticle.transform.localPosition = new Vector3(_growLevelFactorA * ((float)value / (float)_endExp) + _growLevelFactorB,
                                                                        _growLevelPos.y, _growLevelPos.z);

        _xpMeshRenderer.material.SetTextureOffset("_MainTex", new Vector2((float)value / (float)_endExp, 0f));
        _expAmountLabel.text = value.ToString();
    }

    /// <summary>
    /// Runs when the fill reaches _endExp, so it shows one level above _startLevel and zero
    /// experience toward the level after that.
    /// </summary>
    private void OnCompleteGrow()
    {
        _energyGrowLevelParticle.Stop();
        _energyGrowParticle.Stop();
        _energyLevelUpParticle.Play();

        _characterLevelLabel.text = (_startLevel + 1).ToString();

        _expAmountLabel.text = 0.ToString();
        _expNextLevelLabel.text = GrowUpInfoMgr.GetInstance().GetExpByLevel(_startLevel + 1).ToString();

        // Sweeps the bar offset from full back to empty over BackTime through OnUpdateBack.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1d, "to", 0, "time", BackTime, "onupdate", "OnUpdateBack"));

        // OK only becomes usable once the whole animation has finished.
        _buttonOK.SetActive(true);
    }

    private void OnUpdateBack(float value)
    {
        _xpMeshRenderer.material.SetTextureOffset("_MainTex", new Vector2(value, 0f));
    }
}
