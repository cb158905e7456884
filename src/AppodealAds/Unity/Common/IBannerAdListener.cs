/*
 * Callback contract for banner ad events: loaded with a precache flag, failed to load, shown and
 * clicked.
 */
#pragma warning disable 824

namespace AppodealAds.Unity.Common
{

#region IBannerAdListener

public interface IBannerAdListener
{
	void onBannerLoaded(global::System.Boolean isPrecache);

	void onBannerFailedToLoad();

	void onBannerShown();

	void onBannerClicked();
}
#endregion
}
