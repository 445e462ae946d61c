using UnityEngine;

/// <summary>
/// How UIManager shows a screen: normal screens are entered through changeUI, popups (layer 10)
/// through openPopUI and top dialogs (layer 14) through openTopUI.
/// </summary>
public enum MRUIOpenType
{
    UIOpenNormal,
    UIOpenPop,
    UIOpenTop
}

/// <summary>
/// Root of every screen. UIManager registers it under its MRUIType, calls SetUIManager and
/// MRStart once, then MREnter and MRLeave each time it shows and hides it; Update drives MRUpdate
/// while the screen's GameObject is active.
/// </summary>
public abstract class MRUIBase : MonoBehaviour
{
    protected UIManager _uiManager;

    private MRUIType _uiType;
    private GameObject _pressedObject;

    public MRUIType UIType
    {
        get { return _uiType; }
        set { _uiType = value; }
    }

    public abstract MRUIOpenType openType { get; }

    public void SetUIManager(UIManager uiManager)
    {
        _uiManager = uiManager;
    }

    public virtual void MRStart()
    {
    }

    /// <summary>
    /// The entered screen becomes the top of UIManager's active list (CurrentActiveUI).
    /// </summary>
    public virtual void MREnter()
    {
        _uiManager.UpdateActiveUI(this, true);
    }

    public virtual void MRLeave()
    {
        _uiManager.UpdateActiveUI(this, false);
    }

    public virtual void MRReset()
    {
    }

    public virtual void MRUpdate()
    {
    }

    void Update()
    {
        MRUpdate();
    }

    /// <summary>
    /// For onPress handlers: true only on the release of a press that began on the same object,
    /// while UIManager does not block UI events (UIEventListenerCheck) and its 0.2 s listener
    /// interval has passed.
    /// </summary>
    protected bool pressCheck(GameObject obj, bool pressed)
    {
        if (pressed)
        {
            _pressedObject = obj;
            return false;
        }
        bool click = obj != null && obj == _pressedObject;
        _pressedObject = null;
        return click && !_uiManager.UIEventListenerCheck && _uiManager.CheckListenerAvailable();
    }

    /// <summary>
    /// Forgets a press in progress, so its release does not count (e.g. when its button is hidden).
    /// </summary>
    protected void pressReset()
    {
        _pressedObject = null;
    }
}

public abstract class MRUINormalBase : MRUIBase
{
    /// <summary>
    /// Set by a screen that has started leaving (a fade or scene load), cleared when it is entered.
    /// </summary>
    protected bool _leaving;
    protected DeviceType _deviceType;

    public override MRUIOpenType openType { get { return MRUIOpenType.UIOpenNormal; } }

    public override void MREnter()
    {
        _leaving = false;
        base.MREnter();
    }
}

public abstract class MRUIPopBase : MRUIBase
{
    public override MRUIOpenType openType { get { return MRUIOpenType.UIOpenPop; } }
}

public abstract class MRUITopBase : MRUIBase
{
    public override MRUIOpenType openType { get { return MRUIOpenType.UIOpenTop; } }
}

/// <summary>
/// The always-shown bars (menu, monster selection and in-game HUDs): shown at start like a
/// normal screen, but never entered by changeUI.
/// </summary>
public abstract class MRUICommonBase : MRUIBase
{
    public override MRUIOpenType openType { get { return MRUIOpenType.UIOpenNormal; } }
}

public interface IMRUIProcessor
{
}

public interface IMRButtonContent
{
}
