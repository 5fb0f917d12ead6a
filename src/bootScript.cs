/*
 * Runs the start-up sequence: it themes the camera background, the logo and the tiled backdrop,
 * initialises settings, then shows the splash panel. After short delays it hides the other panels,
 * starts the social, metrics, ads, music and purchase managers, and requests a manifest named for
 * the app version whose settings override local ones. Once the manifest step finishes without a
 * KillSwitch setting, it loads package data from resources, and a coroutine keeps the splash up
 * for at least three seconds before it marks the app booted and shows the start panel.
 */
using System;
using System.Collections;
using UnityEngine;

public class bootScript : MonoBehaviourEx
{
  double startTime;
  /// <summary>
  /// Minimum seconds from Start before the start panel may be shown.
  /// </summary>
  double minSplashDisplayTime = 3.0;

  void Awake()
  {
    Application.targetFrameRate = 30;
    tk2dCamera.inst.camera.backgroundColor = ThemeManager.GetColors(ThemeItem.MainBackground);
    GameObject.Find("splashPanel/logo").GetComponent<tk2dSprite>().color = ThemeManager.GetColors(ThemeItem.LogoTint);
    tk2dCamera.inst.transform.FindChild("CenterAnchor/_background").GetComponent<tk2dTiledSprite>().color = ThemeManager.GetColors(ThemeItem.BoardbackgroundTexture);
    
    print("A");
    print("B");
    // Settings are initialised before Start, whose delayed steps read values such as MusicEnabled
    // and AdsEnabled.
    Settings.Init();
    print("C");
  }

  void Start()
  {
    print("0");
    startTime = Time.time;
    // Stretches the tiled background to the camera's scaled resolution.
    tk2dCamera.inst.transform.FindChild("CenterAnchor/_background").GetComponent<tk2dTiledSprite>().dimensions = tk2dCamera.inst.ScaledResolution;

    panelScript.Panels["splashPanel"].Show(false);
    ExecuteAfter(0.1f, () =>
    {
      // have to delay otherwise we hide ourselves
      panelScript.DeactivateOtherPanels("splashPanel");
    });

    // Manager start-up waits 0.2 s, after the 0.1 s panel deactivation has run.
    ExecuteAfter(0.2f, () =>
    {
      print("1");
      SocialManager.Init();
      print("2");
      Step1_GetGlobalManifest();
      print("3");
      DoBootMetrics();
      print("4");
      InitializeAds();
      print("5");
      DoCustomExternalInitializations();
      print("6");
      GameObject.Find("prefabPlayground").SetActive(false);
      print("7");
      if (Settings.MusicEnabled)
      {
        AudioManager.inst.EnsureMusicIsPlaying();
      }
      print("8");
      IapManager.Init();
    });
  }

  void DoBootMetrics()
  {
    GameObject.Find("_GoogleAnalytics2").GetComponent<GoogleAnalyticsHelper>().Settings("UA-00000000-0", "studio.example");

    string url = "unkonwn";
    print("Application.absoluteURL: " + Application.absoluteURL);
    // The boot event reports the page URL in the web player and the platform name elsewhere.
    if(Application.isWebPlayer)
    {
      url = Application.absoluteURL;
    } else {
      url = Application.platform.ToString();
    }
    Metrics.CustomEvent("lifecycle", "boot " + url);
  }

  void DoCustomExternalInitializations()
  {
  }

  void InitializeAds()
  {
    AdManager.SetAdEnablement(Settings.AdsEnabled);
  }

  void Step1_GetGlobalManifest()
  {
    string manifestName = string.Format("manifest_{0}.xml", Settings.GetVal<string>("AppVersion"));
    // cdnFolder is prefixed directly, so it needs its own trailing separator.
    string manifestFile = string.Format("{0}{1}", Settings.GetVal<string>("cdnFolder"), manifestName);
    print(manifestFile);

    // Step1_GotGlobalManifest is the completion callback and receives the manifest text.
    NetUtil.DownloadFileWithFallback(manifestFile, manifestName, Step1_GotGlobalManifest);
  }

  void Step1_GotGlobalManifest(string manifest)
  {
    // An empty or null manifest leaves the settings unchanged, and boot continues.
    if (!String.IsNullOrEmpty(manifest))
    {
      UpdateSettingsFromManifest(manifest);
    }

    // If the manifest sets KillSwitch, boot stops here: packages never load, and this script never
    // shows the start panel.
    if (!Settings.HasVal("KillSwitch"))
    {
      // load the static package data file
      string assetPath = "data/packages";

      TextAsset packageFile = Resources.Load(assetPath) as TextAsset;
print("z");
      PackageManager.LoadPackageInfo(packageFile.text);
print("a");
      foreach (Package p in PackageManager.Packages) {
        p.UpdateCompletedCount();
      }
print("b");

      // Setting this flag releases the wait at the start of WaitForSplash.
      PackageManager.PackageListLoaded = true;

      StartCoroutine(WaitForSplash());
    }
  }

  IEnumerator WaitForSplash()
  {
    yield return WaitFor.True(() => PackageManager.PackageListLoaded);
    Metrics.CustomEvent("lifecycle", "staart");

    // Polls every half second, so the splash can stay up to 0.5 s past the minimum.
    while (Time.time - startTime < minSplashDisplayTime)
    {
      yield return new WaitForSeconds(0.5f);
    }
    Lumos.Event("booted");
    Settings.HasAppBooted = true;
    panelScript.Panels["startPanel"].Show(false);
  }

  void UpdateSettingsFromManifest(string fileContents)
  {
    XmlWrapper doc = new XmlWrapper();
    doc.LoadXml(fileContents);
    print(fileContents);
    var settings = doc.GetElementsByTagName("setting");
    // Each setting element supplies key, val and type attributes, which are passed as strings to
    // Settings for conversion.
    foreach(XmlWrapperNode setting in settings)
    {
      string key = setting.GetAttributeValue("key");
      string val = setting.GetAttributeValue("val");
      string type = setting.GetAttributeValue("type");
      Settings.UpdateValFromString ( key, val, type );
    }

  }
}
