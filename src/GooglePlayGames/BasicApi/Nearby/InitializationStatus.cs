/*
 * Possible outcomes of starting the nearby service: success, update required, or internal error.
 */
#pragma warning disable 824

namespace GooglePlayGames.BasicApi.Nearby
{

#region InitializationStatus
public enum InitializationStatus
{
	Success,
	VersionUpdateRequired,
	InternalError
}
#endregion
}
