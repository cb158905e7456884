/*
 * Checks the shipped level data: for each of the five packs it opens every level through the
 * session, taps each cell of every configured solution town, and asserts that the field then holds
 * as many towns as the config with all river and town rules met. The tutorial level is then
 * checked the same way once its scene has been left for the Game scene.
 */
using System.Linq;
using GameScreen;
using LevelPacks;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        private static void Check(Session game, FieldScript field)
        {
            foreach (JsonClasses.Town town in LevelLoader.Instance.CurrentLevel.Towns)
                foreach (JsonClasses.Cell cell in town.Cells)
                    game.Player.Tap(cell.X, cell.Y);
            Assert.Equal(LevelLoader.Instance.CurrentLevel.Towns.Count, field.Towns.Count);
            // The level's Uid is the failure message, so a failing run names the level whose
            // solution does not solve it.
            Assert.True(field.IsAllRiversRight && field.IsAllTownsRight, LevelLoader.Instance.CurrentLevel.Uid);
        }

        [Fact]
        public void EveryLevelAndTheTutorialLevelIsSolvedByItsSolution()
        {
            using var game = new Session(prefs: () => PlayerPrefs.SetInt("ShowTip", 1));
            Pack[] packs = Packs.Instance.PackArray;
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, packs.Select(p => p.Number));
            Assert.Equal(new[] { 0, 0, 0, 1, 2 }, packs.Select(p => p.TimeToBecameAvalable.Hours));
            Assert.Equal("c63d491e-86cb-4bec-b935-a3c9126840cc", packs[0].Configs[1].Uid);
            for (int pack = 0; pack < packs.Length; pack++)
            {
                Assert.Equal(new[] { 1, 2, 3, 4 }, packs[pack].Configs.Select(c => c.LevelNumber));
                for (int level = 0; level < packs[pack].Configs.Length; level++) Check(game, game.Level(pack, level));
            }

            LevelLoader.Instance.SetTutorialPassed(false);
            LevelLoader.Instance.LoadTutorial();
            game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Tutorial);
            LevelLoader.Instance.SetTutorialPassed(true);
            SceneManager.LoadScene(SceneNamesProvider.Game);
            game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Game);
            // Half a wait of engine time passes before the taps, so the freshly loaded Game scene
            // has run its frames.
            game.Player.Wait(0.5f);
            Check(game, FieldScript.Instance);
        }
    }
}
