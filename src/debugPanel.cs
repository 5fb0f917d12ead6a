/*
 * Debug menu panel whose handlers change ads, purchases, package credits and achievements, most
 * then returning to the previous panel through GoBack. OnBeforeShow shows the back button, sets
 * the header and writes the sign-in state into the status child.
 */
using UnityEngine;

public class debugPanel : MonoBehaviour {

	void OnBeforeShow() {
		backButton.inst.Show();
		headerScript.inst.SetTitle("DEBUG");
		
		Util.UpdateText(
			transform.FindChild("status"),
		     "isSignedIn: " + PlayGameServices.isSignedIn()
		);

	}

	void TestHandler() {
		TestGoogleCloudSave();
	}

	void TestGoogleCloudSave() {
		PlayGameServices.authenticate();
	}

	void TestWebControl() {
	}

	void GoToRateMeHandler() {
		TestWebControl();
	}

	void ToggleAdvertising() {
		// Passes the opposite of the current setting, so each call flips ads on or off.
		AdManager.SetAdEnablement(!Settings.AdsEnabled);
		panelScript.currentPanel.GoBack();
	}

	void UnBuyHandler() {
		// Every package is relocked before purchases are cleared and ads are enabled again.
		foreach(Package p in PackageManager.Packages) {
			p.IsLocked = true;
		}
		IapManager.UnbuyAll();
		AdManager.SetAdEnablement(true);
		panelScript.currentPanel.GoBack();
	}

	void ShowCheevoHandler() {
		// GoBack below runs right away; the achievements UI opens only once the login callback
		// fires.
		SocialManager.EnsureLoggedInThenCallAction(() => {
			UnityEngine.Social.ShowAchievementsUI();
		});
		panelScript.currentPanel.GoBack();
	}

	void NoKeys4U() {
		Settings.PackageCredits = 0;
		panelScript.currentPanel.GoBack();
	}

	void GrantAchievement() {
		AwardsManager.GrantFirstUnearnedAchievement();
		panelScript.currentPanel.GoBack();
	}



}
