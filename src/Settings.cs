/*
 * Holds the app's configuration in one static key-value table that is built lazily, and wraps the
 * player's persistent preferences in typed properties. Init fills the table with defaults once.
 * GetVal and SetVal call Init on first use, so callers need no set-up order. SetVal refuses to
 * change a key's stored type, and UpdateValFromString feeds text overrides through it. Preference
 * properties read and write PlayerSafePrefs, mostly storing booleans as integers and creating
 * defaults on first read, while the public static fields are session flags kept only in memory.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

public static class Settings
{
    /// <summary>
    /// Values are boxed, and the runtime type of a key's first value is the only type SetVal will
    /// later accept for it. GetVal must ask for exactly that type.
    /// </summary>
    private static Dictionary<string, object> settings;
    private static bool initialized = false;
    /// <summary>
    /// These static fields are not written to prefs here, so they reset only when the process
    /// restarts.
    /// </summary>
    public static bool HaveRolledBackThisLevel = false;
    public static System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
    public static int HintRemainingThisLevel = 0;
    public static bool HasAppBooted = false;
    public static bool HasSeenDragHelpThisSession = false;
    public static bool HasSeenZoomHelpThisSession = false;

    public static void Init()
    {
        if (initialized) return;
        // The flag is set before filling, so every later call, including those made by GetVal and
        // SetVal, returns at once and the defaults are written only once per process.
        initialized = true;
        settings = new Dictionary<string, object>();

        settings["ApplicationDisplayName"] = "FlowDoku";
        settings["AppVersion"] = "1.3";
        settings["SupportEmailAddress"] = "support@puzzlegames.example";
        settings["iTunesAppId"] = "YOUR_ITUNES_APP_ID";
        settings["cdnFolder"] = "http://cdn.puzzlegames.example/fd/";
        // These are built by concatenation, so they must come after cdnFolder and do not follow
        // later SetVal changes to cdnFolder.
        settings["strategyUrl"] = settings["cdnFolder"] + "strategy.html";
        settings["faqUrl"] = settings["cdnFolder"] + "faq.html";
        settings["facebookPageUrl"] = "http://www.facebook.com/flowdoku";
        settings["WebAppLocation"] = "http://www.puzzlegames.example/shapedoku";
        settings["IsWebPlayer"] = false;
        settings["PreventScreenSleepDuringPlay"] = true;
        // IsKindle always returns false, so this stores 3.
        settings["numDebugContacts"] = IsKindle ? 2 : 3;
        settings["MusicVolume"] = 0.4f;
        settings["SolvedBadgeDisplayTime"] = 2.0f;
        settings["NumHintsPerLevel"] = 5;
        settings["ReportTimesToWebApp"] = true;
        settings["initialCredits"] = 9;
        settings["fd_11_IapUnlockCount"] = 9;
        settings["fd_12_IapUnlockCount"] = 24;
        settings["ValidationDelay"] = 1.0f;
        settings["PuzzleTimeReportingPercentage"] = 100; //%
        settings["RateMeHoursUntilFirstPrompt"] = 2;
        settings["RateMeHoursBetweenPrompts"] = 24;
        settings["RateMeLaunchesUntilFirstPrompt"] = 3;
        settings["DisableMetrics"] = false;
        settings["AdMobIpadPublisherId"] = "YOUR_ADMOB_PUBLISHER_ID";
        settings["localDataFolder"] = "localData";

        // Defaults are written only when the key is absent, so a choice the player saved earlier
        // survives each launch.
        if (!PlayerSafePrefs.HasKey(PrefKey.MusicEnabled))
        {
            MusicEnabled = true;
        }

        if (!PlayerSafePrefs.HasKey(PrefKey.SoundEnabled))
        {
            SoundsEnabled = true;
        }

        settings["SKey"] = 0; // verification key
        settings["SmallScreenTestMin"] = 3;  // inches
    }

    public static bool IsWebPlayer
    {
        get { return GetVal<bool>("IsWebPlayer"); }
    }

    public static string cdnFolder
    {
        get
        {
            return GetVal<string>("cdnFolder");
        }
    }

    public static string localDataFolder
    {
        get
        {
            return GetVal<string>("localDataFolder");
        }
    }

    public static bool IsSmallScreen
    {
        get
        {
            // Example: 1080 by 1920 pixels at 440 dpi gives about 2.45 by 4.36 inches; 2.45 is
            // below 3, so the screen counts as small.
            float widthInInches = (float)Screen.width / Screen.dpi;
            float heightInInches = (float)Screen.height / Screen.dpi;
            float smallestDimension = Mathf.Min(widthInInches, heightInInches);
            return smallestDimension < GetVal<int>("SmallScreenTestMin");
        }
    }

    public static bool IsWindows
    {
        get
        {
            return Application.platform == RuntimePlatform.WindowsPlayer;
        }
    }

    public static bool HasVal(string key)
    {
        return settings.ContainsKey(key);
    }

    public static T GetVal<T>(string key)
    {
        if (!initialized) Init();
        // A missing key throws instead of yielding a default.
        if (!settings.ContainsKey(key))
            throw new KeyNotFoundException("Key: " + key);
        // Unboxing needs the exact stored type: GetVal<float>("NumHintsPerLevel") throws
        // InvalidCastException because that value is an int.
        return (T)settings[key];
    }

    public static void SetVal(string key, object obj)
    {
        if (!initialized) Init();
        // Only keys that already exist are type-checked, and a new key takes any type. For
        // example, SetVal("MusicVolume", 1) throws because the stored value is a float, while 1f
        // passes.
        if (settings.ContainsKey(key) && settings[key].GetType() != obj.GetType())
            throw new InvalidOperationException(
                String.Format(
                    "type mismatch in Settings setter: {0} => {1}",
                    key,
                    obj.ToString()));

        settings[key] = obj;
    }

    public static void UpdateValFromString(string key, string objString, string typeString)
    {
        // Parsing uses the invariant culture, so "0.5" reads the same on every device locale. Bad
        // text throws from Parse. An unrecognized type name, including "bool", leaves the table
        // untouched and logs nothing.
        switch (typeString)
        {
            case "int":
                int iVal = int.Parse(objString, System.Globalization.CultureInfo.InvariantCulture);
                SetVal(key, iVal);
                Debug.Log(String.Format("Set int {0} => {1}", key, iVal));
                break;
            case "float":
                float fVal = float.Parse(objString, System.Globalization.CultureInfo.InvariantCulture);
                SetVal(key, fVal);
                Debug.Log(String.Format("Set float {0} => {1}", key, fVal));
                break;
            case "string":
                SetVal(key, objString);
                Debug.Log(String.Format("Set string {0} => {1}", key, objString));
                break;
        }

    }

    public static string Username
    {
        get
        {
            if (!PlayerSafePrefs.HasKey(PrefKey.username))
            {
                // Range's upper bound is exclusive for ints, so the number runs from 1000 to 9998.
                // The setter then strips the space and lowercases, storing for example
                // "player1234".
                Username = "Player " + UnityEngine.Random.Range(1000, 9999);
            }
            return PlayerSafePrefs.GetString(PrefKey.username);
        }
        // Example: " Puzzle Fan #12345 " is trimmed, loses its space and "#", is lowercased to
        // "puzzlefan12345" and is cut to "puzzlefan12". Underscores survive because \W treats them
        // as word characters.
        set
        {
            // trim whitespace
            string newValue = value.Trim();

            // remove all non-alphanumeric characters
            newValue = Regex.Replace(newValue, @"\W+", string.Empty);

            // lowercase it
            newValue = newValue.ToLowerInvariant();

            // limit to 11 chars
            newValue = newValue.Substring(0, Mathf.Min(newValue.Length, 11));

            // ultimately ignore if it's bad
            if (newValue.Length > 0)
            {
                PlayerSafePrefs.SetString(PrefKey.username, newValue);
            }
        }
    }

    public static bool ValidationDisplayEnabled
    {
        get
        {
            // A missing key counts as enabled. Once a value is written, only 42 reads as true and
            // any other integer reads as false.
            return !PlayerSafePrefs.HasKey(PrefKey.ValidationDisplayEnabled) || PlayerSafePrefs.GetInt(PrefKey.ValidationDisplayEnabled) == 42;
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.ValidationDisplayEnabled, (value == true) ? 42 : 0);
        }
    }

    public static bool SoundsEnabled
    {
        get
        {
            // Uses the same encoding as ValidationDisplayEnabled: an absent key or the value 42
            // means on.
            return !PlayerSafePrefs.HasKey(PrefKey.SoundEnabled) || PlayerSafePrefs.GetInt(PrefKey.SoundEnabled) == 42;
        }
        set
        {
            if (value == true)
            {
                PlayerSafePrefs.SetInt(PrefKey.SoundEnabled, 42);
            }
            else
            {
                PlayerSafePrefs.SetInt(PrefKey.SoundEnabled, 0);
            }
        }
    }

    public static bool MusicEnabled
    {
        get
        {
            // Uses the same encoding as SoundsEnabled, so Init's default write of 42 and an absent
            // key both read as enabled.
            return !PlayerSafePrefs.HasKey(PrefKey.MusicEnabled) || PlayerSafePrefs.GetInt(PrefKey.MusicEnabled) == 42;
        }
        set
        {
            if (value == true)
            {
                PlayerSafePrefs.SetInt(PrefKey.MusicEnabled, 42);
            }
            else
            {
                PlayerSafePrefs.SetInt(PrefKey.MusicEnabled, 0);
            }
        }    
    }

    public static bool AdsEnabled
    {
        get
        {
            // The encoding is reversed here: a stored 0 means ads are on, and the setter writes -1
            // to turn them off.
            return PlayerSafePrefs.GetInt(PrefKey.AdsEnabled) == 0;
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.AdsEnabled, value ? 0 : -1);
        }
    }

    public static bool HasLearnedAboutZoom
    {
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.HasLearnedAboutZoom, value ? 1 : 0);
        }
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.HasLearnedAboutZoom) == 1;
        }
    }

	static bool? isPPMigrated = null;
    public static bool IsMigratedToPlayerPrefs
    {
        get
        {
			if (isPPMigrated == null)
			{
				// The value is read once from Unity's PlayerPrefs directly, not through
				// PlayerSafePrefs, and then cached for the rest of the session.
				isPPMigrated = PlayerPrefs.GetInt("IsMigratedToPlayerPrefs") == 1;
			}
            return (bool)isPPMigrated;
        }
        set
        {
			// The cache is updated together with the stored pref, so the getter returns the new
			// value without rereading PlayerPrefs.
			isPPMigrated = value;
            PlayerPrefs.SetInt("IsMigratedToPlayerPrefs", value ? 1 : 0);
        }
    }

    public static bool HasLearnedToDrag
    {
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.HasLearnedToDrag, value ? 1 : 0);
        }
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.HasLearnedToDrag) == 1;
        }
    }

    public static bool IsFacebook
    {
        get
        {
            return false;
        }
    }

    public static bool IsKindle
    {
        get
        {
            return false;
        }
    }

    public static int PackageCredits
    {
        get
        {
            // On first read the balance is seeded from initialCredits (9), which calls GetVal and
            // so runs Init if needed. After that only the stored value counts.
            if (!PlayerSafePrefs.HasKey(PrefKey.PackageCredits))
            {
                PlayerSafePrefs.SetInt(PrefKey.PackageCredits, GetVal<int>("initialCredits"));
            }

            return PlayerSafePrefs.GetInt(PrefKey.PackageCredits);
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.PackageCredits, value);
        }
    }

    public static void StartMailComposer(string to, string subj, string body)
    {
        // The caller's subject gets a prefix of display name, version and the platform enum's
        // name, each followed by a space, for example "<name> 1.3 Android ".
        subj = string.Format("{0} {1} {2} ", GetVal<string>("ApplicationDisplayName"), GetVal<string>("AppVersion"), Application.platform.ToString()) + subj;
        EtceteraAndroid.showEmailComposer(to, subj, body, true);
    }

    public static void NavigateBrowserWindow(string url)
    {
    }
}
