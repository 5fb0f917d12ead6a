/*
 * Static entry point for the game's social features. Init must run first: it installs the Play
 * Games platform as Unity's active platform and derives a display name from its class name. The
 * other methods report achievements, run an action once sign-in is ensured, and keep a persisted
 * flag recording past sign-in success.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using System;
using System.Collections.Generic;

public class SocialManager : MonoBehaviourEx
{
	public static void Init()
	{
		Debug.Log("SocialManager::Init");

		// replace any implementations now
		Social.Active = new GooglePlaySocialPlatform();

		ServiceName = Social.Active.GetType().Name;

		// A platform class without a case here throws, so each new platform needs one.
		switch (ServiceName)
		{
		case "UnityEditorSocialPlatform":
			ServiceDisplayName = "Unity Editor";
			break;
		case "KindleSocialPlatform":
			ServiceDisplayName = "GameCircle";
			break;
		case "GooglePlaySocialPlatform":
			ServiceDisplayName = "Google Play";
			break;
		case "GameCenterPlatform":
			ServiceDisplayName = "Game Center";
			break;
		default:
			throw new InvalidOperationException("unrecognized social platform name: " + ServiceName);
		}
	}
	
	public static string ServiceDisplayName;
	public static string ServiceName;
	
	public static bool HasThisUserLoggedInBefore
	{
		get
		{
			// True only when the stored integer equals the value the setter writes for true; any
			// other stored value reads as false.
			return PlayerSafePrefs.GetInt(PrefKey.SM_HasThisUserLoggedInBefore) == 42;
		}
		
		set
		{
			PlayerSafePrefs.SetInt(PrefKey.SM_HasThisUserLoggedInBefore, value == true ? 42 : 0);
		}
	}

	public static void ReportAchievementCompleteByAwardName(AwardId awardId, Action<bool> callback)
	{
		IAchievement achievement = Social.CreateAchievement();
		// The cast requires the active platform to implement ISocialPlatformEx as well, which the
		// platform Init installs does.
		achievement.id = ((ISocialPlatformEx)Social.Active).GetServiceAchievementNameFromAwardId(awardId);
		achievement.percentCompleted = 100;
		achievement.ReportProgress(callback);
	}

	public static void EnsureLoggedInThenCallAction(Action action)
	{
		if (action == null)
		{
			return;
		}
		
		if (Social.localUser.authenticated)
		{
			Debug.Log("already logged in...");
			action();
		}
		else
		{
			Debug.Log("attempting to authenticate...");

			// If sign-in fails, the action is dropped without being called.
			Social.localUser.Authenticate((success) =>
			                            {
				if (success)
				{
					Debug.Log("now logged in...");
					
					HasThisUserLoggedInBefore = true;
					
					if (action != null)
					{
						action();
					}
					
					action = null;
				}
			});
		}
	}

	public static string GetServiceAchievementNameFromAwardIdForIOS(AwardId awardId)
	{
		return "flowdoku_" + awardId.ToString();
	}
}
