// Stand-in for the UC channel SDK (SDKUnityCore, SDKUnityProtocolKeys, SDKUnityCallbackListener): there is no
// UC account or payment here. Results come back as the SDK sends them: a message to the object named at init.
using System;
using UnityEngine;

public static class SDKUnityProtocolKeys
{
    public const string APP_ID = "appId", APP_KEY = "appKey", CP_ORDER_ID = "cpOrderId", APP_NAME = "appName",
        PRODUCT_NAME = "productName", AMOUNT = "amount", NOTIFY_URL = "notifyUrl", PAY_CODE = "payCode";
}

public static class SDKUnityCore
{
    // Only a test's own call sets this; then pay answers paid. Nothing in the game, player or settings sets it.
    public static bool PaidForTests;

    private static string callbackObject;

    public static void init(string jsonParams, string callbackObjectName) { callbackObject = callbackObjectName; }

    public static void pay(string jsonParams)
    {
        GameObject listener = callbackObject == null ? null : GameObject.Find(callbackObject);
        if (listener != null)
            listener.SendMessage(PaidForTests ? "OnPaySucc" : "OnPayFailed", jsonParams, SendMessageOptions.DontRequireReceiver);
    }

    // The SDK's exit dialog does not exist here, so nothing answers.
    public static void exitSDK() { }
}

public class SDKUnityCallbackListener : MonoBehaviour
{
    public Action successHandler, failHandler;

    void OnPaySucc(string data) { if (successHandler != null) successHandler(); }
    void OnPayFailed(string data) { if (failHandler != null) failHandler(); }
}
