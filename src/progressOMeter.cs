/*
 * Fills a progress display with a name, a percentage, two text columns of statistics and a clipped
 * bar. FillOut writes the label column and the value column one line per stat in the same order,
 * so the nth name lines up with the nth value. It then sizes the bar from PercentComplete.
 */
using System;
using System.Text;
using UnityEngine;

public class progressOMeter : MonoBehaviour
{
    #region Fields

    public bool ShowDifficulty;
    public int PercentComplete;
    public int NumberPuzzlesTotal;
    public int NumberPuzzlesCompleted;

    public string Name = string.Empty;
    public TimeSpan MinPuzzleTime = TimeSpan.Zero;
    public TimeSpan MaxPuzzleTime = TimeSpan.Zero;
    public TimeSpan AvgPuzzleTime = TimeSpan.Zero;
    public TimeSpan TotalPuzzleTime = TimeSpan.Zero;

    #endregion

    #region Methods

    private void SetupBar()
    {
        tk2dClippedSprite fg = transform.FindChild("foreground").GetComponent<tk2dClippedSprite>();
        // The clip width is the fraction shown: a PercentComplete of 40 gives a rectangle 0.4
        // wide. Values outside 0 to 100 are passed through unchanged.
        fg.ClipRect = new Rect(0f, 0f, PercentComplete*0.01f, 1f);
    }

    public void FillOut()
    {
        Util.UpdateText(transform.FindChild("name"), Name);

        Util.UpdateText(transform.FindChild("percentage"), string.Format("{0}%", PercentComplete));

        StringBuilder statsNames = new StringBuilder();
        statsNames.AppendLine("Min time");
        statsNames.AppendLine("Max time");
        statsNames.AppendLine("Avg time");
        statsNames.AppendLine("Total time");
        statsNames.AppendLine("Num puzzles");
        statsNames.AppendLine("Num completed");

        Util.UpdateText(transform.FindChild("statsNames"), statsNames.ToString());

        StringBuilder statsValues = new StringBuilder();
        // Each time is formatted with "-" passed as the fallback text.
        statsValues.AppendLine(Util.TimeStringFromTimeSpan(MinPuzzleTime, "-"));
        statsValues.AppendLine(Util.TimeStringFromTimeSpan(MaxPuzzleTime, "-"));
        statsValues.AppendLine(Util.TimeStringFromTimeSpan(AvgPuzzleTime, "-"));
        statsValues.AppendLine(Util.TimeStringFromTimeSpan(TotalPuzzleTime, "-"));
        statsValues.AppendLine(NumberPuzzlesTotal.ToString());
        statsValues.AppendLine(NumberPuzzlesCompleted.ToString());

        Util.UpdateText(transform.FindChild("statsValues"), statsValues.ToString());

        SetupBar();
    }

    #endregion
}
