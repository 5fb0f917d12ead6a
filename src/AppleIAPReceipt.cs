using System;

/// <summary>
/// A receipt that signifies the purchase information of an IAP item.
/// </summary>
public class AppleIAPReceipt
{
	public string productId = string.Empty;						// the product id of the item that has been purchased
	/// <summary>
	/// Stays null when the native timestamp is empty or fails to parse.
	/// </summary>
	public DateTime? transactionDate = null;					// date of transaction (in UTC)
	public string transactionId = string.Empty;					// transaction id
	public int quantity = 0;									// quantity of the item
}
