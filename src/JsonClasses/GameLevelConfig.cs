/*
 * Serializable level data holding field size, town size, completion stats and the town, river and
 * stone lists; ToJson turns it into indented JSON with Unity's JsonUtility.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JsonClasses {
    [System.Serializable]
    public struct GameLevelConfig {
        public string Uid;
        public string DateCreated;
        public int FieldWidth;
        public int FieldHeight;
        public int TownSize;
        [HideInInspector]
        public int LevelNumber;
        public float AverageComplitionTime;
        public float Density;
        public bool IsCompleted;

        public List<Town> Towns;
        public List<River> Rivers;
        public List<Stone> Stones;

        public string ToJson() {
            return JsonUtility.ToJson(this, true);
        }
    }
}
