using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Wrapper class for all the methods needed to do communication with native code (objective-c). This
/// is internal-use only and should get called by AppleIAPAgent/AppleIAPHelper.
/// </summary>
public class AppleIAPIOS
{
    #region NativeAPI

    /// <summary>
    /// "__Internal" binds to functions linked into the iOS player itself. That is why every call
    /// below is guarded by an IPhonePlayer check.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void _em_AppleIAP_Init(string productIds, bool shouldShowSpinner, bool verifyReceiptFromDevice, string serverReceiveReceiptURL);
    
    /// <summary>
    /// The function that is used to trigger a purchase event with Apple.
    /// </summary>
    /// <param name="productId"></param> the id of the product that identifies the item being purchased. This NEEDS to be the same as the one one Apple's servers.
    /// <param name="quantity"></param> the quantity of that item being purchased at this time.
    /// <param name="extras"></param> extra key-value pairs to be sent with the purchase request, joined as key=value pairs separated by ampersands.
    /// Ampersand and equal signs are removed from keys and values before this function is called. If no extra data is provided, an empty string is passed in.
    [DllImport ("__Internal")]
    private static extern void _em_AppleIAP_Purchase(string productId, int quantity, string extras);
    
    /// <summary>
    /// Get the info of a particular item given its item id. Item id needs to be the same as the ones you see on Apple's IAP website.
    /// </summary>
    /// <param name="productId"></param>
    /// Returns a pointer to the dataset, which is [title]|||[description]|||[price]|||[currency].
    [DllImport ("__Internal")]
    private static extern IntPtr _em_AppleIAP_GetProductInfo(string productId);
    
    [DllImport ("__Internal")]
    private static extern void _em_AppleIAP_RestoreCompletedTransactions();

    #endregion
    
    #region Singleton Code

    /// <summary>
    /// Whether Apple IAP is supported on this device.
    /// </summary>
    private bool _isIAPSupported = false;

    // ctor must be private
    private AppleIAPIOS()
    {
    }

    private static AppleIAPIOS _instance = null;


    /// <summary>
    /// This delimiter joins the product id list sent to native code and splits every payload that
    /// comes back. A field that contains "|||" splits in the wrong place.
    /// </summary>
    private static string _itemDelimiter = "|||";

    public bool IsIAPSupported
    {
        get
        {
            return _isIAPSupported;
        }
        set
        {
            _isIAPSupported = value;
        }
    }
    
    public static string ItemDelimiter
    {
        get
        {
            return _itemDelimiter;
        }
    }

    // helper. Unity's main camera attached with "AppleIAPAgent" will hold these config.
    // Use this method to retrieve config.
    private void GrabConfigFromAgent()
    {
        // Instance() assigns _instance before calling this, so the guard passes on that path.
        if (_instance == null)
        {
            return;
        }

        // This name matches only after the agent has renamed itself in Awake on device. The
        // trimmed URL is written back into the agent's field.
        GameObject cameraTemp = GameObject.Find("AppleIAPAgent");
        if (cameraTemp != null)
        {
            AppleIAPAgent agent = cameraTemp.GetComponent<AppleIAPAgent>();
            if (agent != null)
            {
                if (agent.serverReceiveReceiptURL != string.Empty)
                {
                    agent.serverReceiveReceiptURL = agent.serverReceiveReceiptURL.Trim();
                }

                // A disabled agent means native IAP is never initialized through this path.
                if (!agent.disabled)
                {
                    Initialize(agent.productIds, agent.showSpinner, agent.verifyReceiptFromDevice, agent.serverReceiveReceiptURL);
                }
            }
        }
    }

    /// <summary>
    /// Grab the instance of AppleIAPIOS that is a singleton object.
    /// </summary>
    /// <returns>
    /// The <see cref="AppleIAPIOS"/>.
    /// </returns>
    public static AppleIAPIOS Instance()
    {
        // The first call creates the singleton and, if an enabled agent is found, initializes
        // native IAP. Later calls never read the agent again.
        if (_instance == null)
        {
            _instance = new AppleIAPIOS();
            _instance.GrabConfigFromAgent();    // grab necessary info
        }
        return _instance;
    }
    #endregion
    
    #region Methods 

    /// <summary>
    /// Initializes the Apple IAP system. This needs to happen in the beginning to get Apple IAP ready to work.
    /// </summary>
    /// <param name="productIds">
    /// An array of product ids that you have setup on Apple's IAP website. A null array is treated as empty.
    /// </param>
    /// <param name="shouldShowSpinner">
    /// Whether you want Apple IAP to show a spinner when connecting to server to retrieve product information.
    /// </param>
    public void Initialize(string[] productIds, bool shouldShowSpinner, bool verifyReceiptFromDevice, string serverReceiveReceiptURL)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Ids are joined with the delimiter and no trailing one. For example, {"a","b"} gives
            // "a|||b", and an empty array gives "".
            if (productIds == null)
            {
                productIds = new string[0];
            }

            if (serverReceiveReceiptURL == null)
            {
                serverReceiveReceiptURL = "";
            }

