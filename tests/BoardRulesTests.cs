using System;
using System.Collections.Generic;
using System.Linq;
using blocktrianglepuzzletangram;
using UnityEngine;
using Xunit;

/// <summary>The board rules: the three grids, placement validity, the tray's neighbour rings and packing.</summary>
public class BoardRulesTests : IDisposable
{
	public void Dispose() { Use(GameType.TRIANGLE); }

	static Coordinate Use(GameType mode)
	{
		GameMode.gameMode = mode;
		return BlocksCoordinate.coordinate = mode == GameType.TRIANGLE ? new BlockTriangleCoordinate()
			: mode == GameType.SQUARE ? (Coordinate)new BlockSquareCoordinate() : new BlockHexaCoordinate();
	}

	static List<BoardInfo> Grid(BlockCoordinate c)
	{
		return Enumerable.Range(0, c.width * c.height).Select(i => new BoardInfo { point = c.IndexToPuzzle(i), isUp = (i % c.width + i / c.width) % 2 == 0 }).ToList();
	}

	// A piece of board cells (a 5 x 4 board) as the tray and the dry run of the packing see it.
	static BoxRootWidgetHandler Piece(byte[] cells, bool reverse, out CheckVaildInitPosition check)
	{
		BoxRootWidgetHandler root = Widget.Create<BoxRootWidgetHandler>();
		root.SetData(new GameObject("board"), cells, 1, 0, reverse, BlockType.INIT);
		check = new CheckVaildInitPosition();
		check.SetData(cells, 1, reverse);
		return root;
	}

	[Theory, InlineData(GameType.TRIANGLE), InlineData(GameType.SQUARE), InlineData(GameType.HEXA)]
	public void GridsConvertIndexPuzzleAndWorldBothWays(GameType mode)
	{
		Coordinate set = Use(mode);
		foreach (BlockCoordinate c in new[] { set.coordinate, set.initCoordinate, set.defaultCoordinate }.Concat(set.vaildInitCoordinates))
		{
			// Columns: half a triangle, a square, three quarters of a hexagon apart; rows: the triangle or hexagon height.
			float sx = c.size * (mode == GameType.TRIANGLE ? 0.5f : mode == GameType.HEXA ? 0.75f : 1f);
			float sy = c.size * (mode == GameType.SQUARE ? 1f : 0.866f);
			for (int i = 0; i < c.width * c.height; i++)
			{
				Point p = c.IndexToPuzzle(i);
				Assert.True(p == new Point(i % c.width, i / c.width) && c.Contains(p) && c.PuzzleToIndex(p) == i);
				Vector3 w = c.PuzzleToWorld(p);
				foreach (float d in new[] { 0f, 0.3f, -0.3f })
					Assert.Equal(p, c.WorldToPuzzle(w + new Vector3(d * sx, -d * sy, 5f)));
				Vector3 right = c.PuzzleToWorld(p.x + 1, p.y) - w, up = c.PuzzleToWorld(p.x, p.y + 1) - w;
				float shift = mode != GameType.HEXA ? 0f : p.x % 2 == 0 ? sy / 2f : -sy / 2f; // odd hexagon columns sit higher
				Assert.True(Mathf.Abs(right.x - sx) < 1e-4f && Mathf.Abs(right.y - shift) < 1e-4f && Mathf.Abs(up.y - sy) < 1e-4f && up.x == 0f);
			}
			Vector3 centre = c.PuzzleToWorld(0, 0) + c.PuzzleToWorld(c.width - 1, c.height - 1);
			Assert.True(Mathf.Abs(centre.x) < 1e-4f && (mode == GameType.HEXA || Mathf.Abs(centre.y) < 1e-4f));
			Assert.False(c.Contains(new Point(-1, 0)) || c.Contains(new Point(c.width, 0)) || c.Contains(new Point(0, -1)) || c.Contains(new Point(0, c.height)));
		}
	}

