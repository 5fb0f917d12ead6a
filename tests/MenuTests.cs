/*
 * Runs the whole game once per scenario through Play, using a script of taps, waits, key presses,
 * looks and screen dumps. It then checks the text output for panel names, labels and view messages
 * in order. Pack builds the common walk to a pack's puzzle grid, and Count tallies literal
 * occurrences in the output. Runs given ("UNITY_OFFLINE", "1") take the offline branches. A run
 * that reuses a data folder starts from what the earlier run left there.
 */
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

// The menus end to end, one game run each: resume, stats and info, awards,
// settings, and help, credits, debug, quit and the back key.
public class MenuTests
{
	const string Offline = "Internet connection is not available.";

	// From the start panel to the puzzle grid of a pack: board list row (6x6 first), pack 0 or 1 of
	// its carousel (tapping the next one centres it); a locked pack is first unlocked with gems.
	static string Pack(int board, int pack, bool locked = false)
	{
		// Pack 1 first needs a tap on the next carousel item to centre it; the centre tap then
		// opens it. Board rows sit 190 apart from y 774, so board 0 taps y 774 and board 3 taps y
		// 204. For a locked pack, the first open raises the gem confirmation, and after yes the
		// pack is opened again.
		string open = (pack > 0 ? "tap 584 512\nwait 1\n" : "") + "tap 384 512\nwait 1\n";
		return Tap("startPanel/menuItems/1-play", "2") + "tap 442 " + (774 - 190 * board) + "\nwait 1\n" + open
			+ (locked ? Tap("confirmationPanel/1-yes") + open : "") + Tap("puzzleChoicePanel/go");
	}

	static int Count(string output, string part)
	{
		// Regex.Escape makes the part match literally, and matches do not overlap, so "aa" counts
		// once in "aaa".
		return Regex.Matches(output, Regex.Escape(part)).Count;
	}

	[Fact]
	public void ResumeListsPuzzlesInProgressRestoresThemAndClearsTheList()
	{
		string leave = Tap("playPanel/menuButton") + Tap("pausePanel/menuItems/5-quit") + Tap("startPanel/menuItems/1-play");
		// Places one tile on the first 6x6 puzzle, leaves, and restores the puzzle from the resume
		// list. It then leaves again and clears the list, which only happens after the
		// confirmation.
		string output = Play(NewDataFolder(), Boot + Pack(0, 0) + "wait 10\n" + Tap("playPanel/board/tile6", "2") + leave
			+ "screen\n" + Tap("resumeOrNewMenuPanel/menuItems/1-resume") + "screen\n"
			+ Tap("resumeGameChoicePanel/ScrollPanel/slidingPanel/resumeGameLBItem(Clone)", "0.5") + "screen\nlook " + Root + "playPanel/board/tile6\n"
			+ leave + Tap("resumeOrNewMenuPanel/menuItems/1-resume") + Tap("resumeGameChoicePanel/clearList") + "screen\n"
			+ Tap("confirmationPanel/1-yes") + Tap("startPanel/menuItems/1-play") + "screen\n");
		string item = Root + "resumeGameChoicePanel/ScrollPanel/slidingPanel/resumeGameLBItem(Clone)/";
		InOrder(output, "1-resume/details: 1 PUZZLE IN PROGRESS", item + "day: TODAY", item + "datetime: ", item + "title: 6 x 6",
			item + "difficulty: VERY EASY", item + "percentage: 91%", item + "legend/count1: x1", "\nplayPanel\n", "timer/minutes1: 0",
			"timer/seconds0: 1", "overlay | tk2dSprite square", "menuHeader/title: CLEAR LIST", "confirmationPanel/text: ARE YOU SURE?",
			"\npuzzleTypeChoicePanel2\n");
		// The date-time label holds a non-space token followed by an hours:minutes time.
		Assert.Matches(@"datetime: \S+ \d+:\d\d", output);
	}

