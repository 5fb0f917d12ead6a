// The Apple IAP plug-in's example: does the host's part on iOS (agent object, events, calls) against
// the StoreKit stand-in, which answers unpaid. Run with UNITY_PLATFORM=IPhonePlayer and product ids as arguments.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the in-app purchase agent from the command line. It runs only when product ids are given
/// and the platform reports iPhone. It prints a console line for every agent event, then creates
/// the agent on a new object, hands it the ids and steps frames. It then prints each product's
/// details and price, buys two of the first id with a custom field, and restores completed
/// transactions, stepping a frame after each.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length == 0 || Application.platform != RuntimePlatform.IPhonePlayer)
		{
			Console.WriteLine("usage: UNITY_PLATFORM=IPhonePlayer AppleIAPExample PRODUCT_ID...");
			return;
		}
		IOSNative.Attach();
		// Handlers are subscribed before the agent exists, so no event raised during its first
		// frame goes unprinted.
		AppleIAPAgent.OnIAPSupported += supported => Console.WriteLine("IAP supported: " + supported);
		AppleIAPAgent.OnItemDataReady += () => Console.WriteLine("item data ready");
		AppleIAPAgent.OnPurchaseCompleted += receipt => Console.WriteLine("purchase completed: " + receipt.productId + " x" + receipt.quantity
			+ ", transaction " + receipt.transactionId + " on " + receipt.transactionDate + " UTC");
		AppleIAPAgent.OnPurchaseFailed += (productId, err) => Console.WriteLine("purchase failed: " + productId + ": " + err);
		AppleIAPAgent.OnOwnedItemReported += productId => Console.WriteLine("owned: " + productId);
		AppleIAPAgent.OnCompletedTransactionsRestored += () => Console.WriteLine("transactions restored");

		AppleIAPAgent agent = new GameObject("Main Camera").AddComponent<AppleIAPAgent>();
		agent.productIds = args;
		PlayerLoop.Frame();
		AppleIAPIOS iap = AppleIAPIOS.Instance();
		PlayerLoop.Frame();

		foreach (string productId in args)
		{
			AppleIAPItem item = iap.GetItemInfo(productId);
			Console.WriteLine(productId + ": " + item.title + " / " + item.description + " / " + item.currency + " " + iap.GetItemPrice(productId));
		}
		iap.Purchase(args[0], 2, new Dictionary<string, string> { { "player id", "p=7&x" } });
		PlayerLoop.Frame();
		iap.RestoreCompletedTransactions();
		PlayerLoop.Frame();
	}
}
