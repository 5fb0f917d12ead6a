using UnityEngine;

/// <summary>
/// When any of the backable panels are shown they have an opportunity to set the function that will be called by the back button.
/// If they don't set it or set it to null it is cleared when the panel becomes hidden. 
/// This way the panels don't have to know about each other - there's one global backButton instance that doesn't need to know what's using it.
///  I give it a global via a static reference so it's easy to get to from any MonoBehaviour from which we want to set the back button behavior.
/// </summary>
public class backButton : MonoBehaviour
{
    public static backButton inst;

    tk2dTextMesh text;

    /// <summary>
    /// The last backButton to wake becomes the shared inst, so there must be only one in a scene.
    /// </summary>
    void Awake() {
        inst = this;
        text = transform.FindChild("text").GetComponent<tk2dTextMesh>();
    }

    public string ButtonText {
        set {
            Util.UpdateText(text, value);
        }
        get {
            return text.text;
        }
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Fades in the back button - use for background screens that were previously hidden
    /// like the game board
    /// </summary>
    public void ShowFadeIn() {
        Show();
        // Alpha is set to 0 before the fade starts so the button does not flash fully visible for
        // one frame.
        AnimUtil.SetAlpha(transform, 0f);
        this.StartCoroutine(AnimUtil.coFade(transform, 0f, 1f, 0.3f));
    }

    public void hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Escape is the hardware back key on Android, so it goes through the same global handler as
    /// the on-screen button.
    /// </summary>
    void Update() {
        if(Input.GetKeyUp(KeyCode.Escape)) {
            globals.inst.BackHandler();
        }
    }
}
