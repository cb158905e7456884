#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.Collections.Generic;
using System.Linq;
using JsonClasses;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using LevelPacks;

[CreateAssetMenu(menuName = "Levels")]
public class LevelsContainer : ScriptableObject
{
    [SerializeField] private GameLevelConfig[] gameLevelConfigs;
    
   
    public GameLevelConfig[] GameLevelConfigs
    {
        get => gameLevelConfigs;
        set => gameLevelConfigs = value;
    }
    public void SortByComplitionTime()
    {
        TextAsset statData = Resources.Load<TextAsset>("River Levels");

        Dictionary<string, float> uidsWithTime = new Dictionary<string, float>();

        List<string> textToParse = statData.ToString().Replace("\r", string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        int averageColumnId = textToParse[0].Split(',').ToList().IndexOf("Avg");
        int uidsColumnId = textToParse[0].Split(',').ToList().IndexOf("Uid");

        textToParse.RemoveAt(0);


        foreach (string line in textToParse)
        {
            uidsWithTime.Add(line.Split(',')[uidsColumnId], float.Parse(line.Split(',')[averageColumnId], System.Globalization.CultureInfo.InvariantCulture));
        }

        for (int i = 0; i < gameLevelConfigs.Length; i++)
        {
            gameLevelConfigs[i].AverageComplitionTime = gameLevelConfigs[i].Uid != null &&  uidsWithTime.ContainsKey(gameLevelConfigs[i].Uid) ? uidsWithTime[gameLevelConfigs[i].Uid] : 1000;
        }

        Packs allPacks = Packs.Instance;

        foreach (Pack pack in allPacks.PackArray)
        {
            for (int j = 0; j < pack.Configs.Length; j++)
            {
                pack.Configs[j].AverageComplitionTime = pack.Configs[j].Uid != null && uidsWithTime.ContainsKey(pack.Configs[j].Uid) ? uidsWithTime[pack.Configs[j].Uid] : 1000; 
            }
        }
        gameLevelConfigs = gameLevelConfigs.OrderBy(level => level.AverageComplitionTime).ToArray();
    }
    public void RemoveIfInPacks()
    {
        Packs allPacks = Packs.Instance;

        List<GameLevelConfig> configsTomodify = gameLevelConfigs.ToList();
        configsTomodify = configsTomodify.GroupBy(x => x.Uid).Select(x => x.First()).ToList();

        foreach (GameLevelConfig level in gameLevelConfigs)
        {
            foreach (Pack pack in allPacks.PackArray)
            {
                if (pack.Configs.Any(l => l.Uid == level.Uid))
                {
                    configsTomodify.Remove(level);
                }
            }
        }
        gameLevelConfigs = configsTomodify.ToArray();
    }

    private void OnEnable()
    {
        SortByComplitionTime();
        RemoveIfInPacks();
    }
}
