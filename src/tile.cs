/*
 * A single puzzle cell: it shows its kind as a theme-tinted overlay sprite, cycles that kind when
 * tapped and reports the new value through TileSetCallback, and can show a half-transparent link
 * sprite pointing toward one neighbour. Given cells don't change on a tap; they fade in a lock
 * icon, found two levels up the hierarchy, over the overlay. Read-only cells ignore taps. The
 * TileKind setter is the only place that redraws the overlay, so ReadOnly and
 * UseQuestionMarkForBlank must be set before it for the sprite name to reflect them.
 */
using System;
using Extensions;
using UnityEngine;

public class tile : MonoBehaviourEx
{
	public float TapResetWaitTime = 1f;
	
	bool isOn = true;
	int tileKind;
	tk2dSprite overlay;
	public int index;
	bool readOnly;
	bool isGivenCell;
	tk2dButton button;
	float lastTappedTime;
	Vector3 originalScale;
	Vector3 originalSize;
	public Action<int, int> TileSetCallback;

	public int MaxTileType;
	public bool UseQuestionMarkForBlank;
	GameObject link;
	float linkPosMag;

	/// <summary>
	/// Button and overlay are looked up before ReadOnly and TileKind are assigned, because those
	/// setters write to the button and the overlay.
	/// </summary>
	void Awake()
	{
		if(transform.FindChild("link"))
		{
			link = transform.FindChild("link").gameObject;
		}
		button = GetComponent<tk2dButton>();
		button.targetObject = gameObject;

		overlay = transform.FindChild("overlay").GetComponent<tk2dSprite>();
		originalScale = Vector3.one;
		// SetScale divides the cell size by this 256-unit reference.
		originalSize = Vector3.one * 256f;
		TileKind = RulesManager.BLANK_KEY;
		ReadOnly = false;
	}
	void Start()
	{
		((BoxCollider)collider).size *= 1.2f;
	}
	/// <summary>
	/// Fits the overlay to a cell: a 128-wide cell gives x scale 128/256 = 0.5, so the link sits 64
	/// units from centre and its sprite is scaled to (32, 8, 1).
	/// </summary>
	public void SetScale(float cellWidth, float cellHeight)
	{
		var newOverlayScaleX = (originalScale.x * (cellWidth/originalSize.x));
		var newOverlayScaleY = (originalScale.y * (cellHeight/originalSize.y));
		overlay.scale = new Vector3(newOverlayScaleX, newOverlayScaleY, 1f);
		
		linkPosMag = 128 * newOverlayScaleX;
		link.GetComponent<tk2dSprite>().scale = new Vector3(64, 16 , 1) * newOverlayScaleX;
	}
	public void TilePressHandler()
	{
		if(IsGivenCell)
		{
			var lockIcon = transform.parent.parent.FindChild("lockIcon");
			lockIcon.position = overlay.transform.position + new Vector3(0, 0, -1);
			StartCoroutine(AnimUtil.coFade(lockIcon, 1, 0, 0.7f));
		}
		else if(!ReadOnly)
		{
			// Stops any running scale tween and restores unit scale before changing kind, then
			// reports the new kind to the owner.
			iTween.Stop(gameObject);
			transform.localScale = Vector3.one;
			IncrementTileKind();

			if(TileSetCallback != null)
			{
				TileSetCallback(index, tileKind);
			}
			lastTappedTime = Time.time;
		}
	}

