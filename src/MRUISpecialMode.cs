/*
 * A popup whose only behaviour of its own is the close button. MRStart wires the child named GUI_X
 * to hide this popup and play the title sound. The other overrides just call the base class.
 */
using UnityEngine;

public class MRUISpecialMode : MRUIPopBase
{
	GameObject _closeButton;
	public override void MRStart()
	{
		_closeButton = MRHelper.FindInChildren(this.gameObject, "GUI_X", false);

		UIEventListener.Get(this._closeButton).onClick = buttonCloseClick;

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

	public override void MRUpdate()
	{
		base.MRUpdate();
	}

	private void buttonCloseClick(GameObject obj)
	{
		_uiManager.hidePopUI(MRUIType.UISpecialMode);
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
}
