/*
 * UI and scene helpers: a fatal-error dialog spawned from a Resources prefab, an
 * exception-throwing assert, recursive visibility toggles over a transform hierarchy, child
 * destruction, tk2dTextMesh updates and time formatting. Each text setter ends with Commit after
 * changing the mesh's fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public static class Util {

	/// <summary>
	/// Needs a prefab at Resources path controls/ErrorDialog carrying an errorDialogScript; the
	/// error is logged before the dialog is created.
	/// </summary>
	public static void ShowFatalErrorDialog(string message, bool requireExit) {
		Debug.LogError("fatal error: " + message);
		GameObject go = UnityEngine.Object.Instantiate (Resources.Load ("controls/ErrorDialog")) as GameObject;
		go.GetComponent<errorDialogScript>().ShowMessage(message, requireExit);
	}

    public static void Assert(bool condition){
        Assert(condition, String.Empty);
    }

	/// <summary>
	/// Throws a plain Exception carrying the message, which is empty through the one-argument
	/// overload; the check runs in every build.
	/// </summary>
	public static void Assert(bool condition, string message){
		if (!condition){
			throw new Exception(message);
		}
	}

	/// <summary>
	/// Affects direct children only; buttons on deeper descendants keep their state.
	/// </summary>
	public static void SetChildButtonEnablement(GameObject obj, bool state){
		for (int i=0; i<obj.transform.childCount; ++i) {
			tk2dButton button = obj.transform.GetChild(i).GetComponent<tk2dButton>();
			if (button != null){
				button.enabled = state;
			}
		}
	}

	public static void ToggleVisibility(GameObject obj, bool state){
		ToggleVisibility(obj.transform, state);
	}

	/// <summary>
	/// Sets the renderer of obj and of every descendant; a child that has its own children is
	/// visited again through the recursive call.
	/// </summary>
	public static void ToggleVisibility(Transform obj, bool state){
		if (obj.renderer != null) {
			obj.renderer.enabled = state;
		}
		
		for (int i=0; i<obj.childCount; ++i) {
			if (obj.GetChild(i).renderer != null) { 
				obj.GetChild(i).renderer.enabled = state;
			}
			
			if (obj.GetChild(i).childCount > 0) {
				ToggleVisibility(obj.GetChild(i), state);
			}
		}
	}

	/// <summary>
	/// Covers GUITexture and GUIText components of all descendants, but leaves the root itself
	/// unchanged.
	/// </summary>
	public static void ToggleVisibility2(Transform obj, bool state){
		for (int i=0;i<obj.childCount;++i) {
			if (obj.GetChild(i).guiTexture != null) { 
				obj.GetChild(i).guiTexture.enabled = state;
			}
			
			if (obj.GetChild(i).guiText != null) { 
				obj.GetChild(i).guiText.enabled = state;
			}
			
			if (obj.GetChild(i).childCount > 0) {
				ToggleVisibility2(obj.GetChild(i), state);
			}
		}
	}
	

	/// <summary>
	/// Walks from the last child to the first; GameObject.Destroy takes effect at the end of the
	/// frame, so childCount stays the same during the loop.
	/// </summary>
	public static void DestroyChildren(this Transform transform){
		int childCount = transform.childCount;
		
		for (int i = childCount - 1; i >= 0; i--){
			GameObject go = transform.GetChild(i).gameObject;
			GameObject.Destroy(go);
		}
	}
	
	public static void UpdateText(this Transform t, string textString){
		tk2dTextMesh textMesh = t.GetComponent<tk2dTextMesh>();
		UpdateText(textMesh, textString);	
	}

	
	/// <summary>
	/// Zero gives zeroString, and under an hour gives mm:ss, so 125 s is "02:05". Otherwise hours
	/// come from the floored TotalHours, so 3725 s gives "01:02:05" and 26 hours show as
	/// "26:00:00".
	/// </summary>
	public static string TimeStringFromTimeSpan(this TimeSpan ts, string zeroString = "-")
	{
		return ts.TotalSeconds == 0 ? zeroString : ts.TotalHours >= 1 ?
			String.Format("{0:00}:{1:00}:{2:00}", Mathf.FloorToInt((float)ts.TotalHours), ts.Minutes, ts.Seconds) :
			String.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
	}
	
	public static void UpdateText(this tk2dTextMesh textMesh, string textString){
		textMesh.text = textString;
		textMesh.Commit();
	}

	public static void UpdateText(tk2dTextMesh textMesh, string textString, float scale){
		textMesh.text = textString;
		textMesh.scale = Vector3.one * scale;
		textMesh.Commit();
	}

	public static void UpdateText(Transform transform, string textString, Color color){
		UpdateText(transform.GetComponent<tk2dTextMesh>(), textString, color);
	}
	
	public static void UpdateText(tk2dTextMesh textMesh, string textString, Color color){
		textMesh.text = textString;
		textMesh.color = color;
		textMesh.Commit();
	}
	
	
	public static void UpdateTextColor(Transform textTrans, Color color){
		UpdateTextColor( textTrans.GetComponent<tk2dTextMesh>(), color );
	}
	
	public static void UpdateTextColor(this tk2dTextMesh textMesh, Color color){
		textMesh.color = color;
		textMesh.Commit();
	}

	/// <summary>
	/// Parses each string with int.Parse, which throws on text that is not an integer;
	/// StringListToIntArray below does the same.
	/// </summary>
	public static int[] IntListToStringArray(List<string> strings){
		List<int> ints = new List<int>();
		
		foreach (string s in strings){
			ints.Add(int.Parse(s));
		}
		
		return ints.ToArray();
	}

	public static int[] StringListToIntArray(List<string> strings){
		List<int> ints = new List<int>();
		
		foreach (string s in strings){
			ints.Add(int.Parse(s));
		}
		
		return ints.ToArray();
	}

}
