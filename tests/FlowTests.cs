using System;
using System.Linq;
using blocktrianglepuzzletangram;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 8: boot, intro, tutorial, package list, premium package, level list, play, rotate mode.</summary>
public class FlowTests
{
	static Data.Package Package(string name) { return Game.Data.packages.First(p => p.name == name); }

	[Fact]
	public void BootLoadsToTheIntroWithAdsForAnUnpaidPlayer()
	{
		Game.SaveDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Game.SaveDir);
		Host.Boot();
		LoadingHandler loading = null;
		for (int i = 0; i < 60 && loading == null; i++) { Host.Step(); loading = Game.Find<LoadingHandler>(); }
		Host.Run(3f);
		Assert.Equal("100%", loading.progressText.text);
		Assert.Equal("IntroScene", Game.SceneName);
		Assert.Empty(Host.Errors);
		Assert.True(PriveLio.Context.BMPlatform != null && BannerAnchor.BannerActive);

		// A package meant for a later update is neither unlocked by the intro nor listed.
		Data.Package later = Package("Basic2");
		later.record.isLocked = true;
		later.updateNumber = PlannerBuild.Instance.updateNumber + 1;
		Game.Do("call TutorialPopupHandler OnClickSkip", "call IntroSceneHandler OnClickPlay");
		Game.Wait(2f);
		Assert.True(Card(1) == null && Card(2) != null);
		Game.Do("call PackageSceneHandler OnClick_Form_back");
		Game.Wait(2f);
		Assert.True(later.record.isLocked);
	}

	[Fact]
	public void IntroFirstRunQueuesTheTutorialLaterRunsTheDailyPuzzle()
	{
		Game.Boot();
		Data.OptionRecord options = Game.Data.options.record;
		Assert.True(Game.PopupName == "TutorialPopup" && Game.Data.userdata.record.isFirstVersion);
		Assert.Equal(Game.Data.packages[0].name + " 1.0.0", options.quickPackageName + " " + options.currentVersion);
		Assert.All(Game.Data.packages, p => Assert.Equal(p.iap != null, p.record.isLocked));

		Game.Do("call TutorialPopupHandler OnClickSkip");
		Game.Wait(2f);
		Assert.Equal("AttendPopup", Game.PopupName);
		Game.Do("key escape");
		Game.Wait(3f);
		Assert.True(Game.PopupName == null && Game.Coins == 15);

		// A second run on a new version: the version is stored, the daily puzzle popup opens (no reward due).
		Environment.SetEnvironmentVariable("GAME_BUNDLE_VERSION", "2.0.0");
		try { Game.Restart(); }
		finally { Environment.SetEnvironmentVariable("GAME_BUNDLE_VERSION", null); }
		Assert.True(Game.Data.options.record.currentVersion == "2.0.0" && !Game.Data.userdata.record.isFirstVersion);
		Assert.Equal("DailyPuzzlePopup", Game.PopupName);
		Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Game.Data.dailypuzzledata.record.lastDate);
		Game.Do("key escape");

		foreach (string b in new[] { "Setting Setting", "Store Store", "GooglePlay GooglePlay", "Daily DailyPuzzle", "- Exit" })
		{
			Game.Do(b[0] == '-' ? "key escape" : "call IntroSceneHandler OnClick" + b.Split(' ')[0]);
			Game.Wait(1f);
			Assert.Equal(b.Split(' ')[1] + "Popup", Game.PopupName);
			Game.Do("key escape");
			Game.Wait(1f);
		}
		Game.Do("call IntroSceneHandler OnClickPlay");
		Game.Wait(2f);
		Assert.Equal("PackageScene", Game.SceneName);
	}

	[Fact]
	public void TutorialPlayedThroughReportsItsQuestSkipDoesNot()
	{
		Game.ToIntro();
		Assert.False(Game.Data.quests.First(q => q.successmethod == "tutorial").record.isClear);

		Game.Boot();  // the intro page: the scene's coin overlay off, no finger
		GameObject coins = Director.Instance.topOverlay;
		Assert.True(coins.transform.parent == null && !coins.activeSelf && !Game.Find<PuzzleCtrl>().finger.activeSelf);
		Game.Do("call TutorialPopupHandler OnClickPlay");
		Game.Wait(1f);
		// First board: one piece; second board: two pieces and a decoy. The finger shows the way each time.
		foreach (byte[] roots in new[] { new byte[] { 1 }, new byte[] { 0, 2 } })
		{
			Assert.True(Game.Find<PuzzleCtrl>().finger.activeSelf);
			for (int i = 0; i < roots.Length; i++) { Game.Drag(i, BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(roots[i])); Game.Wait(0.5f); }
			Game.Wait(3f);
		}
		Assert.Equal("TutorialClearPopup", Game.PopupName);
		Game.Do("call TutorialClearPopupHandler OnClickNext");
		Game.Wait(2f);
		Assert.True(!Scene.IsPopupOpen("TutorialPopup") && coins.activeSelf && Game.Data.quests.First(q => q.successmethod == "tutorial").record.isClear);
	}

	static PackageWidgetHandler Card(int index)
	{
		GameObject g = Game.Named(string.Format("{0:D3}.PackageWidgetHandler", index));
		return g == null ? null : g.GetComponent<PackageWidgetHandler>();
	}

	[Fact]
	public void PackageListShowsFreeAndPremiumPagesTheirStatesAndTheRotateList()
	{
		Game.ToIntro();
		Data.Package basic1 = Package("Basic1"), premium2 = Package("Premium2");
		foreach (Data.Level l in basic1.levels) l.record.isClear = true;
		basic1.record.isClear = true;
		Game.Do("call IntroSceneHandler OnClickPlay");
		Game.Wait(2f);
		Game.Do("call PackageSceneHandler OnClickLeft"); // the page last shown is kept (static)
		premium2.record.isLocked = false;
		premium2.record.isNewUnlock = true;
		PackageSceneHandler scene = Game.Find<PackageSceneHandler>();
		Assert.Equal(basic1.levels.Length.ToString(), scene.starCount.text);
		Assert.True(Card(2).transform.parent == scene.pageContents0.transform && Card(3).transform.parent == scene.pageContents1.transform);
		Assert.True(Card(5) == null && Card(6) == null); // no rotate or daily package
		Assert.True(Card(0).shine.activeSelf && basic1.record.isClearAnimation && Card(3).iapLock.activeSelf);
		Assert.Equal("100", Card(3).coinCount.text);
		Assert.True(scene.arrowRight.activeSelf && !scene.arrowLeft.activeSelf);
		Assert.Equal("indicator_on", scene.pageIcon[0].spriteName);

		Game.Do("call PackageSceneHandler OnClickRight");
		Game.Wait(1f);
		Assert.True(scene.arrowLeft.activeSelf && !scene.arrowRight.activeSelf);
		Assert.Equal("indicator_on", scene.pageIcon[1].spriteName);
		Assert.True(premium2.record.isUnlockAnimation);
		Game.Do("call PackageSceneHandler OnClick_Form_back");
		Game.Wait(2f);
		Assert.Equal("IntroScene", Game.SceneName);
		// The rotate list: from the intro's rotate button, and back from a rotate package's level list.
		Game.ToRotateLevelList();
		Game.Do("call LevelSceneHandler OnClick_Form_back");
		Game.Wait(2f);
		scene = Game.Find<PackageSceneHandler>();
		Assert.Equal("Rotate", scene.title1.text);
		Assert.Equal(new[] { 5 }, Enumerable.Range(0, 9).Where(i => Card(i) != null));
		Assert.False(scene.arrowRight.activeSelf || scene.arrowLeft.activeSelf);
	}

	[Fact]
	public void PremiumPackageIsBoughtWithItsCoinPriceElseTheStoreOpens()
	{
		Game.ToIntro();
		Data.Package premium1 = Package("Premium1");
		Game.Do("call IntroSceneHandler OnClickPlay");
		Game.Wait(2f);
		Game.Do("call PackageSceneHandler OnClickRight", "call 003.PackageWidgetHandler OnClick_Self");
		Game.Wait(1f);
		Assert.Equal("IapUnLockPackagePopup", Game.PopupName);
		int coins = Game.Coins;
		Assert.True(coins < 100);
		Game.Do("call IapUnLockPackagePopupHandler OnClick_buy");
		Assert.True(Game.PopupName == "StorePopup" && premium1.record.isLocked);
		Game.Do("key escape");
		PriveLio.Wallet.Gain("blockcoin", 100);
		Game.Do("call IapUnLockPackagePopupHandler OnClick_buy");
		Game.Wait(1f);
		Assert.True(Game.PopupName == null && !premium1.record.isLocked && !Card(3).iapLock.activeSelf);
		Assert.Equal(coins, Game.Coins);
		Game.Do("call 003.PackageWidgetHandler OnClick_Self");
		Game.Wait(2f);
		Assert.True(Game.SceneName == "LevelScene" && Game.Data.currentPackage == premium1);
	}

	[Fact]
	public void LevelListPagesTwentyLevelsWithTheirStatesAndOpensPlay()
	{
		Game.ToIntro();
		Data.Package package = Game.Data.packages.First(p => p.iap == null && !p.isDaily && !p.isRotateMode && p.levels.Length > 20);
		int n = package.levels.Length, last = n - 1;
		for (int i = 0; i < 20; i++) package.levels[i].record = new Data.LevelRecord { locked = false, isClear = true };
		package.levels[20].record.locked = false;
		Game.Do("call IntroSceneHandler OnClickPlay");
		Game.Wait(2f);
		Game.Do(string.Format("call {0:D3}.PackageWidgetHandler OnClick_Self", Array.IndexOf(Game.Data.packages, package)));
		Game.Wait(2f);
		LevelSceneHandler scene = Game.Find<LevelSceneHandler>();
		Func<int, Transform> slot = level => scene.pager.transform.Find("page" + level / 20 + "/level" + level % 20);
		Assert.Equal((n + 19) / 20, scene.pager.PageCount);
		Assert.Equal(0, scene.pager.PageIndex);
		Assert.Equal("btn_level_clear", slot(19).GetComponent<LevelWidgetHandler>().sprite.spriteName);
		scene.pager.GoToNextPage();
		Assert.All(Enumerable.Range(20, 20), l => Assert.Equal(l < n, slot(l).gameObject.activeSelf));
		Assert.Equal("btn_level_play_basic", slot(20).GetComponent<LevelWidgetHandler>().sprite.spriteName);
		Assert.Equal("btn_level_locked", slot(last).GetComponent<LevelWidgetHandler>().sprite.spriteName);
		Assert.Equal("icon_crown", slot(last).GetComponent<LevelWidgetHandler>().icon2.spriteName);

		Game.Do("call level" + (last % 20) + " OnClick_Self");
		Game.Wait(2f);
		Assert.Equal("LevelScene", Game.SceneName);
		Game.Do("call level0 OnClick_Self");
		Game.Wait(2f);
		Assert.True(Game.SceneName == "PlayScene" && Game.Data.currentLevel == package.levels[20]);
		Game.Do("key escape", "call SettingPopupHandler OnClickBack");
		Game.Wait(2f);
		Assert.Equal(1, Game.Find<LevelSceneHandler>().pager.PageIndex); // the package's page kept
		Game.Do("key escape");  // the back key: the package list, then the intro
		Game.Wait(2f);
		Assert.Equal("Basic", Game.Find<PackageSceneHandler>().title1.text);
		Game.Do("key escape");
		Game.Wait(2f);
		Assert.Equal("IntroScene", Game.SceneName);
	}

	// Tray piece i has the cells of the level's piece, scaled to the tray and turned by turns x 60 degrees: its
	// triangles' centres relative to the first one's, in world units.
	static void AssertTurned(Data.Level level, int piece, int turns)
	{
		BlockCoordinate board = BlocksCoordinate.coordinate.coordinate;
		float s = BlocksCoordinate.coordinate.initCoordinate.size / board.size, a = turns * Mathf.PI / 3f;
		Func<Vector3, bool, Vector2> centre = (w, up) => new Vector2(w.x, w.y + (up ? -1f : 1f) * board.SizeY * s / 6f);
		Func<byte, Vector2> cell = i => { Point p = board.IndexToPuzzle(i); return centre(board.PuzzleToWorld(p) * s, (p.x + p.y) % 2 == 0 != level.isReverse); };
		BoxRootWidgetHandler r = Game.Named("boxRoot" + piece).GetComponent<BoxRootWidgetHandler>();
		Assert.Equal(level.level[piece].Length, r.boxWidgets.Count);
		for (int i = 0; i < r.boxWidgets.Count; i++)
		{
			Vector2 v = cell(level.level[piece][i]) - cell(level.level[piece][0]);
			Vector2 turned = new Vector2(v.x * (float)Math.Cos(a) - v.y * (float)Math.Sin(a), v.x * (float)Math.Sin(a) + v.y * (float)Math.Cos(a));
			Vector2 seen = centre(r.boxWidgets[i].transform.position, r.boxWidgets[i].isUp) - centre(r.boxWidgets[0].transform.position, r.boxWidgets[0].isUp);
			Assert.True((turned - seen).magnitude < 0.02f, turned + " != " + seen);
		}
	}

	[Fact]
	public void RotateModeTapsTurnPiecesDragsMoveThemResetReloads()
	{
		Game.ToIntro();
		Game.ToRotateLevelList();
		Game.Do("call level0 OnClick_Self");
		Game.Wait(2f);
		Game.Do("key escape"); // the rotate tutorial
		Data.Level level = Game.Data.currentLevel;
		for (int i = 0; i < level.level.Length; i++) AssertTurned(level, i, level.rotateIndex[i]);
		Game.Tap(0);
		AssertTurned(level, 0, level.rotateIndex[0] + 1);
		PuzzleCtrl ctrl = Game.Find<PuzzleCtrl>();  // it stays in the tray
		Assert.All(Game.Named("boxRoot0").GetComponent<BoxRootWidgetHandler>().boxWidgets, b => Assert.InRange(b.transform.position.y,
			ctrl.bottomPosition.transform.position.y, ctrl.topPosition.transform.position.y));
		Game.Do("call PlaySceneHandler OnClickReply");
		Game.Wait(0.5f);
		AssertTurned(level, 0, level.rotateIndex[0]);

		// Turned back, each piece fits its place: dragged past 100 px, it moves instead of turning.
		for (int i = 0; i < level.blockcount; i++)
		{
			for (int t = level.rotateIndex[i]; t % 6 != 0; t++) Game.Tap(i);
			Game.RotateDrag(i, BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(level.level[i][0]));
			Game.Wait(0.3f);
			Assert.True(Game.Named("boxRoot" + i).GetComponent<BoxRootWidgetHandler>().isSet);
		}
		Game.Wait(4f);
		Assert.Equal("ClearPopup", Game.PopupName);
		Assert.True(level.record.isClear);
	}

	// The rotate tutorial opens on the first rotate level only. A turn past the tray's bottom edge is pushed back
	// up by a pair of rows, so that every triangle of the tray stays on a slot of its own direction.
	[Fact]
	public void RotateTutorialOnceAndATurnPushedBackIntoTheTrayKeepsItsSlots()
	{
		Game.ToIntro();
		Game.ToRotateLevelList();
		Game.Do("call level0 OnClick_Self");
		Game.Wait(2f);
		Assert.Equal("RotateTutorialPopup", Game.PopupName);
		Data.Level level = Game.Data.currentPackage.levels[4];
		level.record.locked = false;
		level.SaveContext();
		Game.Restart();  // a second start: past the daily puzzle popup, to level 5
		Game.Do("key escape");
		Game.ToRotateLevelList();
		Game.Do("call level4 OnClick_Self");
		Game.Wait(2f);
		Assert.Null(Game.PopupName);
		Game.Tap(2);
		Assert.Single(Enumerable.Range(0, Game.Data.currentLevel.level.Length).Select(i => Game.Named("boxRoot" + i).GetComponent<BoxRootWidgetHandler>())
			.SelectMany(r => r.boxWidgets.Select((b, n) => (r.points[n].x + r.points[n].y) % 2 == 0 == b.isUp)).Distinct());
	}
}

