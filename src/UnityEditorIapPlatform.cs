/*
 * Simulates a store for running in the editor: Init builds a fixed list of seven bundles, restores
 * each one's purchased state from editor-specific prefs keys and sets initializationCompleted.
 * Purchase clears both purchase flags and, two seconds later, marks the bundle purchased and
 * writes its editor key. The explicit IIapPlatform members only forward to the base class
 * properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Business logic for simulating purchases in the Unity editor.
/// </summary>
public class UnityEditorIapPlatform : IapPlatformBase, IIapPlatform
{
    #region PlayerSafePrefs
    string purchaseKeyPrefix = "UnityEditorIapPlatform_purchased_";
    #endregion

    #region IIapPlatform Members

    bool IIapPlatform.InitializationCompleted
    {
        get
        {
            return this.InitializationCompleted;
        }
    }

    bool IIapPlatform.InitializationFailed
    {
        get
        {
            return this.InitializationFailed;
        }
    }

    bool IIapPlatform.PurchaseCompleted
    {
        get
        {
            return this.PurchaseCompleted;
        }
    }

    bool IIapPlatform.PurchaseFailed
    {
        get
        {
            return this.PurchaseFailed;
        }
    }

    string IIapPlatform.ErrorMessage
    {
        get
        {
            return this.ErrorMessage;
        }
    }

    List<IapBundle> IIapPlatform.IapBundles
    {
        get
        {
            return this.IapBundles;
        }
    }

    bool IIapPlatform.ItemRestoreCompleted
    {
        get
        {
            return this.ItemRestoreCompleted;
        }
        set
        {
            this.ItemRestoreCompleted = value;
        }
    }
    #endregion

    /// <summary>
    /// Should run once: iapBundles is never cleared, so a second call appends another seven
    /// bundles.
    /// </summary>
    public void Init()
    {
        SetupIapList();

        initializationCompleted = true;
    }

    public void Purchase(IapBundle bundle)
    {
        // Flags are reset at once, so a caller polling PurchaseCompleted sees false until the
        // delayed step runs.
        purchaseFailed = false;
        purchaseCompleted = false;

        // Fake a delay
        globals.inst.ExecuteAfter(2f, () =>
            {
                PurchaseCore(bundle);
            });
    }

    private void PurchaseCore(IapBundle bundle)
    {
        // Writes both the bundle's own key and the editor key; SetupIapList restores state only
        // from the editor key.
        bundle.IsPurchased = true;

        purchaseCompleted = true;
        PlayerSafePrefs.SetCustomInt(purchaseKeyPrefix + bundle.GenericId, 1);
    }

    /// <summary>
    /// Only the editor keys are deleted; bundles in memory keep IsPurchased true until Init reads
    /// the keys again and writes false.
    /// </summary>
    public void UnbuyAll()
    {
        foreach (string id in GenericIds)
        {
            PlayerSafePrefs.DeleteCustomKey(purchaseKeyPrefix + id);
        }
    }

    private void SetupIapList()
    {
        iapBundles.Add(new IapBundle()
        {
            GenericId = "11",
            DisplayName = string.Format("{0} gems", Settings.GetVal<int>("fd_11_IapUnlockCount")),
            Price = "$0.98",
            Description = "Unlock just the packs you want",
            IsConsumable = true
        });

        iapBundles.Add(new IapBundle()
        {
            GenericId = "12",
            DisplayName = string.Format("{0} gems", Settings.GetVal<int>("fd_12_IapUnlockCount")),
            Price = "$1.98",
            Description = "Unlock what you want - buy in bulk and save!",
            IsConsumable = true
        });

        iapBundles.Add(new IapBundle()
        {
            GenericId = "51",
            DisplayName = "Easy Does It",
            Price = "$0.98",
            Description = "200 Easy puzzles across 6x6, 8x8, 9x9 and 12x12"
        });

        iapBundles.Add(new IapBundle()
        {
            GenericId = "52",
            DisplayName = "The Middle Path",
            Price = "$0.98",
            Description = "200 Medium puzzles across 6x6, 8x8, 9x9 and 12x12"
        });

        iapBundles.Add(new IapBundle()
        {
            GenericId = "53", 
            DisplayName = "Hard Headed", 
            Price = "$0.98", 
            Description = "200 Hard puzzles across 8x8, 9x9 and 12x12"
        });

        iapBundles.Add(new IapBundle()
        {
            GenericId = "54",
            DisplayName = "Do All Evil",
            Price = "$0.98",
            Description = "200 Evil puzzles across 9x9 and 12x12"
        });

        iapBundles.Add(new IapBundle()
        {
            GenericId = "99", 
            DisplayName = "The Works", 
            Price = "$5.98", 
            Description = "All puzzles unlocked at once!"
        });

        // Convert the generic ids into native ids and load purchased if available
        foreach (IapBundle thisBundle in iapBundles)
        {
            // A missing key reads as 0 here, so that bundle becomes not purchased; the editor uses
            // the generic id as the native id.
            thisBundle.IsPurchased = PlayerSafePrefs.GetCustomInt(purchaseKeyPrefix + thisBundle.GenericId) > 0;

            thisBundle.NavtiveId = thisBundle.GenericId;
        }

        // All ids are two digits, so string comparison puts them in numeric order, 11 first and 99
        // last.
        this.iapBundles.Sort((a, b) => a.GenericId.CompareTo(b.GenericId));
    }

    public void OnDestroy()
    {
    }
}
