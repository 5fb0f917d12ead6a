using UnityEngine;
using System;

/// <summary>
/// IAP agent for Apple. This IAP agent is to (1) listen to IAP events from Apple, and (2) provide settings for Apple-IAP component at
/// runtime. Please make sure this component is attached to the main Camera object in your scene that is a persistent game object (doesn't
/// get destroyed between scene changes).
/// 
/// For in-editor debugging, please first turn on the option: Run In Background. (This is a project setting that can be set in
/// Editor->Edit->Project Settings->Player->Resolution and Presentation->Run In Background). 
/// </summary>
public class AppleIAPAgent : MonoBehaviour
{
	//--------------
	// public data
	//--------------
	
	/// <summary>
	/// Property for setting whether this IAP will be disabled or not. During iOS development if any error happens on your iOS build,
	/// you can disable the Apple IAP system to see if the issue is indeed related to IAP, or something else.
	/// </summary>
	public bool disabled = false;
	
	/// <summary>
	/// The list of product ids that you have setup with Apple.
	/// </summary>
	public string[] productIds = new string[0];
	
	/// <summary>
	/// Indicates whether you want the Apple-IAP component to show a spinner at runtime when IAP is initialized.
	/// </summary>
	public bool showSpinner = true;
	
	/// <summary>
	/// Setting passed to the native IAP code on initialization that selects how receipts are verified.
	/// By default this property is set to false.
	/// </summary>
	public bool verifyReceiptFromDevice = false;
	
	/// <summary>
	/// IAP server URL for verifying receipt and confirming transaction. It is trimmed and passed to the native IAP code on
	/// initialization. The default value is empty string.
	/// </summary>
	public string serverReceiveReceiptURL = string.Empty;
	
	//---------------
	// Events
	//---------------
	public static event OnIAPSupported_Delegate OnIAPSupported
	{
		// All events are static and write to static handler fields, so subscriptions outlive any
		// agent instance. A subscriber stays referenced until it removes its handler.
		add { OnIAPSupported_Handler += value; }
		remove { OnIAPSupported_Handler -= value; }
	}
	
	public static event OnItemDataReady_Delegate OnItemDataReady
	{
		add { OnItemDataReady_Handler += value; }
		remove { OnItemDataReady_Handler -= value; }
	}
	
	public static event OnItemDataFailed_Delegate OnItemDataFailed
	{
		add { OnItemDataFailed_Handler += value; }
		remove { OnItemDataFailed_Handler -= value; }
	}
	
	public static event OnOwnedItemReported_Delegate OnOwnedItemReported
	{
		add { OnOwnedItemReported_Handler += value; }
		remove { OnOwnedItemReported_Handler -= value; }
	}
	
	public static event OnPurchaseCompleted_Delegate OnPurchaseCompleted
	{
		add { OnPurchaseCompleted_Handler += value; }
		remove { OnPurchaseCompleted_Handler -= value; }
	}
	
	public static event OnPurchaseFailed_Delegate OnPurchaseFailed
	{
		add { OnPurchaseFailed_Handler += value; }
		remove { OnPurchaseFailed_Handler -= value; }
	}
	
	public static event OnPurchaseCancelled_Delegate OnPurchaseCancelled
	{
		add { OnPurchaseCancelled_Handler += value; }
		remove { OnPurchaseCancelled_Handler -= value; }
	}
	
	public static event OnItemAlreadyOwned_Delegate OnItemAlreadyOwned
	{
		add { OnItemAlreadyOwned_Handler += value; }
		remove { OnItemAlreadyOwned_Handler -= value; }
	}
	
	public static event OnPurchaseCancelledByApple_Delegate OnPurchaseCancelledByApple
	{
		add { OnPurchaseCancelledByApple_Handler += value; }
		remove { OnPurchaseCancelledByApple_Handler -= value; }
	}
	
	public static event OnCompletedTransactionsRestored_Delegate OnCompletedTransactionsRestored
	{
		add { OnCompletedTransactionsRestored_Handler += value; }
		remove { OnCompletedTransactionsRestored_Handler -= value; }
	}
	
	public static event OnCompletedTransactionsFailedToRestore_Delegate OnCompletedTransactionsFailedToRestore
	{
		add { OnCompletedTransactionsFailedToRestore_Handler += value; }
		remove { OnCompletedTransactionsFailedToRestore_Handler -= value; }
	}
	
	public static event OnReceiptPosted_Delegate OnReceiptPosted
	{
		add { OnReceiptPosted_Handler += value; }
		remove { OnReceiptPosted_Handler -= value; }
	}
	
	public static event OnReceiptFailedToPost_Delegate OnReceiptFailedToPost
	{
		add { OnReceiptFailedToPost_Handler += value; }
		remove { OnReceiptFailedToPost_Handler -= value; }
	}
	
