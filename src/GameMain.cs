/*
 * Builds the whole scene in code, because no scene file is loaded. Root makes inactive top-level
 * objects. Make walks a slash path under a parent, creating missing objects. Panel, Button, Menu,
 * Tile, Scroller and Blooms are built on Make, and they attach the panel script, wire tap
 * messages, or stack buttons. Everything is built while its root is asleep. The roots are then
 * woken in a fixed order, and control passes to the console player, which reads commands and asks
 * for the current panel's name.
 */
using System;
using UnityEngine;

/// <summary>
/// The program's start: Unity builds the scene from its scene file; here the objects are made in code,
/// with the game's scripts on them, and the console player runs them. The camera sees 1536x2048 world
/// units from its position at the lower-left corner; panels sit at the centre anchor, their children inside
/// that view.
/// </summary>
public static class GameMain
{
	/// <summary>
	/// These are the text and sprite component types, passed to Make so each line names its widget
	/// kind briefly.
	/// </summary>
	static readonly Type Text = typeof(tk2dTextMesh), Sprite = typeof(tk2dSprite);

	public static void Main(string[] args)
	{
		// The objects are built asleep and wake root by root at the end, the camera first. Rays go along +z
		// from the camera's plane, so it stands in front of the scene, whose plane is z = 0.
		GameObject cam = Root("tk2dCamera", typeof(Camera), typeof(tk2dCamera));
		cam.transform.localPosition = new Vector3(0, 0, -10);
		GameObject anchor = Make(cam, "CenterAnchor", 0, 0);
		// The offset is half of the 1536x2048 view (768, 1024), so the anchor lies at the view's
		// centre; z 10 cancels the camera's -10, which puts anchor children on the z = 0 plane.
		anchor.transform.localPosition = new Vector3(768, 1024, 10);
		Make(anchor, "_background", 0, 0, typeof(tk2dTiledSprite));
		// The ad text sits under an "ad" holder 960 below centre, which is 64 above the bottom
		// edge of the 2048-high view.
		Make(Make(anchor, "ad", 0, -960), "text", 0, 0, Text);

		// boxZoom finds it in its Start and hides it.
		GameObject zoom = Root("zoomCamera", typeof(Camera), typeof(tk2dCamera));
		// The zoom camera shares the main camera's place but has one more depth, so it draws over
		// it once shown.
		zoom.transform.localPosition = cam.transform.localPosition;
		zoom.GetComponent<Camera>().depth = cam.GetComponent<Camera>().depth + 1;

		GameObject header = Make(anchor, "menuHeader", 0, 900, typeof(headerScript));
		Make(header, "bar", 0, 0, typeof(tk2dTiledSprite));
		Make(header, "title", 0, 20, Text);
		Make(header, "difficultyLabel", 0, -60, Text);
		Make(header, "backwash", 0, -160, typeof(tk2dTiledSprite));
		// The legendGroup segment is created at the header's origin; only the last object in a
		// path gets the given position.
		Make(header, "legendGroup/legendTitle", -300, -160, Text);
		Make(header, "legendGroup/legend", 150, -160, typeof(legend));

		Make(Panel(anchor, "splashPanel"), "logo", 0, 200, Sprite);

		GameObject start = Panel(anchor, "startPanel", typeof(startPanel));
		Make(start, "logo", 0, 603, Sprite);

		GameObject tut1 = Panel(anchor, "tutorialOnePanel", typeof(tutorialScript));
		Make(tut1, "zoomable/message", 0, 600, Text);
		Make(tut1, "zoomable/hand", 0, 0, Sprite);
		for (int i = 0; i < 3; i++)
		{
			// There are three rows 300 apart, at y 300, 0 and -300: a source tile at x -350, an
			// arrow in the middle and a goal tile at x 350.
			Tile(tut1, "zoomable/tile" + i, -350, 300 - 300 * i);
			Make(tut1, "zoomable/arrow" + i, 0, 300 - 300 * i, Sprite);
			Tile(tut1, "zoomable/goal" + i, 350, 300 - 300 * i);
		}
		Button(tut1, "nextButton", 0, -650, tut1, "TutOneYesHandler");
		Blooms(tut1, 2);

		GameObject tut2 = Panel(anchor, "tutorialTwoPanel", typeof(tutorialTwoScript));
		Make(tut2, "message", 0, 720, Text);
		Make(tut2, "textLegend", 0, 560, typeof(legend));
		GameObject board2 = Make(tut2, "boardContainer", 0, -100);
		Make(board2, "board", 0, 0);
		Make(board2, "legend/legend", 0, -620, typeof(legend));
		Make(board2, "lockIcon", 0, 0, Sprite).transform.SetAlpha(0);
		for (int i = 0; i < 5; i++)
			Make(tut2, "dots/dot" + i, -300 + 150 * i, -880, Sprite);
		// Button returns the button object, so the label becomes its child and moves with it.
		Make(Button(tut2, "DoneButton", 0, -880, tut2, "DoneHandler"), "text", 0, 0, Text);
		Blooms(tut2, 2);

		GameObject tut3 = Panel(anchor, "tutorialThreePanel", typeof(tutorialThreeScript));
		Button(tut3, "DoneButton", 0, -650, tut3, "DoneHandler");

		GameObject resumeOrNew = Panel(anchor, "resumeOrNewMenuPanel", typeof(resumeOrNewMenuPanel));
		// With top 200, "1-resume" lands at y 200 and "2-new" at y 0.
		Menu(resumeOrNew, resumeOrNew, 200, "menuItems/1-resume", "ResumeGameHandler", "menuItems/2-new", "NewGameHandler");
		// This is made after Menu so it nests inside the resume button; Make finds the existing
		// button and only adds the child.
		Make(resumeOrNew, "menuItems/1-resume/details", 0, -40, Text);

		GameObject resume = Panel(anchor, "resumeGameChoicePanel", typeof(resumeGameChoicePanel));
		Scroller(resume);
		Button(resume, "clearList", 0, -900, resume, "ClearListHandler");

		GameObject boardList = Panel(anchor, "puzzleTypeChoicePanel2", typeof(puzzleTypeChoicePanel2));
		Scroller(boardList);

		// Carousel.Initialize puts the carousel at the panel's centre; its items are 400 apart.
		GameObject packs = Panel(anchor, "packageChoicePanel", typeof(packageChoicePanel));
		Make(packs, "gems", 0, 550, Text);
		Make(packs, "carousel", 0, 0, typeof(Carousel));
		Make(packs, "packInfo", 0, -400, Text);

		GameObject puzzles = Panel(anchor, "puzzleChoicePanel", typeof(puzzleChoicePanel));
		Make(puzzles, "selectPuzzleLabel", 0, 650, Text);
		Make(puzzles, "grid", 0, 80);
		Make(puzzles, "grid/glow", 0, 0, Sprite);
		Make(puzzles, "grid/puzzleNumber", -200, -500, Text);
		Make(puzzles, "grid/timeValue", 200, -500, Text);
		Button(puzzles, "go", 0, -720, puzzles, "GoHandler");

		GameObject dragHelp = Panel(anchor, "dragHelpPanel", typeof(dragHelpPanel));
		Make(dragHelp, "hand", 0, 350, Sprite);
		Make(dragHelp, "square1", 0, 200, Sprite);
		Make(dragHelp, "square2", 0, 0, Sprite);
		Button(dragHelp, "play", 0, -650, dragHelp, "PlayHandler");

		GameObject zoomHelp = Panel(anchor, "zoomHelpPanel", typeof(zoomHelpPanel));
		Button(zoomHelp, "play", 0, -650, zoomHelp, "PlayHandler");

		GameObject play = Panel(anchor, "playPanel", typeof(playPanel));
		// The board is kept because the menu and undo buttons below send their messages to it, not
		// to the panel.
		GameObject theBoard = Make(play, "board", 0, -20, typeof(board));
		Make(play, "glass", 0, -20, typeof(tk2dSlicedSprite));
		// Unseen until a tap on a given tile flashes it.
		Make(play, "lockIcon", 0, 0, Sprite).transform.SetAlpha(0);
		Make(play, "boxZoom", 0, 0, typeof(boxZoom));
		Make(play, "zoomBoxRect", 0, 0, typeof(tk2dSlicedSprite), typeof(validationRect));
		Make(play, "headerSolved", 0, 0, Sprite);
		Blooms(play, 3);
		Make(play, "hintText", 0, -760, Text);
		Make(play, "hintArrow", 0, 0, Sprite);
		Make(play, "legend", 0, -900);
		Make(play, "legend/legend", 0, 0, typeof(legend));
		Make(play, "legend/legendMessage", 0, 100, Text);
		Make(play, "legend/legendMessage/legendBackground", 0, 0, Sprite);
		Make(play, "header", 0, 800);
		Make(play, "header/difficulty", -300, 0, Text);
		Make(play, "header/puzzleNumber", 300, 0, Text);
		Make(play, "header/error", 0, -80, Text);
		Make(play, "header/error/backwash", 0, 0, Sprite);
		GameObject timer = Make(play, "timer", 0, 920, Text);
		Make(timer, "background", 0, 0, Sprite);
		string[] digits = { "minutes0", "minutes1", "seconds0", "seconds1" };
		for (int i = 0; i < digits.Length; i++)
			Make(timer, digits[i], -90 + 60 * i, 0, Text);
		// Corner buttons are 240 wide instead of 560: x 600 plus half of 240 reaches 720, inside
		// the view's 768 half width.
		Button(play, "menuButton", 600, 920, theBoard, "MenuHandler", 240);
		Button(play, "undoButton", 600, -920, theBoard, "UndoHandler", 240);

		GameObject pause = Panel(anchor, "pausePanel", typeof(pausePanel));
		// Five items from top 400 land at y 400, 200, 0, -200 and -400.
		Menu(pause, pause, 400, "menuItems/1-hint", "HintHandler", "menuItems/2-resume", "ResumeHandler",
			"menuItems/3-reset", "ResetPuzzleHandler", "menuItems/4-rollback", "RollbackToLkgHandler", "menuItems/5-quit", "QuitHandler");

		GameObject gameOver = Panel(anchor, "gameOverPanel", typeof(gameOverPanel));
		Make(gameOver, "message", 0, 550, Text);
		Make(gameOver, "stats", 0, 250);
		Make(gameOver, "stats/statsLabel", -200, 0, Text);
		Make(gameOver, "stats/statsData", 200, 0, Text);
		// These paths have no menuItems holder, so the buttons are direct children of the panel,
		// at y -150 down to -750.
		Menu(gameOver, gameOver, -150, "1-next", "NextPuzzleHandler", "2-reset", "ResetPuzzleHandler",
			"3-mainMenu", "MainMenuHandler", "4-packages", "BackToPackageChoice");

		GameObject awards = Panel(anchor, "awardsDetailPanel", typeof(awardsDetailPanel));
		Make(awards, "congratsText", 0, 600, Text);
		Make(awards, "awardText", 0, 350, Text);
		Make(awards, "promptText", 0, 100, Text);
		Make(awards, "statusText", 0, -50, Text);
		Menu(awards, awards, -250, "1-yes", "ShareYesHandler", "2-no", "ShareNoHandler", "3-never", "ShareNeverHandler");
		Make(awards, "1-yes/serviceLogo", -200, 0, Sprite);
		Make(awards, "2-no/text", 0, 0, Text);
		Make(awards, "3-never/text", 0, 0, Text);

		GameObject confirm = Panel(anchor, "confirmationPanel", typeof(confirmationPanel));
		Make(confirm, "text", 0, 300, Text);
		Menu(confirm, confirm, -100, "1-yes", "YesHandler", "2-no", "NoHandler");
		Make(confirm, "1-yes/text", 0, 0, Text);

		// Nothing opens help and credits by name; the info panel's buttons show them.
		GameObject help = Panel(anchor, "helpPanel", typeof(helpPanel));
		Menu(help, help, 300, "1-howTo", "HowToHandler", "2-askOthers", "AskOthersHandler", "3-faq", "ShowFAQHandler",
			"4-strategy", "ShowStrategyHandler");

		GameObject credits = Panel(anchor, "creditsPanel", typeof(creditsPanel));
		Make(credits, "thanksText", 0, 500, Text);
		Make(credits, "text", 0, 100, Text);
		Button(credits, "done", 0, -650, credits, "DoneHandler");

		GameObject info = Panel(anchor, "infoPanel", typeof(performancePanel));
		Menu(info, info, 400, "1-achievements", "ShowCheevosHandler", "2-leaderboard", "ShowLeaderboardHandler",
			"3-stats", "ShowStatsHandler");
		// These two continue the info menu above, which ends at y 0, and send Show to the help and
		// credits panels instead of to this panel.
		Button(info, "4-help", 0, -200, help, "Show");
		Button(info, "5-credits", 0, -400, credits, "Show");

		GameObject stats = Panel(anchor, "statsPanel", typeof(statsPanel));
		Scroller(stats);

		GameObject settings = Panel(anchor, "settingsPanel", typeof(settingsPanel));
		// Six items from top 500 run down to y -500.
		Menu(settings, settings, 500, "1-preferences", "PreferencesHandler", "2-restorePurchases", "RestorePurchasesHander",
			"3-eraseProgress", "ClearStatsHander", "4-feedback", "SendFeedbackHandler", "5-rate", "RateHandler",
			"6-redeem", "RedeemHandler");

		GameObject prefs = Panel(anchor, "preferencesPanel", typeof(preferencesPanel));
		Menu(prefs, prefs, 400, "1-music toggle", "MusicToggleHandler", "2-soundfx toggle", "SoundFxToggleHandler",
			"3-theme", "ChooseThemeHandler", "6-ToggleValidation", "ShowValidationToggleHandler");
		// The labels are made after Menu, so each nests inside its toggle button.
		foreach (string toggle in new[] { "1-music toggle", "2-soundfx toggle", "6-ToggleValidation" })
			Make(prefs, toggle + "/text", 0, 0, Text);

		GameObject themes = Panel(anchor, "themeChoicePanel", typeof(themeChoicePanel));
		Menu(themes, themes, 200, "1-light", "SetLightTheme", "2-dark", "SetDarkTheme");

		GameObject debug = Panel(anchor, "debugPanel", typeof(debugPanel));
		Make(debug, "status", 0, 650, Text);
		Menu(debug, debug, 450, "1-test", "TestHandler", "2-rateMe", "GoToRateMeHandler", "3-unbuy", "UnBuyHandler",
			"4-achievements", "ShowCheevoHandler", "5-ads", "ToggleAdvertising", "6-noKeys", "NoKeys4U", "7-grant", "GrantAchievement");

		Make(Panel(anchor, "quitPanel", typeof(quitScript)), "text", 0, 0, Text);

		// Made after the panels, so its scripts start after theirs (the splash must be parked before boot
		// shows it); preScript wakes at once, so the save is loaded and migrated before anything reads it.
		GameObject globalsGo = new GameObject("Globals");
		globalsGo.AddComponent<preScript>();
		// The remaining components are added while the object is inactive, so they only wake
		// together in the final activation.
		globalsGo.SetActive(false);

		// The back button and start menu target Globals, so their taps reach the components on
		// that object rather than a panel.
		GameObject back = Button(anchor, "backButton", -620, 900, globalsGo, "BackHandler", 200);
		Make(back, "text", 0, 0, Text);
		back.AddComponent<backButton>();
		Menu(start, globalsGo, 300, "menuItems/1-play", "PlayButtonHandler", "menuItems/2-info", "StatsHandler",
			"menuItems/3-settings", "SettingsHandler", "menuItems/4-DebugButton", "DebugHandler", "menuItems/5-quit", "BackHandler");

		globalsGo.AddComponent<globals>();
		globalsGo.AddComponent<bootScript>();
		globalsGo.AddComponent<AdManager>();
		AudioManager audioManager = globalsGo.AddComponent<AudioManager>();
		globalsGo.AddComponent<AudioSource>();
		audioManager.gameOverClip = new AudioClip { name = "gameOverClip" };
		audioManager.tileSetClip = new AudioClip { name = "tileSetClip" };
		audioManager.wooshClip = new AudioClip { name = "wooshClip" };
		audioManager.bgmClip = new AudioClip { name = "bgmClip" };
		new GameObject("_GoogleAnalytics2").AddComponent<GoogleAnalyticsHelper>();
		new GameObject("prefabPlayground");

		cam.SetActive(true);
		zoom.SetActive(true);
		globalsGo.SetActive(true);
		// This blocks while it reads commands from standard input; the callback reports the name
		// of the currently shown panel whenever it is asked.
		ConsolePlayer.Run(Console.In, Console.Out, () => panelScript.CurrentPanelName);
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		Add(go, components);
		return go;
	}

