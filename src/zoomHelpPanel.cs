/*
 * Sets the header title to TIP before showing; its play handler shows the play panel.
 */
using UnityEngine;

public class zoomHelpPanel : MonoBehaviourEx {
	
	void OnBeforeShow () {
		headerScript.inst.SetTitle("TIP");
	}

	void PlayHandler () {
		panelScript.Panels["playPanel"].Show(false, false);
	}
	
}
