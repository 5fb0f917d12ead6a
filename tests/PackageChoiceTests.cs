using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

// The pack carousel, reached from the start: a free pack plays, a locked one opens for its gems, too few gems
// are refused. A new player skips tutorial one (key X, which counts as a completed game) and plays again.
public class PackageChoiceTests
{
	static readonly string ToBoardList = Boot + Tap("startPanel/menuItems/1-play");
	// The carousel's second item (tapped, it scrolls to the centre) and its centred item (tapped, it is chosen).
	const string Next = "tap 584 512\nwait 1\n", Pick = "tap 384 512\nwait 1\n";
	static readonly string Yes = Tap("confirmationPanel/1-yes"), Back = Tap("backButton");

	// The board list's rows by screen point: 6x6, 8x8, 9x9, 12x12.
	static string Board(int row)
	{
		return "tap 442 " + (760 - 190 * row) + "\nwait 1\n";
	}

	static string[] Screens(string commands)
	{
		string output = Play(NewDataFolder(), ToBoardList + commands);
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
		string[] s = Screens(Board(1) + "screen\n" + Pick + "screen\n" + Tap("puzzleChoicePanel/go") + Tap("dragHelpPanel/play")
			+ Solve("sq8a", "18001") + "wait 5\nscreen\n");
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
