/*
 * Popup asking the player to confirm going back to the logo screen. MRStart wires the close and OK
 * buttons before the base setup. Close hides this popup, and OK hands over to the user info UI's
 * BackToLogo.
 */
using UnityEngine;

public class MRUIConfirmLogin : MRUIPopBase
{
    public GameObject CloseButton;
    public GameObject OKButton;

    public override void MRStart()
    {
        // Handlers are assigned before base.MRStart and overwrite any earlier onPress on these
        // buttons.
        UIEventListener.Get(this.CloseButton).onPress = this.ButtonClosePress;
        UIEventListener.Get(this.OKButton).onPress = this.ButtonOKPress;

        base.MRStart();

        this.RegiestEvent();
    }

    private void RegiestEvent()
    {
    }

    private void UnRegistEvent()
    {
    }

    public override void MREnter()
    {
        base.MREnter();
    }

    public override void MRLeave()
    {     
        base.MRLeave();
    }

    public override void MRReset()
    {
        base.MRReset();
    }

    public override void MRUpdate()
    {
        base.MRUpdate();
    }

    private void OnDestroy()
    {
        this.UnRegistEvent();
    }

    private void ButtonClosePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            this._uiManager.hidePopUI(MRUIType.UIConfirmLogin, 0, false);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, this._uiManager.menuCamera);
        }
    }

    private void ButtonOKPress(GameObject obj, bool pressed)
    {
        // Reaches the user info UI through UIManager.Instance instead of _uiManager.
        if (pressCheck(obj, pressed))
        {
            ((MRUIUserInfo)(UIManager.Instance.getUIByType(MRUIType.UIUserInfo))).BackToLogo();

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, this._uiManager.menuCamera);

        }
    }
}
