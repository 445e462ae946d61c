/*
 * Connects the game to the KTPlay SDK. On Start it registers static callbacks for view open and
 * close, interstitial promotions, reward dispatch, activity and availability changes, deep links,
 * login status and sound start and stop, and each of these only writes to the Unity log. It also
 * subscribes to MREventSystem's GetAuthorizeUserInfoHandler. When the game reports an authorized
 * user, a coroutine waits 0.3 seconds and, if no KTPlay account is logged in yet, logs in with
 * that game user id and then sets the nickname. OnDestroy logs out and removes the subscription.
 */
using UnityEngine;
using CALVINEX;
using System.Collections;

public class MRKTPlay : Singleton<MRKTPlay>
{
    /// <summary>
    /// Does nothing; all setup happens in Start.
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// The SDK callbacks are registered here. The subscription at the end is what drives the
    /// automatic game-user login further down.
    /// </summary>
    void Start()
    {
        //Configured Activation Stasus View DidAppear and Disappear Delegate
        KTPlay.SetViewDidAppearDelegate(ViewDidAppear);
        KTPlay.SetViewDidDisappearDelegate(ViewDidDisappear);

        //Configured InterstitialNotification Delegate
        KTPlay.ShowInterstitialNotification("fdasf", OnInterstitialNotification);

		//Configured Dispatch Rewards Delegate
        KTPlay.SetDidDispatchRewardsDelegate(OnDispatchRewoards);

        //Configured Activation Status Changed Delegate
        KTPlay.SetActivityStatusChangedDelegate(OnActivityStatusChanged);

        //Configured Availability Changed Delegate
        KTPlay.SetAvailabilityChangedDelegate(OnAvailabilityChanged);

        //Configured DeepLink Delegate
        KTPlay.SetDeepLinkDelegate(OnDeepLink);

        //Configured Login Status Change Delegate
        KTAccountManager.SetLoginStatusChangeDelegate(OnLoginStatusChanged);

        //Configured Sound Start Delegate
        KTPlay.SetSoundStartDelegate(OnSoundStarted);

        //Configured Sound Stop Delegate
        KTPlay.SetSoundStopDelegate(OnSoundStoped);

        // The handler is an instance method, so the event system holds a reference to this
        // component until OnDestroy removes it with -=.
        Singleton<MREventSystem>.Instance.GetAuthorizeUserInfoHandler += HandlerGetAuthorizeInfo;
    }

    //KT玩伴界面展示时
    private static void ViewDidAppear()
    {
        Debug.Log("[------Unity------] SetViewDidAppearDelegate, DidAppear");
    }

    //KT玩伴界面关闭时
    private static void ViewDidDisappear()
    {
        Debug.Log("[------Unity------] SetViewDidDisappearDelegate, DidDisappear");
    }

    //KT玩伴界面展示运营推广
    private static void OnInterstitialNotification(string interstitialID, KTPlay.KTInterstialNotificationEvent interstialNotificationEvent)
    {
        // Every branch is empty, so each event value, including ones not listed, reaches only the
        // log line below.
        switch (interstialNotificationEvent)
        {
            case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationWillAppear:               //打开运营推广
                break;
            case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationDidCancel:              //取消运营推广
                break;
            case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationDidFinish:             //展示运营推广结束
                break;
            default:
                break;
        }
        Debug.Log("[------Unity------] ShowInterstitialNotification, interstialNotificationEvent = " + interstialNotificationEvent);
    }

    //领取积分
    private static void OnDispatchRewoards(KTPlayReward reward)
    {
        // Count is read directly, so reward and reward.items must be non-null. An empty list logs
        // only this summary line and skips the loop.
        int count = reward.items.Count;
        Debug.Log("[------Unity------] SetDidDispatchRewardsDelegate, count =  " + count + " messageId=" + reward.messageId + " ktUserId=" + reward.ktUserId + " gameUserId=" + reward.gameUserId);
        for (int i = 0; i < count; i++)
        {
            // The explicit cast means every element must be a KTPlayRewardsItem, or an
            // InvalidCastException is thrown.
            KTPlayRewardsItem rewardsItem = (KTPlayRewardsItem)reward.items[i];
            Debug.Log("[------Unity------] SetDidDispatchRewardsDelegate.OnDispatchRewoards, reward.name = " + rewardsItem.name);
            Debug.Log("[------Unity------] SetDidDispatchRewardsDelegate.OnDispatchRewoards, reward.typeId = " + rewardsItem.typeId);
            Debug.Log("[------Unity------] SetDidDispatchRewardsDelegate.OnDispatchRewoards, reward.value = " + rewardsItem.value);
        }
    }

