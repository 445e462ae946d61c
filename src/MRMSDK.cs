/*
 * Declares the event and delegate surface for an SDK wrapper: relogin, login success and failure,
 * system tips, update checks and logout, plus purchase handler fields. Every method body is empty,
 * so none of these calls has any effect, and none of the events is raised inside this class.
 */
using UnityEngine;
using System;
using CALVINEX;

public class MRMSDK : Singleton<MRMSDK>
{
    /// <summary>
    /// Public and never assigned here, so it stays false unless other code sets it.
    /// </summary>
    public bool isLogin = false;
    private Action requestHandle;
    private Action sucessHandle;
    private Action failHandle;
    public delegate void HandleOne(string str1);
    public delegate void HandleTwo(string str1, string str2);
    public delegate void HandleZero();
    /// <summary>
    /// Carries a bool flag together with a message string for CheckUpdateEvent subscribers.
    /// </summary>
    public delegate void checkUpdateDelegate(bool isupdate, string message);

    //重新登入
    public event HandleZero ReLoginEvent;
    //登录成功
    public event HandleOne AuthorizeSuccessEvent;
    //登录失败
    public event HandleOne AuthorizeFailedEvent;
    //游戏提示
    public event HandleOne SystemTipEvent;
    public event checkUpdateDelegate CheckUpdateEvent;
    public event HandleZero LogOutEvent;

    #region 省存流量更新
    /// <summary>
    /// 启动省流量更新，openYYB:是否允许打开应用宝本体验证
    /// </summary>
    /// <param name="openYYB"></param>
    public void StartSaveUpdate(bool openYYB)
    {
    }
    #endregion

    #region 获取QQ、WX信息
    /// <summary>
    /// 获取QQ玩家信息
    /// </summary>
    public void QueryQQMyInfo()
    {
    }

    /// <summary>
    /// 获取微信玩家信息
    /// </summary>
    public void QueryWXMyInfo()
    {
    }
    #endregion


    #region 购买
    /// <summary>
    /// The three Action parameters match the private handler fields, but the body keeps nothing.
    /// </summary>
    public void BuyGoodsFromClient(string goodsName, string goodsDes, string productId, int goodPrice, Action mrequestHandle, Action msucessHandle, Action mfailHandle)
    {
    }

    /// <summary>
    /// 注销切换账号。
    /// 开发必须实现切换登录回调并维护自己的游戏账号，将角色账号与各个sdk账号关联绑定，这样在玩家注销账号后，游戏恢复到登陆界面，游戏的角色账号未改变。
    /// 游戏在登陆界面应判断sdk是否支持登陆账号切换方法，是否要展示切换账号按钮。
    /// </summary>
    public void Logout()
    {
    }
    #endregion

    #region 访客登陆接入手Q、微信点击直接登录为访客状态的账号
    public void LoginGuest()
    {
    }
    #endregion
}
