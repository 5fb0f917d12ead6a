/*
 * Exercises the rules engine, tile taps and puzzle loading on the shared 6x6 board that Init and
 * Validate copy into the current puzzle. The tests write cells straight into that array, so
 * RulesManager's tallies follow along only when a step goes through Set or Init re-runs
 * InitRulesSet. Validation and hint results are read back from RulesManager's static error and
 * prompt fields after each call. The last test covers the whole cycle: load from an XML file,
 * save, resume and roll back.
 */
using UnityEngine;
using Xunit;

// RulesManager, tile and LevelManager on the 6x6 board: boxes 3 wide and 2 high, numbered row-major.
public class RulesTests : GameTest
{
	/// <summary>
	/// A live reference, not a copy: every write through Cells changes the current puzzle's board.
	/// </summary>
	int[] Cells { get { return LevelManager.Current.CurrentBoard; } }

	void Init(string cells)
	{
		// The spaces only group the 36 digits into rows for reading. InitRulesSet follows the
		// copy, so whatever it derives comes from these cells.
		Array.Copy(Board(cells.Replace(" ", "")), Cells, 36);
		RulesManager.InitRulesSet(BoardType.square3x2, GameMode.standard);
	}

	// What board.UpdateGridCore does: tallies first, while the cell still holds its old kind.
	void Set(int index, int kind)
	{
		RulesManager.UpdateTallies(index, kind, true);
		Cells[index] = kind;
	}

	string Validate(string cells)
	{
		// Unlike Init, this does not rebuild the rules set; only ValidateBoardAll's scan of the
		// cells decides the result. A failure is packed as group category, group index and
		// offending kind.
		Array.Copy(Board(cells.Replace(" ", "")), Cells, 36);
		return RulesManager.ValidateBoardAll() ? "ok" : RulesManager.ErrorCategory + " " + RulesManager.ErrorIndex + " " + RulesManager.ErrorTileKind;
	}

	[Fact]
	public void ValidationReportsTheFirstBrokenGroupWithItsKind()
	{
		Init(Solution);
		Assert.Equal("ok", Validate(Solution));
		// Each of the next boards breaks one rule in one group type, and the expected string names
		// that group.
		Assert.Equal("colCount 0 1", Validate("123133 133223 221333 333221 332312 312332"));
		Assert.Equal("rowCount 1 1", Validate("000000 100010 000000 000000 000000 000000"));
		Assert.Equal("boxCount 2 1", Validate("000000 000000 100000 010000 000000 000000"));
		// Box 3 (rows 2-3, columns 3-5) holds three 3s: two touch vertically and one stands apart.
		// Blanking one of the touching pair on the next line makes the board valid.
		Assert.Equal("boxAdjacency 3 3", Validate("000000 000000 000223 000313 000000 000000"));
		Assert.Equal("ok", Validate("000000 000000 000223 000310 000000 000000"));
		// Two loose kinds: the second may stand alone in a full box.
		LevelManager.Current.LooseBlockKeys = new[] { 1, 1 };
		LevelManager.Current.AdjacentBlockKeys = new[] { 2, 2 };
		Init("134000 234000 000000 000000 000000 000000");
		Assert.Equal("ok", Validate("134000 234000 000000 000000 000000 000000"));
	}

	[Fact]
	public void LinksJoinEachLinkedTileToOneSameKindNeighbourInItsBox()
	{
		Init(Solution);
		// One link entry per cell after the full refresh.
		RulesManager.RefreshLinksAll();
		Assert.Equal(36, RulesManager.links.Count);
		// Tile 31 is row 5, column 1, inside box 4 (cells 24-26 and 30-32). The expected string
		// lists only those six keys, so the per-box refresh leaves links holding that box alone. A
		// TargetIndex below zero is shown as "-".
		RulesManager.RefreshLinksForBoxByTileIndex(31);
		Assert.Equal("24>25e 25>- 26>32s 30>24n 31>- 32>-", string.Join(" ", RulesManager.links.OrderBy(l => l.Key)
			.Select(l => l.Key + ">" + (l.Value.TargetIndex < 0 ? "-" : l.Value.TargetIndex + l.Value.Dir.ToString()))));
	}

	[Fact]
	public void HintsPromptAColumnThenARowWithOneBlankAndPickTheEmptiestCellByTallies()
	{
		Init(Solution);
		var prompts = new List<string>();
		// Blank 7 leaves column 1 with one gap, and the column prompt wins. Adding 13 gives column
		// 1 two gaps, so row 1 is prompted. Blanking 7, 8, 13 and 14 leaves every touched row and
		// column with two gaps, so no prompt is found and the index is -1.
		foreach (int[] blanks in new[] { new[] { 7 }, new[] { 7, 13 }, new[] { 7, 8, 13, 14 } })
		{
			Array.Copy(Board(Solution), Cells, 36);
			foreach (int i in blanks)
				Cells[i] = 0;
			prompts.Add(RulesManager.FindHintPromptCandidate() ? RulesManager.HintPromptCategory + " " + RulesManager.HintPromptIndex : "none " + RulesManager.HintPromptIndex);
		}
		Assert.Equal(new[] { "colCount 1", "rowCount 1", "none -1" }, prompts);

		// Cells 0 and 35 are blank, and each later change goes through Set so the tallies stay in
		// step.
		Init("023133 133223 221333 333221 332312 312330");
		var picks = new List<int> { RulesManager.GetNextHintCell() };
		// Blanking 33 makes it the pick. Restoring it brings the pick back to 0, and changing
		// filled cell 1 does not move it. Once no blank remains, the result is -1.
		Set(33, 0);
		picks.Add(RulesManager.GetNextHintCell());
		Set(33, 3);
		picks.Add(RulesManager.GetNextHintCell());
		Set(1, 3);
		picks.Add(RulesManager.GetNextHintCell());
		Set(0, 2);
		Set(35, 2);
		picks.Add(RulesManager.GetNextHintCell());
		Assert.Equal(new[] { 0, 33, 0, 0, -1 }, picks);
	}

