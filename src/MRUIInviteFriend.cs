/*
 * Invite-friend pop-up whose lifecycle overrides only call MRUIPopBase; its close handler hides
 * the UIInviteFriend pop-up and plays the title sound on the menu camera.
 */
using UnityEngine;

public class MRUIInviteFriend : MRUIPopBase
{
	private GameObject _buttonLink;
    private GameObject _buttonLater;

    public override void MRStart()
	{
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
		_uiManager.hidePopUI (MRUIType.UIInviteFriend);
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
}
