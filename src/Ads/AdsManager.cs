/*
 * Initializes the Appodeal SDK for interstitial and rewarded video ads, reads ad rotation settings
 * from Firebase Remote Config, and shows ads in a rotating order. Start calls UpdateAds once with
 * whatever values are current, then again through LoadRemote after a successful fetch. Each of
 * those calls rebuilds both rotation lists and resets their indices to zero. A rotation is a list
 * of public static Appodeal fields, chosen by name from a remote pattern string and read by
 * reflection when an ad is due. IsAdShowing is set when a show starts and cleared by the Appodeal
 * listener callbacks below.
 */
namespace Ads
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading.Tasks;
    using Firebase;
    using Firebase.Analytics;
    using Firebase.RemoteConfig;
    using AppodealAds.Unity.Api;
    using AppodealAds.Unity.Common;
    using UnityEngine;
    using UnityEngine.Analytics;

    public class AdsManager : MonoBehaviour, IInterstitialAdListener, IRewardedVideoAdListener
    {
        [Header("Settings")]
        [SerializeField] private string appKey;

        /// <summary>
        /// Ad type names separated by any character of spitPattern. UpdateAds overwrites it from
        /// remote config, so the serialized value remains only if that read throws.
        /// </summary>
        [SerializeField]
        private string pattern;

        [SerializeField] private string nextLevelPattern;
        /// <summary>
        /// Every character of this string is a separator for ParsePattern, e.g. "," splits
        /// "REWARDED_VIDEO,NONE" into two names.
        /// </summary>
        [SerializeField] private string spitPattern;
        /// <summary>
        /// Rotation for ShowLevelSelectionAd; currentIndex stays inside it while it is non-empty,
        /// wrapping by modulo.
        /// </summary>
        private List<FieldInfo> fieldInfos;
        private List<FieldInfo> nextLevelFieldInfos;
        private int currentIndex;
        private int nextLevelCurrentIndex;
        private bool firebaseInitialized;
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
        private bool isAggressiveAd;
        private bool isAggressiveAdAdapting;
        private float minTimeToAd;
        private float maxTimeToAd;
        public static AdsManager Instance { get; private set; }

        /// <summary>
        /// Keeps the first instance alive across scene loads and destroys any later copy, so
        /// Instance refers to the surviving one.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
        }

        public bool IsAggressiveAd => isAggressiveAd;
        public bool IsAggressiveAdAdapting => isAggressiveAdAdapting;
        public float MinTimeToAd => minTimeToAd;
        public float MaxTimeToAd => maxTimeToAd;
        public bool IsAdShowing { get; private set; }

        void Start()
        {
            Appodeal.disableLocationPermissionCheck();
            Appodeal.disableWriteExternalStoragePermissionCheck();
            Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
            Appodeal.setInterstitialCallbacks(this);
            Appodeal.setRewardedVideoCallbacks(this);
            // Builds rotations before Firebase is set up; if the remote reads throw here, the
            // catch in UpdateAds keeps the serialized patterns.
            UpdateAds();

            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available)
            {
                // Continuations run on the captured synchronization context, so LoadRemote and
                // UpdateAds touch Unity objects on the main thread where Start ran.
                FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebase();
                        // A zero cache expiration requests fresh values instead of reusing a
                        // cached fetch.
                        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWith(LoadRemote, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else
                    {
                        Debug.LogError(
                            "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                InitializeFirebase();
                FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWith(LoadRemote, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void InitializeFirebase()
        {
            // Defaults give a two-step rotation and turn aggressive ads off; they apply to any key
            // with no fetched value.
            Dictionary<string, object> defaults = new Dictionary<string, object>
            {
                {"ad_config", "REWARDED_VIDEO,NONE"},
                {"next_level_ad_config", "REWARDED_VIDEO,NONE"},
                {"is_aggressive_ad", "false"},
                {"is_aggressive_ad_adapting", "false"},
                {"min_time_to_ad", "0"},
                {"max_time_to_ad", "0"}
            };
            FirebaseRemoteConfig.SetDefaults(defaults);
        }

        private void LoadRemote(Task task)
        {
            ConfigInfo info = FirebaseRemoteConfig.Info;
            if (info.LastFetchStatus == LastFetchStatus.Success)
            {
                // Activation must precede UpdateAds, otherwise GetValue would still return the
                // previously active values.
                FirebaseRemoteConfig.ActivateFetched();
                UpdateAds();
            }
            else
            {
                Debug.Log(info.LastFetchFailureReason);
            }
        }
        
        private void UpdateAds()
        {
            // Lists and indices are replaced wholesale, so a rotation in progress restarts from
            // its first entry.
            fieldInfos = new List<FieldInfo>();
            nextLevelFieldInfos = new List<FieldInfo>();
            currentIndex = 0;
            nextLevelCurrentIndex = 0;
            FieldInfo[] appodealFields = typeof(Appodeal).GetFields(BindingFlags.Public | BindingFlags.Static);
          
            try
            {
                pattern = FirebaseRemoteConfig.GetValue("ad_config").StringValue;
                nextLevelPattern = FirebaseRemoteConfig.GetValue("next_level_ad_config").StringValue;
                // A failed TryParse sets the out field to false or 0, so a bad remote value turns
                // aggressive ads off or zeroes the timing rather than keeping the old value.
                if (!bool.TryParse(FirebaseRemoteConfig.GetValue("is_aggressive_ad").StringValue, out isAggressiveAd))
                {
                    Debug.LogError("Can't parse \"is_agressive_ad\" to bool");
                }

                if (!bool.TryParse(FirebaseRemoteConfig.GetValue("is_aggressive_ad_adapting").StringValue, out isAggressiveAdAdapting))
                {
                    Debug.LogError("Can't parse \"is_aggressive_ad_adapting\" to bool");
                }
                if (!float.TryParse(FirebaseRemoteConfig.GetValue("min_time_to_ad").StringValue, out minTimeToAd))
                {
                    Debug.LogError("Can't parse \"min_time_to_ad\" to float");
                }
                if (!float.TryParse(FirebaseRemoteConfig.GetValue("max_time_to_ad").StringValue, out maxTimeToAd))
                {
                    Debug.LogError("Can't parse \"max_time_to_ad\" to float");
                }
            }
            catch
            {
                // Reports the missing Firebase setup to Unity Analytics once per device, using the
                // PlayerPrefs key as the marker.
                if (!PlayerPrefs.HasKey("NoFirebase"))
                {
                    Analytics.CustomEvent("NoFirebase");
                    PlayerPrefs.SetInt("NoFirebase", 1);
                }
            }

            // Each name must equal a public static Appodeal field name; First throws if any name
            // has no match. With a comma in spitPattern, "REWARDED_VIDEO,NONE" yields the fields
            // REWARDED_VIDEO and NONE, in that order.
            string[] adNames = ParsePattern(pattern);
            foreach (string fieldName in adNames)
            {
                FieldInfo fieldInfo = appodealFields.First(info => info.Name == fieldName);
                fieldInfos.Add(fieldInfo);
            }

            adNames = ParsePattern(nextLevelPattern);
            foreach (string fieldName in adNames)
            {
                FieldInfo fieldInfo = appodealFields.First(info => info.Name == fieldName);
                nextLevelFieldInfos.Add(fieldInfo);
            }
        }

        private string[] ParsePattern(string pattern)
        {
            // RemoveEmptyEntries drops blanks left by doubled or trailing separators, so "A,,B,"
            // gives two names.
            return pattern.Split(spitPattern.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

       

        public void ShowLevelSelectionAd()
        {
            if (fieldInfos != null && fieldInfos.Count > 0)
            {
                // Reads the field's value by reflection; for a static field, GetValue ignores the
                // object passed.
                int adType = (int)fieldInfos[currentIndex].GetValue(typeof(Appodeal));
                
                if (AppodealAds.Unity.Api.Appodeal.isLoaded(adType))
                {
                    IsAdShowing = true;
                    AppodealAds.Unity.Api.Appodeal.show(adType);
                }
                // The index advances even when no ad was loaded, so an unready slot is skipped
                // rather than retried. With two entries the order is 0, 1, 0, 1.
                currentIndex = (currentIndex + 1) % fieldInfos.Count;
            }
        }

        public void NextLevelShowAd()
        {
            Debug.Log("Show next ad (NextLevelShowAd ())");
            if (nextLevelFieldInfos != null && nextLevelFieldInfos.Count > 0)
            {
                int adType = (int)nextLevelFieldInfos[nextLevelCurrentIndex].GetValue(typeof(Appodeal));
                // Unlike ShowLevelSelectionAd, this uses show's return value instead of checking
                // isLoaded first.
                if (AppodealAds.Unity.Api.Appodeal.show(adType))
                {
                    IsAdShowing = true;
                }
                nextLevelCurrentIndex = (nextLevelCurrentIndex + 1) % nextLevelFieldInfos.Count;
            }
        }

        public bool IsAppodealEnabled => Appodeal.isLoaded(Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);

        /// <summary>
        /// Shows a rewarded video without checking isLoaded and without setting IsAdShowing.
        /// </summary>
        public void ShowRewarded()
        {
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }

        #region -- IInterstitialAdListener implementation --
        public void onInterstitialLoaded(bool isPrecache) { }
        public void onInterstitialFailedToLoad() { }
        public void onInterstitialShown() { }


        public void onInterstitialClosed()
        {
            // IsAdShowing is cleared half a second after the interstitial closes, through the
            // Delay coroutine on this object.
            StartCoroutine(Delay(0.5f, () => IsAdShowing = false));
        }

        public void onInterstitialClicked() { }
        #endregion

        #region -- IRewardedVideoAdListener implementation --
        public void onRewardedVideoLoaded()
        {
            Debug.Log("Rewarded video loaded.");
        }

        public void onRewardedVideoFailedToLoad() { }
        public void onRewardedVideoShown() { }

        public void onRewardedVideoFinished(int amount, string name)
        {
            IsAdShowing = false;
            // Hints are granted here, on the finished callback, not when the video is merely
            // closed.
            TipManager.Instance.GetRewardedHints();
        }

        public void onRewardedVideoClosed(bool finished)
        {
            IsAdShowing = false;
        }
        #endregion

        /// <summary>
        /// Runs function after time seconds of scaled game time; the coroutine stops if this object
        /// is disabled or destroyed first.
        /// </summary>
        private IEnumerator Delay(float time, Action function)
        {
            yield return new WaitForSeconds(time);
            function();
        }
    }
}
