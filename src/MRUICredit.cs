/*
 * Credits pop-up. MRStart finds the close button, the credits label and the scroll view, and
 * records the label's starting height. Closing the pop-up hides it, reopens the settings pop-up
 * and plays the title sound.
 */
using UnityEngine;

public class MRUICredit : MRUIPopBase {
	GameObject _closeButton;

	UIScrollView _scrollView;
	GameObject _label;
	float _y;
	float _recordY;

    public float _speed = 40f;
    public override void MRStart()
    {
		
		_closeButton = MRHelper.FindInChildren(this.gameObject,"GUI_X",true);
		_label = MRHelper.FindInChildren(this.gameObject, "Label_Credits_CHN",false);
		_scrollView = this.gameObject.GetComponentInChildren<UIScrollView>();
		_recordY = _label.transform.localPosition.y;

        // The search for the close button may come back empty, so the click handler is attached
        // only when the button was found.
        if (_closeButton != null)
        {
            UIEventListener.Get(_closeButton).onClick = buttonCloseClick;
        }
       
		base.MRStart();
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

	public override void MRUpdate ()
	{

		base.MRUpdate();
	}

    void buttonCloseClick(GameObject obj)
    {
        // Hides the credits with no delay, then opens settings.
        _uiManager.hidePopUI(MRUIType.UICredit, 0, false);
		_uiManager.openPopUI(MRUIType.UISetting, 0, true);
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }

	
}
