using System;
using System.IO;
using System.Linq;
using UnityEngine;
using blocktrianglepuzzletangram;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game as the start does (same layout file, same clock, a save folder of its own) and drives it
/// through the host's commands and the pointer.
/// </summary>
public static partial class Game
{
	public static string SaveDir;

	/// <summary>A first start with a fresh save folder: IntroScene with the tutorial queued.</summary>
	public static void Boot()
	{
		SaveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Restart();
	}

	/// <summary>Starts again on the same save folder, as a second run of the program would.</summary>
	public static void Restart()
	{
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
		GameMode.gameMode = GameType.TRIANGLE;
		GameMode.isDaily = false;
		OverlayQue.ResetOverlays();
		OverlayQue.isOpenedOverlay = false;
		Director.isShowReviewPopup = false;
		BlocksCoordinate.coordinate = new BlockTriangleCoordinate();
		Host.Boot();
		Host.Run(3f);
	}

	/// <summary>Runs host commands, one a line, each followed by a few frames.</summary>
	public static void Do(params string[] lines)
	{
		foreach (string l in lines) Program.Execute(l);
	}

	public static void Wait(float seconds) { Host.Run(seconds); }

	public static Data.Root Data { get { return DataContainer<Data.Root>.Data; } }

	public static int Coins { get { return PriveLio.Wallet.GetItemCount("blockcoin"); } }

	public static T Find<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().LastOrDefault();
	}

	/// <summary>The first active object of that name.</summary>
	public static GameObject Named(string name)
	{
		Transform t = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().FirstOrDefault(x => x.name == name);
		return t == null ? null : t.gameObject;
	}

	public static string SceneName { get { return Scene.CurrentScene().name; } }

	public static string PopupName { get { return Scene.IsPopupOpen() ? Scene.CurrentPopup().name : null; } }

	/// <summary>From a fresh start: past the tutorial and the attendance popup, to the intro.</summary>
	public static void ToIntro()
	{
		Boot();
		Do("call TutorialPopupHandler OnClickSkip");
		Wait(2f);
		for (int i = 0; i < 5 && PopupName != null; i++)
		{
			Do("key escape");
			Wait(3f);
		}
	}

	/// <summary>From the intro: the package list, the package at that list index, its level.</summary>
	public static void ToLevel(int package, int level)
	{
		Do("call IntroSceneHandler OnClickPlay");
		Wait(2f);
		Do(string.Format("call {0:D3}.PackageWidgetHandler OnClick_Self", package));
		Wait(2f);
		Do("call level" + level + " OnClick_Self");
		Wait(2f);
	}

	/// <summary>From a fresh start: the first package's last level, unlocked, open in PlayScene.</summary>
	public static Data.Package ToLastLevel()
	{
		ToIntro();
		Data.Package package = Data.packages[0];
		int last = package.levels.Length - 1;
		package.levels[last].record.locked = false;
		package.record.page = last / 20;
		ToLevel(0, last % 20);
		return package;
	}

	static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	static string At(string verb, Vector3 screen)
	{
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", verb, screen.x, screen.y);
	}

	/// <summary>
	/// Drags piece i with the pointer so that its root lands on puzzle point target of the board: down on its
	/// first cell, drag by the distance from the lifted root to the target, up.
	/// </summary>
	public static void Drag(int piece, Point target)
	{
		PuzzleCtrl ctrl = Find<PuzzleCtrl>();
		BoxRootWidgetHandler root = Game.Named("boxRoot" + piece).GetComponent<BoxRootWidgetHandler>();
		Vector3 cell = root.boxWidgets[0].transform.position;
		Do(At("down", Screen(cell)));
		Vector3 goal = ctrl.transform.TransformPoint(BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(target));
		Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition) + (goal - root.transform.position);
		Do(At("drag", Screen(pointer)), At("up", Screen(pointer)));
	}

	/// <summary>Drops every real piece of the current level on its place: the board fills and clears.</summary>
	public static void Solve()
	{
		Data.Level level = Data.currentLevel;
		for (int i = 0; i < level.blockcount; i++)
		{
			Drag(i, BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(level.level[i][0]));
			Wait(0.3f);
		}
	}
}
