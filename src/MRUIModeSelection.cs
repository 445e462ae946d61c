/*
 * Drives the mode selection screen that leads to the campaign or challenge level lists. MRStart
 * gathers cameras, camera anchor objects, buttons, the challenge unlock effect, and the Levels
 * groups owned by the stage and endless screens, then places this panel and wires the button
 * handlers. MREnter greys out or unlocks the challenge button depending on whether the last
 * chapter-1 level is locked. Each button switches the active UI through changeUI, tweens both
 * cameras over one second, and plays the title sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MRUIModeSelection : MRUINormalBase
{
    Camera _camera;
    GameObject _backgroundCamera;

    GameObject _camPos_00;
    GameObject _camPos_01;
    GameObject _camPos_01_5;
    GameObject _camPos_02;

    GameObject _backBtn;
    GameObject _campaignBtn;
    GameObject _challengeBtn;

    ParticleSystem[] _challengeUnlockParticle;
    GameObject _challengeUnlockLabel;
    UILabel _challengeLabel;

    GameObject _guiLock;
    Dictionary<int, LevelInfo> _levels = new Dictionary<int, LevelInfo>();
    
    GameObject _endlessLevels, _stageLevels;

    /// <summary>
    /// _uiOrderPre is the base slot index. Positions are slot times MRUILogo._width, and after
    /// MRStart _uiOrder holds 4.
    /// </summary>
    int _uiOrderPre = 1;
    int _uiOrder = 1;

    public override void MRStart()
    {
        base.MRStart();
        // After one MRStart call, the panel sits at slot 4, so with width W it is at x = 4W.
        // ResetUIOrder computes the same x from _uiOrderPre + 3.
        _uiOrder += 3;

        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        _backgroundCamera = _uiManager.bgCamera;

        _camPos_00 = MRSceneObj.Instance.Find("CamPos_00");
        _camPos_01 = MRSceneObj.Instance.Find("CamPos_01");
        _camPos_02 = MRSceneObj.Instance.Find("CamPos_02");
        // This new object holds the midpoint between CamPos_01 and CamPos_02. For example, (0,0,0)
        // and (10,0,0) give (5,0,0). Campaign uses it as the background camera's target.
        _camPos_01_5 = new GameObject("_camPos_01_5");
        _camPos_01_5.transform.localPosition = (_camPos_01.transform.localPosition + _camPos_02.transform.localPosition) * 0.5f;
        _backBtn = MRHelper.FindInChildren(gameObject, "buttonBack", false);
        _campaignBtn = MRHelper.FindInChildren(gameObject, "ButtonCampaign", false);
        _challengeBtn = MRHelper.FindInChildren(gameObject, "ButtonChallenge", false);

        // The unlock effect is looked up under the Challenge child. If it is not found, the
        // particle array and the unlocked label stay unset.
        GameObject challengeUnlockEffect = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "Challenge", false), "LevelUnlockEffect", false);
        if (challengeUnlockEffect != null)
        {
            _challengeUnlockParticle = challengeUnlockEffect.GetComponentsInChildren<ParticleSystem>();
            _challengeUnlockLabel = MRHelper.FindInChildren(challengeUnlockEffect, "Label_unlocked", false);
        }

        if (_challengeBtn != null)
        {
            GameObject challengeLabelObj = MRHelper.FindInChildren(_challengeBtn, "Label_Challenge", false);
            if (challengeLabelObj != null)
                _challengeLabel = challengeLabelObj.GetComponent<UILabel>();
            _guiLock = MRHelper.FindInChildren(_challengeBtn, "gui_lock", true);
        }

        gameObject.transform.localPosition = new Vector3(MRUILogo._width * _uiOrder, 0, 0);

        // Each handler runs its action only when pressCheck accepts the press event it receives.
        UIEventListener.Get(_campaignBtn).onPress = CampaignModeClick;
        if (_challengeBtn != null)
        {
            UIEventListener.Get(_challengeBtn).onPress = ChallengeModeClick;
        }
        UIEventListener.Get(_backBtn).onPress = BackButtonClick;

        // Chapter 1 levels are keyed by number. The code reads _levels[_levels.Count] as the last
        // level, which expects keys 1 to N; for example, 10 levels give key 10.
        _levels = CampaignInfoMgr.GetInstance().GetLevelsByChapter(1);

        // The as-casts yield null when a slot holds a different type. In that case the matching
        // Levels group is not looked up.
        MRUIStage stage = _uiManager.UIs[Convert.ToInt32(MRUIType.UIStage)] as MRUIStage;
        MRUIEndlessSelection endlesss = _uiManager.UIs[Convert.ToInt32(MRUIType.UIEndlessSelection)] as MRUIEndlessSelection;
        if (endlesss != null)
        {
            _endlessLevels = MRHelper.FindInChildren(endlesss.gameObject, "Levels", true);
        }
        if (stage != null)
        {
            _stageLevels = MRHelper.FindInChildren(stage.gameObject, "Levels", true);
        }
    }

    public override void MREnter()
    {
        base.MREnter();
        RefreshUI();
    }

    /// <summary>
    /// Plays every particle and the three tweens on the label together. This uses the effect
    /// objects collected in MRStart.
    /// </summary>
    public void ShowUnlockInfo()
    {
        foreach (ParticleSystem p in _challengeUnlockParticle)
            p.Play();

        _challengeUnlockLabel.GetComponent<TweenColor>().Play();
        _challengeUnlockLabel.GetComponent<TweenPosition>().Play();
        _challengeUnlockLabel.GetComponent<TweenScale>().Play();
    }


    //when return mode selection, its position should reset for login.
    public void ResetUIOrder()
    {
        gameObject.transform.localPosition = new Vector3(MRUILogo._width * (_uiOrderPre + 3), 0, 0);
    }

    void RefreshUI()
    {
        if (_challengeLabel != null)
        {
            // While the last chapter-1 level is locked, the label is greyed and the lock icon
            // shown; otherwise the label is white and the icon hidden.
            if (Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_levels[_levels.Count]))
            {
                _challengeLabel.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                if (_guiLock != null)
                    _guiLock.SetActive(true);
            }
            else
            {
                _challengeLabel.color = Color.white;
                if (_guiLock != null)
                    _guiLock.SetActive(false);
            }
        }
    }

    void BackButtonClick(GameObject obj, bool ispress)
    {
        if (pressCheck(obj, ispress) == true)
        {
            // Going back moves the background camera to CamPos_00 and the menu camera to its local
            // origin.
            _uiManager.changeUI(MRUIType.UILogo, 0);

            iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", _camPos_00.transform.position, "islocal", true));
            iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new Vector3(0, 0, 0), "islocal", true));

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    void CampaignModeClick(GameObject obj, bool ispress)
    {
        if (pressCheck(obj, ispress) == true)
        {
            CampaignEnter();
        }
    }

    public void CampaignEnter()
    {
        // Both groups are switched off before the stage group is turned back on, so the endless
        // group always ends up hidden.
        _endlessLevels.SetActive(false);
        _stageLevels.SetActive(false);

        _stageLevels.SetActive(true);
        _uiManager.changeUI(MRUIType.UIStage, 0);

        iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", _camPos_01_5.transform.position, "islocal", true));
        // Campaign and challenge move the menu camera to the same x, (_uiOrderPre + 1) * W = 2W.
        // They differ only in the background camera's target.
        iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new Vector3((_uiOrderPre + 1) * MRUILogo._width, 0, 0), "islocal", true));
            
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }

    void ChallengeModeClick(GameObject obj, bool ispress)
    {
        if (pressCheck(obj, ispress) == true)
        {
            // A locked challenge ignores the press entirely: there is no UI change, camera move or
            // sound.
            if (Singleton<MRData>.Instance.UserProfile.IsLevelLocked(_levels[_levels.Count]))
            {
                return;
            }

            _endlessLevels.SetActive(true);
            _stageLevels.SetActive(false);

            _uiManager.changeUI(MRUIType.UIEndlessSelection, 0);

            iTween.MoveTo(_backgroundCamera, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", _camPos_02.transform.position, "islocal", true));
            iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", 1f, "position", new Vector3((_uiOrderPre + 1) * MRUILogo._width, 0, 0), "islocal", true));

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }
}
