/*
 * Builds the scrolling list of board-type buttons, one per carousel group, once the package list
 * has loaded, and opens the package choice panel for the group that was tapped. Start launches a
 * coroutine that waits for PackageManager.PackageListLoaded. Both that coroutine and OnBeforeShow
 * call EnsureListLoaded, whose isListLoaded flag lets the list be built only once, and then
 * refresh every button's text and colors. Each button stores its group index as text in a dataBag,
 * which the press handler parses to find the group again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class puzzleTypeChoicePanel2 : MonoBehaviour
{
    #region Fields

    private ScrollPanel scrollPanel;
    private Transform slidingPanel;
    /// <summary>
    /// Set only when the list is actually built, so an early call leaves it false and a later call
    /// retries.
    /// </summary>
    private bool isListLoaded = false;
    private List<puzzleTypeChoiceButton> buttons = new List<puzzleTypeChoiceButton>();

    #endregion

    #region Methods

    private void Start()
    {
        scrollPanel = transform.FindChild("ScrollPanel").GetComponent<ScrollPanel>();
        slidingPanel = scrollPanel.transform.FindChild("slidingPanel");
        StartCoroutine(WaitForPackageManagerReady());
    }

    private IEnumerator WaitForPackageManagerReady()
    {
        // Suspends until the flag turns true, so the list gets built even if the panel is never
        // shown.
        yield return WaitFor.True(() => PackageManager.PackageListLoaded);
        print("puzzleTypeChoicePanel2: PackageListLoaded");
        EnsureListLoaded();
        UpdateDynamicData();
    }

    /// <summary>
    /// Before the package list loads, EnsureListLoaded leaves the list for WaitForPackageManagerReady
    /// to build.
    /// </summary>
    private void OnBeforeShow()
    {
        backButton.inst.Show();
        EnsureListLoaded();
        UpdateDynamicData();
        headerScript.inst.SetTitle("SELECT BOARD");
        scrollPanel.ReturnToTop();
    }

    private void OnDismiss()
    {
        globals.BackButtonAction = null;
    }

    private void UpdateDynamicData()
    {
        foreach (var button in buttons)
        {
            button.FillOut();
        }
    }

    private void EnsureListLoaded()
    {
        if (!isListLoaded && PackageManager.PackageListLoaded)
        {
            isListLoaded = true;

            {
                // Buttons start at y = -300 and step down by 380. With three groups they sit at
                // -300, -680 and -1060, and y ends at -1440.
                float y = -300f;

                // remove all the buttons

                Util.DestroyChildren(slidingPanel);

                buttons = new List<puzzleTypeChoiceButton>();
                for (int pc = 0; pc < PackageManager.CarouselGroups.Count; pc++)
                {
                    CarouselGroup group = PackageManager.CarouselGroups[pc];
                    GameObject buttonPrefab = Resources.Load("PuzzleTypeChoiceButton") as GameObject;
                    GameObject buttonGO = Instantiate(buttonPrefab) as GameObject;
                    puzzleTypeChoiceButton button = buttonGO.GetComponent<puzzleTypeChoiceButton>();

                    buttons.Add(button);

                    // The group index is stored as a string and parsed back in the press handler.
                    buttonGO.GetComponent<dataBag>().Id = pc.ToString();
                    buttonGO.GetComponent<tk2dButton>().ButtonPressedEvent += puzzleTypeChoicePanel2_ButtonPressedEvent;

                    button.Title = group.DisplayName;
                    button.looseKeys = group.looseKeys;
                    button.adjacentKeys = group.adjacentKeys;
                    button.SetPackageStatuses(group);
                    int numPackages = 0;
                    int numLockedPackages = 0;
                    int numPuzzles = 0;
                    int numCompleted = 0;
                    // Totals come from scanning every package and matching it on its group.
                    foreach (Package pk in PackageManager.Packages)
                    {
                        if (pk.CarouselGroup == group)
                        {
                            numPackages++;
                            if (pk.IsLocked) numLockedPackages++;
                            numPuzzles += pk.PuzzleCount;
                            numCompleted += pk.CompletedCount;
                        }
                    }
                    // A group with zero puzzles is 0% complete.
                    int percentComplete = numPuzzles == 0 ? 0 : (int) (100f*numCompleted/numPuzzles);
                    // The integer cast truncates: 7 of 30 puzzles gives 23.3, stored as 23.
                    button.PercentComplete = percentComplete;
                    button.packageCount = numPackages;

                    buttonGO.transform.parent = slidingPanel;
                    buttonGO.transform.localPosition = new Vector3(4f + 112f, y, -0.1f);
                    y -= 380f;
                }
                // The scroll range comes from the final y. Three groups leave y at -1440, so the
                // second value is 1440 - 800 = 640.
                scrollPanel.Initialize(-200f, -y - 800f);
            }
        }
    }

    private void puzzleTypeChoicePanel2_ButtonPressedEvent(tk2dButton source)
    {
        // ignore touches while scrolling
        if (scrollPanel.IsMoving())
            return;

        // Maps the button back to its carousel group by the index saved at build time. The group
        // reaches the next panel through LevelManager.SelectedCarouselGroup.
        string id = source.GetComponent<dataBag>().Id;
        CarouselGroup group = PackageManager.CarouselGroups[int.Parse(id)];
        print(group.DisplayName);
        LevelManager.SelectedCarouselGroup = group;


        panelScript.Panels["packageChoicePanel"].Show(false);
    }

    #endregion
}
