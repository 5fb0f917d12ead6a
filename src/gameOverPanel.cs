/*
 * Shows the solved-puzzle screen. OnBeforeShow colors and fills a stats block, sets the header,
 * takes over the back button, picks a tip and asks for a rating. The button handlers load the next
 * puzzle in the current sequence, reset the board, or return to the start, package or puzzle
 * choice panels. OnDismiss releases the back button again.
 */
using UnityEngine;
using System;

public class gameOverPanel : MonoBehaviourEx {

	tk2dTextMesh statsLabel, statsData, message;

	private static string[] messages = {
		"WANT TO TRY A HARDER PUZZLE? HEAD BACK TO THE MAIN MENU",
		"YOU CAN DRAG SHAPES TO EMPTY TILES INSTEAD OF TAPPING. GIVE IT A TRY!",
		"YOU CAN LEARN ABOUT NEW STRATEGIES FROM THE INFO MENU",
		"WE'D LOVE TO HEAR YOUR SUGGESTIONS! SEND US YOUR FEEDBACK!",
		"DID YOU KNOW YOU CAN PRESS/HOLD ANY BOX TO ZOOM IN ON IT?",
		"DID YOU KNOW YOU CAN GET A BOOK OF FLOWDOKU PUZZLES?",
		"DID YOU KNOW YOU CAN VIEW YOUR STATS FROM THE INFO MENU?",
		"DID YOU KNOW YOU CAN CHOOSE DIFFERENT VISUAL THEMES?",
		"LIKE US ON FACEBOOK.COM/FLOWDOKU",
		"WANT TO MAKE IT HARD? TURN OFF ERROR DISPLAY FROM SETTINGS",
		"DID YOU KNOW YOU CAN EARN GEMS BY COMPLETING ACHIEVEMENTS?",
		"LIKE FLOWDOKU? PLEASE SUPPORT OUR SPONSORS"
	};

	// Use this for initialization
	void Awake () {
		message = transform.FindChild("message").GetComponent<tk2dTextMesh>();
		statsData = transform.FindChild("stats/statsData").GetComponent<tk2dTextMesh>();
		statsLabel = transform.FindChild("stats/statsLabel").GetComponent<tk2dTextMesh>();
	}
		
	void OnBeforeShow(){
		Util.UpdateTextColor(statsLabel, ThemeManager.GetColors(ThemeItem.MenuText));
		Util.UpdateTextColor(statsData, ThemeManager.GetColors(ThemeItem.MenuText));
		SetStatsText();

		headerScript.inst.SetTitle("SOLVED!");

		// globals.BackHandler calls this instead of GoBack until OnDismiss sets it back to null.
		globals.BackButtonAction = BackToPuzzleChoice;

		UpdateMessage();
		globals.inst.PromptForRating();
	}

	void OnDismiss() {
		globals.BackButtonAction = null;
	}

	void UpdateMessage() {
		
		//Give hard messages only when true. Give intro message if someone played the easy one.
		
		var messageIndex = UnityEngine.Random.Range(0, messages.Length);
		// Range with ints excludes its upper bound, so the index runs from 0 to 11. On square3x2
		// boards, easy always shows tip 0, and other difficulties show it when Rand.Bool is true,
		// otherwise keeping the random pick.
		if (LevelManager.SelectedBoardType == BoardType.square3x2) { //this messes with msg index for new books players
			if (LevelManager.SelectedDifficulty == Difficulty.easy) { //first puzzle
				messageIndex = 0;
			}
			else if (Rand.Bool) {
				messageIndex = 0;
			}
		}
		
		var label = message;
		string toShow = messages[messageIndex];
		Util.UpdateText(label, toShow);		
	}

	void SetStatsText(){
		
		var sb = new System.Text.StringBuilder();
		// The index is zero-based, so IndexInCurrentSequence 2 in a sequence of 10 prints "#3 of
		// 10".
		sb.AppendFormat("#{0} of {1}\n", LevelManager.IndexInCurrentSequence +1, LevelManager.CurrentSequence.Count);
		sb.AppendFormat("{0}\n",LevelManager.GetDifficultyDisplayString(LevelManager.Current.Difficulty));
		// The remaining lines are the elapsed time for this puzzle and the best completed time for
		// the same puzzle id; statsLabel is only recolored, never rewritten.
		sb.AppendFormat("{0}\n", LevelManager.Current.ElapsedTime.TimeStringFromTimeSpan("-"));
		sb.AppendFormat("{0}\n", LevelManager.GetBestCompletedPuzzleTime(LevelManager.Current.PuzzleId).TimeStringFromTimeSpan("-"));
			
		Util.UpdateText(statsData, sb.ToString());
				
	}
	
	public void NextPuzzleHandler() {

		// With 10 puzzles, indexes 0 to 8 advance and load the next one. At index 9 the package's
		// completed count decides between the start panel and puzzle choice.
		if (LevelManager.IndexInCurrentSequence < LevelManager.CurrentSequence.Count - 1) { // are there more in current seq?
			LevelManager.IndexInCurrentSequence++;	
			// LevelManager moves to the new puzzle before the board is told to load it and play is
			// shown.
			LevelManager.LoadNewPuzzle(false);
			board.inst.LoadPuzzleHandler();
			GoToPlay();
		}
		else if (LevelManager.SelectedPackage.CompletedCount == LevelManager.SelectedPackage.PuzzleCount) { // Are we done with all puzzles in the package
			MainMenuHandler();
		}
		else {
			BackToPuzzleChoice();
		}
					
	}

	public void ResetPuzzleHandler(){
		board.inst.ResetPuzzleHandler();
		GoToPlay();
	}

	void GoToPlay() {
		panelScript.Panels["playPanel"].Show(false, false);
		panelScript.currentPanel.ClearStack();
	}

	public void MainMenuHandler(){ 
		panelScript.Panels["startPanel"].Show(false, false);
	}
	
	public void BackToPackageChoice(){
		panelScript.Panels["packageChoicePanel"].Show(false, false);		
		// Both choice handlers clear the target panel's stack after showing it.
		panelScript.Panels["packageChoicePanel"].ClearStack();
	}

	public void BackToPuzzleChoice(){
		panelScript.Panels["puzzleChoicePanel"].Show(false, false);		
		panelScript.Panels["puzzleChoicePanel"].ClearStack();
	}
}
