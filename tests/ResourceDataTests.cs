using UnityEngine;
using Xunit;

// The shipped package list and puzzles, read as boot, the tutorial and puzzleChoicePanel read them.
public class ResourceDataTests : GameTest
{
	[Fact]
	public void EveryShippedSolutionObeysTheRulesOfItsLevel()
	{
		PackageManager.CarouselGroups.Clear();
		PackageManager.Packages.Clear();
		PackageManager.LoadPackageInfo((Resources.Load("data/packages") as TextAsset).text);
		Assert.Equal("17002", PackageManager.Packages[0].PuzzleIds[0]);
		List<string> ids = PackageManager.Packages.SelectMany(pkg => pkg.PuzzleIds).ToList();
		Assert.Equal(ids.Count, ids.Distinct().Count());

		foreach (Package pkg in PackageManager.Packages)
		{
			Assert.Equal(pkg.PuzzleCount, pkg.PuzzleIds.Count);
			LevelManager.SelectedPackage = pkg;
			LevelManager.SelectedBoardType = pkg.CarouselGroup.BoardType;
			LevelManager.CurrentSequence = pkg.PuzzleIds;
			for (LevelManager.IndexInCurrentSequence = 0; LevelManager.IndexInCurrentSequence < pkg.PuzzleCount; LevelManager.IndexInCurrentSequence++)
			{
				// throws on a blanked cell that is not on the board
				LevelManager.LoadNewPuzzle();
				Puzzle p = LevelManager.Current;
				Assert.Equal(pkg.CarouselGroup.looseKeys, p.LooseBlockKeys);
				Assert.Equal(pkg.CarouselGroup.adjacentKeys, p.AdjacentBlockKeys);
				Assert.Equal(pkg.looseKeys.Concat(pkg.adjacentKeys), p.LooseBlockKeys.Concat(p.AdjacentBlockKeys));
				Assert.Contains(0, p.StartBoard);

				// With every cell a known kind and the counts summing to a row, "none over its count"
				// (what ValidateBoardAll checks) means each row, column and box holds exactly its counts.
				p.CurrentBoard = p.SolvedBoard;
				RulesManager.InitRulesSet(p.BoardType, p.GameMode);
				Assert.All(p.SolvedBoard, k => Assert.InRange(k, 1, RulesManager.NumTileTypes));
				Assert.Equal(RulesManager.numCols, p.LooseBlockKeys.Sum() + p.AdjacentBlockKeys.Sum());
				Assert.True(RulesManager.ValidateBoardAll(), p.PuzzleId + ": " + RulesManager.ErrorCategory + " " + RulesManager.ErrorIndex);
			}
		}
	}
}
