/*
 * Runs the puzzle board during play. It loads the current puzzle from LevelManager into tile
 * objects and turns mouse or touch input into taps, long presses and drags that set tile kinds.
 * Player edits go through UpdateGrid, which records undo history; undo and rollback call
 * UpdateGridCore directly. UpdateGridCore writes the board, updates the rule tallies and links,
 * and either validates at once or flags Update to validate after an idle delay. A repeating
 * half-second timer advances the elapsed time. Solving the puzzle locks the tiles, records the
 * time and awards, and opens a follow-up panel. LoadPuzzleHandler sets isPlaying, so input and the
 * timer stay idle until it has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class board : MonoBehaviourEx {
	/// <summary>
	/// Puzzle id that switches on the guided hint prompts and, once solved, leads to the third
	/// tutorial panel instead of the usual end panels.
	/// </summary>
	const string firstPuzzleId = "17002";

	/// <summary>
	/// Tile components in the same row-major order as the board arrays, filled by
	/// BoardUtil.SetupBoardObjects when a puzzle loads.
	/// </summary>
	List<tile> tiles;
	
	// timer stuff
	tk2dTextMesh minutesLabel1;
	tk2dTextMesh secondsLabel1;
	/// <summary>
	/// The labels ending in 0 show the tens digit and those ending in 1 show the units digit, as
	/// UpdateTimer fills them.
	/// </summary>
	tk2dTextMesh minutesLabel0;
	tk2dTextMesh secondsLabel0;
	
	tk2dTextMesh difficultyLabel;
	tk2dTextMesh puzzleLabel;

	tk2dTextMesh legendMessage;

	/// <summary>
	/// Each entry holds a tile index with its kind before and after a change; quick repeat edits of
	/// one tile are merged into one entry by UpdateGrid.
	/// </summary>
	Stack<UndoUnit> undoStack;
	
	bool showHints = true;
	bool isPlaying;
	bool isPainting;
	float elapsedTime;
	
	/// <summary>
	/// Update validates and saves progress once ValidationDelay seconds have passed since the last
	/// change, and validation clears this flag so that happens once per burst of edits.
	/// </summary>
	bool checkCountsNextIdle;
	
	/// <summary>
	/// Set to the last tile changed by UpdateGridCore, or -1 after undo, rollback or a clear, so
	/// the next edit is never merged into an older undo entry.
	/// </summary>
	int lastIndexPutOnUndoStack;
	/// <summary>
	/// Time.time of the last board change; it drives the 0.8 second undo merge window, the
	/// validation delay and the idle checks for hints and the drag tip.
	/// </summary>
	double lastStackPushTime;
	
	Transform headerSolved;

	GameObject errorLabel;
	
	tk2dTextMesh hintText;
	tk2dSprite hintArrow;

	List<bloomScript> blooms;
	/// <summary>
	/// Round-robin position in blooms, so up to three overlapping placements each get their own
	/// bloom.
	/// </summary>
	int bloomIndex;
	/// <summary>
	/// Kept so the drag tip in Update is not shown again within 90 seconds of any legend message.
	/// </summary>
	double timeLastMessageWasShown;

	/// <summary>
	/// True while the last validation found an error; Update keeps the hint prompt hidden during
	/// that time.
	/// </summary>
	bool errorsCurrentlyIndicated;

	public static board inst;

	public struct UndoUnit {
		public int index;
		public int oldValue;
		public int newValue;
	}

	/// <summary>
	/// Set when a puzzle loads while this object is inactive, so Start can run the validation that
	/// was put off.
	/// </summary>
	bool validateWhenStarted;
	/// <summary>
	/// Error count from the last failed validation, or 0 after a clean one; above 4 it brings up
	/// the undo advice and blocks the drag tip.
	/// </summary>
	int currentErrorCount;
	
	GameObject validationRect;

	void Start() {
		inst = this;
		
		minutesLabel1 = GameObject.Find("timer/minutes1").GetComponent<tk2dTextMesh>();
		secondsLabel1 = GameObject.Find("timer/seconds1").GetComponent<tk2dTextMesh>();
		minutesLabel0 = GameObject.Find("timer/minutes0").GetComponent<tk2dTextMesh>();
		secondsLabel0 = GameObject.Find("timer/seconds0").GetComponent<tk2dTextMesh>();
		difficultyLabel = GameObject.Find("header/difficulty").GetComponent<tk2dTextMesh>();
		puzzleLabel = GameObject.Find("header/puzzleNumber").GetComponent<tk2dTextMesh>();
		hintText = GameObject.Find("hintText").GetComponent<tk2dTextMesh>();
		hintArrow = GameObject.Find("hintArrow").GetComponent<tk2dSprite>();
		// With showHints false, UpdateHint only deactivates the prompt text and arrow.
		UpdateHint(showHints: false);

		errorLabel = GameObject.Find("header/error");
		errorLabel.gameObject.SetActive(false);
		
		headerSolved = transform.parent.FindChild("headerSolved");
		
		undoStack = new Stack<UndoUnit>();
		
		tiles = new List<tile>();
		
		// Each tick adds exactly 0.5 seconds in UpdateTimer, so elapsed time moves in half-second
		// steps and only counts while playing on the play panel.
		InvokeRepeating("UpdateTimer", 0f, 0.5f);

		blooms = new List<bloomScript>();
		// The bloom objects are named bloom1 to bloom3 under the parent and start fully
		// transparent.
		for (int i = 1; i <= 3; i++) {
			bloomScript script = transform.parent.FindChild("bloom" + i).GetComponent<bloomScript>();
			blooms.Add(script);
			AnimUtil.SetAlpha(script.transform, 0f);
		}

		if (validateWhenStarted) {
			print("used validateWhenStarted");
			validateWhenStarted = false;
			ValidateBoardForErrors ();
		}
	}

	void Update() {

		if (isPlaying) {
			HandleInput();
			
			// The board is also saved right after each deferred validation.
			if (checkCountsNextIdle && (Time.time - lastStackPushTime > Settings.GetVal<float>("ValidationDelay"))) { // time helps get animation started first
				ValidateBoardForErrors();
				LevelManager.SaveProgress();
			}

			// The drag tip needs few errors, no learned drag, guided hints off, 90 seconds since
			// the last message and 20 idle seconds. ShowLegendMessage resets the message time, so
			// the tip repeats at most every 90 seconds.
			if (currentErrorCount <= 4 && !Settings.HasLearnedToDrag && !showHints && Time.time - timeLastMessageWasShown > 90 &&
			    Time.time - lastStackPushTime > 20)
			{
				ShowLegendMessage("You can drag shapes to empty tiles instead of tapping. Try it!", 15);
			}

			// After 5 idle seconds a hidden hint prompt is looked for once a frame until it shows,
			// and a shown one is hidden while an error is shown.
			if (showHints && (Time.time - lastStackPushTime) > 5 && (!hintText.gameObject.activeSelf || errorsCurrentlyIndicated)) {
				UpdateHint(showHints: !errorsCurrentlyIndicated);
			}
		}

		
        // Escape opens the pause panel whether or not a puzzle is being played.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            MenuHandler();
        }
	}
	
	/// <summary>
	/// Minutes include whole hours, and only the last two digits are shown. For example, 125.5
	/// seconds gives minStr "02" and secStr "05", so the labels show 0, 2, 0, 5. At 125 minutes,
	/// minStr is "125" and the display shows 25.
	/// </summary>
	void UpdateTimer() {
		
		if (isPlaying && panelScript.CurrentPanelName == "playPanel") { 
			elapsedTime += 0.5f;
			
			LevelManager.Current.ElapsedTime = TimeSpan.FromSeconds(elapsedTime);
			
			string minStr = string.Format("{0:00}", LevelManager.Current.ElapsedTime.Hours * 60 + LevelManager.Current.ElapsedTime.Minutes);
			string secStr = string.Format("{0:00}", LevelManager.Current.ElapsedTime.Seconds);
			
			Util.UpdateText(minutesLabel0, minStr[minStr.Length - 2].ToString());
			Util.UpdateText(minutesLabel1, minStr[minStr.Length - 1].ToString());
			Util.UpdateText(secondsLabel0, secStr[0].ToString());
			Util.UpdateText(secondsLabel1, secStr[1].ToString());
		}
	}
	
	/// <summary>
	/// Fills the legend with this puzzle's loose and adjacent block keys at 70% scale, and prepares
	/// the hidden, transparent message strip that ShowLegendMessage fades in; legendMessage is only
	/// assigned here.
	/// </summary>
	void SetupLegend() {
		legend script = transform.parent.FindChild("legend/legend").GetComponent<legend>();
		script.transform.localScale = Vector3.one * 0.7f;
		script.Populate(LevelManager.Current.LooseBlockKeys, LevelManager.Current.AdjacentBlockKeys, colorIndex: 0);

		legendMessage = transform.parent.FindChild("legend/legendMessage").GetComponent<tk2dTextMesh>();
		transform.parent.FindChild("legend/legendMessage/legendBackground").GetComponent<tk2dSprite>().color =
			ThemeManager.GetColors(ThemeItem.TileBackground);
		AnimUtil.SetAlpha(legendMessage.transform, 0f);
		legendMessage.gameObject.SetActive(false);

	}
	
    public void MenuHandler() {
		boxZoom.Hide();
        panelScript.Panels["pausePanel"].Show(playSound: false);
    }
	
	/// <summary>
	/// Reverts the top entry through UpdateGridCore, so no new undo entry is pushed. The index is
	/// then reset to -1 so the next edit is not merged into the entry below. The bloom uses the
	/// kind being removed, so none shows when that kind is not positive.
	/// </summary>
	public void UndoHandler() {
		boxZoom.Hide();
		if (undoStack.Count == 0) {
			return;
		}
		
		UndoUnit unit = undoStack.Pop();
		UpdateGridCore(unit.index, unit.oldValue);
		lastIndexPutOnUndoStack = -1;
		UpdateTileVisuals();
		
		AudioManager.inst.PlayAudio("tileSetClip");
		ShowTileSetEffect(unit.index, unit.newValue);
	}
	
	/// <summary>
	/// LevelManager resets the puzzle data first, then the full load rebuilds tiles, undo history
	/// and timer from it.
	/// </summary>
	public void ResetPuzzleHandler() {
		LevelManager.ResetPuzzle();
		LoadPuzzleHandler();
	}

	/// <summary>
	/// Pops and reverts undo entries until LevelManager reports no mistakes. If history runs out
	/// first, LevelManager restores its last-known-good board, the history is dropped and the loop
	/// ends without rechecking. Marking the rollback removes the 10% leaderboard bonus. Tile
	/// visuals are refreshed once at the end, because UpdateGridCore does not touch them.
	/// </summary>
	public void RollbackToLkg() {
		while (!LevelManager.IsBoardMistakeFree()) {
			if (undoStack.Count > 0) {
				UndoUnit unit = undoStack.Pop();
				UpdateGridCore(unit.index, unit.oldValue);
			} else {
				LevelManager.RollbackPuzzleToLkg();
				undoStack.Clear();
				break;
			}
		}
		Settings.HaveRolledBackThisLevel = true;
		lastStackPushTime = Time.time;
		lastIndexPutOnUndoStack = -1;
		checkCountsNextIdle = false;
		UpdateTileVisuals();
	}
	
	/// <summary>
	/// Starts or resumes the current puzzle. The rule set is initialised first because
	/// RulesManager.numTiles and the links are read later on. The rollback flag and hints remaining
	/// are restored from per-puzzle prefs, and hints default to NumHintsPerLevel.
	/// </summary>
	public void LoadPuzzleHandler() {
		Metrics.CustomEvent("puzzle play", "started");
		
		RulesManager.InitRulesSet(LevelManager.Current.BoardType, LevelManager.Current.GameMode);
		Settings.HaveRolledBackThisLevel = PlayerSafePrefs.GetCustomInt("progress_haverolledback_" + LevelManager.Current.PuzzleId) > 0;
		Settings.HintRemainingThisLevel = PlayerSafePrefs.GetCustomInt("progress_hintsremaining_" + LevelManager.Current.PuzzleId, Settings.GetVal<int>("NumHintsPerLevel"));
		
		int boardDim;
		// Board size in layout units per board type: larger on small screens, except 4x3, which is
		// 1500 either way. An unknown type throws.
		switch (LevelManager.Current.BoardType) {
			case BoardType.square3x2:
				boardDim = Settings.IsSmallScreen ? 1200 : 1000;
				break;
			case BoardType.square4x2:
				boardDim = Settings.IsSmallScreen ? 1300 : 1100;
				break;
			case BoardType.square3x3:
				boardDim = Settings.IsSmallScreen ? 1500 : 1200;
				break;
			case BoardType.square4x3:
				boardDim = Settings.IsSmallScreen ? 1500 : 1500;
				break;
			default:
				throw new InvalidOperationException("unrecognized boardtype: " + LevelManager.Current.BoardType);
		}


		showHints = LevelManager.Current.PuzzleId == firstPuzzleId;
		UpdateHint(showHints: false);
		timeLastMessageWasShown = Time.time;

		
		BoardUtil.SetupBoardObjects(transform, tiles, UpdateGrid, boardDim, showGlass: true);
		SetupLegend();
		
		Util.UpdateText(difficultyLabel, LevelManager.GetDifficultyDisplayString(LevelManager.Current.Difficulty), ThemeManager.GetColors(ThemeItem.BoardText));
		// Shows a 1-based position, so index 0 of a 12-puzzle sequence reads "#1 OF 12".
		string puzzleLabelString = string.Format("#{0} OF {1}", LevelManager.IndexInCurrentSequence+1, LevelManager.CurrentSequence.Count);
		Util.UpdateText(puzzleLabel, puzzleLabelString, ThemeManager.GetColors(ThemeItem.BoardText));
		
		headerSolved.gameObject.SetActive(false);
		
		// Tiles filled in the start board are read-only. Every tile's button and collider are
		// switched off, because touches are located by GetTouchedTileIndex instead.
		for (int i = 0; i < RulesManager.numTiles; i++) {
			tile script = tiles[i];
			bool isGiven = LevelManager.Current.StartBoard[i] != RulesManager.BLANK_KEY;
			tiles[i].IsGivenCell = isGiven;
			script.ReadOnly = isGiven;
			tiles[i].GetComponent<tk2dButton>().enabled = false;
			tiles[i].GetComponent<Collider>().enabled = false;
		}
		
		ClearUndoStack();
		UpdateTileVisuals();

		isPlaying = true;
		isPainting = false;
		// Resumes the timer from the saved elapsed time, and the direct UpdateTimer call shows it
		// at once.
		elapsedTime = (float)LevelManager.Current.ElapsedTime.TotalSeconds;
		
		UpdateTimer();

		// While the object is inactive, validation is handed to Start through validateWhenStarted.
		if (!gameObject.activeInHierarchy) {
			validateWhenStarted = true;
		} else {
			ValidateBoardForErrors ();
		}
		RefreshLinks(-1);
	}

	/// <summary>
	/// Validates at once, then yields one frame.
	/// </summary>
	public IEnumerator coValidateBoard() {
		ValidateBoardForErrors();
		yield return 0;
	}
	
	void ClearUndoStack() {
		undoStack.Clear();
		lastIndexPutOnUndoStack = -1;
	}
	
	/// <summary>
	/// Records undo and applies a player or hint change; it is also the tile-change callback handed
	/// to BoardUtil. An edit of the same tile within 0.8 seconds of the last change replaces only
	/// newValue. For example, tile 7 goes blank to 1 at t=10.0, then 1 to 2 at t=10.5, leaving one
	/// entry (7, blank, 2). oldValue is read before UpdateGridCore overwrites the board.
	/// </summary>
	public void UpdateGrid(int index, int kind) {

		if (index == lastIndexPutOnUndoStack && Time.time - lastStackPushTime < 0.8f) {
			UndoUnit u = undoStack.Pop();
			u.newValue = kind;
			undoStack.Push(u);
		} else {
			undoStack.Push(new UndoUnit() {
				index = index,
				oldValue = LevelManager.Current.CurrentBoard[index],
				newValue = kind
			});
		}

		if (!Settings.HasLearnedAboutZoom && boxZoom.IsZoomMode) {
			Settings.HasLearnedAboutZoom = true;
		}

		UpdateGridCore(index, kind);
		ShowTileSetEffect(index, kind);
		AudioManager.inst.PlayAudio("tileSetClip");

		// Any placement hides the guided prompt; Update brings it back after 5 idle seconds.
		if (showHints) {
			UpdateHint(showHints:false);
		}
	}


	/// <summary>
	/// Only positive kinds bloom. Blooms are used in the order 0, 1, 2, 0, and each is placed at
	/// the tile with z lowered by 1.
	/// </summary>
	void ShowTileSetEffect(int index, int kind, float duration = 0.4f) {
		if (kind > 0) {
			bloomScript script = blooms[bloomIndex++];
			if (bloomIndex == blooms.Count) {
				bloomIndex = 0;
			}

			Vector3 pos = tiles[index].transform.position;
			pos.z -= 1f;
			script.DoBloom(pos, ThemeManager.ColorForShape(kind), duration);
		}
	}

	/// <summary>
	/// Shared write path for edits, undo and rollback; it touches neither the undo stack nor tile
	/// visuals. Tallies are updated before the board array is written, so CurrentBoard still holds
	/// the old kind during that call.
	/// </summary>
	void UpdateGridCore(int index, int kind) {
		
		lastStackPushTime = Time.time;
		lastIndexPutOnUndoStack = index;
		
		RulesManager.UpdateTallies(index, kind, true);
		LevelManager.Current.CurrentBoard[index] = kind;
		
		// Clearing a tile validates at once, while placing a shape waits for the idle check in
		// Update; nothing is validated here while painting.
		if (!isPainting) {
			if (kind == RulesManager.BLANK_KEY) {
				ValidateBoardForErrors();
			} else {
				checkCountsNextIdle = true;
			}
		}
		
		AwardsManager.TilesSet++;
		
		LevelManager.SaveAsLkgIfAllCorrect();
		RefreshLinks(index);

		// Solve sequence. Validation runs before isPlaying is cleared, because
		// ValidateBoardForErrors does nothing once play stops.
		if (LevelManager.IsPuzzleSolved()) {
			ValidateBoardForErrors();
			UpdateHint(false);
			boxZoom.Hide();
			AudioManager.inst.PlayAudio("gameOverClip");
			SpinAll();
			
			Metrics.CustomEvent("puzzle play", "finished");
			
			isPlaying = false;
			// Read before SaveCompletedPuzzleTime, so it reflects only earlier solves.
			AwardsManager.WasPuzzleAlreadySolved = LevelManager.GetBestCompletedPuzzleTime(LevelManager.Current.PuzzleId) != TimeSpan.Zero;
			LevelManager.SaveCompletedPuzzleTime(TimeSpan.FromSeconds(elapsedTime));
			LevelManager.SelectedPackage.UpdateCompletedCount();
			LevelManager.DeleteSavedProgress();
			LevelManager.Current.ElapsedTime = TimeSpan.FromSeconds(elapsedTime);
			
			string eventLabel = string.Format("time_{0}_{1}_{2}", LevelManager.Current.PuzzleId, LevelManager.SelectedPackage.Difficulty, LevelManager.SelectedPackage.DisplayName);
			Metrics.CustomEvent("puzzle play", eventLabel, (int)elapsedTime);

			PlayerSafePrefs.SetInt(PrefKey.HasEverCompletedAGame, 1);
			headerSolved.gameObject.SetActive(true);

			for (int i = 0; i < tiles.Count; i++) {
				tiles[i].ReadOnly = true;
			}

			AwardsManager.CheckForAwards();

			globals.inst.ReportPuzzleTime();
			// Leaderboard scores are sent only with network access and a user who has logged in
			// before.
			if (Application.internetReachability != NetworkReachability.NotReachable && SocialManager.HasThisUserLoggedInBefore) {
				StartCoroutine(coReportLeaderboardScore());
			}
			
			// After the solved badge time, the first puzzle leads to the tutorial, new awards lead
			// to their details, and anything else goes to the game-over panel.
			ExecuteAfter(Settings.GetVal<float>("SolvedBadgeDisplayTime"), () => {
				if (LevelManager.Current.PuzzleId == firstPuzzleId) {
					panelScript.Panels["tutorialThreePanel"].Show(playSound: true);
				} else if (AwardsManager.CurrentAwards.Count > 0) {
					panelScript.Panels["awardsDetailPanel"].Show(playSound: true);
				} else {
					panelScript.Panels["gameOverPanel"].Show(playSound: false);
				}
			});
		}
	}

	/// <summary>
	/// Adds a 10% bonus unless the player rolled back, so a rank score of 200 becomes 220. The
	/// score goes to the "fd_overall" leaderboard after login is ensured, and only the success flag
	/// is printed.
	/// </summary>
	IEnumerator coReportLeaderboardScore() {
		int leaderboardScore = LevelManager.CalcLeaderboardRank();
		if (!Settings.HaveRolledBackThisLevel) {
			// 10% bonus for not rolling back this level
			leaderboardScore = leaderboardScore + Mathf.RoundToInt(leaderboardScore * 0.1f);
		}

		SocialManager.EnsureLoggedInThenCallAction(() => {
			Social.ReportScore(leaderboardScore, "fd_overall", success => {
				MonoBehaviourEx.print("leaderboard submit successful? " + success);
			});
		});

		yield return 0;
	}

	/// <summary>
	/// Every tile's victory move starts together 0.3 seconds after solving.
	/// </summary>
	void SpinAll() {
		ExecuteAfter(0.3f, () => {
			for (int i = 0; i < tiles.Count; i++) {
				tiles[i].DoVictoryMove();
			}
		});
	}

	/// <summary>
	/// -1 refreshes links for every box, and any other index refreshes only the box holding that
	/// tile. Every entry in RulesManager.links is then applied to its tile, and a TargetIndex of -1
	/// turns that tile's link off.
	/// </summary>
	public void RefreshLinks(int index = -1) {

		if (index == -1) {
			RulesManager.RefreshLinksAll();
		} else {
			RulesManager.RefreshLinksForBoxByTileIndex(index);
		}

		
		foreach (int key in RulesManager.links.Keys) {
			tile t = tiles[key];
			LinkInfo linkInfo = RulesManager.links[key];
			bool isOn = linkInfo.TargetIndex != -1;
			t.ToggleLink(isOn, linkInfo.Dir);
		}
	}

	/// <summary>
	/// Clears the pending idle check. When the validation display is off, errors show only as
	/// "errors on board", and only once every tile is set.
	/// </summary>
	public void ValidateBoardForErrors() {
		if (isPlaying) {
			checkCountsNextIdle = false;
			if (!RulesManager.ValidateBoardAll()) {
				errorsCurrentlyIndicated = true;
				ToggleValidationRect(turnOn:true);
				DisplayValidationRect(RulesManager.ErrorCategory, RulesManager.ErrorIndex);
				UpdateErrorText();
				currentErrorCount = LevelManager.GetCountOfErrors();
				if (currentErrorCount > 4) {
					ShowLegendMessage("use the undo button or pause to reset", 5);
				}
			} else {
				currentErrorCount = 0;
				errorsCurrentlyIndicated = false;
                ToggleValidationRect(turnOn:false);
				errorLabel.SetActive(false);
			}

			if (errorsCurrentlyIndicated && !Settings.ValidationDisplayEnabled) {
				if (LevelManager.AreAllTilesSet()) {
					Util.UpdateText(errorLabel.transform, "errors on board");
					errorLabel.SetActive(true);
				} else {
					errorLabel.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Creates the rectangle from Resources once, parented to the board and themed, and does
	/// nothing when the validation display is off.
	/// </summary>
	void ToggleValidationRect(bool turnOn) {
        if ( Settings.ValidationDisplayEnabled ) {
            if (validationRect == null) {
                validationRect = Instantiate(Resources.Load("validationRect")) as GameObject;
                validationRect.transform.parent = transform;
                validationRect.GetComponent<validationRect>().SetColor(ThemeManager.GetColors(ThemeItem.ValidationRect));
            }
            validationRect.SetActive(turnOn);
        }
	}
    
    /// <summary>
    /// Needs ToggleValidationRect to have created the rectangle first. It then places the rectangle
    /// for the error category and index and shows the error label.
    /// </summary>
    void DisplayValidationRect(ErrorCategory cat, int index) {
        if ( Settings.ValidationDisplayEnabled) {
            validationRect.SetActive(true);
            errorLabel.SetActive(true);
            
            validationRect.GetComponent<validationRect>().Configure(cat, index);
        }
    }

	/// <summary>
	/// Count errors add an S to the shape's display name, so a shape named X gives "ROW HAS TOO
	/// MANY XS". An unknown category throws.
	/// </summary>
	void UpdateErrorText() {
		string str;
		
		string shapeName = tile.GetShapeDisplayName(RulesManager.ErrorTileKind);
		
		switch(RulesManager.ErrorCategory) {
			case ErrorCategory.colCount:
				str = string.Format("COLUMN HAS TOO MANY {0}S", shapeName);
				break;
			case ErrorCategory.rowCount: 
				str = string.Format("ROW HAS TOO MANY {0}S", shapeName);
				break;
			case ErrorCategory.boxCount: 
				str = string.Format("BOX HAS TOO MANY {0}S", shapeName);
				break;
			case ErrorCategory.boxAdjacency: 
				str = "box group is invalid";

				break;
			default:
				throw new InvalidOperationException("unrecognized ErrorCategory");
		}
		
		Util.UpdateText(errorLabel.transform, str);
	}

	/// <summary>
	/// Copies every board value onto its tile; the write paths in UpdateGridCore leave visuals to
	/// this or to callers.
	/// </summary>
	void UpdateTileVisuals() {
		for (int i = 0; i < RulesManager.numTiles; i++) {
			tiles[i].TileKind = LevelManager.Current.CurrentBoard[i];
		}
	}

	/// <summary>
	/// Takes the cell from RulesManager.GetNextHintCell and the kind from the solved board. The
	/// tile shows the kind at once, but the board changes only when UpdateGrid runs after 0.5
	/// seconds, or with no delay. The second, one-second bloom makes the hint stand out.
	/// </summary>
	public void ShowOneHint(bool delay = true) {
		int index = RulesManager.GetNextHintCell();
		int kindFromHint = LevelManager.Current.SolvedBoard[index];
		tile targetTile = tiles[index];
		print("Hint is {0} at {1}", kindFromHint, targetTile.index);

		targetTile.TileKind = kindFromHint;

		ExecuteAfter(delay ? 0.5f : 0f, () => {
			UpdateGrid(index, kindFromHint); // this shows the bloom effect
			ShowTileSetEffect(index, kindFromHint, duration: 1f);
		});
	}

	/// <summary>
	/// Turns a screen point into a tile index in board-local space, with the board centred on its
	/// origin and rows counted down from the top. With 3 rows of height 100, topEdge is 150: y=120
	/// gives row 0 and y=-20 gives row 1. Negative distances map to -1 because the int cast
	/// truncates toward zero, which would otherwise put points just outside into row 0 or column 0.
	/// </summary>
	int GetTouchedTileIndex(Vector2 pos, bool useZoomCamera) {

		tk2dCamera cam = useZoomCamera ? boxZoom.zoomCamera : tk2dCamera.inst;

		Vector3 screenPos = transform.InverseTransformPoint(cam.camera.ScreenToWorldPoint(pos));
		
		float topEdge = BoardUtil.cellHeight * RulesManager.numRows / 2;
		float d = (screenPos.y - topEdge) * -1f;
		int rowIndex = d < 0 ? -1 : (int)(d / BoardUtil.cellHeight);
		
		float leftEdge = (BoardUtil.cellWidth * RulesManager.numCols) / 2 * -1;
		float d2 = screenPos.x - leftEdge;
		int colIndex = d2 < 0 ? -1 : (int)(d2 / BoardUtil.cellHeight);
		
		if (colIndex >= 0 && colIndex < RulesManager.numCols && rowIndex >= 0 && rowIndex < RulesManager.numRows) {
			return rowIndex * RulesManager.numCols + colIndex;
		}

		return -1;
	}
	
	Vector3 touchDownPos;
	double touchStartTime;

	/// <summary>
	/// Holding within 20 px for over 0.4 seconds fires OnLongTap every frame while held. A release
	/// within 30 px and under 0.2 seconds is a tap, and a release between the two is neither. Drag
	/// callbacks run on every press, hold and release regardless.
	/// </summary>
	void HandleInput() {
		
		if (Input.GetMouseButtonDown(0)) {
			OnDraggingStart();
			touchDownPos = Input.mousePosition;
			touchStartTime = Time.time;
		}

		if (Input.GetMouseButton(0)) {
			OnDragging();
			
			float moveThreshold = 20f; //px
			float distMoved = (Input.mousePosition - touchDownPos).magnitude;
			if (distMoved < moveThreshold) {
				double tapThreshold = 0.4f;
				double touchDuration = Time.time - touchStartTime;
				if (touchDuration > tapThreshold) {
					OnLongTap();
				}
			}
		}

		if (Input.GetMouseButtonUp(0)) {
			OnDraggingEnd();

			float moveThreshold = 30f; //px
			float distMoved = (Input.mousePosition - touchDownPos).magnitude;
			if (distMoved < moveThreshold) {
				double tapThreshold = 0.2f;
				double touchDuration = Time.time - touchStartTime;
				if (touchDuration < tapThreshold) {
					OnTap();
				}
			}

		}
	}

	/// <summary>
	/// Hit-tests with the main camera and opens zoom on the touched tile's box. Setting the drag
	/// kind to blank stops painting, since OnDragging paints only positive kinds.
	/// </summary>
	void OnLongTap() {
		
		Vector2 point = Input.mousePosition;
		int index = GetTouchedTileIndex(point, false);
		if (index != -1) {
			boxZoom.Show (RulesManager.GetBoxIndexFromTileIndex (index));
			draggingTileKind = RulesManager.BLANK_KEY;
		}
	}

	/// <summary>
	/// Outside zoom, a tap presses the tile, or opens zoom with Left Shift held. In zoom, a tap
	/// inside the box presses the tile, and one outside hides the zoom, or with Shift switches to
	/// the tapped tile's box.
	/// </summary>
	void OnTap() {
		Vector2 point = Input.mousePosition;
		if (!isPlaying) {
			return;
		}

		int index = GetTouchedTileIndex(point, boxZoom.IsZoomMode);
		
		if (index == -1) {
			if (boxZoom.IsZoomMode) {
				boxZoom.Hide();
			}
		} else {
			if (boxZoom.IsZoomMode) {
				// our box is visible. we do the same thing above or below box index
				if (boxZoom.IsTileIndexInCurrentZoom(index)) {
					tiles[index].TilePressHandler();
					checkCountsNextIdle = true;
				} else {
					if (Input.GetKey(KeyCode.LeftShift)) {
						boxZoom.Show (RulesManager.GetBoxIndexFromTileIndex (index));
					} else {
						boxZoom.Hide();
					}
				}
			} else {
				// not in zoom mode: click one tile, or call open up zoom mode
				if (Input.GetKey(KeyCode.LeftShift)) {
					boxZoom.Show (RulesManager.GetBoxIndexFromTileIndex(index));
				} else {
					tiles[index].TilePressHandler();
					checkCountsNextIdle = true;
				}
			}
		}
	}

	int dragStartIndex;
	int draggingTileKind;
	double lastDragStartTime;
	
	/// <summary>
	/// Records the kind under the press as the drag kind, or -1 when the press is off the board or
	/// outside the zoomed box.
	/// </summary>
	void OnDraggingStart() {
		Vector2 point = Input.mousePosition;

		if (!isPlaying) {
			return;
		}
		dragStartIndex = GetTouchedTileIndex(point, useZoomCamera: boxZoom.IsZoomMode);
		if (dragStartIndex != -1 && !(boxZoom.IsZoomMode && !boxZoom.IsTileIndexInCurrentZoom(dragStartIndex))) {
			// if in box zoom mode, and this is not in the box, just bail
			draggingTileKind = tiles[dragStartIndex].TileKind;
			lastDragStartTime = Time.time;
		} else {
			draggingTileKind = -1;
		}
	}

	/// <summary>
	/// Counts correct drag placements while the drag tip is active; the sixth one marks dragging as
	/// learned.
	/// </summary>
	int successfulDragCount;
	
	/// <summary>
	/// A drag that starts on a positive kind copies that kind onto each blank tile it crosses,
	/// except the start tile and tiles outside the zoomed box. A drag starting at -1 takes the
	/// first non-blank kind it crosses. The tile visual is set before UpdateGrid because that path
	/// does not update visuals.
	/// </summary>
	void OnDragging() {
		Vector2 point = Input.mousePosition;

		if (!isPlaying) {
			return;
		}

		int index = GetTouchedTileIndex(point, useZoomCamera: boxZoom.IsZoomMode);

		if (index != -1) {
			int kind = tiles[index].TileKind;
			
			if (draggingTileKind > 0 && index != dragStartIndex) {
				if (kind == RulesManager.BLANK_KEY) {
					if (boxZoom.IsZoomMode && !boxZoom.IsTileIndexInCurrentZoom(index)) {
						// they managed to drag out of the zoom range? ok done
						return;
					}
					
					tiles[index].TileKind = draggingTileKind;
					UpdateGrid(index, draggingTileKind);
					
					if (!Settings.HasLearnedToDrag) {
						
						bool moveIsCorrect = LevelManager.IsMoveCorrect(index, draggingTileKind);
						if (moveIsCorrect) {
							successfulDragCount++;
						}
						
						if (successfulDragCount > 5) {
							Settings.HasLearnedToDrag = true;
							Metrics.CustomEvent("puzzle play", "learned drag");
						}
					}
				}
			} else {
				// we need to adopt the kind of the thing we first dragged over. in this case, maybe the user first dragged over a shape
				if (draggingTileKind == -1 && kind != RulesManager.BLANK_KEY) {
					draggingTileKind = kind;
				}
			}
		}
	}
	
	/// <summary>
	/// Every release schedules the idle validation.
	/// </summary>
	void OnDraggingEnd() {
		checkCountsNextIdle = true;
	}

	/// <summary>
	/// Fades the message in over 0.3 seconds and out again after the given duration. The object
	/// stays active, and the message time is recorded for the drag-tip spacing.
	/// </summary>
	void ShowLegendMessage(string s, float duration = 15) {
		legendMessage.gameObject.SetActive(true);
		timeLastMessageWasShown = Time.time;
		Util.UpdateText(legendMessage, s);
		StartCoroutine(AnimUtil.coFade(legendMessage.transform, 0f, 1f, 0.3f));
		ExecuteAfter(duration, () => {
			StartCoroutine(AnimUtil.coFade(legendMessage.transform, 1f, 0f, 0.3f));
		});

	}


	/// <summary>
	/// The parameter hides the showHints field. The prompt appears only while the object is active
	/// and RulesManager finds a candidate, and it names a column or a row. Otherwise the text and
	/// arrow are hidden.
	/// </summary>
	void UpdateHint(bool showHints) {
		if (gameObject.activeInHierarchy && showHints && RulesManager.FindHintPromptCandidate()) {
			hintText.gameObject.SetActive(true);
			string dim = RulesManager.HintPromptCategory == ErrorCategory.colCount ? "column" : "row";
			Util.UpdateText(hintText, string.Format("This {0} has 1 open space, what is it?", dim), ThemeManager.GetColors(ThemeItem.TutorialRect));

			hintArrow.gameObject.SetActive(true);
			hintArrow.color = ThemeManager.GetColors(ThemeItem.TutorialRect);
			
			PositionArrow();
			StartCoroutine(AnimUtil.coFade(hintText.transform, 0f, 1f, 0.3f));
			StartCoroutine(AnimUtil.coFade(hintArrow.transform, 0f, 1f, 0.3f));
		} else {
			if (hintText.gameObject.activeSelf) {
				hintText.gameObject.SetActive(false);
				hintArrow.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Starts from the board's top-left corner. For a column prompt the arrow goes under that
	/// column's centre, 50 units below the board. Example: 4 columns of width 100 give x = -200 +
	/// 200 + 50 = 50 for column 2. For a row prompt the arrow goes 50 units right of the board,
	/// rotated 90 degrees.
	/// </summary>
	void PositionArrow() {

		float x = (BoardUtil.cellWidth * RulesManager.numCols) / -2;
		float y = (BoardUtil.cellHeight * RulesManager.numRows)/2;
		
		if (RulesManager.HintPromptCategory == ErrorCategory.colCount) {
			x += BoardUtil.cellWidth * RulesManager.HintPromptIndex;
			x += BoardUtil.cellWidth * 0.5f;
			y *= -1;
			y -= 50f;
			hintArrow.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		} else {
			y -= BoardUtil.cellHeight * RulesManager.HintPromptIndex;
			y -= BoardUtil.cellHeight * 0.5f;
			x *= -1;
			x += 50;
			hintArrow.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
		}
		hintArrow.transform.position = transform.position + new Vector3(x, y, -0.1f);
	}
	
	bool isAutoPlaying;
	/// <summary>
	/// The flag keeps a single auto-play coroutine running.
	/// </summary>
	void AutoPlay() {
		if (!isAutoPlaying) {
			isAutoPlaying = true;
			StartCoroutine(coAutoPlay());
		}
	}

	/// <summary>
	/// Every 0.6 seconds, places one hint while any blank cell remains, then clears the flag.
	/// </summary>
	IEnumerator coAutoPlay() {
		while (true) {
			yield return new WaitForSeconds(0.6f);
			bool keepGoing = false;
			for (int i = 0; i < LevelManager.Current.CurrentBoard.Length; i++) {
				if (LevelManager.Current.CurrentBoard[i] == RulesManager.BLANK_KEY) {
					keepGoing = true;
					ShowOneHint(delay: false);
					break;
				}
			}
			if (!keepGoing) {
				break;
			}
		}

		isAutoPlaying = false;
	}
}
