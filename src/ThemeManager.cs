/*
 * Builds a color table keyed by ThemeItem the first time Colors is read: it loads the save data,
 * reads the stored theme name (falling back to "default") and fills the table through LoadTheme.
 * LoadTheme writes every default color, then replaces some of them when the name is "dark". It
 * stores the chosen name in the player prefs and tints the board background sprite. GetColors and
 * ColorForShape read from the table, and ColorFromHex and ColorFromDecRgb turn text color codes
 * into Unity colors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ThemeManager {

    static private Dictionary<ThemeItem, Color> colors;
    static private Dictionary<ThemeItem, Color> Colors {
        get {
            // The dictionary is assigned before LoadTheme runs, so the Colors writes inside
            // LoadTheme get this same table back instead of entering this branch again.
            if (colors == null) {
                colors = new Dictionary<ThemeItem, Color>();

                Debug.Log("THEME RELOADED");

                SaveGame.Load(); //must be done to make sure Theme value available

                string themeName = PlayerSafePrefs.GetString(PrefKey.themeName, "default");
                Debug.Log("Themename: " + themeName);
                LoadTheme(themeName);
            }
            return colors;
        }
    }

    public static Color GetColors(ThemeItem item) {
        // A missing item reloads the "default" theme, which also saves "default" as the theme
        // name. If the item is still absent afterwards, black is returned.
        if(!Colors.ContainsKey(item)) {
            LoadTheme("default");
        }
        
        if (Colors.ContainsKey(item)) {
            return Colors[item];
        }
        return Color.black;
    }

    public static void LoadTheme(string chosenThemeName) {
        // The name is saved before any colors are written, so later loads of the table pick this
        // theme.
        PlayerSafePrefs.SetString(PrefKey.themeName, chosenThemeName);
        Colors[ThemeItem.flowDokuBlue] = ColorFromHex("00a7c2");

        //DEFAULTS:
        Colors[ThemeItem.zeroAlpha] = ColorFromHex("ffffff00");
        Colors[ThemeItem.MainBackground] = ColorFromHex("fbf9f7");       
        Colors[ThemeItem.MenuText] = ColorFromHex("cbc6c3");
        Colors[ThemeItem.MenuHeaderText] = ColorFromHex("8c8a89");
        Colors[ThemeItem.MenuDisabledText] = ColorFromHex("939291");
        Colors[ThemeItem.MenuEnabledText] = ColorFromHex("ffffff");
        Colors[ThemeItem.TileBackground] = ColorFromHex("eae4df");      
        Colors[ThemeItem.HeaderText] = ColorFromHex("00a7c2ff");
        Colors[ThemeItem.BoardText] = ColorFromHex("bcb8b5");
        Colors[ThemeItem.BoardGridLines] = ColorFromHex("5959595b");
        Colors[ThemeItem.BoardbackgroundTexture] = ColorFromHex("f7f7f7ff");
        Colors[ThemeItem.tileSuccess] = ColorFromHex("a8ff2880");
        Colors[ThemeItem.tileError] = ColorFromHex("ff000040");
        Colors[ThemeItem.tileKind0] = ColorFromHex("d3d3d3ff");
        Colors[ThemeItem.tileKind1] = ColorFromHex("fbb03bff");
        Colors[ThemeItem.tileKind2] = ColorFromHex("8cc63fff");
        Colors[ThemeItem.tileKind3] = ColorFromHex("4bbecfff");
        Colors[ThemeItem.tileKind4] = ColorFromHex("c15dc1ff");
        // This copies flowDokuBlue, so that color must already be set by the time this line runs.
        Colors[ThemeItem.TutorialRect] = Colors[ThemeItem.flowDokuBlue];
        Colors[ThemeItem.splashBackground] = ColorFromHex("f7f0eb");
        Colors[ThemeItem.LogoTint] = ColorFromHex("ffffff");
        Colors[ThemeItem.MenuButton] = ColorFromHex("c9c5c3");
        Colors[ThemeItem.MenuButtonHighlight] = ColorFromHex("ffaf33");
        Colors[ThemeItem.MenuButtonText] = ColorFromHex("ffffff");
        Colors[ThemeItem.ValidationRect] = ColorFromHex("b54242");
        Colors[ThemeItem.MenuLegendBackground] = ColorFromHex("eaeaea");
        Colors[ThemeItem.PriceTag] = ColorFromHex("ffffff");

        // Only "dark" has overrides. Any other name, including unknown ones, keeps the default
        // colors written above.
        switch (chosenThemeName) {
            case "dark":
                Colors[ThemeItem.MainBackground] = ColorFromHex("777777");
                Colors[ThemeItem.MenuText] = ColorFromHex("555555");
                Colors[ThemeItem.TileBackground] = ColorFromHex("666666");
                Colors[ThemeItem.HeaderText] = ColorFromHex("61aebaff");

                Colors[ThemeItem.MenuButton] = ColorFromHex("555555");
                Colors[ThemeItem.MenuButtonHighlight] = ColorFromHex("3390a9");
                // In the dark theme MenuEnabledText is later copied from this value, so this line
                // must stay before that copy.
                Colors[ThemeItem.MenuButtonText] = ColorFromHex("b8b8b8");
                

                Colors[ThemeItem.MenuHeaderText] = ColorFromHex("cccccc");
                Colors[ThemeItem.tileKind0] = ColorFromHex("777777ff");
                Colors[ThemeItem.ValidationRect] = ColorFromHex("b56868");
                Colors[ThemeItem.MenuLegendBackground] = ColorFromHex("989898");
                Colors[ThemeItem.BoardGridLines] = ColorFromHex("5d5d5d5b");
                Colors[ThemeItem.BoardbackgroundTexture] = ColorFromHex("919191ff");
                Colors[ThemeItem.LogoTint] = ColorFromHex("ebebeb");

                //A few final ones that aren't based on text to be overriden
                Colors[ThemeItem.MenuEnabledText] = Colors[ThemeItem.MenuButtonText];
                Colors[ThemeItem.MenuDisabledText] = ColorFromHex("808080");
                Colors[ThemeItem.PriceTag] = ColorFromHex("e8e8e8");

                break;
        }

        //Hack: we hard code the texture color and then tint it with the current board bg color
        var bgGo = tk2dCamera.inst.transform.FindChild("CenterAnchor/_background");
        // The sprite is looked up on every load, so switching themes retints the board background.
        // This needs tk2dCamera.inst and its CenterAnchor/_background child to exist, or the calls
        // here throw.
        var tiledSprite = bgGo.GetComponent<tk2dTiledSprite>();
        tiledSprite.color = Colors[ThemeItem.BoardbackgroundTexture];
    }


    /// <summary>
    /// Expects comma-separated decimal parts from 0 to 255. For example, "255,128,0" gives (1,
    /// 0.502, 0) with alpha 1. Fewer than three parts throw.
    /// </summary>
    public static Color ColorFromDecRgb(string s) {
        string[] parts = s.Split(',');
        float r = int.Parse(parts[0]) / 255f;
        float g = int.Parse(parts[1]) / 255f;
        float b = int.Parse(parts[2]) / 255f;
        return new Color(r, g, b);
    }

    /// <summary>
    /// Reads two hex digits per channel. For example, "ff000040" gives r=1, g=0, b=0,
    /// a=64/255≈0.251. A six-digit string such as "fbf9f7" is shorter than 7 characters, so its
    /// alpha is 1.
    /// </summary>
    public static Color ColorFromHex(string hex) {
        float r = int.Parse(hex.Substring(0, 2), NumberStyles.AllowHexSpecifier) / 255f;
        float g = int.Parse(hex.Substring(2, 2), NumberStyles.AllowHexSpecifier) / 255f;
        float b = int.Parse(hex.Substring(4, 2), NumberStyles.AllowHexSpecifier) / 255f;
        float a = (hex.Length < 7) ? 1f : int.Parse(hex.Substring(6, 2), NumberStyles.AllowHexSpecifier) / 255f;

        return new Color(r, g, b, a);
    }

    /// <summary>
    /// Only tile kinds 0 to 4 are mapped. Any other value throws.
    /// </summary>
    internal static Color ColorForShape(int tileKind) {
        switch(tileKind) {
            case 0: return Colors[ThemeItem.tileKind0];
            case 1: return Colors[ThemeItem.tileKind1];
            case 2: return Colors[ThemeItem.tileKind2];
            case 3: return Colors[ThemeItem.tileKind3];
            case 4: return Colors[ThemeItem.tileKind4];
            default: throw new InvalidOperationException("unrecognized tilekind");
        }
    } 
}