	[Fact]
	public void StatsShowEachBoardTypeAndTheInfoPanelSignsInOrSaysOffline()
	{
		string info = Tap("startPanel/menuItems/2-info");
		// Online run: achievements are opened before any award is earned, then one 8x8 puzzle is
		// solved so that the leaderboard and stats reflect it.
		string output = Play(NewDataFolder(), Boot + info + Tap("infoPanel/1-achievements") + "screen\n"
			+ Pack(1, 0) + Tap("dragHelpPanel/play") + Solve("sq8a", "18001") + "wait 4\n" + Tap("gameOverPanel/3-mainMenu")
			+ info + Tap("infoPanel/2-leaderboard") + "screen\n" + info + Tap("infoPanel/3-stats") + "screen\n");
		string meter = Root + "statsPanel/ScrollPanel/slidingPanel/ProgressOMeter(Clone)/";
		InOrder(output, "\nstartPanel\n", "achievements view: none unlocked", "leaderboard view YOUR_LEADERBOARD_ID (AllTime): your best ",
			"\nstatsPanel\n", meter + "name: 6 x 6", meter + "percentage: 0%", meter + "statsValues: -\\n-\\n-\\n-\\n5\\n0\\n",
			meter + "name: 8 x 8", meter + "percentage: 20%");
		// The solved 8x8 row shows four times where the unsolved 6x6 row shows "-", and its last
		// count is 1 instead of 0.
		Assert.Matches(@"statsValues: (\d\d:\d\d\\n){4}5\\n1\\n", output);

		// Offline, the achievements and leaderboard buttons show the offline notice with an OK
		// button that returns to the info panel, and no view opens.
		output = Play(NewDataFolder(), "wait 4\n" + info + Tap("infoPanel/1-achievements") + "screen\n"
			+ Tap("confirmationPanel/1-yes") + "screen\n" + Tap("infoPanel/2-leaderboard") + "screen\n", ("UNITY_OFFLINE", "1"));
		InOrder(output, "confirmationPanel/text: " + Offline, "1-yes/text: OK", "\ninfoPanel\n", "confirmationPanel/text: " + Offline);
	}

	[Fact]
	public void AnAwardOffersToRecordItLaterOrNowThenListsItWhenSignedIn()
	{
		// moderate boots and solves the first puzzle of board row 3. hard returns to the menu,
		// unlocks pack 1 of row 2 with gems and solves one there. Both end on the award panel.
		string awards = Root + "awardsDetailPanel/", moderate = Boot + Pack(3, 0) + Tap("dragHelpPanel/play") + Solve("sq12a", "20001") + "wait 4\nscreen\n";
		string hard = Tap("gameOverPanel/3-mainMenu") + Pack(2, 1, true) + Solve("sq9b", "19010") + "wait 4\nscreen\n";
		// The first award is answered LATER. On the second, yes with no wait shows REPORTING... at
		// once. Once signed in, the third award offers only ACHIEVEMENTS and OK, and the
		// achievements view then lists all five achievements.
		string output = Play(NewDataFolder(), moderate + Tap("awardsDetailPanel/2-no") + "screen\n"
			+ hard + Tap("awardsDetailPanel/1-yes", "0") + "screen\nwait 3\nscreen\n"
			+ Tap("gameOverPanel/3-mainMenu") + Pack(3, 1, true) + Solve("sq12b", "20010") + "wait 4\nscreen\n" + Tap("awardsDetailPanel/2-no") + "screen\n");
		InOrder(output, "\nawardsDetailPanel\n", "congratsText: CONGRATS!\\nYOU EARNED 1 GEM:", "awardText: The Mod Squad: solved first moderate puzzle",
			"promptText: RECORD ACHIEVEMENT WITH GOOGLE PLAY?", "[" + awards + "1-yes]", "2-no/text: LATER", "3-never/text: NEVER",
			"\ngameOverPanel\n", "menuHeader/title: SOLVED!",
			"YOU EARNED 2 GEMS:", "Hard as Nails: solved first hard puzzle\\nHard and Fast", "promptText: RECORD ACHIEVEMENTS WITH GOOGLE PLAY?",
			"statusText: REPORTING...", "\ngameOverPanel\n",
			"awardText: Evil is Nothing", "promptText: \n" + awards + "statusText: \n[" + awards + "2-no]\n", "2-no/text: ACHIEVEMENTS", "3-never/text: OK",
			"\ngameOverPanel\n", "achievements view: YOUR_ACHIEVEMENT_ID_FIRST_MODERATE_PUZZLE, YOUR_ACHIEVEMENT_ID_FIRST_HARD_PUZZLE, "
				+ "YOUR_ACHIEVEMENT_ID_SOLVE_HARD_FAST, YOUR_ACHIEVEMENT_ID_FIRST_EVIL_PUZZLE, YOUR_ACHIEVEMENT_ID_SOLVE_EVIL_FAST");

		// NEVER: the next award no longer asks, and ACHIEVEMENTS signs in and lists them.
		output = Play(NewDataFolder(), moderate + Tap("awardsDetailPanel/3-never") + hard + Tap("awardsDetailPanel/2-no", "2") + "screen\n");
		InOrder(output, "Hard as Nails", "promptText: \n" + awards + "statusText: \n[" + awards + "2-no]\n", "3-never/text: OK",
			"\ngameOverPanel\n", "achievements view: ");
	}

