/*
 * Boots the game through Play against a data folder owned by this class, optionally seeded with a
 * default.sav written by BinaryFormatter. Each test then checks dumped screens and looked-at
 * objects in order. InProgress seeds puzzle 17003 with chosen tiles blanked, and Resume reaches
 * that puzzle from a fresh boot. Set and Solve place tiles, and Timer reads the play clock back
 * out of the dumps so that elapsed time can be compared across screens.
 */
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

// Boot, first play, playing, solving and pausing, each driven through the program's screens. Later boards start
// from a legacy save (the format the game migrates at boot) holding puzzle 17003, the second of sq6a, in progress.
public class PlayTests
{
	const string P = Root + "playPanel/", B = P + "board/tile";
	/// <summary>
	/// S17003 is the 36-tile solution row by row, one digit per tile. Blanks17003 lists the 16
	/// indices emptied for the in-progress save.
	/// </summary>
	const string S17003 = "332213312233333122221333133322223331", Blanks17003 = "0,1,2,3,4,5,7,12,14,19,23,25,26,28,29,34";
	/// <summary>
	/// Resume starts with the 4-second boot wait. Resume.Substring(7) drops that 7-character "wait
	/// 4\n" when the game is already running.
	/// </summary>
	static readonly string Resume = "wait 4\n" + Tap("startPanel/menuItems/1-play") + Tap("resumeOrNewMenuPanel/menuItems/1-resume")
		+ Tap("resumeGameChoicePanel/ScrollPanel/slidingPanel/resumeGameLBItem(Clone)");
	readonly string dir = NewDataFolder();

	void Save(params (string key, object value)[] entries)
	{
		var save = new Hashtable();
		// Entries are stored by indexer, so a later entry with the same key overwrites an earlier
		// one.
		foreach (var (key, value) in entries)
			save[key] = value;
		using FileStream f = File.Create(Path.Combine(dir, "default.sav"));
		new BinaryFormatter().Serialize(f, save);
	}

	void InProgress(string blanks, params (string, object)[] more)
	{
		// The caller's entries come first, so any of them sharing a key with a fixed entry here is
		// overwritten by the fixed one.
		Save(more.Concat(new (string, object)[] { ("HasEverCompletedAGame", 1), ("inflight_puzzles", "17003"),
			("progress_packageid_17003", "sq6a"), ("progress_boardtype_17003", (int)BoardType.square3x2), ("progress_difficulty_17003", 0),
			("progress_dt_17003", DateTime.Now.ToBinary().ToString()), ("progress_17003", Without(S17003, blanks)) }).ToArray());
	}

	/// <summary>
	/// Blanked tiles become '0'. Without(S17003, "34") turns the final "223331" into "223301". An
	/// index past 35 throws.
	/// </summary>
	static string Without(string solution, string blanks)
	{
		char[] board = solution.ToCharArray();
		foreach (string i in blanks.Split(','))
			board[int.Parse(i)] = '0';
		return new string(board);
	}

	// On 6x6 boards a tap on an empty tile gives kind 3, then 2, then 1.
	static string Set(int tile, int kind)
	{
		// Kind k takes 4 - k taps: kind 3 takes one tap and kind 1 takes three. Kind 4 gives no
		// taps, and a kind above 4 makes Repeat throw.
		return string.Concat(Enumerable.Repeat($"tap {B}{tile}\n", 4 - kind));
	}

	// The play timer's readings (seconds) on each screen, in order.
	static int[] Timer(string output)
	{
		// The dot does not cross line breaks, so the four digits must be on consecutive lines.
		// Digits 0, 1, 4, 5 read as 1*60+45 = 105 seconds.
		return Regex.Matches(output, @"minutes0: (\d)\n.*minutes1: (\d)\n.*seconds0: (\d)\n.*seconds1: (\d)")
			.Select(m => int.Parse(m.Groups[1].Value + m.Groups[2].Value) * 60 + int.Parse(m.Groups[3].Value + m.Groups[4].Value)).ToArray();
	}

	[Fact]
	public void BootShowsTheSplashForThreeSecondsThenStartsWithTheMigratedSaveAndItsTheme()
	{
		Save(("themeName", "dark"));
		// At 2.5 seconds the splash still shows, with dark-theme colours from the migrated save.
		// By 4 seconds the start panel is up.
		string output = Play(dir, $"wait 2.5\nscreen\nlook {Root}splashPanel/logo\nlook {Root}_background\nwait 1.5\nscreen\n");
		InOrder(output, "splashPanel\n", "logo | tk2dSprite  RGBA(0.922, 0.922, 0.922", "_background | tk2dTiledSprite  RGBA(0.569, 0.569, 0.569",
			"startPanel\n", $"[{Root}startPanel/menuItems/1-play]");
	}

