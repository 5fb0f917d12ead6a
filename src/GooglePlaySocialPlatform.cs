/*
 * Implements Unity's social-platform interface over Play Game Services for achievements, one
 * leaderboard and the local user. The constructor initialises the service and subscribes to the
 * score-submission events for the platform's lifetime. ReportScore stores the caller's callback,
 * and those event handlers later report the outcome through it. Award values are mapped to service
 * achievement ids by a switch, and LoadAchievements copies the service's achievement metadata into
 * achievement objects.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

public class GooglePlaySocialPlatform : ISocialPlatform, ISocialPlatformEx
{
	public GooglePlaySocialPlatform()
	{
		PlayGameServices.enableDebugLog(true);
		
		PlayGameServices.init("YOUR_CLIENT_ID.apps.googleusercontent.com", true, true, true);
		
		GPGManager.submitScoreSucceededEvent += GPGManager_submitScoreSucceededEvent;
		GPGManager.submitScoreFailedEvent += GPGManager_submitScoreFailedEvent;
		
		
	}
	
	/// <summary>
	/// Replaced by each ReportScore call; both score events report to whatever callback is stored
	/// when they fire, and nothing clears it afterwards.
	/// </summary>
	System.Action<bool> submitScoreCallback;
	
	/// <summary>
	/// Translates an award to the achievement id the service expects; any award without a case here
	/// throws, so each new award value needs one.
	/// </summary>
	public string GetServiceAchievementNameFromAwardId(AwardId awardId)
	{
		switch (awardId)
		{
		case AwardId.first_moderate_puzzle:
			return "YOUR_ACHIEVEMENT_ID_FIRST_MODERATE_PUZZLE";
		case AwardId.first_hard_puzzle:
			return "YOUR_ACHIEVEMENT_ID_FIRST_HARD_PUZZLE";
		case AwardId.first_evil_puzzle:
			return "YOUR_ACHIEVEMENT_ID_FIRST_EVIL_PUZZLE";
		case AwardId.playtime_10:
			return "YOUR_ACHIEVEMENT_ID_PLAYTIME_10";
		case AwardId.playtime_100:
			return "YOUR_ACHIEVEMENT_ID_PLAYTIME_100";
		case AwardId.tiles_10k:
			return "YOUR_ACHIEVEMENT_ID_TILES_10K";
		case AwardId.playtime_1:
			return "YOUR_ACHIEVEMENT_ID_PLAYTIME_1";
		case AwardId.moderate_32_puzzles:
			return "YOUR_ACHIEVEMENT_ID_MODERATE_32_PUZZLES";
		case AwardId.moderate_64_puzzles:
			return "YOUR_ACHIEVEMENT_ID_MODERATE_64_PUZZLES";
		case AwardId.hard_32_puzzles:
			return "YOUR_ACHIEVEMENT_ID_HARD_32_PUZZLES";
		case AwardId.hard_64_puzzles:
			return "YOUR_ACHIEVEMENT_ID_HARD_64_PUZZLES";
		case AwardId.evil_32_puzzles:
			return "YOUR_ACHIEVEMENT_ID_EVIL_32_PUZZLES";
		case AwardId.evil_64_puzzles:
			return "YOUR_ACHIEVEMENT_ID_EVIL_64_PUZZLES";
		case AwardId.solved_hard_fast:
			return "YOUR_ACHIEVEMENT_ID_SOLVE_HARD_FAST";
		case AwardId.solved_evil_fast:
			return "YOUR_ACHIEVEMENT_ID_SOLVE_EVIL_FAST";
		default:
			throw new NotImplementedException("unhandled awardId: " + awardId.ToString());
		}
	}
	
	public void ShowAchievementsUI()
	{
		PlayGameServices.showAchievements();
	}
	
	
	/// <summary>
	/// Created on first read and returned for every later read, so authentication state and
	/// callbacks stay on one instance.
	/// </summary>
	public ILocalUser localUser {
		get {
			if (_localUser == null)
			{
				_localUser = new AndroidLocalUser();
			}
			return _localUser;
		}
	}
	
	private AndroidLocalUser _localUser;
	
	public void ReportScore(long score, string board, System.Action<bool> callback)
	{
		submitScoreCallback = callback;
		// Submits to the leaderboard id held in the field below; the outcome arrives later through
		// one of the two submit-score handlers.
		PlayGameServices.submitScore(leaderboardName, score);
	}
	
	void GPGManager_submitScoreFailedEvent (string arg1, string arg2)
	{
		if (submitScoreCallback != null)
		{
			submitScoreCallback(false);	
		}
	}
	
	void GPGManager_submitScoreSucceededEvent (string arg1, Dictionary<string, object> arg2)
	{
		if (submitScoreCallback != null)
		{
			submitScoreCallback(true);
		}
	}
	
	public void ShowLeaderboardUI()
	{
		// Shows all-time standings for the same leaderboard id that ReportScore submits to.
		PlayGameServices.showLeaderboard(leaderboardName, GPGLeaderboardTimeScope.AllTime);
	}
	
	string leaderboardName = "YOUR_LEADERBOARD_ID";
	
	public void LoadAchievements(System.Action<IAchievement[]> callback)
	{
		// The list comes back from one call and the callback runs before this method returns, so
		// no event handling is involved.
		List<GPGAchievementMetadata> list = PlayGameServices.getAllAchievementMetadata();
		
		List<IAchievement> resultList = new List<IAchievement>();
		
		foreach (var i in list)
		{
			var aa = new AndroidAchievement();
			aa.id = i.achievementId;
			// The service's progress value is copied unchanged into percentCompleted; completed
			// steps are only logged.
			aa.percentCompleted = i.progress;
			
			Debug.Log("LoadAch - achievementId = " + i.achievementId);
			Debug.Log("LoadAch - progress = " + i.progress);
			Debug.Log("LoadAch - completedSteps = " + i.completedSteps);
			
			resultList.Add(aa);
		}
		
		// With a null callback the list is still built and logged, then discarded.
		if (callback != null)
		{
			callback(resultList.ToArray());
		}
	}
	
	public void Authenticate(ILocalUser user, System.Action<bool> callback)
	{
		throw new NotImplementedException();
	}
	
	public IAchievement CreateAchievement()
	{
		// Returns the same achievement type that LoadAchievements fills in.
		return new AndroidAchievement();
	}
	
	public ILeaderboard CreateLeaderboard()
	{
		throw new NotImplementedException();
	}
	
	public bool GetLoading(ILeaderboard board)
	{
		throw new NotImplementedException();
	}
	
	public void LoadAchievementDescriptions(System.Action<IAchievementDescription[]> callback)
	{
		throw new NotImplementedException();
	}
	
	public void LoadFriends(ILocalUser user, System.Action<bool> callback)
	{
		throw new NotImplementedException();
	}
	
	public void LoadScores(ILeaderboard board, System.Action<bool> callback)
	{
		throw new NotImplementedException();
	}
	
	public void LoadScores(string leaderboardID, System.Action<IScore[]> callback)
	{
		throw new NotImplementedException();
	}
	
	public void LoadUsers(string[] userIDs, System.Action<IUserProfile[]> callback)
	{
		throw new NotImplementedException();
	}
	
	public void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
	{
		throw new NotImplementedException();
	}
}
