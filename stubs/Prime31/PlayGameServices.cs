// Stands in for Prime31's Play Game Services plug-in: signs in a local player when the network is
// reachable, and keeps the player's unlocked achievements and best scores in a file of its own under
// persistentDataPath (so a wipe of the game's data leaves them). Events are raised at once, through
// GPGManager. The achievements and leaderboard views show on the console player's screen.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GPGLeaderboardTimeScope { AllTime }

public class GPGAchievementMetadata
{
	public string achievementId;
	public double progress;
	public int completedSteps;
}

public class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;

	internal static void Authenticated(string playerOrError, bool ok)
	{
		Action<string> e = ok ? authenticationSucceededEvent : authenticationFailedEvent;
		if (e != null)
			e(playerOrError);
	}

	internal static void Unlocked(string achievementId, bool newlyUnlocked, string error)
	{
		if (error == null && unlockAchievementSucceededEvent != null)
			unlockAchievementSucceededEvent(achievementId, newlyUnlocked);
		else if (error != null && unlockAchievementFailedEvent != null)
			unlockAchievementFailedEvent(achievementId, error);
	}

	internal static void Submitted(string leaderboardId, long score, string error)
	{
		if (error == null && submitScoreSucceededEvent != null)
			submitScoreSucceededEvent(leaderboardId, new Dictionary<string, object> { { "score", score } });
		else if (error != null && submitScoreFailedEvent != null)
			submitScoreFailedEvent(leaderboardId, error);
	}
}

public class PlayGameServices
{
	const string NotSignedIn = "not signed in";
	static bool signedIn, debugLog;
	static string view;

	// The service's record of the player: lines "achievement ID" and "score LEADERBOARD BEST".
	static string StateFile
	{
		get { return Path.Combine(Application.persistentDataPath, "PlayGameServices", "player.txt"); }
	}

	static List<string[]> Load()
	{
		List<string[]> records = new List<string[]>();
		if (File.Exists(StateFile))
			foreach (string line in File.ReadAllLines(StateFile))
				records.Add(line.Split(' '));
		return records;
	}

	static void Save(List<string[]> records)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
		File.WriteAllLines(StateFile, records.ConvertAll(r => string.Join(" ", r)));
	}

	static string[] Find(List<string[]> records, string kind, string id)
	{
		return records.Find(r => r[0] == kind && r[1] == id);
	}

	static void Log(string text)
	{
		if (debugLog)
			Debug.Log("PlayGameServices: " + text);
	}

	public static string ScreenText()
	{
		return view;
	}

	// The device's back key closes an open view; true when one was open.
	public static bool CloseView()
	{
		bool open = view != null;
		view = null;
		return open;
	}

	public static void enableDebugLog(bool shouldEnable)
	{
		debugLog = shouldEnable;
	}

	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
		// The settings are ignored here and only the client ID is logged, whereas the real plug-in
		// configures itself from them.
		Log("init " + clientId);
	}

	public static bool isSignedIn()
	{
		return signedIn;
	}

	public static void authenticate()
	{
		// Sign-in succeeds at once, with no account dialog, whenever the network is reachable,
		// unlike the real plug-in, which goes through Google's sign-in flow.
		signedIn = Application.internetReachability != NetworkReachability.NotReachable;
		Log(signedIn ? "signed in" : "sign-in failed: network unreachable");
		GPGManager.Authenticated(signedIn ? "local player" : "network unreachable", signedIn);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!signedIn)
		{
			GPGManager.Unlocked(achievementId, false, NotSignedIn);
			return;
		}
		List<string[]> records = Load();
		bool newlyUnlocked = Find(records, "achievement", achievementId) == null;
		if (newlyUnlocked)
		{
			records.Add(new string[] { "achievement", achievementId });
			Save(records);
		}
		Log("unlocked " + achievementId);
		GPGManager.Unlocked(achievementId, newlyUnlocked, null);
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if (!signedIn)
		{
			GPGManager.Submitted(leaderboardId, score, NotSignedIn);
			return;
		}
		List<string[]> records = Load();
		string[] best = Find(records, "score", leaderboardId);
		if (best == null)
			records.Add(new string[] { "score", leaderboardId, score.ToString() });
		else if (score > long.Parse(best[2]))
			best[2] = score.ToString();
		Save(records);
		Log("score " + score + " to " + leaderboardId);
		GPGManager.Submitted(leaderboardId, score, null);
	}

	// The signed-in player's unlocked achievements, each complete.
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
		if (signedIn)
			foreach (string[] r in Load())
				if (r[0] == "achievement")
					list.Add(new GPGAchievementMetadata { achievementId = r[1], progress = 100.0 });
		return list;
	}

	public static void showAchievements()
	{
		if (!signedIn)
		{
			Log("achievements view: " + NotSignedIn);
			return;
		}
		List<string> ids = getAllAchievementMetadata().ConvertAll(a => a.achievementId);
		view = "achievements view: " + (ids.Count == 0 ? "none unlocked" : string.Join(", ", ids));
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		if (!signedIn)
		{
			Log("leaderboard view: " + NotSignedIn);
			return;
		}
		string[] best = Find(Load(), "score", leaderboardId);
		view = string.Format("leaderboard view {0} ({1}): {2}", leaderboardId, timeScope, best == null ? "no score yet" : "your best " + best[2]);
	}
}
