/*
 * Tracks level-pack progress and starts level loads. Awake copies completion and availability from
 * PlayerPrefs into flags on the shared LevelPacks.Packs asset, and MarkLevelAsPassed writes new
 * completions back and reports totals to analytics. The load methods set the current level and
 * hand the scene change to CloudController. isLevelLoading blocks LoadLevel(uid), LoadNextLevel
 * and LoadMenu until OnSceneLoaded clears it, which requires Initialize to have subscribed that
 * handler first.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using JsonClasses;

public class LevelLoader : Utilities.MonoSingleton<LevelLoader>
{
    public static readonly string LevelsResourceName = "Levels";
    public static readonly string TutorialResourceName = "Tutorial";

    public static readonly string PrefsKeyPassedLevels = "SolvedLevels";
    public static readonly string PrefsKeyIsTutorialPassed = "IsTutorialPassed";
    public static readonly string PrefsKeySelectedLevel = "SelectedGameLevelJson";

    public static readonly int PackAmountAvailableOnStart = 3;

    private bool isLevelLoading;

    private LevelPacks.Packs levelsPacks;
    private LevelPacks.Packs tutorialLevelPacks;

    private GameLevelConfig currentLevel;

    /// <summary>
    /// Counts the in-memory IsCompleted flags across every pack, so it reflects only what Awake and
    /// MarkLevelAsPassed have set.
    /// </summary>
    public int NumberOfPassedLevels { get { return levelsPacks.PackArray.SelectMany(p => p.Configs).Count(l => l.IsCompleted); } }

    public int CurrentLevelNumber { get; private set; }
    /// <summary>
    /// Zero-based index into PackArray; MarkLevelAsPassed checks completion only for the pack at
    /// this index.
    /// </summary>
    public int CurrentPackNumber { get; set; }

    public static bool IsTutorialPassed
    {
        get
        {
            return PlayerPrefsX.GetBool(PrefsKeyIsTutorialPassed);
        }
        private set
        {
            PlayerPrefsX.SetBool(PrefsKeyIsTutorialPassed, value);
        }
    }

    public GameLevelConfig CurrentLevel { get; private set; }
    public int NumberOfLevelsPacks { get; private set; }

    private void Awake()
    {
        levelsPacks = LevelPacks.Packs.Instance;

        foreach (var pack in levelsPacks.PackArray)
        {
            for (int i = 0; i < pack.Configs.Length; i++)
            {
                // Each level's flag is set from the stored list of passed uids.
                pack.Configs[i].IsCompleted = IsLevelCompleted(pack.Configs[i].Uid);
            }
            // A pack whose level uids are all stored as passed is added to the "PackCompleted"
            // list here, before the next line reads IsCompleted back from that list.
            if (pack.Configs.All(c => IsLevelCompleted(c.Uid)))
            {
                PlayerPrefsX.AddToStringArray("PackCompleted", pack.Uid, unique: true);
            }
            // Pack numbers up to 3 are open at start; for example, a pack with Number 4 is open
            // only if "Pack" plus its uid was stored as 1 by SetPackAvailable.
            pack.IsAvalable = pack.Number <= PackAmountAvailableOnStart || IsPackAvailable(pack.Uid);
            pack.IsCompleted = IsPackCompleted(pack.Uid);
        }
    }

    public void Initialize()
    {
        tutorialLevelPacks = Resources.Load<LevelPacks.Packs>(TutorialResourceName);
        // Without this subscription isLevelLoading stays true after the first load, and later
        // LoadMenu and LoadNextLevel calls return early.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void SetTutorialPassed(bool isPassed)
    {
        IsTutorialPassed = isPassed;
        PlayerPrefsX.SetBool(PrefsKeyIsTutorialPassed, IsTutorialPassed);
        PlayerPrefs.Save();
    }

    public int GetNumberOfLevelsContainedInPack(int packNumber)
    {
        return levelsPacks.PackArray[packNumber].Configs.Length;
    }

    public void SetPackAvailable(string uid)
    {
        PlayerPrefs.SetInt("Pack" + uid, 1);
        // First throws if no pack has this uid, and the preference has already been written by
        // then.
        levelsPacks.PackArray.First(p => p.Uid == uid).IsAvalable = true;
    }

    private static bool IsPackAvailable(string uid)
    {
        // A missing key counts as unavailable.
        if (!PlayerPrefs.HasKey("Pack" + uid))
        {
            return false;
        }
        return PlayerPrefs.GetInt("Pack" + uid) == 1;
    }

    public bool IsLevelCompleted(string uid)
    {
        // Reads and scans the whole stored array on each call; Awake calls this for every level of
        // every pack.
        return PlayerPrefsX.GetStringArray(PrefsKeyPassedLevels).Any(id => id == uid);
    }

    private bool IsPackCompleted(string uid)
    {
        return PlayerPrefsX.GetStringArray("PackCompleted").Any(id => id == uid);
    }

    public void MarkLevelAsPassed(string uid)
    {
        PlayerPrefsX.AddToStringArray(PrefsKeyPassedLevels, uid, unique: true);
        for (int i = 0; i < levelsPacks.PackArray.Length; i++)
        {
            for (int j = 0; j < levelsPacks.PackArray[i].Configs.Length; j++)
            {
                if (levelsPacks.PackArray[i].Configs[j].Uid == uid)
                {
                    levelsPacks.PackArray[i].Configs[j].IsCompleted = true;
                }
            }
        }
        // Only the pack at CurrentPackNumber is checked, so it is marked completed only if the
        // passed uid belongs to that pack.
        if (levelsPacks.PackArray[CurrentPackNumber].Configs.All(c => IsLevelCompleted(c.Uid)))
        {
            PlayerPrefsX.AddToStringArray("PackCompleted", levelsPacks.PackArray[CurrentPackNumber].Uid, unique: true);
            levelsPacks.PackArray[CurrentPackNumber].IsCompleted = true;
            // The solved-pack total comes from the in-memory flags, including the one set on the
            // line above.
            AnalyticsManager.Instance.UpdateUserProperty(PropertyType.PacksSolved, levelsPacks.PackArray.Count(p => p.IsCompleted));
        }

        PlayerPrefs.Save();

        AnalyticsManager.Instance.UpdateUserProperty(PropertyType.LevelsSolved, NumberOfPassedLevels);
    }

    public void LoadLevel(int packNumber, int levelNumber)
    {
        try
        {
            // Both indices are assigned before the array access. If an index is out of range, the
            // exception is caught and logged, and these two values stay changed.
            CurrentPackNumber = packNumber;
            CurrentLevelNumber = levelNumber;

            CurrentLevel = levelsPacks.PackArray[packNumber].Configs[levelNumber];

            // NumberOfLevelsPacks receives the number of levels in the chosen pack.
            NumberOfLevelsPacks = levelsPacks.PackArray[packNumber].Configs.Length;

            PlayerPrefs.SetString(PrefsKeySelectedLevel, CurrentLevel.ToJson());
            PlayerPrefs.Save();

            LoadSceneWithClouds(SceneNamesProvider.Game);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    public void LoadLevel(string uid)
    {
        if (isLevelLoading)
        {
            return;
        }

        GameLevelConfig requaredLvl = new GameLevelConfig();
        int packnumber = 0;
        // Packs are searched in order, and the first match breaks the loop, so packnumber holds
        // that pack's index.
        for (packnumber = 0; packnumber < levelsPacks.PackArray.Length; packnumber++)
        {
            requaredLvl = levelsPacks.PackArray[packnumber].Configs.FirstOrDefault(levelConfig => levelConfig.Uid == uid);
            if (!requaredLvl.Equals(default(GameLevelConfig)))
            {
                break;
            }
        }
        if (requaredLvl.Equals(default(GameLevelConfig)))
        {
            // Unlike the other loaders, this exception is not caught here and reaches the caller.
            throw new System.Exception("Trying to load level with wrong uID");
        }
        // LevelNumber is turned into a zero-based index; for example, LevelNumber 5 loads
        // Configs[4] of the found pack.
        LoadLevel(packnumber, requaredLvl.LevelNumber - 1);
    }

    public void LoadNextLevel()
    {
        if (isLevelLoading)
        {
            return;
        }
        try
        {
            // For example, in a pack of 10 levels with CurrentLevelNumber 9, the check 10 < 10
            // fails. The next pack's level 0 loads if that pack exists and is available; otherwise
            // the menu loads.
            if (CurrentLevelNumber + 1 < levelsPacks.PackArray[CurrentPackNumber].Configs.Length)
            {
                LoadLevel(CurrentPackNumber, CurrentLevelNumber + 1);
            }
            else if (CurrentPackNumber + 1 < levelsPacks.PackArray.Length &&
                levelsPacks.PackArray[CurrentPackNumber + 1].IsAvalable)
            {
                LoadLevel(CurrentPackNumber + 1, 0);
            }
            else
            {
                LoadSceneWithClouds(SceneNamesProvider.Menu);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    private void LoadSceneWithClouds(string sceneName)
    {
        isLevelLoading = true;
        // The frame rate after the transition is 20 for the menu and 30 for any other scene.
        CloudController.Instance.ShowClouds(() => { SceneManager.LoadScene(sceneName); }, sceneName == SceneNamesProvider.Menu ? 20 : 30);
    }

    public void LoadMenu()
    {
        if (isLevelLoading)
        {
            return;
        }
        LoadSceneWithClouds(SceneNamesProvider.Menu);
    }

    public void LoadTutorial()
    {
        // The first config of the first tutorial pack is always used; this requires Initialize to
        // have loaded tutorialLevelPacks. CurrentPackNumber and CurrentLevelNumber are left
        // unchanged.
        CurrentLevel = tutorialLevelPacks.PackArray[0].Configs[0];
        LoadSceneWithClouds(SceneNamesProvider.Tutorial);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        isLevelLoading = false;
    }
}
