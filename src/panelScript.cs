/*
 * Manages full-screen menu panels that slide in and out sideways. Each panel registers itself by
 * GameObject name in the static Panels dictionary, and Show makes that panel the current one. Show
 * pushes the previously current panel onto panelStack unless told not to. GoBack pops that stack,
 * or falls back to the panel named startPanel when the stack is empty. One static isTransitioning
 * flag rejects every Show and GoBack while a slide is running, and only the incoming slide's
 * completion clears it. Panels learn of changes through SendMessage calls such as OnBeforeShow and
 * OnDismiss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class panelScript : MonoBehaviourEx
{
    #region Fields

    private Vector3 centerPos;
    /// <summary>
    /// Computed in Start. The offscreen points sit 10% of the scaled screen width beyond either
    /// edge.
    /// </summary>
    private Vector3 offscreenLeftSide;
    private Vector3 offscreenRightSide;

    #endregion

    #region Static Fields

    public static panelScript currentPanel;
    /// <summary>
    /// Can hold null when a panel is shown while no panel is current. GoBack pops such an entry and
    /// then does nothing.
    /// </summary>
    public static Stack<panelScript> panelStack = new Stack<panelScript>();
    public static Dictionary<string, panelScript> Panels = new Dictionary<string, panelScript>();
    /// <summary>
    /// Static, so it is shared by every panel and only one transition can run at a time in the
    /// whole menu.
    /// </summary>
    private static bool isTransitioning;

    #endregion

    #region Methods

    public bool IsShowing
    {
        get { return currentPanel == this; }
    }

    #endregion

    #region Methods

    private void Awake()
    {
        // Keyed by GameObject name, so a later object with the same name replaces the earlier
        // entry.
        Panels[gameObject.name] = this;
    }

    // Use this for initialization
    private void Start()
    {
        offscreenLeftSide = new Vector3(-tk2dCamera.inst.ScaledResolution.x*1.1f, 0, 0);
        offscreenRightSide = new Vector3(tk2dCamera.inst.ScaledResolution.x*1.1f, 0, 0);
        // Keeps the panel's own z so its depth order survives the slide.
        centerPos = new Vector3(0, 0, transform.localPosition.z);
        transform.localPosition = offscreenLeftSide;
        isTransitioning = false;
    }

    #endregion

    #region Static Properties

    public static string CurrentPanelName
    {
        get
        {
            if (currentPanel == null)
                return null;
            return currentPanel.transform.name;
        }
    }

    #endregion

    #region Methods

    public void GoBack()
    {
        if (isTransitioning)
            return;
        // With no history, Back shows startPanel as a back action and does not push anything.
        if (panelStack.Count > 0)
        {
            panelScript a = panelStack.Pop();
            if (a != null)
                a.Show(true, true);
        }
        else
            Panels["startPanel"].Show(false, true);
    }

    #endregion

    #region Static Methods

    public static void DeactivateOtherPanels(string caller)
    {
        foreach (string p in Panels.Keys)
            if (p != caller)
                Panels[p].gameObject.SetActive(false);
    }

    #endregion

    #region Methods

    public void ClearStack()
    {
        panelStack.Clear();
    }

    public void Show(bool skipStackSave = false, bool isBackAction = false, bool playSound = true)
    {
        if (isTransitioning)
            return;
        isTransitioning = true;
        // Leaving the start panel discards all history, so afterwards the stack holds only the
        // start panel.
        if (CurrentPanelName == "startPanel")
            panelStack.Clear();
        if (!skipStackSave)
            panelStack.Push(currentPanel);

        gameObject.SetActive(true);
        DoTransition(isBackAction, playSound);
    }

    /// <summary>
    /// Notifies both panels, slides the old one out at twice
    /// the speed, and slides this one in over 0.4 s.
    /// </summary>
    private void DoTransition(bool isBackAction, bool playSound)
    {
        if (playSound && name != "splashPanel")
            AudioManager.inst.PlayAudio("wooshClip");
        // The old panel's slide ends at half this time, but its OnDismiss and deactivation wait
        // the full 0.4 s.
        float timeElapsed = 0.4f;
        SendMessage("OnBeforeShow", SendMessageOptions.DontRequireReceiver);
        if (currentPanel)
            currentPanel.gameObject.SendMessage("OnPreBeforeShow", SendMessageOptions.DontRequireReceiver);
        panelScript oldPanel = currentPanel;
        if ((oldPanel != null) && (oldPanel != this))
        {
            // A forward move pushes the old panel off to the left and brings the new one in from
            // the right; a back action mirrors this.
            Vector3 newPos = isBackAction ? offscreenRightSide : offscreenLeftSide;
            oldPanel.gameObject.MoveToLocal(newPos, timeElapsed*0.5f, 0);
            ExecuteAfter(timeElapsed, delegate
            {
                oldPanel.SendMessage("OnDismiss", SendMessageOptions.DontRequireReceiver);
                oldPanel.gameObject.SetActive(false);

                // Runs only when a different panel was current, after that panel is hidden.
                SaveGame.SaveIfDirty();
            });
        }

        gameObject.SetActive(true);
        currentPanel = this;
        // The splash panel is placed at center at once with no slide, so the lock is released
        // immediately.
        if (name == "splashPanel")
        {
            transform.localPosition = centerPos;
            isTransitioning = false;
        }
        else
        {
            transform.localPosition = isBackAction ? offscreenLeftSide : offscreenRightSide;
            // The lock is cleared only when this tween completes.
            currentPanel.gameObject.MoveToLocal(centerPos, timeElapsed, 0, EaseType.linear, delegate { isTransitioning = false; });
        }
    }

    #endregion
}
