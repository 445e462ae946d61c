/*
 * Bridges login and payment to Java methods on the current Unity activity. Login works in two
 * passes: the first call asks the activity to log in, and LoginResult later stores the returned
 * openid and username. The next Login call turns those into a GetAuthorizeUserInfoArg event and
 * marks the player logged in. Pay keeps one pending success callback and one pending failure
 * callback, and PayResult runs the matching one at most once.
 */
using CALVINEX;
using UnityEngine;

public class MRHuawei : Singleton<MRHuawei>
{
    private System.Action PaySuccessAction = null;
    private System.Action PayFailAction = null;
    /// <summary>
    /// A parsed LoginResult sets this, which switches Login from asking the activity to firing the
    /// authorize event. Logout clears it but keeps userInfo.
    /// </summary>
    bool IsloginSDK = false;

    public bool Islogin
    {
        get;
        set;
    }

    private bool logining = false;

    private JsonData userInfo;

    public class JsonData
    {
        public string openid;
        public string username;
    }

    void Start ()
	{
	}
	
	void Update () {
		
	}

    public void Init()
    {
        Call("Init", gameObject.name);
    }

    public void Logout()
    {
        Islogin = false;
        IsloginSDK = false;
    }

    public void Login()
    {
        if (!IsloginSDK)
        {
            Call("login");
        }
        else
        {
            // userid prefixes Global.platform to the openid, so the same openid on two platforms
            // gives different IDs. An empty username is replaced with a random name, which stays
            // in userInfo for later calls.
            GetAuthorizeUserInfoArg arg = new GetAuthorizeUserInfoArg();
            arg.userid = Global.platform + userInfo.openid;
            if (string.IsNullOrEmpty(userInfo.username))
            {
                userInfo.username = RandomNameInfoMgr.GetInstance().RandomName();
            }
            arg.nickname = userInfo.username;
            arg.platform = 1;
            MREventSystem.Instance.FireGetAuthorizeUserInfoEvent(this, arg);
            Islogin = true;
        }
    }

    public void AddPlayerInfo(string gameRank, string gameRole, string gameArea = "China—Android—01", string GameSociaty = "No")
    {
        //gameRank 玩家级别
        //gameRole 玩家角色
        //gameArea 服务器名称
        //GameSociaty 公会名
        Call("addPlayerInfo", gameRank, gameRole, gameArea, GameSociaty);
    }

    /// <param name="sucessAction">支付成功之后的动作</param>
    /// <param name="failAction">支付失败之后的动作</param>
    /// <param name="productName">商品名称</param>
    /// <param name="productDesc">商品描述</param>
    /// <param name="productPrice">商品价格</param>
    /// <param name="productID">商品ID，保留</param>
    /// <param name="orderId">订单ID</param>
    public void Pay(System.Action sucessAction,System.Action failAction, string productName, string productDesc,float productPrice,string productID,string orderId,int xiaomiPayId = 0)
    {
        PaySuccessAction = sucessAction;
        PayFailAction = failAction;
        // The price is formatted with "F", two decimals by default in the current culture, so 6
        // becomes "6.00". A new Pay overwrites any callbacks still pending from an earlier one.
        Call("Pay", string.Format("{0:F}",productPrice),productName, productDesc, orderId, string.Empty);
    }

    void Call(string method, params object[] args)
    {
        // Off Android every call returns without doing anything.
        if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivityObj = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentActivityObj.Call(method, args);
            }
        }
    }

    public void InitResult(string message)
    {
        Debug.Log("Init result:" + message);
    }

    public void LoginResult(string message)
    {
        Debug.Log("login result:" + message);
        logining = false;
        // A "fail" message, or a result arriving after login is complete, is ignored. Any other
        // message must be JSON with openid and username fields.
        if (Islogin || message == "fail")
        {
            return;
        }

        IsloginSDK = true;
        userInfo = JsonUtility.FromJson<JsonData>(message);
    }

    public void PayResult(string message)
    {
        Debug.Log("pay result:" + message);
        // Any message other than exactly "success" counts as a failure.
        if (message == "success")
        {
            if(PaySuccessAction != null)
            {
                PaySuccessAction();
                PaySuccessAction = null;
            }
        }
        else
        {
            if(PayFailAction != null)
            {
                PayFailAction ();
                PayFailAction = null;
            }
        }
    }
}