	// Placing moves every cell by the same world offset; it is valid when all land on free board cells and, on
	// triangles, the first cell points the same way as the cell under it.
	[Theory, InlineData(GameType.TRIANGLE), InlineData(GameType.SQUARE), InlineData(GameType.HEXA)]
	public void APlacementIsValidWhenTheShapeLandsOnFreeCellsTheSameWayUp(GameType mode)
	{
		Game.Boot();
		BlockCoordinate c = Use(mode).coordinate;
		c.width = 5;
		c.height = 4;
		List<BoardInfo> board = Grid(c);
		board[13].index = 0;
		// The first cell in an odd column, then in an even one.
		foreach (byte[] cells in new[] { new byte[] { 6, 7, 12 }, new byte[] { 7, 6, 11 } })
		{
			CheckVaildInitPosition check;
			BoxRootWidgetHandler root = Piece(cells, false, out check);
			Point first = c.IndexToPuzzle(cells[0]);
			foreach (Point target in Enumerable.Range(0, 42).Select(i => new Point(i % 7 - 1, i / 7 - 1)))
			{
				Vector3 move = c.PuzzleToWorld(target) - c.PuzzleToWorld(first);
				int[] land = cells.Select(i => board.FindIndex(b => (c.PuzzleToWorld(b.point) - c.PuzzleToWorld(c.IndexToPuzzle(i)) - move).magnitude < 1e-3f)).ToArray();
				bool expected = land.All(i => i >= 0 && board[i].index < 0)
					&& (mode != GameType.TRIANGLE || (target.x + target.y) % 2 == (first.x + first.y) % 2);
				Assert.Equal(expected, root.IsValidPosition(board, target));
				Assert.Equal(expected, check.IsValidPosition(board, target));
				if (!expected) continue;
				root.SetValidPosition(board, target);
				Assert.Equal(land.OrderBy(i => i), Enumerable.Range(0, board.Count).Where(i => board[i].index == 1));
				root.RemoveLastPosition(board);
				Assert.Single(board, b => b.index >= 0);
			}
		}
	}

	/// <summary>Cells that touch: a shared corner on triangles (an even x + y points up in the tray), an edge or a
	/// corner on squares, an edge on hexagons.</summary>
	internal static bool Touch(GameType mode, BlockCoordinate c, Point a, Point b)
	{
		if (mode == GameType.SQUARE) return Math.Abs(a.x - b.x) <= 1 && Math.Abs(a.y - b.y) <= 1;
		if (mode == GameType.HEXA) return (c.PuzzleToWorld(a) - c.PuzzleToWorld(b)).magnitude < c.SizeY * 1.01f;
		Func<Point, Point[]> corners = p => (p.x + p.y) % 2 == 0
			? new[] { new Point(p.x - 1, 2 * p.y - 1), new Point(p.x + 1, 2 * p.y - 1), new Point(p.x, 2 * p.y + 1) }
			: new[] { new Point(p.x - 1, 2 * p.y + 1), new Point(p.x + 1, 2 * p.y + 1), new Point(p.x, 2 * p.y - 1) };
		return corners(a).Intersect(corners(b)).Any();
	}

	[Theory, InlineData(GameType.TRIANGLE, false), InlineData(GameType.TRIANGLE, true), InlineData(GameType.SQUARE, false), InlineData(GameType.HEXA, false)]
	public void ATrayPieceReservesTheCellsTouchingItAndThePackingKeepsPiecesApart(GameType mode, bool reverse)
	{
		Game.Boot();
		Coordinate set = Use(mode);
		set.coordinate.width = 5;
		set.coordinate.height = 4;
		BlockCoordinate tray = set.initCoordinate;
		CheckVaildInitPosition check;
		BoxRootWidgetHandler root = Piece(new byte[] { 6, 7, 12 }, reverse, out check);
		Func<List<BoardInfo>, IEnumerable<Point>> marked = g => g.Where(b => b.index == 1).Select(b => b.point);
		Func<Point, Point[]> placed = target =>
		{
			List<BoardInfo> g = Grid(tray);
			root.SetValidPosition(g, target);
			return marked(g).ToArray();
		};
		foreach (Point target in Grid(tray).Select(b => b.point).Where(t => root.IsValidPosition(Grid(tray), t)))
		{
			Point[] own = placed(target);
			Point[] ring = Grid(tray).Select(b => b.point).Where(p => own.Any(o => Touch(mode, tray, o, p))).ToArray();
			List<BoardInfo> a = Grid(tray), b = Grid(tray);
			root.SetInitValidPosition(a, target, true);
			check.SetInitValidPosition(b, target, true);
			Assert.Equal(ring, marked(a));
			Assert.Equal(ring, marked(b));
		}

		// Packed again and again: row by row, the first free place, never touching the ones before.
		List<BoardInfo> infos = Grid(tray);
		List<Point> packed = new List<Point>();
		for (int k = 0; k < 3; k++)
		{
			Point q = check.PixBlockPosition(infos);
			Assert.Equal(Grid(tray).Select(i => i.point).OrderBy(p => p.y).ThenBy(p => p.x).First(p => check.IsValidPosition(infos, p)), q);
			Assert.DoesNotContain(placed(q), p => packed.Any(o => Touch(mode, tray, o, p)));
			packed.AddRange(placed(q));
			check.SetInitValidPosition(infos, q, true);
		}
	}
}
