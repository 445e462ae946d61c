/*
 * Calls payment methods on the Android activity through Unity's JNI helpers. Init passes this
 * GameObject's name to the activity's Init. Pay calls the activity's Pay with the item name and
 * price and then stores the success and failure actions. PayResultSuccess and PayResultFail each
 * run their stored action at most once, then clear it and log the result string. On any platform
 * other than Android, Init and Pay do nothing.
 */
using UnityEngine;
using MiniJSON;
using System;
using CALVINEX;
using StringBuilder = System.Text.StringBuilder;

/// <summary>
/// 魅族封装类
/// </summary>
public class MRMeizu : Singleton<MRMeizu>
{
    private Action requestHandle;
    private Action successHandle;
    private Action failHandle;
    public void Init()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // currentActivity is the Unity player's activity. The using blocks release both
                // Java references once the call returns.
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("Init", new object[1] { this.gameObject.name });
                }
            }
        }
    }

    /// <summary>
    /// 魅族支付
    /// </summary>
    /// <param name="itemName"></param>
    /// <param name="price"></param>
    /// <param name="successAction"></param>
    /// <param name="failAction"></param>
    public void Pay(string itemName, string price, Action successAction = null, Action failAction = null)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("Pay", new object[2] { itemName, price });
                    // The handlers are stored after the Java call returns and replace any pair
                    // left from an earlier Pay.
                    this.successHandle = successAction;
                    this.failHandle = failAction;
                }
            }
        }
    }

    private void PayResultSuccess(string result)
    {
        if (successHandle != null)
        {
            successHandle();
            // Cleared after running, so a second success result logs but does not run the action
            // again.
            this.successHandle = null;
        }
        Debug.Log("success" + result);

    }

    private void PayResultFail(string result)
    {
        if (failHandle != null)
        {
            failHandle();
            failHandle = null;
        }
        Debug.Log("fail" + result);
    }
}