public static partial class Game
{
	/// <summary>From the intro to the rotate package's level list: the intro's rotate button, then its card.</summary>
	public static void ToRotateLevelList()
	{
		Do("call IntroSceneHandler OnClickRotate");
		Wait(2f);
		Do("call 005.PackageWidgetHandler OnClick_Self");
		Wait(2f);
	}

	static Vector3 TrayCell(int piece)
	{
		return Screen(Game.Named("boxRoot" + piece).GetComponent<BoxRootWidgetHandler>().boxWidgets[0].transform.position);
	}

	/// <summary>Rotate mode: a press and release on piece i without moving.</summary>
	public static void Tap(int piece)
	{
		Do(At("down", TrayCell(piece)), At("up", TrayCell(piece)));
		Wait(0.2f);
	}

	/// <summary>Rotate mode: a press on piece i becomes a drag 150 px away (the piece is lifted), then as Drag.</summary>
	public static void RotateDrag(int piece, Point target)
	{
		Do(At("down", TrayCell(piece)), At("drag", TrayCell(piece) + new Vector3(0f, -150f, 0f)));
		Vector3 goal = Find<PuzzleCtrl>().transform.TransformPoint(BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(target));
		Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition) + (goal - Game.Named("boxRoot" + piece).transform.position);
		Do(At("drag", Screen(pointer)), At("up", Screen(pointer)));
	}
}
