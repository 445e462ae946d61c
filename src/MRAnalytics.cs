/*
 * Sends game analytics to two backends: FlurryEntry gets plain, begin/end and error events plus
 * user ID and age, while MRTalkingData gets account, payment, reward, item and mission tracking
 * and the object-valued events. Several wrappers report to both. For example, the single-argument
 * LogEvent builds a parameter dictionary for MRTalkingData and then sends the bare name to
 * FlurryEntry. Event names are built by joining EventName strings with "::" and a detail value.
 * StartSession starts both backends, and Update calls MRTalkingData.MRUpdate every frame, so the
 * singleton's object must stay active for that backend to keep running.
 */
using UnityEngine;
using System.Collections.Generic;
using CALVINEX;

public class MRAnalytics : Singleton<MRAnalytics> 
{
	private const string IOS_APP_ID="YOUR_FLURRY_IOS_APP_ID";
	private const string ANDROID_APP_ID="";
	private const string APP_VERSION = "0.9";
	/// <summary>
	/// LogFormat forwards every message to this handler whenever it is non-null.
	/// </summary>
	private ILogHandler mDefaultLogHandler;
	public MRAnalytics()
	{}

	private bool isInitialised=false;

    public void StartSession()
    {
		FlurryEntry.GetInstance().StartSession();
		MRTalkingData.GetInstance().MRStart();
    }

	/// <summary>
	/// Unity calls this every frame on the singleton's component, which keeps MRTalkingData's
	/// per-frame work going.
	/// </summary>
	void Update()
	{
		MRTalkingData.GetInstance().MRUpdate();	
	}

	public void LogEvent(string eventName)
	{
		Debug.LogFormat("Analytics: Log event ({0})", eventName);
		
		// MRTalkingData receives the event name itself as a key with value 1, plus a "version"
		// entry built from Global.platform and the game version. For example, "reward::daily"
		// gives {"reward::daily": 1, "version": platform + " version:" + game version} in English.
		Dictionary<string, object> dicParam = new Dictionary<string, object>();
		dicParam.Add(eventName, 1);
		dicParam.Add ("version", EventName.version);
		// This resolves to the Dictionary<string, object> overload, so it goes to MRTalkingData
		// only, and Flurry gets just the name on the next line.
		Instance.LogEvent (eventName, dicParam);
		FlurryEntry.GetInstance().LogEvent(eventName);
	}

