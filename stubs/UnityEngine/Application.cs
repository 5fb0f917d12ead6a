// Stands in for Unity 4's Application, Screen, PlayerPrefs and Debug. Settings come from environment
// variables: UNITY_PLATFORM, UNITY_DATA_PATH, UNITY_OFFLINE, UNITY_SCREEN, UNITY_DPI (UNITY_RESOURCES: Resources).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer, WindowsPlayer }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum LogType { Error, Warning, Log }

	public class Application
	{
		/// <summary>
		/// Defaults to 30 here; Unity's default is -1, which leaves the platform's own rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = 30;
		internal static int Fps { get { return targetFrameRate > 0 ? targetFrameRate : 30; } }

		public static RuntimePlatform platform { get { return (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Env("UNITY_PLATFORM") ?? "Android", true); } }

		public static string persistentDataPath
		{
			get
			{
				string path = Env("UNITY_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "unity-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static NetworkReachability internetReachability
		{
			get { return Env("UNITY_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static bool isWebPlayer { get { return false; } }
		public static string absoluteURL { get { return ""; } }
		public static int loadedLevel { get { return 0; } }

		// The console player ends after the current command and sends OnApplicationQuit.
		public static void Quit() { PlayerLoop.quitting = true; }

		// There are no scene files here: every load fails the way Unity fails for a level not in the build.
		public static void LoadLevel(int index) { Debug.LogError("Level " + index + " couldn't be loaded because there are no scene files in this build."); }
		public static void LoadLevelAdditive(string name) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); }

		internal static string Env(string name)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? null : v;
		}
	}

	public class Screen
	{
		public static int width { get { return Size(0); } }
		public static int height { get { return Size(1); } }
		public static float dpi { get { return float.Parse(Application.Env("UNITY_DPI") ?? "132", CultureInfo.InvariantCulture); } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		static int Size(int i) { return int.Parse((Application.Env("UNITY_SCREEN") ?? "768x1024").Split('x')[i]); }
	}

	public class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// A key/value store written through to PlayerPrefs.json under persistentDataPath; a value read with
	// another type than it was stored with gives the default, as in Unity.
	public class PlayerPrefs
	{
		static Dictionary<string, string> store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Store
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return store;
			}
		}

		static void Put(string key, char kind, string value)
		{
			Store[key] = kind + ":" + value;
			// Each set writes the file at once, whereas Unity keeps changes in memory until
			// PlayerPrefs.Save is called or the application quits.
			Save();
		}

		static string Get(string key, char kind)
		{
			string v;
			return Store.TryGetValue(key, out v) && v[0] == kind ? v.Substring(2) : null;
		}

		static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(store)); }

		public static bool HasKey(string key) { return Store.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Store.Remove(key))
				Save();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Put(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Put(key, 's', value); }

		internal static void Reset() { store = null; }
	}

	// Logs go to standard error.
	public class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}
}
