/*
 * Draws one board-type button in the selection list: its title, key legend, theme colors and a row
 * of gift icons, one per package, each locked or unlocked. The creating panel sets the public
 * fields and calls SetPackageStatuses. Start then sizes the collider and builds the gifts once
 * from those statuses, so the statuses must be in place before Start runs. FillOut reapplies the
 * text and colors whenever it is called.
 */
using UnityEngine;

public class puzzleTypeChoiceButton : MonoBehaviour
{
    #region Fields

    public bool ShowDifficulty;
    public int PercentComplete;
    public int NumberPuzzlesTotal;
    public int NumberPuzzlesCompleted;
    private Transform legend;
    private Transform nameText;
    public string Title = string.Empty;
    public int packageCount = 4;
    public int[] adjacentKeys;
    public int[] looseKeys;
    private readonly float barWidth = 280f;
    private readonly float backgroundHeight = 65;
    private tk2dSprite buttonBackground;
    private tk2dSprite buttonBackground2;

    #endregion

    #region Methods

    private void Awake()
    {
        legend = transform.FindChild("legend");
        nameText = transform.FindChild("name");
        buttonBackground = transform.FindChild("background").GetComponent<tk2dSprite>();
        buttonBackground2 = transform.FindChild("background2").GetComponent<tk2dSprite>();
    }

    private void Start()
    {
        SetupCollider();
        SetupPackages();
    }

    public void FillOut()
    {
        Util.UpdateText(nameText, Title, ThemeManager.GetColors(ThemeItem.MenuButtonText));

        legend.GetComponent<legend>().Populate(looseKeys, adjacentKeys);

        buttonBackground.color = ThemeManager.GetColors(ThemeItem.MenuButton);
        buttonBackground2.color = ThemeManager.GetColors(ThemeItem.MenuLegendBackground);
    }

    private void SetupCollider()
    {
        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc == null)
            bc = gameObject.AddComponent<BoxCollider>();

        // Four times a slightly enlarged bar: 280 × 1.1 × 4 = 1232 wide and 65 × 1.3 × 4 = 338
        // high, centered 50 units below the pivot.
        bc.size = 4*new Vector3(barWidth*1.1f, backgroundHeight*1.3f, 1.0f);
        bc.center = new Vector3(0, -50, 0);
    }

    #endregion

    /// <summary>
    /// One entry per package in the group, where true means locked.
    /// </summary>
    private System.Collections.Generic.List<bool> PackageLockedStatuses = new System.Collections.Generic.List<bool>();

    private void SetupPackages()
    {
        Transform packagesContainer = this.transform.FindChild("gifts");
        // Old gifts are removed first, so a second call does not stack icons.
        Util.DestroyChildren(packagesContainer);

        float dx = 110f;
        // Starts left by the full count of spacings. Four packages give x = -440, -330, -220 and
        // -110, all left of center.
        float x = -PackageLockedStatuses.Count*dx;
        foreach (bool packageIsLocked in PackageLockedStatuses)
        {
            GameObject giftPrefab = Resources.Load("Sprite") as GameObject;
            GameObject cloneGO = Instantiate(giftPrefab) as GameObject;
            tk2dSprite sprite = cloneGO.GetComponent<tk2dSprite>();
            sprite.scale = Vector3.one*0.9f;
            sprite.SetSprite(packageIsLocked ? "gift_small_disabled" : "gift_small");
            cloneGO.transform.parent = packagesContainer;
            cloneGO.transform.localPosition = new Vector3(x, 0, -0.3f);

            x += dx;
        }
    }

    public void SetPackageStatuses(CarouselGroup cg)
    {
        // Clearing first means repeated calls do not duplicate entries. Icons already built stay
        // unchanged until SetupPackages runs again.
        PackageLockedStatuses.Clear();
        foreach (var package in cg.Packages)
        {
            PackageLockedStatuses.Add(package.IsLocked);
        }
    }
}
