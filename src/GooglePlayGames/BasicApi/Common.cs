/*
 * Shared enums and a delegate for the games API: where data may be read from, popup placement,
 * leaderboard collection, start and time span, and video capture mode, overlay state and quality.
 * Several enums set explicit numbers, such as -1 for Unknown or 1 for the first real member, so
 * integer casts depend on those values.
 */
#pragma warning disable 824

namespace GooglePlayGames.BasicApi
{

#region DataSource
public enum DataSource
{
	ReadCacheOrNetwork,
	ReadNetworkOnly
}
#endregion

#region Gravity
public enum Gravity
{
	TOP = 48,
	BOTTOM = 80,
	LEFT = 3,
	RIGHT = 5,
	CENTER_HORIZONTAL = 1
}
#endregion

#region LeaderboardCollection
public enum LeaderboardCollection
{
	Public = 1,
	Social
}
#endregion

#region LeaderboardStart
public enum LeaderboardStart
{
	TopScores = 1,
	PlayerCentered
}
#endregion

#region LeaderboardTimeSpan
public enum LeaderboardTimeSpan
{
	Daily = 1,
	Weekly,
	AllTime
}
#endregion

#region VideoCaptureMode
public enum VideoCaptureMode
{
	Unknown = -1,
	File,
	Stream
}
#endregion

#region VideoCaptureOverlayState
public enum VideoCaptureOverlayState
{
	Unknown = -1,
	Shown = 1,
	Started,
	Stopped,
	Dismissed
}
#endregion

#region VideoQualityLevel
public enum VideoQualityLevel
{
	Unknown = -1,
	SD,
	HD,
	XHD,
	FullHD
}
#endregion

#region InvitationReceivedDelegate
/// <summary>
/// Receives an invitation along with a flag saying whether it should be accepted automatically.
/// </summary>
public delegate void InvitationReceivedDelegate(global::GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, global::System.Boolean shouldAutoAccept);
#endregion
}
