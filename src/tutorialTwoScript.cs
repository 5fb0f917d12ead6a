/*
 * Second tutorial page: builds a 6x6 demo board with fixed rules and runs a chain of coroutine
 * steps. Each step lays a 36-digit board, highlights a row, column or box, and waits until the
 * player taps chosen cells to chosen kinds. Taps arrive in TileSetCallback, which mirrors them
 * into currBoard and RulesManager.currBoard, and WaitForTile polls currBoard each frame. Links
 * appear only once showLinks turns on for the second rule. Each finished step ticks one of five
 * progress dots, and DoneHandler starts the first package's puzzles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriroNexLib;
using Extensions;

public class tutorialTwoScript : MonoBehaviour
{
    #region Member Variables
    List<tile> tiles;

	/// <summary>
	/// Local copy of the 36 cell kinds, kept in step with RulesManager.currBoard by SetTile,
	/// SetTiles and TileSetCallback.
	/// </summary>
	int[] currBoard;
	Transform message;
	Transform textLegend;
	Vector3 textLegendPosition;
	int progress;
	List<tk2dSprite> progressSprites;
	float duration = 1f;
	bool showLinks;

	Transform doneButton;
	Transform dots;
	Transform boardContainer;
	Vector3 boardContainerStartPos;
	List<bloomScript> blooms;
	/// <summary>
	/// Next bloom to use; it wraps so the two blooms alternate.
	/// </summary>
	int bloomIndex = 0;

	Vector3 messageHomePos;
	Vector3 messageOffScreenPos;
	GameObject helperRect;
	tk2dTextMesh helperText;
	#endregion
	
	void Start()
	{
		this.tiles = new List<tile>();
		this.currBoard = new int[36];
		this.message = transform.FindChild("message");
		messageHomePos = message.localPosition;
		messageOffScreenPos = messageHomePos + new Vector3(1500, 0, 0);
		this.textLegend = transform.FindChild("textLegend");
		textLegendPosition = textLegend.localPosition;
		this.progressSprites = new List<tk2dSprite>();
		this.dots = transform.FindChild("dots");
		// Five dots, matching the five coStepCompleted calls in coDoSteps.
		for(int i = 0; i < 5; i++)
		{
			progressSprites.Add(transform.FindChild("dots/dot" + i).GetComponent<tk2dSprite>());
		}
		this.doneButton = transform.FindChild("DoneButton");
		this.boardContainer = transform.FindChild("boardContainer");
		boardContainerStartPos = boardContainer.localPosition;
		this.blooms = new List<bloomScript>();
		for(int i = 1; i <= 2; i++)
		{
			var b = transform.FindChild("bloom" + i).GetComponent<bloomScript>();
			blooms.Add(b);
			AnimUtil.SetAlpha(b.transform, 0);
		}
	}

	void OnBeforeShow()
	{
		// Rebuilds the tiles and lays the full board string while the board sits at zero alpha, so
		// coStep1 can fade it in.
		SetupBoard();
		SetTiles("223133133223221333333221332312312332");
		AnimUtil.SetAlpha(boardContainer.FindChild("board"), 0);
		message.UpdateText(string.Empty);
		foreach(var sprite in progressSprites)
		{
			sprite.SetSprite("dot");
		}

		// progress indexes progressSprites, so it must restart at 0 or IncrementProgress would run
		// past the fifth dot.
		progress = 0;
		textLegend.gameObject.SetActive(true);
		doneButton.FindChild("text").UpdateText("PLAY");
		doneButton.gameObject.SetActive(false);
		dots.gameObject.SetActive(true);

		StartCoroutine(coDoSteps());

		boardContainer.localPosition = boardContainerStartPos;
		showLinks = false;
		RefreshLinks();
    }

	void OnDismiss()
	{
		// Removes the tile objects; SetupBoard rebuilds them the next time the page is shown.
		boardContainer.FindChild("board").DestroyChildren();
	}

    /// <summary>
    /// Steps run strictly in order because each yields on the one before it. The pause after a
    /// completed step varies: 0.6 s, 1.5 s, or the default 1 s.
    /// </summary>
    IEnumerator coDoSteps()
	{
		showLinks = false;
		yield return StartCoroutine(coStep1());
		yield return StartCoroutine(coStep2());
		yield return StartCoroutine(coStepCompleted());
		yield return StartCoroutine(coStep3());
		yield return StartCoroutine(coStepCompleted());
		yield return StartCoroutine(coStep4());
		yield return StartCoroutine(coStepCompleted(0.6f));

		// Links are shown from here on, for the second rule about adjacent shapes in a box.
		showLinks = true;
		yield return StartCoroutine(coStep4_5());
		yield return StartCoroutine(coStep5());
		yield return StartCoroutine(coStepCompleted());
		yield return StartCoroutine(coStep6());
		yield return StartCoroutine(coStepCompleted(1.5f));
		yield return StartCoroutine(coStep7());
	}

	IEnumerator coStep1()
	{
		message.UpdateText("RULE 1:\nEACH ROW, COLUMN AND BOX MUST\nINCLUDE THESE SHAPES:");
		StartCoroutine(AnimUtil.coFade(message, 0, 1, duration));
		yield return StartCoroutine(AnimUtil.coFade(boardContainer.FindChild("board"), 0, 1, duration));
		yield return new WaitForSeconds(2);
	}

	IEnumerator coStep2()
	{
		// Each rule step highlights one region, lays a partial board of given cells, then opens
		// one cell as a writeable blank and waits for the target kind.
		DisplayValidationRect(ErrorCategory.rowCount, 0, true);
		SetTiles("223133000000000000000000000000000000");
		var i = 5;
		// SetTile's default flash turns on the question mark and a bloom for the opened cell.
		SetTile(i, RulesManager.BLANK_KEY, false);
		yield return StartCoroutine(WaitForTile(i, RulesManager.SQUARE_KEY));
	}
	
	IEnumerator coStep3()
	{
		DisplayValidationRect(ErrorCategory.colCount, 0, true);
		SetTiles("200000100000200000300000300000300000");
		var i = 6;
		SetTile(i, RulesManager.BLANK_KEY, false);
		yield return StartCoroutine(WaitForTile(i, RulesManager.CIRCLE_KEY));
	}

	IEnumerator coStep4()
	{
		DisplayValidationRect(ErrorCategory.boxCount, 1, false);
		SetTiles("000133000223000000000000000000000000");
		var i = 10;
		SetTile(i, RulesManager.BLANK_KEY, false);
		yield return StartCoroutine(WaitForTile(i, RulesManager.TRIANGLE_KEY));
	}

	IEnumerator coStep4_5()
	{
		ToggleValidationRect(false);
		SetTiles("000000000000000000000000000000000000");
		textLegend.gameObject.SetActive(false);
		// Slides the message 1500 units right over 0.3 s, swaps its text while it is off screen,
		// then slides it back.
		message.gameObject.MoveToLocal(messageOffScreenPos, 0.3f, 0);
		yield return new WaitForSeconds(0.3f);
		message.UpdateText("RULE 2:\nIN EACH BOX, MATCHING\nSHAPES MUST BE NEXT\nTO EACH OTHER.");
		message.gameObject.MoveToLocal(messageHomePos, 0.4f, 0);
		yield return new WaitForSeconds(0.5f);
	}
	
	IEnumerator coStep5()
	{
		DisplayValidationRect(ErrorCategory.boxCount, 4, true);
		SetTiles("000000000000000000000000332000312000");
		SetTile(25, RulesManager.BLANK_KEY, false);
		SetTile(26, RulesManager.BLANK_KEY, false);
		// Both pairs must match in the same check before the step ends.
		yield return StartCoroutine(WaitForTile(25, RulesManager.SQUARE_KEY, 26, RulesManager.TRIANGLE_KEY));
	}

	IEnumerator coStep6()
	{
		DisplayValidationRect(ErrorCategory.boxCount, 3, false);
		SetTiles("000000000000000133000223000000000000");
		SetTile(21, RulesManager.BLANK_KEY, false);
		SetTile(17, RulesManager.BLANK_KEY, false);
		yield return StartCoroutine(WaitForTile(21, RulesManager.TRIANGLE_KEY, 17, RulesManager.SQUARE_KEY));
		ToggleValidationRect(false);
	}

	IEnumerator coStep7()
	{
		yield return StartCoroutine(AnimUtil.coFade(boardContainer.FindChild("board"), 1, 0, 0.3f));
		// makeGiven is false here, so the cells become neither given nor read-only.
		SetTiles("223133133223221333333221332312312332", false);
		boardContainer.localPosition = boardContainerStartPos + new Vector3(0, 100, 0);
		yield return StartCoroutine(AnimUtil.coFade(boardContainer.FindChild("board"), 0, 1, 0.3f));
		message.UpdateText("EVERY PUZZLE HAS ONE SOLUTION.\nYOU NEVER NEED TO GUESS.");
		doneButton.gameObject.SetActive(true);
		dots.gameObject.SetActive(false);
		yield return 0;
	}

	IEnumerator coStepCompleted(float duration = 1f)
	{
		IncrementProgress();
		yield return new WaitForSeconds(duration);
	}

    /// <summary>
    /// vals holds index/kind pairs, so its length must be even; for example (25, SQUARE_KEY, 26,
    /// TRIANGLE_KEY) checks currBoard[25] and currBoard[26]. Each matching cell is locked at once
    /// so it can't be tapped away. The flashing restarts one second in and repeats every three
    /// seconds until all pairs match.
    /// </summary>
    IEnumerator WaitForTile(params int[] vals)
	{
		CancelInvoke("FlashEmptyWriteableTiles");
		InvokeRepeating("FlashEmptyWriteableTiles", 1, 3);
		while(true)
		{
			bool allFound = true;
			for(int i = 0; i < vals.Length; i += 2)
			{
				var index = vals[i];
				var tilekind = vals[i + 1];

				var tileMatches = currBoard[index] == tilekind;
				if(tileMatches && !tiles[index].ReadOnly)
				{
					tiles[index].ReadOnly = true;
				}
				allFound &= tileMatches;
			}

			if(allFound)
			{
				CancelInvoke("FlashEmptyWriteableTiles");
				yield break;
			}

            yield return null;
		}
    }
	#region Helper Methods

	/// <summary>
	/// Each character must be a single digit and becomes the kind of a given cell. A non-digit
	/// makes int.Parse throw, and a string longer than 36 overruns currBoard. Links refresh once
	/// after the loop instead of once per cell.
	/// </summary>
	void SetTiles(string list, bool makeGiven = true)
	{
		for(int i = 0; i < list.Length; i++)
		{
			int tileKind = int.Parse(list[i].ToString());
			SetTile(i, tileKind, makeGiven, false, false);
			RulesManager.currBoard[i] = tileKind;
		}
		RefreshLinks();
	}

	/// <summary>
	/// Sets ReadOnly and UseQuestionMarkForBlank before TileKind, because the TileKind setter picks
	/// the sprite name from them.
	/// </summary>
	private void SetTile(int i, int tileKind, bool isGiven, bool flash = true, bool refreshLinks = true)
	{
		currBoard[i] = tileKind;
		RulesManager.currBoard[i] = tileKind;
		if(refreshLinks)
		{
			RefreshLinks();
		}

		if(flash)
		{
			tiles[i].UseQuestionMarkForBlank = true;

			var bloom = blooms[bloomIndex++];
			if(bloomIndex == blooms.Count){bloomIndex = 0;}
			bloom.DoBloom(tiles[i].transform.position, ThemeManager.ColorForShape(tileKind), 0.6f);
		}
		else
		{
			tiles[i].UseQuestionMarkForBlank = false;
		}
		tiles[i].IsGivenCell = isGiven;
		tiles[i].ReadOnly = isGiven;
		tiles[i].TileKind = tileKind;

		tiles[i].TapResetWaitTime = 2;
	}

	/// <summary>
	/// Installs a fresh puzzle with one loose key, two adjacent keys and an all-blank 36-cell
	/// board. RulesManager is initialised for square3x2 before the tiles are built. Every tile
	/// starts read-only until a step opens it.
	/// </summary>
	void SetupBoard()
	{
		boardContainer.FindChild("board").DestroyChildren();
		LevelManager.Current = new Puzzle();
		LevelManager.Current.LooseBlockKeys = new int[]{RulesManager.CIRCLE_KEY};
		LevelManager.Current.AdjacentBlockKeys = new int[]{RulesManager.TRIANGLE_KEY, RulesManager.SQUARE_KEY};
		
		LevelManager.Current.CurrentBoard = new int[6*6];
		for(int i = 0; i < 36; i++)
		{
			LevelManager.Current.CurrentBoard[i] = RulesManager.BLANK_KEY;
		}
		RulesManager.InitRulesSet(BoardType.square3x2, GameMode.standard);
		
		BoardUtil.SetupBoardObjects(boardContainer.FindChild("board"), tiles, TileSetCallback, 1000);
		foreach(var t in tiles){t.ReadOnly = true;}
		var legend = boardContainer.FindChild("legend/legend").GetComponent<legend>();
		legend.Populate(LevelManager.Current.LooseBlockKeys, LevelManager.Current.AdjacentBlockKeys, 0);
		textLegend.GetComponent<legend>().Populate(LevelManager.Current.LooseBlockKeys, LevelManager.Current.AdjacentBlockKeys, 0);
		textLegend.localPosition = textLegendPosition + new Vector3(15, 0, 0);
	}

	void RefreshLinks()
	{
		if(showLinks)
		{
			// Recomputes the links, then turns each tile's link on toward li.Dir when it has a
			// target (TargetIndex is not -1).
			RulesManager.RefreshLinksAll();

			foreach(var i in RulesManager.links.Keys)
			{
				var t = tiles[i];
				var li = RulesManager.links[i];
				t.ToggleLink((li.TargetIndex != -1), li.Dir);
			}
		}
		else
		{
			// With links off, every tile hides its link; ToggleLink ignores the direction when
			// turning off.
			foreach(var t in tiles)
			{
				t.ToggleLink(false, dir.n);
			}
		}
	}
	#endregion

	/// <summary>
	/// Receives taps from every board tile through BoardUtil.SetupBoardObjects. It updates both
	/// boards so WaitForTile and RulesManager see the new kind.
	/// </summary>
	public void TileSetCallback(int index, int tileKind)
	{
		AudioManager.inst.PlayAudio("tileSetClip");

		currBoard[index] = tileKind;
		RulesManager.currBoard[index] = tileKind;

		var bloom = blooms[bloomIndex++];
		if(bloomIndex == blooms.Count){bloomIndex = 0;}
		bloom.DoBloom(tiles[index].transform.position, ThemeManager.ColorForShape(tileKind), 0.5f);

		RefreshLinks();
	}
	
	void IncrementProgress()
	{
		progressSprites[progress].SetSprite("green_checkmark");
		progressSprites[progress].gameObject.ScaleBy(Vector3.one * 1.1f, 0.15f, 0, iTween.EaseType.linear, iTween.LoopType.pingPong);

		progress += 1;
	}

	void FlashEmptyWriteableTiles()
	{
		// must have this day-dreaming guard
		if(!gameObject.activeSelf)
		{
			return;
		}

		// Unlike the first tutorial page, this blooms every writeable blank cell in blue, not just
		// the first.
		for(int i = 0; i < currBoard.Length; i++)
		{
			if(!tiles[i].ReadOnly && tiles[i].TileKind == RulesManager.BLANK_KEY)
			{
				var bloom = blooms[bloomIndex++];
				if(bloomIndex == blooms.Count){bloomIndex = 0;}
				bloom.DoBloom(tiles[i].transform.position, ThemeManager.GetColors(ThemeItem.flowDokuBlue), 0.6f);
			}
		}
	}

	void ToggleValidationRect(bool turnOn)
	{
		// Created once on first use from Resources, with a text label as its child; later calls
		// only show or hide it.
		if(helperRect == null)
		{
			helperRect = Instantiate(Resources.Load("validationRect")) as GameObject;
			helperRect.transform.parent = boardContainer.FindChild("board");
			helperRect.GetComponent<validationRect>().SetColor(ThemeManager.GetColors(ThemeItem.TutorialRect));
			helperRect.GetComponent<tk2dSlicedSprite>().MakePixelPerfect();

			// create a text object as well
			GameObject textGo = Instantiate(Resources.Load("text")) as GameObject;
			helperText = textGo.GetComponent<tk2dTextMesh>();
			textGo.transform.parent = helperRect.transform;
			textGo.transform.localPosition = Vector3.zero;
			helperText.UpdateTextColor(ThemeManager.GetColors(ThemeItem.TutorialRect));
		}
		helperRect.SetActive(turnOn);
	}

	void DisplayValidationRect(ErrorCategory cat, int index, bool isOnLeft)
	{
		ToggleValidationRect(true);
		helperRect.SetActive(true);
		helperRect.GetComponent<validationRect>().Configure(cat, index);

		string text = "box";
		if(cat == ErrorCategory.rowCount)
		{
			text = "row";
		}
		else if(cat == ErrorCategory.colCount)
		{
			text = "column";
		}
		helperText.UpdateText(text.ToUpperInvariant());
		// The label is rotated to read along the rect's side and placed half the rect width plus
		// 50 out. A 300-wide rect puts it at x = 200, or -200 on the left.
		helperText.transform.localEulerAngles = new Vector3(0, 0, (isOnLeft)? 90 : -90);
		var pos = Vector3.zero;
		pos.x = helperRect.GetComponent<tk2dSlicedSprite>().dimensions.x * 0.5f + 50;
		if(isOnLeft)
		{
			pos.x *= -1;
		}
		helperText.transform.localPosition = pos;
	}

	/// <summary>
	/// Points the level manager at the first package and loads its puzzle ids before using them as
	/// the sequence, starting at index 0. It then clears the panel stack before showing playPanel.
	/// </summary>
	void DoneHandler()
	{
		Metrics.CustomEvent("tutorial", "completed", 0);
		var firstPack = PackageManager.Packages[0];
		LevelManager.SelectedPackage = firstPack;
		LevelManager.SelectedBoardType = firstPack.CarouselGroup.BoardType;
		LevelManager.SelectedDifficulty = firstPack.Difficulty;
		LevelManager.SelectedGameMode = GameMode.standard;

		firstPack.LoadPuzzleIdsForPackage();
		
		LevelManager.CurrentSequence = firstPack.PuzzleIds;
		LevelManager.IndexInCurrentSequence = 0;
		LevelManager.LoadNewPuzzle(false);
		board.inst.LoadPuzzleHandler();
		panelScript.currentPanel.ClearStack();
		panelScript.Panels["playPanel"].Show(false);
	}
}
