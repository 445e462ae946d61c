/*
 * Login popup: it finds the username and password fields and the close and login buttons, and
 * attaches their press handlers. Login results come back through ShowWrongPassword and
 * ShowLoginSuccess, which switch the logo UI between its logged-out and logged-in states.
 * ShowLoginSuccess also closes the popup, but only if it is currently shown. Both buttons check
 * pressCheck and play the title sound on the menu camera.
 */
using UnityEngine;
using System;

public class MRUILogin : MRUIPopBase
{ 
	Camera _camera;

    private GameObject _userName;
    private GameObject _userPassword;
    UILabel _nameLabel;
    UILabel _passwordLabel;
    UIInput _nameLabelDefaultValue;
    UIInput _passwordLabelDefaultValue;
    private GameObject _closeButton;
    private GameObject _loginButton;
    string _getMessage;

    public override void MRStart()
    {
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        // Unlike the level-up dialog, the base start runs before the child lookups.
        base.MRStart();
        _userName = MRHelper.FindInChildren(gameObject, "Label_Username", false);
        _userPassword = MRHelper.FindInChildren(gameObject, "Label_Password", false);
        // Each field object carries both a UILabel and a UIInput, so each one is read from the
        // same object twice.
        _nameLabel = _userName.GetComponent<UILabel>();
        _passwordLabel = _userPassword.GetComponent<UILabel>();
        _nameLabelDefaultValue = _userName.GetComponent<UIInput>();
        _passwordLabelDefaultValue = _userPassword.GetComponent<UIInput>();
        _closeButton = MRHelper.FindInChildren(gameObject, "GUI_X", false);
        _loginButton = MRHelper.FindInChildren(gameObject, "okButton", false);
        UIEventListener.Get(_closeButton).onPress = buttonClosePress;
        UIEventListener.Get(_loginButton).onPress = ButtonLoginPress;
    }

    public override void MREnter()
    {
        base.MREnter();
    }

    void Login()
    {

    }

    public void ShowWrongPassword()
    {
        MRUILogo logo = (MRUILogo)_uiManager.UIs[Convert.ToInt32(MRUIType.UILogo)];
        logo.LogoutState();
    }

    public void ShowLoginSuccess()
    {
        // A success reported while the popup is closed or disabled skips the hide and still
        // updates the logo.
        if (enabled == true && gameObject.activeSelf == true)
        {
            _uiManager.hidePopUI(MRUIType.UILogin, 0.16f, false);
        }

        MRUILogo logo = (MRUILogo)_uiManager.UIs[Convert.ToInt32(MRUIType.UILogo)];
        logo.LoginState();
    }
    void buttonClosePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // Uses the same 0.16-second hide as the success path.
            _uiManager.hidePopUI(MRUIType.UILogin, 0.16f, false);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }

    }
    void ButtonLoginPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            Login();
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }

    }
}
