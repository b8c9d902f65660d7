/*
 * Tests coins against hints, resets, settings, the store and video rewards by driving scenes
 * through Game.Do commands and advancing time with Game.Wait. Wallet and PlayerPrefs are seeded
 * directly so each test starts from exact counts. StoreService.TestResult decides whether a
 * purchase succeeds and is reset to null afterwards.
 */
using System;
using PriveLio;
using UnityEngine;
using Xunit;
using blocktrianglepuzzletangram;

/// <summary>Hint, reset, settings and pause, store, free coins (jobs 9 to 13) and RewardAd's daily count.</summary>
public class EconomyTests
{
	/// <summary>
	/// Converts the board index of a piece's first cell into puzzle coordinates. Dragging the piece
	/// to that point puts it in its place.
	/// </summary>
	static Point Place(int piece) { return BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(Game.Data.currentLevel.level[piece][0]); }

	[Fact]
	public void HintBuysAPieceNotInPlaceForItsCoinsAndNothingWhenNoneIsLeft()
	{
		Game.ToIntro();
		Game.ToLevel(0, 0);  // two pieces
		// This leaves exactly 24 coins, which is too few for a hint. The hint therefore opens the
		// store and charges nothing.
		Wallet.Use("blockcoin", Game.Coins - 24);
		Game.Do("call PlaySceneHandler OnClickHint");
		Assert.Equal("StorePopup", Game.PopupName);
		Assert.Equal(24, Game.Coins);
		Game.Do("key escape");
		Game.Wait(1f);
		// 24 + 76 = 100 coins, and one hint then costs 25, leaving 75.
		Wallet.Gain("blockcoin", 76);
		Transform bounce = Game.Find<PlaySceneHandler>().hintPosition.transform;
		float y = bounce.localPosition.y;
		Game.Drag(0, Place(0));
		// Dragging piece 1 to (-9, -9) is off the board, so each drag adds a move without placing
		// the piece. The last check inside the loop runs after 7 moves, one before the eighth.
		for (int i = 0; i < 7; i++) { Assert.Equal(y, bounce.localPosition.y); Game.Drag(1, new Point(-9, -9)); Game.Wait(0.3f); }
		Assert.NotEqual(y, bounce.localPosition.y);  // 8 moves = blockcount x 4
		Game.Do("call PlaySceneHandler OnClickHint");
		Assert.Equal(75, Game.Coins);
		Assert.Null(Game.Named("boxHintRoot0"));  // piece 0 already sits on its place
		Assert.NotNull(Game.Named("boxHintRoot1"));
		// Coins stay at 75: piece 0 is in place and piece 1 already has its hint.
		Game.Do("call PlaySceneHandler OnClickHint");
		Assert.Equal(75, Game.Coins);
	}

	[Fact]
	public void ResetSendsThePiecesBackToTheTray()
	{
		Game.ToIntro();
		Game.ToLevel(0, 0);
		Game.Drag(0, Place(0));
		Game.Wait(0.5f);
		// After the drag, the piece has moved away from its tray root.
		Assert.NotEqual(Game.Named("boxInitRoot0").transform.position, Game.Named("boxRoot0").transform.position);
		Game.Do("call PlaySceneHandler OnClickReply");
		Game.Wait(0.5f);
		Assert.Equal(Game.Named("boxInitRoot0").transform.position, Game.Named("boxRoot0").transform.position);
		Game.Drag(1, Place(1));
		Game.Wait(4f);
		Assert.Null(Game.PopupName);  // piece 0's cells were emptied: the board is not full
		// Placing piece 0 again fills the board, so the clear popup appears.
		Game.Drag(0, Place(0));
		Game.Wait(4f);
		Assert.Equal("ClearPopup", Game.PopupName);
	}

