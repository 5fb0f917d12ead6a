using System.Diagnostics;

// Runs the built program as its users do: a process fed a command script on standard input, with its own
// data folder; returns what it printed (the screens). Environment settings may be added per run.
public static class GameRun
{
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
}
