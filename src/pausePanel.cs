using UnityEngine;

public class pausePanel : MonoBehaviourEx
{
    #region Methods

    /// <summary>
    /// The hint item is shown only while hints remain for this level and a blank tile is left. The
    /// title is cleared first, then set after 0.2 s so it changes during the slide.
    /// </summary>
    public void OnBeforeShow()
    {
        headerScript.inst.Show();
        transform.FindChild("menuItems/1-hint").gameObject.SetActive(Settings.HintRemainingThisLevel > 0 && RulesManager.GetNextHintCell() != -1);
        backButton.inst.hide();
        headerScript.inst.SetTitleInstant(string.Empty);
        ExecuteAfter(0.2f, () => headerScript.inst.SetTitle("PAUSE"));
    }

    public void OnDismiss()
    {
    }

    public void ResumeHandler()
    {
        panelScript.currentPanel.GoBack();
    }

    public void QuitHandler()
    {
        panelScript.Panels["startPanel"].Show(false, true);
    }

    /// <summary>
    /// The hint is spent before the pause panel closes. GoBack is ignored while a transition is
    /// running, but the hint is still used.
    /// </summary>
    public void HintHandler()
    {
        Settings.HintRemainingThisLevel--;
        panelScript.currentPanel.GoBack();
        board.inst.ShowOneHint(true);
    }

    public void ResetPuzzleHandler()
    {
        // After a reset the play panel is shown as a back action. The history is then cleared so
        // Back cannot return to the pause or confirmation screens.
        confirmationPanel.yesCallback = delegate
        {
            board.inst.ResetPuzzleHandler();
            panelScript.Panels["playPanel"].Show(false, true);
            panelScript.currentPanel.ClearStack();
        };
        confirmationPanel.header = "RESET PUZZLE";
        panelScript.Panels["confirmationPanel"].Show(false);
    }

    public void RollbackToLkgHandler()
    {
        board.inst.RollbackToLkg();
        panelScript.currentPanel.GoBack();
    }

    #endregion
}
