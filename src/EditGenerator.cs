using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The level editor's generator. It cuts a board into connected pieces and keeps the levels of a
/// package in its "package_package" file. A cell is the row-major index x + y * width that the
/// grids' PuzzleToIndex gives, and cells meet by the edges of the current GameMode's grid.
/// </summary>
public class EditGenerator
{
	const int MaxTry = 5000;

	System.Random random;

	// The board being cut: tile flags per cell, obstacle cells and the triangle parity flip.
	class Board
	{
		public int width;
		public int height;
		public bool[] tile;
		public List<int> hinder = new List<int>();
		public bool isReverse;
	}

	public EditGenerator() : this(System.Environment.TickCount) { }

	// A fixed seed makes the same calls give the same levels.
	public EditGenerator(int seed)
	{
		random = new System.Random(seed);
	}

	#region Generate

	/// <summary>
	/// Makes levelCount levels from the drawn board (isCustom) or from full rectangles of a size in
	/// the given ranges, and puts them in the package: index -1 appends, isUpdate replaces the
	/// levels from index on, otherwise they are inserted at index.
	/// </summary>
	public void GeneratorLevel(string package, int levelCount, int widthMin, int widthMax, int heightMin, int heightMax,
		int minBlockTile, int maxBlockTile, int blockCount, int overlapBlockCount, bool isDouble, bool isRotate,
		bool isFake, int fakeCount, bool isCustom, int[][] board, bool isReverse, bool isUpdate, int index)
	{
		if (isCustom && (board == null || board.Length == 0 || board[0].Length == 0))
		{
			Debug.LogError("EditGenerator: no board drawn");
			return;
		}

		Generate(package, levelCount, delegate
			{
				if (isCustom)
					return FromDrawing(board, isReverse);
				return Rectangle(random.Next(widthMin, Mathf.Max(widthMin, widthMax) + 1),
					random.Next(heightMin, Mathf.Max(heightMin, heightMax) + 1), isReverse);
			},
			minBlockTile, maxBlockTile, blockCount, overlapBlockCount, isDouble, isRotate, isFake ? fakeCount : 0, isUpdate, index);
	}

	/// <summary>
	/// The same on random connected boards grown from the centre of the editor's default grid, of
	/// minBlockTile * blockCount to maxBlockTile * blockCount tiles.
	/// </summary>
	public void RandomGeneratorLevel(string package, int levelCount, int minBlockTile, int maxBlockTile, int blockCount,
		bool isFake, int fakeCount, int overlapBlockCount, bool isUpdate, int index)
	{
		Generate(package, levelCount, delegate { return RandomBoard(minBlockTile * blockCount, maxBlockTile * blockCount); },
			minBlockTile, maxBlockTile, blockCount, overlapBlockCount, false, false, isFake ? fakeCount : 0, isUpdate, index);
	}

	void Generate(string package, int levelCount, System.Func<Board> nextBoard, int min, int max, int blockCount,
		int overlap, bool isDouble, bool isRotate, int fakeCount, bool isUpdate, int index)
	{
		if (min < 1 || max < min || blockCount < 1)
		{
			Debug.LogError("EditGenerator: bad piece sizes " + min + ".." + max + " x " + blockCount);
			return;
		}

		List<Data.Level> levels = Load(package);
		List<Data.Level> made = new List<Data.Level>();
		List<string> known = new List<string>();
		foreach (Data.Level l in levels)
			known.Add(LevelKey(l));

		for (int n = 0; n < levelCount; n++)
		{
			Data.Level level = null;
			// A level that repeats one of the package is tried again; after half the tries a
			// repeat is taken rather than nothing.
			for (int t = 0; t < MaxTry && level == null; t++)
			{
				Board b = nextBoard();
				if (b.tile.Length > 256)
				{
					Debug.LogError("EditGenerator: a board of " + b.width + " x " + b.height + " has more cells than a level holds");
					return;
				}
				List<List<int>> pieces = Cut(b, min, max, blockCount, overlap);
				if (pieces == null) continue;
				AddFakes(b, pieces, min, max, fakeCount);
				level = MakeLevel(b, pieces, blockCount, isDouble, isRotate);
				if (known.Contains(LevelKey(level)) && t < MaxTry / 2) level = null;
			}
			if (level == null)
			{
				Debug.LogError("EditGenerator: no level could be cut from the board");
				break;
			}
			known.Add(LevelKey(level));
			made.Add(level);
		}

		if (index < 0 || index > levels.Count)
			levels.AddRange(made);
		else if (isUpdate)
		{
			for (int i = 0; i < made.Count; i++)
			{
				if (index + i < levels.Count) levels[index + i] = made[i];
				else levels.Add(made[i]);
			}
		}
		else
			levels.InsertRange(index, made);

		if (made.Count > 0) Save(package, levels);
		Debug.Log("EditGenerator: " + made.Count + " level(s) into " + package + ", " + levels.Count + " in all");
	}

