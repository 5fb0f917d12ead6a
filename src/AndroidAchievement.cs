/*
 * Reports a Unity social achievement to the Google Play games plugin as a full unlock.
 * ReportProgress stores the caller's callback and subscribes to both of the plugin's unlock events
 * before asking the plugin to unlock id. Whichever event arrives first for this id passes true or
 * false to the callback and then detaches both handlers.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

/// <summary>
/// Supports only full unlocks; partial progress throws.
/// </summary>
public class AndroidAchievement : IAchievement {

	public AndroidAchievement()
	{
		Debug.Log("AndroidAchievement::ctor");
	}

	public void ReportProgress(System.Action<bool> callback)
	{
		// The callback is stored before the progress check, so a later call replaces any callback
		// still waiting.
		reportCallback = callback;

		if (percentCompleted < 100.0)
		{
			throw new NotImplementedException();
		}

		GPGManager.unlockAchievementSucceededEvent += UnlockAchievementSucceededCallback;
		GPGManager.unlockAchievementFailedEvent += UnlockAchievementFailedCallback;

		PlayGameServices.unlockAchievement(id, true);
	}

	System.Action<bool> reportCallback;

	public void UnlockAchievementSucceededCallback(string s, bool b)
	{
		// Every subscribed instance receives each plugin event, so this id check stops one unlock
		// from answering another achievement's caller.
		if (s != id) return;
		if (reportCallback != null)
		{
			reportCallback(true);
		}

		// Detaching both handlers makes a later plugin event for this id skip this instance.
		GPGManager.unlockAchievementSucceededEvent -= UnlockAchievementSucceededCallback;
		GPGManager.unlockAchievementFailedEvent -= UnlockAchievementFailedCallback;
	}

	public void UnlockAchievementFailedCallback(string achievementId, string error)
	{
		if (achievementId != id) return;
		if (reportCallback != null)
		{
			reportCallback(false);
		}

		Debug.Log(string.Format("error unlocking achievement {0}: {1}", achievementId, error));

		GPGManager.unlockAchievementSucceededEvent -= UnlockAchievementSucceededCallback;
		GPGManager.unlockAchievementFailedEvent -= UnlockAchievementFailedCallback;
	}

	public string id { get; set; }

	public double percentCompleted { get; set; }


	public bool completed {
		get {
			throw new NotImplementedException();	
		}
	}
	
	public bool hidden {
		get {
			throw new NotImplementedException();	
		}
	}
	
	public DateTime lastReportedDate {
		get {
			throw new NotImplementedException();	
		}
	}
}
