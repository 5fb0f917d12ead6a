// NOTE: this file was auto-generated; do not edit directly.
// Regenerate by running GenumParse.

public enum AwardId {
  tiles_10k,
  playtime_1,
  playtime_10,
  playtime_100,
  first_moderate_puzzle,
  first_hard_puzzle,
  first_evil_puzzle,
  moderate_32_puzzles,
  moderate_64_puzzles,
  hard_32_puzzles,
  hard_64_puzzles,
  evil_32_puzzles,
  evil_64_puzzles,
  solved_hard_fast,
  solved_evil_fast,
}
