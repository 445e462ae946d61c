/*
 * Calls Init and Pay on the Android activity through the Unity player's currentActivity. Init
 * sends the four string fields. Pay sends a fixed object name with the item, price and
 * description, then stores the success and failure actions. PayCallback runs the success action
 * only for the exact string "success" and otherwise runs the failure action. Each action runs once
 * and is then cleared.
 */
using System;
using UnityEngine;
using CALVINEX;

public class MRMumayi : Singleton<MRMumayi>
{
    private String appKey = "YOUR_MUMAYI_APP_KEY";
    private String appName = "怪物酷跑";

    private String userArea = "Azone";
    private String userName = "test_001";

    private Action requestHandle;
    private Action successHandle;
    private Action failHandle;

    /// <summary>
    /// Empty. Unity creates components through AddComponent, so nothing is initialised here.
    /// </summary>
    public MRMumayi(){}

    void Update(){
    }

    public void Init()
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The arguments go in this fixed order: key, app name, area, user name.
                    jo.Call("Init", new object[] { appKey, appName, userArea, userName });
                }
            }
        }
    }
    public void Pay(string itemName, string price, string dec, Action successAction = null, Action failAction = null)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("Pay", new object[] { "(singleton) MRMumayi",itemName, price, dec});
                }
            }
            // Stored only on Android, after the Java call. Each new Pay replaces the previous
            // pair.
            this.successHandle = successAction;
            this.failHandle = failAction;
        }
    }

    public void PayCallback(string str)
    {
        Debug.Log("---------mumayi pay " + str);
        // The match is exact and case-sensitive: "success" runs successHandle, while "Success",
        // "fail", an empty string or null all take the else branch.
        if (str == "success")
        {
            if (successHandle != null)
            {
                successHandle();
                this.successHandle = null;
            }
        }
        else
        {
            if (failHandle != null)
            {
                failHandle();
                failHandle = null;
            }
        }
    }

}
