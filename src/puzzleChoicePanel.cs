/*
 * Shows a 5 by 5 grid of tiles for the puzzles in the current sequence, lets the player pick one,
 * and starts it. Start builds the tile objects once. Each OnBeforeShow re-reads best times from
 * LevelManager, colors tiles as completed, unplayed or unused, and selects the first unplayed
 * puzzle. Update raycasts on each mouse release: tapping another tile selects it, and tapping the
 * selected tile again loads that puzzle. A drag or zoom help panel may then come before the play
 * panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class puzzleChoicePanel : MonoBehaviourEx
{
    #region Fields

    // for normal 5x5
    private readonly int numCol = 5;
    private readonly int numRow = 5;
    private readonly float cellWidth = 175f;
    private readonly float cellHeight = 175f;
    private Transform grid;
    private tk2dTextMesh puzzleNumber;
    private tk2dTextMesh timeValue;
    private Transform tileglow;
    /// <summary>
    /// Starts at 0, so the first tap on tile 0 before any selection counts as a second tap.
    /// </summary>
    private int selectedIndex;
    /// <summary>
    /// Best time per puzzle in sequence order, where TimeSpan.Zero means not completed. It is
    /// rebuilt on every show.
    /// </summary>
    private List<TimeSpan> times;
    private List<Transform> tiles;
    private float minTime;
    private float maxTime;
    private float cumulativeTime;
    private float cumulativeCount;
    private int nextUnplayedIndex;

    #endregion

    #region Methods

    private void Awake()
    {
        grid = transform.FindChild("grid");
        puzzleNumber = transform.FindChild("grid/puzzleNumber").GetComponent<tk2dTextMesh>();
        timeValue = transform.FindChild("grid/timeValue").GetComponent<tk2dTextMesh>();
    }

    private void Start()
    {
        tileglow = transform.FindChild("grid/glow");
        times = new List<TimeSpan>();
        tiles = new List<Transform>();

        SetupTiles();
    }

    private void OnBeforeShow()
    {
        Util.UpdateTextColor(transform.FindChild("selectPuzzleLabel"), ThemeManager.GetColors(ThemeItem.MenuText));
        Util.UpdateTextColor(puzzleNumber, ThemeManager.GetColors(ThemeItem.MenuText));
        Util.UpdateTextColor(timeValue, ThemeManager.GetColors(ThemeItem.MenuText));
        SetTileColors();
        SelectLastCompletedTile();
        headerScript.inst.SetTitle("SELECT PUZZLE");
        headerScript.inst.SetupLegend(LevelManager.SelectedCarouselGroup.DisplayName, LevelManager.GetDifficultyDisplayString(LevelManager.SelectedPackage.Difficulty));
    }

    private void SetTileColors()
    {
        times.Clear();
        minTime = 0;
        maxTime = 0;
        cumulativeTime = 0;
        cumulativeCount = 0;
        // Zero times are skipped, and minTime uses 0 as "unset", so the first completed time seeds
        // it. Example: times 0, 90 s and 60 s give min 60, max 90, a total of 150 and a count of
        // 2.
        for (int tc = 0; tc < LevelManager.CurrentSequence.Count; tc++)
        {
            TimeSpan puzzleTime = LevelManager.GetBestCompletedPuzzleTime(LevelManager.CurrentSequence[tc]);
            times.Add(puzzleTime);
            if (puzzleTime != TimeSpan.Zero)
            {
                maxTime = Mathf.Max(maxTime, (float) puzzleTime.TotalSeconds);
                if (minTime == 0)
                    minTime = (float) puzzleTime.TotalSeconds;
                minTime = Mathf.Min(minTime, (float) puzzleTime.TotalSeconds);
                cumulativeTime += (float) puzzleTime.TotalSeconds;
                cumulativeCount++;
            }
        }


        float range = Mathf.Abs(maxTime - minTime);

        // Loops over all 25 tiles, not over the sequence length, so slots beyond the sequence get
        // a plain tile at half opacity.
        for (int tc = 0; tc < numRow*numCol; tc++)
        {
            tk2dSprite sprite = tiles[tc].GetComponent<tk2dSprite>();
            if (tc < LevelManager.CurrentSequence.Count)
            {
                if (times[tc] != TimeSpan.Zero)
                {
                    // completed
                    sprite.SetSprite("tile_completed");
                    sprite.color = Color.white;
                }
                else
                {
                    // not completed
                    sprite.SetSprite("tile");
                    sprite.color = ThemeManager.GetColors(ThemeItem.TileBackground);
                }
            }
            else
            {
                // inactive
                sprite.SetSprite("tile");
                Color c = Color.white;
                c.a = 0.5f;
                sprite.color = c;
            }
        }
    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            RaycastHit hit;
            Ray ray = tk2dCamera.inst.camera.ScreenPointToRay(Input.mousePosition);
            bool found = Physics.Raycast(ray, out hit, 100000000.0f);
            if (found && hit.transform.name.StartsWith("tile"))
            {
                // Tile names are "tile_" plus the id given in SetupTiles, so the part after the
                // underscore is the tile index.
                string[] arr = hit.transform.name.Split('_');
                if (arr.Length >= 2)
                {
                    int index = int.Parse(arr[1]);
                    // A second tap on the selected tile acts as Go.
                    if (index != selectedIndex)
                        SelectTile(index);
                    else
                        GoHandler();
                }
            }
        }
    }

    private void SelectLastCompletedTile()
    {
        // Selects the first puzzle without a best time, or the first puzzle if every one is
        // completed.
        for (int tc = 0; tc < times.Count; tc++)
        {
            if (times[tc] == TimeSpan.Zero)
            {
                nextUnplayedIndex = tc;
                SelectTile(tc);
                return;
            }
        }
        nextUnplayedIndex = 0;
        SelectTile(0);
    }

    private void SelectTile(int index)
    {
        // Taps past the end of the sequence select the last puzzle. For example, with 20 puzzles a
        // tap on tile_23 selects index 19.
        if (index >= LevelManager.CurrentSequence.Count)
            index = LevelManager.CurrentSequence.Count - 1;

        selectedIndex = index;
        // update the extra info
        string line1 = string.Format("#{0} of {1}", index + 1, LevelManager.CurrentSequence.Count);
        Util.UpdateText(puzzleNumber, line1);

        string line2 = times[index] == TimeSpan.Zero ? string.Empty : "Best " + Util.TimeStringFromTimeSpan(times[index]);
        Util.UpdateText(timeValue, line2);

        // move the glow square
        tileglow.position = tiles[index].position + new Vector3(0, 0, -0.2f);
    }

    private void GoHandler()
    {
        // selectedIndex is read when the delay ends, so a tile selected within those 0.1 s changes
        // which puzzle loads.
        ExecuteAfter(0.1f, delegate
        {
            LevelManager.IndexInCurrentSequence = selectedIndex;
            LevelManager.LoadNewPuzzle(false);
            board.inst.LoadPuzzleHandler();
            // Drag help is skipped for square3x2 boards, and zoom help appears only on small
            // screens. Each is shown at most once per session through its flag and never once its
            // lesson is learned.
            if (!Settings.HasSeenDragHelpThisSession && !Settings.HasLearnedToDrag && (LevelManager.Current.BoardType != BoardType.square3x2))
            {
                Settings.HasSeenDragHelpThisSession = true;
                panelScript.Panels["dragHelpPanel"].Show(false);
            }
            else if (!Settings.HasLearnedAboutZoom && Settings.IsSmallScreen && !Settings.HasSeenZoomHelpThisSession)
            {
                Settings.HasSeenZoomHelpThisSession = true;
                panelScript.Panels["zoomHelpPanel"].Show(false);
            }
            else
                panelScript.Panels["playPanel"].Show(false);
        });
    }

    private void SetupTiles()
    {
        // Centers the grid on the origin. With 5 columns, integer division makes numCol/2 equal 2,
        // so x starts at -350 and y at 350, and tile centers run from -350 to 350 in steps of 175.
        // An even count would shift by half a cell.
        float x = numCol/2*-cellWidth;
        float y = numRow/2*cellHeight;
        if (numCol%2 == 0)
            x += cellWidth*0.5f;
        if (numRow%2 == 0)
            y -= cellHeight*0.5f;
        float ix = x;
        float iy = y;
        int id = 0;
        GameObject tilePrefab = Resources.Load("puzzleChoiceTile") as GameObject;
        for (int r = 0; r < numRow; r++)
        {
            for (int c = 0; c < numCol; c++)
            {
                GameObject tileObj = Instantiate(tilePrefab) as GameObject;
                tileObj.transform.parent = grid;
                tileObj.transform.localPosition = new Vector3(x, y, 0);
                tileObj.name = "tile_" + id;
                x += cellWidth;
                id++;
                tiles.Add(tileObj.transform);
                BoxCollider bc = tileObj.GetComponent<BoxCollider>();
                // Enlarges each tile's hit area to 1.5 times the prefab's collider size.
                bc.size *= 1.5f;
            }
            y -= cellHeight;
            x = ix;
        }
    }

    #endregion
}