    private static void OnActivityStatusChanged(bool hasActivityStatus)
    {
        Debug.Log("[------Unity------] SetActivityStatusChangedDelegate, hasActivityStatus = " + hasActivityStatus);
    }

    private static void OnAvailabilityChanged(bool isEnbled)
    {
        Debug.Log("[------Unity------] SetAvailabilityChangedDelegate, isEnbled = " + isEnbled);
    }

    private static void OnDeepLink(string linkScheme)
    {
        Debug.Log("[------Unity------] SetDeepLinkDelegate, linkScheme = " + linkScheme);
    }

    private static void OnLoginStatusChanged(bool isLoggedIn, KTUser user)
    {
        // The user fields are read only on the logged-in branch. The logout branch never touches
        // user, so it may be null there.
        if (isLoggedIn == true)
        {
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.userId = " + user.userId);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.headerUrl = " + user.headerUrl);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.nickname = " + user.nickname);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.gender = " + user.gender);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.score = " + user.score);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.rank = " + user.rank);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.snsUserId = " + user.snsUserId);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.loginType = " + user.loginType);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.gameUserId = " + user.gameUserId);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.scoreTag = " + user.scoreTag);
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user.originScore = " + user.originScore);
        }
        else
        {
            Debug.Log("[------Unity------] SetLoginStatusChangeDelegate, user logout");
        }
    }

    private static void OnSoundStarted()
    {
        Debug.Log("[------Unity------] SetSoundStartDelegate");
    }

    private static void OnSoundStoped()
    {
        Debug.Log("[------Unity------] SetSoundStopDelegate");
    }

    /// <summary>
    /// This forwards to a coroutine so the login can be delayed. StartCoroutine needs this
    /// component's GameObject to be active.
    /// </summary>
    private void HandlerGetAuthorizeInfo(object obj, GetAuthorizeUserInfoArg arg)
    {
        StartCoroutine(LoginWithGameId(arg));
    }

    IEnumerator LoginWithGameId(GetAuthorizeUserInfoArg arg)
    {
        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the check and the login
        // below do not run.
        yield return new WaitForSeconds(0.3f);
        // Skips the login when an account is already logged in, so a later authorize event does
        // not log in again after one succeeds.
        if (!KTAccountManager.isLoggedIn())
        {
            LoginWithGameUser(arg.userid, arg.nickname);
            Debug.Log("LoginWithGameUser----" + arg.userid + "--" + arg.nickname);
        }
    }

    /// <summary>
    /// Logout runs first. The null check lets teardown finish when the event-system instance
    /// reports null.
    /// </summary>
    void OnDestroy()
    {
        base.OnDestroy();
        Logout();

        if (Singleton<MREventSystem>.Instance != null)
        {
            Singleton<MREventSystem>.Instance.GetAuthorizeUserInfoHandler -= HandlerGetAuthorizeInfo;
        }
    }
    #region 界面操作
    //显示ktplay
    public void ShowKTPlay()
    {
        // Both checks make this a no-op while the SDK is disabled or the view is already showing,
        // so a repeated call does not reopen it.
        if (KTPlay.IsEnabled() && !KTPlay.IsShowing())
        {
            KTPlay.Show();
        }
    }
    //隐藏ktplay
    public void DismissKTPlay()
    {
        // Mirrors ShowKTPlay: Dismiss is called only while the SDK is enabled and the view is
        // showing.
        if (KTPlay.IsEnabled() && KTPlay.IsShowing())
        {
            KTPlay.Dismiss();
        }
    }
    #endregion

    #region 用户登录、注册操作
    /// <summary>
    /// 通过游戏用户id登录KTPlay。
    /// 用于游戏已存在账号系统，不使用玩伴的账号和好友系统
    /// </summary>
    /// <param name="userId"> game用户id.</param>
    public void LoginWithGameUser(string userId, string nickName)
    {
        // The result arrives later in the callback. user and error are checked separately, so a
        // response that carries both logs both.
        KTAccountManager.LoginWithGameUser(userId, (KTUser user, KTError error) =>
        {
            if (user != null)
            {
                // The nickname from the authorize event is pushed only after a successful login,
                // with no completion callback. The fields logged below are the ones from the login
                // response.
                KTAccountManager.SetNickname(nickName, null);
                Debug.Log("[------Unity------] LoginWithGameUser, user.userId = " + user.userId);
                Debug.Log("[------Unity------] LoginWithGameUser, user.headerUrl = " + user.headerUrl);
                Debug.Log("[------Unity------] LoginWithGameUser, user.nickname = " + user.nickname);
                Debug.Log("[------Unity------] LoginWithGameUser, user.gender = " + user.gender);
                Debug.Log("[------Unity------] LoginWithGameUser, user.score = " + user.score);
                Debug.Log("[------Unity------] LoginWithGameUser, user.rank = " + user.rank);
                Debug.Log("[------Unity------] LoginWithGameUser, user.snsUserId = " + user.snsUserId);
                Debug.Log("[------Unity------] LoginWithGameUser, user.loginType = " + user.loginType);
                Debug.Log("[------Unity------] LoginWithGameUser, user.gameUserId = " + user.gameUserId);
                Debug.Log("[------Unity------] LoginWithGameUser, user.scoreTag = " + user.scoreTag);
                Debug.Log("[------Unity------] LoginWithGameUser, user.originScore = " + user.originScore);
            }

            if (error != null)
            {
                Debug.Log("[------Unity------] LoginWithGameUser, error.code = " + error.code);
                Debug.Log("[------Unity------] LoginWithGameUser, error.description = " + error.description);
            }
        });
    }

    /// <summary>
    /// 显示KTPlay登录视图
    /// </summary>
    public bool ShowLoginView()
    {
        // Returns true only when it actually opens the login view. False means the SDK is disabled
        // or someone is already logged in.
        if (KTPlay.IsEnabled() && !KTAccountManager.isLoggedIn())
        {
            KTAccountManager.ShowLoginView(true, null);
            return true;

        }
        return false;
    }

    /// <summary>
    /// 退出KTPlay的登陆状态
    /// </summary>
    private void Logout()
    {
        // Guarded so teardown never calls Logout on a disabled SDK.
        if(KTPlay.IsEnabled())
        {
            KTAccountManager.Logout();
        }
    }
    #endregion

    #region 发送好友请求
    /// <summary>
    /// 弹出发送好友请求的View
    /// </summary>
    public void ShowRequestFriendView() {
        KTFriendship.ShowFriendRequestsView();
    }
    #endregion


    #region 暂时不用

    /// <summary>
    /// 获取当前已登录账户
    /// </summary>
    public KTUser GetCurrentUser() {
        // Returns null instead of calling CurrentAccount() when nobody is logged in.
        if (KTAccountManager.isLoggedIn()) {
            KTUser user = KTAccountManager.CurrentAccount();
            return user;
        }
        return null;
    }

    /// <summary>
    /// 展示礼包码界面
    /// </summary>
    public void ShowRedemptionView()
    {
        if (KTPlay.IsEnabled())
        {
        }
    }

    public void SetScreenshotRotation(float degress)
    {
        if (KTPlay.IsEnabled())
        {
            // The value is passed through unchanged to the SDK.
            KTPlay.SetScreenshotRotation(degress);
        }
    }

    /// <summary>
    /// 分享ios指定图片至KTPlay
    /// </summary>
    public void ShareImageToKT()
    {
        if (KTPlay.IsEnabled())
        {
            string sharePicPath = Application.temporaryCachePath + "Documentation/ktplay/captureScreenshot/cache_screenshot_image/screenshot.png";
            // Replace removes every occurrence of "Caches" anywhere in the path, not only a single
            // directory segment.
            sharePicPath = sharePicPath.Replace("Caches", string.Empty);
        }
    }

    /// <summary>
    /// 分享ios截屏至KTPlay
    /// </summary>
    public void ShareScreenshotToKT()
    {
        if (KTPlay.IsEnabled())
        {
            KTPlay.ShareScreenshotToKT("ShareScreenshotToKT Title", "This is my unity screenshot picture!");
        }
    }

    /// <summary>
    /// 拍摄视频分享到ktplay
    /// </summary>
    public void ShareVideoToKT()
    {
        if (KTPlay.IsEnabled())
        {
            string videoFilePath = Application.persistentDataPath + "/video_share.mp4";
        }
    }

    /// <summary>
    /// 分享相册视频至KTPlay
    /// </summary>
    public void ShareAlbumVideoToKT()
    {
        if (KTPlay.IsEnabled())
        {
            KTPlay.ShareVideoToKT(string.Empty, "ShareVideoToKT Title", "This is my unity album!");
        }
    }
    #endregion




    #region 测试代码

    public void SendFriendRequests(string userIds)
    {
    }

    public void GetUserInfo(string userId)
    {
    }
    #endregion

}
