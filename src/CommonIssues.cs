/*
 * Draws an immediate-mode GUI screen of notes about porting concerns. The screen lists the
 * contents of a Hashtable filled in Awake, shows a StringBuilder.AppendFormat sample and adds
 * several text labels. Awake also schedules a repeating log of time since the level loaded and
 * stores a random int in PlayerPrefs. OnGUI rebuilds every label on each GUI event, reading the
 * table and the shared _spacing field.
 */
using UnityEngine;
using System.Text;
using System.Collections;

public class CommonIssues : MonoBehaviour
{

	public GUISkin _guiSkin;
	/// <summary>
	/// Keys are of mixed types: three strings and the main camera, whose value is this component,
	/// and OnGUI prints both through ToString.
	/// </summary>
	Hashtable _hashTable = new Hashtable();
	public float _spacing = 25f;

	void Awake()
	{
		_hashTable["Fling Theory"] = "Is Out on Win8 and WP8";
		_hashTable["Avoid Using"] = "Hashtable";
		_hashTable["If You Have Libraries"] = "You Can Fix It";
		_hashTable[Camera.main] = this;

		// The first call comes after 5 seconds, then one every 5 seconds.
		InvokeRepeating("LogAtIntervals", 5, 5);

		// Setting a random value for the int, so the build does not use the prebuild value
		PlayerPrefs.SetInt("PlayerPrefsInt", Random.Range(int.MinValue, int.MaxValue));
	}

	void OnGUI()
	{
		GUI.skin = _guiSkin;

		string xamlMessage = "Use Xaml Builds\n - Allows Extended Splash Screen\n - Allows Ad Duplex and other XAML manipulation";

		GUILayout.Label(xamlMessage);

		GUILayout.Space(_spacing);

		GUILayout.Label("Hashtable values (this will break the build): ");

		foreach (DictionaryEntry entry in _hashTable)
		{
			GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
			GUILayout.Label("Key: " + entry.Key.ToString(), GUILayout.Width(400));
			GUILayout.Label("Value: " + entry.Value.ToString(), GUILayout.Width(400));
			GUILayout.EndHorizontal();
		}

		GUILayout.Space(_spacing);

		string fling = "Fling Theory";
		int rating = 5;

		GUILayout.Label("Example of String.Format() and StringBuilder changes. " +
			"The following won't compile to Windows Store Apps:");

		StringBuilder sb = new StringBuilder();
		// With fling and rating as set above this produces "[Fling Theory is] Very cool!
		// Addictive. - 5 stars.".
		sb.AppendFormat("[{0} is] Very cool! Addictive. - {1} stars.", fling, rating);

		GUILayout.Label(sb.ToString());

		GUILayout.Space(_spacing);

		GUILayout.Label("SHA1 Example of System.Security moving to Windows.Security");

		GUILayout.Label("MD5 can be found by searching for 'Silverlight MD5 implementation'");

		GUILayout.Space(_spacing);

		GUILayout.Label("Once this is solved, move to Visual Studio....!2");
	}

	void LogAtIntervals()
	{
		Debug.Log(Time.timeSinceLevelLoad.ToString() + " has passed");	
	}
}
