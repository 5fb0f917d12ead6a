/*
 * Unity panel that sets its header title when shown and, on a theme choice, loads "default" or
 * "dark" and then shows startPanel.
 */
using UnityEngine;

public class themeChoicePanel : MonoBehaviour
{
	void OnBeforeShow()
	{
		headerScript.inst.SetTitle("CHOOSE THEME");
	}

	void SetLightTheme()
	{
		ThemeManager.LoadTheme("default");
		panelScript.Panels["startPanel"].Show(false, true);
	}

	void SetDarkTheme()
	{
		ThemeManager.LoadTheme("dark");
		panelScript.Panels["startPanel"].Show(false, true);
	}
}
