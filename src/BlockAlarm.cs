/*
 * Schedules local notifications from the seven-day daily reward state in PlayerPrefs. REWARD_START
 * holds when the period began, REWARD_TIME a later time compared with it, and REWARD_0 to REWARD_6
 * the per-day slots. RegisterAlarm clears all alarms, then registers either a next-day reward
 * reminder while the period runs, or, after seven days, a five-day series plus a day-14 alarm at
 * 18:00. Both honour the notice option.
 */
using UnityEngine;
using System;

using PriveLio;

public static class BlockAlarm {

	private const int DAILY_ALARM_HOUR = 18;
	
	// 7일 동안 하루에 한 번씩 보상을 받을 수 있음
	public static bool IsValidDailyReward()
	{
		// The first call stamps the start and grants a reward. After that, a reward is valid only
		// within seven days and only when REWARD_TIME falls on an earlier day index than today;
		// for example, stored time on day 2 and now day 3 gives true.
		string		sRewardStart	=	PlayerPrefs.GetString("REWARD_START", "NONE");
		string		sRewardTime		=	PlayerPrefs.GetString("REWARD_TIME", "NONE");

		if (sRewardStart.Equals("NONE"))
		{
			PlayerPrefs.SetString("REWARD_START", System.DateTime.Now.ToString());
			PlayerPrefs.Save();
			return true;
		}

		if (sRewardTime.Equals("NONE") )
			return true;

		System.DateTime	tRewardStart	=	System.DateTime.Parse(sRewardStart);
		if ( (System.DateTime.Now - tRewardStart).Days < 7 )
			if ( (System.DateTime.Parse(sRewardTime) - tRewardStart).Days < (System.DateTime.Now - tRewardStart).Days )
				return true;

		return false;
	}

	public static void RegisterAlarm()
	{
		AllUnRegister();

		RegisterRewardDailyAlarm();
		RegisterDailyAlarm();
	}

	public static void RegisterRewardDailyAlarm()
	{
		if ( ! DataContainer<Data.Root>.Data.options.record.notice )
			return;

		if ( IsExpiredSevenDaysDailyReward() )
			return;

		DateTime	tDefault		=	DateTime.Now.AddDays (1); // tomorrow

		// 현재 받을 수 있는 Reward 날짜를 알아야함
		int			iReceivedDay	=	-1;
		// The first empty REWARD_i slot from today's day index on is the next reward day; if none
		// is left, no reminder is set.
		string		sRewardStart	=	PlayerPrefs.GetString("REWARD_START", "NONE");
		// Whole days since the start pick the first slot to check; with no start yet, this is day
		// 0.
		int			iToday			=	sRewardStart.Equals("NONE") ? 0 : (DateTime.Now - DateTime.Parse(sRewardStart)).Days;
		for (int i=iToday; i<7; i++)
		{
			string	sRewardDay	=	PlayerPrefs.GetString("REWARD_"+i, "NONE");
			if ( sRewardDay.Equals("NONE") )
			{
				iReceivedDay = i;
				break;
			}
		}

		if ( iReceivedDay > -1 )
		{
			string title	=	"Block! Triangle Puzzle";
			string message	=	string.Empty;
			if ( iReceivedDay == 0 )
			{
				message		=	string.Format ("Get daily reward and fit more blocks! It has just started!");
			}
			else if ( 7-iReceivedDay == 1 )
			{
				message		=	string.Format ("Get daily reward and fit more blocks! It ends today!");
			}
			else
			{
				message		=	string.Format ("Get daily reward and fit more blocks! Only {0} days left!", 7-iReceivedDay);
			}

			// Fires at this moment tomorrow, not at DAILY_ALARM_HOUR.
			Alarm.Register( "RewardDaily", title, message, tDefault, false);

			Debug.Log("RegisterRewardDailyAlarm : " + tDefault);
		}
	}

	public static void RegisterDailyAlarm()
	{
		if ( ! DataContainer<Data.Root>.Data.options.record.notice )
			return;

		if ( ! IsExpiredSevenDaysDailyReward() )
			return;

		string title	=	"Block! Triangle Puzzle";
		string[]	messages	=	new string[4] {
						"Wake up your brain with Block Triangle puzzle!",
						"Break out of everyday boredom! Play Block Triangle puzzle!",
						"Outdo yourself with Block Triangle puzzle!",
						"Play Block Triangle puzzle! Make you smarter!",
		};
					

		// Days 1 to 5 each get an 18:00 alarm with a random message, except day 1, which always
		// gets the coin message.
		for (int i = 1; i <= 5; i++) {
			int rand = UnityEngine.Random.Range(0, messages.Length);

			string message = messages [rand];
			if (i == 1) {
				message = "Play daily puzzle and get coin everyday!";
			}
			Alarm.Register(string.Format("Daily_{0}",i), title, message, GetFireTickAfterDays(i), false);
			Debug.Log("RegisterDailyAlarm : " + GetFireTickAfterDays(i));
		}

		// 마지막 이벤트.. 
		Alarm.Register(string.Format("Daily_14"), title, "Your triangle blocks are waiting for you. Come back and play now!", GetFireTickAfterDays(14), false);
	}

	static bool IsExpiredSevenDaysDailyReward ()
	{
		bool		isExpired			=	false;
		string		sRewardStart		=	PlayerPrefs.GetString("REWARD_START", "NONE");
		if ( sRewardStart.Equals("NONE") )
			return false;

		// Counts whole elapsed days, so 6 days and 23 hours is still within the period.
		if ( (System.DateTime.Now - System.DateTime.Parse(sRewardStart)).Days >= 7 )
			isExpired = true;
		else
			isExpired = false;

		return isExpired;
	}

	static DateTime GetFireTickAfterDays(int days)
	{
		DateTime	tDefault		=	DateTime.Now;
		tDefault = tDefault.AddDays ( days );
		// Keeps the date that is days ahead but fixes the time to DAILY_ALARM_HOUR:00:00, so a
		// 09:30 call with 2 gives 18:00 two days later.
		return new DateTime(tDefault.Year, tDefault.Month, tDefault.Day, DAILY_ALARM_HOUR, 0, 0);
	}

	public static void AllUnRegister()
	{
		Alarm.AllUnregister();
	}
}
