// Stands in for Prime31's Etcetera plug-in for Android: the native mail composer, web view, rate-me
// prompt (kept in the RTA* PlayerPrefs keys) and text prompt. The open view shows on the console
// player's screen; a new view replaces the previous one; `type TEXT` answers the text prompt.
using System;
using UnityEngine;

public class EtceteraAndroid
{
	const string LaunchesKey = "RTATimesLaunchedSinceAsked", NextTimeKey = "RTANextTimeToAsk";
	static string view;
	static bool prompting;

	public static string ScreenText()
	{
		return view;
	}

	// The device's back key closes an open view (a text prompt is cancelled); true when one was open.
	public static bool CloseView()
	{
		bool open = view != null;
		Open(null, false);
		return open;
	}

	public static void AnswerPrompt(string text)
	{
		if (!prompting)
		{
			Debug.Log("EtceteraAndroid: no text prompt is open");
			return;
		}
		Open(null, false);
		EtceteraAndroidManager.PromptFinished(text);
	}

	static void Open(string text, bool prompt)
	{
		view = text;
		prompting = prompt;
		if (text != null)
			Debug.Log("EtceteraAndroid: " + text);
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Open(string.Format("mail composer: to {0}, subject \"{1}\", body \"{2}\"", toAddress, subject, text), false);
	}

	public static void showWebView(string url)
	{
		Open("web view: " + url, false);
	}

	public static void showAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
	{
		Open(string.Format("text prompt: {0} - {1} [{2}] ({3} / {4})", title, message, promptText, positiveButton, negativeButton), true);
	}

	// Each call counts a launch; the prompt shows once enough launches and hours have passed.
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore = false)
	{
		int launches = int.Parse(PlayerPrefs.GetString(LaunchesKey, "0")) + 1;
		PlayerPrefs.SetString(LaunchesKey, launches.ToString());
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		if (!PlayerPrefs.HasKey(NextTimeKey))
			PlayerPrefs.SetString(NextTimeKey, (now + hoursUntilFirstPrompt * 3600L).ToString());
		if (launches < launchesUntilPrompt || now < long.Parse(PlayerPrefs.GetString(NextTimeKey)))
			return;
		PlayerPrefs.SetString(NextTimeKey, (now + hoursBetweenPrompts * 3600L).ToString());
		askForReviewNow(title, message, isAmazonAppStore);
	}

	public static void askForReviewNow(string title, string message, bool isAmazonAppStore = false)
	{
		PlayerPrefs.SetString(LaunchesKey, "0");
		Open(string.Format("review prompt ({0}): {1} - {2}", isAmazonAppStore ? "Amazon Appstore" : "Google Play", title, message), false);
	}

	public static void resetAskForReview()
	{
		PlayerPrefs.DeleteKey(LaunchesKey);
		PlayerPrefs.DeleteKey(NextTimeKey);
	}
}

public class EtceteraAndroidManager
{
	public static event Action<string> promptFinishedWithTextEvent;

	internal static void PromptFinished(string text)
	{
		if (promptFinishedWithTextEvent != null)
			promptFinishedWithTextEvent(text);
	}
}
