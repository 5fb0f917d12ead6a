/*
 * Handles the performance screen: it sets the header title, logs each button through Metrics, and
 * opens the stats panel or the platform achievements or leaderboard view. With no network it
 * configures the confirmation panel through its static fields as a single-button notice whose yes
 * action goes back. Otherwise it waits for SocialManager sign-in, sends the menu to startPanel,
 * and then opens the social UI.
 */
using UnityEngine;

public class performancePanel : MonoBehaviourEx
{
    #region Methods

    private void Start()
    {
    }

    private void OnBeforeShow()
    {
        headerScript.inst.SetTitle("PERFORMANCE");
    }

    private void ShowCheevosHandler()
    {
        Metrics.CustomEvent("info panel", "show achievements");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Show(false) below pushes this panel, so GoBack from the notice returns here.
            confirmationPanel.yesCallback = delegate { panelScript.currentPanel.GoBack(); };
            confirmationPanel.message = "Internet connection is not available.";
            confirmationPanel.TwoButtonMode = false;
            panelScript.Panels["confirmationPanel"].Show(false);
        }
        else
        {
            SocialManager.EnsureLoggedInThenCallAction(delegate
            {
                // On Kindle the return to startPanel is only scheduled, so the social UI call
                // below runs first and the panel change follows one second later.
                if (Settings.IsKindle)
                    // no game center on kindle amazon
                    ReturnToStartMenuAfterDelay();
                else
                    panelScript.Panels["startPanel"].Show(false, true);
                Social.ShowAchievementsUI();
            });
        }
    }

    private void ShowLeaderboardHandler()
    {
        Metrics.CustomEvent("info panel", "show leaderboard");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            confirmationPanel.yesCallback = delegate { panelScript.currentPanel.GoBack(); };
            confirmationPanel.message = "Internet connection is not available.";
            confirmationPanel.TwoButtonMode = false;
            panelScript.Panels["confirmationPanel"].Show(false);
        }
        else
            SocialManager.EnsureLoggedInThenCallAction(delegate
            {
                if (Settings.IsKindle)
                    // no game center on kindle amazon
                    ReturnToStartMenuAfterDelay();
                else
                    panelScript.Panels["startPanel"].Show(false, true);
                Social.ShowLeaderboardUI();
            });
    }

    private void ShowStatsHandler()
    {
        panelScript.Panels["statsPanel"].Show(false);
    }

    private void ReturnToStartMenuAfterDelay()
    {
        // Shown as a back action without saving this panel on the stack.
        ExecuteAfter(1.0f, delegate { panelScript.Panels["startPanel"].Show(false, true); });
    }

    #endregion
}
