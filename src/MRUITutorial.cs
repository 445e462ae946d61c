using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The menu tutorial. It listens to UIManager: each time a screen is entered it plays, in table
/// order, the steps of the tutorial table written for that screen and the player's tutorial
/// progress, and stays shown meanwhile. Input stays on the screen's layer, so the player presses
/// the screen's own buttons; a tap anywhere moves a dialog on.
/// </summary>
public class MRUITutorial : MRUIPopBase, UIManager.Listener
{
    [SerializeField] private UILabel _dialogLabel;
    [SerializeField] private GameObject _hand;

    private MRUITutorialStep _currentStep;
    private List<Collider> _disabledColliders = new List<Collider>();

    public override void MRStart()
    {
        base.MRStart();
        _uiManager.addListener(this);
    }

    public override void MRLeave()
    {
        base.MRLeave();
        Stop();
    }

    /// <summary>
    /// Ends the steps in progress and gives the buttons back. The tutorial is not entered as a
    /// popup, so the screen below stays UIManager's CurrentActiveUI.
    /// </summary>
    private void Stop()
    {
        StopAllCoroutines();
        _currentStep = null;
        EnableAllButtons();
        _hand.SetActive(false);
        _dialogLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// True while a step lets the tutorial pick the monster, so the selection cannot be dragged.
    /// </summary>
    public bool AutoSelectMonster()
    {
        return _currentStep is BuyMonsterStep || _currentStep is TryMonsterStep;
    }

    public void onEnterUI(MRUIType uiType, MRUIBase ui)
    {
        Stop();
        MRHelper.MRHideController(gameObject);
        MRTutorialProgress progress = Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress;
        List<MRUITutorialStep> steps = new List<MRUITutorialStep>();
        foreach (TutorialStepInfo info in TutorialInfoMgr.GetInstance().Infos)
        {
            if (info.UI == uiType && info.ShowsForProgress(progress) && info.TutorialStep != null)
            {
                steps.Add(info.TutorialStep);
            }
        }
        if (steps.Count > 0)
        {
            MRHelper.MRShowController(gameObject);
            StartCoroutine(Play(steps));
        }
    }

    public void onLeaveUI(MRUIType uiType, MRUIBase ui) { }
    public void onShowPopupUI(MRUIType uiType, MRUIBase ui) { }
    public void onHidePopupUI(MRUIType uiType, MRUIBase ui) { }

    private IEnumerator Play(List<MRUITutorialStep> steps)
    {
        foreach (MRUITutorialStep step in steps)
        {
            // A condition that does not hold ends this screen's tutorial.
            if (!step.Holds())
            {
                break;
            }
            _currentStep = step;
            yield return step.Run(this);
        }
        Stop();
        MRHelper.MRHideController(gameObject);
    }

    private IEnumerator WaitForTap()
    {
        // The tap that started the step is not counted.
        yield return null;
        while (!Input.GetMouseButtonDown(0))
        {
            yield return null;
        }
    }

    private void DisableAllButtonsExcept(GameObject button)
    {
        foreach (Collider collider in _uiManager.GetComponentsInChildren<Collider>())
        {
            if (collider.enabled && collider.gameObject != button)
            {
                collider.enabled = false;
                _disabledColliders.Add(collider);
            }
        }
    }

    private void EnableAllButtons()
    {
        foreach (Collider collider in _disabledColliders)
        {
            if (collider != null)
            {
                collider.enabled = true;
            }
        }
        _disabledColliders.Clear();
    }

    public class MRUITutorialStep
    {
        public virtual bool Holds() { return true; }
        public virtual IEnumerator Run(MRUITutorial tutorial) { yield break; }
    }

    /// <summary>
    /// Shows each text in turn; a tap shows the next.
    /// </summary>
    public class DialogStep : MRUITutorialStep
    {
        private string[] _texts;
        public DialogStep(string[] texts) { _texts = texts; }

        public override IEnumerator Run(MRUITutorial tutorial)
        {
            tutorial._dialogLabel.gameObject.SetActive(true);
            foreach (string text in _texts)
            {
                tutorial._dialogLabel.text = text;
                yield return tutorial.WaitForTap();
            }
            tutorial._dialogLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits for a click on the named button of a screen; every other button stays disabled
    /// until EnableAllButton or the end of the tutorial. handNormalClick shows the hand on it.
    /// </summary>
    public class ButtonStep : MRUITutorialStep
    {
        private MRUIType _ui;
        private string _button;
        private bool _handNormalClick;
        private bool _clicked;

        public ButtonStep(MRUIType ui, string button, bool handNormalClick)
        {
            _ui = ui;
            _button = button;
            _handNormalClick = handNormalClick;
        }

        public override IEnumerator Run(MRUITutorial tutorial)
        {
            GameObject button = MRHelper.FindInChildren(tutorial._uiManager.getUIByType(_ui).gameObject, _button, true);
            if (button == null)
            {
                Debug.LogWarning("Tutorial button not found: " + _button);
                yield break;
            }
            tutorial.DisableAllButtonsExcept(button);
            if (_handNormalClick)
            {
                tutorial._hand.transform.position = button.transform.position;
                tutorial._hand.SetActive(true);
            }
            _clicked = false;
            UIEventListener.Get(button).onClick -= OnClick;
            UIEventListener.Get(button).onClick += OnClick;
            while (!_clicked)
            {
                yield return null;
            }
            UIEventListener.Get(button).onClick -= OnClick;
            tutorial._hand.SetActive(false);
        }

        private void OnClick(GameObject go) { _clicked = true; }
    }

    public class ProgressStep : MRUITutorialStep
    {
        private MRTutorialProgress _progress;
        public ProgressStep(MRTutorialProgress progress) { _progress = progress; }

        public override IEnumerator Run(MRUITutorial tutorial)
        {
            Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress = _progress;
            Singleton<MRData>.Instance.UserProfile.saveTutorialProfileToStorage();
            yield break;
        }
    }

    public class ChangeUIStep : MRUITutorialStep
    {
        private MRUIType _ui;
        public ChangeUIStep(MRUIType ui) { _ui = ui; }

        public override IEnumerator Run(MRUITutorial tutorial)
        {
            tutorial._uiManager.changeUI(_ui, 0);
            yield break;
        }
    }

    /// <summary>
    /// Starts the race of the level, as the stage selection does: fade, then the loading scene.
    /// </summary>
    public class LoadLevelStep : MRUITutorialStep
    {
        private LevelInfo _level;
        public LoadLevelStep(LevelInfo level) { _level = level; }

        public override IEnumerator Run(MRUITutorial tutorial)
        {
            Global.selectedChapter = _level.ParentChapter;
            Global.selectedLevel = _level;
            Global.startType = tutorial._uiManager.getCurrentUIType();
            tutorial.DisableAllButtonsExcept(null);
            MRFadeInOut fadeInOut = MRFadeInOut.Instance;
            fadeInOut.FadeIn();
            fadeInOut.onFadeIn = delegate {
                Global.Track = TrackInfoMgr.GetInstance().GetTrackById(Global.selectedLevel.Track);
                Global.loadName = Global.Track.Scene;
                Application.LoadLevel("LoadingMachine");
            };
            yield break;
        }
    }

    /// <summary>
    /// Holds the tutorial on the monster screen while the player buys (or tries) the monster the
    /// tutorial picked; entering another screen ends it.
    /// </summary>
    public class BuyMonsterStep : MRUITutorialStep
    {
        public override IEnumerator Run(MRUITutorial tutorial)
        {
            while (true)
            {
                yield return null;
            }
        }
    }

    public class TryMonsterStep : BuyMonsterStep
    {
    }

    public class ClickObjectStep : MRUITutorialStep
    {
        public override IEnumerator Run(MRUITutorial tutorial)
        {
            return tutorial.WaitForTap();
        }
    }

    public class WaitTimeStep : MRUITutorialStep
    {
        private float _time;
        public WaitTimeStep(float time) { _time = time; }

        public override IEnumerator Run(MRUITutorial tutorial)
        {
            yield return new WaitForSeconds(_time);
        }
    }

    /// <summary>
    /// The rest of the screen's tutorial plays only while the level is not completed.
    /// </summary>
    public class ConditionStep : MRUITutorialStep
    {
        private LevelInfo _level;
        public ConditionStep(LevelInfo level) { _level = level; }

        public override bool Holds()
        {
            MRLevelProfile profile = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_level);
            return profile == null || !profile.complete;
        }
    }

    public class EnableAllButton : MRUITutorialStep
    {
        public override IEnumerator Run(MRUITutorial tutorial)
        {
            tutorial.EnableAllButtons();
            yield break;
        }
    }
}
