/*
 * Tracks play statistics and achievement state in PlayerSafePrefs, decides after each puzzle which
 * awards are newly earned, and queues them for reporting to the social game service. The static
 * constructor fills AllAwards once, and every check indexes that dictionary, so each AwardId needs
 * an entry. CheckForAwards runs a fixed sequence of checks; each grant marks the award locally,
 * adds it to CurrentAwards, appends its id to a comma-separated pending list and adds one package
 * credit. RegisterAchievementsWithGameService later drains that list when the user is
 * authenticated, and EnsureServiceAwardedAchievementsAreAlsoGrantedLocally copies completed server
 * achievements back into local flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AwardsManager
{
    #region data persistence
    /// <summary>
    /// Each getter and setter goes straight to PlayerSafePrefs, so every increment is persisted
    /// immediately and there is no in-memory cache.
    /// </summary>
    public static int TilesSet
    {
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.A_TilesSet);
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.A_TilesSet, value);
        }
    }

    public static int MinutesPlayed
    {
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.A_MinutesPlayed);
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.A_MinutesPlayed, value);
        }
    }

    public static int TotalModeratePuzzlesSolved
    {
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.A_TotalModeratePuzzlesSolved);
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.A_TotalModeratePuzzlesSolved, value);
        }
    }

    public static int TotalHardPuzzlesSolved
    {
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.A_TotalHardPuzzlesSolved);
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.A_TotalHardPuzzlesSolved, value);
        }
    }

    public static int TotalEvilPuzzlesSolved
    {
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.A_TotalEvilPuzzlesSolved);
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.A_TotalEvilPuzzlesSolved, value);
        }
    }

    /// <summary>
    /// Pending award ids as enum names joined by commas, for example "tiles_10k,playtime_1"; an
    /// empty string means nothing is waiting to be reported.
    /// </summary>
    public static string ToBeReportedAwardIds
    {
        get
        {
            return PlayerSafePrefs.GetString(PrefKey.AM_ToBeReportedAwardIds);
        }
        set
        {
            PlayerSafePrefs.SetString(PrefKey.AM_ToBeReportedAwardIds, value);
        }
    }

    /// <summary>
    /// Stored as 42 for true and 0 for false; any other stored value reads as false.
    /// </summary>
    public static bool HasUserPermanentlyOptedOutOfSharing
    {
        get
        {
            return PlayerSafePrefs.GetInt(PrefKey.AM_HasUserPermanentlyOptedOutOfSharing) == 42;
        }
        set
        {
            PlayerSafePrefs.SetInt(PrefKey.AM_HasUserPermanentlyOptedOutOfSharing, value ? 42 : 0);
        }
    }

    #endregion
    /// <summary>
    /// Keyed by AwardId and filled once by SetupAwardsList; CheckAward and GrantAward index it
    /// directly, so an absent id would throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<AwardId, Award> AllAwards = new Dictionary<AwardId, Award>();
    /// <summary>
    /// Awards granted since the last CheckForAwards call; GrantFirstUnearnedAchievement appends to
    /// it without clearing it.
    /// </summary>
    public static List<Award> CurrentAwards = new List<Award>();

    /// <summary>
    /// Runs before the first use of any static member, so AllAwards is complete before any check;
    /// an exception from SetupAwardsList surfaces as TypeInitializationException on that first use.
    /// </summary>
    static AwardsManager()
    {
        SetupAwardsList();
    }

    #region puzzle completion methods

    /// <summary>
    /// Read only by the fast-completion checks and never reset here, so callers must set it before
    /// each CheckForAwards.
    /// </summary>
    public static bool WasPuzzleAlreadySolved;

    /// <summary>
    /// Meant to run once per completed puzzle: CheckNumPuzzlesCompletedForGivenDifficulty
    /// increments a counter on every call, so a second call for the same puzzle counts it twice.
    /// LevelManager.Current must be set, since several checks read it.
    /// </summary>
    public static void CheckForAwards()
    {
        CurrentAwards.Clear();

        CheckTotalTimes();
        CheckNumTilesPlayed();
        CheckForFirstPuzzleOfGivenDifficulty();
        CheckNumPuzzlesCompletedForGivenDifficulty();
        CheckFastCompletion();
    }

    private static void CheckTotalTimes()
    {
        // Thresholds are strict and in minutes: 60 minutes played does not earn playtime_1, 61
        // does; playtime_10 needs more than 600.
        CheckAward(AwardId.playtime_1, () => MinutesPlayed > (60 * 1));
        CheckAward(AwardId.playtime_10, () => MinutesPlayed > (60 * 10));
        CheckAward(AwardId.playtime_100, () => MinutesPlayed > (60 * 100));
    }

    private static void CheckNumTilesPlayed()
    {
        CheckAward(AwardId.tiles_10k, () => TilesSet > 10000);
    }

    private static void CheckForFirstPuzzleOfGivenDifficulty()
    {
        // Any completion at the matching difficulty qualifies, so the first such puzzle earns it
        // and later ones are skipped once the award is set.
        CheckAward(AwardId.first_moderate_puzzle, () => LevelManager.Current.Difficulty == Difficulty.moderate);
        CheckAward(AwardId.first_hard_puzzle, () => LevelManager.Current.Difficulty == Difficulty.hard);
        CheckAward(AwardId.first_evil_puzzle, () => LevelManager.Current.Difficulty == Difficulty.evil);
    }

    private static void CheckNumPuzzlesCompletedForGivenDifficulty()
    {
        // Only moderate, hard and evil completions are counted; other difficulties leave all three
        // totals unchanged. The increment comes before the checks below, so the 32nd solve earns
        // its award in the same call.
        if (LevelManager.Current.Difficulty == Difficulty.moderate)
        {
            TotalModeratePuzzlesSolved++;
        }
        else if (LevelManager.Current.Difficulty == Difficulty.hard)
        {
            TotalHardPuzzlesSolved++;
        }
        else if (LevelManager.Current.Difficulty == Difficulty.evil)
        {
            TotalEvilPuzzlesSolved++;
        }

        CheckAward(AwardId.moderate_32_puzzles, () => TotalModeratePuzzlesSolved >= 32);
        CheckAward(AwardId.moderate_64_puzzles, () => TotalModeratePuzzlesSolved >= 64);
        CheckAward(AwardId.hard_32_puzzles, () => TotalHardPuzzlesSolved >= 32);
        CheckAward(AwardId.hard_64_puzzles, () => TotalHardPuzzlesSolved >= 64);
        CheckAward(AwardId.evil_32_puzzles, () => TotalEvilPuzzlesSolved >= 32);
        CheckAward(AwardId.evil_64_puzzles, () => TotalEvilPuzzlesSolved >= 64);
    }

    private static void CheckFastCompletion()
    {
        // Needs a hard puzzle on a board other than square3x2 or square4x2, not solved before,
        // finished in under 7 minutes: 6:59 qualifies, 7:00 does not.
        CheckAward(
            AwardId.solved_hard_fast,
            () => LevelManager.Current.Difficulty == Difficulty.hard
                && LevelManager.Current.BoardType != BoardType.square3x2
                && LevelManager.Current.BoardType != BoardType.square4x2
                && !WasPuzzleAlreadySolved
                && LevelManager.Current.ElapsedTime < new TimeSpan(0, 7, 0)
        );

        // Same rule for evil puzzles, with a 10 minute limit.
        CheckAward(
            AwardId.solved_evil_fast,
        () => LevelManager.Current.Difficulty == Difficulty.evil
            && LevelManager.Current.BoardType != BoardType.square3x2
            && LevelManager.Current.BoardType != BoardType.square4x2
            && !WasPuzzleAlreadySolved
            && LevelManager.Current.ElapsedTime < new TimeSpan(0, 10, 0)
        );
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so the callback is never evaluated for an award already
    /// earned.
    /// </summary>
    private static void CheckAward(AwardId id, Func<bool> checkForAwardCallback)
    {
        if (!AllAwards[id].Awarded && checkForAwardCallback())
        {
            GrantAward(id);
        }
    }
    #endregion
    #region helper methods

    /// <summary>
    /// This Awarded check also covers GrantFirstUnearnedAchievement, which calls here without
    /// CheckAward; a repeat grant changes nothing and adds no credit.
    /// </summary>
    private static void GrantAward(AwardId id)
    {
        Award award = AllAwards[id];
        if (!award.Awarded)
        {
            award.Awarded = true;
            CurrentAwards.Add(award);
            AddToBeReportedAwardIds(id);
            Settings.PackageCredits++;
        }
    }

    /// <summary>
    /// Grants at most one award, the first unearned one in the dictionary's enumeration order, then
    /// tries to report everything pending; if every award is earned, only the report runs.
    /// </summary>
    public static void GrantFirstUnearnedAchievement()
    {
        foreach (Award award in AllAwards.Values)
        {
            if (!award.Awarded)
            {
                GrantAward(award.Id);
                break;
            }
        }

        RegisterAchievementsWithGameService();
    }

    /// <summary>
    /// Clears every award flag, statistic, the opt-out flag and the pending list; CurrentAwards and
    /// Settings.PackageCredits are left unchanged.
    /// </summary>
    public static void DeleteAwardHistory()
    {
        foreach (Award award in AllAwards.Values)
        {
            award.Awarded = false;
        }

        TilesSet = 0;
        MinutesPlayed = 0;
        TotalModeratePuzzlesSolved = 0;
        TotalHardPuzzlesSolved = 0;
        TotalEvilPuzzlesSolved = 0;
        HasUserPermanentlyOptedOutOfSharing = false;
        ToBeReportedAwardIds = string.Empty;
    }
    #endregion
    #region setup

    private static void SetupAwardsList()
    {
        Debug.Log("SetupAwardsList");

        AllAwards.Add(AwardId.tiles_10k, new Award() { Title = "10k Club", Description = "10000 tiles set" });
        AllAwards.Add(AwardId.playtime_1, new Award() { Title = "Tick Tock", Description = "1 hour played" });
        AllAwards.Add(AwardId.playtime_10, new Award() { Title = "A Day's Work", Description = "10 hours played" });
        AllAwards.Add(AwardId.playtime_100, new Award() { Title = "One Paycheck", Description = "100 hours played" });
        AllAwards.Add(AwardId.first_moderate_puzzle, new Award() { Title = "The Mod Squad", Description = "solved first moderate puzzle" });
        AllAwards.Add(AwardId.first_hard_puzzle, new Award() { Title = "Hard as Nails", Description = "solved first hard puzzle" });
        AllAwards.Add(AwardId.first_evil_puzzle, new Award() { Title = "Evil is Nothing", Description = "solved first evil puzzle" });
        AllAwards.Add(AwardId.moderate_32_puzzles, new Award() { Title = "Mod Mojo", Description = "Solved 32 moderate puzzles" });
        AllAwards.Add(AwardId.moderate_64_puzzles, new Award() { Title = "Mod Master", Description = "Solved 64 moderate puzzles" });
        AllAwards.Add(AwardId.hard_32_puzzles, new Award() { Title = "Hardy", Description = "Solved 32 hard puzzles" });
        AllAwards.Add(AwardId.hard_64_puzzles, new Award() { Title = "Hardiest", Description = "Solved 64 hard puzzles" });
        AllAwards.Add(AwardId.evil_32_puzzles, new Award() { Title = "Overcomer", Description = "Solved 32 evil puzzles" });
        AllAwards.Add(AwardId.evil_64_puzzles, new Award() { Title = "Overcomerest", Description = "Solved 64 evil puzzles" });
        AllAwards.Add(AwardId.solved_hard_fast, new Award() { Title = "Hard and Fast", Description = "solved hard puzzle on first try in < 7 minutes" });
        AllAwards.Add(AwardId.solved_evil_fast, new Award() { Title = "Quick Silver", Description = "solved evil puzzle on first try in < 10 minutes" });

        // Catches an AwardId with no entry above; a duplicated Add would already have thrown
        // ArgumentException.
        if (Enum.GetValues(typeof(AwardId)).Length != AllAwards.Count)
        {
            throw new InvalidOperationException("missing awards");
        }

        // Ids are copied from the keys because Award.Awarded builds its prefs key from Id, which
        // must be set before any award state is read.
        foreach (AwardId id in AllAwards.Keys)
        {
            AllAwards[id].Id = id;
        }
    }
    #endregion
    #region social methods

    /// <summary>
    /// Returns quietly when nothing is pending or the user is not authenticated, so the ids stay
    /// queued for a later call. Each id is reported separately; a failure only logs a metric and
    /// leaves the id queued.
    /// </summary>
    public static void RegisterAchievementsWithGameService()
    {
        Debug.Log("RegisterAchievementsWithGameService - 1");

        if (string.IsNullOrEmpty(ToBeReportedAwardIds))
        {
            return;
        }

        Debug.Log("RegisterAchievementsWithGameService - 2");

        if (!Social.localUser.authenticated)
        {
            return;
        }

        Debug.Log("RegisterAchievementsWithGameService - 3");

        // RemoveEmptyEntries drops empty pieces from stray commas; the list is built before the
        // loop, so callbacks that rewrite ToBeReportedAwardIds do not change the iteration.
        List<string> awards = new List<string>(ToBeReportedAwardIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

        foreach (string awardIdString in awards)
        {
            Debug.Log("RegisterAchievementsWithGameService - 4");
            // Enum.Parse throws ArgumentException for a name that is not an AwardId member, which
            // stops the remaining reports.
            AwardId awardId = (AwardId)Enum.Parse(typeof(AwardId), awardIdString);

            SocialManager.ReportAchievementCompleteByAwardName(awardId, (success) =>
            {
                Debug.Log("Callback from ReportAchievementCompleteByAwardName: " + success);
                if (success)
                {
                    Metrics.CustomEvent("award grant success", awardId.ToString());
                    // Removal rereads the stored list when the callback runs, so ids added
                    // meanwhile are kept.
                    RemoveToBeReportedAwardIds(awardId);
                }
                else
                {
                    Metrics.CustomEvent("award grant failed", awardId.ToString());
                }
            });
        }
    }

    /// <summary>
    /// Example: an empty list plus tiles_10k gives "tiles_10k"; adding playtime_1 then gives
    /// "tiles_10k,playtime_1". No duplicate check is made here.
    /// </summary>
    private static void AddToBeReportedAwardIds(AwardId awardId)
    {
        if (string.IsNullOrEmpty(ToBeReportedAwardIds))
        {
            ToBeReportedAwardIds = awardId.ToString();
        }
        else
        {
            ToBeReportedAwardIds = ToBeReportedAwardIds + "," + awardId;
        }
        Debug.Log("ToBeReportedAwardIds: " + ToBeReportedAwardIds);
    }

    /// <summary>
    /// List.Remove drops only the first matching entry; an absent id leaves the ids as they were.
    /// </summary>
    private static void RemoveToBeReportedAwardIds(AwardId awardId)
    {
        List<string> awards = new List<string>(ToBeReportedAwardIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        string award = awardId.ToString();

        if (awards.Contains(award))
        {
            awards.Remove(award);
        }

        if (awards.Count == 0)
        {
            ToBeReportedAwardIds = string.Empty;
        }
        else
        {
            ToBeReportedAwardIds = string.Join(",", awards.ToArray());
        }
    }

    /// <summary>
    /// Only raises local flags: a server achievement at 99 percent or more marks the matching award
    /// earned, without touching CurrentAwards, the pending list or credits, and no local award is
    /// cleared here.
    /// </summary>
    public static void EnsureServiceAwardedAchievementsAreAlsoGrantedLocally()
    {
        // Load achievements from the server and reconcile deleted local data
        Social.LoadAchievements((achievements) =>
        {
            List<IAchievement> achievementsCopy = new List<IAchievement>(achievements);
            Debug.Log("EnsureServiceAwardedAchievementsAreAlsoGrantedLocally");
            foreach (AwardId awardId in AllAwards.Keys)
            {
                // The cast throws InvalidCastException if the active platform does not implement
                // ISocialPlatformEx.
                string nativeId = ((ISocialPlatformEx)Social.Active).GetServiceAchievementNameFromAwardId(awardId);
                Debug.Log("ESA-A");
                IAchievement achievement = achievementsCopy.Find((ach) => ach.id == nativeId);
                if (achievement != null)
                {
                    Debug.Log("ESA-B");
                    if (achievement.percentCompleted >= 99)
                    {
                        Debug.Log("ESA-C");
                        AllAwards[awardId].Awarded = true;
                    }
                }
            }
        });
    }
    #endregion
}
