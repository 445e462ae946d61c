// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms: the sign-in service answers "not authenticated", reports fail and loads find nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global = 0, FriendsOnly = 1 }
	public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }

	public struct Range
	{
		public int from;
		public int count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}

	public interface IUserProfile
	{
		string userName { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		bool underage { get; }
		IUserProfile[] friends { get; }
	}

	public interface IScore
	{
		string userID { get; }
		string formattedValue { get; }
	}

	public interface ILeaderboard
	{
		void LoadScores(Action<bool> callback);
		string id { get; set; }
		UserScope userScope { get; set; }
		Range range { get; set; }
		TimeScope timeScope { get; set; }
		IScore[] scores { get; }
		uint maxRange { get; }
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		DateTime lastReportedDate { get; }
	}

	// Nobody is signed in.
	internal class LocalUser : ILocalUser
	{
		public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		public bool authenticated { get { return false; } }
		public bool underage { get { return false; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		public string userName { get { return string.Empty; } }
		public Texture2D image { get { return null; } }
	}

	internal class Leaderboard : ILeaderboard
	{
		public string id { get; set; }
		public UserScope userScope { get; set; }
		public Range range { get; set; } = new Range(1, 10);
		public TimeScope timeScope { get; set; } = TimeScope.AllTime;
		public IScore[] scores { get; private set; } = new IScore[0];
		public uint maxRange { get { return 0; } }
		public void LoadScores(Action<bool> callback) { if (callback != null) callback(false); }
	}

	internal class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return false; } }
		public DateTime lastReportedDate { get { return DateTime.MinValue; } }
		public void ReportProgress(Action<bool> callback) { if (callback != null) callback(false); }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static readonly ILocalUser _localUser = new LocalUser();
		public static ILocalUser localUser { get { return _localUser; } }
		public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
		public static IAchievement CreateAchievement() { return new Achievement(); }
		/// <summary>
		/// Ignores the score and board and always reports failure, whereas Unity's
		/// Social.ReportScore sends the score through the active social platform.
		/// </summary>
		public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { if (callback != null) callback(new IUserProfile[0]); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { if (callback != null) callback(new IAchievement[0]); }
		/// <summary>
		/// Shows nothing, whereas Unity's Social.ShowLeaderboardUI asks the active social platform
		/// to show its leaderboard view.
		/// </summary>
		public static void ShowLeaderboardUI() { }
	}
}
