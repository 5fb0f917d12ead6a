using System.Collections; // For IEnumerator

// NOTE: this file was auto-generated; do not edit directly.
// Regenerate by running GenumParse.

public enum BoardType {
    square4x3,
    square5x2,
    square3x3,
    square4x2,
    square3x2,
}
