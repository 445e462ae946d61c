using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CALVINEX;
using SimpleJson;
using UnityEngine;
using Xunit;

// The game-server stand-in (stubs/GameServer, built with the tests) on Play.ServerPort, the port the
// game reaches through http_proxy, while NetworkTests run.
public sealed class GameServer : IDisposable
{
	public const string Notice = "Race week";
	static readonly int Port = Play.ServerPort;
	Process _process;

	public GameServer() { Start(); }

	// Starts the server and waits (bounded) until it accepts connections.
	public void Start()
	{
		string dir = AppContext.BaseDirectory.Replace(Path.Combine("tests", "Game.Tests"), Path.Combine("stubs", "GameServer"));
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (string arg in new[] { Path.Combine(dir, "GameServer.dll"), "--urls", "http://127.0.0.1:" + Port, "--notice", Notice })
			start.ArgumentList.Add(arg);
		_process = Process.Start(start);
		_process.BeginOutputReadLine();
		_process.BeginErrorReadLine();
		for (Stopwatch w = Stopwatch.StartNew(); ; Thread.Sleep(50))
		{
			try { using (new TcpClient("127.0.0.1", Port)) return; }
			catch (SocketException) when (w.Elapsed.TotalSeconds < 20 && !_process.HasExited) { }
		}
	}

	public void Stop()
	{
		_process.Kill();
		_process.WaitForExit(5000);
		_process.Dispose();
	}

	public void Dispose() { Stop(); }
}

public class NetworkTests : IClassFixture<GameServer>
{
	readonly GameServer _server;

	public NetworkTests(GameServer server) { _server = server; }

	static MRUserProfile Profile { get { return Singleton<MRData>.Instance.UserProfile; } }
	static NetRequestManager Net { get { return Singleton<NetRequestManager>.Instance; } }
	static MREventSystem Events { get { return Singleton<MREventSystem>.Instance; } }

	// Runs frames until done (bounded: the game's own request timeout is 10 s).
	static void Frames(Func<bool> done)
	{
		for (Stopwatch w = Stopwatch.StartNew(); !done() && w.Elapsed.TotalSeconds < 12; Thread.Sleep(1))
			Play.Frames(1);
		Assert.True(done());
	}

	// Sends as a screen does, then runs frames until the reply's handler raises the event.
	static T Reply<T>(Action<EventHandler<T>> listen, Action send) where T : NetEventArgs
	{
		List<T> got = new List<T>();
		listen((s, a) => got.Add(a));
		send();
		Frames(() => got.Count > 0);
		return got[0];
	}

