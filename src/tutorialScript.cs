/*
 * First tutorial page: the player cycles three writeable tiles until they match three read-only
 * goal tiles. A pointing hand periodically demonstrates a tap on the first writeable blank tile,
 * and each match turns its arrow into a pulsing check mark and locks that tile. Taps come back
 * through TileSetHandler, which plays a sound and a bloom and re-runs CheckIfSolved. Once every
 * tile matches, the hand demo stops and the next button replaces the message. OnBeforeShow resets
 * the page each time it is shown, and OnDismiss stops the repeating demo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroNexLib;
using Extensions;
using UnityEngine;


public class tutorialScript : MonoBehaviourEx
{
    #region Member Variables
	UnityEngine.Transform nextButton;
	UnityEngine.GameObject message;
	List<tile> tiles;
	List<tk2dSprite> arrows;
    bool skipping = false;
	int numTiles = 3;  // only support 3 for now.

	int[] goalValues = { RulesManager.SQUARE_KEY, RulesManager.TRIANGLE_KEY, RulesManager.CIRCLE_KEY };

	UnityEngine.GameObject hand;
	List<bloomScript> blooms;
	int bloomIndex = 0;
	/// <summary>
	/// Exact touch count that skips the tutorial in Update, read from Settings.
	/// </summary>
	int numDebugContacts;
    #endregion

	void Start() 
	{
		numDebugContacts = Settings.GetVal<int>("numDebugContacts");
		if(Settings.IsSmallScreen)
		{
			transform.FindChild("zoomable").localScale = Vector3.one * 1.3f;
		}
		
		hand = transform.FindChild("zoomable/hand").gameObject;
		message = transform.FindChild("zoomable/message").gameObject;
		AnimUtil.SetAlpha(hand.transform, 0);
		nextButton = transform.FindChild("nextButton");
		tiles = new List<tile>();
		arrows = new List<tk2dSprite>();
		blooms = new List<bloomScript>();

		for(int i = 1; i <= 2; i++)
		{
			var b = transform.FindChild("bloom" + i).GetComponent<bloomScript>();
			blooms.Add(b);
			AnimUtil.SetAlpha(b.transform, 0);
		}
		
		for(int i = 0; i < this.numTiles; i++)
		{
			var t = transform.FindChild("zoomable/tile" + i).GetComponent<tile>();
			t.TileSetCallback = TileSetHandler;
			// Limits tap cycling to kinds 3 down to 0 (see tile.IncrementTileKind).
			t.MaxTileType = numTiles;
			t.index = i;
			t.transform.FindChild("overlay").GetComponent<tk2dSprite>().scale = Vector3.one * 0.5f;
			tiles.Add(t);

			var goal = transform.FindChild("zoomable/goal" + i).GetComponent<tile>();
			goal.ReadOnly = true;
			goal.TileKind = goalValues[i];
			goal.transform.FindChild("overlay").GetComponent<tk2dSprite>().scale = Vector3.one * 0.5f;

			arrows.Add(transform.FindChild("zoomable/arrow" + i).GetComponent<tk2dSprite>());
		}

		CheckIfSolved();
	}

	void OnBeforeShow()
	{
		backButton.inst.Show();
		
		headerScript.inst.SetTitle("TUTORIAL");
		skipping = false;
		foreach(var t in this.tiles)
		{
			// UseQuestionMarkForBlank is set before TileKind so the blank tile draws the
			// question-mark sprite.
			t.UseQuestionMarkForBlank = true;
			t.TileKind = RulesManager.BLANK_KEY;
			t.ReadOnly = false;
		}
		foreach(var arrow in this.arrows)
		{
			arrow.SetSprite("dot");
		}

		nextButton.gameObject.SetActive(false);
		message.SetActive(true);

		// Repeats every 3 seconds until CheckIfSolved or OnDismiss cancels it, and the method name
		// string must match exactly.
		InvokeRepeating("FlashEmptyWriteableTiles", 2, 3);
		globals.BackButtonAction = BackHandler;
	}

	public void BackHandler()
	{
		globals.BackButtonAction = null;
		Metrics.CustomEvent("tutorial", "quit via backbutton", 0);
		globals.inst.BackHandler();
	}

	void OnDismiss()
	{
		globals.BackButtonAction = null;
		CancelInvoke("FlashEmptyWriteableTiles");
	}

    void Update()
    {
        if(skipping)
        {
            return;
        }

        // Pressing X, or touching with exactly numDebugContacts fingers, sets
        // HasEverCompletedAGame and jumps to startPanel. The skipping flag keeps this from firing
        // again on later frames.
        if (Input.GetKeyDown (KeyCode.X) || Input.touchCount == numDebugContacts) 
        {
            skipping = true;
			Metrics.CustomEvent("tutorial", "quit via skipping", 0);
			PlayerSafePrefs.SetInt(PrefKey.HasEverCompletedAGame, 1);
			panelScript.Panels["startPanel"].Show(false);
        }
    }

	void TutOneYesHandler()
	{
		print("one it is!");
		panelScript.Panels["tutorialTwoPanel"].Show(false);
	}


	public void TileSetHandler(int index, int tilekind)
	{
		AudioManager.inst.PlayAudio("tileSetClip");

		// Round-robins over the two blooms: the index goes 0, 1, 0, 1.
		var bloom = blooms[bloomIndex++];
		if(bloomIndex == blooms.Count){bloomIndex = 0;}
		bloom.DoBloom(tiles[index].transform.position, ThemeManager.ColorForShape(tilekind), 0.6f);

		CheckIfSolved();
	}

	void CheckIfSolved()
	{
		bool solved = true;
		for(int i = 0; i < numTiles; i++)
		{
			bool tileMatches = tiles[i].TileKind == goalValues[i];
			solved &= tileMatches;
			
			// The dot check makes the check mark, lock and pulse happen only once per tile, even
			// though this runs after every tap.
			if(tileMatches && arrows[i].CurrentSprite.name == "dot")
			{
				arrows[i].SetSprite("green_checkmark");
				tiles[i].ReadOnly = true;
				arrows[i].gameObject.ScaleBy(Vector3.one * 1.1f, 0.15f, 0, iTween.EaseType.linear, iTween.LoopType.pingPong);
			}
		}

		if(solved)
		{
			CancelInvoke("FlashEmptyWriteableTiles");
			nextButton.gameObject.SetActive(true);
			message.SetActive(false);
		}
	}

	void FlashEmptyWriteableTiles()
	{
		// must have this day-dreaming guard
		if(!gameObject.activeSelf)
		{
			return;
		}
		
		// Demonstrates on the first writeable blank tile only, offset so the hand sits below it.
		for(int i = 0; i < tiles.Count; i++)
		{
			if(!tiles[i].ReadOnly && tiles[i].TileKind == RulesManager.BLANK_KEY)
			{
				DoTapDemo(tiles[i].transform.localPosition + new Vector3(15, -230, 0.0f));
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Shows the hand, bobs it 20 units up and back twice, then hides it after one second. Each
	/// move takes 0.1 seconds, starting at 0.2, 0.3, 0.6 and 0.7 seconds.
	/// </summary>
	void DoTapDemo(Vector3 localPos)
	{
		AnimUtil.SetAlpha(hand.transform, 1);
		hand.transform.localPosition = localPos;
		hand.MoveBy(new Vector3(0, 20, 0), 0.1f, 0.2f, iTween.EaseType.linear);
		hand.MoveBy(new Vector3(0, -20, 0), 0.1f, 0.3f, iTween.EaseType.linear);
		hand.MoveBy(new Vector3(0, 20, 0), 0.1f, 0.6f, iTween.EaseType.linear);
		hand.MoveBy(new Vector3(0, -20, 0), 0.1f, 0.7f, iTween.EaseType.linear);
		
		ExecuteAfter(1, ()=>AnimUtil.SetAlpha(hand.transform, 0));
	}
}
