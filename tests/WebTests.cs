/*
 * Runs the game as a separate process against a stub web server and checks the screen transcript
 * that Play returns. PlayServed writes a manifest under the server root and starts WebServer on
 * port 0. It reads the chosen port from the server's first output line and routes the game through
 * it as an HTTP proxy. Tests without a server either run offline or rely on GameRun's closed-port
 * proxy.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

// The game's web hosts (manifest, puzzle-time reports, help pages), served by stubs/WebServer on loopback
// and reached through http_proxy (GameRun points it at a closed port otherwise).
public class WebTests
{
	/// <summary>
	/// Passed to Play so the game sees no connection.
	/// </summary>
	static readonly (string, string)[] Offline = { ("UNITY_OFFLINE", "1") };
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own served-file root and a
	/// fresh data folder.
	/// </summary>
	readonly string root = Directory.CreateTempSubdirectory("web-").FullName, data = NewDataFolder();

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
			// ReadLine blocks until the server prints its port, so the game starts only after
			// that.
			return Play(data, commands, ("http_proxy", "http://127.0.0.1:" + server.StandardOutput.ReadLine()));
		}
		finally
		{
			// Closing standard input is how the server is told to stop. Waiting keeps it from
			// outliving the test.
			server.StandardInput.Close();
			server.WaitForExit();
		}
	}

	static string Setting(string key, string val, string type = "int")
	{
		return $"<setting key=\"{key}\" val=\"{val}\" type=\"{type}\" />";
	}

	[Fact]
	public void AServedManifestSetsTheHintsOfferedPerPuzzle()
	{
		string pause = Tap("playPanel/menuButton") + "screen\n";
		// With one hint per puzzle, the hint item is listed on the first pause screen but not on
		// the second, after it has been used.
		string screens = PlayServed(Setting("NumHintsPerLevel", "1"), To17002() + pause + Tap("pausePanel/menuItems/1-hint", "2") + pause);
		Assert.Equal(2, Regex.Matches(screens, "^pausePanel$", RegexOptions.Multiline).Count);
		Assert.Single(Regex.Matches(screens, "menuItems/1-hint]"));
	}

	[Fact]
	public void OfflineBootUsesTheManifestSavedByAnEarlierRun()
	{
		// The online run stores the manifest in the shared data folder. The offline run then takes
		// the support address from it.
		PlayServed(Setting("SupportEmailAddress", "help@127.0.0.1", "string"), "wait 4\n");
		string screens = Play(data, "wait 4\nscreen\n" + Tap("startPanel/menuItems/3-settings") + Tap("settingsPanel/4-feedback", "0.5") + "screen\n", Offline);
		Assert.StartsWith("startPanel\n", screens);
		Assert.Contains("mail composer: to help@127.0.0.1,", screens);
	}

	[Fact]
	public void TheKillSwitchKeepsTheSplashUpAndLoadsNoPackages()
	{
		Assert.StartsWith("splashPanel\n", PlayServed(Setting("KillSwitch", "1"), "wait 10\nscreen\n"));
		// With the kill switch set, the splash stays up after 10 seconds and no package loading
		// reaches the log.
		Assert.DoesNotContain("LoadPackageInfo", File.ReadAllText(Path.Combine(data, "stderr.log")));
	}

	[Fact]
	public void ASolveReportsItsTimeToTheScoreApp()
	{
		// At 100 percent every solve is reported. The server logs the request line, including a
		// five-digit random value.
		PlayServed(Setting("PuzzleTimeReportingPercentage", "100"), To17002() + Solve("sq6a", "17002") + "wait 3\n");
		Assert.Matches(@"^www\.puzzlegames\.example/shapedoku/record_time\?package_id=sq6a&puzzle_id=17002&difficulty=0&time=[0-9.]+&random=\d{5}\n$",
			File.ReadAllText(Path.Combine(root, "record_time.log")));
	}

	[Fact]
	public void TheHelpPanelOpensItsPagesOnlineAndAOneButtonNoticeOffline()
	{
		string faq = "wait 4\n" + Tap("startPanel/menuItems/2-info") + Tap("infoPanel/4-help") + Tap("helpPanel/3-faq") + "screen\n";
		string online = Play(data, faq + Tap("helpPanel/4-strategy") + "screen\n");
		Assert.Contains("web view: http://cdn.puzzlegames.example/fd/faq.html\n", online);
		Assert.Matches(@"web view: http://cdn\.puzzlegames\.example/fd/strategy\.html\?\d{5}\n", online);
		// A fresh data folder means no saved manifest. The notice offers only a yes button, and
		// tapping it returns to the help panel.
		string offline = Play(NewDataFolder(), faq + Tap("confirmationPanel/1-yes") + "screen\n", Offline);
		Assert.Contains("confirmationPanel/text: Internet connection is not available.\n", offline);
		Assert.DoesNotContain("confirmationPanel/2-no]", offline);
		Assert.Contains("\nhelpPanel\n", offline);
	}
}
