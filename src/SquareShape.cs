/// <summary>
/// Tile kinds by shape name, as ThemeManager.ColorForShape takes them.
/// </summary>
public static class SquareShape {
	public const int heart = RulesManager.CIRCLE_KEY;
}
