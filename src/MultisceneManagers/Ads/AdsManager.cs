using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AppodealAds.Unity.Api;
using System.Collections.Generic;
using Firebase;
using Firebase.RemoteConfig;
using Ads;
using AppodealAds.Unity.Common;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MultisceneManagers.Ads
{
	public class AdsManager : MonoBehaviour, IInterstitialAdListener, IRewardedVideoAdListener
	{
		[Header("Settings")]
		[SerializeField] private string androidAppKey;
		[SerializeField] private string iosAppKey;
		[SerializeField] private string pattern;
		[SerializeField] private string nextLevelPattern;
		[SerializeField] private string spitPattern;
		
		public static AdsManager Instance { get; private set; }
		
		private List<FieldInfo> fieldInfos;
		private List<FieldInfo> nextLevelFieldInfos;
		private int currentIndex;
		private int nextLevelCurrentIndex;

		private bool firebaseInitialized = false;

		private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
		private bool isAggressiveAd;
		private bool isAggressiveAdAdapting;
		private float minTimeToAd;
		private float maxTimeToAd;
		private string appKey;
		
		private delegate void ExecutionHandler();
		
		private void Awake()
		{
			if (Instance != null)
				Destroy(gameObject);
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
		
		public bool IsAdEnabled 
		{
			get => !PlayerPrefs.HasKey("NO_ADS");
			set 
			{
				if (!value)
				{
					PlayerPrefs.SetInt("NO_ADS", 1);
					PlayerPrefs.Save();
				}
			}
		}
		public bool IsAdShowing { get; private set; }

		private void Start()
		{
			#if UNITY_IOS
			appKey = iosAppKey;
			#else
			appKey = androidAppKey;
			#endif

			Appodeal.disableWriteExternalStoragePermissionCheck();
			Appodeal.setTesting(false);
			Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
			
			Appodeal.setInterstitialCallbacks(this);
			Appodeal.setRewardedVideoCallbacks(this);

			UpdateAds();

			dependencyStatus = FirebaseApp.CheckDependencies();
			if (dependencyStatus != DependencyStatus.Available) {
				FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
					dependencyStatus = FirebaseApp.CheckDependencies();
					if (dependencyStatus == DependencyStatus.Available) {
						InitializeFirebase();
						FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero)
							.ContinueWith(LoadRemote, TaskScheduler.FromCurrentSynchronizationContext());
					} else {
						Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
			} else {
				InitializeFirebase();
				FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero)
					.ContinueWith(LoadRemote, TaskScheduler.FromCurrentSynchronizationContext());
			}
		} 

		private void InitializeFirebase() 
		{
			Dictionary<string, System.Object> defaults =
				new Dictionary<string, System.Object>
				{
					{ "ad_config",  "REWARDED_VIDEO,NONE" },
					{ "next_level_ad_config", "REWARDED_VIDEO,NONE" },
					{ "is_aggressive_ad", "false" },
					{ "is_aggressive_ad_adapting", "false" },
					{ "min_time_to_ad", "0" },
					{ "max_time_to_ad", "0" },
				};
			FirebaseRemoteConfig.SetDefaults(defaults);
		}

		private void LoadRemote(Task task) 
		{
			var info = FirebaseRemoteConfig.Info;
			if (info.LastFetchStatus == LastFetchStatus.Success) 
			{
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
			fieldInfos = new List<FieldInfo>();
			nextLevelFieldInfos = new List<FieldInfo>();
			currentIndex = 0;
			nextLevelCurrentIndex = 0;
			FieldInfo[] fields = typeof(Appodeal).GetFields(BindingFlags.Static | BindingFlags.Public);

			try
			{
				pattern = FirebaseRemoteConfig.GetValue("ad_config").StringValue;
				nextLevelPattern = FirebaseRemoteConfig.GetValue("next_level_ad_config").StringValue;
				if (!bool.TryParse(FirebaseRemoteConfig.GetValue("is_aggressive_ad").StringValue, out isAggressiveAd))
				{
					Debug.LogError("Can't parse \"is_agressive_ad\" to bool");
				}

				if (!bool.TryParse(FirebaseRemoteConfig.GetValue("is_aggressive_ad_adapting").StringValue, out isAggressiveAdAdapting))
				{
					Debug.LogError("Can't parse \"max_time_to_ad\" to float");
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
				if (!PlayerPrefs.HasKey("NoFirebase"))
					PlayerPrefs.SetInt("NoFirebase", 1);
			}
			
			var fieldNames = ParsePattern(pattern);
			foreach (string fieldName in fieldNames)
			{
				FieldInfo field = fields.First(info => info.Name == fieldName);
				fieldInfos.Add(field);
			}
			
			fieldNames = ParsePattern(nextLevelPattern);
			foreach (string fieldName in fieldNames)
			{
				FieldInfo field = fields.First(info => info.Name == fieldName);
				nextLevelFieldInfos.Add(field);
			}
		}

		private string[] ParsePattern(string pattern)
		{
			return pattern.Split(spitPattern.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		}

		public void ShowLevelSelectionAd()
		{
			if(!IsAdEnabled)
				return;

			if (fieldInfos != null && fieldInfos.Count > 0)
			{
				int adType = (Int32) fieldInfos[currentIndex].GetValue(typeof(Appodeal));
			
				if (Appodeal.isLoaded(adType))
				{
					IsAdShowing = true;
					Appodeal.show(adType);
				}

				currentIndex = (currentIndex + 1) % fieldInfos.Count;	
			}
		}
		
		public void NextLevelShowAd()
		{
			if(!IsAdEnabled)
				return;

			Debug.Log("Show next ad (NextLevelShowAd ())");
			if (nextLevelFieldInfos != null && nextLevelFieldInfos.Count > 0)
			{
				int adType = (Int32)nextLevelFieldInfos[nextLevelCurrentIndex].GetValue(typeof(Appodeal));
				if (Appodeal.show(adType))
					IsAdShowing = true;

				nextLevelCurrentIndex = (nextLevelCurrentIndex + 1) % nextLevelFieldInfos.Count;
			}
		}

		public bool IsAppodealEnabled => Appodeal.isLoaded(Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);

		public void ShowRewarded()
		{
			Appodeal.show(Appodeal.REWARDED_VIDEO);
		}
		
		#region InterstitialEvents

		public void onInterstitialLoaded(bool isPrecache)
		{
		}

		public void onInterstitialFailedToLoad()
		{
		}

		public void onInterstitialShown()
		{
		}

		public void onInterstitialClosed()
		{
			StartCoroutine(Delay(0.5f, () =>
			{
				IsAdShowing = false;
			}));
		}

		public void onInterstitialClicked()
		{
		}
		
		#endregion

		#region RewardedVideoEvents

		public void onRewardedVideoLoaded()
		{
		}

		public void onRewardedVideoFailedToLoad()
		{
		}

		public void onRewardedVideoShown()
		{
		}

		public void onRewardedVideoClosed(bool finished)
		{
			IsAdShowing = false;
		}

		public void onRewardedVideoFinished(int amount, string name)
		{
			IsAdShowing = false;
			TipManager.Instance.GetRewardedHints();
		}
		
		#endregion
		
		IEnumerator Delay(float time, ExecutionHandler function)
		{
			yield return new WaitForSeconds(time);
			function();
		}
	}
}