	// Sign-in as MRUILogo makes it: the authorized device id and name, user/create, then as
	// CreateUserCallBack: the server id kept and, for a new binding, the local profile uploaded.
	static NetResCreateUser SignIn(string name, string userid = null)
	{
		Profile.MrID = 0;
		Profile.UserID = userid ?? "udid_UC" + Guid.NewGuid().ToString("N");
		Profile.NickName = name;
		CreateUserResultArg arg = Reply<CreateUserResultArg>(h => Events.CreateUserHandler += h, Net.CreateUserData);
		Assert.Equal(NetCode.RespondSuccess, arg.code);
		Profile.SaveAuthorizeInfo(arg.data.mrid);
		MRHelper.SetMRIdByKey(arg.data.userid, arg.data.mrid);
		if (arg.data.isbind)
			Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Net.UpdateUserData(JsonUtility.ToJson(Profile)));
		return arg.data;
	}

	static MRUserProfile Fetch()
	{
		GetUserDataArg arg = Reply<GetUserDataArg>(h => Events.GetUserDataHandler += h, Net.GetUserData);
		Assert.Equal(NetCode.RespondSuccess, arg.code);
		return arg.data;
	}

	// Entering the game as MRUILogo.HandlerGetUserData does: the newer progress wins, the local
	// profile takes the server's social data otherwise.
	static bool Enter()
	{
		MRUserProfile net = Fetch();
		Singleton<MRData>.Instance.ChangeLocalUserProfile(net.MrID);
		bool useNet = Profile.CheckUpdateByProgress(net.MonsterExperienceProgress, net.MonsterEquipmentProgress, net.LevelStarsProgress, net.PlayerExperienceProgress);
		if (useNet)
			Singleton<MRData>.Instance.UseNetUserProfile(net);
		else
			Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Singleton<MRData>.Instance.UseLocalUserProfile(net));
		return useNet;
	}

	static NetCode Score(string level, int score)
	{
		UpdateScoreInfo info = new UpdateScoreInfo { userid = Profile.UserID, key = level, type = 0, score = score, time = MRGameUtility.GetUTCTime() };
		return Reply<NetEventArgs>(h => Events.UpdateScoreInfoHandler += h, () => Net.MarkScore(info)).code;
	}

	[Fact] // B3: once the title screen has faded in, Start authorizes the device; user/create binds its
	       // id once; the uploaded profile comes back.
	public void SignInCreatesTheAccountOnceAndFetchesItsProfile()
	{
		Play.Boot();
		UIManager ui = Play.Menu();
		MRUILogo logo = Play.Screen<MRUILogo>(ui, MRUIType.UILogo);
		Play.Content(logo.gameObject, "Guest_Platform/ButtonGuest", "StartUI_OffOn:TweenScale", "ButtonStart", "buttonFriends", "connectLabel:UILabel", "LogoGlow_PFX");
		new GameObject("Scene").AddComponent<MRSceneObj>();
		// Input is blocked while the screen fades in.
		logo.MRStart();
		PlayerHost.RunFrame(1f);
		GetAuthorizeUserInfoArg device = Reply<GetAuthorizeUserInfoArg>(h => Events.GetAuthorizeUserInfoHandler += h, () => Play.Tap(logo.ButtonStart));
		// The rest is CreateUserCallBack's, which goes on into the stage screens: SignIn makes its calls.
		UnityEngine.Object.Destroy(logo.gameObject);
		NetResCreateUser created = SignIn(device.nickname, device.userid);
		Assert.True(created.isbind);
		Assert.True(Singleton<GameManager>.Instance.SocialManager.IsSocialFirstBind);
		MRUserProfile net = Fetch();
		Assert.Equal(new object[] { created.mrid, device.nickname }, new object[] { net.MrID, net.NickName });
		Assert.Equal(JsonUtility.ToJson(Profile.CharacterProfile), JsonUtility.ToJson(net.CharacterProfile));

		Play.Boot(firstRun: false);
		NetResCreateUser again = SignIn("Ann", created.userid);
		Assert.Equal(created.mrid, again.mrid);
		Assert.False(again.isbind);
	}

	[Fact] // A4: saved profile changes go up in LateUpdate; queued scores wait in PlayerPrefs until sent.
	public void ProfileChangesAndScoresSyncInTheBackground()
	{
		Play.Boot();
		SignIn("Ben");
		UpdateProfileArg sync = Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Profile.AwardCurrency(MRCurrencyType.Coin, 250));
		Assert.Equal(sync.data.time, Profile.Date);
		Assert.Equal(250, Fetch().NormalCurrency);
		// Experience goes up under its own key, beside the level progress.
		Profile.ExperienceProfile.experience = 70;
		Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Profile.saveExperienceProfilesToStorage(Profile.ExperienceProfile));
		MRUserProfile net = Fetch();
		Assert.Equal(70, net.ExperienceProfile.experience);
		Assert.Equal(JsonUtility.ToJson(Profile.LevelProfiles[0]), JsonUtility.ToJson(net.LevelProfiles[0]));

		List<NetEventArgs> sent = new List<NetEventArgs>();
		Events.UpdateScoreInfoHandler += (s, a) => sent.Add(a);
		Net.MarkScore(new UpdateScoreInfo { userid = Profile.UserID, key = "1_1", score = 900 });
		Assert.Contains("900", PlayerPrefs.GetString("scoreInfo"));
		Frames(() => sent.Count > 0);
		Assert.Equal(NetCode.RespondSuccess, sent[0].code);
		Assert.Equal("[]", PlayerPrefs.GetString("scoreInfo"));
	}

	[Fact] // B2: the server's notices reach the notification popup's handler.
	public void NoticesArriveFromTheServer()
	{
		Play.Boot();
		GetNotificationArg arg = Reply<GetNotificationArg>(h => Events.GetNotificationInfoHandler += h, Net.GetNotice);
		NotificationData notice = Assert.Single(arg.notice.notices);
		Assert.Equal(GameServer.Notice, notice.title);
		Assert.InRange(MRGameUtility.GetUTCTime(), notice.starttime, notice.endtime);
	}

	[Fact] // B4: without newer progress on the server the local profile stays and takes the server's
	       // social data (and goes up); with newer progress the server's profile replaces it.
	public void EnteringTheGameMergesTheServerProfile()
	{
		Play.Boot();
		NetResCreateUser dan = SignIn("Dan");
		SignIn("Eve");
		Reply<NetEventArgs>(h => Events.SendFriendReqInfoHandler += h, () => Net.SendFriendRequest(dan.mrid));
		SignIn("Dan", dan.userid);
		Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Profile.AwardCurrency(MRCurrencyType.Coin, 40));
		Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Net.UpdateUserData(new JsonObject { { "coin", 4321 } }));
		Assert.False(Enter());
		Assert.Equal(new[] { 40, 1 }, new[] { Profile.NormalCurrency, Profile.FriendsRequest.Count });
		Assert.Equal(40, Fetch().NormalCurrency);

		// Another device uploaded more progress: its profile replaces the local one.
		Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Net.UpdateUserData(new JsonObject { { "playerExperienceProgress", 99999 }, { "coin", 4321 } }));
		Assert.True(Enter());
		Assert.Equal(4321, Profile.NormalCurrency);
	}

	[Fact] // B5: the user-info "Local" upload sends the local profile; the download's date is the last sync's.
	public void UserInfoSyncUploadsAndShowsTheSyncDate()
	{
		Play.Boot();
		SignIn("Fay");
		MRUIUserInfo info = Play.Screen<MRUIUserInfo>(Play.Menu(), MRUIType.UIUserInfo);
		info.InProcess = info.ProcessSuccess = info.ProcessFail = new GameObject("Process");
		info.ServerInfo = new GameObject("ServerInfo").AddComponent<UILabel>();
		info.CloseButton = info.UpdateButton = info.LogButton = Play.Content(info.gameObject, "Buttons:BoxCollider");
		info.LocalButton = Play.Content(info.gameObject, "UserInfo:BoxCollider", "UserInfo/Name:UILabel", "Picture:UITexture", "Local:BoxCollider");
		info.MRStart();
		Profile.NickName = "Fay Lee"; // kept on this device only
		UpdateProfileArg up = Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Play.Tap(info.LocalButton));
		Assert.Equal(up.data.time, Profile.Date);
		MRUserProfile net = Fetch();
		Assert.Equal(new object[] { Profile.Date, "Fay Lee" }, new object[] { net.Date, net.NickName });
	}

	[Fact] // C6: scores queued through MarkScore reach the server, and the per-level board's reply reaches
	       // the leaderboard handler parsed into its arg (the ranking is the server's).
	public void LevelLeaderboardShowsTheScoresPostedForTheLevel()
	{
		Play.Boot();
		string level = "lv" + Guid.NewGuid().ToString("N");
		SignIn("Gil");
		Assert.Equal(NetCode.RespondSuccess, Score(level, 500));
		SignIn("Hal");
		Score(level, 800);
		NetReqFetchLeadBoard req = new NetReqFetchLeadBoard { mrid = Profile.MrID, type = "alltime", leveltype = "0", levelid = level };
		FetchLeadboardInfoArg arg = Reply<FetchLeadboardInfoArg>(h => Events.FetchLeadboardInfoHandler += h, () => Net.FetchLeadboard(req));
		Assert.Equal(NetCode.RespondSuccess, arg.code);
		Assert.Equal(new[] { "Gil:500", "Hal:800" }, arg.info.rank.Select(r => r.nickname + ":" + r.score).OrderBy(r => r));

		// Its Close clears the rows and hides the popup.
		MRUIFriendList board = Play.Screen<MRUIFriendList>(Play.Menu(), MRUIType.UIFriendList);
		GameObject close = Play.Content(board.gameObject, "Label_Title", "Scroll View_Ranking:UIScrollView UIGrid", "GUI_X");
		board.MRStart();
		Play.Tap(close);
		Assert.False(board.gameObject.activeSelf);
	}

	[Fact] // C6: a success reply without a rank list (a level nobody has scored) leaves both boards empty
	       // and ends their wait.
	public void LeaderboardReplyWithoutRanksEndsTheWait()
	{
		Play.Boot();
		Global.selectedLevel = LevelInfo.GetLevelByKey("cs.1.2");
		UIManager ui = Play.Menu();
		MRUIFriendList board = Play.Screen<MRUIFriendList>(ui, MRUIType.UIFriendList);
		GameObject waiting = Play.Content(board.gameObject, "Label_Title:UILabel", "Scroll View_Ranking:UIScrollView UIGrid", "User", "Connecting");
		board.MRStart();
		board.SetCurLevelInfo(Global.selectedLevel);
		MRUIHighScoreList scores = Play.Screen<MRUIHighScoreList>(ui, MRUIType.UIHighScoreList);
		GameObject waitingToo = Play.Content(scores.gameObject, ":MRUITweenController", "Scroll View_Ranking:UIScrollView", "User_LeaderBoard_GameUI/Label_Friend:UILabel",
			"User_LeaderBoard_GameUI/Sprite_Profile:UITexture", "User_LeaderBoard_GameUI/Label_ScoreAmount:UILabel", "User_LeaderBoard_GameUI/Label_PlayerLevel:UILabel", "Connecting");
		scores.MRStart();
		waiting.SetActive(true);
		waitingToo.SetActive(true);

		FetchLeadboardHandler handler = new FetchLeadboardHandler();
		handler.Execute(handler.ParseReceieve("{\"self\":-1}"), NetCode.RespondSuccess);

		Assert.False(waiting.activeSelf);
		Assert.False(waitingToo.activeSelf);
	}

	[Fact] // C6: the reply to the global board, left for the friends board while it was pending, is kept for
	       // the global board only; the friends board waits for its own.
	public void ALeaderboardReplyForATabLeftMeanwhileIsCachedForItsOwnTab()
	{
		Play.Boot();
		Profile.MrID = 7;
		Profile.FriendList = new List<int>();
		LevelInfo level = LevelInfo.GetLevelByKey("cs.1.2");
		MRUIFriendList board = Play.Screen<MRUIFriendList>(Play.Menu(), MRUIType.UIFriendList);
		GameObject friends = Play.Content(board.gameObject, "Label_Title:UILabel", "Scroll View_Ranking:UIScrollView UIGrid", "User", "button_Friends");
		GameObject waiting = Play.Content(board.gameObject, "Connecting");
		board.MRStart();
		board.SetCurLevelInfo(level);
		board.LevelInfo = level;
		board.MREnter();
		UIEventListener.Get(friends).onPress(friends, true);
		UIEventListener.Get(friends).onPress(friends, false);
		string key = "7_{0}_" + (int)level.Mode + "_cs.1.2";

		FetchLeadboardHandler handler = new FetchLeadboardHandler();
		handler.Execute(handler.ParseReceieve("{\"rank\":[],\"self\":-1}"), NetCode.RespondSuccess);
		Assert.True(waiting.activeSelf);
		Assert.True(MRCacheManager.Instance.Exist(string.Format(key, "alltime")));
		Assert.False(MRCacheManager.Instance.Exist(string.Format(key, "friends")));
		handler.Execute(handler.ParseReceieve("{\"rank\":[],\"self\":-1}"), NetCode.RespondSuccess);
		Assert.False(waiting.activeSelf);
		Assert.True(MRCacheManager.Instance.Exist(string.Format(key, "friends")));
	}

	[Fact] // G1: the friends list is fetched, a gift sent (with its record), a friend removed.
	public void FriendsListSendsGiftsAndRemovesFriends()
	{
		Play.Boot();
		NetResCreateUser kim = SignIn("Kim");
		int lee = SignIn("Lee").mrid;
		Reply<AddFriendResultArg>(h => Events.AddFriendDataHandler += h, () => Net.AddFriend(kim.mrid));
		Enter();
		FetchFriendsArgs list = Reply<FetchFriendsArgs>(h => Events.FetchFriendsDataHandler += h, Net.FetchFriends);
		Assert.Equal("Kim", Assert.Single(list.data.friends).nickname);

		// A gift as MRUIGameFriend.OnButtonSendClick sends it: the record, user/sendgift, the record up.
		List<NetEventArgs> gift = new List<NetEventArgs>();
		Events.SendGiftInfoHandler += (s, a) => gift.Add(a);
		Profile.SendFriendsGifts.Add(new MRGiftData { mrid = kim.mrid, date = MRGameUtility.GetUTCTime() });
		Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () => Net.SendGiftToFriend(kim.mrid));
		Frames(() => gift.Count > 0);
		Assert.Equal(NetCode.RespondSuccess, gift[0].code);
		Reply<NetEventArgs>(h => Events.RemoveFriendInfoHandler += h, () => Net.RemoveFriend(kim.mrid));
		MRUserProfile net = Fetch();
		Assert.Empty(net.FriendList);
		Assert.Equal(kim.mrid, Assert.Single(net.SendFriendsGifts).mrid);

		SignIn("Kim", kim.userid);
		net = Fetch();
		Assert.Empty(net.FriendList);
		Assert.Equal(lee, Assert.Single(net.FriendGifts).mrid);
	}

	[Fact] // G2: the mailbox shows requesters, accepts one, declines one and claims a gift.
	public void MailboxAnswersFriendRequestsAndReceivesGifts()
	{
		Play.Boot();
		NetResCreateUser max = SignIn("Max");
		int ned = SignIn("Ned").mrid;
		Reply<NetEventArgs>(h => Events.SendFriendReqInfoHandler += h, () => Net.SendFriendRequest(max.mrid));
		Reply<NetEventArgs>(h => Events.SendGiftInfoHandler += h, () => Net.SendGiftToFriend(max.mrid));
		int oli = SignIn("Oli").mrid;
		Reply<NetEventArgs>(h => Events.SendFriendReqInfoHandler += h, () => Net.SendFriendRequest(max.mrid));
		SignIn("Max", max.userid);
		Enter();

		GetBasicUserDatasArg rows = Reply<GetBasicUserDatasArg>(h => Events.GetBasicUserDatasInfoHandler += h, () => Net.GetBasicUserData(Profile.FriendsRequest));
		Assert.Equal(new[] { "Ned", "Oli" }, rows.data.userBasicDatas.Select(u => u.nickname));
		Assert.Equal(ned, Reply<AddFriendResultArg>(h => Events.AddFriendDataHandler += h, () => Net.AddFriend(ned)).data.mrid);
		Reply<NetEventArgs>(h => Events.RemoveFriendRequestHandler += h, () => Net.RemoveFriendRequest(oli));
		GetGiftDataArg gifts = Reply<GetGiftDataArg>(h => Events.ReceieveGiftInfoHandler += h, () => Net.ReceieveGift(Profile.FriendGifts));
		Assert.Equal(ned, Assert.Single(gifts.data.gifts).mrid);
		MRUserProfile net = Fetch();
		Assert.Equal(new[] { ned }, net.FriendList);
		Assert.Empty(net.FriendsRequest);
		Assert.Empty(net.FriendGifts);

		// The mailbox starts: its 150 rows are cloned from the scene's row, whose gift points are hidden.
		MRUIMailBox mailbox = Play.Screen<MRUIMailBox>(Play.Menu(), MRUIType.UIMailBox);
		mailbox.gameObject.AddComponent<UIGrid>();
		mailbox.FriendItem = Play.Content(mailbox.gameObject, "Friend");
		Play.Content(mailbox.FriendItem, "Label_FriendName", "Sprite_ProfileWindow", "Sprite_Profile", "Sprite_Select", "Label_PlayerLevel", "Label_ActiveLast",
			"FriendRequest/ButtonAccept", "FriendRequest/ButtonDecline", "GiftBag/ButtonAccept", "GiftBag/Sprite_FriendPoint:UILabel");
		mailbox.MRStart();
		Assert.Equal(150, mailbox.gameObject.GetComponentsInChildren<UILabel>(true).Count(l => l.text == "10"));
	}

	[Fact] // G2: a gift-tab reply without a user list (no gifts waiting) fills no row and ends the wait.
	public void MailboxGiftReplyWithoutUsersEndsTheWait()
	{
		Play.Boot();
		UIManager ui = Play.Menu();
		MRUIMailBox mailbox = Play.Screen<MRUIMailBox>(ui, MRUIType.UIMailBox);
		mailbox.gameObject.AddComponent<UIGrid>();
		mailbox.FriendItem = Play.Content(mailbox.gameObject, "Friend");
		Play.Content(mailbox.FriendItem, "Label_FriendName:UILabel", "Sprite_ProfileWindow", "Sprite_Profile:UITexture", "Sprite_Select", "Label_PlayerLevel:UILabel",
			"Label_ActiveLast:UILabel", "FriendRequest/ButtonAccept:BoxCollider", "FriendRequest/ButtonDecline:BoxCollider", "GiftBag/ButtonAccept:BoxCollider",
			"GiftBag/Sprite_FriendPoint:UILabel");
		GameObject waiting = Play.Content(mailbox.gameObject, "Connecting");
		mailbox.MRStart();
		// As MREnter leaves it: the mailbox on top, loading, the gift tab's user/getbasic sent.
		ui.UpdateActiveUI(mailbox, true);
		waiting.SetActive(true);

		GetBasicUserDatasHandler handler = new GetBasicUserDatasHandler();
		handler.Execute(handler.ParseReceieve("{}"), NetCode.RespondSuccess);

		Assert.False(waiting.activeSelf);
	}

	[Fact] // A4: a score whose upload failed goes up again in the same run once the server answers.
	public void AFailedScoreUploadIsRetriedWithoutARestart()
	{
		Play.Boot();
		SignIn("Joy");
		_server.Stop();
		try
		{
			Assert.Equal(NetCode.RespondError, Score("1_3", 800));
		}
		finally
		{
			_server.Start();
		}
		List<NetEventArgs> sent = new List<NetEventArgs>();
		Events.UpdateScoreInfoHandler += (s, a) => sent.Add(a);
		Frames(() => sent.Any(a => a.code == NetCode.RespondSuccess));
		Assert.Equal("[]", PlayerPrefs.GetString("scoreInfo"));
	}

	[Fact] // Error paths: non-200 → RequestError, no answer in time → TimeOut, no server → RespondError;
	       // a score that failed stays queued and goes up on the next launch.
	public void FailedRequestsReachTheHandlersAndQueuedScoresWait()
	{
		Play.Boot();
		SignIn("Ivy");
		int mrid = Profile.MrID;
		Profile.MrID = int.MaxValue; // an id the server does not hold: 404
		GetUserDataArg unknown = Reply<GetUserDataArg>(h => Events.GetUserDataHandler += h, Net.GetUserData);
		Assert.Equal(new object[] { NetCode.RequestError, null }, new object[] { unknown.code, unknown.data });
		Profile.MrID = mrid;
		long date = Profile.Date;
		UpdateProfileArg late = Reply<UpdateProfileArg>(h => Events.UpdateProfileHandler += h, () =>
		{
			Net.UpdateUserData(new JsonObject { { "coin", 1 } });
			PlayerHost.RunFrame(11f); // 11 s of game time pass before the reply is read
		});
		Assert.Equal(new object[] { NetCode.TimeOut, date }, new object[] { late.code, Profile.Date });

		_server.Stop();
		try
		{
			Assert.Equal(NetCode.RespondError, Score("1_2", 700));
		}
		finally
		{
			_server.Start();
		}
		Assert.Contains("700", PlayerPrefs.GetString("scoreInfo"));
		List<NetEventArgs> sent = new List<NetEventArgs>();
		Play.Boot(firstRun: false);
		Events.UpdateScoreInfoHandler += (s, a) => sent.Add(a);
		Frames(() => sent.Count > 0);
		Assert.Equal(NetCode.RespondSuccess, sent[0].code);
		Assert.Equal("[]", PlayerPrefs.GetString("scoreInfo"));
	}
}
