/*
 * Holds the handlers sent by the settings menu buttons. Erasing progress asks for confirmation,
 * then ClearStats wipes saved progress and flags and quits through globals. Redeeming opens a text
 * prompt; the answer is trimmed and decoded into a value. Values 2 to 6 grant gems once per token,
 * 9 and 10 are special cases, and anything else is reported as unrecognized. Results appear on a
 * one-button confirmation panel that returns to the start panel.
 */
using UnityEngine;
using System;

public class settingsPanel : MonoBehaviourEx
{
	// Use this for initialization
	void Start()
	{
	}

	void OnBeforeShow()
	{
		backButton.inst.Show();
		headerScript.inst.SetTitle("SETTINGS");
	}

	void PreferencesHandler()
	{
		panelScript.Panels["preferencesPanel"].Show();
	}

	public void RestorePurchasesHander()
	{
		IapManager.UnlockPackagesForPurchasedBundles();
	}

	public void ClearStatsHander() 
	{
		confirmationPanel.header = "ERASE PROGRESS";
		confirmationPanel.yesCallback = ClearStats;
		panelScript.Panels["confirmationPanel"].Show(false);
	}

	public void ClearStats()
	{
		// The prefix deletions catch keys for any puzzle id; the loop below also clears the ids
		// known to the package list.
		SaveGame.DeleteKeysStartingWith("completed_"); // stats panel
		SaveGame.DeleteKeysStartingWith("progress_"); // stats panel
		foreach (Package package in PackageManager.Packages)
		{
			foreach (string puzzleId in package.PuzzleIds)
			{
				PlayerSafePrefs.DeleteCustomKey("completed_" + puzzleId); // stats panel
				LevelManager.DeleteSavedProgress(puzzleId); // stats panel
			}
		}
		LevelManager.IndexInCurrentSequence = 0; // stats panel
		PlayerSafePrefs.DeleteKey(PrefKey.inflight_puzzles); // stats panel
		LevelManager.inProgressPuzzleIds.Clear();  // stats panel
		PlayerSafePrefs.DeleteKey(PrefKey.HasEverCompletedAGame); // stats panel
		PlayerSafePrefs.DeleteKey(PrefKey.HasLearnedToDrag);
		PlayerSafePrefs.DeleteKey(PrefKey.HasLearnedAboutZoom);
		PlayerSafePrefs.DeleteKey(PrefKey.themeName); // stats panel
		AwardsManager.DeleteAwardHistory();
		SocialManager.HasThisUserLoggedInBefore = false;

		// Quit the game.
		quitScript.message = "please restart";
#pragma warning disable 0618
        // Quitting comes last, so every deletion above has happened before QuitHandler runs.
        GameObject.Find ("Globals").GetComponent <globals>().QuitHandler ();
#pragma warning restore 0618
    }

	void SendFeedbackHandler()
	{
		Metrics.CustomEvent("settings panel", "send feedback");
		Settings.StartMailComposer( Settings.GetVal<string>("SupportEmailAddress"), "Support", string.Empty);
		// After a second, the start panel is shown again behind the mail composer.
		ExecuteAfter(1f, () =>
		{
			panelScript.Panels["startPanel"].Show(false, true);
		});
	}

	void RateHandler()
	{
		Metrics.CustomEvent("settings panel", "rate me now");
		string title = "Enjoy FlowDoku?";
		string message = "Rating this game is one of the best ways you can support us. Thank you!";

		EtceteraAndroid.resetAskForReview();
		EtceteraAndroid.askForReviewNow(title, message, Settings.IsKindle);

		ExecuteAfter(1f, () =>
		{
			panelScript.Panels["startPanel"].Show(false, true);
		});
	}

	void RedeemHandler()
	{
		// The handler is subscribed just before the prompt and removes itself when called, so each
		// answer is handled once.
		EtceteraAndroidManager.promptFinishedWithTextEvent += HandleAlertResponse;	// subscribe to the event
		EtceteraAndroid.showAlertPrompt( "Redeem token", "Please enter token", string.Empty, string.Empty, "OK", "cancel" );
	}