	//----------------
	// event handlers
	//----------------
	private static OnIAPSupported_Delegate OnIAPSupported_Handler;
	private static OnItemDataReady_Delegate OnItemDataReady_Handler;
	private static OnItemDataFailed_Delegate OnItemDataFailed_Handler;
	private static OnOwnedItemReported_Delegate OnOwnedItemReported_Handler;
	private static OnPurchaseCompleted_Delegate OnPurchaseCompleted_Handler;
	private static OnPurchaseFailed_Delegate OnPurchaseFailed_Handler;
	private static OnPurchaseCancelled_Delegate OnPurchaseCancelled_Handler;
	private static OnItemAlreadyOwned_Delegate OnItemAlreadyOwned_Handler;
	private static OnPurchaseCancelledByApple_Delegate OnPurchaseCancelledByApple_Handler;
	private static OnCompletedTransactionsRestored_Delegate OnCompletedTransactionsRestored_Handler;
	private static OnCompletedTransactionsFailedToRestore_Delegate OnCompletedTransactionsFailedToRestore_Handler;
	private static OnReceiptPosted_Delegate OnReceiptPosted_Handler;
	private static OnReceiptFailedToPost_Delegate OnReceiptFailedToPost_Handler;
	
	//--------------------
	// delegate functions
	//--------------------
	public delegate void OnIAPSupported_Delegate(bool isSupported);
	public delegate void OnItemDataReady_Delegate();
	public delegate void OnItemDataFailed_Delegate(string err);
	public delegate void OnOwnedItemReported_Delegate(string productId);
	public delegate void OnPurchaseCompleted_Delegate(AppleIAPReceipt receipt);
	public delegate void OnPurchaseFailed_Delegate(string productId, string err);
	public delegate void OnPurchaseCancelled_Delegate(string productId);
	public delegate void OnItemAlreadyOwned_Delegate(string productId);
	public delegate void OnPurchaseCancelledByApple_Delegate(string productId);
	public delegate void OnCompletedTransactionsRestored_Delegate();
	public delegate void OnCompletedTransactionsFailedToRestore_Delegate(string err);
	public delegate void OnReceiptPosted_Delegate(string productId, string response);
	public delegate void OnReceiptFailedToPost_Delegate(string productId, string response);
	
