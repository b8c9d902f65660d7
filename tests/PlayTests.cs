using System.Linq;
using UnityEngine;
using blocktrianglepuzzletangram;
using Xunit;

public class PlayTests
{
	[Fact]
	public void ClearPopupReplayAndNextKeepTheBestRecordsAcrossARestart()
	{
		Game.ToIntro();
		Game.ToLevel(0, 0);
		Data.Package package = Game.Data.currentPackage;
		Data.Level level = Game.Data.currentLevel;
		// A drop off the board flies back to the tray and counts as a move.
		BoxRootWidgetHandler root = Game.Named("boxRoot0").GetComponent<BoxRootWidgetHandler>();
		Vector3 home = root.transform.position;
		Game.Drag(0, new Point(level.width + 2, 0));
		// A press on it while it flies back lifts nothing, nor does a later press on an empty spot.
		Vector3 flying = Camera.main.WorldToScreenPoint(root.boxWidgets[0].transform.position);
		Game.Do($"down {(int)flying.x} {(int)flying.y}", $"up {(int)flying.x} {(int)flying.y}");
		Game.Wait(0.5f);
		Game.Do("down 20 20", "up 20 20");
		Assert.True(!root.isSet && (home - root.transform.position).magnitude < 0.01f);
		// The tray keeps the pieces apart; the board clears when its last cell is filled, not before.
		Point[][] tray = Enumerable.Range(0, level.level.Length).Select(i => Game.Named("boxRoot" + i).GetComponent<BoxRootWidgetHandler>().points.ToArray()).ToArray();
		Assert.DoesNotContain(tray.SelectMany((a, i) => tray.Take(i).SelectMany(b => b), (a, b) => new { a, b }),
			t => t.a.Any(c => BoardRulesTests.Touch(GameType.TRIANGLE, BlocksCoordinate.coordinate.initCoordinate, c, t.b)));
		for (int i = 0; i < level.blockcount; i++)
		{
			Assert.True(Game.PopupName == null && !level.record.isClear);
			Game.Drag(i, BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(level.level[i][0]));
			Game.Wait(0.3f);
		}
		Game.Wait(4f);
		Assert.Equal("ClearPopup", Game.PopupName);
		Assert.True(level.record.moveCount == level.blockcount + 1 && !package.levels[1].record.locked);
		float best = level.record.playTime;
		Assert.InRange(best, 0.5f, 60f);

		// Replayed slower with fewer moves: the fewest moves and the shortest time are kept.
		Game.Do("call ClearPopupHandler OnClickReplay");
		Game.Wait(3f);
		Assert.True(Game.Data.currentLevel == level && !root.isSet);
		Game.Solve();
		Game.Wait(4f);
		Assert.True(level.record.moveCount == level.blockcount && level.record.playTime == best);

		Game.Do("call ClearPopupHandler OnClickNext");
		Game.Wait(1f);
		Assert.Same(package.levels[1], Game.Data.currentLevel);
		Game.Restart();
		Data.LevelRecord kept = Game.Data.packages[0].levels[0].record;
		Assert.True(kept.isClear && kept.moveCount == level.blockcount && kept.playTime == best && !Game.Data.packages[0].levels[1].record.locked);
		Assert.Equal(package.name + " 1", Game.Data.options.record.quickPackageName + " " + Game.Data.options.record.quickLevelIndex);
	}

	[Fact]
	public void TheLastLevelClearsThePackageThenTheListAndTheRatePrompt()
	{
		Data.Package package = Game.ToLastLevel();
		int last = package.levels.Length - 1;
		Game.Solve();
		Game.Wait(4f);
		Assert.True(Game.PopupName == "PackageClearPopup" && package.record.isClear && Game.Data.options.record.quickPackageName == "");
		Game.Do("call PackageClearPopupHandler OnClick_ok");
		Game.Wait(2f);
		Assert.Equal("PackageScene", Game.SceneName);
		Game.Wait(3f);
		Assert.Equal("HavingFunPopup", Game.PopupName);
		Game.Do("call HavingFunPopupHandler OnClickLove");  // 20: love leads to rating
		Assert.Equal("RatePopup", Game.PopupName);
		Game.Do("call RatePopupHandler OnClickRate");
		Assert.True(Game.PopupName == null && Game.Data.userdata.record.isReviewed);

		// Played again, the last level gives the clear popup with OK, back to the level list.
		Game.Do("call 000.PackageWidgetHandler OnClick_Self");
		Game.Wait(2f);
		Game.Do("call level" + last % 20 + " OnClick_Self");
		Game.Wait(2f);
		Game.Solve();
		Game.Wait(4f);
		Assert.Equal("OK", Game.Find<ClearPopupHandler>().btnNext.text);
		Game.Do("call ClearPopupHandler OnClickNext");
		Game.Wait(2f);
		Assert.Equal("LevelScene", Game.SceneName);
	}
}
