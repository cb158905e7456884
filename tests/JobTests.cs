using System.IO;
using System.Linq;
using GameScreen;
using LevelPacks;
using MultisceneManagers.IAP;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One short test a job, through the game's own code as the host joins it.</summary>
    public class JobTests
    {
        private static JsonClasses.GameLevelConfig Config(int pack, int level) => Packs.Instance.PackArray[pack].Configs[level];

        /// <summary>Builds the level's solution town by town, a drag over each town's cells.</summary>
        private static void Solve(Session game, JsonClasses.GameLevelConfig config, int towns = int.MaxValue)
        {
            foreach (JsonClasses.Town town in config.Towns.Take(towns))
                game.Player.Drag(town.Cells.Select(c => (c.X, c.Y)).ToArray());
        }

        [Fact]
        public void FirstLaunchSeedsHintsAndOpensTheTutorialLaterLaunchesTheMenu()
        {
            using (new Session(tutorialPassed: false))
            {
                Assert.Equal(SceneNamesProvider.Tutorial, Engine.ActiveSceneName);
                Assert.Equal(5, PlayerPrefs.GetInt("TipCount"));
                Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
            }
            using (new Session(tutorialPassed: true))
            {
                Assert.Equal(SceneNamesProvider.Menu, Engine.ActiveSceneName);
            }
        }

        [Fact]
        public void TutorialRunsEveryStepThenStartsThePackTimerAndTheFirstLevel()
        {
            using var game = new Session(tutorialPassed: false);
            Cell[,] field = FieldScript.Instance.Field;
            void TapWhenOnlyItIsOpen(int x, int y)
            {
                game.Until(() => field[x, y].IsClickable && field.Cast<Cell>().Count(c => c.IsClickable) == 1);
                game.Player.Tap(x, y);
            }
            void SwipeWhenOpen(int x1, int y1, int x2, int y2)
            {
                game.Until(() => field[x1, y1].IsClickable && field.Cast<Cell>().Count(c => c.IsClickable) == 2);
                game.Player.Drag((x1, y1), (x2, y2));
            }

            TapWhenOnlyItIsOpen(0, 3);
            TapWhenOnlyItIsOpen(1, 3);
            SwipeWhenOpen(0, 1, 0, 0);
            SwipeWhenOpen(2, 0, 3, 0);
            TapWhenOnlyItIsOpen(2, 2);
            TapWhenOnlyItIsOpen(2, 3);
            game.Until(() => game.Logged("v3_step_14_AboutContating"));
            TapWhenOnlyItIsOpen(2, 3);
            TapWhenOnlyItIsOpen(3, 2);
            Assert.All(FieldScript.Instance.Towns, town => Assert.Equal(2, town.Cells.Count));
            Assert.True(FieldScript.Instance.IsAllRiversRight && FieldScript.Instance.IsAllTownsRight);

            game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Game && FieldScript.Instance != null);
            Assert.True(game.Logged("v3_step_10_Congratulations"));
            Assert.True(LevelLoader.IsTutorialPassed);
            Assert.True(PlayerPrefs.HasKey("TimerEnd0"));
            Assert.Equal(Config(0, 0).Uid, LevelLoader.Instance.CurrentLevel.Uid);
        }

        [Fact]
        public void DraggingTownsMovesTheRiverCountersAndSolvesTheLevel()
        {
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            JsonClasses.GameLevelConfig config = Config(0, 0);
            var texts = field.TownsOnRiversTexts.Values.ToList();
            int remaining = texts.Sum(t => int.Parse(t.GetComponentInChildren<TMPro.TextMeshPro>(true).text));

            Solve(game, config, 1);
            Assert.Single(field.Towns);
            Assert.Equal(Town.ComplitionState.Complete, field.Towns[0].State);
            Assert.Equal(remaining - 1, texts.Sum(t => t.MaxTownCount - t.CurrentTownCount));
            Assert.False(LevelLoader.Instance.IsLevelCompleted(config.Uid));

            Solve(game, new JsonClasses.GameLevelConfig { Towns = config.Towns.Skip(1).ToList() });
            Assert.True(field.IsAllRiversRight && field.IsAllTownsRight);
            Assert.True(game.Logged("solved_level_1_1"));
            Assert.True(LevelLoader.Instance.IsLevelCompleted(config.Uid));
            game.Until(() => field.UILevelCompletePanel.activeSelf, 10);
        }

        [Fact]
        public void ClearButtonRemovesThePlayersTowns()
        {
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            Solve(game, Config(0, 0), 2);
            Assert.Equal(2, field.Towns.Count);

            Assert.True(game.Player.Click("ClearButton"));
            Assert.Empty(field.Towns);
            Assert.DoesNotContain(field.Field.Cast<Cell>(), c => c.IsClicked);
        }

        [Fact]
        public void HintPlacesARightTownAndSpendsAHintAndWithoutHintsOpensTheShop()
        {
            using var game = new Session(prefs: () => PlayerPrefs.SetInt("TipCount", 1));
            FieldScript field = game.Level(0, 0);

            game.Player.Click("HintButton");
            Assert.Equal(0, TipManager.Instance.CurrentTipCount);
            Town hinted = Assert.Single(field.Towns);
            Assert.Equal(Town.ComplitionState.Tip, hinted.State);
            Assert.Contains(Config(0, 0).Towns, t => t.Cells.All(c => hinted.Cells.Any(h => h.X == c.X && h.Y == c.Y)));

            game.Player.Click("HintButton");
            Assert.Single(field.Towns);
            Assert.True(IAPManager.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void MenuButtonAndEscapeGoBackToTheMenu()
        {
            using var game = new Session();
            game.Level(0, 0);
            game.Player.Click("MenuButton");
            game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Menu);
            Assert.True(game.Logged("unsolved_level_1_1"));

            game.Level(0, 0);
            game.Player.Key(KeyCode.Escape);
            game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Menu);
        }

        [Fact]
        public void CompletePanelSharesTheScreenshotShowsTheAdAndGoesToTheNextLevel()
        {
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            Solve(game, Config(0, 0));
            game.Until(() => field.UILevelCompletePanel.activeSelf, 10);
            game.Until(() => game.Logged("ads: interstitial shown"), 5);

            game.Player.Click("ShareButton");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ScreenshotVSSHARE.jpg")));
            Assert.True(game.Logged("android: android.content.Intent.putExtra"));

            game.Player.Click("NextLevelButton");
            game.Until(() => FieldScript.Instance != field && FieldScript.Instance != null);
            Assert.Equal(Config(0, 1).Uid, LevelLoader.Instance.CurrentLevel.Uid);
        }
    }
}
