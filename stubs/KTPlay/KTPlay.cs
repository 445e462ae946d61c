// Stand-in for the KTPlay community SDK (KTPlay, KTAccountManager, KTFriendship, KTUser, KTError, KTPlayReward,
// KTPlayRewardsItem): the community is unavailable and sign-in is refused.
using System;
using System.Collections;

public class KTPlay
{
    public enum KTInterstialNotificationEvent { InterstitialNotificationWillAppear, InterstitialNotificationDidCancel, InterstitialNotificationDidFinish }

    public static bool IsEnabled() { return false; }
    public static bool IsShowing() { return false; }
    public static void Show() { }
    public static void Dismiss() { }
    public static void ShowInterstitialNotification(string identifier, Action<string, KTInterstialNotificationEvent> callback) { }
    public static void SetViewDidAppearDelegate(Action callback) { }
    public static void SetViewDidDisappearDelegate(Action callback) { }
    public static void SetDidDispatchRewardsDelegate(Action<KTPlayReward> callback) { }
    public static void SetActivityStatusChangedDelegate(Action<bool> callback) { }
    public static void SetAvailabilityChangedDelegate(Action<bool> callback) { }
    public static void SetDeepLinkDelegate(Action<string> callback) { }
    public static void SetSoundStartDelegate(Action callback) { }
    public static void SetSoundStopDelegate(Action callback) { }
    public static void SetScreenshotRotation(float degrees) { }
    public static void ShareScreenshotToKT(string title, string description) { }
    public static void ShareVideoToKT(string videoPath, string title, string description) { }
}

public class KTAccountManager
{
    public static bool isLoggedIn() { return false; }
    public static KTUser CurrentAccount() { return null; }
    public static void SetLoginStatusChangeDelegate(Action<bool, KTUser> callback) { }
    public static void LoginWithGameUser(string gameUserId, Action<KTUser, KTError> callback) { Refuse(callback); }
    public static void SetNickname(string nickname, Action<KTUser, KTError> callback) { Refuse(callback); }
    public static void ShowLoginView(bool closeable, Action<KTUser, KTError> callback) { Refuse(callback); }
    public static void Logout() { }

    private static void Refuse(Action<KTUser, KTError> callback)
    {
        if (callback != null) callback(null, new KTError { code = -1, description = "KTPlay is not available" });
    }
}

public class KTFriendship
{
    public static void ShowFriendRequestsView() { }
}

public class KTUser
{
    public string userId, headerUrl, nickname, snsUserId, loginType, gameUserId, scoreTag;
    public int gender;
    public long score, rank, originScore;
}

public class KTError
{
    public int code;
    public string description;
}

public class KTPlayReward
{
    public ArrayList items = new ArrayList();
    public string messageId, ktUserId, gameUserId;
}

public class KTPlayRewardsItem
{
    public string name, typeId;
    public long value;
}
