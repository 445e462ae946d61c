/*
 * Drives a payment SDK on Android through SDKUnityCore, passing parameters as JSON that MiniJSON
 * builds from string dictionaries. Init adds an SDKUnityCallbackListener to this GameObject and
 * calls SDKUnityCore.init with the object name. Pay hands the success and failure actions to that
 * listener and calls SDKUnityCore.pay. Init must run first, because Pay attaches the handlers only
 * when the listener exists. On other platforms every method returns at once.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System;
using CALVINEX;

using StringBuilder = System.Text.StringBuilder;

/// <summary>
/// UC封装类
/// </summary>
public class MRUC : Singleton<MRUC>
{
    private SDKUnityCallbackListener sdkCallback;

    void Update()
    {
    }

    public void Init()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        // Each Init call adds another listener component, and sdkCallback keeps only the newest
        // one.
        sdkCallback = gameObject.AddComponent<SDKUnityCallbackListener>();
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add(SDKUnityProtocolKeys.APP_ID, string.Empty);
        param.Add(SDKUnityProtocolKeys.APP_KEY, string.Empty);
        // Serialize turns the dictionary into a flat JSON object of string keys and values.
        string jsonParam = Json.Serialize(param);
        Debug.Log("Start pay in android!");
        string objName = gameObject.name;
        // The GameObject name is passed alongside the JSON parameters.
        SDKUnityCore.init(jsonParam, objName);

    }

    public void Pay(string itemName, string price, string orderId, Action successAction, Action failAction)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        // Without a prior Init the listener is null, so the payment still starts but neither
        // action is attached.
        if (sdkCallback != null)
        {
            sdkCallback.successHandler = successAction;
            sdkCallback.failHandler = failAction;
        }
        string appName = "怪物酷跑";
        string notify_url = string.Empty;   // 游戏自定义参数，必须在支付完成后，透传给游戏服务器
        string payCode = string.Empty;   // 自定义的付费代码（计费点代码）, 获取方式参见充值中心。官方充值中心需要
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Dictionary.Add throws on a duplicate key, so each protocol key constant must be
        // distinct.
        param.Add(SDKUnityProtocolKeys.CP_ORDER_ID, orderId);
        param.Add(SDKUnityProtocolKeys.APP_NAME, appName);
        param.Add(SDKUnityProtocolKeys.PRODUCT_NAME, itemName);
        param.Add(SDKUnityProtocolKeys.AMOUNT, price);
        param.Add(SDKUnityProtocolKeys.NOTIFY_URL, notify_url);  // 游戏自定义参数，必须在支付完成后，透传给游戏服务器
        param.Add(SDKUnityProtocolKeys.PAY_CODE, payCode);   // 自定义的付费代码（计费点代码）, 获取方式参见充值中心。官方充值中心需要
        // Produces one JSON object with the six entries above, in the order they were added.
        string jsonParam = Json.Serialize(param);
        SDKUnityCore.pay(jsonParam);
    }

    public void Exit()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        // Like Init and Pay, this does nothing outside Android.
        SDKUnityCore.exitSDK();
    }

}
