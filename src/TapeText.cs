/*
 * Fills the localisation parameter NUMBER with the current level number plus one, so level 0
 * displays as 1.
 */
using UnityEngine;
using I2.Loc;
using Utilities;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TapeText : MonoBehaviour
{


    void Start()
    {
        GetComponent<LocalizationParamsManager>().SetParameterValue("NUMBER", (MonoSingleton<LevelLoader>.Instance.CurrentLevelNumber + 1).ToString(), true);
    }
}