	[Fact]
	public void ANewPlayerGoesThroughBothTutorialsAndTheFirstPuzzleToTheBoardList()
	{
		string output = Play(dir, To17002("screen\n") + $"wait 6\nlook {P}hintText\n" + Solve("sq6a", "17002") + "wait 4\nscreen\n" + Tap("tutorialThreePanel/DoneButton") + "screen\n");
		InOrder(output, "tutorialOnePanel\n", "TUTORIAL", "tutorialOnePanel\n", $"[{Root}tutorialOnePanel/nextButton]", "tutorialTwoPanel\n", "RULE 1:",
			"tutorialTwoPanel\n", "EVERY PUZZLE HAS ONE SOLUTION", "DoneButton/text: PLAY", "playPanel\n", "hintText: This column has 1 open space, what is it?",
			"puzzleNumber: #1 OF 3", "hintText | tk2dTextMesh \"This column has 1 open space, what is it?\" RGBA(0.000, 0.655, 0.761, 1.000)",
			"tutorialThreePanel\n", "puzzleTypeChoicePanel2\n", "title: SELECT BOARD", "name: 6 x 6");
	}

	[Fact]
	public void TilesCycleLockPaintZoomUndoAndWrongOnesShowAfterTheDelayUnlessErrorsAreHidden()
	{
		InProgress(Blanks17003);
		// Tile 0 cycles from square to triangle. A drag from 6 paints 12 to 14 square, a hold on
		// 25 brings up the zoom camera, and undo empties 25 again. The header is looked at before
		// and 1.5 seconds after a move. Errors are switched off before the remaining blanks are
		// filled in two steps.
		string output = Play(dir, Resume + $"screen\nlook {P}lockIcon\ntap {B}0\nlook {B}0\ntap {B}0\nlook {B}0\nlook {P}header\nwait 1.5\nlook {P}header\n" +
			$"tap {B}6\nwait 0.2\nlook {B}6\nlook {P}lockIcon\ndrag {B}6 {B}12 {B}13 {B}14\nlook {B}12\nlook {B}14\n" +
			$"hold {B}25 1\nlook zoomCamera\ntap {B}25\nlook {B}25\ntap {P}undoButton\nlook {B}25\nlook zoomCamera\ntap {B}25\ntap {P}undoButton\nlook {B}25\nwait 1.5\nscreen\n" +
			Tap("playPanel/menuButton", "10") + Tap("pausePanel/menuItems/2-resume", "0.5") + "screen\n" + Tap("playPanel/menuButton")
			+ Tap("pausePanel/menuItems/5-quit") + Tap("startPanel/menuItems/3-settings") + Tap("settingsPanel/1-preferences")
			+ Tap("preferencesPanel/6-ToggleValidation") + "key Escape\nwait 1\nkey Escape\nwait 1\n" + Resume.Substring(7) + $"look {B}14\n"
			+ Solve("sq6a", "17003", "1,2,3,4,5,7,19,23,25,26,28,29") + $"wait 1.5\nlook {P}header\n" + Solve("sq6a", "17003", "34") + "wait 1.5\nscreen\n"
			+ Tap("playPanel/menuButton") + "screen\n");
		InOrder(output, "playPanel\n", "lockIcon | tk2dSprite  RGBA(1.000, 1.000, 1.000, 0.000)", "tile0 |", "overlay | tk2dSprite square ", "tile0 |", "overlay | tk2dSprite triangle ",
			"tile6 |", "overlay | tk2dSprite square_noshadow", "lockIcon | tk2dSprite  RGBA(1.000, 1.000, 1.000, 0.7", "tile12 |", "overlay | tk2dSprite square ",
			"tile14 |", "overlay | tk2dSprite square ", "zoomCamera | Camera", "tile25 |", "overlay | tk2dSprite square ",
			"tile25 |", "overlay | tk2dSprite empty", "zoomCamera (inactive)", "tile25 |", "overlay | tk2dSprite empty", "playPanel\n", "playPanel\n", "tile14 |", "overlay | tk2dSprite square ");
		// The sections follow each header look in order: [1] before the delay, [2] after it, and
		// [3] with errors hidden. In [3] the error text mesh is absent even though the
		// header/error label reads errors on board.
		string[] headers = output.Split("header\n  difficulty");
		Assert.DoesNotContain("  error", headers[1]);
		Assert.Contains("  error | tk2dTextMesh \"COLUMN HAS TOO MANY TRIANGLES\"", headers[2]);
		Assert.DoesNotContain("  error", headers[3]);
		Assert.Contains("header/error: errors on board", headers[3]);
		// A full board with a wrong tile has no blank left for a hint.
		string pause = output.Substring(output.LastIndexOf("\npausePanel\n"));
		Assert.Contains("pausePanel/menuItems/2-resume]", pause);
		Assert.DoesNotContain("1-hint]", pause);
		int[] time = Timer(output);
		// The first gap covers the moves, about 3 to 8 seconds. The second spans ten seconds in
		// the pause menu yet grows by at most one second, so the clock stops while paused.
		Assert.InRange(time[1] - time[0], 3, 8);
		Assert.InRange(time[2] - time[1], 0, 1);
	}

