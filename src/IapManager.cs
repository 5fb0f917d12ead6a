/*
 * Holds the single active store platform, creates and starts it, and maps purchased bundles to
 * package unlocks in PackageManager. IsInitialized and UnlockPackagesForPurchasedBundles both read
 * Active, so Init must run first.
 */
using System;
using UnityEngine;


public static class IapManager
{
    public static IIapPlatform Active = null;

    public static bool IsInitialized
    {
        get
        {
            return (Active != null && Active.InitializationCompleted);
        }
    }

    /// <summary>
    /// Returns early only once the active platform reports completion. If an earlier init is still
    /// pending, a new call replaces Active with a fresh platform.
    /// </summary>
    public static void Init()
    {
        if (IsInitialized)
        {
            return;
        }

        Debug.Log("IapManager::Init");

        Active = new GooglePlayIapPlatform();

        Active.Init();
    }

    public static void UnbuyAll()
    {
        foreach (string bundleId in IapPlatformBase.GenericIds)
        {
            IapBundle bundle = new IapBundle(bundleId);
            bundle.IsPurchased = false;
        }

        UnityEditorIapPlatform editorPlatform = new UnityEditorIapPlatform();
        editorPlatform.UnbuyAll();

        PlayerSafePrefs.DeleteKey(PrefKey.PackageCredits);
    }

    /// <summary>
    /// Checks every purchased bundle against every package in every carousel group and unlocks the
    /// matching packages, with each unlock persisted through Package.IsLocked. A bundle with
    /// generic id "99" matches every package. Only packages that were still locked are counted, so
    /// an immediate second call returns 0.
    /// </summary>
    public static int UnlockPackagesForPurchasedBundles()
    {
        int count = 0;
        int unlockCount = 0;

        foreach (IapBundle purchasedBundle in Active.IapBundles)
        {
            Debug.Log(String.Format("bundle {0}, IsPurchased: {1}", purchasedBundle.NavtiveId, purchasedBundle.IsPurchased));

            if (purchasedBundle.IsPurchased)
            {
                count++;

                // Find packages associated with the bundle
                foreach (CarouselGroup cg in PackageManager.CarouselGroups)
                {
                    foreach (Package p in cg.Packages)
                    {
                        if (p.BundleId == purchasedBundle.GenericId || purchasedBundle.GenericId == "99")
                        {
                            if (p.IsLocked)
                            {
                                p.IsLocked = false;
                                unlockCount++;
                                Debug.Log("package unlocked:" + p.Id);
                            }
                        }
                    }
                }
            }
        }
        
        return unlockCount;
    }
}
