/*
 * Shows a confirmation dialog with a text and OK/cancel callbacks, and after OK reveals a download
 * bar that Update keeps in step with the updater's progress. Init sets the text and callbacks
 * before the dialog is used, and MRLeave clears them again.
 */
using UnityEngine;
using System;
using CALVINEX;

public class MRDialogBox : MRUITopBase
{
    
    public TweenScale DialogBoxTween;
    public GameObject CancleButton;
    public GameObject OkButton;
    public UILabel _content;
    Action _cancle;
    Action _ok;
    bool _useprogress;
    public GameObject  DownlaodBar;
    public UISlider ProgressBar;
    public UILabel PercentLabel; 
    
    public override void MRStart ()
    {
        base.MRStart ();
        // onPress fires on both press and release; the handlers act only when pressed is true.
        UIEventListener.Get (CancleButton).onPress = CancleButtonDown;
        UIEventListener.Get (OkButton).onPress = OkButtonDonw;
        DownlaodBar.SetActive(false);
        if (ProgressBar == null) {
            ProgressBar = MRHelper.FindInChildren (gameObject, "gui_XpBarBG", true).GetComponent<UISlider> ();
        }
        ProgressBar.value = 0.0f;
    }

    public void Init (string content, Action cancle,Action ok,bool useProgress)
    {
        _content.text = content;
        _cancle = cancle;
        _ok = ok;
        _useprogress = useProgress;
        if (_useprogress) {
            ProgressBar.gameObject.SetActive (true);
        } else {
            ProgressBar.gameObject.SetActive (false);
        }
    }
    
    public void ShowProgressBar()
    {
        DownlaodBar.SetActive(true);
        if(DialogBoxTween != null)
        {
            DialogBoxTween.PlayReverse ();
        }
    }

    /// <summary>
    /// The OK callback runs at most once per Init because it is cleared after use, but the download
    /// bar is shown on every press, even with no callback.
    /// </summary>
    public void OkButtonDonw (GameObject obj,bool pressed)
    {
        if (pressed) {
            if(_ok != null)
            {
                _ok();
                _ok = null;
            }
            else
            {
                Debug.LogError("Ok button not regist !");
            }
            ShowProgressBar();
        }
    }

    /// <summary>
    /// Cancel is likewise cleared after one call but does not reveal the download bar.
    /// </summary>
    public void CancleButtonDown (GameObject obj,bool pressed)
    {
        if(pressed)
        {
            if (_cancle != null) {
                _cancle ();
                _cancle = null;
            } else {
                Debug.LogError ("Cancle button not regist !");
            }
        }
    }
    
    public override void MREnter ()
    {
        base.MREnter ();
    }

    public override void MRLeave ()
    {
        base.MRLeave ();
        _content.text = null;
        _cancle = null;
        _ok = null;
    }
    
    private void Update()
    {
       
      // Progress is read only while the updater is busy; for example, 2048 of 4096 downloaded
      // gives a slider value of 0.5 and the label "2.00MB - 50%", with the percent truncated by
      // the int cast.
      if(Singleton<UpdaterManager>.Instance.Updating && ProgressBar != null)
      {
        	float hadDown = Singleton<UpdaterManager>.Instance.HadDownLoadSize;
        	float total = Singleton<UpdaterManager>.Instance.TotalUpdateSize;
        	float lastRate = Mathf.Clamp01 (hadDown / total);
        	ProgressBar.value = lastRate;
            PercentLabel.text = (hadDown / 1024f).ToString("F2") + "MB" + " - " + ((int)(lastRate * 100)).ToString() + "%";
      }
    
    }

}
