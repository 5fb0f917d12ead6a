// Stands in for the AdMob Unity plug-in: keeps the banner's kind and whether it is shown; a shown
// banner appears on the console player's screen.
using UnityEngine;

public class AdMobUnityPlugin
{
	static string banner;
	static bool shown;

	public static string ScreenText()
	{
		return shown ? "ad banner: " + banner : null;
	}

	public static void SetBanner(string bannerType)
	{
		banner = bannerType;
	}

	public static void ShowAds()
	{
		shown = true;
		Debug.Log("AdMob: showing " + banner);
	}

	public static void HideAds()
	{
		shown = false;
		Debug.Log("AdMob: hidden");
	}
}
