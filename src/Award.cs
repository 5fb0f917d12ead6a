/// <summary>
/// An artifact created from playing the game, which may optionally be shared to GPGS.
/// </summary>
public class Award
{
    #region PlayerSafePrefs
    private const string prefix = "achievement_";

    /// <summary>
    /// Key is "achievement_" plus the enum name, so renaming an AwardId member drops that award's
    /// saved state. Only the stored value 42 reads as awarded.
    /// </summary>
    public bool Awarded
    {
        get
        {
            string key = prefix + Id;
            return PlayerSafePrefs.GetCustomInt(key, 0) == 42;
        }
        set
        {
            string key = prefix + Id;
            PlayerSafePrefs.SetCustomInt(key, (value ? 42 : 0));
        }
    }
    #endregion

    public AwardId Id;

    public string Title { get; set; }
    public string Description { get; set; }
}