	/// <summary>
	/// This overload is Flurry-only: string-valued parameters reach FlurryEntry but not
	/// MRTalkingData. As a result, LogAccountLevel's level_up event is seen by Flurry alone.
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		FlurryEntry.GetInstance().LogEvent(eventName,parameters);
		Debug.LogFormat("Analytics: Log events ({0})", eventName);
	}
	/// <summary>
	/// This overload is MRTalkingData-only. C# picks it over the string overload whenever the
	/// dictionary's value type is object.
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string,object> parameters)
	{
		MRTalkingData.GetInstance().OnEvent(eventName,parameters);
		Debug.LogFormat("Analytics: onEvent ({0})"+parameters.ToString() , eventName);
	}

	/// <summary>
	/// Forwards only the name to FlurryEntry.LogEvent, the same call the single-argument LogEvent
	/// ends with, but without the MRTalkingData half.
	/// </summary>
	public void LogTimedEvent(string eventName)
	{
		Debug.LogFormat("Analytics: Log timed event ({0})", eventName);
		FlurryEntry.GetInstance().LogEvent(eventName);
	}

	public void BeginLogEvent(string eventName)
	{
		Debug.LogFormat("Analytics: Begin Log event ({0})", eventName);
		FlurryEntry.GetInstance().BeginLogEvent(eventName);
	}
	public void BeginLogEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.LogFormat("Analytics: Begin Log event ({0})", eventName);
		FlurryEntry.GetInstance().BeginLogEvent(eventName,parameters);
	}
	
	public void EndLogEvent(string eventName)
	{
		Debug.LogFormat("Analytics: End Log event ({0})", eventName);
		FlurryEntry.GetInstance().EndLogEvent(eventName);
	}
	
	public void EndLogEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.LogFormat("Analytics: End Log event ({0})", eventName);
		FlurryEntry.GetInstance().EndLogEvent(eventName);
	}
	
	public void LogUserID(string userID)
	{
		FlurryEntry.GetInstance().LogUserID(userID);
	}
	
	public void LogUserAge(int age)
	{
		FlurryEntry.GetInstance().LogUserAge(age);
		MRTalkingData.GetInstance().OnAccountAge(age);
	}
	
	public void LogException(System.Exception exception, Object context)
	{
		FlurryEntry.GetInstance().LogException(exception, context);
	}
	
	/// <summary>
	/// Errors, exceptions and asserts are formatted once and sent to FlurryEntry as errors. The
	/// formatted message serves as both error ID and text, so identical messages share an ID. Other
	/// log types skip this step. Every type is then passed unchanged to mDefaultLogHandler when one
	/// is set.
	/// </summary>
	public void LogFormat(LogType logType, Object context, string format, params object[] args)
	{
		switch(logType)
		{
		case LogType.Error:
		case LogType.Exception:
		case LogType.Assert:
			// string.Format throws FormatException when a placeholder in format indexes past the
			// end of args.
			string message = string.Format(format, args);
			LogError(message, message, context);
			break;
			
		default:
			break;
		}
		
		if (mDefaultLogHandler != null)
		{
			mDefaultLogHandler.LogFormat(logType, context, format, args);
		}
	}
	
	private void LogError(string errorID, string message, object target)
	{
		FlurryEntry.GetInstance().LogError(errorID, message, target);
	}
	
	/// <summary>
	/// Sets the account login.
	/// </summary>
	public void SetAccountLogin(string openid,string nickName,int gender,int platform)
	{
		MRTalkingData.GetInstance().SetAccountLogin(openid,nickName,gender,platform);
	}

	/// <summary>
	/// Init Talking data's channel.
	/// </summary>
	public void InitChannel(string channel)
	{
		MRTalkingData.GetInstance().Init(channel);
	}

	/// <summary>
	/// Logs the account level.
	/// </summary>
	public void LogAccountLevel(int level)
	{
		// Sends the level to MRTalkingData, then emits two events: the name-plus-level event
		// through the two-backend LogEvent, and a Flurry-only level_up event. For level 5 in
		// English these are "userlevelup::5" and level_up with old_level "4" and new_level "5".
		// Level 1 reports old_level "0".
		MRTalkingData.GetInstance().OnAccountLevel(level);
		LogEvent(EventName.userlevelup + "::" + level);
		
		string user_level_up = "level_up";
		Dictionary<string,string> dicParam = new Dictionary<string,string>();
		dicParam.Add("old_level", (level-1).ToString());
		dicParam.Add("new_level", level.ToString());
		LogEvent(user_level_up,dicParam);

	}
	
	public void LogGameServer(string server)
	{
		MRTalkingData.GetInstance().OnAccountGameServer(server);

		Debug.LogFormat("log gameserver "+server);	
	}

	public void LogGameName(string name)
	{
		MRTalkingData.GetInstance().OnAccountName(name);
		Debug.LogFormat("log game name "+name);	
		
	}

	/// <summary>
	/// EventName.charge and EventName.request are joined with no separator, so in English name
	/// "gems" yields "chargerequest::gems". The default empty name leaves "chargerequest::". Only
	/// MRTalkingData receives the order and currency details.
	/// </summary>
	public void LogChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType,string name = "")
	{
		MRTalkingData.GetInstance().OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
		LogEvent (EventName.charge + EventName.request + "::" + name);
		Debug.LogFormat("log charge request "+iapId);	
	}

	public void LogChargeSuccess(string orderId, string name)
	{
		MRTalkingData.GetInstance().OnChargeSuccess(orderId);
		// In English this is "chargesuccess::" followed by name.
		LogEvent (EventName.charge + EventName.success + "::" + name);
	}

	public void LogReward(double virtualCurrencyAmount, string reason)
	{
		MRTalkingData.GetInstance().OnReward(virtualCurrencyAmount,reason);
		LogEvent (EventName.reward + "::" + reason);
		Debug.LogFormat("log reward "+reason);	
	}
	
	public void LogPurchase(string item, int quantity, double priceInCents = 0)
	{
		MRTalkingData.GetInstance().OnPurchase(item,quantity,priceInCents);
		// MRTalkingData has already received the purchase even when item is null. This check only
		// skips the named event, which would otherwise become a bare "purchase::".
		if(item != null)
			{ LogEvent (EventName.purchase +"::"+ item);	
		}
		Debug.LogFormat("log purchase "+item);	
	}

	public void LogUse(string item, int itemNumber)
	{
		MRTalkingData.GetInstance().OnUse(item,itemNumber);
		LogEvent(EventName.use+"::"+item);
		Debug.LogFormat("log use "+item);	
	}
	
	public void LogMissionBegin(string missionId)
	{
		// Mission calls go to MRTalkingData only and raise no named event, unlike reward, purchase
		// and use.
		MRTalkingData.GetInstance().OnBegin(missionId);
		Debug.LogFormat("log mission begin "+missionId);	
	}
	
	public void LogMissionComplete(string missionId)
	{
		MRTalkingData.GetInstance().OnCompleted(missionId);
		Debug.LogFormat("log mission complete "+missionId);	
	}
	
	public void LogMissionFailed(string missionId,string cause)
	{
		MRTalkingData.GetInstance().OnFailed(missionId,cause);
		Debug.LogFormat("log mission failed "+missionId+" "+cause);	
	}

}

