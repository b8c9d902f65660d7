using System;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;
using blocktrianglepuzzletangram;

/// <summary>Daily puzzle, attendance, quests and reminders (jobs 14 to 17).</summary>
public class DailyQuestTests
{
	/// <summary>
	/// Returns the index of today's daily level within each block of 100, for example 0 on January
	/// 1st and 49 on day 150 ((150 - 1) % 100). The k-th clear of a day is expected at index Today
	/// + k * 100.
	/// </summary>
	static int Today { get { return (DateTime.Today.DayOfYear - 1) % 100; } }

	[Fact]
	public void ThreeDailyClearsOnANewDayGiveTheBoxRewardOnce()
	{
		Game.ToIntro();
		var rec = Game.Data.dailypuzzledata.record;
		// Setting the last date to yesterday makes opening the daily popup start a new day. The
		// seeded non-zero counts and true flags make that reset visible in the asserts that
		// follow.
		rec.lastDate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
		rec.dailyCleard = new[] { 2, 3, 1 };
		rec.dailyRecived = new[] { true, false, true };
		Game.Data.dailypuzzledata.SaveContext();
		Game.Do("call IntroSceneHandler OnClickDaily", "call DailyPuzzlePopupHandler OnClickTriangle");
		Assert.Equal(new[] { 0, 0, 0 }, rec.dailyCleard);
		Assert.DoesNotContain(true, rec.dailyRecived);
		Game.Wait(2f);
		for (int k = 0; k < 3; k++)
		{
			// Assert.Same checks that the loaded level is the exact object from package Daily1.
			// With Today at 49, the three clears load levels 49, 149 and 249.
			Assert.Same(Game.Data.packages.First(p => p.name == "Daily1").levels[Today + k * 100], Game.Data.currentLevel);
			Game.Solve();
			Game.Wait(4f);
			Assert.Equal(k + 1, rec.dailyCleard[0]);
			// The first two clears end on the clear popup's Next button. The third clear shows the
			// package clear popup, so its OK is pressed instead.
			Game.Do(k < 2 ? "call ClearPopupHandler OnClickNext" : "call PackageClearPopupHandler OnClick_ok");
			Game.Wait(2f);
		}
		int coins = Game.Coins;
		Game.Do("call DailyRewardPopupHandler OnClickBox2");
		Game.Wait(5f);
		string[] boxes = Game.Find<DailyRewardPopupHandler>().hintcounts.Select(t => t.text).ToArray();
		// The default string order puts "x10" before "x5" because '1' sorts before '5'. Only the
		// set of three amounts is fixed, not which box holds which.
		Assert.Equal(new[] { "x10", "x5", "x7" }, boxes.OrderBy(s => s));
		Game.Do("call DailyRewardPopupHandler OnClickOK");
		Game.Wait(5f);
		// The opened second box (index 1) shows exactly the number of coins that were added.
		Assert.Equal("x" + (Game.Coins - coins), boxes[1]);
		Assert.True(rec.dailyRecived[0]);
		Assert.Equal("IntroScene", Game.SceneName);
		// With today's triangle reward already taken, a further tap opens DailyAssertPopup instead
		// of a level.
		Game.Do("call DailyPuzzlePopupHandler OnClickTriangle");  // the intro reopened the daily popup
		Assert.Equal("DailyAssertPopup", Game.PopupName);
		// Hexa maps to package Daily3 and to index 2 of dailyCleard, just as triangle maps to
		// Daily1 and index 0.
		Game.Do("key escape", "call DailyPuzzlePopupHandler OnClickHexa");
		Game.Wait(2f);
		Assert.Same(Game.Data.packages.First(p => p.name == "Daily3").levels[Today], Game.Data.currentLevel);
		Game.Solve();
		Game.Wait(4f);
		Assert.Equal(1, rec.dailyCleard[2]);
	}

	[Fact]
	public void ADailyRewardIsDoubledAfterAVideo()
	{
		Game.ToIntro();
		var rec = Game.Data.dailypuzzledata.record;
		// With today's date the seeded counts are kept, so the square row, already at 3 clears,
		// leads straight to the reward boxes.
		rec.lastDate = DateTime.Today.ToString("yyyy-MM-dd");
		rec.dailyCleard = new[] { 0, 3, 0 };
		Game.Data.dailypuzzledata.SaveContext();
		int coins = Game.Coins;
		Game.Do("call IntroSceneHandler OnClickDaily", "call DailyPuzzlePopupHandler OnClickSquare", "call DailyRewardPopupHandler OnClickBox3");
		Game.Wait(5f);
		DailyRewardPopupHandler h = Game.Find<DailyRewardPopupHandler>();
		Game.Do("call DailyRewardPopupHandler OnClickVideoAds");
		Game.Wait(6f);
		// The video doubles the payout, so the third box's number is half the total gain; a box
		// showing x7, for example, adds 14 coins.
		Assert.Equal("x" + (Game.Coins - coins) / 2, h.hintcounts[2].text);
		// Only the square entry (index 1) is marked as received.
		Assert.Equal(new[] { false, true, false }, rec.dailyRecived);
	}

	/// <summary>
	/// Reads a day cell from its children. An active "new" child means T, a hidden "check" means F,
	/// an icon_fail sprite means M, and anything else means P.
	/// </summary>
	static char State(Transform d)  // Today, Future, Missed, Past
	{
		Transform check = d.Find("check");
		return d.Find("new").gameObject.activeSelf ? 'T' : !check.gameObject.activeSelf ? 'F'
			: check.GetComponent<tk2dSprite>().spriteName == "icon_fail" ? 'M' : 'P';
	}

