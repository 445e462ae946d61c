using System.Collections.Generic;

/// <summary>
/// The game's front to the TalkingData game analytics SDK, used by MRAnalytics: the session
/// (channel set by Init, started by MRStart), the account, and the currency, item and mission
/// events. Account calls made before a login go nowhere.
/// </summary>
public class MRTalkingData
{
    private const string APP_ID = "";

    private static MRTalkingData _instance;

    private string _channel = string.Empty;
    private TDGAAccount _account;

    public static MRTalkingData GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MRTalkingData();
        }
        return _instance;
    }

    public void Init(string channel)
    {
        _channel = channel;
    }

    public void MRStart()
    {
        TalkingDataGA.OnStart(APP_ID, _channel);
    }

    /// <summary>
    /// Called every frame by MRAnalytics; the SDK needs no per-frame work.
    /// </summary>
    public void MRUpdate()
    {
    }

    public void OnEvent(string eventId, Dictionary<string, object> parameters)
    {
        TalkingDataGA.OnEvent(eventId, parameters);
    }

    /// <summary>
    /// The login SDK's gender and platform codes are not passed on.
    /// </summary>
    public void SetAccountLogin(string openid, string nickName, int gender, int platform)
    {
        _account = TDGAAccount.SetAccount(openid);
        _account.SetAccountName(nickName);
    }

    public void OnAccountName(string name)
    {
        if (_account != null) _account.SetAccountName(name);
    }

    public void OnAccountLevel(int level)
    {
        if (_account != null) _account.SetLevel(level);
    }

    public void OnAccountAge(int age)
    {
        if (_account != null) _account.SetAge(age);
    }

    public void OnAccountGameServer(string server)
    {
        if (_account != null) _account.SetGameServer(server);
    }

    public void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public void OnChargeSuccess(string orderId)
    {
        TDGAVirtualCurrency.OnChargeSuccess(orderId);
    }

    public void OnReward(double virtualCurrencyAmount, string reason)
    {
        TDGAVirtualCurrency.OnReward(virtualCurrencyAmount, reason);
    }

    public void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        TDGAItem.OnPurchase(item, itemNumber, priceInVirtualCurrency);
    }

    public void OnUse(string item, int itemNumber)
    {
        TDGAItem.OnUse(item, itemNumber);
    }

    public void OnBegin(string missionId)
    {
        TDGAMission.OnBegin(missionId);
    }

    public void OnCompleted(string missionId)
    {
        TDGAMission.OnCompleted(missionId);
    }

    public void OnFailed(string missionId, string cause)
    {
        TDGAMission.OnFailed(missionId, cause);
    }
}
