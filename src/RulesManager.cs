/*
 * Checks a grid puzzle held as a flat array of tile keys, with key 0 meaning blank. InitRulesSet
 * must run first: it fixes the grid and box sizes for the board type and builds the allowed count
 * per key from the current level. It also precomputes the row, column and box cell lists, the
 * per-key tallies, the in-box neighbour table and the adjacency accumulators. Validation compares
 * every column, row and box against the allowed counts and requires each adjacency key in a filled
 * box to touch another of its kind. Failures go to the static error fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RulesManager
{
	#region public
	/// <summary>
	/// Shared board read by validation, tallies, hints and links; FindHintPromptCandidate and
	/// SetupTallyStructures reload it from the current level.
	/// </summary>
	public static int[] currBoard;

	public static int numRows = 0;
	public static int numCols = 0;
	public static int boxWidth = 0;
	public static int boxHeight = 0;
	public static int numBoxRows = 0;
	public static int numBoxCols = 0;
	static BoardType boardType;
	
	public static int numTiles = 0;

	public static ErrorCategory ErrorCategory;
	public static int ErrorIndex;
	public static int ErrorTileKind;
	public const int BLANK_KEY = 0, CIRCLE_KEY = 1, TRIANGLE_KEY = 2, SQUARE_KEY = 3, DIAMOND_KEY = 4, HYPER_KEY = 5;
	#endregion
	
	#region init

	/// <summary>
	/// Only the five listed board types are accepted; any other throws before the dimensions are
	/// changed.
	/// </summary>
	public static void InitRulesSet(BoardType bt, GameMode gameMode)
	{
		boardType = bt;
		if (boardType == BoardType.square3x3)
		{
			numRows = 9;
			numCols = 9;
			boxWidth = 3;
			boxHeight = 3;
		}
		else if (boardType == BoardType.square4x2)
		{
			numRows = 8;
			numCols = 8;
			boxWidth = 4;
			boxHeight = 2;
		}
		else if (boardType == BoardType.square3x2)
		{
			numRows = 6;
			numCols = 6;
			boxWidth = 3;
			boxHeight = 2;
		}
		else if (boardType == BoardType.square5x2)
		{
			numRows = 10;
			numCols = 10;
			boxWidth = 5;
			boxHeight = 2;
		}
		else if (boardType == BoardType.square4x3)
		{
			numRows = 12;
			numCols = 12;
			boxWidth = 4;
			boxHeight = 3;
		}
		else
		{
			throw new InvalidOperationException();
		}

		// For square4x2 this gives 8/2 = 4 box rows, 8/4 = 2 box columns, 64 tiles, and eight
		// boxes of 4x2 cells.
		numBoxRows = numRows / boxHeight;
		numBoxCols = numCols / boxWidth;

		numTiles = numRows * numCols;

		requiredCountByType.Clear();

		// Loose keys take 1..L in order and adjacency keys follow as L+1..L+A. With two of each,
		// keys 1 and 2 are loose, and 3 and 4 are adjacency keys. Each key maps to its allowed
		// count per row, column or box.
		for (int i = 1; i <= LevelManager.Current.LooseBlockKeys.Length; ++i)
		{
			requiredCountByType[i] = LevelManager.Current.LooseBlockKeys[i-1];
		}

		for (int i = 1; i <= LevelManager.Current.AdjacentBlockKeys.Length; ++i)
		{
			int ii = LevelManager.Current.LooseBlockKeys.Length + i;

			requiredCountByType[ii] = LevelManager.Current.AdjacentBlockKeys[i-1];
		}

		NumTileTypes = requiredCountByType.Keys.Count;
		// Keys greater than this value are treated as adjacency-constrained everywhere below.
		maxLooseKey = LevelManager.Current.LooseBlockKeys.Length;
		
		// These setup steps read the dimensions and the count table set above, so they must come
		// after them.
		SetupCellIndicesLists();

		SetupTallyStructures();

		SetupAdjacentIndices();

		// Only keys above maxLooseKey, the adjacent keys, get an accumulator list.
		SetupForBoxAdjacencyTesting();
	}

	public static int NumTileTypes { get; set; }


	static void DebugAuditIndices()
	{
		foreach (int k in cellIndicesForBox.Keys)
		{
			string str = string.Empty;
			foreach (int i in cellIndicesForBox[k])
			{
				str += i.ToString() + ",";
			}
			Debug.Log(string.Format("cellIndicesForBox[{0}]: {1}", k, str));
		}

		foreach (int k in cellIndicesForRow.Keys)
		{
			string str = string.Empty;
			foreach (int i in cellIndicesForRow[k])
			{
				str += i.ToString() + ",";
			}
			Debug.Log(string.Format("cellIndicesForRow[{0}]: {1}", k, str));
		}

		foreach (int k in cellIndicesForCol.Keys)
		{
			string str = string.Empty;
			foreach (int i in cellIndicesForCol[k])
			{
				str += i.ToString() + ",";
			}
			Debug.Log(string.Format("cellIndicesForCol[{0}]: {1}", k, str));
		}
	}
	#endregion

	#region hint prompting

	#region public
	public static ErrorCategory HintPromptCategory;
	public static int HintPromptIndex;

	/// <summary>
	/// Reports the first column, then the first row, that has exactly one blank cell. When there is
	/// none, HintPromptIndex stays -1 and HintPromptCategory keeps its old value.
	/// </summary>
	public static bool FindHintPromptCandidate()
	{
		currBoard = LevelManager.Current.CurrentBoard;

		HintPromptIndex = -1;

		// col first, then row
		for (int i = 0; i < numCols; ++i)
		{
			if (CountBlanksForRange(cellIndicesForCol[i]) == 1)
			{
				HintPromptCategory = ErrorCategory.colCount;
				HintPromptIndex = i;
				return true;
			}
		}

		for (int i = 0; i < numRows; ++i)
		{
			if (CountBlanksForRange(cellIndicesForRow[i]) == 1)
			{
				HintPromptCategory = ErrorCategory.rowCount;
				HintPromptIndex = i;
				return true;
			}
		}

		return false;
	}
	#endregion

	#region private
	static int CountBlanksForRange(int[] range)
	{
		int count = 0;		

		for (int i = 0; i < range.Length; ++i)
		{
			if (currBoard[range[i]] == BLANK_KEY)
			{
				++count;
			}
		}
		
		return count;
	}
	#endregion
	#endregion

	#region validation
	#region public
	/// <summary>
	/// Stops at the first failing group: all columns, then all rows, then each box for counts and
	/// then adjacency. The group goes to ErrorCategory and ErrorIndex, and the offending key to
	/// ErrorTileKind. Blanks are never counted because key 0 is not in the count table.
	/// </summary>
	public static bool ValidateBoardAll()
	{
		for (int i = 0; i < numCols; ++i)
		{
			bool success = AreCountsWithinLimits(cellIndicesForCol[i]);

			if (!success)
			{
				return RecordError(ErrorCategory.colCount, i);
			}
		}

		for (int i = 0; i < numRows; ++i)
		{
			bool success = AreCountsWithinLimits(cellIndicesForRow[i]);

			if (!success)
			{
				return RecordError(ErrorCategory.rowCount, i);
			}
		}

		for (int i = 0; i < numBoxCols * numBoxRows; ++i)
		{
			bool success = AreCountsWithinLimits(cellIndicesForBox[i]);
			
			if (!success)
			{
				return RecordError(ErrorCategory.boxCount, i);
			}

			success = IsBoxAdjacencyValid(i, cellIndicesForBox[i]);
			
			if (!success)
			{
				return RecordError(ErrorCategory.boxAdjacency, i);
			}
		}

		return true;
	}
	#endregion
	
	#region private
	/// <summary>
	/// Always returns false so callers can return its result directly as the failed outcome.
	/// </summary>
	public static bool RecordError(ErrorCategory cat, int index)
	{
		ErrorCategory = cat;
		ErrorIndex = index;

		return false;
	}
	#endregion
	#endregion

	#region adjacency
	#region public

	/// <summary>
	/// Boxes are numbered row-major. On a 9x9 board with 3x3 boxes, tile 40 is row 4, column 4,
	/// giving 4/3 + (4/3)*3 = 4, the centre box.
	/// </summary>
	public static int GetBoxIndexFromTileIndex(int tileIndex)
	{
		var rowIndex = tileIndex / RulesManager.numCols;
		var colIndex = tileIndex % RulesManager.numCols;
		
		return (colIndex / RulesManager.boxWidth) + (rowIndex / RulesManager.boxHeight) * (RulesManager.numCols / RulesManager.boxWidth);
	}

	/// <summary>
	/// Clears every link and then rebuilds only the box that holds the tile, so afterwards links
	/// holds entries for that box only.
	/// </summary>
	public static void RefreshLinksForBoxByTileIndex(int index)
	{
		RulesManager.links.Clear();

		int boxIndex = GetBoxIndexFromTileIndex(index);

		CheckBoxAdjacencyLinkColoration(boxIndex, RulesManager.cellIndicesForBox[boxIndex]);
	}

	public static void RefreshLinksAll()
	{
		RulesManager.links.Clear();
		
		for (int i = 0; i < numBoxCols * numBoxRows; ++i)
		{			
			CheckBoxAdjacencyLinkColoration(i, cellIndicesForBox[i]);
		}
	}
	#endregion
	
	#region private
	
	/// <summary>
	/// For each adjacency key, the box-relative indices holding that key; emptied at the start of
	/// each box check.
	/// </summary>
	static Dictionary<int, List<int>> accumulator;
	
	static void SetupForBoxAdjacencyTesting()
	{
		accumulator = new Dictionary<int, List<int>>();
		
		foreach (int kt in requiredCountByType.Keys)
		{
			if (kt > RulesManager.maxLooseKey)
			{
				accumulator[kt] = new List<int>();
			}
		}
	}

	/// <summary>
	/// Returns true without checking when the box has any blank, so only filled boxes can fail.
	/// Otherwise every adjacency-key tile needs at least one same-key orthogonal neighbour inside
	/// the box. The first isolated tile fails the box and sets ErrorTileKind. Two separate touching
	/// pairs of one key still pass.
	/// </summary>
	static bool IsBoxAdjacencyValid(int boxIndex, int[] range)
	{
		foreach (KeyValuePair<int, List<int>> kvp in accumulator)
		{
			kvp.Value.Clear();
		}
		
		for (int i = 0; i < range.Length; ++i)
		{
			int absIndex = range[i];
			int key = currBoard[absIndex];
			
			if (key == BLANK_KEY)
			{
				// don't evaluate this group since it's incomplete
				return true;
			}
			
			if (key > RulesManager.maxLooseKey)
			{
				// Converted to a box-relative index because adjacentIndices describes the cells of
				// a single box.
				int relIndex = AbsoluteToRelativeTransform(absIndex);

				accumulator[key].Add(relIndex);
			}
		}
		
		bool result = true;

		foreach (KeyValuePair<int, List<int>> kvp in accumulator)
		{
			bool innerResult = true;
			
			foreach (int i in accumulator[kvp.Key])
			{
				bool found = false;
				
				for (int n = 0; n < adjacentIndices[i].Length; ++n)
				{
					int iAdject = adjacentIndices[i][n];
					
					if (accumulator[kvp.Key].Contains(iAdject))
					{
						found = true;
						break;
					}
				}
				
				// after the above inner loop, if this index doesn't have an adjacent then we're done for this group
				if (!found)
				{
					innerResult = false;
					ErrorTileKind = kvp.Key;
					break;
				}
			}
			
			if (!innerResult)
			{
				result = false;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Builds display links for one box. Each adjacency-key tile links to its first same-key
	/// neighbour in sorted order, skipping a neighbour that already links back to it. Every other
	/// cell in the box gets TargetIndex -1. Unlike validation, blanks do not stop the scan.
	/// </summary>
	static void CheckBoxAdjacencyLinkColoration(int boxIndex, int[] range)
	{
		foreach (KeyValuePair<int, List<int>> kvp in accumulator)
		{
			kvp.Value.Clear();
		}
		
		for (int i = 0; i < range.Length; ++i)
		{
			int absIndex = range[i];
			int key = currBoard[absIndex];
			
			if (key > RulesManager.maxLooseKey)
			{
				int relIndex = AbsoluteToRelativeTransform(absIndex);
				
				accumulator[key].Add(relIndex);
			}
		}

		foreach (int key in accumulator.Keys)
		{
			foreach (int i in accumulator[key])
			{
				for (int n = 0; n < adjacentIndices[i].Length; ++n)
				{
					int iAdject = adjacentIndices[i][n];
					
					if (accumulator[key].Contains(iAdject))
					{
						int absCur = RelativeToAbsoluteIndexTransform(boxIndex, i);
						int absAdj = RelativeToAbsoluteIndexTransform(boxIndex, iAdject);

						// if this absIndex.TargetIndex doesn't exist, or it isn't adjacent to the one we just saw, add the link
						// (convenient that we can exploit the -1 exceptional case just by checking for adjacency discrepancy here)
						if (RulesManager.links.ContainsKey(absAdj)
						    && RulesManager.links[absAdj].TargetIndex == absCur)
						{
							continue;
						}
						else
						{
							// we only need one direction, since link is bidirectional 
							int diff = iAdject - i;

							dir d;

							if (diff == -1)
							{
								d = dir.w;
							}
							else if (diff == 1)
							{
								d = dir.e;
							}
							else if (diff < 0)
							{
								d = dir.n;
							}
							else
							{
								d = dir.s;
							}

							RulesManager.links[absCur] = new LinkInfo
							{
								TargetIndex = absAdj,
								Dir = d
							};

							// One outgoing link per tile: the search ends at the first neighbour
							// that does not already link back.
							break;
						}
					}
				}
			}
			
			// the rest of the links that aren't matching adjacents of the key type should be marked as -1, 
			//    so they will display as normal (empty) tiles
			for (int q = 0; q < range.Length; ++q)
			{
				int absIndex = range[q];
				
				if (!RulesManager.links.ContainsKey(absIndex))
				{
					RulesManager.links[absIndex] = new LinkInfo
						{
							TargetIndex = -1
						};
				}
			}
		}
	}
	
	/// <summary>
	/// Counts each key over the given cells and fails on the first key whose count exceeds its
	/// allowed number, recording that key in ErrorTileKind. Counts below the limit pass, so partly
	/// filled groups are accepted.
	/// </summary>
	static bool AreCountsWithinLimits(int[] indexesToCheck)
	{
		counts.Clear();
		
		foreach (int k in requiredCountByType.Keys)
		{
			counts[k] = 0;
		}
		
		for (int i = 0; i < indexesToCheck.Length; ++i)
		{
			int curIndex = indexesToCheck[i];
			
			if (requiredCountByType.ContainsKey(currBoard[curIndex]))
			{
				counts[currBoard[curIndex]]++;
			}
		}
		
		foreach (int k in requiredCountByType.Keys)
		{
			if (counts[k] > requiredCountByType[k])
			{
				ErrorTileKind = k;
				return false;
			}
		}
		
		return true;
	}
	#endregion
	#endregion
	
	#region private 

	#region setup
	
	/// <summary>
	/// Maps tile key to its allowed count per row, column and box; its key set also decides which
	/// keys the tallies, counts and accumulator track.
	/// </summary>
	static Dictionary<int, int> requiredCountByType = new Dictionary<int, int>();
	static int maxLooseKey = 1;
	
	static void SetupCellIndicesLists()
	{
		for (int i = 0; i < numRows; ++i)
		{
			int[] range = new int[numCols];

			for (int j = 0; j < numCols; ++j)
			{
				range[j] = i * numCols + j;
			}

			cellIndicesForRow[i] = range;
		}
		
		for (int i = 0; i < numCols; ++i)
		{
			int[] range = new int[numRows];
			
			for (int j = 0; j < numRows; ++j)
			{
				range[j] = j * numCols + i;
			}
			
			cellIndicesForCol[i] = range;
		}
		
		for (int brow = 0; brow < numBoxRows; ++brow)
		{
			for (int bcol = 0; bcol < numBoxCols; ++bcol)
			{
				int rowOffsetForBox = brow * boxHeight * numCols;
				int startIndex = rowOffsetForBox + bcol * boxWidth;
				
				SetupBoxIndexes(brow * numBoxCols + bcol, startIndex);
			}
		}
	}
	
	/// <summary>
	/// Lists a box's cells row by row. On 9x9 with 3x3 boxes, box 4 starts at 1*3*9 + 1*3 = 30. It
	/// holds 30, 31, 32, 39, 40, 41, 48, 49 and 50.
	/// </summary>
	static void SetupBoxIndexes(int boxNum, int startIndex)
	{
		cellIndicesForBox[boxNum] = new int[boxWidth * boxHeight];
		
		for (int h = 0; h < boxHeight; ++h)
		{
			for (int w = 0; w < boxWidth; ++w)
			{			
				cellIndicesForBox[boxNum][h * boxWidth + w] = startIndex + h * numCols + w;
			}
		}
	}
	
	static Dictionary<int, int> counts = new Dictionary<int, int>();
	
	static Dictionary<int, int[]> cellIndicesForRow = new Dictionary<int, int[]>();
	static Dictionary<int, int[]> cellIndicesForCol = new Dictionary<int, int[]>();
	static Dictionary<int, int[]> cellIndicesForBox = new Dictionary<int, int[]>();
	
	/// <summary>
	/// Keyed by absolute tile index; TargetIndex -1 marks a cell drawn without a link.
	/// </summary>
	public static Dictionary<int, LinkInfo> links = new Dictionary<int, LinkInfo>();
	
	#endregion

	#region tallies
	/// <summary>
	/// For each key, how many tiles of that key each row, column or box holds, kept in step with
	/// currBoard through UpdateTallies.
	/// </summary>
	static Dictionary<int, int[]> rowTallies = new Dictionary<int, int[]>();
	static Dictionary<int, int[]> colTallies = new Dictionary<int, int[]>();
	static Dictionary<int, int[]> boxTallies = new Dictionary<int, int[]>();

	/// <summary>
	/// With isIncremental set, call this before currBoard[index] is overwritten, because the old
	/// key is read from the board to undo its counts. Blank keys are never tallied.
	/// </summary>
	public static void UpdateTallies(int index, int newkey, bool isIncremental)
	{
		var rowIndex = index / RulesManager.numCols;
		var colIndex = index % RulesManager.numCols;
		var boxIndex = (colIndex / RulesManager.boxWidth) + (rowIndex / RulesManager.boxHeight) * (RulesManager.numCols / RulesManager.boxWidth);

		// if this is an incremental change (one tile changes),
		//    we remove the old tile key from the running sums
		if (isIncremental)
		{
			var oldkey = RulesManager.currBoard[index];
			if (oldkey != BLANK_KEY)
			{
				rowTallies[oldkey][rowIndex]--;
				colTallies[oldkey][colIndex]--;
				boxTallies[oldkey][boxIndex]--;
			}
		}

		if (newkey != BLANK_KEY)
		{
			rowTallies[newkey][rowIndex]++;
			colTallies[newkey][colIndex]++;
			boxTallies[newkey][boxIndex]++;
		}
	}

	static void SetupTallyStructures()
	{
		rowTallies.Clear();
		colTallies.Clear();
		boxTallies.Clear();

		foreach (int key in requiredCountByType.Keys)
		{
			rowTallies[key] = new int[numRows];
			colTallies[key] = new int[numCols];
			boxTallies[key] = new int[numBoxCols * numBoxRows];
		}

		// Built from scratch with isIncremental false because the board already holds the keys
		// being added.
		currBoard = LevelManager.Current.CurrentBoard;
		for (int i = 0; i < currBoard.Length; ++i)
		{
			if (currBoard[i] > 0)
			{
				UpdateTallies(i, currBoard[i], false);
			}
		}
	}

	public static void DebugShowTallies()
	{
		foreach (int key in requiredCountByType.Keys)
		{
			string str = string.Empty;
			for (int i = 0; i < rowTallies[key].Length; ++i)
			{
				str += rowTallies[key][i].ToString() + ",";
			}
			Debug.Log(string.Format("kind {0} rows: {1}", key, str));
			
			str = string.Empty;
			for (int i = 0; i < colTallies[key].Length; ++i)
			{
				str += colTallies[key][i].ToString() + ",";
			}
			Debug.Log(string.Format("kind {0} cols: {1}", key, str));
			
			str = string.Empty;
			for (int i = 0; i < boxTallies[key].Length; ++i)
			{
				str += boxTallies[key][i].ToString() + ",";
			}
			Debug.Log(string.Format("kind {0} boxes: {1}", key, str));
		}
	}

	/// <summary>
	/// Picks the blank cell whose row, column and box hold the fewest tallied tiles. Ties keep the
	/// earliest index, and -1 means there is no blank. If every score is 1000 or more, the first
	/// blank is kept.
	/// </summary>
	public static int GetNextHintCell()
	{
		int candidateIndex = -1;
		int candidateScore = 1000;
		
		for (int i = 0; i < currBoard.Length; ++i)
		{
			if (currBoard[i] != BLANK_KEY)
				continue;
			
			if (candidateIndex == -1)
			{
				candidateIndex = i;
			}
			
			var rowIndex = i / RulesManager.numCols;
			var colIndex = i % RulesManager.numCols;
			var boxIndex = (colIndex / RulesManager.boxWidth) + (rowIndex / RulesManager.boxHeight) * (RulesManager.numCols / RulesManager.boxWidth);
			
			int score = 0;

			foreach (int key in requiredCountByType.Keys)
			{
				score += rowTallies[key][rowIndex];
				score += colTallies[key][colIndex];
				score += boxTallies[key][boxIndex];
			}

			if (score < candidateScore)
			{
				candidateIndex = i;
				candidateScore = score;
			}
		}
		
		return candidateIndex;
	}
	#endregion

	#region adjacency utility
	static int[][] adjacentIndices;
	
	/// <summary>
	/// For each cell of one box in row-major relative order, lists its orthogonal neighbours inside
	/// the box in ascending order; in a 3x2 box, cell 1 gets 0, 2 and 4.
	/// </summary>
	static void SetupAdjacentIndices()
	{
		adjacentIndices = new int[boxWidth * boxHeight][];
		int curIndex = 0;
		
		for (int i = 0; i < boxHeight; ++i)
		{
			for (int j = 0; j < boxWidth; ++j)
			{
				var west = curIndex - 1;
				var east = curIndex + 1;
				var north = curIndex - boxWidth;
				var south = curIndex + boxWidth;
				
				var list = new List<int>();
				
				if (j > 0)
				{
					list.Add(west);
				}
				
				if (j < boxWidth - 1)
				{
					list.Add(east);
				}
				
				if (i > 0)
				{
					list.Add(north);
				}
				
				if (i < boxHeight - 1)
				{
					list.Add(south);
				}
				
				list.Sort();
				
				adjacentIndices[curIndex] = list.ToArray();
				
				++curIndex;
			}
		}
	}
	
	/// <summary>
	/// On 9x9 with 3x3 boxes, box 4 and relative 5 give row 3 + 1 = 4 and column 3 + 2 = 5, so
	/// absolute 4*9 + 5 = 41.
	/// </summary>
	static int RelativeToAbsoluteIndexTransform(int boxIndex, int relativeIndex)
	{
		int absRow = ((boxIndex / numBoxCols) * boxHeight) + (relativeIndex / boxWidth);
		int absCol = ((boxIndex % numBoxCols) * boxWidth) + (relativeIndex % boxWidth);
		
		return (absRow * numCols) + absCol;
	}

	/// <summary>
	/// Keeps only the row and column within the box, so 41 on a 9x9 board gives 1*3 + 2 = 5,
	/// reversing the transform above.
	/// </summary>
	static int AbsoluteToRelativeTransform(int absIndex)
	{
		int absRow = absIndex / numCols;
		int absCol = absIndex % numCols;

		int rboxRow = absRow % boxHeight;
		int rboxCol = absCol % boxWidth;
		
		return (rboxRow * boxWidth) + rboxCol;
	}
	#endregion
	#endregion
}