	static void Add(GameObject go, params Type[] components)
	{
		foreach (Type c in components)
			go.AddComponent(c);
	}

	/// <summary>
	/// The object at path under parent, made where missing (in-between objects at their parent's
	/// origin), placed at x, y and given the components.
	/// </summary>
	static GameObject Make(GameObject parent, string path, float x, float y, params Type[] components)
	{
		Transform t = parent.transform;
		foreach (string name in path.Split('/'))
		{
			// An existing child of that name is reused, so a later Make on the same path adds to
			// the object instead of making a duplicate.
			Transform child = t.FindChild(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = t;
				child.localPosition = Vector3.zero;
			}
			t = child;
		}
		// Only the final object is placed, and its z is always set to 0; Button depends on setting
		// z again afterwards.
		t.localPosition = new Vector3(x, y, 0);
		Add(t.gameObject, components);
		return t.gameObject;
	}

	static GameObject Panel(GameObject anchor, string name, params Type[] scripts)
	{
		GameObject go = Make(anchor, name, 0, 0, typeof(panelScript));
		Add(go, scripts);
		return go;
	}

	/// <summary>
	/// A themed button whose tap sends message to target; a little in front, so it wins over lists.
	/// </summary>
	static GameObject Button(GameObject parent, string path, float x, float y, GameObject target, string message, float width = 560)
	{
		GameObject go = Make(parent, path, x, y, Sprite, typeof(BoxCollider), typeof(tk2dButton), typeof(menuButtonScript));
		// The depth is set again because Make has just reset z to 0.
		go.transform.localPosition = new Vector3(x, y, -1);
		// The hit box is the given width by a fixed 150 high.
		go.GetComponent<BoxCollider>().size = new Vector3(width, 150, 1);
		tk2dButton button = go.GetComponent<tk2dButton>();
		button.targetObject = target;
		button.messageName = message;
		return go;
	}