	[Fact]
	public void SettingsAreSavedAndAppliedAndInPlayThePauseScreenCoversTheBoard()
	{
		Game.ToIntro();
		Assert.NotEmpty(Alarm.Registered);
		Game.Do("call IntroSceneHandler OnClickSetting", "call SettingPopupHandler OnClickSettingBgm",
			"call SettingPopupHandler OnClickSettingSfx", "call SettingPopupHandler OnClickNotice");
		// Each of the three toggles switched its option off.
		Assert.False(BMSoundHelper.EnableBGM || BMSoundHelper.EnableSFX);
		Assert.Empty(Alarm.Registered);
		Game.Restart();  // the daily puzzle popup opens on the first second start
		// The options come back off after the restart, so they were saved.
		Assert.False(Game.Data.options.record.bgm || Game.Data.options.record.sfx || Game.Data.options.record.notice);
		// Escape closes the daily popup that the restart opened; switching the notice back on
		// registers alarms again.
		Game.Do("key escape", "call IntroSceneHandler OnClickSetting", "call SettingPopupHandler OnClickNotice");
		Assert.NotEmpty(Alarm.Registered);
		Game.Do("key escape");
		Game.Wait(1f);
		Game.ToLevel(0, 0);
		Game.Do("pause", "resume");  // back from the background: the pause screen
		Assert.Equal("Paused", Game.Find<SettingPopupHandler>().title.text);
		Game.Drag(0, BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(Game.Data.currentLevel.level[0][0]));
		// The drag lands on the pause screen, so the piece is not set.
		Assert.False(Game.Named("boxRoot0").GetComponent<BoxRootWidgetHandler>().isSet);  // the pause screen covers the board
	}

	[Fact]
	public void TheStoreGrantsOnlyWhatBillingPaysAndShowsTheAdFreeState()
	{
		Game.ToIntro();
		int coins = Game.Coins;
		Game.Do("call IntroSceneHandler OnClickStore", "call StorePopupHandler OnClickCoin240", "call StorePopupHandler OnClickRemoveads",
			"call StorePopupHandler OnClickRestore");
		// With no test result, billing pays nothing: no coins and no adfree item. The scene is not
		// left locked after the failed purchases either.
		Assert.Equal(coins, Game.Coins);
		Assert.Equal(0, Wallet.GetItemCount("adfree"));
		Assert.False(Scene.IsLocked);
		// A true result makes both purchases succeed. The finally block restores null, so a
		// failing assert cannot leak success into other tests.
		StoreService.TestResult = true;
		try
		{
			Game.Do("call StorePopupHandler OnClickCoin720", "call StorePopupHandler OnClickRemoveads");
		}
		finally { StoreService.TestResult = null; }
		Assert.Equal(coins + 720, Game.Coins);
		Assert.Equal(1, Wallet.GetItemCount("adfree"));
		Assert.True(Game.Find<StorePopupHandler>().removeadsdisable.activeSelf);
		Assert.False(Scene.IsLocked);
		// The purchases clear exactly the quests whose successmethod is "purchase" and no others.
		Assert.True(Array.TrueForAll(Game.Data.quests, q => q.record.isClear == (q.successmethod == "purchase")));
	}

	[Fact]
	public void AVideoGivesFiveCoinsAndIsCountedPerSceneAndDay()
	{
		Game.ToIntro();
		Game.ToLevel(0, 0);
		int coins = Game.Coins;
		Game.Do("call PlaySceneHandler OnClickVideoAds");
		Game.Wait(3f);
		Assert.Equal(coins + 5, Game.Coins);
		// Video rewards are counted per scene name. This key is "PlayScene", so the daily popup's
		// key at 581 keeps its own count.
		Assert.Equal(1, PlayerPrefs.GetInt("PlayScene_ADREWARD_COUNT", 0));
		PlayerPrefs.SetInt("PlayScene_ADREWARD_COUNT", RewardAd.PLAY_ADREWARD);
		Assert.False(RewardAd.IsAdInterstitialReward("PlayScene"));
		Assert.True(RewardAd.IsAdInterstitialReward("DailyRewardPopup_TRIANGLE"));
		// A count time dated yesterday makes the next check reset the count to 0 and allow the
		// reward again.
		PlayerPrefs.SetString("PlayScene_ADREWARD_TIME", DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd"));
		Assert.True(RewardAd.IsAdInterstitialReward("PlayScene"));
		Assert.Equal(0, PlayerPrefs.GetInt("PlayScene_ADREWARD_COUNT", 0));
	}
}
