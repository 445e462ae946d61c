/*
 * Pop-up for buying power-ups. MRStart hooks the close button's click before calling the base
 * start, and closing hides this pop-up through the UI manager.
 */
using UnityEngine;

public class MRUIPowerUpBuy : MRUIPopBase
{
    public GameObject PowerUpListBtn;
    public GameObject CloseBtn;

	// Use this for initialization
	public override void MRStart ()
    {
        // CloseBtn is not searched for by name as in the other screens, so it must be assigned in
        // the Inspector.
        UIEventListener.Get(CloseBtn).onClick = OnCloseBtnClick;
        base.MRStart();
    }

    public override void MREnter () {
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

    void OnCloseBtnClick(GameObject go)
    {
        _uiManager.hidePopUI(MRUIType.UIPowerUpBuy);
    }

    void OnPowerUpListBtnClick(GameObject go)
    {
        _uiManager.hidePopUI(MRUIType.UIPowerUpBuy);
        _uiManager.openPopUI(MRUIType.UIPowerUpList);
    }
}
