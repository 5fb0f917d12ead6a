/// <summary>
/// Saved values by PrefKey (stored under the enum member's name) or by a custom string key; all of
/// it goes through SaveGame, which uses PlayerPrefs once migrated.
/// </summary>
public static class PlayerSafePrefs {

	public static bool HasKey(PrefKey key) {
		return SaveGame.HasKey(key.ToString());
	}

	public static void DeleteKey(PrefKey key) {
		SaveGame.DeleteKey(key.ToString());
	}

	public static int GetInt(PrefKey key) {
		return SaveGame.GetInt(key.ToString());
	}

	public static void SetInt(PrefKey key, int value) {
		SaveGame.SetInt(key.ToString(), value);
	}

	public static string GetString(PrefKey key, string defaultValue = "") {
		return SaveGame.GetString(key.ToString(), defaultValue);
	}

	public static void SetString(PrefKey key, string value) {
		SaveGame.SetString(key.ToString(), value);
	}

	public static bool HasCustomKey(string key) {
		return SaveGame.HasKey(key);
	}

	public static void DeleteCustomKey(string key) {
		SaveGame.DeleteKey(key);
	}

	public static int GetCustomInt(string key, int defaultValue = 0) {
		return SaveGame.GetInt(key, defaultValue);
	}

	public static void SetCustomInt(string key, int value) {
		SaveGame.SetInt(key, value);
	}

	public static string GetCustomString(string key) {
		return SaveGame.GetString(key);
	}

	public static void SetCustomString(string key, string value) {
		SaveGame.SetString(key, value);
	}
}
