/*
 * Builds a board under a parent transform: a row-major grid of tile objects centered on the
 * parent, then thin separator lines between boxes, and optionally a resized glass frame. Sizes
 * come from RulesManager's row, column and box counts, and the computed cell size is kept in the
 * static cellWidth and cellHeight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardUtil : MonoBehaviour
{
    public static void SetupLegend(legend legend, int[] looseBlockKeys, int[] adjacentBlockKeys)
    {
        legend.Populate(looseBlockKeys, adjacentBlockKeys, 0);
    }

    public static void SetupBoardObjects(Transform parent, List<tile> tiles, Action<int, int> tileSetCallback, float boardSize, float lineWidth = 2, bool showGlass = false)
    {
        // The tiles list and the parent's children are cleared first, so a rebuild leaves no old
        // tiles; index i equals the list position, row * numCols + col.
        tiles.Clear();
        cellWidth = boardSize / RulesManager.numCols;
        cellHeight = boardSize / RulesManager.numRows;

        Util.DestroyChildren(parent);

        // Centers columns on x = 0: with 9 columns of width 100, (9 / 2) * -100 gives -400, so
        // tiles sit from -400 to 400; with 6 columns of width 150, the -450 gets half a cell
        // added, giving -375 to 375.
        float boardTlx = (RulesManager.numCols / 2) * -cellWidth;
        if (RulesManager.numCols % 2 == 0)
        {
            boardTlx += 0.5f * cellWidth;
        }
        float boardTly = (RulesManager.numRows / 2) * cellHeight;
        if (RulesManager.numRows % 2 == 0)
        {
            boardTly -= 0.5f * cellWidth;
        }

        float x = boardTlx;
        float y = boardTly;

        int i = 0;
        for (int row = 0; row < RulesManager.numRows; row++)
        {
            for (int col = 0; col < RulesManager.numCols; col++)
            {
                GameObject go = Instantiate(Resources.Load("tile")) as GameObject;
                go.transform.parent = parent;
                go.transform.localPosition = new Vector3(x, y, 0);
                go.name = "tile" + i;
                tile thisTile = go.GetComponent<tile>();
                thisTile.SetScale(cellWidth, cellHeight);
                thisTile.TileSetCallback = tileSetCallback;
                thisTile.index = i;
                tiles.Add(thisTile);
                x += cellWidth;
                i++;
            }
            y -= cellHeight;
            x = boardTlx;
        }

        // Create Separator Lines
        float boxWidth = cellWidth * RulesManager.boxWidth;
        float boxHeight = cellHeight * RulesManager.boxHeight;

        // Starting at top, it goes down
        float lineY = (RulesManager.numBoxRows / 2 - 1) * boxHeight;
        // if odd number rows, move it down a lil more
        if (RulesManager.numBoxRows % 2 != 0)
        {
            lineY += 0.5f * boxHeight;
        }

        // One less than box count
        for (int rowLine = 0; rowLine < RulesManager.numBoxRows - 1; rowLine++)
        {
            DrawLine(parent, new Vector3(RulesManager.numBoxCols * boxWidth * 0.245f, lineWidth, 1), new Vector3(0, lineY, -1));
            lineY -= boxHeight;
        }
        // Now columns
        float lineX = (RulesManager.numBoxCols / 2 - 1) * -boxWidth;
        if (RulesManager.numBoxCols % 2 != 0)
        {
            lineX -= 0.5f * boxWidth;
        }
        for (int colLine = 0; colLine < RulesManager.numBoxCols - 1; colLine++)
        {
            DrawLine(parent, new Vector3(lineWidth, RulesManager.numBoxRows * boxHeight * 0.245f, 1), new Vector3(lineX, 0, -1));
            lineX += boxWidth;
        }

        //we want board to work on any size phone
        if (showGlass)
        {
            // Expects siblings named glass and board under the parent's parent; the size factors
            // switch at a boardSize of 1500.
            tk2dSlicedSprite glass = parent.parent.FindChild("glass").GetComponent<tk2dSlicedSprite>();
            glass.dimensions = new Vector2(boardSize * (boardSize >= 1500 ? 1.042f : 1.1f), boardSize * (boardSize >= 1500 ? 1.033f : 1.1f));
            glass.transform.localPosition = parent.parent.FindChild("board").localPosition;
        }
    }

    // Draws in Unity Units
    private static void DrawLine(Transform parent, Vector3 scale, Vector3 pos)
    {
        GameObject line = Instantiate(Resources.Load("line")) as GameObject;
        tk2dSprite lineSprite = line.GetComponent<tk2dSprite>();
        lineSprite.color = ThemeManager.GetColors(ThemeItem.BoardGridLines);
        lineSprite.scale = scale;
        line.transform.parent = parent;
        line.transform.localPosition = pos;
    }

    public static float cellWidth;
    public static float cellHeight;
}
