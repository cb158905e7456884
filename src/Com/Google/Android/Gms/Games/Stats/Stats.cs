/*
 * Declares a call that loads player statistics for a client and a boolean flag, returning a
 * pending result. It also declares a result interface that adds access to those statistics on top
 * of the inherited status.
 */
#pragma warning disable 824

namespace Com.Google.Android.Gms.Games.Stats
{

#region Stats

public interface Stats
{
	global::Com.Google.Android.Gms.Common.Api.PendingResult<global::Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, global::System.Boolean arg_bool_2);
}
#endregion

#region Stats.LoadPlayerStatsResult

public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result
{
	global::Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats();
}
#endregion
}
