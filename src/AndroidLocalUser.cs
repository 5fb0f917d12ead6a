/*
 * Adapts Play Game Services sign-in to Unity's local-user interface. If the user is already signed
 * in, Authenticate reports success at once. Otherwise it subscribes to the manager's success and
 * failure events and starts sign-in. Whichever event fires then reports through the stored
 * callback and detaches both handlers.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class AndroidLocalUser : ILocalUser
{
	public AndroidLocalUser()
	{
		PlayGameServices.enableDebugLog(true);
		Debug.Log("AndroidLocalUser::ctor");
	}

	public void Authenticate(System.Action<bool> callback)
	{
		// Stored before branching so the immediate path and the later event handlers both report
		// through the same callback; each call replaces it.
		authCallback = callback;

		if (!PlayGameServices.isSignedIn())
		{
			GPGManager.authenticationSucceededEvent += AuthSucceededCallback;
			GPGManager.authenticationFailedEvent += AuthFailedCallback;

			PlayGameServices.authenticate();
		}
		else
		{
			if (authCallback != null)
			{
				authCallback(true);
			}
		}
	}

	System.Action<bool> authCallback = null;

	public void AuthSucceededCallback(string s)
	{
		Debug.Log("AuthSucceededCallback");

		// Set only on the success path, so a failed attempt leaves the persisted flag as it was.
		SocialManager.HasThisUserLoggedInBefore = true;

		if (authCallback != null)
		{
			authCallback(true);
		}

		// Both handlers are detached on either outcome; the next Authenticate call that finds the
		// user signed out subscribes them again.
		GPGManager.authenticationSucceededEvent -= AuthSucceededCallback;
		GPGManager.authenticationFailedEvent -= AuthFailedCallback;
	}

	public void AuthFailedCallback(string s)
	{
		Debug.Log("AuthFailedCallback");

		if (authCallback != null)
		{
			authCallback(false);
		}

		Debug.Log(string.Format("error authenticating user: {0}", s));

		GPGManager.authenticationSucceededEvent -= AuthSucceededCallback;
		GPGManager.authenticationFailedEvent -= AuthFailedCallback;
	}

	public bool authenticated {
		get {
			// Queried from the service on every read rather than taken from the last Authenticate
			// result.
			bool result = PlayGameServices.isSignedIn();
			
			Debug.Log("authentiated?  : " + result);

			return result;
		}
	}
	
	
	
	
	public void LoadFriends(System.Action<bool> callback)
	{
		throw new NotImplementedException();
	}
	
	public IUserProfile[] friends {
		get {
			throw new NotImplementedException();
		}
	}
	
	public bool underage {
		get {
			throw new NotImplementedException();
		}
	}
	
	public string id {
		get {
			throw new NotImplementedException();
		}
	}
	
	public Texture2D image {
		get {
			throw new NotImplementedException();
		}
	}
	
	public bool isFriend {
		get {
			throw new NotImplementedException();
		}
	}
	
	public UserState state {
		get {
			throw new NotImplementedException();
		}
	}
	
	public string userName {
		get {
			throw new NotImplementedException();
		}
	}
}
