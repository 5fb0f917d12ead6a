using UnityEngine;

/// Intention:
/// Put up a panel with a quit message.
///     Then goto sleep for a second before actually calling application.Quit()
public class quitScript : MonoBehaviourEx
{
    #region Static Fields

    /// <summary>
    /// Static so the caller can set the text before this panel is shown.
    /// </summary>
    public static string message = string.Empty;
    private Transform text;

    #endregion

    #region Methods

    private void Start()
    {
        text = transform.FindChild("text");
    }

    /// <summary>
    /// Shows the message, then quits after 1 s so it can be read first. Application.Quit does
    /// nothing in the editor.
    /// </summary>
    private void OnBeforeShow()
    {
        Util.UpdateText(text, message);
        print("Quit");
        ExecuteAfter(1.0f, delegate
        {
            Application.Quit();
        });
    }

    #endregion
}
