using System.Collections;
using UnityEngine;

namespace Extensions {
}

namespace PriroNexLib {
}

public static class AnimUtil {

	/// <summary>
	/// Sets the alpha, clamped to 0..1, of every tk2d sprite and text mesh on t and below it.
	/// </summary>
	public static void SetAlpha(this Transform t, float alpha) {
		alpha = Mathf.Clamp01(alpha);
		tk2dBaseSprite sprite = t.GetComponent<tk2dBaseSprite>();
		if (sprite != null) {
			Color c = sprite.color;
			c.a = alpha;
			sprite.color = c;
		}
		tk2dTextMesh textMesh = t.GetComponent<tk2dTextMesh>();
		if (textMesh != null) {
			Color c = textMesh.color;
			c.a = alpha;
			Util.UpdateTextColor(textMesh, c);
		}
		for (int i = 0; i < t.childCount; ++i) {
			SetAlpha(t.GetChild(i), alpha);
		}
	}

	/// <summary>
	/// Steps the alpha from 'from' to 'to' once a frame over duration seconds of game time, ending
	/// exactly at 'to'.
	/// </summary>
	public static IEnumerator coFade(Transform t, float from, float to, float duration) {
		for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime) {
			SetAlpha(t, from + (to - from) * elapsed / duration);
			yield return null;
		}
		SetAlpha(t, to);
	}
}
