using System.Collections; // For IEnumerator

// NOTE: this file was auto-generated; do not edit directly.
// Regenerate by running GenumParse.

public enum PrefKey {
    themeName,
    inflight_puzzles,
    username,
    SoundEnabled,
    MusicEnabled,
    ValidationDisplayEnabled,
    AdsEnabled,
    HasLeftAStoreRating,
    DateOfLastRateMePrompt,
    NumberTimesLaunched,
    HasEverCompletedAGame,
    PackageCredits,
    HasLearnedToDrag,
    HasLearnedAboutZoom,
    A_TilesSet,
    A_MinutesPlayed,
    A_TotalModeratePuzzlesSolved,
    A_TotalHardPuzzlesSolved,
    A_TotalEvilPuzzlesSolved,
    AM_ToBeReportedAwardIds,
    AM_HasUserPermanentlyOptedOutOfSharing,
    SM_HasThisUserLoggedInBefore,
}
