/*
 * Shared state for store platforms: subclasses set the protected flags and fill iapBundles, and
 * the read-only properties expose them. The constructor starts an empty bundle list and throws
 * InvalidOperationException if any entry of GenericIds does not parse as an int.
 */
using System.Collections.Generic;

public class IapPlatformBase
{
    protected bool initializationFailed;
    protected bool initializationCompleted;
    protected bool purchaseFailed;
    protected bool purchaseCompleted;
    protected string errorMessage = string.Empty;

    protected List<IapBundle> iapBundles;

    /// <summary>
    /// Static and shared by all platforms; every instance's constructor validates it again.
    /// </summary>
    public static List<string> GenericIds = new List<string> { "11", "12", "51", "52", "53", "54", "99" };

    public bool ItemRestoreCompleted { get; set; }

    public List<IapBundle> IapBundles
    {
        get
        {
            return iapBundles;
        }
    }

    public bool InitializationCompleted
    {
        get
        {
            return initializationCompleted;
        }
    }

    public bool InitializationFailed
    {
        get
        {
            return initializationFailed;
        }
    }

    public bool PurchaseCompleted
    {
        get
        {
            return purchaseCompleted;
        }
    }

    public bool PurchaseFailed
    {
        get
        {
            return purchaseFailed;
        }
    }

    public string ErrorMessage
    {
        get
        {
            return errorMessage;
        }
    }

    public IapPlatformBase()
    {
        iapBundles = new List<IapBundle>();

        foreach (string id in GenericIds)
        {
            int checkNumeric = 0;
            if (!int.TryParse(id, out checkNumeric))
            {
                throw new System.InvalidOperationException("yo dude, they gotta be numbers");
            }
        }
    }
}