	Data.Level MakeLevel(Board b, List<List<int>> pieces, int blockCount, bool isDouble, bool isRotate)
	{
		Data.Level level = new Data.Level();
		level.width = b.width;
		level.height = b.height;
		level.isReverse = b.isReverse;
		level.blockcount = blockCount;
		level.level = new byte[pieces.Count][];
		for (int i = 0; i < pieces.Count; i++)
		{
			pieces[i].Sort();
			level.level[i] = new byte[pieces[i].Count];
			for (int j = 0; j < pieces[i].Count; j++)
				level.level[i][j] = (byte)pieces[i][j];
		}
		b.hinder.Sort();
		level.hinder = new byte[b.hinder.Count];
		for (int i = 0; i < b.hinder.Count; i++)
			level.hinder[i] = (byte)b.hinder[i];
		level.index = Shuffle(pieces.Count);
		level.isFake = pieces.Count > blockCount;
		level.isDouble = isDouble;
		level.isRotate = isRotate;
		if (isRotate)
		{
			// A turn is 60 degrees; a square only comes back to the grid after a half turn.
			level.rotateIndex = new int[pieces.Count];
			for (int i = 0; i < pieces.Count; i++)
				level.rotateIndex[i] = GameMode.gameMode == GameType.SQUARE ? 3 * random.Next(2) : random.Next(6);
		}
		return level;
	}

	byte[] Shuffle(int count)
	{
		List<int> rest = new List<int>();
		for (int i = 0; i < count; i++)
			rest.Add(i);
		byte[] order = new byte[count];
		for (int i = 0; i < count; i++)
		{
			int k = random.Next(rest.Count);
			order[i] = (byte)rest[k];
			rest.RemoveAt(k);
		}
		return order;
	}

	#endregion

	#region Boards

	// EditDrawCtrl.GetBoard's grid, board[x][y]: 0 tile, -2 obstacle, -1 empty.
	Board FromDrawing(int[][] board, bool isReverse)
	{
		Board b = Rectangle(board.Length, board[0].Length, isReverse);
		for (int x = 0; x < b.width; x++)
		{
			for (int y = 0; y < b.height; y++)
			{
				b.tile[x + y * b.width] = board[x][y] == 0;
				if (board[x][y] == -2) b.hinder.Add(x + y * b.width);
			}
		}
		return b;
	}

	Board Rectangle(int width, int height, bool isReverse)
	{
		Board b = new Board();
		b.width = width;
		b.height = height;
		b.isReverse = isReverse;
		b.tile = new bool[width * height];
		for (int i = 0; i < b.tile.Length; i++)
			b.tile[i] = true;
		return b;
	}

