/*
 * Play menu panel. On each show it reveals the back button, titles the header and writes the
 * number of puzzles in progress under the resume button. Its two handlers, sent by the menu
 * buttons, open the resume list or the puzzle type list.
 */
using UnityEngine;
using System;

public class resumeOrNewMenuPanel : MonoBehaviour
{
	private tk2dTextMesh inflightGameDetails;

	// Use this for initialization
	void Awake()
	{
		inflightGameDetails = transform.FindChild("menuItems/1-resume/details").GetComponent<tk2dTextMesh>();
	}

	void OnBeforeShow()
	{
		backButton.inst.Show();
		headerScript.inst.SetTitle("PLAY");
		// The "S" is added unless the count is exactly one: 0 PUZZLES, 1 PUZZLE, 2 PUZZLES.
		string gamesInProgress = string.Format("{0} PUZZLE{1} IN PROGRESS", LevelManager.inProgressPuzzleIds.Count, (LevelManager.inProgressPuzzleIds.Count == 1 ? string.Empty : "S"));
		Util.UpdateText(inflightGameDetails, gamesInProgress);
	}

	void ResumeGameHandler()
	{
		panelScript.Panels["resumeGameChoicePanel"].Show();
	}

	void NewGameHandler()
	{
		panelScript.Panels["puzzleTypeChoicePanel2"].Show();
	}
}
