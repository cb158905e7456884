// Stand-in for the Appodeal ad SDK: ads of the initialised types are loaded; showing one logs it
// and calls the listener as a finished ad.
using StandIn;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int NONE = 0;
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 128;

        private static int initialized;
        private static IInterstitialAdListener interstitialListener;
        private static IRewardedVideoAdListener rewardedListener;

        public static void disableLocationPermissionCheck() { }
        public static void disableWriteExternalStoragePermissionCheck() { }
        public static void setTesting(bool test) { }

        public static void initialize(string appKey, int adTypes)
        {
            initialized |= adTypes;
            Engine.Log("ads", "initialized types " + adTypes);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitialListener = listener;
            if ((initialized & INTERSTITIAL) != 0) listener?.onInterstitialLoaded(false);
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedListener = listener;
            if ((initialized & REWARDED_VIDEO) != 0) listener?.onRewardedVideoLoaded();
        }

        public static bool isLoaded(int adTypes) => (initialized & adTypes) != 0;

        /// <summary>
        /// The ad is shown and finished within this call, with the listener's callbacks run in
        /// order and a fixed reward of 1 "hints", whereas the real SDK reports them later as the
        /// user watches and closes the ad.
        /// </summary>
        public static bool show(int adTypes)
        {
            if ((adTypes & INTERSTITIAL & initialized) != 0)
            {
                Engine.Log("ads", "interstitial shown");
                interstitialListener?.onInterstitialShown();
                interstitialListener?.onInterstitialClosed();
                return true;
            }
            if ((adTypes & REWARDED_VIDEO & initialized) != 0)
            {
                Engine.Log("ads", "rewarded video shown");
                rewardedListener?.onRewardedVideoShown();
                rewardedListener?.onRewardedVideoFinished(1, "hints");
                rewardedListener?.onRewardedVideoClosed(true);
                return true;
            }
            return false;
        }

        /// <summary>The driver's reset: nothing initialised.</summary>
        public static void Reset()
        {
            initialized = 0;
            interstitialListener = null;
            rewardedListener = null;
        }
    }
}
