/*
 * Key-value settings store with two backends, chosen on every call by
 * Settings.IsMigratedToPlayerPrefs. Before migration, values live in an in-memory Hashtable that
 * Load fills from default.sav in the persistent data path and SaveIfDirty writes back with
 * BinaryFormatter; after migration, calls go straight to PlayerPrefs. EnsureMigrated copies the
 * table into PlayerPrefs once, so Load has to run first for values to carry over.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;


public class SaveGame {
	
	private static SaveGame _instance;
	private Hashtable saveData;
	private bool isDirty;
	private static double timeOfLastSave;

	
	/// <summary>
	/// Registers itself as the shared instance; the instance getter relies on this side effect
	/// rather than on the value of its own new expression.
	/// </summary>
	private SaveGame () {
		_instance = this;
		saveData = new Hashtable ();
	}
	
	private static SaveGame instance {
		get {
			if (_instance == null) {
				new SaveGame ();
			}		
			return _instance;
		}
	}

	static bool HasSaveFile()
	{
		return Exists("default.sav");
	}

	/// <summary>
	/// Returns at once when the flag is already set. Keys ending in "_check" or "used_key" are
	/// skipped, and the flag is set even when no save file exists.
	/// </summary>
	public static void EnsureMigrated()
	{
		UnityEngine.Debug.Log("IsMigratedToPlayerPrefs1: " + Settings.IsMigratedToPlayerPrefs);
		if (Settings.IsMigratedToPlayerPrefs){
			return;
		}
		
		if (HasSaveFile()){
			// Iterates the in-memory table, so only entries already read by Load are copied.
			foreach (string key in instance.saveData.Keys)
			{
				if (!(key.EndsWith("_check") || key.EndsWith("used_key"))){
					MigrateSetting(key);
				}
			}
		}
		
		Settings.IsMigratedToPlayerPrefs = true;
		UnityEngine.Debug.Log("IsMigratedToPlayerPrefs2: " + Settings.IsMigratedToPlayerPrefs);
	}

	/// <summary>
	/// Copies one entry according to its boxed runtime type; values that are not int, float or
	/// string are logged but not copied. Exceptions are swallowed, so one bad entry does not stop
	/// the loop.
	/// </summary>
	static void MigrateSetting(string key)
	{
		try 
		{
			if (key == "PackageCredits"){
				UnityEngine.Debug.Log("migrating PackageCredits #1");
			}
			if (instance.saveData[key] is int){
				if (key == "PackageCredits"){
					UnityEngine.Debug.Log("migrating PackageCredits #2");
				}
				UnityEngine.PlayerPrefs.SetInt(key, (int)instance.saveData[key]);
			}
			else if (instance.saveData[key] is float){
				UnityEngine.PlayerPrefs.SetFloat(key, (float)instance.saveData[key]);
			}
			else if (instance.saveData[key] is string){
				UnityEngine.PlayerPrefs.SetString(key, (string)instance.saveData[key]);
			}	 
 
			UnityEngine.Debug.Log( string.Format("Migrated key: {0} ({1})", key, instance.saveData[key].ToString()));
		}
		catch{}
	}

	public static void DeleteKey(string key){
		if (Settings.IsMigratedToPlayerPrefs){
			UnityEngine.PlayerPrefs.DeleteKey(key);
		}
		else{
			instance.saveData.Remove(key);
			instance.isDirty = true;
		}
	}

	/// <summary>
	/// Matches are collected first because removing from a Hashtable while enumerating its Keys
	/// throws. Only keys in the in-memory table are found, even when DeleteKey then acts on
	/// PlayerPrefs.
	/// </summary>
	public static void DeleteKeysStartingWith(string prefix)
	{
		List<string> keyList = new List<string>();
		
		foreach (string key in instance.saveData.Keys)
		{
			if (key.StartsWith(prefix)) {
				keyList.Add(key);
			}
		}
		
		foreach (string key in keyList)
		{
			DeleteKey(key);
		}
	}
	
	public static bool HasKey  (string key) {
		if (Settings.IsMigratedToPlayerPrefs) {
			return UnityEngine.PlayerPrefs.HasKey(key);
		}
		return instance.saveData.ContainsKey(key);
	}
	
	public static void SetString (string key, string value) {
		if (Settings.IsMigratedToPlayerPrefs) {
			UnityEngine.PlayerPrefs.SetString(key, value);
		}
		else{
			// The Hashtable indexer reads a missing key as null, which is how a new key is told
			// apart from an existing one.
			if ( instance.saveData [ key ] == null){
				instance.saveData.Add ( key, value );
			}
			else {
				instance.saveData [ key ] = value;
			}
			
			instance.isDirty = true;
		}
	}
	
	public static void SetFloat (string key, float value) {
		if (Settings.IsMigratedToPlayerPrefs) {
			UnityEngine.PlayerPrefs.SetFloat(key, value);
		}
		else{
			if ( instance.saveData [ key ] == null){
				instance.saveData.Add ( key, value );
			}
			else {
				instance.saveData [ key ] = value;
			}
			
			instance.isDirty = true;
		}
	}
	
	public static ICollection GetKeys () {
		return instance.saveData.Keys;
	}
	
	/// <summary>
	/// Only replaces the in-memory table; PlayerPrefs is untouched, and the empty table reaches
	/// disk on the next SaveIfDirty.
	/// </summary>
	public static void DeleteAll () {
		instance.saveData = new Hashtable ();
		instance.isDirty = true;
	}
	
	public static void SetInt (string key, int value) {
		if (Settings.IsMigratedToPlayerPrefs) {
			UnityEngine.PlayerPrefs.SetInt(key, value);
		}
		else{
			if ( instance.saveData [ key ] == null){
				instance.saveData.Add ( key, value );
			}
			else {
				instance.saveData [ key ] = value;
			}
			instance.isDirty = true;
		}
	}
	
	
	/// <summary>
	/// Reads the file only while the table is still empty and not migrated, so repeated calls keep
	/// unsaved changes; a missing or empty file leaves an empty table.
	/// </summary>
	public static void Load () {
		if (instance.saveData.Count == 0 && !Settings.IsMigratedToPlayerPrefs) {
			instance.saveData = (Hashtable)LoadFromFile ( "default.sav");
		} 
		if (instance.saveData == null){
			instance.saveData = new Hashtable ();
		}
	}
	
	public static void SaveIfDirty () {
        // Writes at most once per second of Time.time: with the last write at 10.0 and a change at
        // 10.6, this call does nothing, and the change waits for a call made after 11.0.
        if (!Settings.IsMigratedToPlayerPrefs && instance.isDirty && UnityEngine.Time.time - timeOfLastSave > 1) {
			timeOfLastSave = UnityEngine.Time.time;
			Save ();
		}
	}
	
	private static void Save () {
		SaveToFile ( instance.saveData, "default.sav");
		instance.isDirty = false;
	}
	
	public static String GetString ( string key, string defaultValue = "") {
		if (Settings.IsMigratedToPlayerPrefs) {
			return UnityEngine.PlayerPrefs.GetString(key, defaultValue);
		}
		
		if ( instance.saveData[ key ] == null){
			return defaultValue;
		}
		return (String)instance.saveData [ key ];
	}

	public static float GetFloat ( string key, float defaultValue = 0) {
		if (Settings.IsMigratedToPlayerPrefs) {
			return UnityEngine.PlayerPrefs.GetFloat(key, defaultValue);
		}
		
		if ( instance.saveData[ key ] == null){
			return defaultValue;
		}
		// Unboxing needs the stored value to be exactly a float, so a key written with SetInt
		// cannot be read here.
		return (float)instance.saveData [ key ];
	}
	
	public static int GetInt ( string key, int defaultValue = 0) {
		if (Settings.IsMigratedToPlayerPrefs) {
			return UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
		}
		if ( instance.saveData[ key ] == null){
			return defaultValue;
		}
		return (int)instance.saveData[ key ];
	}
	
	public static string GetPath () {
		return UnityEngine.Application.persistentDataPath;
	}

	public static bool Exists(string filename) {
		return File.Exists(GetPath() + "/" + filename);
	}

	/// <summary>
	/// FileMode.Create replaces any existing file, and a missing save directory is created first.
	/// </summary>
	public static void SaveToFile (object data, String filename) {
		String absPath = GetPath ();
		DirectoryInfo saveFolder = new System.IO.DirectoryInfo( absPath );
	
		if ( !saveFolder.Exists ) {
			UnityEngine.Debug.Log ( "Creating save directory" );
			saveFolder.Create ();
		}
		
		Stream stream = new FileStream ( saveFolder.FullName + "/" + filename, FileMode.Create, FileAccess.Write, FileShare.None );
		BinaryFormatter binaryFormatter = new BinaryFormatter ();
		binaryFormatter.Serialize ( stream, data );
		stream.Close ();
	}

	// returns null if the file does not exist
	public static object LoadFromFile (String filename) {
		UnityEngine.Debug.Log ("Load From file " + filename);
		BinaryFormatter binaryFormatter = new BinaryFormatter ();
		String absPath = GetPath ();
		DirectoryInfo saveFolder = new DirectoryInfo ( absPath );
		
		if ( !saveFolder.Exists ) {
			return null;
		}
		
		// Only an exact, case-sensitive name match among the folder's .sav files is accepted.
		FileInfo [] files = saveFolder.GetFiles("*.sav");
		String targetPath = null;
		
		foreach ( FileInfo file in files ) {
			if ( file.Name == filename ) {
				targetPath = file.FullName;
				break;
			}
		}

		if ( targetPath == null ) {
			UnityEngine.Debug.LogWarning ( "Save file not found." );
			return null;
		}
		
		Stream stream = new FileStream ( targetPath, FileMode.Open, FileAccess.Read, FileShare.None );
		if ( stream == null ) {
			return null;
		}
		
		// A zero-length file returns null without attempting deserialization.
		if ( stream.Length > 0 ) {
			object o = binaryFormatter.Deserialize ( stream );
			stream.Close ();
			UnityEngine.Debug.Log ( "Load successful!" );
			
			return o;
		} else {
			UnityEngine.Debug.LogWarning ( "Stream.Length = 0!" );
			stream.Close ();
		}

		return null;
	}
	
}
