/*
 * Shows the confirmation dialog for buying or levelling up a skill, with a coin icon and a cost
 * label, and returns to the power-up list when it closes. MRStart finds its child objects by name,
 * sets the prompt text and attaches only the cancel handler. Each press handler first checks
 * pressCheck. It then hides this top UI over 0.5 seconds, sets camera mask layer 10, calls
 * SetUILevel(true) on the power-up list and plays the title sound. The two OK handlers also run
 * LevelUpSkill or BuySkill on that list before closing.
 */
using System;
using UnityEngine;

public class MRUILevelUpSkill : MRUITopBase
{
    private Camera _camera;

    public GameObject _okButton;
    public GameObject _cancelButton;
	public GameObject _coinIcon;
	public GameObject _crystalIcon;
    public UILabel _dialogText;
	public UILabel _upgradeText;

	public override void MRStart ()
	{
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        // The lookups are by child name, so renaming these objects in the scene leaves the fields
        // null and the later calls on them fail.
        _okButton = MRHelper.FindInChildren(gameObject, "okButton", true);
        _cancelButton = MRHelper.FindInChildren(gameObject, "CancelButton", true);
		_coinIcon = MRHelper.FindInChildren(gameObject, "gui_coin", true);

        _dialogText = MRHelper.FindInChildren(gameObject, "dialogText", true).GetComponent<UILabel>();
		_upgradeText = MRHelper.FindInChildren(gameObject, "Label_UpgradeCost", true).GetComponent<UILabel>();

		_dialogText.text = "Would you like to purchase this skill for:";

		_coinIcon.SetActive (true);
		_upgradeText.gameObject.SetActive (true);

        // Only the cancel button gets a handler here; nothing in this method attaches the two OK
        // handlers.
        UIEventListener.Get(_cancelButton).onPress = CancelButtonPress;
		
        base.MRStart();
	}

    void CancelButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hideTopUI(MRUIType.UILevelUpSkill, 0.5f, true);
            _uiManager.SetCameraMaskLayer(10);
            // The UI table is indexed by the enum's integer value, and the cast requires that slot
            // to hold a MRUIPowerUpList.
            MRUIPowerUpList uiPowerUpList = (MRUIPowerUpList)_uiManager.UIs[Convert.ToInt32(MRUIType.UIPowerUpList)];
            uiPowerUpList.SetUILevel(true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
        }
    }

    public void OKButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRUIPowerUpList uiPowerUpList = (MRUIPowerUpList)_uiManager.UIs[Convert.ToInt32(MRUIType.UIPowerUpList)];
            // The level-up runs before the dialog is hidden and before SetUILevel(true), so the
            // list refreshes after the skill has changed.
            uiPowerUpList.LevelUpSkill();

            _uiManager.hideTopUI(MRUIType.UILevelUpSkill, 0.5f, true);
            _uiManager.SetCameraMaskLayer(10);
            uiPowerUpList.SetUILevel(true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
        }
        
    }

    public void OKBuyButtonPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            MRUIPowerUpList uiPowerUpList = (MRUIPowerUpList)_uiManager.UIs[Convert.ToInt32(MRUIType.UIPowerUpList)];
            // Same close sequence as OKButtonPress, but it buys the skill instead of levelling it.
            uiPowerUpList.BuySkill();

            _uiManager.hideTopUI(MRUIType.UILevelUpSkill, 0.5f, true);
            _uiManager.SetCameraMaskLayer(10);
            uiPowerUpList.SetUILevel(true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
        }

    }

    public override void MREnter ()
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
}
