/*
 * A result that hands back the loaded PlayerStats as well as its Status.
 */
using Com.Google.Android.Gms.Common.Api;
using GooglePlayGames.BasicApi;
namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
}
