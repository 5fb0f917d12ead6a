// Stands in for Prime31's Google In-App Billing plug-in. It answers unpaid: nothing is owned and a
// purchase fails unless a test's own call to MarkPaid(sku) marked it paid. Results arrive a frame
// later through GoogleIABManager, as the store's replies do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
}

public class GoogleSkuInfo
{
	public string productId, title, description, price;
}

public class GoogleIAB
{
	static readonly HashSet<string> paid = new HashSet<string>();

	// Test hook: the sku counts as paid for, and owned until consumed.
	public static void MarkPaid(string sku)
	{
		paid.Add(sku);
	}

	static bool Offline
	{
		get { return Application.internetReachability == NetworkReachability.NotReachable; }
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.Billing(Offline ? "billing unavailable: network unreachable" : null);
	}

	public static void queryInventory(string[] skus)
	{
		if (Offline)
		{
			GoogleIABManager.Inventory(null, null, "network unreachable");
			return;
		}
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			// Every sku is listed with a made-up title and description and a fixed "$0.99" price,
			// whereas the real plug-in reports the listing Google Play holds for each product.
			infos.Add(new GoogleSkuInfo { productId = sku, title = sku + " (store)", description = "Store item " + sku, price = "$0.99" });
			if (paid.Contains(sku))
				purchases.Add(new GooglePurchase { productId = sku });
		}
		GoogleIABManager.Inventory(purchases, infos, null);
	}

	public static void purchaseProduct(string sku)
	{
		// No purchase dialog appears and the result depends only on MarkPaid, where the real
		// plug-in takes the player through Google Play's checkout.
		GoogleIABManager.Purchased(sku, paid.Contains(sku) ? null : "purchase of " + sku + " not paid");
	}

	public static void consumeProduct(string sku)
	{
		GoogleIABManager.Consumed(sku, paid.Remove(sku) ? null : sku + " is not owned");
	}
}

// Also the component that delivers the plug-in's replies, one frame after the call.
public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static readonly Queue<Action> replies = new Queue<Action>();
	static GoogleIABManager courier;

	static void Later(Action reply)
	{
		if (courier == null)
		{
			replies.Clear();
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			courier = go.AddComponent<GoogleIABManager>();
		}
		replies.Enqueue(reply);
	}

	void Update()
	{
		for (int n = replies.Count; n > 0; n--)
			replies.Dequeue()();
	}

	internal static void Billing(string error)
	{
		Later(() => {
			if (error == null && billingSupportedEvent != null)
				billingSupportedEvent();
			else if (error != null && billingNotSupportedEvent != null)
				billingNotSupportedEvent(error);
		});
	}

	internal static void Inventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> infos, string error)
	{
		Later(() => {
			if (error == null && queryInventorySucceededEvent != null)
				queryInventorySucceededEvent(purchases, infos);
			else if (error != null && queryInventoryFailedEvent != null)
				queryInventoryFailedEvent(error);
		});
	}

	internal static void Purchased(string sku, string error)
	{
		Later(() => {
			if (error == null && purchaseSucceededEvent != null)
				purchaseSucceededEvent(new GooglePurchase { productId = sku });
			else if (error != null && purchaseFailedEvent != null)
				purchaseFailedEvent(error);
		});
	}

	internal static void Consumed(string sku, string error)
	{
		Later(() => {
			if (error == null && consumePurchaseSucceededEvent != null)
				consumePurchaseSucceededEvent(new GooglePurchase { productId = sku });
			else if (error != null && consumePurchaseFailedEvent != null)
				consumePurchaseFailedEvent(error);
		});
	}
}
