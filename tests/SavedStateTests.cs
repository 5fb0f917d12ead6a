/*
 * Checks persistent state across SaveGame, Settings, AwardsManager, SocialManager and
 * ThemeManager. These hold static state and PlayerPrefs, so each test either restores what it
 * changes or asserts in a set order. Covered here: moving a binary save file into PlayerPrefs,
 * culture-independent typed settings, username cleanup, award thresholds and the report queue, the
 * game-service round trip, and hex colours.
 */
using System.Collections;
using System.Globalization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// SaveGame's move to PlayerPrefs, Settings, awards and theme colours.
public class SavedStateTests : GameTest
{
	[Fact]
	public void ALegacySaveFileMovesIntoPlayerPrefsOnceWithoutItsCheckKeys()
	{
		// The table mixes a known setting, a username, an award key, a float, a key ending in
		// _check and an unknown key, so each migration path is hit.
		using (FileStream f = File.Create(Path.Combine(dir, "default.sav")))
			new BinaryFormatter().Serialize(f, new Hashtable { { "PackageCredits", 12 }, { "username", "bob" }, { "achievement_playtime_1", 42 },
				{ "vol", 0.25f }, { "PackageCredits_check", "x" }, { "a_used_key", 1 } });
		// Clearing the flag and wiping PlayerPrefs makes the migration run fresh. The assert after
		// Load shows the file is still readable afterwards.
		Settings.IsMigratedToPlayerPrefs = false;
		SaveGame.DeleteAll();
		SaveGame.Load();
		Assert.NotNull(SaveGame.LoadFromFile("default.sav"));
		SaveGame.EnsureMigrated();
		Assert.Equal(1, PlayerPrefs.GetInt("IsMigratedToPlayerPrefs"));
		Assert.Equal(12, Settings.PackageCredits);
		Assert.Equal("bob", Settings.Username);
		Assert.True(AwardsManager.AllAwards[AwardId.playtime_1].Awarded);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("vol", 0f));
		Assert.False(PlayerPrefs.HasKey("PackageCredits_check") || PlayerPrefs.HasKey("a_used_key"));
		// The second EnsureMigrated leaves the new value alone, because the flag is already 1.
		Settings.PackageCredits = 5;
		SaveGame.EnsureMigrated();
		Assert.Equal(5, Settings.PackageCredits);
	}

	[Fact]
	public void SettingsTakeInvariantStringsOfTheirOwnTypeOnly()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		float delay = Settings.GetVal<float>("ValidationDelay");
		int percent = Settings.GetVal<int>("PuzzleTimeReportingPercentage");
		string faq = Settings.GetVal<string>("faqUrl");
		try
		{
			// Under de-DE the decimal separator is a comma, so reading 0.5 back shows the value
			// was parsed with the invariant culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Settings.UpdateValFromString("ValidationDelay", "0.5", "float");
			Settings.UpdateValFromString("PuzzleTimeReportingPercentage", "50", "int");
			Settings.UpdateValFromString("faqUrl", "http://127.0.0.1/faq", "string");
			// A bool type on the float key leaves the value unchanged without an error, while int
			// throws.
			Settings.UpdateValFromString("ValidationDelay", "2", "bool");
			Assert.Throws<InvalidOperationException>(() => Settings.UpdateValFromString("ValidationDelay", "2", "int"));
			Assert.Equal(0.5f, Settings.GetVal<float>("ValidationDelay"));
			Assert.Equal(50, Settings.GetVal<int>("PuzzleTimeReportingPercentage"));
			Assert.Equal("http://127.0.0.1/faq", Settings.GetVal<string>("faqUrl"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			Settings.SetVal("ValidationDelay", delay);
			Settings.SetVal("PuzzleTimeReportingPercentage", percent);
			Settings.SetVal("faqUrl", faq);
		}
	}

	[Fact]
	public void UsernamesAreTrimmedToElevenLowerCaseWordCharactersAndBlankOnesIgnored()
	{
		Assert.Matches("^player[0-9]{4}$", Settings.Username);
		// The input loses its spaces, '!' and '-', keeps the underscore, is lower-cased and is cut
		// to its first 11 characters.
		Settings.Username = "  Bob Smith!!_XYZ-12345 ";
		Assert.Equal("bobsmith_xy", Settings.Username);
		// Input with no word characters at all keeps the previous name.
		Settings.Username = " !?- ";
		Assert.Equal("bobsmith_xy", Settings.Username);
	}

	static string Granted()
	{
		// CurrentAwards lists only what this check granted, so an award earned earlier shows up
		// again nowhere.
		AwardsManager.CheckForAwards();
		return string.Join(" ", AwardsManager.CurrentAwards.Select(a => a.Id));
	}

	[Fact]
	public void AwardsComePastTheirThresholdsOnceEachWithACreditAndAreQueuedForReport()
	{
		Puzzle p = LevelManager.Current;
		p.Difficulty = Difficulty.moderate;
		int credits = Settings.PackageCredits;
		// Exactly 60 minutes and 10000 tiles grant nothing. One more of each does.
		AwardsManager.MinutesPlayed = 60;
		AwardsManager.TilesSet = 10000;
		AwardsManager.TotalModeratePuzzlesSolved = 30;
		Assert.Equal("first_moderate_puzzle", Granted());
		AwardsManager.MinutesPlayed = 61;
		AwardsManager.TilesSet = 10001;
		Assert.Equal("playtime_1 tiles_10k moderate_32_puzzles", Granted());
		p.Difficulty = Difficulty.hard;
		p.ElapsedTime = TimeSpan.FromSeconds(419);
		Assert.Equal("first_hard_puzzle", Granted());
		p.BoardType = BoardType.square3x3;
		AwardsManager.WasPuzzleAlreadySolved = true;
		// An already-solved 3x3 hard puzzle earns nothing. At 7 minutes (420 s) it misses the fast
		// award, and at 419 s it gets it.
		Assert.Equal("", Granted());
		AwardsManager.WasPuzzleAlreadySolved = false;
		p.ElapsedTime = TimeSpan.FromMinutes(7);
		Assert.Equal("", Granted());
		p.ElapsedTime = TimeSpan.FromSeconds(419);
		Assert.Equal("solved_hard_fast", Granted());
		// Six awards were granted, one credit each, and the queue lists them in grant order.
		Assert.Equal(credits + 6, Settings.PackageCredits);
		Assert.Equal("first_moderate_puzzle,playtime_1,tiles_10k,moderate_32_puzzles,first_hard_puzzle,solved_hard_fast", AwardsManager.ToBeReportedAwardIds);
	}

	[Fact]
	public void QueuedAwardsWaitForSignInAndTheServiceGivesThemBackAfterAWipe()
	{
		SocialManager.Init();
		bool? signedIn = null;
		Environment.SetEnvironmentVariable("UNITY_OFFLINE", "1");
		Social.localUser.Authenticate(ok => signedIn = ok);
		// With UNITY_OFFLINE set, sign-in fails, so both granted achievements stay queued.
		Assert.False(signedIn);
		AwardsManager.GrantFirstUnearnedAchievement();
		AwardsManager.GrantFirstUnearnedAchievement();
		Assert.Equal("tiles_10k,playtime_1", AwardsManager.ToBeReportedAwardIds);
		Environment.SetEnvironmentVariable("UNITY_OFFLINE", null);
		Social.localUser.Authenticate(ok => signedIn = ok);
		Assert.True(signedIn);
		AwardsManager.RegisterAchievementsWithGameService();
		Assert.Equal("", AwardsManager.ToBeReportedAwardIds);
		// After the local history is wiped, only the two achievements the service accepted come
		// back.
		AwardsManager.DeleteAwardHistory();
		AwardsManager.EnsureServiceAwardedAchievementsAreAlsoGrantedLocally();
		Assert.Equal(new[] { AwardId.tiles_10k, AwardId.playtime_1 }, AwardsManager.AllAwards.Values.Where(a => a.Awarded).Select(a => a.Id));
	}

	[Fact]
	public void HexColoursAreOpaqueWithSixDigitsAndTakeAlphaFromEight()
	{
		// Six digits give full alpha. In eight digits the last pair is the alpha, each pair
		// divided by 255.
		Assert.True(ThemeManager.ColorFromHex("00a7c2") == new Color(0f, 167 / 255f, 194 / 255f, 1f));
		Assert.True(ThemeManager.ColorFromHex("FF000040") == new Color(1f, 0f, 0f, 64 / 255f));
	}
}
