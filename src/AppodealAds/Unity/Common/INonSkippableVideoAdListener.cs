/*
 * Callback contract for the stages of a non-skippable video ad: loaded or failed to load, then
 * shown, finished, and closed with a flag saying whether playback finished.
 */
#pragma warning disable 824

namespace AppodealAds.Unity.Common
{

#region INonSkippableVideoAdListener

public interface INonSkippableVideoAdListener
{
	void onNonSkippableVideoLoaded();

	void onNonSkippableVideoFailedToLoad();

	void onNonSkippableVideoShown();

	void onNonSkippableVideoFinished();

	void onNonSkippableVideoClosed(global::System.Boolean finished);
}
#endregion
}
