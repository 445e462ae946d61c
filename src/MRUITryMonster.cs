/*
 * Confirmation popup asking whether to try a monster. MRStart finds its parts by name, sets a
 * fixed English prompt, and hides the coin icon and upgrade cost. Only the cancel button is wired,
 * and it hides the UIConfirm top UI and plays the title sound.
 */
using UnityEngine;

public class MRUITryMonster : MRUIPopBase {
	
	private Camera _camera;
	/// <summary>
	/// MRStart reassigns these public fields by name lookup, replacing any inspector value.
	/// _crystalIcon is not looked up.
	/// </summary>
	public GameObject _okButton;
	public GameObject  _cancelButton;
	public GameObject    _coinIcon;
	public GameObject     _crystalIcon;
	
	public UILabel      _dialogText;
	public UILabel      _upgradeText;
	
	
	public override void MRStart ()
	{
		_camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
		_okButton = MRHelper.FindInChildren(gameObject, "okButton", true);
        _cancelButton = MRHelper.FindInChildren(gameObject, "CancelButton", true);
		_coinIcon = MRHelper.FindInChildren(gameObject, "gui_coin", true);
		
		_dialogText = MRHelper.FindInChildren(gameObject, "dialogText", true).GetComponent<UILabel>();
		_upgradeText = MRHelper.FindInChildren(gameObject, "Label_UpgradeCost", true).GetComponent<UILabel>();
		
		_dialogText.text = "Would you like to try this monster ?";
		_coinIcon.SetActive(false);
		_upgradeText.gameObject.SetActive(false);
		
        UIEventListener.Get( _cancelButton ).onPress = CancelButtonPress;
		
		base.MRStart();
	}

	/// <summary>
	/// Acts only on presses that pass pressCheck.
	/// </summary>
	private void CancelButtonPress(GameObject obj, bool pressed)
	{
		if (!pressCheck(obj, pressed))
		{
			return;
		}

		
		_uiManager.hideTopUI(MRUIType.UIConfirm, 0.5f, true);
		
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
	}	
	
	
	public override void MREnter (){
		base.MREnter();
	}
	
	public override void MRLeave (){
		
		base.MRLeave();
	}
	
	public override void MRReset (){
		base.MRReset();
	}
	
	public override void MRUpdate (){
		base.MRUpdate();
	}
	
}