            string p = "";
            for (int i = 0; i < productIds.Length; i++)
            {
                p += productIds[i];
                if (i < productIds.Length - 1)
                {
                    p += _itemDelimiter;
                }
            }
        
            _em_AppleIAP_Init(p, shouldShowSpinner, verifyReceiptFromDevice, serverReceiveReceiptURL);
        }
    }

    /// <summary>
    /// Purchase the specified product via Apple IAP system.
    /// </summary>
    /// <param name="productId">
    /// Product ID as seen on Apple IAP website.
    /// </param>
    /// <param name="quantity">
    /// Quantity of the item that you would like to purchase at this time.
    /// </param>
    /// <param name="extras">
    /// Extra key-value pairs to be sent with the purchase request.
    /// </param>
    public void Purchase(string productId, int quantity, Dictionary<string, string> extras)
    {
        // A null or blank id returns silently, with no native call and no event.
        if (productId == null || productId.Trim() == string.Empty)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string transformedExtras = "";
            bool ampersandNeeded = false;
            if (extras != null)
            {
                foreach(string key in extras.Keys)
                {
                    if (key != null)
                    {
                        string val = extras[key];
                        if (val != null)
                        {
                            // Keys lose &, =, spaces, CR and LF, while values lose only & and =.
                            // Null keys, null values and keys left empty are skipped. For example,
                            // {"user id":"a=b"} becomes "userid=ab". Pair order follows dictionary
                            // enumeration.
                            string newKey = key.Replace("&", "");
                            newKey = newKey.Replace("=", "");
                            newKey = newKey.Replace(" ", "");
                            newKey = newKey.Replace("\r", "");
                            newKey = newKey.Replace("\n", "");
                            if (newKey.Length > 0)
                            {
                                string newVal = val.Replace("&", "");
                                newVal = newVal.Replace("=", "");
                                // Set on the first pair that is kept, so '&' appears only between
                                // pairs.
                                if (ampersandNeeded)
                                {
                                    transformedExtras += "&" + newKey + "=" + newVal;
                                }
                                else
                                {
                                    ampersandNeeded = true;
                                    transformedExtras += newKey + "=" + newVal;
                                }
                            }
                        }
                    }
                }
            }
            
            _em_AppleIAP_Purchase(productId, quantity, transformedExtras);
        }
    }

    /// <summary>
    /// Gets the info of the item.
    /// </summary>
    public AppleIAPItem GetItemInfo(string productId)
    {
        AppleIAPItem item = null;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (productId == null || productId.Trim() == string.Empty)
            {
                return null;
            }

            IntPtr result = _em_AppleIAP_GetProductInfo(productId);
            if (result == IntPtr.Zero)
            {
                return null;
            }
            string info = Marshal.PtrToStringAnsi(result);

            if (info != null &&
                !info.Equals(""))
            {
                string[] splitter = info.Split(new string[] { _itemDelimiter }, StringSplitOptions.None);
                // Expected title|||description|||price|||currency. With fewer than four fields the
                // result is null.
                if (splitter.Length > 3)
                {
                    string priceStr = splitter[2];
                    priceStr = StripNonNumericChars(priceStr);
                    item = new AppleIAPItem();
                    item.title = splitter[0];
                    item.description = splitter[1];
                    // float.Parse throws if no digits are left after stripping.
                    item.price = float.Parse(priceStr, CultureInfo.InvariantCulture);
                    item.currency = splitter[3];
                }
            }
        }

        return item;
    }

    /// <summary>
    /// Returns 0 off device, for a blank id, or when the item info is unavailable. Callers cannot
    /// tell these cases from a zero price.
    /// </summary>
    public float GetItemPrice(string productId)
    {
        float price = 0f;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (productId == null || productId.Trim() == string.Empty)
            {
                return price;
            }

            AppleIAPItem item = GetItemInfo(productId);
            if (item != null)
            {
                price = item.price;
            }
        }

        return price;
    }

    /// <summary>
    /// Restore transactions completed previously by user. Will iterate all previously completed transactions, in a series of
    /// callback events.
    /// </summary>
    public void RestoreCompletedTransactions()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _em_AppleIAP_RestoreCompletedTransactions();
        }
    }
    
    /// <summary>
    /// Called from the agent when the application quits on device. It does nothing.
    /// </summary>
    public void onDestroy()
    {
    }
    
    #endregion
    
    #region Helper

    private DateTime ConvertFromUnixTimestamp(double timestamp)
    {
        DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return unixStart.AddSeconds(timestamp);   
    }
    
    /// <summary>
    /// Keeps the digits of a localized price, with a dot for its decimal separator: the last dot or
    /// comma is that separator when one or two digits follow it (0,99 or 1.299,99); any other groups
    /// digits (1,200).
    /// </summary>
    private static string StripNonNumericChars(string src)
    {
        Regex regExp = new Regex("[^.,\\d]");
        string digits = regExp.Replace(src, "");
        Match fraction = Regex.Match(digits, "[.,](\\d{1,2})$");
        string whole = fraction.Success ? digits.Substring(0, fraction.Index) : digits;
        return whole.Replace(".", "").Replace(",", "") + (fraction.Success ? "." + fraction.Groups[1].Value : "");
    }

    #endregion
}
