/*
 * Internal per-platform hooks that build a platform configuration from client settings, create a
 * token client, fetch player stats through a native API client pointer, and set the gravity for
 * popups.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using System;
using System.Runtime.CompilerServices;
namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);
		TokenClient CreateTokenClient(bool reset);
		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
		void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
	}
}