/// <summary>
/// Holds localised event-name parts, each chosen from IsEnglish once when the class is first used.
/// Static field initialisers do not rerun, so a later language change leaves these strings as they
/// were, whereas version is rebuilt on every read.
/// </summary>
public static class EventName
{
	public static string charge = IsEnglish ? "charge" : "充值";
	public static string request = IsEnglish ? "request" : "请求";
	public static string success = IsEnglish ? "success" : "成功";
	public static string reward = IsEnglish ? "reward" : "奖励";
	public static string purchase = IsEnglish ? "purchase" : "购买";
	public static string use = IsEnglish ? "use" : "使用";
	public static string userlevelup = IsEnglish ? "userlevelup" : "玩家升级:";
	public static string login = IsEnglish ? "login" : "登录";
	public static string mission = IsEnglish ? "mission" : "任务";
	public static string complete = IsEnglish ? "complete" : "完成";
	public static string failed = IsEnglish ? "failed" : "失败";
	public static string rate = IsEnglish ? "rate_game" : "玩家评价游戏";
	public static string equipItem = IsEnglish ? "equipItem" : "装备";//装备使用
	public static string perk = IsEnglish ? "perk" : "道具";//魔法相关
	public static string outfit = IsEnglish ? "outfit" : "皮肤";
	public static string tutorial = IsEnglish ? "tutorial" : "新手教程";
	public static string monster = IsEnglish ? "monster" : "怪物";
	public static string levelup = IsEnglish ? "levelup" : "升级到";
	public static string unlock = IsEnglish ? "unlock" : "解锁";
	public static string consume = IsEnglish ? "consume" : "花费";
	public static string crystal = IsEnglish ? "crystal" : "水晶";
	public static string coin = IsEnglish ? "coin" : "金币";
	public static string friendship = IsEnglish ? "friendship" : "友情点数";
	public static string level = IsEnglish ? "level" : "关卡";
	public static string enter = IsEnglish ? "enter" : "进入";
	public static string start = IsEnglish ? "start" : "开始";
	public static string restart = IsEnglish ? "restart" : "重新开始";
	public static string exit = IsEnglish ? "exit" : "退出";
	public static string signin = IsEnglish ? "signin" : "签到";
	public static string PlayAd = IsEnglish ? "Ad" : "播放广告";
	public static string buy = IsEnglish ? "buy" : "购买";
	public static string fatigue = IsEnglish ? "fatigue" : "体力";
	public static string one = IsEnglish ? "one" : "1点";
	public static string all = IsEnglish ? "all" : "全部";
	public static string skip = IsEnglish ? "skip" : "跳过";
	public static string exercise = IsEnglish ? "exercise" : "训练";
	public static string relive = IsEnglish ? "relive" : "复活";
	public static string chapter = IsEnglish ? "chapter" : "篇章";
	public static string other = IsEnglish ? "other" : "其他";
	public static string free = IsEnglish ? "free" : "免费";

	public static string dailychallenge = IsEnglish ? "dailychallenge" : "每日任务";
	public static string achivement = IsEnglish ? "achivement" : "成就";

	public static string getinlevel = IsEnglish ? "getinlevel" : "关卡中获取";
	
	/// <summary>
	/// These labels are fixed strings that IsEnglish does not switch, so mode labels read the same
	/// in both languages.
	/// </summary>
	public static string[] levelMode = new string[] {
		"(普通)", //Normal
		"(计时)", //Timed
		"(拾取)", //Pickup
		"(Boss)",     //Bounty
		"(教程)",  //Tutorial
		"(无尽)",	//Endless
		"(困难)"  //HardModel
	};

	public static string extrasupport = IsEnglish ? "extrasupport" : "外援";
	public static string buyLimit = IsEnglish ? "buylimit" : "购买限时道具";

    public static string channel = IsEnglish ? "channel" : "渠道";
    public static string get = IsEnglish ? "get" : "获取";
    public static string create = IsEnglish ? "create" : "创建";
    public static string user = IsEnglish ? "user" : "用户";
    public static string authorize = IsEnglish ? "Authorize" : "授权";

    public static string server = IsEnglish ? "server" : "服务器";
    public static string connect = IsEnglish ? "connect" : "连接";
    public static string enterGame = IsEnglish ? "enterGame" : "进入游戏";

    public static string guestLogin = IsEnglish ? "guestLogin" : "游客登录";
    public static string QQLogin = IsEnglish ? "QQLogin" : "QQ登录";
    public static string WXLogin = IsEnglish ? "WXLogin" : "微信登录";

    public static string addFriendRequest = IsEnglish ? "addFriendRequest" : "添加好友请求";
    public static string agreeAddFriend = IsEnglish ? "agreeAddFriend" : "同意添加好友";

    public static bool IsEnglish
    {
	    // True for every language except CHINESE, so any other Global.language value selects the
	    // English names.
	    get { return Global.language != LanguageENUM.CHINESE; }
	}
	public static string version
	{
		get
		{
			// Read on each single-argument LogEvent call, so GameManager.Instance must exist by
			// then.
			return IsEnglish ? Global.platform+" version:" + GameManager.Instance.Version : Global.platform+" 版本：" + GameManager.Instance.Version;
		}
	}
}
