/*
 * Small shared helpers: a random coin flip, a list-mapping extension, two reversible string
 * transforms, and WaitFor, which runs wait loops as coroutines on one shared component. Each
 * WaitFor method starts its loop on the lazily found or created instance and returns the
 * Coroutine, so a caller can yield on it from inside its own coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;


public static class Rand {	
	/// <summary>
	/// UnityEngine.Random.value lies in [0,1], so this is true in roughly half of calls.
	/// </summary>
	public static bool Bool { get { return UnityEngine.Random.value > 0.5f; }}
}

public static class ExtensionMethods {
	
    /// <summary>
    /// Runs the converter once per item in enumeration order; an empty sequence gives an empty
    /// list.
    /// </summary>
    public static List<To> ConvertAll<To, From>(this IEnumerable<From> items, Func<From, To> converter) {
        var list = new List<To>();
        foreach (var item in items) {
            list.Add(converter(item));
        }
        return list;
    }
	
	/// <summary>
	/// Encoding yields base64 of the UTF-8 bytes with trailing '=' padding removed and "010"
	/// appended; decoding strips that suffix, pads back to a multiple of four and decodes. For
	/// "hi", encoding gives "aGk010", and decoding turns "aGk" back into "aGk=" before converting.
	/// </summary>
	public static string Julius(this string s, bool encode){
		if ( encode ) {
			s = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
			s = Regex.Replace(s,@"=+$",string.Empty);
			return s + "010";
		} 
		s = Regex.Replace(s,"010" + "$",string.Empty);
		if (( s.Length % 4 ) != 0 ) {
			s += new string('=', 4 - s.Length % 4);
		}
		return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(s));       
	}
	
	/// <summary>
	/// Adds shift to each character code and wraps results that leave the char range by adding or
	/// subtracting char.MaxValue; with shift 1, "ab" becomes "bc".
	/// </summary>
	public static string Caesar(this string source, short shift){			
		int maxChar = Convert.ToInt32 (char.MaxValue);
		int minChar = Convert.ToInt32 (char.MinValue);
		char[] buffer = source.ToCharArray();
		for (int i = 0; i < buffer.Length; i++) {
			int shifted = Convert.ToInt32 (buffer[i]) + shift;
			if (shifted > maxChar) {
				shifted -= maxChar;
			}
			else if (shifted < minChar) {
				shifted += maxChar;
			}
			buffer [i] = Convert.ToChar(shifted);
		}
		return new string (buffer);
	}
		
}

public class WaitFor : MonoBehaviour 
{
	private static WaitFor instance = null;
	/// <summary>
	/// An existing WaitFor in the scene is reused; otherwise a new GameObject named WaitForHelper
	/// is created to host the coroutines.
	/// </summary>
	public static WaitFor Instance 
	{
		get{
			// singleton instance method
			if (instance == null) { 
				instance = (WaitFor)FindObjectOfType(typeof(WaitFor));
				if(instance == null) {
					instance = new GameObject("WaitForHelper").AddComponent<WaitFor>();
				}
			}
			return instance; 			
		}
	}

	private static IEnumerator _WaitForKeyDown(KeyCode aKey) {
		while(!Input.GetKeyDown(aKey))
			yield return null;
	}

	private static IEnumerator _WaitForFrameCount(int frameCount) {
		// Ends on the first frame whose Time.frameCount reaches frameCount; a count already
		// reached finishes without waiting.
		while(Time.frameCount< frameCount)
			yield return null;
	}
	
	public static Coroutine KeyDown(KeyCode aKey) {
		return Instance.StartCoroutine(_WaitForKeyDown(aKey));
	}
	
	public static Coroutine FrameCount(int frameCount) {
		return Instance.StartCoroutine(_WaitForFrameCount(frameCount));
	}

	private static IEnumerator _True(Func<bool> callback) {
		while(!callback())
			yield return null;
	}

	/// <summary>
	/// Finishes on whichever comes first: the callback returning true or timeoutInSeconds of scaled
	/// Time.time elapsing. The callback is checked before the clock each frame.
	/// </summary>
	private static IEnumerator _TrueOrTimeout(float timeoutInSeconds, Func<bool> callback) {
		float startTime = Time.time;
		while(!callback() && (Time.time - startTime < timeoutInSeconds) )
			yield return null;
	}
	
	public static Coroutine True(Func<bool> callback) {
		return Instance.StartCoroutine(_True(callback));
	}	
	
	public static Coroutine TrueOrTimeout(float timeoutInSeconds, Func<bool> callback) {
		return Instance.StartCoroutine(_TrueOrTimeout(timeoutInSeconds, callback));
	}	
}
