/*
 * Builds old components the way a scene would hold them, using the Host.Build helpers: Obj and
 * Child make objects, Button, Text and Art make UI parts, and Add attaches a component with named
 * fields set from name and value pairs. Each test then drives one component inside a running
 * Session and checks what it produces: texts, sprites, prefs and log lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameScreen;
using LevelPacks;
using Menu;
using StandIn;
using TMPro;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host;
using static Host.Build;

namespace Tests
{
    /// <summary>The older components that still compile, built as a scene would hold them.</summary>
    public class OlderComponentTests
    {
        [Fact]
        public void TipControllerFollowsTheHintCountAndPointsAtTheFirstConfiguredTown()
        {
            using var game = new Session();
            game.Level(0, 0);
            Button button = Button("OldHint", null);
            TextMeshProUGUI label = Text("OldHintCount", null);
            Sprite on = Art("On"), off = Art("Off");
            TipController tips = Add<TipController>(Obj("Tips"), ("button", button), ("enabledButton", on), ("disabledButton", off), ("text", label));
            game.Player.Frames(1);
            // The label and sprite follow the hint count: the 5 seeded hints show "5" and the on
            // sprite, five uses and a refresh show "0" and the off sprite.
            Assert.Equal("5", label.text);
            Assert.Same(on, button.GetComponent<Image>().sprite);

            for (int i = 0; i < 5; i++) TipManager.Instance.UseHint();
            TipManager.Instance.UpdateCurrentTipCount();
            Assert.Equal("0", label.text);
            Assert.Same(off, button.GetComponent<Image>().sprite);

            List<JsonClasses.Cell> first = LevelLoader.Instance.CurrentLevel.Towns[0].Cells;
            // With no town placed, GetNextTown returns the cells of the first configured town, the
            // same count and each matching a config cell.
            List<Cell> cells = tips.GetNextTown(LevelLoader.Instance.CurrentLevel.Towns.Select(t => t.Cells).ToList());
            Assert.Equal(first.Count, cells.Count);
            Assert.All(cells, c => Assert.Contains(first, f => c.IsEqual(f)));
        }

        [Fact]
        public void PageSelectionStaysWithinItsPages()
        {
            using var game = new Session();
            Button next = Button("Next", null), previous = Button("Previous", null);
            PageSelectionController pages = Add<PageSelectionController>(Obj("Pages"),
                ("text", Child<TextMeshPro>("PageText", null)), ("nextPageButton", next), ("previousPageButton", previous));
            // Two pages starting on page 1: the second NextPage finds no page left, so the event
            // fires once and the next button turns off.
            pages.MaxPageCount = 2;
            pages.CurrentPage = 1;
            int changes = 0;
            pages.PageChanged += (sender, args) => changes++;

            pages.NextPage();
            pages.NextPage();
            Assert.Equal(2, pages.CurrentPage);
            Assert.Equal(1, changes);
            Assert.False(next.interactable);
            Assert.Equal("2/2", Player.FindObject("PageText").GetComponent<TextMeshPro>().text);
            // Back on page 1 the previous button turns off; lowering MaxPageCount to 1 keeps next
            // off.
            pages.PreviousPage();
            Assert.Equal(1, pages.CurrentPage);
            Assert.False(previous.interactable);
            pages.MaxPageCount = 1;
            Assert.False(next.interactable);
        }

        [Fact]
        public void TakeScreenshotShowsTheShotOnThePhoto()
        {
            using var game = new Session();
            game.Level(0, 0);
            Screenshot shots = Object.FindObjectOfType<Screenshot>();
            // The overlay starts inactive and shows while the shot is taken; two frames later the
            // result is on the photo and the overlay is hidden again.
            GameObject overlay = Obj("Overlay", null, false);
            TakeScreenshot take = Add<TakeScreenshot>(Obj("Take"), ("screenshotManager", shots), ("overlayForScreenshot", overlay),
                ("image", Player.FindObject("Photo").GetComponent<Image>()));
            take.ScreenShot();
            Assert.True(overlay.activeSelf);
            game.Player.Frames(2);
            Assert.NotNull(take.Result);
            Assert.Same(take.Result, Player.FindObject("Photo").GetComponent<Image>().sprite.texture);
            Assert.False(overlay.activeSelf);
        }

        [Fact]
        public void RatePanelOpensTheStorePageAndRemembersTheRating()
        {
            using var game = new Session();
            // The panel starts inactive, with a child image and an alpha animation given no extra
            // components.
            GameObject panel = Obj("RatePanel", null, false);
            Child<Image>("RateImage", panel.transform);
            Add<AlphaAnimationObsolete>(panel, ("nonChildAdditionalComponents", new Component[0]));
            RateGamePanelController rate = Add<RateGamePanelController>(panel);
            bool continued = false;
            rate.ShowRateGamePanel(() => continued = true);
            Assert.True(panel.activeSelf);
            Assert.True(game.Logged("play ShowRateWindow"));

            // Pressing rate runs the continue callback, opens the Google Play page, saves
            // AppWasRated as 1 and hides the panel within a limit of 1.
            rate.OnPressedRateButton();
            Assert.True(continued);
            Assert.True(game.Logged("url: https://play.google.com/store/apps/details"));
            Assert.Equal(1, PlayerPrefs.GetInt("AppWasRated"));
            game.Until(() => !panel.activeSelf, 1);
        }

        [Fact]
        public void LocalizedTextAndInviteHandlers()
        {
            using var game = new Session();
            Add<LocalizationManager>(Obj("OldLocalization"));
            TextMeshProUGUI text = Text("OldText", null);
            // One frame after start the key resolves to English through the older
            // LocalizationManager; the handler hides its child button and logs an invite when
            // pressed.
            Add<LocalizedText>(text.gameObject, ("key", "NewLevelsAvailable.HeaderText"));
            GameObject vk = Obj("Vk");
            Obj("Button", vk.transform);
            VkApiHandler handler = Add<VkApiHandler>(vk);
            game.Player.Frames(1);
            Assert.Equal("New levels", text.text);
            Assert.False(vk.transform.Find("Button").gameObject.activeSelf);
            handler.OnVkButton();
            Assert.True(game.Logged("external: Invite"));
        }

        [Fact]
        public void LevelsContainerSortsByTheStatsAndDropsPackLevels()
        {
            using var game = new Session();
            JsonClasses.GameLevelConfig[] pack = Packs.Instance.PackArray[0].Configs;
            var extra = new JsonClasses.GameLevelConfig { Uid = "extra" };
            // Stats with fractions of a second and a closing line break.
            string root = Resources.Root;
            Resources.Root = Session.NewFolder();
            Directory.CreateDirectory(Resources.Root);
            File.WriteAllText(Path.Combine(Resources.Root, "River Levels.csv"), $"Uid,Avg\n{pack[3].Uid},40\n{pack[0].Uid},35.5\n");
            LevelsContainer levels;
            // Resources.Root is restored in finally, so a throw while sorting still leaves later
            // code reading the usual folder.
            try
            {
                levels = ScriptableObject.CreateInstance<LevelsContainer>();
                levels.GameLevelConfigs = new[] { extra, pack[3], pack[0] };
                levels.SortByComplitionTime();
            }
            finally
            {
                Directory.Delete(Resources.Root, true);
                Resources.Root = root;
            }
            // Sorted by average time, 35.5 before 40; extra, with no stats row, gets 1000 and goes
            // last, and pack[0] is the very config held by Packs, so its new time shows there too.
            Assert.Equal(new[] { pack[0].Uid, pack[3].Uid, "extra" }, levels.GameLevelConfigs.Select(l => l.Uid));
            Assert.Equal(1000, levels.GameLevelConfigs[2].AverageComplitionTime);
            Assert.Equal(35.5f, Packs.Instance.PackArray[0].Configs[0].AverageComplitionTime);

            // RemoveIfInPacks drops both pack levels and keeps extra.
            levels.RemoveIfInPacks();
            Assert.Equal("extra", Assert.Single(levels.GameLevelConfigs).Uid);
        }

        [Fact]
        public void UnusedTutorialStatesGuideClearingSequencesAndFixes()
        {
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            Cell[,] cells = field.Field;
            game.Player.Tap(0, 3);
            // After one tap puts a town on (0, 3), ClearAllState holds until a second tap on that
            // cell clears it.
            var clear = new ClearAllState("clear");
            clear.StartState();
            Assert.False(clear.Transition());
            game.Player.Tap(0, 3);
            Assert.True(clear.Transition());

            // SequencingState locks cells outside its right and wrong lists, so (2, 2) is not
            // clickable, and a tap on its right cell passes.
            var sequence = new SequencingState("sequence") { RightCells = new List<Cell> { cells[0, 3] }, WrongCells = new List<Cell> { cells[1, 3] } };
            sequence.StartState();
            Assert.False(cells[2, 2].IsClickable);
            game.Player.Tap(0, 3);
            Assert.True(sequence.Transition());

            // TryFixState passes once (1, 2) and then (1, 3) are tapped, leaving (1, 2) unclicked.
            var fix = new TryFixState("fix", new List<Cell> { cells[1, 3] }, new List<Cell> { cells[1, 2] }, true);
            fix.StartState();
            game.Player.Tap(1, 2);
            game.Player.Tap(1, 3);
            Assert.True(fix.Transition());
            Assert.False(cells[1, 2].IsClicked);

            // PlayingFreelyState passes only after the remaining configured towns, all but the
            // first, are dragged.
            var free = new PlayingFreelyState("free");
            free.StartState();
            Assert.False(free.Transition());
            foreach (JsonClasses.Town town in LevelLoader.Instance.CurrentLevel.Towns.Skip(1))
                game.Player.Drag(town.Cells.Select(c => (c.X, c.Y)).ToArray());
            Assert.True(free.Transition());
        }
    }
}
