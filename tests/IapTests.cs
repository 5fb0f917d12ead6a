/*
 * Checks that bought bundles unlock only the packages tied to them. It does this first through the
 * editor platform and its delayed fake purchase, then through IapManager.Init on Google Play.
 * There, paid status comes from GoogleIAB.MarkPaid, and each step needs player-loop frames to
 * finish.
 */
using UnityEngine;
using Xunit;

// IapManager over the editor platform and over Google Play against the unpaid billing stand-in.
public class IapTests : GameTest
{
	readonly Package easy = new Package { Id = "rt_easy", BundleId = "51" }, medium = new Package { Id = "rt_medium", BundleId = "52" }, free = new Package { Id = "rt_free", BundleId = "free" };

	public IapTests()
	{
		// Replacing the carousel groups limits every unlock to these three packages, in the order
		// that Locked reports them.
		PackageManager.CarouselGroups = new List<CarouselGroup> { new CarouselGroup { Packages = new List<Package> { easy, medium, free } } };
	}

	bool[] Locked { get { return new[] { easy.IsLocked, medium.IsLocked, free.IsLocked }; } }

	[Fact]
	public void PurchasedBundlesUnlockTheirOwnPackagesOnceAndTheWorksUnlocksAll()
	{
		new GameObject("globals").AddComponent<globals>();
		var editor = new UnityEditorIapPlatform();
		editor.Init();
		IapManager.Active = editor;
		Assert.Equal(0, IapManager.UnlockPackagesForPurchasedBundles());
		editor.Purchase(editor.IapBundles.Find(b => b.GenericId == "51"));
		// The editor purchase completes only once the player loop has run past its delay; 2.1
		// seconds is enough.
		PlayerLoop.RunSeconds(2.1f);
		Assert.True(editor.PurchaseCompleted);
		Assert.Equal(1, IapManager.UnlockPackagesForPurchasedBundles());
		Assert.Equal(new[] { false, true, true }, Locked);
		// Packages that are already unlocked are not counted again, so a second call returns 0.
		// Bundle 99 then unlocks the other two, the free one included.
		Assert.Equal(0, IapManager.UnlockPackagesForPurchasedBundles());
		editor.Purchase(editor.IapBundles.Find(b => b.GenericId == "99"));
		PlayerLoop.RunSeconds(2.1f);
		Assert.Equal(2, IapManager.UnlockPackagesForPurchasedBundles());
		Assert.Equal(new[] { false, false, false }, Locked);
	}

	[Fact]
	public void GooglePlayListsTheStoreRestoresWhatIsOwnedAndBuysOnlyWhatIsPaid()
	{
		// Marked paid before Init, so the restore during initialisation unlocks rt_easy and easy
		// starts unlocked.
		GoogleIAB.MarkPaid("fd_51");
		IapManager.Active = null;
		IapManager.Init();
		var google = (GooglePlayIapPlatform)IapManager.Active;
		PlayerLoop.Frame();
		PlayerLoop.Frame();
		Assert.True(IapManager.IsInitialized);
		Assert.Equal(IapPlatformBase.GenericIds, google.IapBundles.Select(b => b.GenericId));
		IapBundle gems = google.IapBundles[0], middle = google.IapBundles.Find(b => b.GenericId == "52");
		Assert.Equal("fd_11 True fd_52 False", gems.DisplayName + " " + gems.IsConsumable + " " + middle.DisplayName + " " + middle.IsConsumable);
		Assert.Equal(new[] { false, true, true }, Locked);

		google.Purchase(middle);
		PlayerLoop.Frame();
		Assert.True(google.PurchaseFailed);
		Assert.Equal("purchase of fd_52 not paid", google.ErrorMessage);
		GoogleIAB.MarkPaid("fd_11");
		google.Purchase(gems);
		PlayerLoop.Frame();
		// The consumable gems purchase needs a second frame to complete, while the non-consumable
		// fd_52 completes in one.
		Assert.False(google.PurchaseCompleted || google.PurchaseFailed);
		PlayerLoop.Frame();
		Assert.True(google.PurchaseCompleted);
		GoogleIAB.MarkPaid("fd_52");
		google.Purchase(middle);
		PlayerLoop.Frame();
		Assert.True(google.PurchaseCompleted);
		google.OnDestroy();
	}

	[Fact]
	public void OfflineBillingFailsInitialisationWithTheStoreError()
	{
		Environment.SetEnvironmentVariable("UNITY_OFFLINE", "1");
		IapManager.Active = null;
		IapManager.Init();
		PlayerLoop.Frame();
		Assert.True(IapManager.Active.InitializationFailed);
		Assert.False(IapManager.IsInitialized);
		Assert.Equal("billing unavailable: network unreachable", IapManager.Active.ErrorMessage);
		IapManager.Active.OnDestroy();
	}
}
