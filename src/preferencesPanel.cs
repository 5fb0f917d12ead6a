/*
 * Toggles the music, sound effects and error-display settings from the preferences screen, logs
 * each change, and rewrites the button labels to match. Music is started or stopped at once. The
 * other two toggles only change the stored setting. The theme button opens the theme choice panel.
 */
using UnityEngine;

public class preferencesPanel : MonoBehaviour
{
    #region Methods

    private void OnBeforeShow()
    {
        headerScript.inst.SetTitle("PREFERENCES");
        UpdateButtonText();
    }

    private void MusicToggleHandler()
    {
        Settings.MusicEnabled = !Settings.MusicEnabled;
        Metrics.CustomEvent("settings", "music toggled to " + (Settings.MusicEnabled ? "on" : "off"));
        if (Settings.MusicEnabled)
            AudioManager.inst.EnsureMusicIsPlaying();
        else
            AudioManager.inst.StopMusic();
        UpdateButtonText();
    }

    private void SoundFxToggleHandler()
    {
        Settings.SoundsEnabled = !Settings.SoundsEnabled;
        Metrics.CustomEvent("settings", "soundfx toggled to " + (Settings.SoundsEnabled ? "on" : "off"));
        UpdateButtonText();
    }

    private void ShowValidationToggleHandler()
    {
        Settings.ValidationDisplayEnabled = !Settings.ValidationDisplayEnabled;
        Metrics.CustomEvent("settings", "ValidationDisplayEnabled toggled to " + (Settings.ValidationDisplayEnabled ? "on" : "off"));
        UpdateButtonText();
    }

    private void ChooseThemeHandler()
    {
        panelScript.Panels["themeChoicePanel"].Show(false);
    }

    /// <summary>
    /// Runs on every show and after each toggle, so the labels follow the stored settings even if
    /// those changed elsewhere.
    /// </summary>
    private void UpdateButtonText()
    {
        Util.UpdateText(transform.FindChild("2-soundfx toggle/text"), "SOUND FX " + (Settings.SoundsEnabled ? "ON" : "OFF"));
        Util.UpdateText(transform.FindChild("1-music toggle/text"), "MUSIC " + (Settings.MusicEnabled ? "ON" : "OFF"));
        Util.UpdateText(transform.FindChild("6-ToggleValidation/text"), "SHOW ERRORS " + (Settings.ValidationDisplayEnabled ? "ON" : "OFF"));
    }

    #endregion
}