	/// <summary>
	/// The link's active state changes only when it differs from isOn. When on, the link moves
	/// linkPosMag along the direction (any value other than e, w or n is placed as south), and
	/// even-valued directions are rotated by 90 degrees.
	/// </summary>
	public void ToggleLink(bool turnOn, dir d)
	{
		if(link != null)
		{
			// if state changes->change state
			if(isOn != turnOn)
			{
				link.SetActive(turnOn);
				isOn = turnOn;
			}
			// if on, place correctly
			if(isOn)
			{
				var link_pos = Vector3.zero;
				if(d == dir.e)
				{
					link_pos.x = linkPosMag;
				}
				else if(d == dir.w)
				{
					link_pos.x = -linkPosMag;
				}
				else if(d == dir.n)
				{
					link_pos.y = linkPosMag;
				}
				else
				{
					link_pos.y = -linkPosMag;
				}
				link.transform.localPosition = link_pos;
				
				link.transform.localEulerAngles = new Vector3(0, 0, ((int)d % 2 == 0) ? 90 : 0);
				
				// change the color of the link to match tileKind
				if(tileKind != RulesManager.BLANK_KEY)
				{
					var color = ThemeManager.ColorForShape(tileKind);
					color.a = 0.5f;   // arbitrary to make it half transparent
					link.GetComponent<tk2dSprite>().color = color;
				}
			}
		}
	}
	
	public bool IsGivenCell
	{
		get
		{
			return(this.isGivenCell);
		}
		set
		{
			// IsGivenCell and ReadOnly both write targetScale, so whichever is set last decides
			// the press scale.
			isGivenCell = value;
			button.targetScale = (isGivenCell)? 1.0f : 1.1f;
		}
	}

	public bool ReadOnly { 
		get
		{
			return readOnly;
		}
		set{
			readOnly = value;
			button.targetScale = (value)? 1.0f : 1.1f;
		}
	}

	public int TileKind {
		get
		{
			return tileKind;
		}
		set{
			tileKind = value;
			SetOverlayTexture();
			var color = ThemeManager.ColorForShape(tileKind);
			overlay.color = color;
		}
	}

	void SetOverlayTexture()
	{
		string name = GetOverlayTextureNameFromKey(tileKind, ReadOnly, UseQuestionMarkForBlank);
		overlay.SetSprite(name);
	}

	public static string GetOverlayTextureNameFromKey(int key, bool readOnly = false, bool useQuestionMark = false)
	{
		string isReadOnly = (readOnly)? "_noshadow" : "";
		switch(key)
		{
			case RulesManager.HYPER_KEY:
				throw new NotImplementedException();
			
			case RulesManager.DIAMOND_KEY:
				return "pentagon" + isReadOnly;
			
			case RulesManager.SQUARE_KEY:
				return "square" + isReadOnly;
			
			case RulesManager.TRIANGLE_KEY:
				return "triangle" + isReadOnly;
			
			case RulesManager.CIRCLE_KEY:
				return "circle" + isReadOnly;
			
			case RulesManager.BLANK_KEY:
				return (useQuestionMark)? "questionMark" : "empty";
			
			default:
				throw new NotImplementedException();
		}
	}

	public static string GetShapeDisplayName(int k)
	{
		switch(k)
		{
		case RulesManager.HYPER_KEY:
			throw new NotImplementedException();

		case RulesManager.DIAMOND_KEY:
			return "DIAMOND";

		case RulesManager.SQUARE_KEY:
			return "SQUARE";

		case RulesManager.TRIANGLE_KEY:
			return "TRIANGLE";

		case RulesManager.CIRCLE_KEY:
			return "CIRCLE";

		case RulesManager.BLANK_KEY:
			return "BLANK";

		default:
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Steps the kind down by one and wraps below zero. With MaxTileType 3 the cycle is 3, 2, 1, 0,
	/// 3. With MaxTileType 0 it wraps to RulesManager.NumTileTypes instead.
	/// </summary>
	void IncrementTileKind()
	{
		int k = tileKind - 1;
		if(k < 0)
		{
			k = (MaxTileType > 0)? MaxTileType : RulesManager.NumTileTypes;
		}
		TileKind = k;
    }

	/// <summary>
	/// Sets isOn to false along with hiding the link, so a later ToggleLink(true) reactivates it.
	/// The tile then spins with an ease-out-back rotation.
	/// </summary>
	internal void DoVictoryMove()
	{
		link.SetActive(false);
		isOn = false;
		gameObject.RotateBy(new Vector3(0, 0, 1), 1, 0.0f, iTween.EaseType.easeOutBack);
	}
}
