/*
 * Initialises and pays through Java methods on the current Unity activity. It holds one pair of
 * result callbacks, and the success and fail handlers each run theirs once and clear it.
 */
using UnityEngine;

public class MRIqiyi : Singleton<MRIqiyi> {
    private System.Action requestHandle = null;
    private System.Action successHandle = null;
    private System.Action failHandle = null;
    string gameId = "YOUR_IQIYI_GAME_ID";

    public void Init()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivityObj = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentActivityObj.Call("Init", gameObject.name, gameId);
            }
        }
    }

    public void Pay(string itemName,string price,System.Action successAction = null,System.Action failAction = null)
    {
        // Off Android the callbacks are never stored, so neither successAction nor failAction ever
        // runs.
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivityObj = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Only the price string reaches the activity. The handlers are stored right after
                // the call, replacing any pair still pending.
                currentActivityObj.Call("Pay", price);            
				successHandle = successAction;
				failHandle = failAction;
            }
        }
    }

    void success(string result)
    {
        // The handler is cleared after running, so a repeated report does nothing. fail works the
        // same way.
        if (successHandle != null)
        {
            successHandle();
            successHandle = null;
        }
        Debug.Log("success" + result);
    }

    void fail(string result)
    {
        if (failHandle != null)
        {
            failHandle();
            failHandle = null;
        }
        Debug.Log("fail" + result);
    }
}
