/*
 * Calls the QuestReporter methods directly against hand-set level, package and user records, and
 * checks which quests clear and what progress text they show. Then it moves the REWARD_START and
 * REWARD_TIME prefs to check when the daily reward is valid and which reminders
 * BlockAlarm.RegisterAlarm leaves in Alarm.Registered. Game.Boot gives each test a fresh start.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The quest reporters' conditions, the reward week's reminders and Data's counts.</summary>
public class RewardRulesTests
{
	/// <summary>
	/// Returns the first quest with the given success method; the tests assume each method appears
	/// on at least one quest.
	/// </summary>
	static Data.Quest Q(string method) { return Game.Data.quests.First(q => q.successmethod == method); }

	static Data.LevelRecord Rec(int package, int level) { return Game.Data.packages[package].levels[level].record; }

	[Fact]
	public void QuestReportersClearOnlyOnTheirConditions()
	{
		Game.Boot();
		var d = Game.Data;
		d.currentPackage = d.packages[0];  // Basic1: time "Basic1,1,60", turn "Basic1,1,10", packageclear "Basic1"
		d.currentLevel = d.packages[0].levels[1];
		Rec(0, 1).isClear = true; Rec(0, 1).playTime = 10; Rec(0, 1).moveCount = 5;
		QuestReporter.Time(); QuestReporter.Turn();
		Assert.False(Q("time").record.isClear || Q("turn").record.isClear);  // not in the leading run; not "level 1"
		Assert.Equal("1/1", QuestReporter.QuestSuccessRate(Q("time")));  // shown: every level
		Assert.Equal("1/4", QuestReporter.QuestSuccessRate(Q("packageclear")));
		d.currentLevel = d.packages[0].levels[0];
		// Level 0 is now cleared in 60 seconds, which meets the time quest's 60 for Basic1. Level
		// 1 at 61 seconds shows that only the leading run of levels counts.
		Rec(0, 0).isClear = true; Rec(0, 0).playTime = 60; Rec(0, 0).moveCount = 11; Rec(0, 1).playTime = 61;
		QuestReporter.Time(); QuestReporter.Turn(); QuestReporter.Clear();
		Assert.True(Q("time").record.isClear);
		Assert.False(Q("turn").record.isClear || Q("clear").record.isClear);  // 11 moves; clear names Basic2
		// Ten moves meets turn's limit of 10. The next Turn() clears it, which the assert at 624
		// confirms.
		Rec(0, 0).moveCount = 10;
		QuestReporter.Turn();
		Assert.Equal("2/3", QuestReporter.QuestSuccessRate(Q("quest")));
		d.currentPackage = d.packages[1];
		// With Basic2 current, PackageClear leaves the Basic1 package quest uncleared.
		QuestReporter.PackageClear();
		Assert.False(Q("packageclear").record.isClear);
		QuestReporter.Clear();  // Basic2 level 1; a third clear quest clears "quest" too
		Assert.True(Q("turn").record.isClear && Q("clear").record.isClear && Q("quest").record.isClear);
		d.userdata.record.allMoveCount = 19;
		QuestReporter.Move();
		// Below the target of 20, progress shows as 19/20 and the quest stays uncleared.
		Assert.Equal("19/20", QuestReporter.QuestSuccessRate(Q("move")));
		d.userdata.record.allMoveCount = 20;
		QuestReporter.Move();
		Assert.True(Q("move").record.isClear);
		d.packages[0].record.isClear = d.packages[2].record.isClear = true;
		// With packages 0 and 2 cleared, only a quest updateNumber higher than the build's holds
		// the crown quest back.
		Q("crown").updateNumber = PlannerBuild.Instance.updateNumber + 1;  // not released yet
		QuestReporter.Crown();
		Assert.False(Q("crown").record.isClear);
		Q("crown").updateNumber = 0;
		QuestReporter.Crown();
		Assert.True(Q("crown").record.isClear);
		Assert.Equal("0/1", QuestReporter.QuestSuccessRate(Q("tutorial")));
		QuestReporter.Tutorial(); QuestReporter.TouchQuest(); QuestReporter.PurchaseCoin();
		// Only the first four quests in list order are checked here.
		Assert.Equal(new[] { true, true, true, false }, d.quests.Take(4).Select(q => q.record.isClear));
		OverlayQue.ResetOverlays();  // the banners stay queued in a static list
	}

	[Fact]
	public void TheRewardWeekOpensDailyAndItsRemindersCountTheDaysLeft()
	{
		Game.Boot();  // the first start opened the week
		Assert.True(BlockAlarm.IsValidDailyReward());
		// Sets the week start `started` days and one minute back, and the last collection `taken`
		// days back.
		Action<int, int> week = (started, taken) =>
		{
			PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-started).AddMinutes(-1).ToString());
			PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.AddDays(-taken).ToString());
		};
		// A reward already taken today is not valid again; one taken yesterday is valid.
		week(3, 0);
		Assert.False(BlockAlarm.IsValidDailyReward());
		week(3, 1);
		Assert.True(BlockAlarm.IsValidDailyReward());
		// Taken late on day 1, two hours ago; today is day 2.
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-2).AddHours(-1).ToString());
		// The REWARD_START above puts the start two days and an hour back.
		PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.AddHours(-2).ToString());
		Assert.True(BlockAlarm.IsValidDailyReward());
		// A start seven days back ends the week whatever was taken.
		week(7, 1);
		Assert.False(BlockAlarm.IsValidDailyReward());
		string[] left = { "It has just started!", "Only 6 days left!", "Only 5 days left!", "Only 4 days left!", "Only 3 days left!", "Only 2 days left!", "It ends today!" };
		week(0, 0);
		for (int i = 0; i < 7; i++)
		{
			// Each pass registers one reminder and then marks day i as taken, so the next message
			// counts one day fewer.
			BlockAlarm.RegisterAlarm();
			Assert.EndsWith(left[i], Assert.Single(Alarm.Registered).message);
			PlayerPrefs.SetString("REWARD_" + i, "REWARD");
		}
		BlockAlarm.RegisterAlarm();
		// With all seven days taken, no reminder is registered.
		Assert.Empty(Alarm.Registered);  // every day taken
		Game.Data.options.record.notice = false;
		week(8, 1);
		// With the notice off, no alarm is registered, even after the week has ended.
		BlockAlarm.RegisterAlarm();
		Assert.Empty(Alarm.Registered);
		Game.Data.options.record.notice = true;
		BlockAlarm.RegisterAlarm();
		// Once the week has ended and the notice is on, six general reminders are registered, the
		// first at 18:00 tomorrow.
		Assert.Equal(6, Alarm.Registered.Count);
		Assert.Equal("Play daily puzzle and get coin everyday!", Alarm.Registered[0].message);
		Assert.Equal(DateTime.Today.AddDays(1).AddHours(18), Alarm.Registered[0].fireTime);
	}
}
