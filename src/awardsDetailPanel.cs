/*
 * Shows the awards just earned, listed from AwardsManager.CurrentAwards, and then either asks the
 * user to record them with the social service or offers to open that service's achievements
 * screen. Start caches the text meshes and the three buttons, and OnBeforeShow uses them to pick
 * the mode and fill in the labels. The choice is kept in isSharingUIMode, which ShareYesHandler,
 * ShareNoHandler and ShareNeverHandler read to decide what each button does. Every path ends in
 * BackToGameOver, which clears the back action and shows gameOverPanel.
 */
using System;
using System.Linq;
using UnityEngine;


public class awardsDetailPanel : MonoBehaviourEx {
    private tk2dTextMesh statusText;
    private tk2dTextMesh awardText;
    private tk2dTextMesh promptText;
    private tk2dTextMesh congratsText;
    private bool isSharingUIMode;
    private Transform button1;
    private Transform button2;
    private Transform button3;

    // Use this for initialization
    void Start () {
        // The fields are found by child name. OnBeforeShow uses all of them, so they must be
        // cached before it runs.
        this.congratsText = transform.FindChild("congratsText").GetComponent<tk2dTextMesh>();
        this.promptText = transform.FindChild("promptText").GetComponent<tk2dTextMesh>();
        this.statusText = transform.FindChild("statusText").GetComponent<tk2dTextMesh>();
        this.awardText = transform.FindChild("awardText").GetComponent<tk2dTextMesh>();

        // button3 is never deactivated here. Only its label changes, between NEVER and OK.
        this.button1 = transform.FindChild("1-yes");
        this.button2 = transform.FindChild("2-no");
        this.button3 = transform.FindChild("3-never");
    }

    void OnBeforeShow()
    {
        Util.UpdateTextColor(promptText, ThemeManager.GetColors(ThemeItem.MenuText));
        Util.UpdateTextColor(awardText, ThemeManager.GetColors(ThemeItem.MenuHeaderText));

        Util.UpdateText(statusText, string.Empty, ThemeManager.GetColors(ThemeItem.MenuText));
        globals.BackButtonAction = BackToGameOver;

        // The sharing prompt is assumed until the code shows the user is signed in now or has
        // signed in before.
        isSharingUIMode = true;

        // When the user is already signed in, achievements are registered and synced with the
        // service at once, so no prompt is needed.
        if (Social.localUser.authenticated)
        {
            MonoBehaviourEx.print("AwardDetailOnBeforeShow - 1");
            AwardsManager.RegisterAchievementsWithGameService();
            AwardsManager.EnsureServiceAwardedAchievementsAreAlsoGrantedLocally();
            isSharingUIMode = false;
        }
        MonoBehaviourEx.print("AwardDetailOnBeforeShow - 2");
        // For a returning user the prompt is suppressed and sign-in happens in the background.
        // Authenticate does not block, so the layout below is built before its callback runs.
        if (SocialManager.HasThisUserLoggedInBefore)
        {
            isSharingUIMode = false;
            MonoBehaviourEx.print("AwardDetailOnBeforeShow - 3");
            Social.localUser.Authenticate((success) =>
            {
                MonoBehaviourEx.print("AwardDetailOnBeforeShow - 4: " + success);
                if (success)
                {
                    MonoBehaviourEx.print("AwardDetailOnBeforeShow - 5");
                    AwardsManager.RegisterAchievementsWithGameService();
                }
            });
        }

        SetAchievementList();
        // The prompt appears only for a user who has never signed in and has not opted out.
        if (isSharingUIMode && AwardsManager.HasUserPermanentlyOptedOutOfSharing == false)
        {
            this.button1.gameObject.SetActive(true);
            this.button2.gameObject.SetActive(true);

            Util.UpdateText(this.button2.FindChild("text"), "LATER");
            Util.UpdateText(this.button3.FindChild("text"), "NEVER");
            this.SetPromptText();
            this.SetIcon();
        }
        else
        {
            // Clearing the flag here also covers users who opted out. This makes button2 open the
            // achievements screen and keeps button3 from storing the opt-out again.
            isSharingUIMode = false;
            this.button1.gameObject.SetActive(false);
            this.button2.gameObject.SetActive(true);
            Util.UpdateText(this.button2.FindChild("text"), "ACHIEVEMENTS");
            Util.UpdateText(this.button3.FindChild("text"), "OK");

            Util.UpdateText(promptText, string.Empty);
            Util.UpdateText(statusText, string.Empty);
        }
        headerScript.inst.SetTitle("ACHIEVEMENTS");

    }