	private void HandleAlertResponse( string token )
	{
		EtceteraAndroidManager.promptFinishedWithTextEvent -= HandleAlertResponse;	// unsubscribe from the event
		token = token.Trim();

		int tokenValue = DecodeAndValidateToken(token);

		// Values 2, 3, 4, 5 and 6 grant 3, 6, 9, 12 and 24 gems. A stale token breaks out to the
		// unrecognized message.
		switch (tokenValue)
		{
			case 2:
				// Freshness is checked only after decoding, and the check itself records the
				// token. Entering the same token a second time therefore ends as unrecognized.
				if (IsTokenFresh(token))
				{
					GrantGems(3);
					return;
				}
				break;
				
			case 3:
				if (IsTokenFresh(token))
				{
					GrantGems(6);
					return;
				}
				break;
				
			case 4:
				if (IsTokenFresh(token))
				{
					GrantGems(9);
					return;
				}
				break;

			case 5:
				if (IsTokenFresh(token))
				{
					GrantGems(12);
					return;
				}
				break;

			case 6:
				if (IsTokenFresh(token))
				{
					GrantGems(24);
					return;
				}
				break;

			case 9:
				DisplayResult("Test successful.");
				return;

			case 10:
				ClearMigrationFlag();
				return;
		}

		Metrics.CustomEvent("settings panel", "unrecognized token attempted");
		DisplayResult("Unrecognized token");
	}

	private void ClearMigrationFlag()
	{
		Settings.IsMigratedToPlayerPrefs = false;
		Application.Quit();
	}

	private void GrantGems(int numGemsToGrant)
	{
		Settings.PackageCredits += numGemsToGrant;
		Metrics.CustomEvent("settings panel", "gems redeemed" + numGemsToGrant);
		DisplayResult(string.Format("{0} gems have been added.", numGemsToGrant));
	}

	/// <summary>
	/// A token counts as used once its key exists; the value stored does not matter.
	/// </summary>
	private bool IsTokenFresh(string token)
	{
		string tokenKey = "redeem_" + token;

		// has this already been used previously?
		if (PlayerPrefs.HasKey(tokenKey))
		{
			return false;
		}

		PlayerPrefs.SetInt(tokenKey, 0);

		return true;
	}

	/// <summary>
	/// Returns the multiplier, or 0 when invalid. The last two digits are a nonzero multiplier; the
	/// rest must divide by 3 and then by the multiplier. The result must be within one day of the
	/// days elapsed since a fixed reference day. For "4503": multiplier 3, then 45 / 3 = 15, then
	/// 15 / 3 = 5, so the token is valid when 5 days, plus or minus one, have passed.
	/// </summary>
	int DecodeAndValidateToken(string t)
	{
		if (string.IsNullOrEmpty(t))
		{
			return 0;
		}

		if (t.Length < 3)
		{
			return 0;
		}

		string multiplierStr = t.Substring(t.Length-2);
		print("A-" + multiplierStr);
		int multiplier = 0;
		if (!int.TryParse(multiplierStr, out multiplier))
		{
			return 0;
		}

		if (multiplier == 0)
		{
			return 0;
		}

		string daysStr = t.Substring(0, t.Length-2);
		print("B-" + daysStr);
		int gemSeed = 0;
		if (!int.TryParse(daysStr, out gemSeed))
		{
			return 0;
		}

		if (gemSeed % 3 != 0)
		{
			return 0;
		}

		gemSeed = gemSeed / 3;
		print("C-" + gemSeed);
		if (gemSeed % multiplier != 0)
		{
			return 0;
		}
		gemSeed = gemSeed / multiplier;
		print("D-" + gemSeed);
		// The fractional day count is rounded, so the counted day changes at midday rather than at
		// midnight.
		TimeSpan diff = DateTime.Now - new DateTime(2013,8,15);
		int diffDays = Mathf.RoundToInt((float)diff.TotalDays);

		if (Mathf.Abs(diffDays - gemSeed) <= 1)
		{
			print("E-" + multiplier);
			return multiplier;
		}

		return 0;
	}

	/// <summary>
	/// Shows the message with one button whose callback returns to the start panel.
	/// </summary>
	void DisplayResult(string message)
	{
		confirmationPanel.yesCallback = () =>
		{
			panelScript.Panels["startPanel"].Show(false, true);
		};

		confirmationPanel.TwoButtonMode = false;
		confirmationPanel.message = message;
		panelScript.Panels["confirmationPanel"].Show(false);
	}
}