	[Fact]
	public void SettingsToggleAndThemeTheGameOpenNativeViewsRedeemRestoreAndErase()
	{
		string dir = NewDataFolder(), settings = Tap("startPanel/menuItems/3-settings");
		// music looks at the Globals object, whose dump shows whether bgmClip is playing. theme
		// looks at the play button, whose sprite colour differs between dark and light.
		string music = "look Globals\n", theme = "look " + Root + "startPanel/menuItems/1-play\n", prefs = settings + Tap("settingsPanel/1-preferences");
		// The redeem prompt is given 12345, which is rejected with Unrecognized token. Erasing
		// progress asks for confirmation and then moves to the quit panel asking for a restart.
		string output = Play(dir, Boot + prefs + "screen\n" + music + Tap("preferencesPanel/1-music toggle", "2")
			+ Tap("preferencesPanel/2-soundfx toggle") + Tap("preferencesPanel/6-ToggleValidation") + "screen\n" + music
			+ Tap("preferencesPanel/1-music toggle") + music + Tap("preferencesPanel/3-theme") + Tap("themeChoicePanel/2-dark") + theme
			+ prefs + Tap("preferencesPanel/3-theme") + Tap("themeChoicePanel/1-light") + theme
			+ settings + Tap("settingsPanel/4-feedback", "2") + "screen\n" + settings + Tap("settingsPanel/5-rate", "2") + "screen\n"
			+ settings + Tap("settingsPanel/6-redeem") + "screen\ntype 12345\nwait 1\nscreen\n" + Tap("confirmationPanel/1-yes")
			+ Pack(1, 0) + Tap("dragHelpPanel/play") + Solve("sq8a", "18001") + "wait 4\n" + Tap("gameOverPanel/3-mainMenu")
			+ settings + Tap("settingsPanel/2-restorePurchases") + Tap("settingsPanel/3-eraseProgress") + "screen\n"
			+ Tap("confirmationPanel/1-yes", "0.5") + "screen\nwait 2\nscreen\n");
		InOrder(output, "1-music toggle/text: MUSIC ON", "2-soundfx toggle/text: SOUND FX ON", "6-ToggleValidation/text: SHOW ERRORS ON",
			"1-music toggle/text: MUSIC OFF", "2-soundfx toggle/text: SOUND FX OFF", "6-ToggleValidation/text: SHOW ERRORS OFF",
			"1-play | tk2dSprite  RGBA(0.333, 0.333, 0.333, 1.000)", "1-play | tk2dSprite  RGBA(0.788, 0.773, 0.765, 1.000)",
			"\nstartPanel\n", "mail composer: to support@puzzlegames.example", "\nstartPanel\n", "review prompt (Google Play): Enjoy ",
			"text prompt: Redeem token - Please enter token", "confirmationPanel/text: Unrecognized token", "1-yes/text: OK",
			"menuHeader/title: ERASE PROGRESS", "ARE YOU SURE?", "\nquitPanel\n", "quitPanel/text: please restart");
		// Music plays at boot, stops with MUSIC OFF and plays again with MUSIC ON; the game quits after "please restart".
		Assert.Equal(2, Count(output, "AudioSource playing bgmClip"));
		Assert.Equal(1, Count(output, "please restart"));
		// Restore looked at every bundle (as the store inventory did at boot) and, unpaid, unlocked nothing.
		string log = File.ReadAllText(Path.Combine(dir, "stderr.log"));
		Assert.Equal(2, Count(log, "bundle fd_51, IsPurchased: False"));
		Assert.DoesNotContain("package unlocked", log);
		// After the restart the player is new again and the puzzle solved before counts as not solved.
		string meter = Root + "statsPanel/ScrollPanel/slidingPanel/ProgressOMeter(Clone)/";
		InOrder(Play(dir, "wait 4\n" + Tap("startPanel/menuItems/2-info") + Tap("infoPanel/3-stats") + "screen\nkey Escape\nwait 1\nkey Escape\nwait 1\n"
			+ Tap("startPanel/menuItems/1-play") + "screen\n"), meter + "name: 8 x 8", meter + "percentage: 0%", "\ntutorialOnePanel\n");
	}

