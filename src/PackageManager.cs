/*
 * Builds the catalog of carousel groups and packages from a catalog XML string and tracks each
 * package's lock state and puzzle ids. LoadPackageInfo fills the static CarouselGroups and
 * Packages lists and links each package to its group. A package's puzzle ids are read lazily from
 * its own data resource on first access. Lock state and completion live in PlayerSafePrefs under
 * keys derived from package and puzzle ids, which LevelManager and IapManager share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarouselGroup
{
	// these packages all have the same board type
	public string DisplayName;
	
	public BoardType BoardType;

    public int[] adjacentKeys;
    public int[] looseKeys;

    public List<Package> Packages;
}

public class Package
{
	public string Id; // matches xml root object name
    public int Price = 3;
	public int PuzzleCount;
	public string DisplayName;
	public Difficulty Difficulty;
	public CarouselGroup CarouselGroup;

    public int[] adjacentKeys;
    public int[] looseKeys;
	
	// for user profile
	public int CompletedCount;
    public string BundleId;

	private List<string> puzzleIds = null; // lazy-loaded
	
	/// <summary>
	/// The first access loads the package's data/&lt;Id&gt; resource, and later reads reuse the
	/// list.
	/// </summary>
	public List<string> PuzzleIds {
		get {
			if (puzzleIds == null)
			{
				LoadPuzzleIdsForPackage();
			}
			return puzzleIds;
		}
	}
	
	/// <summary>
	/// Counts puzzles that have a completed_ key, which SaveCompletedPuzzleTime writes; reading
	/// PuzzleIds here may trigger the lazy load.
	/// </summary>
	public void UpdateCompletedCount()
	{
		List<string> completedPuzzleIds = PuzzleIds.FindAll(id => PlayerSafePrefs.HasCustomKey("completed_" + id));
		this.CompletedCount = completedPuzzleIds.Count;
	}
	
	/// <summary>
	/// Every &lt;p&gt; element contributes its id attribute in document order, and calling this
	/// directly replaces any earlier list.
	/// </summary>
	public void LoadPuzzleIdsForPackage()
	{
		string path = "data/" + Id;
		TextAsset ta = Resources.Load(path) as TextAsset;
		string xml = ta.text;
		
		XmlWrapper xw = new XmlWrapper();
		xw.LoadXml(xml);
		
		puzzleIds = new List<string>();
        foreach (XmlWrapperNode node in xw.GetElementsByTagName("p"))
		{
			puzzleIds.Add(node.GetAttributeValue("id"));
		}
	}
	
	public static Package FindById(string id)
	{
		return PackageManager.Packages.Find(p => p.Id == id);
	}


	/// <summary>
	/// A package counts as unlocked only when its stored int is above 0, so a missing key means
	/// locked; setting the property writes 1 or 0.
	/// </summary>
	public bool IsLocked
	{
		get
		{
			bool unlocked = PlayerSafePrefs.GetCustomInt("package_unlocked_" + Id) > 0;
			return !unlocked;	
		}
		set
		{
			bool unlocked = !value;
			PlayerSafePrefs.SetCustomInt("package_unlocked_" + Id, unlocked ? 1 : 0);	
		}
	}
}

public class IAP
{
	public string PackageId;
	public string Marketplace;
	public string Tag;
}

public class PackageManager
{
    public static List<CarouselGroup> CarouselGroups = new List<CarouselGroup>();
	
	public static List<Package> Packages = new List<Package>();

	public static bool PackageListLoaded = false;
	
	// package data is expensive to load - xml data is big and we gotta parse it to load into memory. putting the onus
	// on the caller - wasn't sure if this load was too expensive to do willy nilly.
	public static void LoadPackageInfo(string content)
	{
        // Expects carouselGroup elements with bt, ab and optional suffix and lb attributes, each
        // holding package elements with id, count, name, diff, ab and bundleid plus optional lb
        // and fblock. Each call appends to CarouselGroups and Packages without clearing them, so
        // loading twice lists every group and package twice.
        Debug.Log("LoadPackageInfo: " + content);

        XmlWrapper xw = new XmlWrapper();
		xw.LoadXml(content);

        // load CarouselGroups
        foreach (XmlWrapperNode ncg in xw.GetElementsByTagName("carouselGroup"))
        {
            CarouselGroup cg = new CarouselGroup();
            // bt must name a BoardType member. The display name is the board size, such as "9 x
            // 9", followed by a space and the suffix when one is given.
            cg.BoardType = LevelManager.GetBoardTypeFromString(ncg.GetAttributeValue("bt"));
            cg.DisplayName = LevelManager.GetBoardTypeDisplayString(cg.BoardType);
            if (ncg.HasAttribute("suffix")) cg.DisplayName += " " + ncg.GetAttributeValue("suffix");
            string looseBlocksStr = ncg.GetAttributeValue("lb");
            cg.looseKeys = looseBlocksStr == string.Empty ?
                new int[] { } :
                Util.StringListToIntArray(new List<string>(looseBlocksStr.Split(new char[] {','})));
            string adjacentBlocksStr = ncg.GetAttributeValue("ab");
            cg.adjacentKeys = Util.StringListToIntArray(new List<string>(adjacentBlocksStr.Split(new char[] {','})));
            CarouselGroups.Add(cg);

            // load Packages in CarouselGroup
            cg.Packages = new List<Package>();
            foreach (XmlWrapperNode npkg in ncg.SelectNodes("package"))
            {
                Package pkg = new Package();
                pkg.Id = npkg.GetAttributeValue("id");
                pkg.PuzzleCount = int.Parse(npkg.GetAttributeValue("count"));
                pkg.DisplayName = npkg.GetAttributeValue("name");
                // diff holds the numeric value of a Difficulty member.
                pkg.Difficulty = (Difficulty) int.Parse(npkg.GetAttributeValue("diff"));
                string lbs = npkg.GetAttributeValue("lb");
                pkg.looseKeys = lbs == string.Empty ?
                    new int[] { } :
                    Util.StringListToIntArray(new List<string>(lbs.Split(new char[] {','})));
                string abs = npkg.GetAttributeValue("ab");
                pkg.adjacentKeys = Util.StringListToIntArray(new List<string>(abs.Split(new char[] {','})));

                // Every package must name a bundle, and a missing bundleid stops the whole load.
                if (!npkg.HasAttribute("bundleid")) throw new System.InvalidOperationException("nuh uh bitchy");

                pkg.BundleId = npkg.GetAttributeValue("bundleid");

                // Free packages are unlocked and persisted at load, except when
                // Settings.IsFacebook is set and the package carries fblock. Packages are never
                // locked here, so unlocks from purchases survive reloads.
                if (pkg.BundleId == "free")
                {
                    if (!Settings.IsFacebook || !npkg.HasAttribute("fblock"))
                    {
                        // this is so packages can post messages to friend's walls by issuing a link to the 
                        //  specific free package unlocked for facebook users
                        pkg.IsLocked = false;
                    }
                }

                pkg.CarouselGroup = cg;
                cg.Packages.Add(pkg);
                Packages.Add(pkg);
            }
        }
	}

    public static CarouselGroup FindCarouselGroupByPackage(Package p)
    {
        return CarouselGroups.Find(cg => cg.Packages.Contains(p));
    }

	/// <summary>
	/// Reads the package id that SaveProgress stored for the puzzle and returns null if that id is
	/// not in Packages.
	/// </summary>
	internal static Package FindPackageByInProgressPuzzleId(string puzzleId)
	{
		string packageId = PlayerSafePrefs.GetCustomString("progress_packageid_" + puzzleId);
		return Packages.Find(p => p.Id == packageId);
	}
}
