using System.Text.RegularExpressions;
using Xunit;

// The pack carousel, reached from the start: a free pack plays, a locked one opens for its gems, too few gems
// are refused. A new player skips tutorial one (key X, which counts as a completed game) and plays again.
public class PackageChoiceTests
{
	const string A = "tk2dCamera/CenterAnchor/";
	const string ToBoardList = "wait 4\ntap " + A + "startPanel/menuItems/1-play\nwait 1\nkey X\nwait 1\ntap " + A + "startPanel/menuItems/1-play\nwait 1\n";
	// The carousel's second item (tapped, it scrolls to the centre) and its centred item (tapped, it is chosen).
	const string Next = "tap 584 512\nwait 1\n", Pick = "tap 384 512\nwait 1\n";
	const string Yes = "tap " + A + "confirmationPanel/1-yes\nwait 1\n", Back = "tap " + A + "backButton\nwait 1\n";

	// The board list's rows by screen point: 6x6, 8x8, 9x9, 12x12.
	static string Board(int row)
	{
		return "tap 442 " + (760 - 190 * row) + "\nwait 1\n";
	}

	static string[] Screens(string commands)
	{
		string output = GameRun.Play(GameRun.NewDataFolder(), ToBoardList + commands);
		return Regex.Split(output, @"(?m)^(?=\w+Panel2?$)").Skip(1).ToArray();
	}

	static void Shows(string screen, params string[] texts)
	{
		foreach (string text in texts)
			Assert.Contains(text, screen);
	}

	[Fact]
	public void AFreePackOpensItsPuzzleGridAndAPuzzlePlays()
	{
		string solve = "";
		foreach ((int tile, int taps) in new[] { (7, 3), (12, 3), (26, 2), (62, 3) })
			solve += string.Concat(Enumerable.Repeat("tap " + A + "playPanel/board/tile" + tile + "\n", taps));
		string[] s = Screens(Board(1) + "screen\n" + Pick + "screen\ntap " + A + "puzzleChoicePanel/go\nwait 1\ntap " + A +
			"dragHelpPanel/play\nwait 1\n" + solve + "wait 5\nscreen\n");
		Shows(s[0], "packageChoicePanel", "title: SELECT PACK", "legendTitle: 8 x 8", "gems: 9 GEMS", @"packInfo: First Steps\nEASY\n0 OF 3 COMPLETED");
		Shows(s[1], "puzzleChoicePanel", "puzzleNumber: #1 of 3");
		Shows(s[2], "gameOverPanel", "title: SOLVED!", @"statsData: #1 of 3\nEASY");
	}

	[Fact]
	public void ALockedPackOpensForItsPriceInGems()
	{
		string[] s = Screens(Board(0) + Next + "screen\n" + Pick + "screen\n" + Yes + Next + "screen\n" + Pick + "screen\n");
		Shows(s[0], "packageChoicePanel", "gems: 9 GEMS", @"\nLOCKED: 3 GEMS");
		Shows(s[1], "confirmationPanel", "title: UNLOCK PACK", "text: USE 3 GEMS?", "confirmationPanel/2-no]");
		Shows(s[2], "packageChoicePanel", "gems: 6 GEMS", @"packInfo: Easy Does It\nEASY\n0 OF 2 COMPLETED");
		Assert.DoesNotContain("LOCKED", s[2]);
		Shows(s[3], "puzzleChoicePanel", "puzzleNumber: #1 of 2");
	}

	[Fact]
	public void TooFewGemsAreRefusedAndThePackStaysLocked()
	{
		string spend = "";
		for (int row = 0; row < 3; row++)
			spend += Board(row) + Next + Pick + Yes + Back;
		string[] s = Screens(spend + Board(3) + Next + Pick + "screen\n" + Yes + Next + "screen\n");
		Shows(s[0], "confirmationPanel", "title: UNLOCK PACK", @"text: YOU NEED 3 GEMS\nYOU HAVE 0", "1-yes/text: OK");
		Assert.DoesNotContain("2-no", s[0]);
		Shows(s[1], "packageChoicePanel", "gems: 0 GEMS", @"\nLOCKED: 3 GEMS");
	}
}
