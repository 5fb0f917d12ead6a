using System.Collections; // For IEnumerator

// NOTE: this file was auto-generated; do not edit directly.
// Regenerate by running GenumParse.

public enum ThemeItem {
    MainBackground,
    MenuText,
    MenuHeaderText,
    MenuDisabledText,
    MenuEnabledText,
    HeaderText,
    TileBackground,
    BoardText,
    BoardGridLines,
    BoardbackgroundTexture,
    tileSuccess,
    tileError,
    zeroAlpha,
    tileKind0,
    tileKind1,
    tileKind2,
    tileKind3,
    tileKind4,
    TutorialRect,
    splashBackground,
    flowDokuBlue,
    LogoTint,
    MenuButton,
    MenuButtonHighlight,
    MenuButtonText,
    ValidationRect,
    MenuLegendBackground,
    PriceTag,
}
