/*
 * A two-button popup: OK shares according to Global.language and Cancel just closes. Both paths
 * hide the dialogue, reactivate the win/lose UI object and play a sound.
 */
using System;
using UnityEngine;
using CALVINEX;

public class MRUIDialogue : MRUIPopBase
{	
	private UILabel dialog;
	private GameObject mOkButton;
	private GameObject mCancelButton;

	private bool mSubmitToFacebook;

	/// <summary>
	/// Text id handed to MRUILanguageSetting.SetText for the dialogue label.
	/// </summary>
	private int sharedId = 383;

	public override void MRStart()
	{
		mOkButton 			= MRHelper.FindInChildren(gameObject, "okButton", true);
		mCancelButton 		= MRHelper.FindInChildren(gameObject, "CancelButton", true);
		dialog 				= MRHelper.FindInChildren(gameObject, "dialogText", true).GetComponent<UILabel>();
		SetLanguageText(dialog, sharedId);
		UIEventListener.Get(mOkButton).onPress 			= OnOkPressed;
		UIEventListener.Get(mCancelButton).onPress 		= OnCancelPressed;
		base.MRStart();
	}

	/// <summary>
	/// Reuses the label's MRUILanguageSetting or adds one if missing, then sets the text by id.
	/// </summary>
	void SetLanguageText(UILabel label, int id)
	{
		MRUILanguageSetting mRUILanguageSetting = label.GetComponent<MRUILanguageSetting>();
		if(mRUILanguageSetting == null) mRUILanguageSetting = label.gameObject.AddComponent<MRUILanguageSetting>();
		mRUILanguageSetting.SetText(id);
	}

	void OnOkPressed(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{	
			// English only sets the flag, Chinese shares an image through KTPlay and opens it, and
			// other languages do nothing before closing.
			if(Global.language == LanguageENUM.ENGLISH)
			{
				mSubmitToFacebook = true;
			}
			else if(Global.language == LanguageENUM.CHINESE)
			{
				Singleton<MRKTPlay>.Instance.ShareImageToKT();
				Singleton<MRKTPlay>.Instance.ShowKTPlay();
			}
			CloseDialogue();
		}
	}

	void OnCancelPressed(GameObject obj, bool pressed)
	{
		if(pressCheck(obj, pressed))
		{	
			CloseDialogue();
		}
	}

	void CloseDialogue()
	{
		_uiManager.hidePopUI(MRUIType.UIDialogue, 0f, true);
		_uiManager.UIs[Convert.ToInt32(MRUIType.UIWinLose)].gameObject.SetActive(true);
		MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
	}
}
