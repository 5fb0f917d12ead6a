/*
 * Fills the stats screen with one progress meter per carousel group, built from saved puzzle
 * completion times. Start finds the ScrollPanel child and its slidingPanel, and OnBeforeShow
 * depends on both. OnBeforeShow sets the header, has LoadList clear that panel and stack fresh
 * meters down it, then scrolls back to the top. SetMeterDetails walks every package in the group,
 * counting its puzzles and reading each completed one's time in seconds from its "completed_" key.
 */
using UnityEngine;
using System;

public class statsPanel : MonoBehaviour
{
	ScrollPanel scrollPanel;
    Transform slidingPanel;

	// Use this for initialization
	void Start () {
		scrollPanel = transform.FindChild("ScrollPanel").GetComponent<ScrollPanel>();
		slidingPanel = scrollPanel.transform.FindChild("slidingPanel");
	}

	void OnBeforeShow()
	{
		headerScript.inst.SetTitle("STATS");
		LoadList();
		scrollPanel.ReturnToTop();
		print("leaderboard: " + LevelManager.CalcLeaderboardRank());
	}

	void LoadList()
	{
		// Meters go down from y -300 in steps of 1000. With three groups they sit at -300, -1300
		// and -2300, and the final yPos of -3300 reaches Initialize as 3300.
		float yPos = -300f;
		float offset = -1000f;		
		Util.DestroyChildren(slidingPanel);

		foreach (CarouselGroup cg in PackageManager.CarouselGroups)
		{
			GameObject go = Instantiate(Resources.Load("ProgressOMeter")) as GameObject;
			progressOMeter pm = go.GetComponent<progressOMeter>();

			SetMeterDetails(cg, pm);
			
			go.transform.parent = slidingPanel;
			go.transform.localPosition = new Vector3(0f, yPos, -0.1f);
			yPos += offset;
		}

		scrollPanel.Initialize(-200f, -yPos);
	}

	private static void SetMeterDetails(CarouselGroup cg, progressOMeter pm)
	{
		pm.Name = cg.DisplayName;

		// do the math
		int nPuzTotal = 0;
		int nPuzComplete = 0;
		// A zero in fastest or slowest stands for no time seen yet.
		float fastest = 0;
		float slowest = 0;
		float totalElapsed = 0;

		foreach (Package pkg in PackageManager.Packages)
		{
			if (pkg.CarouselGroup == cg)
			{
				foreach (string puzzleid in pkg.PuzzleIds)
				{
					string key = "completed_" + puzzleid;
					if (PlayerSafePrefs.HasCustomKey(key))
					{
						int completionTimeInSeconds = PlayerSafePrefs.GetCustomInt(key);
						if (fastest == 0 || fastest > completionTimeInSeconds)
						{
							fastest = completionTimeInSeconds;
						}

						if (slowest == 0 || slowest < completionTimeInSeconds)
						{
							slowest = completionTimeInSeconds;
						}

						totalElapsed += completionTimeInSeconds;

						nPuzComplete++;
					}

					nPuzTotal++;
				}
			}
		}

		pm.NumberPuzzlesTotal = nPuzTotal;
		pm.NumberPuzzlesCompleted = nPuzComplete;
		// The percent is truncated, so 2 of 3 complete gives 66; a group with no puzzles gives 0
		// instead of dividing by zero.
		pm.PercentComplete = nPuzTotal == 0 ? 0 : (int)(100f * nPuzComplete / nPuzTotal);
		pm.MinPuzzleTime = TimeSpan.FromSeconds(fastest);
		pm.MaxPuzzleTime = TimeSpan.FromSeconds(slowest);
		pm.TotalPuzzleTime = TimeSpan.FromSeconds(totalElapsed);

		// With nothing complete, AvgPuzzleTime is not set.
		if (nPuzComplete > 0)
		{
			pm.AvgPuzzleTime = TimeSpan.FromSeconds(totalElapsed / nPuzComplete);
		}

		pm.FillOut();
	}
}