    void OnDismiss()
    {
    }

    private void SetAchievementList()
    {
        // A count of 1 gives "YOU EARNED 1 GEM:", and 3 gives "YOU EARNED 3 GEMS:".
        string congratsString = String.Format("CONGRATS!\nYOU EARNED {0} GEM{1}:", AwardsManager.CurrentAwards.Count, AwardsManager.CurrentAwards.Count == 1 ? string.Empty : "S");
        Util.UpdateText(congratsText, congratsString);

        string statusString = string.Empty;
        foreach (Award award in AwardsManager.CurrentAwards)
        {
            // Each award adds one "Title: Description" line. An empty list leaves the text empty.
            statusString += string.Format("{0}: {1}\n", award.Title, award.Description);
        }

        Util.UpdateText(awardText, statusString);
    }
    private void SetPromptText()
    {
        string promptString = String.Format("Record achievement{0} with {1}?",
            AwardsManager.CurrentAwards.Count == 1 ? string.Empty : "s",
            SocialManager.ServiceDisplayName).ToUpper();
        Util.UpdateText(promptText, promptString);
    }

    void SetIcon()
    {
        // A service name not listed in the switch throws InvalidOperationException, but only when
        // the sharing prompt is being set up.
        var sprite = transform.FindChild("1-yes/serviceLogo").GetComponent<tk2dSprite>();
        switch (SocialManager.ServiceName)
        {
            case "UnityEditorSocialPlatform":
                sprite.SetSprite("blank");
                break;
            case "GooglePlaySocialPlatform":
                sprite.SetSprite("google_play");
                break;
            case "GameCenterPlatform":
                sprite.SetSprite("blank");
                break;
            default:
                throw new InvalidOperationException("unrecognized social platform name" + SocialManager.ServiceName);
        }

    }
    void BackToGameOver()
    {
        // The action is cleared so the back key does not fire this handler again once the panel is
        // leaving.
        globals.BackButtonAction = null;
        // On Kindle, gameOverPanel is shown after a one-second delay.
        if (Settings.IsKindle)
        {
            this.ExecuteAfter(1f, () => panelScript.Panels["gameOverPanel"].Show(false, false));
        }
        else
        {
            panelScript.Panels["gameOverPanel"].Show(false, false);
        }
    }

    void ShareYesHandler()
    {
        Util.UpdateText(statusText, "LOGGING IN...");
        // The status text shows the sign-in result when the callback arrives.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                SocialManager.HasThisUserLoggedInBefore = true;
                Util.UpdateText(statusText, "REPORTING...");
                AwardsManager.RegisterAchievementsWithGameService();
            }
            else
            {
                Util.UpdateText(statusText, "CANNOT LOG IN. PLEASE TRY AGAIN LATER.");
            }
        });
        // The opt-out is cleared whether or not sign-in succeeds. The panel closes after 2.5
        // seconds without waiting for the callback.
        AwardsManager.HasUserPermanentlyOptedOutOfSharing = false;
        ExecuteAfter(2.5f, () => BackToGameOver());
    }
    void ShareNoHandler()
    {
        // Outside the sharing prompt this button is labelled ACHIEVEMENTS. It logs a metric, then
        // opens the service's screen once the user is signed in.
        if (!isSharingUIMode)
        {
            Metrics.CustomEvent("info panel", "show achievements", 0);
            SocialManager.EnsureLoggedInThenCallAction(() => Social.ShowAchievementsUI());
        }
        BackToGameOver();
    }
    void ShareNeverHandler()
    {
        // The opt-out is saved only from the prompt. In the other mode this button reads OK and
        // just goes back.
        if (isSharingUIMode)
        {
            AwardsManager.HasUserPermanentlyOptedOutOfSharing = true;
        }
        BackToGameOver();
    }

}