	[Fact]
	public void TapsCycleDownFromTheKindCountAndLeaveGivenAndReadOnlyTilesAlone()
	{
		Init(Solution);
		// Builds a minimal scene. A camera carries a tiled background under CenterAnchor, and
		// playPanel holds a lock icon and board/tile, whose tile gets a collider, a button and an
		// overlay sprite.
		GameObject cam = new GameObject("camera");
		cam.AddComponent<Camera>();
		cam.AddComponent<tk2dCamera>();
		Child(Child(cam.transform, "CenterAnchor"), "_background").gameObject.AddComponent<tk2dTiledSprite>();
		Transform panel = new GameObject("playPanel").transform;
		Child(panel, "lockIcon").gameObject.AddComponent<tk2dSprite>();
		GameObject go = Child(Child(panel, "board"), "tile").gameObject;
		go.AddComponent<BoxCollider>();
		go.AddComponent<tk2dButton>();
		tk2dSprite overlay = Child(go.transform, "overlay").gameObject.AddComponent<tk2dSprite>();
		tile t = go.AddComponent<tile>();
		t.index = 7;
		var seen = new List<string>();
		// The overlay's sprite name is read when the callback fires, so each entry also shows the
		// sprite was already switched.
		t.TileSetCallback = (i, k) => seen.Add(i + ":" + k + ":" + overlay.CurrentSprite.name);
		// From an empty tile each press steps the kind down by one and wraps from 0 to the top
		// kind: 3, 2, 1, 0. After MaxTileType drops to 2, the wrap goes to 2. The read-only and
		// given presses add no entry and leave TileKind at 2.
		for (int n = 0; n < 4; n++)
			t.TilePressHandler();
		t.MaxTileType = 2;
		t.TilePressHandler();
		t.ReadOnly = true;
		t.TilePressHandler();
		t.ReadOnly = false;
		t.IsGivenCell = true;
		t.TilePressHandler();
		Assert.Equal(new[] { "7:3:square", "7:2:triangle", "7:1:circle", "7:0:empty", "7:2:triangle" }, seen);
		Assert.Equal(2, t.TileKind);
	}

	static Transform Child(Transform parent, string name)
	{
		// Returns the child so calls can nest to build a path such as playPanel/board/tile.
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}

	[Fact]
	public void PuzzlesLoadAndResumeWithALastKnownGoodBoardOfOnlyCorrectCells()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", dir);
		Directory.CreateDirectory(Path.Combine(dir, "data"));
		// The d list names the cells blanked from the solution at start, so the loaded board is
		// the solution with cells 0, 7 and 35 empty.
		File.WriteAllText(Path.Combine(dir, "data", "rt6.xml"), "<ps><p id=\"rt6-1\" lb=\"1\" ab=\"2,3\"><s>" + Solution + "</s><d>0,7,35</d></p></ps>");
		LevelManager.SelectedPackage = new Package { Id = "rt6" };
		LevelManager.CurrentSequence = new List<string> { "rt6-1" };
		LevelManager.IndexInCurrentSequence = 0;
		LevelManager.LoadNewPuzzle();
		int[] start = Board(Solution);
		start[0] = start[7] = start[35] = 0;
		Assert.Equal(start, Cells);
		Assert.Equal(start, LevelManager.Current.LastKnownGoodBoard);
		Assert.True(LevelManager.IsBoardMistakeFree());

		// Cell 0 gets a wrong kind and cell 7 its right one, so exactly one error is counted. That
		// error also keeps SaveAsLkgIfAllCorrect from replacing the last known good board.
		Cells[0] = 1;
		Cells[7] = 3;
		Assert.False(LevelManager.IsBoardMistakeFree());
		Assert.Equal(1, LevelManager.GetCountOfErrors());
		LevelManager.SaveAsLkgIfAllCorrect();
		Assert.Equal(start, LevelManager.Current.LastKnownGoodBoard);
		LevelManager.SaveProgress();

		int[] saved = (int[])Cells.Clone();
		// Resuming restores the saved cells, but the last known good board keeps only the correct
		// ones, so wrong cell 0 is cleared to 0 there.
		LevelManager.LoadNewPuzzle(true);
		Assert.Equal(saved, Cells);
		saved[0] = 0;
		Assert.Equal(saved, LevelManager.Current.LastKnownGoodBoard);
		LevelManager.RollbackPuzzleToLkg();
		Assert.Equal(0, LevelManager.GetCountOfErrors());
		// After rollback, cells 0 and 35 are still blank. Filling both with 2 completes the
		// solution.
		Assert.False(LevelManager.IsPuzzleSolved());
		Cells[0] = Cells[35] = 2;
		Assert.True(LevelManager.IsPuzzleSolved());
	}
}