	//----------------------
	// MonoBehavior methods
	//----------------------
	void OnApplicationQuit()
	{
		// Instance() creates the singleton on first use, which also runs its agent config lookup,
		// so this cleanup can be the first call.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (disabled)
			{
				return;
			}
			
			AppleIAPIOS.Instance().onDestroy();		// cleanup
		}
	}
	
	// hides itself when IAP is not initialized
	void Awake()
	{	
		// Looked up before the platform check so both deactivation branches can use it. Find
		// returns null when no active object has that name.
		GameObject listener = GameObject.Find("AppleIAPListener");
		
		// On device the object is renamed to its type name, "AppleIAPAgent". Native callbacks and
		// AppleIAPIOS.GrabConfigFromAgent both find the agent by that name.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// A disabled agent is deactivated and never renamed, so native callbacks cannot find
			// it.
			if (disabled)
			{
				// disable this game object
				#pragma warning disable
		    	gameObject.SetActiveRecursively(false);
				#pragma warning restore
				
				// disable the AppleIAPListener
		    	if (listener != null)
				{
					#pragma warning disable
			    	listener.SetActiveRecursively(false);
					#pragma warning restore
				}
				return;
			}
			
			// change the gameobject's name to the type name so we can be located by the objective c code
			gameObject.name = GetType().ToString();
			
	        // make it persistent through scene changes that resets it
	        DontDestroyOnLoad(this);
		}
		else
		{
	        // disable this game object
			#pragma warning disable
	    	gameObject.SetActiveRecursively(false);
			#pragma warning restore
			
			// disable the AppleIAPListener
	    	if (listener != null)
			{
				#pragma warning disable
		    	// Off device the agent and the listener are always deactivated, so none of the
		    	// events below ever fire.
		    	listener.SetActiveRecursively(false);
				#pragma warning restore
			}
		}
	}
	
	//------------------------
	// Callbacks received from native bridge (in Objective c code), looked up by name
	//------------------------
	
	// called when the native code reports whether IAP is supported
	private void a(string result)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (result != null)
			{
				const string truthVal = "true";
				// The text is trimmed and compared without case, so " TRUE " counts as supported.
				// Any other text, including empty, counts as unsupported. A null result leaves the
				// flag unchanged and raises no event.
				bool isSupported = truthVal == result.Trim ().ToLower();
				// Stored before handlers run, so handlers that read IsIAPSupported see the new
				// value.
				AppleIAPIOS.Instance().IsIAPSupported = isSupported;
				
				if (OnIAPSupported_Handler != null)
				{
					OnIAPSupported_Handler(isSupported);					// notify callback delegates
				}
			}
		}
	}
	
	private void c()
	{
		if (OnItemDataReady_Handler != null)
		{
			OnItemDataReady_Handler();				// notify callback delegates
		}
	}
	
	private void d(string err)
	{
		if (OnItemDataFailed_Handler != null)
		{
			OnItemDataFailed_Handler(err);			// notify callback delegates
		}
	}
	
	private void e(string productId)
	{
		if (OnOwnedItemReported_Handler != null)
		{
			OnOwnedItemReported_Handler(productId);			// notify callback delegates
		}
	}
	
	private void f(string result)
	{
		AppleIAPReceipt receipt = null;
		
		if (result != null)
		{
	        // Expected payload: productId|||seconds since 1970|||transactionId|||quantity, e.g.
	        // "gold|||86400|||t1|||2". With fewer than four fields no receipt is built and no
	        // event fires. Extra fields are ignored.
	        string[] split = result.Split(new string[]{AppleIAPIOS.ItemDelimiter}, StringSplitOptions.None);
	        if (split.Length > 3)
			{
				receipt = new AppleIAPReceipt();
				
				receipt.productId = split[0];
				
				if (split[1] != null && split[1] != string.Empty)
				{
					double timestamp;
					// An empty or unparsable timestamp leaves transactionDate null, and an
					// unparsable quantity leaves it at 0. The event still fires in both cases.
					if (double.TryParse(split[1], out timestamp))
					{
						receipt.transactionDate = ConvertFromUnixTimestamp(timestamp);
					}
				}
				
				receipt.transactionId = split[2];
				
				int quantity;
				if (int.TryParse(split[3], out quantity))
				{
					receipt.quantity = quantity;
				}
	        }
			
			if (OnPurchaseCompleted_Handler != null && receipt != null)
			{
				OnPurchaseCompleted_Handler(receipt);			// notify callback delegates
			}
		}
	}
	
	private void g(string result)
	{
		if (result != null)
		{
	        string[] split = result.Split(new string[]{AppleIAPIOS.ItemDelimiter}, StringSplitOptions.None);
			string productId = null;
			string err = null;
	        // Needs at least productId|||error. Anything after the second field is dropped, so an
	        // error text that contains the delimiter arrives cut short.
	        if (split.Length > 1)
			{
				productId = split[0];
	            err = split[1];
	
				if (OnPurchaseFailed_Handler != null)
				{
					OnPurchaseFailed_Handler(productId, err);				// notify callback delegates
				}
	        }
		}
	}
	
	private void h(string productId)
	{
		// A null product id drops the event, and so do the two callbacks below.
		if (productId != null && OnPurchaseCancelled_Handler != null)
		{
			OnPurchaseCancelled_Handler(productId);			// notify callback delegates
		}
	}
	
	private void i(string productId)
	{
		if (productId != null && OnItemAlreadyOwned_Handler != null)
		{
			OnItemAlreadyOwned_Handler(productId);			// notify callback delegates
		}
	}
	
	// I.e., user cancels the transaction in Apple payment window, or some other Apple error.
	private void j(string productId)
	{
		if (productId != null && OnPurchaseCancelledByApple_Handler != null)
		{
			OnPurchaseCancelledByApple_Handler(productId);			// notify callback delegates
		}
	}
	
	private void k()
	{
		if(OnCompletedTransactionsRestored_Handler != null)
		{
			OnCompletedTransactionsRestored_Handler();			// notify callback delegates
		}
	}
	
	private void l(string err)
	{
		// Handlers never receive a null error here; it becomes an empty string.
		if (err == null)
		{
			err = "";
		}
		
		if (OnCompletedTransactionsFailedToRestore_Handler != null)
		{
			OnCompletedTransactionsFailedToRestore_Handler(err);			// notify callback delegates
		}
	}
	
	private void m(string result)
	{
		if (result != null)
		{
	        string[] split = result.Split (new string[]{AppleIAPIOS.ItemDelimiter}, StringSplitOptions.None);
	        if (split.Length > 1)
			{
				string productId = split[0];
	            string response = split[1];
		
				// UnescapeDataString does not turn '+' into a space, so '+' is first rewritten as
				// %20. For example, "a+b%21" becomes "a b!". A literal plus must arrive as %2B.
				if (response != null)
				{
					// unescape the response text (i.e. make the '+' signs become space again)
					response = response.Replace("+","%20");
					response = System.Uri.UnescapeDataString(response);
				}
				
				if (OnReceiptPosted_Handler != null)
				{
					OnReceiptPosted_Handler(productId, response);			// notify callback delegates
				}
	        }
		}
	}
	
	private void n(string result)
	{
		if (result != null)
		{
	        string[] split = result.Split(new string[]{AppleIAPIOS.ItemDelimiter}, StringSplitOptions.None);
	        // Same payload and unescaping rules as the receipt-posted callback above.
	        if (split.Length > 1)
			{
				string productId = split[0];
				string response = split[1];
				
				if (response != null)
				{
					// unescape the response text (i.e. make the '+' signs become space again)
					response = response.Replace("+","%20");
					response = System.Uri.UnescapeDataString(response);
				}
				
				if (OnReceiptFailedToPost_Handler != null)
				{
					OnReceiptFailedToPost_Handler(productId, response);			// notify callback delegates
				}
	        }
		}
	}
	
	//--------
	// Helper
	//--------
	private DateTime ConvertFromUnixTimestamp(double secondsSince1970)
	{
		// Adds the seconds to midnight, 1 Jan 1970. For example, 86400 gives 1970-01-02 00:00.
		DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
	    return unixStart.AddSeconds(secondsSince1970);
	}
}
