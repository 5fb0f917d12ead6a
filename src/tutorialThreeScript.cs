/*
 * Third tutorial page: sets the header, sends back to tutorialOnePanel, and DoneHandler opens
 * puzzleTypeChoicePanel2.
 */
using System;
using UnityEngine;

public class tutorialThreeScript : MonoBehaviour
{
	void OnBeforeShow()
	{
		headerScript.inst.SetTitle("TUTORIAL");
		globals.BackButtonAction = delegate {
			panelScript.Panels["tutorialOnePanel"].Show(false);
		};
	}
	
	void OnDismiss()
	{
		globals.BackButtonAction = null;
	}

	void DoneHandler()
	{
		panelScript.Panels["puzzleTypeChoicePanel2"].Show(false);
	}
}
