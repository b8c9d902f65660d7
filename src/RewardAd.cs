/*
 * Decides whether a rewarded video offer is shown for a scene, under a per-scene daily cap stored
 * in PlayerPrefs, and plays the video. IsAdInterstitialReward reads the stored day and count keys.
 * ShowVideoAds raises the count through SetRewardCount only after a successful view.
 */
using System;
using UnityEngine;
using static PriveLio.Context;

public static class RewardAd
{
	/// <summary>
	/// Daily caps: PLAY_ADREWARD applies to PlayScene, and DEFAULT_ADREWARD applies to every other
	/// scene.
	/// </summary>
	public static int DEFAULT_ADREWARD = 9999;
	public static int PLAY_ADREWARD = 9999;

	public static bool IsAdInterstitialReward(string sceneName)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}

		if(!AdManager.IsPossibleToShowVideo())
		{
			DWATTHelper.logEvent("VideoAds", sceneName, "RequestFail");
			return false;
		}

		int check_count = DEFAULT_ADREWARD;

		if(sceneName.Equals("PlayScene"))
		{
			check_count = PLAY_ADREWARD;
		}

		bool result = false;
		// Both keys are prefixed with the scene name, so each scene keeps its own day and count.
		string day_PlayerPrefs = PlayerPrefs.GetString(string.Format("{0}_ADREWARD_TIME", sceneName), "NONE");
		int count_PlayerPrefs = PlayerPrefs.GetInt(string.Format("{0}_ADREWARD_COUNT", sceneName), 0);

		if(day_PlayerPrefs.Equals("NONE"))
		{
			// On the first check, only today is stored; the count key is left as it is.
			PlayerPrefs.SetString(string.Format("{0}_ADREWARD_TIME", sceneName), DateTime.Now.ToString("yyyy/MM/dd"));
			PlayerPrefs.Save();
			result = true;
		}
		else if(((DateTime.Now-DateTime.Parse(day_PlayerPrefs)).Days) > 0)
		{
			PlayerPrefs.SetString(string.Format("{0}_ADREWARD_TIME", sceneName), DateTime.Now.ToString("yyyy/MM/dd"));
			PlayerPrefs.SetInt(string.Format("{0}_ADREWARD_COUNT", sceneName), 0);
			PlayerPrefs.Save();
			result = true;
		}
		else if(count_PlayerPrefs < check_count)
		{
			result = true;
		}
		else
		{
			result = false;
		}

		if(result == true)
		{
			DWATTHelper.logEvent("VideoAds", sceneName, "Show");
		}
		else
		{
			DWATTHelper.logEvent("VideoAds", sceneName, "Hide");
		}
		
		return result;
	}

	public static void SetRewardCount(string sceneName)
	{
		// Adds one view to today's count for this scene and saves it at once.
		int count = PlayerPrefs.GetInt(string.Format("{0}_ADREWARD_COUNT", sceneName), 0);
		count += 1;
		PlayerPrefs.SetInt(string.Format("{0}_ADREWARD_COUNT", sceneName), count);
		PlayerPrefs.Save();
	}

	public static void ShowVideoAds(string sceneName, Action<bool> callback)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			if(callback != null) callback(false);
			return;
		}
		DWATTHelper.logEvent("VideoAds", sceneName, "Click");
		// Only a true result from the ad manager increments the count and reports success to the
		// caller.
		PriveLio.Context.AdManager.ShowVideo("rvzone", (result)=>{
			Debug.Log("ShowVideo Callback : " + result );
			if(result == true)
			{
				DWATTHelper.logEvent("VideoAds", sceneName, "Recive");
				SetRewardCount(sceneName);
				if(callback != null) callback(true);
			}
			else
			{
				DWATTHelper.logEvent("VideoAds", sceneName, "Fail");
				if(callback != null) callback(false);
			}
		});

	}
}
