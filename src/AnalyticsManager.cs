using System;
using System.Collections.Generic;
using Firebase.Analytics;
using MultisceneManagers.Ads;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;
using Parameter = Firebase.Analytics.Parameter;

public class AnalyticsManager : MonoBehaviour
{
    private readonly string packsBought = "packs_bought";
    private readonly string hintsSpent = "hints_spent";
    private readonly string hintsSpentOnPacks = "hints_spent_on_packs";
    private readonly string inappsBought = "inapps_made";
    private readonly string levelsSolved = "levels_solved";
    private readonly string packsSolved = "packs_solved";
    private readonly string rewardedWatched = "rewarded_watched";

    public static AnalyticsManager Instance { get; private set; }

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

    public void SendEvent(string eventName, params KeyValuePair<string,object>[] rawParameters)
    {
        try
        {
            for (int i = 0; i < rawParameters.Length; i++)
            {
                if(rawParameters[i].Value != null)
                    continue;
                rawParameters[i] = new KeyValuePair<string, object>(rawParameters[i].Key, "NULL");
            }
            Parameter[] parameters = new Parameter[rawParameters.Length];
        
            for (int i = 0; i < rawParameters.Length; i++)
            {
                parameters[i] = new Parameter(rawParameters[i].Key, rawParameters[i].Value.ToString());
            }
            FirebaseAnalytics.LogEvent(eventName, parameters);
        }
        catch
        {
            Debug.LogError("Can't log event");
        }

#if UNITY_EDITOR
        string paramsString = "";
        foreach (var item in rawParameters)
            paramsString += $"{item.Key} : {item.Value}\n";
        
        Debug.Log($"Send event with name {eventName} and params {paramsString}");
#endif
    }

    public void SendEvent(string eventName)
    {
        try
        {
            FirebaseAnalytics.LogEvent(eventName);
        }
        catch
        {
            Debug.LogError("Can't log event");
        }
#if UNITY_EDITOR
        Debug.Log($"Send event with name {eventName}");
#endif
    }

    public void SendUserProperty(string key, string value)
    {
        try
        {
            FirebaseAnalytics.SetUserProperty(key, value);
        }
        catch
        {
            Debug.LogError("Can't set user property.");
        }
#if UNITY_EDITOR
        Debug.Log($"Applied property with key {key} and value {value}");
#endif
    }

    public void SendLevelInfo(LevelAnalyticInfo info, bool solved)
    {
        Parameter[] parameters =
            {
                new Parameter("pack_number", info.PackNumber),
                new Parameter("level_number", info.LevelNumber),
                new Parameter("town_size", info.TownSize),
                new Parameter("uid", info.LevelUid),
                new Parameter("cancelled_cells", info.CanceledCells),
                new Parameter("time", info.Time),
                new Parameter("used_tips", info.UsedTips)
            };

        try
        {
            string solvedString = solved ? "solved" : "unsolved";
            FirebaseAnalytics.LogEvent($"{solvedString}_level_{info.PackNumber}_{info.LevelNumber}", parameters);
        }
        catch
        {
            Debug.LogError("Can't log event");
        }
    }
  
    public void SendTutorialStepComplete(TutorialStepAnalyticInfo info)
    {
        Parameter[] parameters = {new Parameter("Time", info.Time)};
        try
        {
            FirebaseAnalytics.LogEvent(info.StepName, parameters);
        }
        catch
        {
            Debug.LogError("Can't log event");
        }
    }

    public void UpdateUserProperty(PropertyType propertyType, int value)
    {
        switch (propertyType)
        {
            case PropertyType.PacksBought:
                SetProperty(packsBought, value);
                break;
            case PropertyType.HintsSpent:
                SetProperty(hintsSpent, value);
                break;
            case PropertyType.InappsBought:
                SetProperty(inappsBought, value);
                break;
            case PropertyType.LevelsSolved:
                SetProperty(levelsSolved, value);
                break;
            case PropertyType.PacksSolved:
                SetProperty(packsSolved, value);
                break;
            case PropertyType.RewardedWatched:
                SetProperty(rewardedWatched, value);
                break;
            case PropertyType.HintsSpentOnPacks:
                SetProperty(hintsSpentOnPacks, value);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(propertyType), propertyType, null);
        }
    }

    private void SetProperty(string propertyName, int value)
    {
        try
        {
            FirebaseAnalytics.SetUserProperty(propertyName, value.ToString());
        }
        catch
        {
            Debug.LogError("Can't set user property.");
        }
    }
    
    private void OnApplicationPause(bool pauseStatus)
    {
        string eventName = PlayerPrefsX.GetBool("HasEverClosedTheGame")
                    ? "not_first_app_quit"
                    : "first_app_quit";

        if (pauseStatus && !AdsManager.Instance.IsAdShowing)
        {
            if (SceneManager.GetActiveScene().name != SceneNamesProvider.Preloader)
            {
                Debug.Log("Application Quit");
                Parameter[] parameters =
                {
                    new Parameter("scene_name", SceneManager.GetActiveScene().name),
                    new Parameter("solved_level_count", LevelLoader.Instance.NumberOfPassedLevels),
                    new Parameter("time", Time.time)
                };

                PlayerPrefsX.SetBool("HasEverClosedTheGame", true);

                try
                {
                    FirebaseAnalytics.LogEvent(eventName, parameters);
                }
                catch
                {
                    Debug.LogError("Can't log event");
                }
            }
        }
    }
}