	/// <summary>
	/// Grows count tiles (min..max) from the centre of the default grid by random free neighbours,
	/// then crops them to their bounding box as GetBoard does.
	/// </summary>
	Board RandomBoard(int min, int max)
	{
		BlockCoordinate grid = BlocksCoordinate.coordinate.defaultCoordinate;
		Board all = Rectangle(grid.width, grid.height, false);
		int count = Mathf.Min(random.Next(min, max + 1), all.tile.Length);
		List<int> cells = new List<int>();
		cells.Add(grid.width / 2 + grid.height / 2 * grid.width);
		while (cells.Count < count)
		{
			List<int> next = new List<int>();
			foreach (int c in cells)
				foreach (int nb in Neighbors(all, c))
					if (!cells.Contains(nb) && !next.Contains(nb)) next.Add(nb);
			if (next.Count == 0) break;
			cells.Add(next[random.Next(next.Count)]);
		}

		int minX = 9999, minY = 9999, maxX = -9999, maxY = -9999;
		List<int> xs = new List<int>(), ys = new List<int>();
		foreach (int c in cells)
		{
			xs.Add(c % grid.width);
			ys.Add(c / grid.width);
			minX = Mathf.Min(minX, c % grid.width);
		}
		// A hexa board cropped at an odd column keeps its shape by lifting the odd columns a row.
		for (int i = 0; i < cells.Count; i++)
		{
			if (GameMode.gameMode == GameType.HEXA && minX % 2 != 0 && xs[i] % 2 != 0) ys[i]++;
			minY = Mathf.Min(minY, ys[i]);
			maxX = Mathf.Max(maxX, xs[i]);
			maxY = Mathf.Max(maxY, ys[i]);
		}

		Board b = Rectangle(maxX - minX + 1, maxY - minY + 1, GameMode.gameMode == GameType.TRIANGLE && (minX + minY) % 2 != 0);
		for (int i = 0; i < b.tile.Length; i++)
			b.tile[i] = false;
		for (int i = 0; i < cells.Count; i++)
			b.tile[xs[i] - minX + (ys[i] - minY) * b.width] = true;
		return b;
	}

	/// <summary>
	/// Cells sharing an edge: triangles meet side by side in a row and, by their up/down parity, the
	/// cell below or above; squares four ways; hexa six, odd columns sitting half a row higher.
	/// </summary>
	List<int> Neighbors(Board b, int c)
	{
		int x = c % b.width, y = c / b.width;
		List<int> d = new List<int>() { -1, 0, 1, 0 };
		if (GameMode.gameMode == GameType.TRIANGLE)
			d.AddRange(new int[] { 0, ((x + y) % 2 == 0) != b.isReverse ? -1 : 1 });
		else
			d.AddRange(new int[] { 0, -1, 0, 1 });
		if (GameMode.gameMode == GameType.HEXA)
			d.AddRange(new int[] { -1, x % 2 == 0 ? -1 : 1, 1, x % 2 == 0 ? -1 : 1 });

		List<int> result = new List<int>();
		for (int i = 0; i < d.Count; i += 2)
		{
			int nx = x + d[i], ny = y + d[i + 1];
			if (nx >= 0 && ny >= 0 && nx < b.width && ny < b.height) result.Add(nx + ny * b.width);
		}
		return result;
	}

	#endregion

	#region Cut