	/// <summary>
	/// With day 0, the first day pays 15 and the other six are still ahead. With day 6, the loop
	/// marks days 0, 2 and 4 as taken, so 1, 3 and 5 show as missed, and day 6 is today and pays
	/// 100.
	/// </summary>
	[Theory]
	[InlineData(0, 15, "TFFFFFF")]
	[InlineData(6, 100, "PMPMPMT")]
	public void AttendanceShowsTheWeekAndPaysTodaysCoinsOnce(int day, int payout, string states)
	{
		Game.Boot();
		// The extra minute puts the start just over `day` whole days back.
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-day).AddMinutes(-1).ToString());
		// On later days, the last collection is placed yesterday so that today's is still open.
		if (day > 0) PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.AddDays(-1).ToString());
		for (int i = 0; i < day; i += 2) PlayerPrefs.SetString("REWARD_" + i, "REWARD");  // odd days missed
		Game.Restart();
		Assert.Equal("AttendPopup", Game.PopupName);
		Assert.Equal(states, string.Concat(Game.Find<AttendPopupHandler>().daily.Select(d => State(d.transform))));
		int coins = Game.Coins;
		Game.Do("call AttendPopupHandler OnClosePopup");
		Game.Wait(4f);
		Assert.Equal(coins + payout, Game.Coins);
		// Closing the popup records today's slot. The restart then checks that the popup does not
		// open a second time in one day.
		Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_" + day));
		Game.Restart();
		Assert.False(Scene.IsPopupOpen("AttendPopup"));
	}

	[Fact]
	public void QuestsClearFromPlayAndAreClaimedFromTheListInItsOrder()
	{
		Game.ToIntro();
		OverlayQue.ResetOverlays();  // banners left queued by earlier tests (static)
		OverlayQue.isOpenedOverlay = false;
		Game.ToLevel(0, 0);
		// 19 recorded moves plus this one drag make 20, the target of the "Busy Hands" quest
		// (19/20 before it clears).
		Game.Data.userdata.record.allMoveCount = 19;
		Game.Drag(1, new Point(-9, -9));  // the 20th move
		Assert.Equal("Busy Hands", Game.Find<QuestNoticeOverlayHandler>().questTitle.text);
		GameObject dot = Game.Find<QuestIconWidgetHandler>().noti;  // the quest button's dot: a quest to claim
		Assert.True(dot.activeSelf);
		Game.Do("key escape", "call SettingPopupHandler OnClickBack");
		Game.Wait(2f);
		Game.Do("call QuestIconWidgetHandler OnClickQuest");  // the touch quest clears too
		Game.Wait(1f);
		// Builds a key for each row from characters 0 to 3 and character 9 of its name. In the
		// asserted strings, the two cleared quests (001 and 008) come first marked C and the rest
		// are marked N.
		Func<string> list = () => string.Join(" ", Game.Find<QuestPopupHandler>().pageContents.transform.Cast<Transform>().Select(t => t.name.Substring(0, 4) + t.name[9]));
		Assert.Equal("001.C 008.C 000.N 002.N 003.N 004.N 005.N 006.N 007.N 009.N 010.N", list());
		int coins = Game.Coins;
		Game.Do("call QuestPopupHandler OnClickGetAll", "call QuestCompletePopupHandler OnClickOk");
		Game.Wait(4f);
		// Get All pays 15 coins in total for the two cleared quests, and both rows then move to
		// the end marked F.
		Assert.Equal(coins + 15, Game.Coins);
		Assert.EndsWith("010.N 001.F 008.F", list());
		// The Go Now path must still reach LevelScene and package Basic2 even though the action
		// text has this space.
		Game.Data.quests[6].action = "Scene,LevelScene, Basic2";  // a space after the comma
		Game.Do("call 006.QuestNonCompleteWidgetHandler OnClick_Self");
		Assert.True(Game.Find<QuestNonCompletePopupHandler>().btnGoNow.activeSelf);
		Game.Do("call QuestNonCompletePopupHandler OnClickGoNow");
		Game.Wait(2f);
		Assert.Equal("LevelScene", Game.SceneName);
		Assert.Equal("Basic2", Game.Data.currentPackage.name);
		// Once nothing is left to claim, the quest button's dot is hidden.
		Assert.False(dot.activeSelf);
	}

	[Fact]
	public void RemindersFollowTheRewardWeekAndTheNoticeSwitch()
	{
		Game.ToIntro();  // the attendance closed: one reminder for tomorrow
		Alarm.Entry a = Assert.Single(Alarm.Registered);
		Assert.Equal("RewardDaily", a.id);
		Assert.Equal(DateTime.Today.AddDays(1), a.fireTime.Date);
		// A start seven days back puts the reward week past its end. Turning the notice off and on
		// then registers Daily_1 to Daily_5 and Daily_14 in place of RewardDaily.
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-7).ToString());
		Game.Do("call IntroSceneHandler OnClickSetting", "call SettingPopupHandler OnClickNotice", "call SettingPopupHandler OnClickNotice");
		Assert.Equal(new[] { "Daily_1", "Daily_2", "Daily_3", "Daily_4", "Daily_5", "Daily_14" }, Alarm.Registered.Select(e => e.id));
		// Daily_14 fires at 18:00, fourteen days from today.
		Assert.Equal(DateTime.Today.AddDays(14).AddHours(18), Alarm.Registered[5].fireTime);
		Game.Do("call SettingPopupHandler OnClickNotice", "pause");
		// After the notice is switched off, the pause registers nothing new.
		Assert.Empty(Alarm.Registered);
	}
}
