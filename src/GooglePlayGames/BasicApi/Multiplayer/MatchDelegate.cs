/*
 * Receives a turn-based match along with a flag saying whether it should launch automatically.
 */
#pragma warning disable 824

namespace GooglePlayGames.BasicApi.Multiplayer
{

#region MatchDelegate
public delegate void MatchDelegate(global::GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch match, global::System.Boolean shouldAutoLaunch);
#endregion
}
