// Stand-in for the TalkingData Game Analytics SDK (TalkingDataGA, TDGAAccount, TDGAVirtualCurrency, TDGAItem, TDGAMission):
// the calls record nothing; the device id is the install's stable SystemInfo.deviceUniqueIdentifier.
using System.Collections.Generic;
using UnityEngine;

public static class TalkingDataGA
{
    public static string GetDeviceId() { return SystemInfo.deviceUniqueIdentifier; }
    /// <summary>
    /// Every call in these classes has an empty body in this stub and records or sends nothing,
    /// unlike the TalkingData SDK, which reports sessions, accounts and events to its service.
    /// </summary>
    public static void OnStart(string appId, string channelId) { }
    public static void OnEvent(string eventId, Dictionary<string, object> parameters) { }
}

public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId) { return new TDGAAccount(); }
    public void SetAccountName(string accountName) { }
    public void SetLevel(int level) { }
    public void SetAge(int age) { }
    public void SetGameServer(string gameServer) { }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType) { }
    public static void OnChargeSuccess(string orderId) { }
    public static void OnReward(double virtualCurrencyAmount, string reason) { }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { }
    public static void OnUse(string item, int itemNumber) { }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { }
    public static void OnCompleted(string missionId) { }
    public static void OnFailed(string missionId, string cause) { }
}
