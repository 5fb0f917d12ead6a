/*
 * Runs the Apple purchase flow as an iPhone build would. Each test builds the agent, initialises
 * AppleIAPIOS with the agent's settings and advances the player loop so that queued native
 * messages reach the agent. Every agent event is recorded as a string in one shared list. The
 * tests steer the native side only through _em_AppleIAP_MarkPaid, and they fake the platform
 * through UNITY_PLATFORM, which is saved before each test and put back after it.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

// The Apple IAP plug-in, joined as a host joins it: the agent object, AppleIAPIOS and the StoreKit stand-in.
public class AppleIAPTests : IDisposable
{
	[DllImport("__Internal")]
	static extern void _em_AppleIAP_MarkPaid(string productId);

	static readonly List<string> events = new List<string>();
	static AppleIAPReceipt receipt;
	readonly string platform = Environment.GetEnvironmentVariable("UNITY_PLATFORM");

	/// <summary>
	/// Handlers are attached once per process, so each event is recorded once. Subscribing in the
	/// instance constructor would add another handler for every test and record each event several
	/// times.
	/// </summary>
	static AppleIAPTests()
	{
		AppleIAPAgent.OnIAPSupported += supported => events.Add("supported " + supported);
		AppleIAPAgent.OnItemDataReady += () => events.Add("ready");
		AppleIAPAgent.OnPurchaseCompleted += r => events.Add("completed " + (receipt = r).productId);
		AppleIAPAgent.OnPurchaseFailed += (id, err) => events.Add("failed " + id + ": " + err);
		AppleIAPAgent.OnOwnedItemReported += id => events.Add("owned " + id);
		AppleIAPAgent.OnCompletedTransactionsRestored += () => events.Add("restored");
		AppleIAPAgent.OnReceiptPosted += (id, response) => events.Add("posted " + id + ": " + response);
		AppleIAPAgent.OnReceiptFailedToPost += (id, response) => events.Add("not posted " + id + ": " + response);
		IOSNative.Attach();
	}

	public AppleIAPTests()
	{
		PlayerLoop.Reset();
		events.Clear();
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
		PlayerLoop.Reset();
	}

	// What AppleIAPIOS.Instance() does on its first call: initialise with the agent's settings.
	static AppleIAPAgent Start(params string[] productIds)
	{
		AppleIAPIOS iap = AppleIAPIOS.Instance();
		AppleIAPAgent agent = new GameObject("Main Camera").AddComponent<AppleIAPAgent>();
		agent.productIds = productIds;
		iap.Initialize(agent.productIds, agent.showSpinner, agent.verifyReceiptFromDevice, agent.serverReceiveReceiptURL);
		PlayerLoop.Frame();
		return agent;
	}

	[Fact]
	public void OffDeviceTheAgentAndListenerSwitchOffAndStoreKitIsNotAsked()
	{
		// Android must be set before Start so that the agent switches itself and the listener off.
		// iPhone is set again afterwards to show that no item info was ever loaded.
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
		GameObject listener = new GameObject("AppleIAPListener");
		AppleIAPAgent agent = Start("offline_gold");
		Assert.False(agent.gameObject.activeSelf);
		Assert.False(listener.activeSelf);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
		Assert.Null(AppleIAPIOS.Instance().GetItemInfo("offline_gold"));
	}

	[Fact]
	public void OnDeviceInitReportsSupportAndItemInfoIsParsed()
	{
		Start("gold", "pack_129999", "eur_129999");
		Assert.Equal(new[] { "supported True", "ready" }, events);
		AppleIAPItem item = AppleIAPIOS.Instance().GetItemInfo("pack_129999");
		Assert.Equal("pack_129999", item.title);
		Assert.Equal("USD", item.currency);
		Assert.Equal(1299.99f, AppleIAPIOS.Instance().GetItemPrice("pack_129999"));
		// A comma decimal price (1.299,99 €), and a device region that groups with a dot.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formatting uses a comma as the decimal separator. Both the comma-priced euro item
		// and the dot-grouped dollar item must still read as 1299.99 under it.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal(new[] { 1299.99f, 1299.99f }, new[] { "eur_129999", "pack_129999" }.Select(AppleIAPIOS.Instance().GetItemPrice));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void PurchaseFailsUnpaidAndCompletesWithAReceiptOnceMarkedPaid()
	{
		Start("coins_499");
		// Extras lose spaces, line breaks, '=' and '&'. So "user id\n" = "a=b&c" becomes
		// userid=abc, and the "&=" key, left empty, is dropped. Quantity 2 reaches the failure
		// message.
		AppleIAPIOS.Instance().Purchase("coins_499", 2, new Dictionary<string, string> { { "user id\n", "a=b&c" }, { "&=", "x" }, { "k", "v" } });
		PlayerLoop.Frame();
		Assert.Equal("failed coins_499: payment not made (quantity 2, extras \"userid=abc&k=v\")", events.Last());
		_em_AppleIAP_MarkPaid("coins_499");
		AppleIAPIOS.Instance().Purchase("coins_499", 3, null);
		PlayerLoop.Frame();
		Assert.Equal("completed coins_499", events.Last());
		Assert.Equal(3, receipt.quantity);
		Assert.NotEmpty(receipt.transactionId);
		Assert.InRange(receipt.transactionDate.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
	}

	[Fact]
	public void RestoreReportsOwnedProductsThenRestored()
	{
		_em_AppleIAP_MarkPaid("owned_level");
		Start("owned_level", "unowned_level");
		events.Clear();
		AppleIAPIOS.Instance().RestoreCompletedTransactions();
		PlayerLoop.Frame();
		Assert.Equal(new[] { "owned owned_level", "restored" }, events);
	}

	[Fact]
	public void ShortReceiptsRaiseNothingAndServerResponsesAreUnescaped()
	{
		Start();
		events.Clear();
		// Messages are queued to the agent directly. "f" with a three-field receipt raises no
		// event. The "m" and "n" responses are URL-decoded: "+" becomes a space, %21 becomes "!"
		// and %2B becomes "+".
		PlayerLoop.QueueMessage("AppleIAPAgent", "f", "gold|||86400|||t1");
		PlayerLoop.QueueMessage("AppleIAPAgent", "m", "gold|||a+b%21");
		PlayerLoop.QueueMessage("AppleIAPAgent", "n", "gold|||c+d%2B");
		PlayerLoop.Frame();
		Assert.Equal(new[] { "posted gold: a b!", "not posted gold: c d+" }, events);
	}
}
