using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

// The game's web hosts (manifest, puzzle-time reports, help pages), served by stubs/WebServer on loopback
// and reached through http_proxy (GameRun points it at a closed port otherwise).
public class WebTests
{
	const string C = "tk2dCamera/CenterAnchor/";
	static readonly (string, string)[] Offline = { ("UNITY_OFFLINE", "1") };
	readonly string root = Directory.CreateTempSubdirectory("web-").FullName, data = GameRun.NewDataFolder();

	// Serves a manifest holding the settings for one game run.
	string PlayServed(string settings, string commands)
	{
		string manifest = Path.Combine(root, "cdn.puzzlegames.example/fd/manifest_1.3.xml");
		Directory.CreateDirectory(Path.GetDirectoryName(manifest));
		File.WriteAllText(manifest, "<manifest>" + settings + "</manifest>");
		var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "WebServer.dll"), "0", root })
			start.ArgumentList.Add(arg);
		using Process server = Process.Start(start);
		try
		{
			return GameRun.Play(data, commands, ("http_proxy", "http://127.0.0.1:" + server.StandardOutput.ReadLine()));
		}
		finally
		{
			server.StandardInput.Close();
			server.WaitForExit();
		}
	}

	static string Setting(string key, string val, string type = "int")
	{
		return $"<setting key=\"{key}\" val=\"{val}\" type=\"{type}\" />";
	}

	// Taps the objects prefix+name for each name, "wN" waits N seconds.
	static string Taps(string prefix, string names)
	{
		return string.Concat(names.Split(' ').Select(n => n[0] == 'w' ? "wait " + n[1..] + "\n" : "tap " + prefix + n + "\n"));
	}

	// A new player's way to puzzle 17002: both tutorials done as shown.
	static string To17002()
	{
		return Taps(C, "w4 startPanel/menuItems/1-play w1") + Taps(C + "tutorialOnePanel/zoomable/tile", "0 1 1 2 2 2 w1")
			+ Taps(C + "tutorialOnePanel/", "nextButton w4")
			+ Taps(C + "tutorialTwoPanel/boardContainer/board/tile", "5 w1.5 6 6 6 w1.5 10 10 w2 25 26 26 w1.5 21 21 17 w2.5")
			+ Taps(C + "tutorialTwoPanel/", "DoneButton w2");
	}

	[Fact]
	public void AServedManifestSetsTheHintsOfferedPerPuzzle()
	{
		string pause = Taps(C, "playPanel/menuButton w1") + "screen\n";
		string screens = PlayServed(Setting("NumHintsPerLevel", "1"), To17002() + pause + Taps(C, "pausePanel/menuItems/1-hint w2") + pause);
		Assert.Equal(2, Regex.Matches(screens, "^pausePanel$", RegexOptions.Multiline).Count);
		Assert.Single(Regex.Matches(screens, "menuItems/1-hint]"));
	}

	[Fact]
	public void OfflineBootUsesTheManifestSavedByAnEarlierRun()
	{
		PlayServed(Setting("SupportEmailAddress", "help@127.0.0.1", "string"), "wait 4\n");
		string screens = GameRun.Play(data, "wait 4\nscreen\n" + Taps(C, "startPanel/menuItems/3-settings w1 settingsPanel/4-feedback w0.5") + "screen\n", Offline);
		Assert.StartsWith("startPanel\n", screens);
		Assert.Contains("mail composer: to help@127.0.0.1,", screens);
	}

	[Fact]
	public void TheKillSwitchKeepsTheSplashUpAndLoadsNoPackages()
	{
		Assert.StartsWith("splashPanel\n", PlayServed(Setting("KillSwitch", "1"), "wait 10\nscreen\n"));
		Assert.DoesNotContain("LoadPackageInfo", File.ReadAllText(Path.Combine(data, "stderr.log")));
	}

	[Fact]
	public void ASolveReportsItsTimeToTheScoreApp()
	{
		PlayServed(Setting("PuzzleTimeReportingPercentage", "100"), To17002() + Taps(C + "playPanel/board/tile", "6 15 28 28 28 35 w3"));
		Assert.Matches(@"^www\.puzzlegames\.example/shapedoku/record_time\?package_id=sq6a&puzzle_id=17002&difficulty=0&time=[0-9.]+&random=\d{5}\n$",
			File.ReadAllText(Path.Combine(root, "record_time.log")));
	}

	[Fact]
	public void TheHelpPanelOpensItsPagesOnlineAndAOneButtonNoticeOffline()
	{
		string faq = Taps(C, "w4 startPanel/menuItems/2-info w1 infoPanel/4-help w1 helpPanel/3-faq w1") + "screen\n";
		string online = GameRun.Play(data, faq + Taps(C, "helpPanel/4-strategy w1") + "screen\n");
		Assert.Contains("web view: http://cdn.puzzlegames.example/fd/faq.html\n", online);
		Assert.Matches(@"web view: http://cdn\.puzzlegames\.example/fd/strategy\.html\?\d{5}\n", online);
		string offline = GameRun.Play(GameRun.NewDataFolder(), faq + Taps(C, "confirmationPanel/1-yes w1") + "screen\n", Offline);
		Assert.Contains("confirmationPanel/text: Internet connection is not available.\n", offline);
		Assert.DoesNotContain("confirmationPanel/2-no]", offline);
		Assert.Contains("\nhelpPanel\n", offline);
	}
}
