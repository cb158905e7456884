/*
 * Delegate for reporting progress on an id, with a callback that receives a boolean result.
 */
#pragma warning disable 824

namespace GooglePlayGames
{

#region ReportProgress
internal delegate void ReportProgress(global::System.String id, global::System.Double progress, global::System.Action<global::System.Boolean> callback);
#endregion
}