	/// <summary>
	/// Buttons from top down, 200 apart, given as path, message pairs.
	/// </summary>
	static void Menu(GameObject parent, GameObject target, float top, params string[] pathsAndMessages)
	{
		// i steps by 2 over the pairs, so top - 100 * i puts buttons 200 apart: with top 400, i =
		// 0, 2 and 4 give y 400, 200 and 0. The array must hold whole pairs.
		for (int i = 0; i < pathsAndMessages.Length; i += 2)
			Button(parent, pathsAndMessages[i], 0, top - 100 * i, target, pathsAndMessages[i + 1]);
	}

	/// <summary>
	/// A tile that sends TilePressHandler to itself when tapped (tile.Awake makes itself the target).
	/// </summary>
	static void Tile(GameObject parent, string path, float x, float y)
	{
		GameObject go = Make(parent, path, x, y, typeof(BoxCollider), typeof(tk2dButton), typeof(tile));
		go.GetComponent<BoxCollider>().size = new Vector3(200, 200, 1);
		// No target is set here; only the message name is given.
		go.GetComponent<tk2dButton>().messageName = "TilePressHandler";
		Make(go, "overlay", 0, 0, Sprite);
	}

	static void Scroller(GameObject panel)
	{
		Make(panel, "ScrollPanel", 0, 0, typeof(ScrollPanel));
		// resumeGameChoicePanel looks up this child by name under ScrollPanel.
		Make(panel, "ScrollPanel/slidingPanel", 0, 0);
	}

	static void Blooms(GameObject parent, int count)
	{
		// Names are numbered from 1 (bloom1 up to bloom + count), all at the parent's origin.
		for (int i = 1; i <= count; i++)
			Make(parent, "bloom" + i, 0, 0, Sprite, typeof(bloomScript));
	}
}