	/// <summary>
	/// One random try at cutting every tile into count connected pieces of min..max cells with at
	/// most overlap pieces of one shape; null when the try fails.
	/// </summary>
	List<List<int>> Cut(Board b, int min, int max, int count, int overlap)
	{
		int[] owner = new int[b.tile.Length];
		for (int i = 0; i < owner.Length; i++)
			owner[i] = b.tile[i] ? -1 : -2;

		List<List<int>> pieces = new List<List<int>>();
		for (int p = 0; p < count; p++)
		{
			List<List<int>> parts = Parts(b, owner);
			if (!Fits(parts, count - p, min, max)) return null;

			// The smallest part first, from its least connected cell, so no tile is cut off. The
			// part takes k pieces, k within its own bounds and what the other parts leave over.
			List<int> part = parts[0];
			foreach (List<int> q in parts)
				if (q.Count < part.Count) part = q;
			int s = part.Count, otherLow = 0, otherHigh = 0;
			foreach (List<int> q in parts)
			{
				if (q == part) continue;
				otherLow += (q.Count + max - 1) / max;
				otherHigh += q.Count / min;
			}

			// A piece that leaves tiles no pieces can fill is taken back and grown again.
			List<int> piece = null;
			for (int t = 0; t < 20 && piece == null; t++)
			{
				int k = random.Next(Mathf.Max((s + max - 1) / max, count - p - otherHigh), Mathf.Min(s / min, count - p - otherLow) + 1);
				piece = Grow(b, owner, part, p, random.Next(Mathf.Max(min, s - (k - 1) * max), Mathf.Min(max, s - (k - 1) * min) + 1));
				if (piece.Count >= min && Fits(Parts(b, owner), count - p - 1, min, max)) continue;
				foreach (int c in piece)
					owner[c] = -1;
				piece = null;
			}
			if (piece == null) return null;
			pieces.Add(piece);
		}
		if (Parts(b, owner).Count > 0 || MostOfOneShape(pieces, b.width, b.isReverse) > overlap) return null;
		return pieces;
	}

	List<int> Grow(Board b, int[] owner, List<int> part, int p, int size)
	{
		List<int> piece = new List<int>();
		piece.Add(LeastFree(b, owner, part, 1f));
		owner[piece[0]] = p;
		while (piece.Count < size)
		{
			List<int> edge = new List<int>();
			foreach (int c in piece)
				foreach (int nb in Neighbors(b, c))
					if (owner[nb] == -1 && !edge.Contains(nb)) edge.Add(nb);
			if (edge.Count == 0) break;
			int next = LeastFree(b, owner, edge, 0.6f);
			owner[next] = p;
			piece.Add(next);
		}
		return piece;
	}

	// With the given chance the candidate with the fewest free neighbours, else any candidate.
	int LeastFree(Board b, int[] owner, List<int> cells, float chance)
	{
		if (random.NextDouble() >= chance) return cells[random.Next(cells.Count)];
		int best = cells[random.Next(cells.Count)], bestFree = 99;
		foreach (int c in cells)
		{
			int free = 0;
			foreach (int nb in Neighbors(b, c))
				if (owner[nb] == -1) free++;
			if (free < bestFree || (free == bestFree && random.Next(2) == 0))
			{
				best = c;
				bestFree = free;
			}
		}
		return best;
	}

	// The connected groups of free tiles.
	List<List<int>> Parts(Board b, int[] owner)
	{
		List<List<int>> parts = new List<List<int>>();
		bool[] seen = new bool[owner.Length];
		for (int i = 0; i < owner.Length; i++)
		{
			if (owner[i] != -1 || seen[i]) continue;
			List<int> part = new List<int>();
			part.Add(i);
			seen[i] = true;
			for (int k = 0; k < part.Count; k++)
			{
				foreach (int nb in Neighbors(b, part[k]))
				{
					if (owner[nb] != -1 || seen[nb]) continue;
					seen[nb] = true;
					part.Add(nb);
				}
			}
			parts.Add(part);
		}
		return parts;
	}

	/// <summary>
	/// Whether the parts can still take exactly count pieces of min..max cells: a part of s cells
	/// takes from ceil(s / max) to floor(s / min) pieces.
	/// </summary>
	bool Fits(List<List<int>> parts, int count, int min, int max)
	{
		int low = 0, high = 0;
		foreach (List<int> part in parts)
		{
			int l = (part.Count + max - 1) / max, h = part.Count / min;
			if (l > h) return false;
			low += l;
			high += h;
		}
		return low <= count && count <= high;
	}

