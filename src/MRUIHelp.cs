/*
 * Help popup whose OK button, once pressCheck accepts the press, hides the UIHelp popup through
 * the UI manager.
 */
using UnityEngine;

public class MRUIHelp : MRUIPopBase {

	UnityEngine.GameObject okButton;
	
	
	public override void MRStart() {
		base.MRStart ();
		okButton = MRHelper.FindInChildren(gameObject, "okButton", false);
		UIEventListener.Get(okButton).onPress = OkButtonClick;
	}
	
	private void OkButtonClick(GameObject obj, bool pressed) {
		if(pressCheck(obj, pressed)) {
			_uiManager.hidePopUI(MRUIType.UIHelp);
		}
	}
}
