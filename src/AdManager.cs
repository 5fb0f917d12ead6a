/*
 * Shows or hides an AdMob banner and its scene object. Start caches the object found by its scene
 * path and clears the object's text child. The static SetAdEnablement records the choice in
 * Settings, toggles the cached object and calls the plugin.
 */
using UnityEngine;

public class AdManager : MonoBehaviour
{
    static GameObject adGo;
    
    void Start()
    {
        adGo = GameObject.Find("/tk2dCamera/CenterAnchor/ad");
        Util.UpdateText(adGo.transform.FindChild("text"), string.Empty);
    }
    
    public static void SetAdEnablement(bool enabled)
    {
        Settings.AdsEnabled = enabled;
        
        // adGo is only set once Start has run, so an earlier call skips the object but still
        // updates Settings and the plugin.
        if (adGo != null)
        {
            adGo.SetActive(enabled);
        }
        
        print("AdManager::SetAdEnablement - " + enabled);
        
        if (enabled)
        {
            AdMobUnityPlugin.SetBanner("SMART_BANNER");
            AdMobUnityPlugin.ShowAds();
        }
        else
        {
            AdMobUnityPlugin.HideAds();
        }
    }
}
