/*
 * A ScriptableObject asset holding an editable array of level configs, created from the editor's
 * "Levels" menu entry.
 */
using JsonClasses;
using UnityEngine;

[CreateAssetMenu(menuName = "Levels")]
public class LevelContainer : ScriptableObject {
    [SerializeField] private GameLevelConfig[] gameLevelConfigs;

    public GameLevelConfig[] GameLevelConfigs {
        get => gameLevelConfigs;
        set => gameLevelConfigs = value;
    }
}
