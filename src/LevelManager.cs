/*
 * Loads a puzzle from a package's XML resource into a Puzzle and tracks its working, starting,
 * solved and last-known-good boards. In-progress and best-time data are persisted through
 * PlayerSafePrefs, keyed by puzzle id. All state is static: LoadNewPuzzle reads the Selected*
 * fields and the current sequence, and every board method then works on Current using NumTiles,
 * which depends on SelectedBoardType, so that type must not change while a puzzle is loaded.
 * SaveProgress and DeleteSavedProgress keep the comma-separated inflight list and the per-puzzle
 * keys in step, and CalcLeaderboardRank scores the stored completion times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

/// <summary>
/// Boards are flat row-major arrays of NumTiles cell values. StartBoard is SolvedBoard with its
/// hidden cells blanked, and LastKnownGoodBoard holds only cells known to match the solution.
/// </summary>
public class Puzzle
{
	public string PuzzleId;
	public int[] SolvedBoard;
	public int[] CurrentBoard;
    public int[] StartBoard;
    public int[] LastKnownGoodBoard;
	public int[] CellsToHide;
    public int[] LooseBlockKeys;
    public int[] AdjacentBlockKeys;
    public BoardType BoardType;

	public GameMode GameMode;
	public Difficulty Difficulty;
	
	public System.TimeSpan ElapsedTime; 
}

public class LevelManager
{
	private static Puzzle current = null;
	public static List<string> CurrentSequence = null; // list of puzzle id's
	public static int IndexInCurrentSequence = 0;
	public static Package SelectedPackage = null;
    public static Difficulty SelectedDifficulty = Difficulty.easy;
    public static GameMode SelectedGameMode = GameMode.standard;
    public static BoardType SelectedBoardType = BoardType.square3x3;
    public static CarouselGroup SelectedCarouselGroup = null;

	/// <summary>
	/// Reused by SaveProgress to build the board string without allocating a new builder on each
	/// save.
	/// </summary>
	private static StringBuilder progressSb = new StringBuilder();

	/// <summary>
	/// Static field initializers, including the empty inProgressPuzzleIds list, run before this
	/// body, so a stored inflight string replaces that list; an absent or empty one leaves it
	/// empty.
	/// </summary>
	static LevelManager()
	{
		string inflight = PlayerSafePrefs.GetString(PrefKey.inflight_puzzles, string.Empty);
		if (!string.IsNullOrEmpty(inflight))
		{
			inProgressPuzzleIds = new List<string>(inflight.Split(new char[] {','}));
		}
	}
	
	// Public access

	public static int NumTiles
	{
		get
		{
			// Returns the cell count of the whole board, which is the side length squared:
			// square4x3 is 12 x 12 = 144 and square3x3 is 9 x 9 = 81. Any other board type throws.
			switch (SelectedBoardType)
			{
				case BoardType.square4x3: return 144;
				case BoardType.square3x3: return 81;
				case BoardType.square4x2: return 64;
				case BoardType.square3x2: return 36;
			}

			throw new InvalidOperationException();
		}
	}

	public static Puzzle Current
	{
		get { return current; }
		set { current = value; }
	}

	/// <summary>
	/// Restores the starting board, makes it the last-known-good board as well, and drops saved
	/// progress. Both CurrentBoard and LastKnownGoodBoard must already be allocated, as
	/// LoadNewPuzzle does.
	/// </summary>
	public static void ResetPuzzle()
	{
		Array.Copy(current.StartBoard, current.CurrentBoard, current.StartBoard.Length);
        Current.CurrentBoard.CopyTo(Current.LastKnownGoodBoard, 0);
		DeleteSavedProgress();
	}

    /// <summary>
    /// Rebuilds the last-known-good board from scratch, keeping only non-blank cells that equal the
    /// solution; every other cell keeps the new array's default of 0.
    /// </summary>
    public static void CreateNewLkg()
    {
        Current.LastKnownGoodBoard = new int[NumTiles];
        for (int i = 0; i < NumTiles; i++)
        {
            if (Current.CurrentBoard[i] != RulesManager.BLANK_KEY && Current.CurrentBoard[i] == Current.SolvedBoard[i])
            {
                Current.LastKnownGoodBoard[i] = Current.CurrentBoard[i];
            }
        }
    }

    /// <summary>
    /// Overwrites the working board with the last-known-good copy, discarding every move not
    /// captured by SaveAsLkgIfAllCorrect or CreateNewLkg.
    /// </summary>
    public static void RollbackPuzzleToLkg()
    {
        Current.LastKnownGoodBoard.CopyTo(Current.CurrentBoard, 0);
    }
	
	/// <summary>
	/// Requires CurrentSequence, IndexInCurrentSequence, SelectedPackage and SelectedBoardType to
	/// be set; the puzzle id selects a &lt;p&gt; element in the resource data/&lt;package id&gt;.
	/// With loadFromSaved, the working board comes from the saved progress string at one digit per
	/// cell, and cells past its end stay 0.
	/// </summary>
	public static void LoadNewPuzzle(bool loadFromSaved = false)
	{
		current = new Puzzle();
		
		// find the correct puzzle data from xml
		// util = load xml until id is found
		// then parse out board string. note solutions are stored in row-major order
		// ex: 480000050000006002000009000035000000000090437000000600008000000650008004200030010
		
		// restore the basics
		current.PuzzleId = CurrentSequence[IndexInCurrentSequence];
		current.Difficulty = SelectedDifficulty;
		current.GameMode = SelectedGameMode;
        current.BoardType = SelectedBoardType;

		// parse the xml file
		string path = "data/" + SelectedPackage.Id;
		TextAsset ta = Resources.Load(path) as TextAsset;
		string xml = ta.text;
		XmlWrapper xw = new XmlWrapper();
		xw.LoadXml(xml);
		
		// find the <p>
		XmlWrapperNode node = xw.FindNodeByAttributeValue("p", "id", current.PuzzleId);
		
		// grab all info
		string solution = node.SelectSingleNode("s").InnerText;
		string cellsToHide = node.SelectSingleNode("d").InnerText;
        string looseBlocks = node.GetAttributeValue("lb");

        // An empty lb attribute means no loose keys, while ab is always split and parsed.
        current.LooseBlockKeys = looseBlocks == string.Empty ?
            new int[] { } :
            Util.StringListToIntArray(new List<string>(looseBlocks.Split(new char[] {','})));

        string adjacentBlocks = node.GetAttributeValue("ab");

        current.AdjacentBlockKeys = Util.StringListToIntArray(new List<string>(adjacentBlocks.Split(new char[] {','})));

        // Throws when the solution string's length differs from NumTiles, which happens when a
        // package's boards do not match SelectedBoardType.
        LoadBoardFromString(ref current.SolvedBoard, solution);
				
		// load starting NumTiles into working board
		current.StartBoard = new int[NumTiles];	
		for (int i = 0; i < NumTiles; i++)
		{
			current.StartBoard[i] = current.SolvedBoard[i];
		}
		
		// now remove the desired cells in the working board
		string[] cells = cellsToHide.Split(new char[] {','});
		// Each comma-separated entry is a flat board index to blank, so "0,5" blanks cells 0 and
		// 5; the guard stops at the last entry.
		for (int i = 0; i < cellsToHide.Length; i++)
		{
			if (i < cells.Length)
			{
				int index = int.Parse(cells[i]);
				current.StartBoard[index] = RulesManager.BLANK_KEY;
			}
		}
		
		current.CurrentBoard = new int[NumTiles];
		if (loadFromSaved)
		{
			// Each character is parsed as one cell value, matching the one-digit-per-cell string
			// that SaveProgress writes.
			string progress = PlayerSafePrefs.GetCustomString("progress_" + current.PuzzleId);
			for (int i = 0; i < current.StartBoard.Length; i++)
			{
				if (i < progress.Length)
				{
					current.CurrentBoard[i] = int.Parse(progress[i].ToString());
				}
			}
		}
		else
		{
			Array.Copy(current.StartBoard, current.CurrentBoard, current.StartBoard.Length);	
		}

        current.LastKnownGoodBoard = new int[NumTiles];
        // A board with no wrong entries becomes the last-known-good board whole; otherwise only
        // its correct cells are kept.
        if (IsBoardMistakeFree())
        {
            current.CurrentBoard.CopyTo(current.LastKnownGoodBoard, 0);
        }
        else
        {
            CreateNewLkg();
        }
	}

    /// <summary>
    /// Compares against the solution only, so the result does not depend on what is currently on
    /// the board.
    /// </summary>
    public static bool IsMoveCorrect(int index, int tileKind)
    {
        return Current.SolvedBoard[index] == tileKind;
    }

    /// <summary>
    /// Blank cells are ignored, so a freshly started board is mistake free. GetCountOfErrors
    /// applies the same test but counts the wrong cells instead of stopping at the first one.
    /// </summary>
    public static bool IsBoardMistakeFree()
	{
        for (int i = 0; i < NumTiles; i++)
        {
            if (Current.CurrentBoard[i] != RulesManager.BLANK_KEY && Current.CurrentBoard[i] != Current.SolvedBoard[i])
            {
                return false;
            }
		}

		return true;
	}

    public static int GetCountOfErrors()
    {
        int count = 0;

        for (int i = 0; i < NumTiles; i++)
        {
            if (Current.CurrentBoard[i] != RulesManager.BLANK_KEY && Current.CurrentBoard[i] != Current.SolvedBoard[i])
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Leaves the last-known-good board untouched whenever any filled cell is wrong, so a rollback
    /// returns to the last fully correct state.
    /// </summary>
    public static void SaveAsLkgIfAllCorrect()
    {
		if (IsBoardMistakeFree())
		{
			Current.CurrentBoard.CopyTo(Current.LastKnownGoodBoard, 0);
		}
	}
	
	/// <summary>
	/// Compares every cell, blanks included, so an unfinished board is never solved; AreAllTilesSet
	/// only checks that no cell is blank.
	/// </summary>
	public static bool IsPuzzleSolved()
	{
        for (int i = 0; i < NumTiles; i++)
        {
            if (Current.CurrentBoard[i] != Current.SolvedBoard[i])
            {
                return false;
            }
		}

		return true;
	}
	
	public static bool AreAllTilesSet()
	{
        for (int i = 0; i < LevelManager.NumTiles; i++)
        {
            if (Current.CurrentBoard[i] == RulesManager.BLANK_KEY)
            {
                return false;
            }
		}

		return true;
	}

    /// <summary>
    /// The most recently started puzzle comes first, and the list is mirrored in the
    /// comma-separated inflight_puzzles pref.
    /// </summary>
    public static List<string> inProgressPuzzleIds = new List<string>();

	/// <summary>
	/// The puzzle's board type, difficulty, mode, legend and package are written only the first
	/// time it joins the inflight list. The board, timestamp, elapsed seconds, hint count and
	/// rollback flag are rewritten on every call. The board is stored as concatenated cell values,
	/// so [4,8,0] becomes "480".
	/// </summary>
	public static void SaveProgress()
	{
		if (!inProgressPuzzleIds.Contains(current.PuzzleId))
		{
			inProgressPuzzleIds.Insert(0, current.PuzzleId);
			PlayerSafePrefs.SetString(PrefKey.inflight_puzzles, string.Join(",", inProgressPuzzleIds.ToArray()));
			PlayerSafePrefs.SetCustomInt("progress_boardtype_" + current.PuzzleId, (int) current.BoardType);
			PlayerSafePrefs.SetCustomInt("progress_difficulty_" + current.PuzzleId, (int) current.Difficulty);
			PlayerSafePrefs.SetCustomInt("progress_gamemode_" + current.PuzzleId, (int) current.GameMode);
            PlayerSafePrefs.SetCustomString("progress_legend_" + current.PuzzleId, EncodeLegendInfo());
			
			// since the inflight_puzzles thing is global as well, save the package too
			PlayerSafePrefs.SetCustomString("progress_packageid_" + current.PuzzleId, SelectedPackage.Id);			
		}
		
		progressSb.Remove(0, progressSb.Length);
        for (int i = 0; i < current.CurrentBoard.Length; i++)
        {
            progressSb.Append(current.CurrentBoard[i].ToString());
        }
		PlayerSafePrefs.SetCustomString("progress_" + current.PuzzleId, progressSb.ToString());
		// DateTime.ToBinary keeps the local time kind, so the saved value can be restored with
		// DateTime.FromBinary.
		PlayerSafePrefs.SetCustomString("progress_dt_" + current.PuzzleId, System.DateTime.Now.ToBinary().ToString());
		PlayerSafePrefs.SetCustomInt("progress_elapsed_" + current.PuzzleId, (int) current.ElapsedTime.TotalSeconds);
		PlayerSafePrefs.SetCustomInt("progress_hintsremaining_" + current.PuzzleId, Settings.HintRemainingThisLevel);
		PlayerSafePrefs.SetCustomInt("progress_haverolledback_" + current.PuzzleId, Settings.HaveRolledBackThisLevel ? 1 : 0);
		SaveGame.SaveIfDirty();
	}

    /// <summary>
    /// Packs the current legend as two comma lists joined by '|': loose keys [2,5] and adjacent
    /// keys [7] give "2,5|7". DecodeLegendInfo reverses this.
    /// </summary>
    public static string EncodeLegendInfo()
    {
        List<string> lvals = new List<string>();
        foreach (int i in Current.LooseBlockKeys)
        {
            lvals.Add(i.ToString());
        }
        List<string> avals = new List<string>();
        foreach (int i in Current.AdjacentBlockKeys)
        {
            avals.Add(i.ToString());
        }

        return string.Join("|",
            new string[] { string.Join(",", lvals.ToArray()), string.Join(",", avals.ToArray()) });
    }

    /// <summary>
    /// Expects exactly the EncodeLegendInfo layout; a string without '|' throws at strs[1].
    /// </summary>
    public static void DecodeLegendInfo(string s, out int[] looseKeys, out int[] adjacentKeys)
    {
        string[] strs = s.Split(new char[] { '|' });
        looseKeys = Util.StringListToIntArray(new List<string>(strs[0].Split(new char[] { ',' })));
        adjacentKeys = Util.StringListToIntArray(new List<string>(strs[1].Split(new char[] { ',' })));
    }
	
	public static void DeleteSavedProgress()
	{
		DeleteSavedProgress(current.PuzzleId);
	}
	
	/// <summary>
	/// Removes the id from the inflight list and clears every per-puzzle progress key that
	/// SaveProgress writes; the completed_ best time is kept.
	/// </summary>
	public static void DeleteSavedProgress(string puzzleId)
	{
		inProgressPuzzleIds.Remove(puzzleId);
		PlayerSafePrefs.SetString(PrefKey.inflight_puzzles, string.Join(",", inProgressPuzzleIds.ToArray()));
		
		PlayerSafePrefs.DeleteCustomKey("progress_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_boardtype_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_difficulty_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_gamemode_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_dt_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_elapsed_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_packageid_" + puzzleId);
        PlayerSafePrefs.DeleteCustomKey("progress_legend_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_hintsremaining_" + puzzleId);
		PlayerSafePrefs.DeleteCustomKey("progress_haverolledback_" + puzzleId);
	}
	
	/// <summary>
	/// Baseline seconds per difficulty for a 6 x 6 board; CalcLeaderboardRank scales them by
	/// benchmarkBoardTypeMultiplier.
	/// </summary>
	static Dictionary<Difficulty, int> speedBenchmarks = new Dictionary<Difficulty, int>{
		{Difficulty.veryeasy, 60},
		{Difficulty.easy, 60},
		{Difficulty.moderate, 120},
		{Difficulty.hard, 240},
		{Difficulty.evil, 360}
	};
	
	static Dictionary<BoardType, float> benchmarkBoardTypeMultiplier = new Dictionary<BoardType, float> {
		{BoardType.square3x2, 1},
		{BoardType.square4x2, 2},
		{BoardType.square3x3, 3},
		{BoardType.square4x3, 4}
	};
	
	/// <summary>
	/// Adds whole minutes to the play total, so 90 seconds adds 1. A stored best of zero counts as
	/// no record, so the first completion is always saved, in whole seconds.
	/// </summary>
	public static void SaveCompletedPuzzleTime(System.TimeSpan time)
	{
		AwardsManager.MinutesPlayed += (int) time.TotalMinutes;
		
		// only saves best time
		System.TimeSpan prevBest = GetBestCompletedPuzzleTime(current.PuzzleId);
		if (prevBest == System.TimeSpan.Zero || time < prevBest)
		{
			PlayerSafePrefs.SetCustomInt("completed_" + current.PuzzleId, (int) time.TotalSeconds);
		}
	}
	
	public static string GetBoardTypeDisplayString(BoardType bt)
	{
        if (bt == BoardType.square3x3) return "9 x 9";
        else if (bt == BoardType.square4x3) return "12 x 12";
        else if (bt == BoardType.square4x2) return "8 x 8";
        else if (bt == BoardType.square3x2) return "6 x 6";

		throw new System.NotImplementedException();
	}
	
	public static string GetDifficultyDisplayString(Difficulty difficulty)
	{	
		if (difficulty == Difficulty.veryeasy) return "VERY EASY";
	    else if (difficulty == Difficulty.easy) return "EASY";
		else if (difficulty == Difficulty.moderate) return "MEDIUM";
		else if (difficulty == Difficulty.hard) return "HARD";
		else if (difficulty == Difficulty.evil) return "EVIL";
		
		throw new System.NotImplementedException();
	}
	
	/// <summary>
	/// Enum.Parse matches the member name exactly, such as "square3x3", and throws on an unknown
	/// name.
	/// </summary>
	public static BoardType GetBoardTypeFromString(string s)
	{
		return (BoardType) System.Enum.Parse(typeof(BoardType), s);
	}
	
	public static string GetGameModeDisplayString(GameMode gameMode)
	{
		if (gameMode == GameMode.standard) return "standard";
		
		throw new System.NotImplementedException();
	}
	
	/// <summary>
	/// Returns TimeSpan.Zero for a puzzle never completed, which SaveCompletedPuzzleTime treats as
	/// having no previous best.
	/// </summary>
	public static System.TimeSpan GetBestCompletedPuzzleTime(string puzzleId)
	{
		int seconds = PlayerSafePrefs.GetCustomInt("completed_" + puzzleId, 0);
		return System.TimeSpan.FromSeconds(seconds);
	}
	
	// support stuff
	private static void LoadBoardFromString(ref int[] dest, string s)
	{
		// dest is replaced through ref, so the caller's field receives the new array; every
		// character must be a single digit.
		dest = new int[s.Length];
		if (dest.Length != NumTiles)
		{
			throw new InvalidOperationException("bad board string?");
		}
		
		for (int i = 0; i < dest.Length; i++)
		{
			dest[i] = int.Parse(s[i].ToString());
		}
	}



    /// <summary>
    /// Scores every completed puzzle in every package as base points by difficulty plus a speed
    /// bonus of up to half again. For a hard 9 x 9 puzzle the benchmark is 3 x 240 = 720 s, and
    /// finishing in 180 s gives a ratio of 1 - 180/720 = 0.75. The bonus is RoundToInt(0.75 x 10 x
    /// 0.5) = RoundToInt(3.75) = 4, for 14 points. At or beyond the benchmark the ratio clamps to 0
    /// and only the base points count.
    /// </summary>
    public static int CalcLeaderboardRank()
	{
		
		
		int score = 0;
		foreach (Package package in PackageManager.Packages)
		{
			foreach (string puzzleId in package.PuzzleIds)
			{
				string savekey = "completed_" + puzzleId;
				
				if (PlayerSafePrefs.HasCustomKey(savekey))
				{
					int completionTimeInSeconds = PlayerSafePrefs.GetCustomInt(savekey);
					int basepoints = 0;
					float speedBonusRatio = 0;
					
					if (package.Difficulty == Difficulty.veryeasy) basepoints = 3;
					if (package.Difficulty == Difficulty.easy) basepoints = 3;
					if (package.Difficulty == Difficulty.moderate) basepoints = 5;
					if (package.Difficulty == Difficulty.hard) basepoints = 10;
					if (package.Difficulty == Difficulty.evil) basepoints = 20;
					
					// Dividing the int time by a float benchmark gives float division, so partial
					// ratios are kept.
					float benchmarkSeconds = benchmarkBoardTypeMultiplier[package.CarouselGroup.BoardType] * speedBenchmarks[package.Difficulty];
					speedBonusRatio = Mathf.Clamp01(1 - (completionTimeInSeconds / benchmarkSeconds));
					
					score += basepoints + Mathf.RoundToInt(speedBonusRatio * basepoints * 0.5f);
					
					Debug.Log(string.Format("{0} v. {1}, bonus {2}", completionTimeInSeconds, speedBenchmarks[package.Difficulty], speedBonusRatio));
				}
			}
		}
		
		Debug.Log("total score: " + score);
		return score;
	}
}
