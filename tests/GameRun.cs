using System.Diagnostics;
using System.Xml.Linq;
using Xunit;

// Runs the built program as its users do: a process fed a command script on standard input, with its own
// data folder; returns what it printed (the screens). Environment settings may be added per run.
// Also the commands and the check that the end-to-end tests share.
public static class GameRun
{
	public const string Root = "tk2dCamera/CenterAnchor/";
	// A new player past tutorial one (key X skips it), on the start panel.
	public static readonly string Boot = "wait 4\n" + Tap("startPanel/menuItems/1-play") + "key X\nwait 1\n";

	public static string Play(string dataPath, string commands, params (string name, string value)[] env)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Assembly-CSharp.dll"))
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = dataPath,
		};
		start.Environment["UNITY_DATA_PATH"] = dataPath;
		start.Environment.Remove("UNITY_RESOURCES");
		// No run reaches outside this machine: the game's hosts go to a closed local port unless a run says otherwise.
		start.Environment["http_proxy"] = "http://127.0.0.1:1";
		foreach (var (name, value) in env)
			start.Environment[name] = value;
		using Process p = Process.Start(start);
		Task<string> err = p.StandardError.ReadToEndAsync();
		Task<string> output = p.StandardOutput.ReadToEndAsync();
		p.StandardInput.Write(commands.Replace("\r", ""));
		p.StandardInput.Close();
		if (!p.WaitForExit(180000))
			p.Kill(true);
		File.WriteAllText(Path.Combine(dataPath, "stderr.log"), err.Result);
		return output.Result;
	}

	public static string NewDataFolder()
	{
		return Directory.CreateTempSubdirectory("game-").FullName;
	}

	public static string Tap(string path, string wait = "1")
	{
		return "tap " + Root + path + "\nwait " + wait + "\n";
	}

	// A new player's way through both tutorials, done as shown, to puzzle 17002; look (e.g. "screen\n") follows each step.
	public static string To17002(string look = "")
	{
		return "wait 4\n" + Tap("startPanel/menuItems/1-play") + look + Tiles("tutorialOnePanel/zoomable/tile", "0 1 1 2 2 2 w1") + look
			+ Tap("tutorialOnePanel/nextButton", "4") + look
			+ Tiles("tutorialTwoPanel/boardContainer/board/tile", "5 w2 6 6 6 w2 10 10 w3 25 26 26 w2 21 21 17 w3") + look
			+ Tap("tutorialTwoPanel/DoneButton", "2") + look;
	}

	// Taps prefix+n for each n; "wN" waits N seconds.
	static string Tiles(string prefix, string steps)
	{
		return string.Concat(steps.Split(' ').Select(n => n[0] == 'w' ? "wait " + n[1..] + "\n" : "tap " + Root + prefix + n + "\n"));
	}

	// Taps that solve a puzzle's blanks (or only the tiles given) from its data: a blank counts down from the highest kind.
	public static string Solve(string pack, string id, string tiles = null)
	{
		XElement p = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "data", pack + ".xml")).Root
			.Elements("p").First(e => (string)e.Attribute("id") == id);
		int kinds = ((string)p.Attribute("lb")).Split(',').Length + ((string)p.Attribute("ab")).Split(',').Length;
		string solution = p.Element("s").Value;
		return string.Concat((tiles ?? p.Element("d").Value).Split(',').SelectMany(i =>
			Enumerable.Repeat("tap " + Root + "playPanel/board/tile" + i + "\n", kinds + 1 - (solution[int.Parse(i)] - '0'))));
	}

	// Each part is seen, in this order (a screen's first line is its panel's name: "\nNAME\n").
	public static void InOrder(string output, params string[] parts)
	{
		output = "\n" + output;
		int at = 0;
		foreach (string part in parts)
		{
			int i = output.IndexOf(part, at, StringComparison.Ordinal);
			Assert.True(i >= 0, "not seen in order: " + part + "\n" + output.Substring(at));
			at = i + part.Length;
		}
	}
}
