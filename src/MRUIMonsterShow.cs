/*
 * Wires the monster show screen's buttons to screen changes once MRStart runs. Next goes to stage
 * selection, the monsters button goes to the monster buy screen, and the power-up button opens a
 * pop-up over this screen. Back fades out and loads the stage scene through a loading scene. Each
 * handler acts only when the inherited pressCheck accepts the press.
 */
using UnityEngine;
using CALVINEX;

public class MRUIMonsterShow : MRUINormalBase
{
    private Camera _camera;

    private GameObject _nextButton;
    private GameObject _backButton;
    private GameObject _monsterBuyButton;
    
    public GameObject NextButton
    {
        get
        {
            return _nextButton;
        }
    }

    public GameObject BackButton
    {
        get
        {
            return _backButton;
        }
    }

    public GameObject MonsterBuyButton
    {
        get
        {
            return _monsterBuyButton;
        }
    }

    public override void MRStart()
    {
        base.MRStart();

        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();

        //buttons
        _nextButton = MRHelper.FindInChildren(gameObject, "buttonNext");
        _backButton = MRHelper.FindInChildren(gameObject, "buttonBack");
        _monsterBuyButton = MRHelper.FindInChildren(gameObject, "Gui_New monsters");
        GameObject powerupsButton = MRHelper.FindInChildren(gameObject, "Gui_Powerup");

        UIEventListener.Get(_nextButton).onPress = onNextButtonPress;
        UIEventListener.Get(_backButton).onPress = onBackButtonPress;
        UIEventListener.Get(_monsterBuyButton).onPress = onMonsterBuyButtonPress;
        UIEventListener.Get(powerupsButton).onPress = onPoweupButtonPress;

    }

    // UI Element Click Event

    void onNextButtonPress (GameObject obj, bool pressed)
    {   //next button -> go to stage selection
        if (pressCheck(obj, pressed))
        {
             _uiManager.changeUI(MRUIType.UIStageSlection, 0.1f);
        }
    }

    public override void MREnter ()
    {
        base.MREnter ();
    }

    void onBackButtonPress (GameObject obj, bool pressed)
    {   //back button -> load stage
        // _leaving is set on the first accepted press and is not cleared here, so later back
        // presses are ignored while the fade and the scene load are pending.
        if (_leaving)
            return;

        if (pressCheck(obj, pressed))
        {
            _leaving = true;

            MRFadeInOut fade = MRFadeInOut.Instance;
            fade.FadeIn();

            // The scene load runs in the fade callback, so the stage is loaded only once the
            // fade-in reports completion. Global.startType and Global.loadName are written before
            // LoadLevel so they already hold the target stage when LoadingScene starts.
            fade.onFadeIn = delegate
            {
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
                
                Global.startType = MRUIType.UIStage;
                Global.loadName = MRHelper.getStageScene();
                Application.LoadLevel("LoadingScene");
                
            };
        }
    }

    void onMonsterBuyButtonPress (GameObject obj, bool pressed)
    {   //monsters -> go to monster buy
        if (pressCheck(obj, pressed))
        {
             _uiManager.changeUI(MRUIType.UIMonsterBuy, 0.1f);
        }
    }

    void onPoweupButtonPress (GameObject obj, bool pressed)
    {   //power-ups -> open power-up selection
        if (pressCheck(obj, pressed))
        {
            _uiManager.openPopUI(MRUIType.UIPowerUpSelection, 0.1f, true);
        }
    }
}
