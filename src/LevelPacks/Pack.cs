/*
 * Serializable level pack: its uid, its number, its availability and completion flags, its unlock
 * time and the level configs it holds.
 */
using System;
using JsonClasses;
using UnityEngine;

namespace LevelPacks
{
    [Serializable]
    public class Pack
    {
        public string Uid;
        public int Number;
        public bool IsAvalable;
        public bool IsCompleted;
        public TimeContainer TimeToBecameAvalable;
        public GameLevelConfig[] Configs;

        /// <summary>
        /// Mean of the configs' average completion times; e.g. 30, 60 and 90 give 60. An empty
        /// Configs array gives 0/0, which is NaN.
        /// </summary>
        public float AverageCompletionTime 
        {
            get 
            {
                float time = 0;

                foreach (GameLevelConfig gLevel in Configs)
                {
                    time += gLevel.AverageComplitionTime;
                }
                return time / Configs.Length;
            }
            
        }
    } 
}
