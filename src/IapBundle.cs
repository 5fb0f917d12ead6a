/// <summary>
/// A package to be purchased which unlcoks a combination of difficulty and puzzle size.
/// </summary>
public class IapBundle
{
    #region PlayerSafePrefs
    /// <summary>
    /// Purchase state is stored per GenericId, so bundles sharing a GenericId share a purchase
    /// flag.
    /// </summary>
    readonly string purchasedKey = "iap_purchased_";
    #endregion

    public bool IsConsumable;

    public string GenericId { get; set; }

    public string NavtiveId { get; set; }
    public string DisplayName { get; set; }
    public string Price { get; set; }
    public string Description { get; set; }

    public IapBundle()
    {
    }

    public IapBundle(string genericId)
    {
        GenericId = genericId;
    }

    public bool IsPurchased
    {
        get
        {
            // Any stored value above zero counts as purchased; an absent key reads as not
            // purchased.
            return PlayerSafePrefs.GetCustomInt(purchasedKey + GenericId) > 0;
        }
        set
        {
            PlayerSafePrefs.SetCustomInt(purchasedKey + GenericId, value ? 1 : 0);
        }
    }
}
