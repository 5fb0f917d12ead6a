/*
 * Shows one row per in-progress puzzle. Each row is filled from saved keys named with a progress
 * prefix plus the puzzle id: save time, board type, difficulty, board string and legend. The rows
 * are stacked on the scroll panel's sliding child. Tapping a row rebuilds the LevelManager
 * selection from the puzzle's package, loads the puzzle, restores its elapsed time and opens the
 * play panel. Clearing the list deletes every saved entry and returns to the start panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class resumeGameChoicePanel : MonoBehaviourEx
{
	ScrollPanel scrollPanel;
	Transform slidingPanel;

	// Use this for initialization
	void Start ()
	{
		scrollPanel = transform.FindChild("ScrollPanel").GetComponent<ScrollPanel>();
		slidingPanel = scrollPanel.transform.FindChild("slidingPanel");
	}

	void OnBeforeShow()
	{
		headerScript.inst.SetTitle("RESUME");
		LoadList();
		scrollPanel.ReturnToTop();
	}

	void LoadList()
	{
		// The first row sits 300 below the top, and each following row is 500 lower.
		float yPos = -300f;
		float offset = -500f;

		Util.DestroyChildren(slidingPanel);

		foreach (string id in LevelManager.inProgressPuzzleIds)
		{
			GameObject go = Instantiate(Resources.Load("resumeGameLBItem")) as GameObject;
			string savedDateTime = PlayerSafePrefs.GetCustomString("progress_dt_" + id);

			// The stored string is a DateTime's binary form. A value that is not a whole number
			// makes Int64.Parse throw.
			DateTime savedDate = DateTime.FromBinary(Int64.Parse(savedDateTime));
			Util.UpdateText(go.transform.FindChild("day"), GetDateLabel(savedDate), ThemeManager.GetColors(ThemeItem.MenuHeaderText));
			// "g" is the current culture's short date and time pattern.
			Util.UpdateText(go.transform.FindChild("datetime"), savedDate.ToString("g"), ThemeManager.GetColors(ThemeItem.MenuHeaderText));
			go.transform.FindChild("background").GetComponent<tk2dSprite>().color = ThemeManager.GetColors(ThemeItem.MenuButton);
			go.transform.FindChild("legendBg").GetComponent<tk2dSprite>().color = ThemeManager.GetColors(ThemeItem.MenuLegendBackground);

			BoardType boardType = (BoardType)PlayerSafePrefs.GetCustomInt("progress_boardtype_" + id);
			Util.UpdateText(go.transform.FindChild("title"), LevelManager.GetBoardTypeDisplayString(boardType), ThemeManager.GetColors(ThemeItem.MenuButtonText));

			Difficulty difficulty = (Difficulty)PlayerSafePrefs.GetCustomInt("progress_difficulty_" + id);
			Util.UpdateText(go.transform.FindChild("difficulty"), LevelManager.GetDifficultyDisplayString(difficulty));

			Util.UpdateText(go.transform.FindChild("percentage"), GetPercentageComplete(PlayerSafePrefs.GetCustomString("progress_" + id)));

			string savedLegend = PlayerSafePrefs.GetCustomString("progress_legend_" + id);
			// A legend is drawn only when one was saved; otherwise the row's legend stays as the
			// item was made.
			if (!string.IsNullOrEmpty(savedLegend))
			{
				int[] looseKeys;
				int[] adjacentKeys;
				LevelManager.DecodeLegendInfo(PlayerSafePrefs.GetCustomString("progress_legend_" + id), out looseKeys, out adjacentKeys);
				go.transform.FindChild("legend").GetComponent<legend>().Populate(looseKeys, adjacentKeys, -1);
				go.transform.FindChild("legend").localScale = Vector3.one * 0.7f;
			}

			go.transform.parent = slidingPanel;
			go.transform.localPosition = new Vector3(0f, yPos, 0f);
			go.GetComponent<tk2dButton>().ButtonPressedEvent += resumeGameChoicePanel_ButtonPressedEvent;
			go.GetComponent<listBoxItem>().Id = id;
			yPos += offset;
		}

		// With three rows, yPos goes -300, -800, -1300 and ends at -1800, so the scroll length
		// passed here is 1800.
		scrollPanel.Initialize(-500f, -yPos);
	}

	string GetDateLabel(DateTime date)
	{
		// The checks run in order: the same calendar day, then anything from yesterday's midnight
		// on, then within 30 days of today's midnight.
		if (date.Date == DateTime.Now.Date)
		{
			return "TODAY";
		}
		else if (date >= DateTime.Now.Date - TimeSpan.FromDays(1))
		{
			return "YESTERDAY";
		}
		else if (date >= DateTime.Now.Date - TimeSpan.FromDays(30))
		{
			return "PAST MONTH";
		}
		else
		{
			return "OLDER";
		}
	}

	void resumeGameChoicePanel_ButtonPressedEvent (tk2dButton source)
	{
		// Taps are ignored while the list is still moving, so a drag that ends on a row does not
		// open it.
		if (scrollPanel.IsMoving())
		{
			return;
		}

		Metrics.CustomEvent("resume", "resume game chosen");

		ExecuteAfter(0.1f, () =>
		{
			string selectedPuzzleId = source.GetComponent<listBoxItem>().Id;
			Package thePackage = PackageManager.FindPackageByInProgressPuzzleId(selectedPuzzleId); 
			LevelManager.SelectedPackage = thePackage;
			LevelManager.SelectedCarouselGroup = PackageManager.FindCarouselGroupByPackage(thePackage);
			LevelManager.SelectedBoardType = thePackage.CarouselGroup.BoardType;
			LevelManager.SelectedDifficulty = thePackage.Difficulty;
			LevelManager.SelectedGameMode = GameMode.standard;

			thePackage.LoadPuzzleIdsForPackage();
			LevelManager.CurrentSequence = thePackage.PuzzleIds;
			// This is the puzzle's position in the pack's sequence, so the sequence continues from
			// here.
			LevelManager.IndexInCurrentSequence = LevelManager.CurrentSequence.IndexOf(selectedPuzzleId);

			LevelManager.LoadNewPuzzle(true);
			// The saved seconds are applied only after LoadNewPuzzle has made the puzzle current.
			LevelManager.Current.ElapsedTime = TimeSpan.FromSeconds(PlayerSafePrefs.GetCustomInt("progress_elapsed_" + selectedPuzzleId));
			board.inst.LoadPuzzleHandler();
			panelScript.Panels["playPanel"].Show();
		});
	}

	string GetPercentageComplete(string board)
	{
		// Every character other than '0' counts as set: "1020" has 2 of 4, which gives 50. Results
		// are padded to two digits, so 5 shows as "05%".
		float total = board.Length;
		float set = 0f;

		for (int i = 0; i < total; i++)
		{
			if (board[i] != '0')
			{
				set++;
			}
		}

		int perc = Mathf.FloorToInt((set / total) * 100f);
		print(perc);
		return string.Format("{0:00}%", perc);
	}

	void ClearListHandler()
	{
		confirmationPanel.header = "CLEAR LIST";
		confirmationPanel.yesCallback = ClearList;
		panelScript.Panels["confirmationPanel"].Show(false);
	}

	public void ClearList()
	{
		Metrics.CustomEvent("resume", "delete chosen");

		// The loop runs over a copy, so the deletions can change the shared list without
		// disturbing it.
		List<string> idList = new List<string>(LevelManager.inProgressPuzzleIds);
		foreach (string id in idList)
		{
			LevelManager.DeleteSavedProgress(id);
		}

		// close this panel completely
		panelScript.Panels["startPanel"].Show(false);
	}
}
