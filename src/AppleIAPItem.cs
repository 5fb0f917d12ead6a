/// <summary>
/// Project data being sold in the game via Apple's IAP interface. (i.e. an "item" is a concept like "200 gold coin" in game)
/// </summary>
public class AppleIAPItem
{
    public string title = string.Empty; // title of the item as indicated on the in-app store
    public string description = string.Empty; // description of the item as indicated on the in-app store
    /// <summary>
    /// Parsed from the localized price: the last dot or comma before one or two digits is the decimal
    /// point, so "$1,299.99" and "1.299,99 €" both become 1299.99.
    /// </summary>
    public float price = 0f; // price of the item as indicated on the in-app store (* warning: this is not precise)
    public string currency = string.Empty; // currency of the item as indicated on the in-app store
}
