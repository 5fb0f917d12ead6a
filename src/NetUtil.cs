using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class NetUtil {

	/// <summary>
	/// Downloads url and keeps the text as fileName in the local data folder. Calls back once: with
	/// the new text, or on failure with the kept copy, or null when there is none.
	/// </summary>
	public static void DownloadFileWithFallback(string url, string fileName, Action<string> callback) {
		WaitFor.Instance.StartCoroutine(coDownload(url, fileName, callback));
	}

	static IEnumerator coDownload(string url, string fileName, Action<string> callback) {
		WWW www = new WWW(url);
		yield return www;

		string folder = Path.Combine(Application.persistentDataPath, Settings.localDataFolder);
		string path = Path.Combine(folder, fileName);
		if (string.IsNullOrEmpty(www.error)) {
			Directory.CreateDirectory(folder);
			File.WriteAllText(path, www.text);
			callback(www.text);
		} else {
			callback(File.Exists(path) ? File.ReadAllText(path) : null);
		}
	}
}
