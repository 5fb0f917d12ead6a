/*
 * Rebuilds the carousel on every show from the selected group, with one gift sprite per package,
 * drawn disabled when locked. Each frame, Update works out which item is centred from the
 * carousel's x position and rewrites the info text only when that index changes. The carousel
 * reports a chosen index to PackageSelected. For an unlocked pack it stores the selection in
 * LevelManager and opens the puzzle grid; for a locked one it fills in the confirmation panel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pack list of the selected carousel group: a carousel of gift icons, one per package. Tapping the
/// centred pack opens its puzzle grid, or offers to unlock it with gems when it is locked.
/// </summary>
public class packageChoicePanel : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// This is the spacing between carousel items; Update divides by its x to find the centred
	/// item, so both places use this one value.
	/// </summary>
	private readonly Vector3 itemDelta = new Vector3(400f, 0, 0);
	private Carousel carousel;
	private tk2dTextMesh packInfo;
	private tk2dTextMesh gems;
	private List<Package> packages = new List<Package>();
	private int shownIndex = -1;

	#endregion

	#region Methods

	private void Awake()
	{
		carousel = transform.FindChild("carousel").GetComponent<Carousel>();
		packInfo = transform.FindChild("packInfo").GetComponent<tk2dTextMesh>();
		gems = transform.FindChild("gems").GetComponent<tk2dTextMesh>();
	}

	private void OnBeforeShow()
	{
		backButton.inst.Show();
		CarouselGroup group = LevelManager.SelectedCarouselGroup;
		headerScript.inst.SetTitle("SELECT PACK");
		headerScript.inst.SetupLegend(group.DisplayName);
		Util.UpdateText(gems, string.Format("{0} GEMS", Settings.PackageCredits), ThemeManager.GetColors(ThemeItem.MenuText));

		// Old items are destroyed before Initialize, so no pack from a previously shown group
		// remains.
		Util.DestroyChildren(carousel.transform);
		carousel.Initialize(itemDelta, new Vector3(300f, 300f, 1f), PackageSelected);
		packages = group.Packages;
		foreach (Package p in packages)
		{
			GameObject item = Instantiate(Resources.Load("Sprite")) as GameObject;
			item.GetComponent<tk2dSprite>().SetSprite(p.IsLocked ? "gift_small_disabled" : "gift_small");
			carousel.AddItem(item);
		}
		// Setting -1 forces the next Update to rewrite the info, even if the same index is centred
		// again.
		shownIndex = -1;
	}

	private void OnDismiss()
	{
		globals.BackButtonAction = null;
	}

	private void Update()
	{
		// The carousel sits at -index × spacing when an item is centred.
		int index = Mathf.Clamp(Mathf.RoundToInt(-carousel.transform.localPosition.x / itemDelta.x), 0, packages.Count - 1);
		if (index != shownIndex && packages.Count > 0)
		{
			shownIndex = index;
			Package p = packages[index];
			string info = string.Format("{0}\n{1}\n{2} OF {3} COMPLETED", p.DisplayName,
				LevelManager.GetDifficultyDisplayString(p.Difficulty), p.CompletedCount, p.PuzzleCount);
			if (p.IsLocked)
				info += string.Format("\nLOCKED: {0} GEMS", p.Price);
			Util.UpdateText(packInfo, info, ThemeManager.GetColors(ThemeItem.MenuText));
		}
	}

	private void PackageSelected(int index)
	{
		Package p = packages[index];
		if (!p.IsLocked)
		{
			LevelManager.SelectedPackage = p;
			LevelManager.SelectedBoardType = p.CarouselGroup.BoardType;
			LevelManager.SelectedDifficulty = p.Difficulty;
			LevelManager.SelectedGameMode = GameMode.standard;
			LevelManager.CurrentSequence = p.PuzzleIds;
			LevelManager.IndexInCurrentSequence = 0;
			panelScript.Panels["puzzleChoicePanel"].Show(false);
			return;
		}

		confirmationPanel.header = "UNLOCK PACK";
		// Equal credits are enough. The yes callback deducts the price, clears the lock and goes
		// back.
		if (Settings.PackageCredits >= p.Price)
		{
			confirmationPanel.message = string.Format("USE {0} GEMS?", p.Price);
			confirmationPanel.yesCallback = delegate
			{
				Settings.PackageCredits -= p.Price;
				p.IsLocked = false;
				panelScript.currentPanel.GoBack();
			};
		}
		else
		{
			// With too few gems, the panel shows one button that only goes back.
			confirmationPanel.TwoButtonMode = false;
			confirmationPanel.message = string.Format("YOU NEED {0} GEMS\nYOU HAVE {1}", p.Price, Settings.PackageCredits);
			confirmationPanel.yesCallback = delegate { panelScript.currentPanel.GoBack(); };
		}
		panelScript.Panels["confirmationPanel"].Show(false);
	}

	#endregion
}
