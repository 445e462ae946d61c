/*
 * Shows a top-level dialog with a message, a download progress bar and an OK button whose press
 * runs an action supplied by the caller. Init must be called first: it looks up the child widgets
 * and wires the button. RefreshUI relies on the bar widgets found there.
 */
using System;
using UnityEngine;

public class MRUIVersionUpdate : MRUITopBase {

	private GameObject OkButton = null;
	private GameObject DownloadBar = null;
	private UILabel downloadPercent = null;
	private UISlider downloadSlider = null;
	private UILabel dialogLabel = null;
	UIScrollView scrollView = null;

	/// <summary>
	/// Action run by the OK button; a null action makes the press do nothing.
	/// </summary>
	private Action okActionHandler = null;
	public MRUIVersionUpdate (){}

	private void InitStart(){
		OkButton = MRHelper.FindInChildren(gameObject,"okButton",false);
		DownloadBar = MRHelper.FindInChildren(gameObject,"DownloadBar",false);
		downloadPercent = MRHelper.FindInChildren(DownloadBar,"Label_percent",false).GetComponent<UILabel>();
		downloadSlider = MRHelper.FindInChildren(DownloadBar,"gui_XpBarBG",false).GetComponent<UISlider>();
		dialogLabel = MRHelper.FindInChildren(gameObject,"dialogText",false).GetComponent<UILabel>();
		UIEventListener.Get(OkButton).onPress = OkButtonEvent;
	}

	public void Init(string dialogText, Action okAction)
	{
		InitStart ();
		if( dialogLabel != null)
		{
			dialogLabel.text = dialogText;
		}
		okActionHandler = okAction;
		Debug.Log(dialogText);
	}

	void Update(){
	}
	
	/// <summary>
	/// Expects a fraction from 0 to 1; for example, 0.456 sets the slider to 0.456 and the label to
	/// "45%", because the cast truncates.
	/// </summary>
	public void RefreshUI(float percent){
		downloadSlider.value = percent;
		downloadPercent.text = ((int)(percent * 100)).ToString() + "%";
	}

	public void OkButtonEvent(GameObject go,bool press)
	{

		if(pressCheck(go,press))
		{
			if(okActionHandler != null){
				okActionHandler();
			}
		}
	}
}
