/*
 * Central scene object reached through the static inst. It records the start time so that on quit
 * it can report session length and save. It also routes main menu buttons to panels, decides what
 * the back button does, samples puzzle times to a web endpoint and triggers the rating prompt.
 * BackButtonAction is shared state that other panels set while shown, to override back navigation.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class globals : MonoBehaviourEx {

	public static globals inst;
	double startTime;
	/// <summary>
	/// BackHandler calls this ahead of GoBack whenever it is non-null.
	/// </summary>
	public static Action BackButtonAction;

	private static string[] messages = new string[] {
		"goodbye",
		"see ya later",
		"see you soon",
		 "I'll miss you!",
		 "come back again!",
		"adios",
		"cheerio",
		"ciao",
		"hasta la vista",
		"ta-ta",
		"so long"
	};

	void Awake () {
		inst = this; 
		startTime = Time.time;
	}

	void OnApplicationQuit () {
		// Reports whole seconds since Awake, truncated: 125.9 seconds sends 125.
		Metrics.CustomEvent(
			"lifecycle", 
			"quit", 
			(int) (Time.time - startTime)
		);
		SaveGame.SaveIfDirty();
	}

	//Properties

	static bool HaveResumeGames {
		get{ return LevelManager.inProgressPuzzleIds.Count > 0;}
	}


	//UI
	void PlayButtonHandler(){
		//if haven't completed any games: new player
		if (!PlayerSafePrefs.HasKey(PrefKey.HasEverCompletedAGame)) {
			// Players who have never completed a game get the tutorial first, even if resumable
			// games exist.
			panelScript.Panels["tutorialOnePanel"].Show(false, false);
		} 
		else if(HaveResumeGames){
			panelScript.Panels["resumeOrNewMenuPanel"].Show(false, false);
		} else {
			panelScript.Panels["puzzleTypeChoicePanel2"].Show(false, false);
		}
	}

	public void StatsHandler(){
		panelScript.Panels["infoPanel"].Show(false, false);
	}
	
	public void SettingsHandler(){
		panelScript.Panels["settingsPanel"].Show(false, false);
	}

	public void DebugHandler(){
		panelScript.Panels["debugPanel"].Show(false, false);
	}

	public void QuitHandler(){
		panelScript.Panels["quitPanel"].Show(false, false);
	}
	
	public void BackHandler(){
		// On the start panel, back means quit: a random farewell is handed to quitScript before
		// the quit panel shows. Elsewhere, an override action wins over plain GoBack.
		if (panelScript.CurrentPanelName == "startPanel") {
			var messageIndex = UnityEngine.Random.Range(0, messages.Length);
			string message = messages[messageIndex];
			quitScript.message = message;
			QuitHandler();
		}
		else if (BackButtonAction != null) {
			BackButtonAction();
		}
		else {
			panelScript.currentPanel.GoBack();	
		}
	}

	public void ReportPuzzleTime(){
		// Range(0, 100) yields 0 to 99, so a setting of 25 reports for values 0 to 24, a 25%
		// chance. A setting of 0 never reports and 100 always does.
		if (UnityEngine.Random.Range(0, 100) < Settings.GetVal<int>("PuzzleTimeReportingPercentage")){
			StartCoroutine(coReportPuzzleTime());
		}
	}

	IEnumerator coReportPuzzleTime() {
		print("ReportPuzzleTime - A");
		if (Settings.GetVal<bool>("ReportTimesToWebApp") && 
		    Application.internetReachability != NetworkReachability.NotReachable) {
			// The random query value, 10000 to 99998, makes each request URL differ, and the
			// response is never read.
			string url = string.Format(
				"{0}/record_time?package_id={1}&puzzle_id={2}&difficulty={3}&time={4}&random={5}",
				Settings.GetVal<string>("WebAppLocation"), 
				LevelManager.SelectedPackage.Id, LevelManager.Current.PuzzleId, (int)LevelManager.Current.Difficulty, LevelManager.Current.ElapsedTime.TotalSeconds,
				UnityEngine.Random.Range(10000, 99999).ToString()
			);
			print("ReportPuzzleTime - B: " + url);
			// Yielding the WWW suspends the coroutine until the request finishes.
			yield return new WWW(url);
			print("ReportPuzzleTime - C");
		}
		yield return 0;
	}


	void GoToPuzzleChoiceScreen() {
		panelScript.Panels["puzzleChoicePanel"].Show(false, false);
	}

	public void PromptForRating() {
		int hoursUntilFirstPrompt = Settings.GetVal<int>("RateMeHoursUntilFirstPrompt");
		int hoursBetweenPrompts = Settings.GetVal<int>("RateMeHoursBetweenPrompts");
		int launchesUntilFirstPrompt = Settings.GetVal<int>("RateMeLaunchesUntilFirstPrompt");
		const string title = "Enjoy FlowDoku?";
		const string message = "Rating this game is one of the best ways you can support us. Thank you!";

		LogRateMeData();
		// Launch and hour thresholds come from settings, and the Kindle flag is passed along with
		// them.
		EtceteraAndroid.askForReview(launchesUntilFirstPrompt, hoursUntilFirstPrompt, hoursBetweenPrompts, title, message, Settings.IsKindle);
	}

	void LogRateMeData() {
		// Logs each of these stored preference keys that exists, read as a string.
		string[] keys = new string[]{
			"RTADontAskAgain",
			"RTALastReviewedVersion",
			"RTANextTimeToAsk",
			"RTATimesLaunchedSinceAsked",
		};
		foreach(string key in keys) {
			if (PlayerPrefs.HasKey(key)) {
				print("{0}: {1}", key, PlayerPrefs.GetString(key));
			}
		}
	}


}
