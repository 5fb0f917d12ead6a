using System.Collections; // For IEnumerator

// NOTE: this file was auto-generated; do not edit directly.
// Regenerate by running GenumParse.

public enum Difficulty {
    veryeasy,
    easy,
    moderate,
    hard,
    evil,
}
