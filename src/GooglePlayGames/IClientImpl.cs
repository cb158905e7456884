/*
 * Internal platform hooks for the games client: building a platform configuration from client
 * settings, creating a token client that can be reset, fetching player stats through a native
 * client pointer with an asynchronous callback, and setting popup gravity.
 */
#pragma warning disable 824

namespace GooglePlayGames
{

#region IClientImpl

internal interface IClientImpl
{
	global::GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(global::GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);

	global::GooglePlayGames.TokenClient CreateTokenClient(global::System.Boolean reset);

	void GetPlayerStats(global::System.IntPtr apiClientPtr, global::System.Action<global::GooglePlayGames.BasicApi.CommonStatusCodes, global::GooglePlayGames.BasicApi.PlayerStats> callback);

	void SetGravityForPopups(global::System.IntPtr apiClient, global::GooglePlayGames.BasicApi.Gravity gravity);
}
#endregion
}
