// Stands in for Unity 4's Social API: the SocialPlatforms interfaces (Unity 4.x member sets) and the
// static Social calls, which delegate to Social.Active (by default a local platform nobody signs in to).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}

	public interface IAchievementDescription
	{
	}

	public interface ILeaderboard
	{
	}

	public interface IScore
	{
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;

		public static ISocialPlatform Active
		{
			get { return active ?? (active = new LocalPlatform()); }
			set { active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }
		public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

		// No service behind it: signing in and reporting fail, lists are empty.
		sealed class LocalPlatform : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public string userName { get { return "Local"; } }
			public string id { get { return "0"; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return UserState.Offline; } }
			public Texture2D image { get { return null; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }
			/// <summary>
			/// Callbacks here are called with no null check and sign-in always reports false, so
			/// authenticated stays false; Unity's local platform instead checks the callback for
			/// null, marks the user authenticated and calls back true.
			/// </summary>
			public void Authenticate(Action<bool> callback) { callback(false); }
			public void Authenticate(ILocalUser user, Action<bool> callback) { callback(false); }
			public void LoadFriends(Action<bool> callback) { callback(false); }
			public void LoadFriends(ILocalUser user, Action<bool> callback) { callback(false); }
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
			public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback(new IAchievementDescription[0]); }
			public void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
			/// <summary>
			/// Null in this stub, where Unity's local platform returns a new achievement object.
			/// </summary>
			public IAchievement CreateAchievement() { return null; }
			public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
			public void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback(new IScore[0]); }
			public ILeaderboard CreateLeaderboard() { return null; }
			public void ShowAchievementsUI() { }
			public void ShowLeaderboardUI() { }
			public void LoadScores(ILeaderboard board, Action<bool> callback) { callback(false); }
			public bool GetLoading(ILeaderboard board) { return false; }
			public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback(new IUserProfile[0]); }
		}
	}
}