	/// <summary>
	/// Decoys: connected groups of min..max board tiles whose shape no other piece has.
	/// </summary>
	void AddFakes(Board b, List<List<int>> pieces, int min, int max, int fakeCount)
	{
		List<string> shapes = new List<string>();
		foreach (List<int> piece in pieces)
			shapes.Add(Shape(piece, b.width, b.isReverse));
		List<int> tiles = new List<int>();
		for (int i = 0; i < b.tile.Length; i++)
			if (b.tile[i]) tiles.Add(i);
		if (tiles.Count == 0) return;

		for (int f = 0, t = 0; f < fakeCount && t < 200; t++)
		{
			int size = random.Next(min, max + 1);
			List<int> fake = new List<int>();
			fake.Add(tiles[random.Next(tiles.Count)]);
			while (fake.Count < size)
			{
				List<int> edge = new List<int>();
				foreach (int c in fake)
					foreach (int nb in Neighbors(b, c))
						if (b.tile[nb] && !fake.Contains(nb) && !edge.Contains(nb)) edge.Add(nb);
				if (edge.Count == 0) break;
				fake.Add(edge[random.Next(edge.Count)]);
			}
			string key = Shape(fake, b.width, b.isReverse);
			if (fake.Count < min || shapes.Contains(key)) continue;
			shapes.Add(key);
			pieces.Add(fake);
			f++;
		}
	}

	/// <summary>
	/// A piece's cells moved to the origin, so pieces that differ by a move onto the same cells match.
	/// Triangles keep whether the origin cell points up; hexa rows are doubled (2y, plus one on odd
	/// columns) so that a move by an odd column count stays exact.
	/// </summary>
	string Shape(IList<int> cells, int width, bool isReverse)
	{
		int minX = 9999, minY = 9999;
		List<int> xs = new List<int>(), ys = new List<int>();
		foreach (int c in cells)
		{
			int x = c % width, y = c / width;
			if (GameMode.gameMode == GameType.HEXA) y = 2 * y + x % 2;
			xs.Add(x);
			ys.Add(y);
			minX = Mathf.Min(minX, x);
			minY = Mathf.Min(minY, y);
		}
		List<string> points = new List<string>();
		for (int i = 0; i < xs.Count; i++)
			points.Add((xs[i] - minX) + "," + (ys[i] - minY));
		points.Sort(System.StringComparer.Ordinal);
		bool isUp = GameMode.gameMode == GameType.TRIANGLE && ((minX + minY) % 2 == 0) != isReverse;
		return (isUp ? "u" : "") + string.Join(" ", points.ToArray());
	}

	int MostOfOneShape(List<List<int>> pieces, int width, bool isReverse)
	{
		Dictionary<string, int> shapes = new Dictionary<string, int>();
		int most = 0;
		foreach (List<int> piece in pieces)
		{
			string key = Shape(piece, width, isReverse);
			shapes[key] = shapes.ContainsKey(key) ? shapes[key] + 1 : 1;
			most = Mathf.Max(most, shapes[key]);
		}
		return most;
	}

	// The first count pieces of a level as sorted cell lists.
	List<List<int>> Pieces(Data.Level level, int count)
	{
		List<List<int>> pieces = new List<List<int>>();
		for (int i = 0; i < count && i < level.level.Length; i++)
		{
			List<int> cells = new List<int>(System.Array.ConvertAll(level.level[i], c => (int)c));
			cells.Sort();
			pieces.Add(cells);
		}
		return pieces;
	}

	/// <summary>
	/// Two levels repeat each other when board size, parity, obstacles and real pieces are the same.
	/// </summary>
	string LevelKey(Data.Level level)
	{
		List<string> keys = Pieces(level, level.blockcount).ConvertAll(p => string.Join(",", p));
		keys.Sort(System.StringComparer.Ordinal);
		List<int> hinder = new List<int>(System.Array.ConvertAll(level.hinder ?? new byte[0], c => (int)c));
		hinder.Sort();
		return level.width + "x" + level.height + level.isReverse + " " + string.Join(" ", keys) + " h" + string.Join(",", hinder);
	}

	#endregion

	#region Package

	// Swaps two levels (0-based).
	public void ChangeLevel(string package, int index1, int index2)
	{
		List<Data.Level> levels = Load(package);
		if (!InRange(levels, index1) || !InRange(levels, index2)) return;
		Data.Level level = levels[index1];
		levels[index1] = levels[index2];
		levels[index2] = level;
		Save(package, levels);
	}

