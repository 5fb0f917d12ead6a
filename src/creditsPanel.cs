/*
 * Plays a credits sequence on a panel. Each name in messages is shown one at a time in a text
 * child: faded out, replaced and faded in, followed by a closing line, after which the start panel
 * is shown. Start caches the two text children and sorts the names. OnBeforeShow starts the
 * coroutine and OnDismiss stops it, so leaving early cuts the sequence off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class creditsPanel : MonoBehaviour {

	Transform creditsText, thanksText;
	List<String> messages = new List<String> {
		"avery", 
		"blake", 
		"casey", 
		"dana", 
		"emery", 
		"finley", 
		"harper", 
		"kendall", 
		"morgan",
		"quinn"
	};

	// Use this for initialization
	void Start () {
		creditsText = transform.FindChild("text");
		thanksText = transform.FindChild("thanksText");
		Util.UpdateText(creditsText, string.Empty);
		// Sorted with the default string comparer, so the order written above does not decide the
		// display order.
		messages.Sort();
	}
	
	void OnBeforeShow() {
		headerScript.inst.SetTitle("CREDITS");
		StartCoroutine(coShowCredits());
	}

	void OnDismiss() {
		StopAllCoroutines();
	}

	IEnumerator coShowCredits() {
		// This fade is not yielded, so the thanks text fades in alongside the first name rather
		// than before it.
		StartCoroutine(AnimUtil.coFade(thanksText, 0f, 1f, 0.5f));
		foreach(var message in messages) {
			yield return StartCoroutine(AnimUtil.coFade(creditsText, 1f, 0f, 0.2f));
			Util.UpdateText(creditsText, message);
			yield return StartCoroutine(AnimUtil.coFade(creditsText, 0f, 1f, 0.5f));
			// Each name holds for one second after its fade-in before the next fade-out starts.
			yield return new WaitForSeconds(1f);
		}
		StartCoroutine(AnimUtil.coFade(thanksText, 1f, 0f, 0.2f));
		yield return StartCoroutine(AnimUtil.coFade(creditsText, 1f, 0f, 0.2f));
		Util.UpdateText(creditsText, "thanks\nfor\nplaying!");
		yield return StartCoroutine(AnimUtil.coFade(creditsText, 0f, 1f, 0.5f));
		yield return new WaitForSeconds(3f);
		
		panelScript.Panels["startPanel"].Show(false, true);

	}

	void DoneHandler() {
		panelScript.Panels["startPanel"].Show(false, true);
	}

}
