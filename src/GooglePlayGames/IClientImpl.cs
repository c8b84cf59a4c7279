/*
 * Internal per-platform hooks: build a platform configuration from client settings, create a token
 * client with an optional reset, fetch player stats through a native client pointer and callback,
 * and set popup gravity.
 */
using System;
using GooglePlayGames.BasicApi;

using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.OurUtils;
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
