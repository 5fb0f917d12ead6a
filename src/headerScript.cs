/*
 * Controls the header bar shown above panels: a title, an optional legend group with a difficulty
 * label, and a backwash sprite. Awake publishes the static inst, and Start caches the children and
 * hides the header, so Show, SetTitle and SetupLegend need Start to have run. Show applies theme
 * colors and fades the header in. SetTitle shows it with the legend hidden, and SetupLegend shows
 * the legend and fills it from the selected carousel group.
 */
using UnityEngine;


public class headerScript : MonoBehaviour {
		
	public static headerScript inst;
	tk2dTextMesh title, legendTitle;
	GameObject legend;
	Transform backwash;
	Transform difficultyLabel;

	void Awake() {
		inst = this;
	}

	// Use this for initialization
	void Start () {	
		difficultyLabel = transform.FindChild("difficultyLabel"); 
		title = transform.FindChild("title").GetComponent<tk2dTextMesh>();
		legendTitle = transform.FindChild("legendGroup/legendTitle").GetComponent<tk2dTextMesh>();
		legend = transform.FindChild("legendGroup/legend").gameObject;
		// The header starts hidden, and FindChild below still finds backwash because Transform
		// lookups include inactive children.
		gameObject.SetActive(false);
		backwash = transform.FindChild("backwash");	
	}

	public void Show() {
	
		Util.UpdateTextColor(title, ThemeManager.GetColors(ThemeItem.HeaderText));
		Util.UpdateTextColor(difficultyLabel, ThemeManager.GetColors(ThemeItem.MenuText));
		Util.UpdateTextColor(legendTitle, ThemeManager.GetColors(ThemeItem.MenuText));

		transform.FindChild("bar").GetComponent<tk2dTiledSprite>().color = ThemeManager.GetColors(ThemeItem.BoardbackgroundTexture);
		backwash.GetComponent<tk2dTiledSprite>().color = ThemeManager.GetColors(ThemeItem.BoardbackgroundTexture);
				
		// Clears difficulty text left from an earlier SetupLegend, which sets it again when called
		// afterward.
		Util.UpdateText(difficultyLabel, string.Empty);
		
		gameObject.SetActive(true);
		print("show");
		StartCoroutine(AnimUtil.coFade(transform, 0f, 1f, 0.3f));
		
	}

	public void Dismiss() {
		gameObject.SetActive(false);
	}

	public void SetupLegend(string s, string difficultyText = ""){
		legend.SetActive(true);
		legendTitle.gameObject.SetActive(true);
		backwash.gameObject.SetActive(true);
		Util.UpdateText(legendTitle, s);
		Util.UpdateText(difficultyLabel, difficultyText);
		var group = LevelManager.SelectedCarouselGroup;
		// With no selected carousel group, the legend keeps whatever it showed before.
		if (group != null) {
			legend.GetComponent<legend>().Populate(group.looseKeys, group.adjacentKeys, 0);
		}
	}

	/// <summary>
	/// Only changes the text, without re-showing, fading or touching the legend.
	/// </summary>
	public void SetTitleInstant(string s) {
		Util.UpdateText(title, s);
	}
	
	public void SetTitle(string s) {
		// Calling Show each time restarts the fade and clears the difficulty label.
		Show();
		Util.UpdateText(title, s);
		legend.SetActive(false);
		legendTitle.gameObject.SetActive(false);
		backwash.gameObject.SetActive(false);
	}
	
}
