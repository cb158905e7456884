/*
 * Asset listing every level pack; Instance loads it from Resources by name on each access and is
 * null if the asset is absent.
 */
using JsonClasses;
using UnityEngine;

namespace LevelPacks
{
    [CreateAssetMenu(menuName = "Packs")]
    public class Packs : ScriptableObject
    {
        private static readonly string LevelPacksResourceName = "Level Packs";

        public Pack[] PackArray;

        public static Packs Instance => Resources.Load<Packs>(LevelPacksResourceName);
    }
}
