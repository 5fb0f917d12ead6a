/*
 * Prepares the gameplay screen each time it is shown and undoes its sleep change when it is
 * dismissed. OnBeforeShow hides the header and keeps the screen awake if the
 * PreventScreenSleepDuringPlay setting is on. It then moves the board, glass, legend and hint text
 * depending on whether ads are enabled, revalidates the board, and recolors the error backdrop and
 * timer from the current theme. OnDismiss restores the system sleep timeout under the same setting
 * and hides boxZoom.
 */
using UnityEngine;

public class playPanel : MonoBehaviour
{
    #region Fields

    private board board;

    #endregion

    #region Methods

    private void Start()
    {
        board = transform.FindChild("board").GetComponent<board>();
        Metrics.CustomEvent("lifecycle", "IsSmallScreen-" + (Settings.IsSmallScreen ? "true" : "false"));
    }

    private void OnBeforeShow()
    {
        headerScript.inst.Dismiss();
        if (Settings.GetVal<bool>("PreventScreenSleepDuringPlay"))
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // With ads on, only small screens move the hint text. Without ads, the board and the glass
        // get the same position so the glass stays over the board.
        if (Settings.AdsEnabled)
        {
            if (Settings.IsSmallScreen)
            {
                Vector3 t = transform.FindChild("hintText").localPosition;
                t.y = -716f;
                transform.FindChild("hintText").localPosition = t;
            }
        }
        else
        {
            Vector3 yOffset = board.transform.localPosition;
            yOffset.y = -70;
            board.transform.localPosition = yOffset;
            transform.FindChild("glass").transform.localPosition = yOffset;

            Vector3 pos = transform.FindChild("legend").localPosition;
            pos.y = -985;
            transform.FindChild("legend").localPosition = pos;
            Vector3 hintPos = transform.FindChild("hintText").localPosition;
            hintPos.y = -780;
            transform.FindChild("hintText").localPosition = hintPos;
        }

        board.ValidateBoardForErrors();
        board.RefreshLinks();
        transform.FindChild("header/error/backwash").GetComponent<tk2dSprite>().color = ThemeManager.GetColors(ThemeItem.ValidationRect);
        transform.FindChild("timer/background").GetComponent<tk2dSprite>().color = ThemeManager.GetColors(ThemeItem.MenuButton);
        // The timer label and each of its four digits have their own text, so each one is
        // recolored separately.
        Util.UpdateTextColor(transform.FindChild("timer"), ThemeManager.GetColors(ThemeItem.MenuButtonText));
        Util.UpdateTextColor(transform.FindChild("timer/minutes0"), ThemeManager.GetColors(ThemeItem.MenuButtonText));
        Util.UpdateTextColor(transform.FindChild("timer/minutes1"), ThemeManager.GetColors(ThemeItem.MenuButtonText));
        Util.UpdateTextColor(transform.FindChild("timer/seconds0"), ThemeManager.GetColors(ThemeItem.MenuButtonText));
        Util.UpdateTextColor(transform.FindChild("timer/seconds1"), ThemeManager.GetColors(ThemeItem.MenuButtonText));
    }

    private void OnDismiss()
    {
        if (Settings.GetVal<bool>("PreventScreenSleepDuringPlay"))
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        boxZoom.Hide();
    }

    #endregion
}