	[Fact]
	public void HelpCreditsDebugQuitAndTheBackKeyWork()
	{
		// back presses Escape and dumps the screen, so each use checks that the panel returns one
		// level up.
		string debug = Tap("startPanel/menuItems/4-DebugButton"), back = "key Escape\nwait 1\nscreen\n";
		string info = Tap("startPanel/menuItems/2-info"), help = info + Tap("infoPanel/4-help");
		// After the first touch 3, the debug panel reads signed out. Its test entry signs in, so
		// the next visit reads signed in. Credits are dumped after half a second, after 19 more
		// seconds and after 4 more, and show the first names, then the closing thanks, then the
		// start panel.
		string output = Play(NewDataFolder(), "wait 4\ntouch 3\nscreen\n" + debug + "screen\n" + Tap("debugPanel/1-test") + back
			+ debug + "screen\n" + Tap("debugPanel/5-ads") + "screen\n" + debug + Tap("debugPanel/7-grant") + debug + Tap("debugPanel/4-achievements")
			+ debug + Tap("debugPanel/3-unbuy") + "screen\nwait 1\ntouch 3\nscreen\n"
			+ help + "screen\n" + Tap("helpPanel/2-askOthers") + "screen\n" + Tap("helpPanel/3-faq") + "screen\n" + Tap("helpPanel/4-strategy") + "screen\n" + back
			+ Tap("helpPanel/1-howTo") + "screen\n" + back + back + Tap("infoPanel/3-stats") + "screen\n" + back + back
			+ info + Tap("infoPanel/5-credits", "0.5") + "screen\nwait 19\nscreen\nwait 4\nscreen\n"
			+ Tap("startPanel/menuItems/3-settings") + Tap("settingsPanel/1-preferences") + Tap("preferencesPanel/3-theme") + "screen\n" + back + back
			+ Tap("settingsPanel/3-eraseProgress") + "screen\n" + back + back + "key Escape\nwait 0.5\nscreen\nwait 2\nscreen\n");
		string button = "[" + Root + "startPanel/menuItems/4-DebugButton]";
		InOrder(output, button, "menuHeader/title: DEBUG", "debugPanel/status: isSignedIn: False", "\nstartPanel\n", "debugPanel/status: isSignedIn: True",
			"\nstartPanel\n", "achievements view: YOUR_ACHIEVEMENT_ID_TILES_10K\nad banner: SMART_BANNER\n",
			"menuHeader/title: HELP", "web view: http://www.facebook.com/", "web view: http://cdn.puzzlegames.example/fd/faq.html",
			"web view: http://cdn.puzzlegames.example/fd/strategy.html?", "\nhelpPanel\n", "\ntutorialOnePanel\n", "\nhelpPanel\n", "\ninfoPanel\n",
			"\nstatsPanel\n", "\ninfoPanel\n", "\nstartPanel\n", "creditsPanel/text: avery", "creditsPanel/text: thanks\\nfor\\nplaying!", "\nstartPanel\n",
			"\nthemeChoicePanel\n", "\npreferencesPanel\n", "\nsettingsPanel\n", "\nconfirmationPanel\n", "\nsettingsPanel\n", "\nstartPanel\n",
			"\nquitPanel\n");
		// Ads off hides the banner until unbuy turns it on again; a second gesture hides the debug button.
		int adsOff = output.IndexOf("\nstartPanel\n", output.IndexOf("isSignedIn: True"));
		// The span from the start panel shown after ads were switched off up to the achievements
		// view must contain no banner.
		Assert.DoesNotContain("ad banner", output.Substring(adsOff, output.IndexOf("achievements view") - adsOff));
		Assert.Equal(4, Count(output, button));
		// The quit panel bids farewell, then the game exits.
		Assert.Matches(@"quitPanel/text: \S", output);
		Assert.Equal(1, Count(output, "\nquitPanel\n"));

		// Offline, ask-others and FAQ show the offline notice, and strategy opens nothing, so no
		// web view is ever logged.
		output = Play(NewDataFolder(), "wait 4\n" + help + Tap("helpPanel/2-askOthers") + Tap("confirmationPanel/1-yes")
			+ Tap("helpPanel/3-faq") + Tap("confirmationPanel/1-yes") + Tap("helpPanel/4-strategy") + "screen\n", ("UNITY_OFFLINE", "1"));
		InOrder(output, "confirmationPanel/text: " + Offline);
		Assert.DoesNotContain("web view", output);
	}
}
