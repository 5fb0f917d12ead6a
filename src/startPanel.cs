/*
 * Start menu panel. Before it shows, it hides the back button; on show it dismisses the header,
 * shifts the menu and logo depending on whether ads are on, and tints the logo. Every frame,
 * Escape calls the global back handler. Touching with the configured number of fingers toggles the
 * hidden debug button, at most once a second.
 */
using UnityEngine;

public class startPanel : MonoBehaviour
{
	private GameObject debugButton;
	private Transform menuItems;
	private Transform logo;
	private int numDebugContacts;
	private double timeOfLastDebugSwap;

	// Use this for initialization
	void Start()
	{
		numDebugContacts = Settings.GetVal<int>("numDebugContacts");
		debugButton = transform.FindChild("menuItems/4-DebugButton").gameObject;
		debugButton.SetActive(false);

		menuItems = transform.FindChild("menuItems");
		logo = transform.FindChild("logo");
	}

	void OnBeforeShow()
	{
		headerScript.inst.Dismiss();

		// With ads on, the menu sits at y 2 and the logo at 603; with ads off, at -40 and 604.
		menuItems.localPosition = new Vector3(menuItems.localPosition.x, Settings.AdsEnabled ? 2 : -40, menuItems.localPosition.z);
		logo.localPosition = new Vector3(logo.localPosition.x, Settings.AdsEnabled ? 603 : 604, logo.localPosition.z);
		logo.GetComponent<tk2dSprite>().color = ThemeManager.GetColors(ThemeItem.LogoTint);

		print("PackageCredits: " + Settings.PackageCredits);
	}

	void OnPreBeforeShow()
	{
		AnimUtil.SetAlpha(backButton.inst.transform, 0f);
	}

	void OnDismiss()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			globals.inst.BackHandler();
		}
		// The one-second gap stops a held touch from toggling the button every frame.
		if (Input.touchCount == numDebugContacts && Time.time - timeOfLastDebugSwap > 1)
		{
			timeOfLastDebugSwap = Time.time;
			debugButton.SetActive(!debugButton.activeSelf);
		}
	}
}
