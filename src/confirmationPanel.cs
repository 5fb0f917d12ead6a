/*
 * Confirmation panel whose text, header, button mode and yes action are static fields that callers
 * set before it is shown. OnBeforeShow applies them to the text, the header and the buttons, and
 * OnDismiss restores the defaults so settings do not carry over to the next use.
 */
using UnityEngine;
using System;

public class confirmationPanel : MonoBehaviour {
  public static Action yesCallback;
  public static string header;
  public static string message;
  public static bool TwoButtonMode;

  tk2dTextMesh text;
  GameObject yesButton;
  GameObject noButton;

  static string defaultHeader = string.Empty;
  static string defaultMessage = "ARE YOU SURE?";
  static bool defaultTwoButtonMode = true;

  void Start () {
    text = transform.FindChild("text").GetComponent<tk2dTextMesh>();
    message = defaultMessage;
    header = defaultHeader;
    TwoButtonMode = defaultTwoButtonMode;

    noButton = transform.FindChild("2-no").gameObject;
    yesButton = transform.FindChild("1-yes").gameObject;
  }

  void OnBeforeShow()
  {
    Util.UpdateText(text, message);
    headerScript.inst.SetTitle(header);
    // In one-button mode the no button is hidden and the yes button reads OK.
    noButton.SetActive(TwoButtonMode);
    Util.UpdateText(yesButton.transform.FindChild("text"), TwoButtonMode ? "YES" : "OK");
  }

  void OnDismiss()
  {
    // restore defaults
    message = defaultMessage;
    header = defaultHeader;
    TwoButtonMode = defaultTwoButtonMode;
    yesCallback = null;
  }

  void YesHandler()
  {
    if (yesCallback != null)
    {
      // The callback is cleared after it runs, so a second press does nothing until a new one is
      // set.
      yesCallback();
      yesCallback = null;
    }
  }

  void NoHandler()
  {
    panelScript.currentPanel.GoBack();
  }
}
