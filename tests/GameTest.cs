using UnityEngine;

// Each in-process rules test starts on a fresh install: its own data folder, no objects, PlayerPrefs in use
// (what preScript's migration leaves), and the 6x6 tutorial solution (lb {1}, ab {2,3}) as the current puzzle.
public abstract class GameTest : IDisposable
{
	protected const string Solution = "223133133223221333333221332312312332";
	static readonly string[] vars = { "UNITY_DATA_PATH", "UNITY_RESOURCES", "UNITY_OFFLINE" };
	readonly string[] saved = Array.ConvertAll(vars, Environment.GetEnvironmentVariable);
	protected readonly string dir = Directory.CreateTempSubdirectory("rules-").FullName;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
		PlayerLoop.Reset();
		Settings.IsMigratedToPlayerPrefs = true;
		LevelManager.SelectedBoardType = BoardType.square3x2;
		LevelManager.Current = new Puzzle { SolvedBoard = Board(Solution), CurrentBoard = Board(Solution), LooseBlockKeys = new[] { 1 }, AdjacentBlockKeys = new[] { 2, 3 }, BoardType = BoardType.square3x2 };
	}

	protected static int[] Board(string cells)
	{
		return Array.ConvertAll(cells.ToCharArray(), c => c - '0');
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		for (int i = 0; i < vars.Length; i++)
			Environment.SetEnvironmentVariable(vars[i], saved[i]);
		Directory.Delete(dir, true);
	}
}
