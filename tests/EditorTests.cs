using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The level editor (job 21) and the rules of EditGenerator. Every test works in a data folder of its
/// own ($GAME_DATA_DIR, a copy of the build's Resources), so src/Resources is never written.
/// </summary>
public class EditorTests : IDisposable
{
	readonly string oldDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-edit-" + Guid.NewGuid().ToString("N"));

	public EditorTests()
	{
		Directory.CreateDirectory(dataDir);
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources")))
			File.Copy(f, Path.Combine(dataDir, Path.GetFileName(f)));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
	}

	public void Dispose()
	{
		Mode(GameType.TRIANGLE);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDataDir);
		Directory.Delete(dataDir, true);
	}

	static Data.Level[] Read(string package)
	{
		return JsonReader.Deserialize<Data.Level[]>(JsonFileSystem.Read(package + "_package"));
	}

	static void Write(string package, params Data.Level[] levels)
	{
		JsonFileSystem.Write(package + "_package", JsonWriter.Serialize(levels));
	}

	static void Mode(GameType type)
	{
		GameMode.gameMode = type;
		BlocksCoordinate.coordinate = type == GameType.TRIANGLE ? new BlockTriangleCoordinate()
			: type == GameType.SQUARE ? (Coordinate)new BlockSquareCoordinate() : new BlockHexaCoordinate();
	}

	/// <summary>The pointer over cell (x, y) of the editor's drawing grid, in screen pixels.</summary>
	static string Cell(string verb, int x, int y)
	{
		EditDrawCtrl draw = Game.Find<EditDrawCtrl>();
		Vector3 s = draw.viewCamera.WorldToScreenPoint(
			BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(x, y) + draw.transform.localPosition);
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", verb, s.x, s.y);
	}

	/// <summary>Presses mouse button 1 (right) or 2 (middle) over a cell, as the host's pointer commands do.</summary>
	static void Press(int button, int x, int y)
	{
		Game.Do(Cell("down", x, y) + " " + button, Cell("up", x, y) + " " + button);
	}

	[Fact]
	public void ADrawnBoardBecomesAPackageWhoseLevelsCoverItAndClear()
	{
		Game.ToIntro();
		Game.Do("call IntroSceneHandler OnClickEdit", "wait 2", "call EditSceneHandler OnClickEdit");
		Assert.Equal("EditScene", Game.SceneName);
		Assert.Empty(Game.Find<EditDrawCtrl>().GetBoard());  // nothing drawn yet

		// Left button: two rows of triangles x 5..11; (5, 4) as well.
		Game.Do(Cell("down", 5, 2));
		for (int x = 5; x <= 11; x++)
			Game.Do(Cell("drag", x, 2), Cell("drag", x, 3));
		Game.Do(Cell("drag", 5, 4), Cell("up", 5, 4));
		// Middle button turns the tiles of column 11 into obstacles; right button erases (5, 4).
		Press(2, 11, 2);
		Press(2, 11, 3);
		Press(1, 5, 4);

		Game.Do("set EditLevelConditions packageName EdTest", "set EditLevelConditions blockCount 3",
			"set EditLevelConditions minBlockTile 3", "set EditLevelConditions maxBlockTile 5",
			"call EditLevelConditions GeneratorLevel 0");
		// A load index past the end is ignored.
		Game.Find<EditLevelConditions>().LoadLevel(2);
		Assert.Equal("Level - 1", Game.Find<EditSceneHandler>().title.text);
		// Another package's level loads with no edit before it.
		Game.Do("set EditLevelConditions packageName Basic1", "call EditLevelConditions LoadLevelDraw 2");
		Assert.Equal("Level - 2", Game.Find<EditSceneHandler>().title.text);

		// The bounding box starts at (5, 2), an odd corner: 7 x 2 cells, triangles reversed.
		Data.Level level = Read("EdTest").Single();
		Assert.Equal(new[] { 7, 2, 3 }, new[] { level.width, level.height, level.blockcount });
		Assert.True(level.isReverse);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 7, 8, 9, 10, 11, 12 }, level.level.SelectMany(p => p).Select(c => (int)c).OrderBy(c => c));
		Assert.Equal(new byte[] { 6, 13 }, level.hinder);
		// Deleting the only level leaves an empty package.
		Game.Do("set EditLevelConditions packageName EdTest");
		Game.Find<EditLevelConditions>().DeleteLevel(1);
		Assert.Empty(Read("EdTest"));
		Write("EdTest", level);

		// A random board of more tiles than the 13 x 7 grid holds fills the grid.
		Game.Do("set EditLevelConditions blockCount 60");
		var fill = new System.Threading.Thread(() => Game.Find<EditLevelConditions>().LoadRandomDraw()) { IsBackground = true };
		fill.Start();
		Assert.True(fill.Join(20000));  // a full grid ends the fill
		Assert.Equal("Tile : 91", Game.Find<EditSceneHandler>().currentTileCount.text);

		// As a package of the game it loads in PlayScene and clears.
		string root = Path.Combine(dataDir, "Root.json");
		File.WriteAllText(root, File.ReadAllText(root).Replace("\"packages\": [", "\"packages\": [ { \"name\": \"EdTest\", \"display\": \"Ed\" },"));
		Game.ToIntro();
		Game.ToLevel(0, 0);
		Assert.Equal("PlayScene", Game.SceneName);
		Assert.Equal("EdTest", Game.Data.currentPackage.name);
		Game.Solve();
		Game.Wait(4f);
		Assert.True(Game.Data.currentLevel.record.isClear);
	}
	// Cells of a level meet by an edge: triangles side by side in a row, and an up triangle (even
	// x + y, odd when reversed) the one below, a down one the one above; squares four ways; hexa six,
	// odd columns half a row higher.
	static bool Meet(Data.Level l, int a, int b)
	{
		int xa = a % l.width, ya = a / l.width, dx = b % l.width - xa, dy = b / l.width - ya;
		if (GameMode.gameMode == GameType.SQUARE) return Math.Abs(dx) + Math.Abs(dy) == 1;
		if (GameMode.gameMode == GameType.HEXA)
			return dx == 0 ? Math.Abs(dy) == 1 : Math.Abs(dx) == 1 && (dy == 0 || dy == (xa % 2 == 0 ? -1 : 1));
		return dy == 0 ? Math.Abs(dx) == 1 : dx == 0 && dy == (Up(l, a) ? -1 : 1);
	}

	static bool Up(Data.Level l, int c) { return (c % l.width + c / l.width) % 2 == 0 != l.isReverse; }

	// A piece's shape: its cells' board positions (and triangle orientations) moved to the origin.
	static string Shape(Data.Level l, byte[] piece)
	{
		var cells = piece.Select(c => {
			Vector3 w = BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(c % l.width, c / l.width);
			return (x: (int)Math.Round(w.x * 100), y: (int)Math.Round(w.y * 100), up: GameMode.gameMode == GameType.TRIANGLE && Up(l, c));
		}).ToList();
		int mx = cells.Min(c => c.x), my = cells.Min(c => c.y);
		return string.Join(" ", cells.Select(c => (c.x - mx) + "," + (c.y - my) + (c.up ? "u" : "")).OrderBy(k => k, StringComparer.Ordinal));
	}

	static bool Connected(Data.Level l, byte[] piece)
	{
		var seen = new List<int> { piece[0] };
		for (int k = 0; k < seen.Count; k++)
			seen.AddRange(piece.Where(c => !seen.Contains(c) && Meet(l, seen[k], c)).Select(c => (int)c).ToList());
		return seen.Count == piece.Length;
	}

	[Theory]
	[InlineData(GameType.TRIANGLE, false)]
	[InlineData(GameType.SQUARE, false)]
	[InlineData(GameType.HEXA, false)]
	[InlineData(GameType.TRIANGLE, true)]
	[InlineData(GameType.HEXA, true)]
	public void TheCutCoversEveryTileOnceWithConnectedPiecesInRange(GameType type, bool random)
	{
		Mode(type);
		const int min = 3, max = 5, overlap = 2, fakes = 2;
		int count = random ? 4 : 5;
		EditGenerator generator = new EditGenerator(7);
		if (random)
			generator.RandomGeneratorLevel("Cut", 4, min, max, count, true, fakes, overlap, false, -1);
		else
			generator.GeneratorLevel("Cut", 4, 5, 6, 3, 4, min, max, count, overlap, true, true, true, fakes, false, null, true, false, -1);

		Data.Level[] levels = Read("Cut");
		Assert.Equal(4, levels.Length);
		foreach (Data.Level l in levels)
		{
			byte[][] real = l.level.Take(l.blockcount).ToArray();
			Assert.Equal(count, l.blockcount);
			List<int> cells = real.SelectMany(p => p).Select(c => (int)c).OrderBy(c => c).ToList();
			if (random)
			{
				// A connected board of min..max tiles a piece, every cell of it covered once.
				Assert.Equal(cells.Distinct().Count(), cells.Count);
				Assert.InRange(cells.Count, min * count, max * count);
				Assert.True(Connected(l, cells.Select(c => (byte)c).ToArray()));
			}
			else
				Assert.Equal(Enumerable.Range(0, l.width * l.height), cells);
			Assert.All(real, p => Assert.True(Connected(l, p)));
			Assert.All(l.level, p => Assert.InRange(p.Length, min, max));
			Assert.InRange(real.GroupBy(p => Shape(l, p)).Max(g => g.Count()), 1, overlap);

			// Decoys after the real pieces: connected board tiles of a shape no real piece has.
			Assert.True(l.isFake);
			Assert.Equal(count + fakes, l.level.Length);
			foreach (byte[] fake in l.level.Skip(count))
			{
				Assert.True(Connected(l, fake));
				Assert.Subset(new HashSet<int>(cells), new HashSet<int>(fake.Select(c => (int)c)));
				Assert.DoesNotContain(Shape(l, fake), real.Select(p => Shape(l, p)));
			}

			Assert.Equal(Enumerable.Range(0, l.level.Length), l.index.Select(i => (int)i).OrderBy(i => i));
			if (random) continue;
			Assert.True(l.isDouble && l.isRotate && l.isReverse);
			Assert.Equal(l.level.Length, l.rotateIndex.Length);
			Assert.All(l.rotateIndex, r => Assert.Contains(r, type == GameType.SQUARE ? new[] { 0, 3 } : new[] { 0, 1, 2, 3, 4, 5 }));
		}
	}
	// A square board of width x height whose rows are its pieces.
	static Data.Level Strip(int width, int height)
	{
		return new Data.Level { width = width, height = height, blockcount = height,
			level = Enumerable.Range(0, height).Select(y => Enumerable.Range(y * width, width).Select(c => (byte)c).ToArray()).ToArray(),
			index = Enumerable.Range(0, height).Select(i => (byte)i).ToArray() };
	}

	[Fact]
	public void ThePackageFileChangesAsEachEditSays()
	{
		Mode(GameType.SQUARE);
		EditGenerator g = new EditGenerator(3);
		Func<int[]> widths = () => Read("Ed").Select(l => l.width).ToArray();
		Action<int, bool> gen = (index, isUpdate) =>
			g.GeneratorLevel("Ed", 1, 4, 4, 3, 3, 3, 4, 3, 999, false, false, false, 0, false, null, false, isUpdate, index);
		Write("Ed", Strip(2, 1), Strip(3, 1), Strip(5, 1));

		gen(-1, false);
		Assert.Equal(new[] { 2, 3, 5, 4 }, widths());
		gen(1, false);
		Assert.Equal(new[] { 2, 4, 3, 5, 4 }, widths());
		gen(0, true);
		Assert.Equal(new[] { 4, 4, 3, 5, 4 }, widths());
		Assert.Equal(Enumerable.Range(0, 5), Read("Ed").Select(l => l.num));
		g.ChangeLevel("Ed", 2, 3);
		Assert.Equal(new[] { 4, 4, 5, 3, 4 }, widths());
		g.Delete("Ed", 3);
		Assert.Equal(new[] { 4, 4, 5, 4 }, widths());

		// Indices past the end change nothing.
		string before = JsonFileSystem.Read("Ed_package");
		g.ChangeLevel("Ed", 1, 4);
		g.Delete("Ed", 4);
		g.ShuppleIndex("Ed", 4);
		Assert.Equal(before, JsonFileSystem.Read("Ed_package"));

		// A new tray order for level 1 alone.
		Data.Level[] old = Read("Ed");
		g.ShuppleIndex("Ed", 1);
		Data.Level[] now = Read("Ed");
		Assert.NotEqual(old[1].index, now[1].index);
		Assert.Equal(Enumerable.Range(0, 3), now[1].index.Select(i => (int)i).OrderBy(i => i));
		now[1].index = old[1].index;
		Assert.Equal(JsonWriter.Serialize(old), JsonWriter.Serialize(now));

		Write("Ed2", Strip(2, 1));
		before = JsonFileSystem.Read("Ed_package");
		g.Porting("Ed", "Ed2");
		Assert.Equal(new[] { 2, 4, 4, 5, 4 }, Read("Ed2").Select(l => l.width));
		Assert.Equal(before, JsonFileSystem.Read("Ed_package"));

		// Level 2 repeats level 0 with its pieces in another order; level 1 holds four pieces of one shape.
		Data.Level again = Strip(3, 2);
		Array.Reverse(again.level);
		Write("Ov", Strip(3, 2), Strip(4, 4), again);
		Assert.Equal(new[] { 2 }, g.Overlap("Ov"));
		Assert.Equal(new[] { 1 }, g.PackageOverlapBlock("Ov", 3));
		Assert.Empty(g.PackageOverlapBlock("Ov", 4));
	}
}
