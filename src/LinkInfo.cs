using System.Collections; // For IEnumerator

// NOTE: this file was auto-generated; do not edit directly.
// Regenerate by running GenumParse.

public struct LinkInfo {
    public int TargetIndex;
    public dir Dir;
}
