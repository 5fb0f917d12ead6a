/*
 * Adapts the Google Play billing plugin to the IIapPlatform interface by turning its callbacks
 * into flags and bundle data that the base class exposes for polling. Init subscribes every
 * handler and then starts billing. A billing-supported callback triggers an inventory query, and a
 * successful query builds, sorts and stores the bundles, then asks IapManager to unlock packages
 * already owned. Purchase clears the purchase flags and remembers the bundle, and the purchase and
 * consume callbacks report against that remembered bundle. OnDestroy must undo every subscription
 * made in Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class GooglePlayIapPlatform : IapPlatformBase, IIapPlatform
{
    /// <summary>
    /// Bundle from the most recent Purchase call. Every purchase and consume callback reads it for
    /// metrics and consumability, so those callbacks assume Purchase has already run.
    /// </summary>
    private IapBundle lastPurchasedAttemptedBundle = null;

    public GooglePlayIapPlatform() { }

    public void Init()
    {
        // Handlers are attached before the init call, so a billing callback raised during or right
        // after init already has a handler.
        GoogleIABManager.billingSupportedEvent += billingSupportedEventHandler;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEventHandler;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEventHandler;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEventHandler;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededHandler;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedHandler;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededHandler;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedHandler;

        string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        GoogleIAB.init(key);
    }

    /// <summary>
    /// Either this failure or a failed inventory query ends initialization for good, and
    /// errorMessage carries the store's text for callers of ErrorMessage.
    /// </summary>
    private void billingNotSupportedEventHandler(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
        this.errorMessage = error;
        this.initializationFailed = true;
    }

    /// <summary>
    /// Runs once billing is available and starts the inventory query, mapping each generic id to
    /// its store id through TranslateId ("12" becomes "fd_12"). Initialization only completes when
    /// that query answers.
    /// </summary>
    private void billingSupportedEventHandler()
    {
        Debug.Log("billingSupportedEvent");

        // Query the inventory of all the products
        GoogleIAB.queryInventory(IapPlatformBase.GenericIds.ConvertAll<string>(s => TranslateId(s)).ToArray());
    }

    /// <summary>
    /// Builds one IapBundle per generic id that the store returned a SKU for, in the order of
    /// GenericIds. Ids without a SKU are skipped rather than failing initialization.
    /// </summary>
    private void queryInventorySucceededEventHandler(List<GooglePurchase> googlePurchases, List<GoogleSkuInfo> googleSkuInfos)
    {
        Debug.Log("queryInventorySucceededEventHandler");
        initializationCompleted = true;

        foreach (string genericId in IapPlatformBase.GenericIds)
        {
            GoogleSkuInfo sku = googleSkuInfos.Find(t => t.productId == TranslateId(genericId));
            if (sku == null) continue;

            // DisplayName keeps the SKU title up to its first " (", so "Big Pack (Game)" gives
            // "Big Pack". IsConsumable needs a numeric generic id: "05" is consumable, while "20"
            // and above are not.
            IapBundle bundle = new IapBundle()
            {
                GenericId = genericId,
                NavtiveId = sku.productId,
                DisplayName = sku.title.Substring(0, sku.title.IndexOf(" (")),
                Price = sku.price,
                Description = sku.description,
                IsConsumable = int.Parse(genericId) < 20
            };

            // Any purchase of the SKU in the returned inventory marks the bundle purchased;
            // otherwise IsPurchased keeps its default.
            GooglePurchase purchase = googlePurchases.Find(t => t.productId == TranslateId(genericId));
            if (purchase != null)
            {
                bundle.IsPurchased = true;
            }

            iapBundles.Add(bundle);
        }
        // GenericId is compared as a string, not a number, so "10" sorts before "9".
        iapBundles.Sort(delegate(IapBundle a, IapBundle b)
        {
            return a.GenericId.CompareTo(b.GenericId);
        });

        // Runs only after the list is complete and sorted, so already-owned bundles unlock their
        // packages on every successful start.
        IapManager.UnlockPackagesForPurchasedBundles();
    }

    private void queryInventoryFailedEventHandler(string error)
    {
        Debug.Log("queryInventoryFailedEventHandler");
        initializationFailed = true;
        this.errorMessage = error;
    }

    /// <summary>
    /// Non-consumables complete here directly. For consumables the outcome comes from the consume
    /// callbacks, so a failed consume reports purchaseFailed even after a successful purchase.
    /// </summary>
    void purchaseSucceededHandler(GooglePurchase googlePurchase)
    {
        Metrics.CustomEvent("purchase suceeded android", lastPurchasedAttemptedBundle.GenericId);

        // don't actually complete the purchase until we are given the all-clear to consume it
        if (lastPurchasedAttemptedBundle.IsConsumable)
        {
            GoogleIAB.consumeProduct(lastPurchasedAttemptedBundle.NavtiveId);
        }
        else
        {
            purchaseCompleted = true;
        }
    }

    void purchaseFailedHandler(string error)
    {
        Metrics.CustomEvent("purchase failed android", lastPurchasedAttemptedBundle.GenericId);
        purchaseFailed = true;
        errorMessage = error;
    }

    private void consumePurchaseSucceededHandler(GooglePurchase gp)
    {
        Metrics.CustomEvent("consume suceeded android", lastPurchasedAttemptedBundle.GenericId);
        purchaseCompleted = true;
    }

    private void consumePurchaseFailedHandler(string error)
    {
        Metrics.CustomEvent("consume failed android", lastPurchasedAttemptedBundle.GenericId);
        purchaseFailed = true;
        errorMessage = error;
    }

    /// <summary>
    /// Flags are cleared before the store call, so a caller polling PurchaseCompleted or
    /// PurchaseFailed only sees the outcome of this attempt.
    /// </summary>
    public void Purchase(IapBundle bundle)
    {
        purchaseFailed = false;
        purchaseCompleted = false;

        GoogleIAB.purchaseProduct(bundle.NavtiveId);
        lastPurchasedAttemptedBundle = bundle;
    }

    /// <summary>
    /// Static events hold a reference to this instance through each handler, so without this the
    /// old platform keeps receiving callbacks alongside any new one.
    /// </summary>
    public void OnDestroy()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEventHandler;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEventHandler;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEventHandler;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEventHandler;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededHandler;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedHandler;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededHandler;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedHandler;
    }

    /// <summary>
    /// Prefixes a generic id to form the store product id; the inventory handler matches SKUs and
    /// purchases through this same mapping.
    /// </summary>
    public string TranslateId(string genericId)
    {
        return "fd_" + genericId;
    }

    // IIapPlatform interface properties

    bool IIapPlatform.InitializationCompleted
    {
        // These explicit implementations forward to the base class properties, which are backed by
        // the flags the handlers set.
        get { return InitializationCompleted; }
    }

    bool IIapPlatform.InitializationFailed
    {
        get { return InitializationFailed; }
    }

    bool IIapPlatform.PurchaseCompleted
    {
        get { return PurchaseCompleted; }
    }

    bool IIapPlatform.PurchaseFailed
    {
        get { return PurchaseFailed; }
    }

    string IIapPlatform.ErrorMessage
    {
        get { return ErrorMessage; }
    }

    List<IapBundle> IIapPlatform.IapBundles
    {
        get { return IapBundles; }
    }

    bool IIapPlatform.ItemRestoreCompleted
    {
        get { return ItemRestoreCompleted; }
        // ItemRestoreCompleted is the only member the interface lets callers write; it forwards to
        // the base property.
        set { ItemRestoreCompleted = value; }
    }
}