	public void Delete(string package, int index)
	{
		List<Data.Level> levels = Load(package);
		if (!InRange(levels, index)) return;
		levels.RemoveAt(index);
		Save(package, levels);
	}

	/// <summary>
	/// Gives one level a new tray order, another than its old one when it has more than one piece.
	/// </summary>
	public void ShuppleIndex(string package, int index)
	{
		List<Data.Level> levels = Load(package);
		if (!InRange(levels, index)) return;
		Data.Level level = levels[index];
		byte[] old = level.index;
		for (int t = 0; t < 20; t++)
		{
			level.index = Shuffle(level.level.Length);
			if (old == null || level.index.Length < 2 || string.Join(",", level.index) != string.Join(",", old)) break;
		}
		Save(package, levels);
	}

	/// <summary>
	/// Reports, and returns, the levels (0-based) that repeat an earlier level of the package.
	/// </summary>
	public List<int> Overlap(string package)
	{
		List<Data.Level> levels = Load(package);
		List<string> keys = new List<string>();
		List<int> result = new List<int>();
		for (int i = 0; i < levels.Count; i++)
		{
			string key = LevelKey(levels[i]);
			int first = keys.IndexOf(key);
			if (first >= 0)
			{
				Debug.Log("Overlap : level " + (i + 1) + " = level " + (first + 1));
				result.Add(i);
			}
			keys.Add(key);
		}
		Debug.Log("Overlap : " + package + " " + result.Count + " repeated");
		return result;
	}

	/// <summary>
	/// Reports, and returns, the levels (0-based) with more than overlapBlockCount pieces of one shape.
	/// </summary>
	public List<int> PackageOverlapBlock(string package, int overlapBlockCount)
	{
		List<Data.Level> levels = Load(package);
		List<int> result = new List<int>();
		for (int i = 0; i < levels.Count; i++)
		{
			int most = MostOfOneShape(Pieces(levels[i], levels[i].level.Length), levels[i].width, levels[i].isReverse);
			if (most <= overlapBlockCount) continue;
			Debug.Log("OverlapBlock : level " + (i + 1) + " has " + most + " pieces of one shape");
			result.Add(i);
		}
		Debug.Log("OverlapBlock : " + package + " " + result.Count + " over " + overlapBlockCount);
		return result;
	}

	/// <summary>
	/// Copies the levels of portingPackage to the end of the package porting.
	/// </summary>
	public void Porting(string portingPackage, string porting)
	{
		if (string.IsNullOrEmpty(portingPackage) || string.IsNullOrEmpty(porting)) return;
		List<Data.Level> levels = Load(porting);
		List<Data.Level> from = Load(portingPackage);
		levels.AddRange(from);
		Save(porting, levels);
		Debug.Log("Porting : " + from.Count + " level(s) of " + portingPackage + " into " + porting);
	}

	bool InRange(List<Data.Level> levels, int index)
	{
		if (index >= 0 && index < levels.Count) return true;
		Debug.LogError("EditGenerator: no level " + (index + 1));
		return false;
	}

	/// <summary>
	/// A missing package file is an empty package, as EditSceneHandler.LoadPackage has it.
	/// </summary>
	List<Data.Level> Load(string package)
	{
		try
		{
			Data.Level[] levels = JsonReader.Deserialize<Data.Level[]>(JsonFileSystem.Read(package + "_package"));
			return levels == null ? new List<Data.Level>() : new List<Data.Level>(levels);
		}
		catch (FileNotFoundException)
		{
			return new List<Data.Level>();
		}
	}

	void Save(string package, List<Data.Level> levels)
	{
		for (int i = 0; i < levels.Count; i++)
			levels[i].num = i;
		JsonFileSystem.Write(package + "_package", JsonWriter.Serialize(levels.ToArray()));
	}

	#endregion
}
