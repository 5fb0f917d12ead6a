/*
 * Loops a drag tutorial animation until OnDismiss stops the coroutine. In each pass a hand fades
 * in and slides down, two squares appear in turn, and the hand fades out. Start caches the hand,
 * the two sprites and the hand's start position, and coShowHelp resets them at the top of every
 * pass.
 */
using UnityEngine;
using System.Collections;

public class dragHelpPanel : MonoBehaviour {

	Transform hand; 
	tk2dSprite square1, square2;
	Vector3 handStartPos;


	// Use this for initialization
	void Start () {
		hand = transform.FindChild("hand");
		square1 = transform.FindChild("square1").GetComponent<tk2dSprite>();
		square2 = transform.FindChild("square2").GetComponent<tk2dSprite>();
		handStartPos = hand.transform.localPosition;
	}
	
	void OnBeforeShow() {
		headerScript.inst.SetTitle("TIP");
		StartCoroutine(coShowHelp());
	}


	IEnumerator coShowHelp() {

		hand.transform.localPosition = handStartPos;
		// Uses the heart shape's theme color with zero alpha, so raising alpha later shows the
		// squares in that color.
		Color clear = ThemeManager.ColorForShape(SquareShape.heart);
		clear.a = 0f;
		square1.color = clear;
		square2.color = clear;

		yield return new WaitForSeconds(0.5f);

		while (true) {
			//Setup
			hand.transform.localPosition = handStartPos;
			square1.color = clear;
			square2.color = clear;

			hand.transform.SetAlpha(0f);
			yield return new WaitForSeconds(0.5f);

			hand.transform.SetAlpha(1f);
			yield return new WaitForSeconds(0.4f);

			// Moves the hand 300 units down in local space, and the squares are revealed while it
			// travels.
			hand.gameObject.MoveByLocal(
					new Vector3(0, -300, 0),
				0.4f, 0, iTween.EaseType.linear,
				o => {}
			);
			yield return new WaitForSeconds(0.15f);

			square1.transform.SetAlpha(1f);
			yield return new WaitForSeconds(0.15f);

			square2.transform.SetAlpha(1f);
			yield return new WaitForSeconds(0.4f);

			hand.transform.SetAlpha(0f);
			// The waits in one pass add up to 0.5 + 0.4 + 0.15 + 0.15 + 0.4 + 1.5 = 3.1 seconds.
			yield return new WaitForSeconds(1.5f);

		}

	}

	void OnDismiss() {
		StopAllCoroutines();
	}


	void PlayHandler() {
		panelScript.Panels["playPanel"].Show(false, false);
	}
}