	[Fact]
	public void ASolvedBoardShowsItsBadgeAwardsAndResultsAndEveryWayOnFromThere()
	{
		// Only tile 34 is blank, so Set(34, 3) solves the puzzle. The extra saved values show up
		// in the results as 01:4x and 00:50.
		InProgress("34", ("progress_elapsed_17003", 100), ("completed_17003", 50), ("A_MinutesPlayed", 60));
		string over = "wait 3\nscreen\n", tile = $"tap {Root}puzzleChoicePanel/grid/tile_2\n", next = Solve("sq6a", "17004") + over;
		string output = Play(dir, Resume + Set(34, 3) + $"wait 0.5\nlook {P}headerSolved\nwait 3\nscreen\n" + Tap("awardsDetailPanel/2-no", "2")
			+ "screen\n" + Tap("gameOverPanel/2-reset") + "screen\n" + Solve("sq6a", "17003") + over + Tap("gameOverPanel/1-next") + "screen\n"
			+ next + "key Escape\nwait 1\nscreen\n" + tile + tile + "wait 1\nscreen\n" + next + Tap("gameOverPanel/3-mainMenu") + "screen\n");
		InOrder(output, "headerSolved | tk2dSprite", "awardsDetailPanel\n", "YOU EARNED 1 GEM:", "gameOverPanel\n", "title: SOLVED!",
			"statsData: #2 of 3\\nVERY EASY\\n01:4", "\\n00:50\\n", "[" + Root + "gameOverPanel/1-next]", "playPanel\n", "puzzleNumber: #2 OF 3",
			"gameOverPanel\n", "statsData: #2 of 3\\nVERY EASY\\n01:4", "\\n00:50\\n", "playPanel\n", "puzzleNumber: #3 OF 3",
			"gameOverPanel\n", "statsData: #3 of 3", "puzzleChoicePanel\n", "playPanel\n", "puzzleNumber: #3 OF 3", "startPanel\n");
	}

	[Fact]
	public void PauseResumesGivesFiveHintsResetsOnlyWhenConfirmedRollsBackMistakesAndQuits()
	{
		InProgress(Blanks17003);
		string pause = Tap("playPanel/menuButton"), item = "pausePanel/menuItems/", reset = Tap(item + "3-reset");
		// After the confirmed reset, tile 0 gets kind 3, its solution digit, and tile 1 gets kind
		// 1 against a solution digit of 3. Rollback keeps the square on 0 and empties 1.
		string output = Play(dir, Resume + pause + "screen\n" + Tap(item + "2-resume") + "screen\n"
			+ string.Concat(Enumerable.Repeat(pause + Tap(item + "1-hint", "1.5"), 5)) + $"look {P}board\n{pause}look {Root}pausePanel/menuItems\n"
			+ reset + "screen\n" + Tap("confirmationPanel/2-no") + "screen\n" + reset + Tap("confirmationPanel/1-yes")
			+ $"look {P}board\n{Set(0, 3)}wait 1.5\n{Set(1, 1)}wait 1.5\n{pause}" + Tap(item + "4-rollback") + $"look {B}0\nlook {B}1\n{pause}" + Tap(item + "5-quit") + "screen\n"
			+ Tap("startPanel/menuItems/5-quit", "0.5") + "screen\n");
		InOrder(output, "pausePanel\n", "title: PAUSE", $"[{Root}pausePanel/menuItems/1-hint]", "playPanel\n", "menuItems\n  2-resume",
			"confirmationPanel\n", "title: RESET PUZZLE", "text: ARE YOU SURE?", "pausePanel\n", "tile0 |", "overlay | tk2dSprite square ",
			"tile1 |", "overlay | tk2dSprite empty", "startPanel\n", "quitPanel\n");
		// The start menu's QUIT bids a farewell, as the back key does.
		Assert.Matches(@"quitPanel/text: \S", output);
		string[] boards = output.Split("board | board");
		// The trailing space in the pattern skips the _noshadow sprite names. Each count is
		// therefore the placed shapes before the board's lines: 5 after the five hints and 0 after
		// the confirmed reset.
		Assert.Equal(new[] { 5, 0 }, boards.Skip(1).Select(b => Regex.Matches(b.Remove(b.IndexOf("line(Clone)")), "Sprite (square|triangle|circle) ").Count));
	}
}
