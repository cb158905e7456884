using System.IO;
using System.Linq;
using GameScreen;
using Menu;
using Menu.LevelSelection.Grid;
using Menu.LevelSelection.WheelSelector;
using LevelPacks;
using MultisceneManagers.IAP;
using StandIn;
using UnityEngine;
using Xunit;
using Host;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>What the player does, a test for each, played through the host's scenes on the engine stand-in.</summary>
    public class JobTests
    {
        /// <summary>
        /// Pack and level are zero-based indexes, so Config(0, 0) is the level the game logs as
        /// level 1_1.
        /// </summary>
        private static JsonClasses.GameLevelConfig Config(int pack, int level) => Packs.Instance.PackArray[pack].Configs[level];

        /// <summary>Builds the level's solution town by town, a drag over each town's cells.</summary>
        private static void Solve(Session game, JsonClasses.GameLevelConfig config, int towns = int.MaxValue)
        {
            // towns caps how many configured towns are dragged, counted from the first; the
            // default int.MaxValue drags all of them.
            foreach (JsonClasses.Town town in config.Towns.Take(towns))
                game.Player.Drag(town.Cells.Select(c => (c.X, c.Y)).ToArray());
        }

        [Fact]
        public void FirstLaunchSeedsHintsAndOpensTheTutorialLaterLaunchesTheMenu()
        {
            // The first session starts with the tutorial unpassed and is disposed before the
            // second, which starts with it passed, opens.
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
            // Waits until the cell at x, y is the one and only clickable cell, so the tap comes
            // only after the tutorial has moved to the step that opens that cell.
            void TapWhenOnlyItIsOpen(int x, int y)
            {
                game.Until(() => field[x, y].IsClickable && field.Cast<Cell>().Count(c => c.IsClickable) == 1);
                game.Player.Tap(x, y);
            }
            // A swipe step waits until its start cell is clickable and two cells in all are open.
            void SwipeWhenOpen(int x1, int y1, int x2, int y2)
            {
                game.Until(() => field[x1, y1].IsClickable && field.Cast<Cell>().Count(c => c.IsClickable) == 2);
                game.Player.Drag((x1, y1), (x2, y2));
            }

            TMPro.TMP_Text message = Player.FindObject("MessageText").GetComponent<TMPro.TMP_Text>();
            Assert.Equal("Welcome!", message.text);
            // A tap during the welcome message places no town; the message then changes by itself.
            game.Player.Tap(3, 3);
            Assert.Empty(FieldScript.Instance.Towns);
            game.Until(() => message.text == I2.Loc.ScriptLocalization.Tutorial_LetsPopulate);
            // Two waits later the same message must still show, so this step waits for the player
            // rather than moving on.
            game.Player.Wait(2);
            Assert.Equal(I2.Loc.ScriptLocalization.Tutorial_LetsPopulate, message.text);

            TapWhenOnlyItIsOpen(0, 3);
            TapWhenOnlyItIsOpen(1, 3);
            SwipeWhenOpen(0, 1, 0, 0);
            SwipeWhenOpen(2, 0, 3, 0);
            TapWhenOnlyItIsOpen(2, 2);
            TapWhenOnlyItIsOpen(2, 3);
            // The next tap on (2, 3) waits for this step's log line, since the helper's condition
            // alone cannot tell two steps on the same cell apart.
            game.Until(() => game.Logged("v3_step_14_AboutContating"));
            TapWhenOnlyItIsOpen(2, 3);
            TapWhenOnlyItIsOpen(3, 2);
            Assert.All(FieldScript.Instance.Towns, town => Assert.Equal(2, town.Cells.Count));
            Assert.True(FieldScript.Instance.IsAllRiversRight && FieldScript.Instance.IsAllTownsRight);

            // Finishing the tutorial loads the Game scene with the first level of the first pack,
            // marks the tutorial passed and starts the pack timer, seen as the TimerEnd0 pref.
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
            // Each counter's text is the number of towns its river still lacks; their sum is the
            // starting shortfall, for example counters of 2 and 3 give 5.
            var texts = field.TownsOnRiversTexts.Values.ToList();
            int remaining = texts.Sum(t => int.Parse(t.GetComponentInChildren<TMPro.TextMeshPro>(true).text));

            // One dragged town, complete, lowers the total shortfall by exactly one, 5 becoming 4
            // in that example, and the level is not yet marked completed.
            Solve(game, config, 1);
            Assert.Single(field.Towns);
            Assert.Equal(Town.ComplitionState.Complete, field.Towns[0].State);
            Assert.Equal(remaining - 1, texts.Sum(t => t.MaxTownCount - t.CurrentTownCount));
            Assert.False(LevelLoader.Instance.IsLevelCompleted(config.Uid));

            // A config holding only the remaining towns lets Solve drag the rest without repeating
            // the first.
            Solve(game, new JsonClasses.GameLevelConfig { Towns = config.Towns.Skip(1).ToList() });
            Assert.True(field.IsAllRiversRight && field.IsAllTownsRight);
            Assert.True(game.Logged("solved_level_1_1"));
            Assert.True(LevelLoader.Instance.IsLevelCompleted(config.Uid));
            // The complete panel opens some time after the solve, so the test waits for it within
            // a limit of 10.
            game.Until(() => field.UILevelCompletePanel.activeSelf, 10);
        }

        [Fact]
        public void ClearButtonRemovesThePlayersTowns()
        {
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            // Two towns give ClearButton something to remove; afterwards no town remains and no
            // cell is left clicked.
            Solve(game, Config(0, 0), 2);
            Assert.Equal(2, field.Towns.Count);

            Assert.True(game.Player.Click("ClearButton"));
            Assert.Empty(field.Towns);
            Assert.DoesNotContain(field.Field.Cast<Cell>(), c => c.IsClicked);
        }

        [Fact]
        public void HintPlacesARightTownAndSpendsAHintAndWithoutHintsOpensTheShop()
        {
            // One hint in stock: the first press spends it, the second finds none.
            using var game = new Session(prefs: () => PlayerPrefs.SetInt("TipCount", 1));
            FieldScript field = game.Level(0, 0);

            game.Player.Click("HintButton");
            Assert.Equal(0, TipManager.Instance.CurrentTipCount);
            Town hinted = Assert.Single(field.Towns);
            Assert.Equal(Town.ComplitionState.Tip, hinted.State);
            // The hinted town must match a configured town: each cell of that town appears among
            // the hinted cells.
            Assert.Contains(Config(0, 0).Towns, t => t.Cells.All(c => hinted.Cells.Any(h => h.X == c.X && h.Y == c.Y)));

            // With zero hints the press places no town and shows the shop, the IAPManager object.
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
            // Leaving the unsolved first level of the first pack logs unsolved_level_1_1.
            Assert.True(game.Logged("unsolved_level_1_1"));

            // The same level again, this time left with the Escape key.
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
            // The interstitial ad follows the solve, within a limit of 5 after the panel opens.
            game.Until(() => game.Logged("ads: interstitial shown"), 5);

            game.Player.Click("ShareButton");
            // Sharing saves the screenshot file under persistentDataPath and logs an Android
            // Intent.putExtra call.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ScreenshotVSSHARE.jpg")));
            Assert.True(game.Logged("android: android.content.Intent.putExtra"));

            game.Player.Click("NextLevelButton");
            // Waits for a new field, not just a non-null one, so CurrentLevel is read only after
            // the next level has replaced the old field.
            game.Until(() => FieldScript.Instance != field && FieldScript.Instance != null);
            Assert.Equal(Config(0, 1).Uid, LevelLoader.Instance.CurrentLevel.Uid);
        }
    

        [Fact]
        public void WheelSelectsPacksBySpinAndTapAndTheGridOpensTheTappedLevel()
        {
            using var game = new Session();
            ObjectGrid grid = MenuController.Instance.LevelsGrid;
            // The Uids the level grid shows, in order; each check below compares them with a
            // pack's configs.
            string[] Levels() => grid.GridItems.Select(b => b.LevelId).ToArray();
            Assert.Equal(Packs.Instance.PackArray[LevelLoader.Instance.CurrentPackNumber].Configs.Select(c => c.Uid), Levels());

            // Segment 2 is pack index 1, whose levels the grid shows within a limit of 5.
            game.Player.Click("Segment 2");
            game.Until(() => Levels().SequenceEqual(Packs.Instance.PackArray[1].Configs.Select(c => c.Uid)), 5);

            // A spin of 400 must carry the wheel off pack index 1, and after two more waits the
            // wheel has settled on a single selected segment.
            game.Player.Spin(400);
            game.Until(() => !Levels().SequenceEqual(Packs.Instance.PackArray[1].Configs.Select(c => c.Uid)), 10);
            game.Player.Wait(2);
            Segment selected = Object.FindObjectsOfType<Segment>().Single(s => s.Selected);
            // Here the spin ends on pack number 1 and the grid shows its levels; the wheel angle
            // within one degree of zero means it snapped to that segment.
            Assert.Equal(1, selected.PackReference.Number);
            Assert.Equal(selected.PackReference.Configs.Select(c => c.Uid), Levels());
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(selected.transform.rotation.eulerAngles.z, 0)) < 1);

            // The click given 2 ends on the level at index 1 of the selected pack, as the last
            // assertion checks.
            game.Player.Click("LevelButton(Clone)", 2);
            game.Until(() => FieldScript.Instance != null);
            Assert.Equal(selected.PackReference.Configs[1].Uid, LevelLoader.Instance.CurrentLevel.Uid);
        }

        [Fact]
        public void CountdownUnlocksTheNextPackAndThePopupBuysTheOneAfterForHints()
        {
            // Twelve hints: enough for the 10-hint price of one pack, leaving 2, too few for a
            // second.
            using var game = new Session(prefs: () => PlayerPrefs.SetInt("TipCount", 12));
            RotationWheel wheel = MenuController.Instance.Selector;
            Assert.True(wheel.Timer.IsActivated);
            // Packs 1 to 3 are open, so the countdown runs for pack number 4.
            Assert.Equal(4, wheel.NextPackNumber);

            // Setting the timer's time to zero ends the countdown, which opens pack index 3, saves
            // 1 under its Pack plus Uid key and then shows a pointer.
            wheel.Timer.CurrentTime = 0;
            game.Until(() => Packs.Instance.PackArray[3].IsAvalable);
            Assert.Equal(1, PlayerPrefs.GetInt("Pack" + Packs.Instance.PackArray[3].Uid));
            game.Until(() => PointerMaker.CurrentActivePointer != null);

            // Tapping the newly opened segment clears the pointer and restarts the countdown, now
            // for pack number 5.
            game.Player.Click("Segment 4");
            game.Until(() => PointerMaker.CurrentActivePointer == null && wheel.Timer.IsActivated, 5);
            Assert.Equal(5, wheel.NextPackNumber);

            game.Player.Click("GetMorePacks");
            Assert.Equal("Open now for 10", Player.FindObject("PriceText").GetComponent<TMPro.TMP_Text>().text);
            // Buying now costs 10 hints, so 12 drop to 2 and pack index 4 opens.
            game.Player.Click("BuyPackButton");
            Assert.Equal(2, TipManager.Instance.CurrentTipCount);
            game.Until(() => Packs.Instance.PackArray[4].IsAvalable, 10);

            // Pack index 4 is closed again, both its pref and its flag, and the timer restarted
            // with 3600 * 1000, so the popup offers it once more.
            PlayerPrefs.DeleteKey("Pack" + Packs.Instance.PackArray[4].Uid);
            Packs.Instance.PackArray[4].IsAvalable = false;
            wheel.Timer.StartTimer(3600 * 1000);
            game.Player.Click("GetMorePacks");
            game.Player.Click("BuyPackButton");
            // With only 2 hints the buy button opens the shop and spends nothing.
            Assert.True(IAPManager.Instance.gameObject.activeSelf);
            Assert.Equal(2, TipManager.Instance.CurrentTipCount);
        }

        [Fact]
        public void ShopStaysUnpaidGivesHintsForAVideoAndCloses()
        {
            using var game = new Session();
            // PlusButton opens the shop from the menu.
            game.Player.Click("PlusButton");
            Assert.True(IAPManager.Instance.gameObject.activeSelf);

            game.Player.Click("SmallPackButton");
            Assert.True(game.Logged("store: declined small_tips_pack"));
            Assert.Equal(5, TipManager.Instance.CurrentTipCount);

            // The next purchase is paid: the medium pack adds 50, so 5 becomes 55.
            UnityEngine.Purchasing.UnityPurchasing.PayNextPurchaseForTest();
            game.Player.Click("MediumPackButton");
            Assert.Equal(55, TipManager.Instance.CurrentTipCount);

            // A watched video adds 2, so 55 becomes 57.
            game.Player.Click("WatchVideoButton");
            Assert.Equal(57, TipManager.Instance.CurrentTipCount);

            game.Player.Click("CloseShopButton");
            game.Until(() => !IAPManager.Instance.gameObject.activeSelf, 2);
        }

        [Fact]
        public void PurchaseTutorialLeadsFromTheGiftToANewPackAndTheGiftReturnsOnceItsWaitHasPassed()
        {
            // Marks every level of the packs open on start as passed before the first session
            // starts; unique keeps each Uid in the list once.
            void StartPacksSolved()
            {
                foreach (JsonClasses.GameLevelConfig level in Packs.Instance.PackArray.Take(LevelLoader.PackAmountAvailableOnStart).SelectMany(p => p.Configs))
                    PlayerPrefsX.AddToStringArray(LevelLoader.PrefsKeyPassedLevels, level.Uid, unique: true);
            }
            // Both sessions share one folder so the second starts from the first's saved state;
            // the folder is removed at the end.
            string folder = Session.NewFolder();
            using (var game = new Session(prefs: StartPacksSolved, folder: folder))
            {
                UnityEngine.UI.Button gift = Player.FindObject("GiftButton").GetComponent<UnityEngine.UI.Button>();
                Assert.True(gift.interactable);
                game.Player.Click("GiftButton");
                // Opening the gift adds 3 to the seeded 5 and turns the button off, so a second
                // click gives nothing.
                Assert.Equal(8, TipManager.Instance.CurrentTipCount);
                Assert.True(game.Logged("play GiftOpen"));
                Assert.False(gift.interactable);
                game.Player.Click("GiftButton");
                Assert.Equal(8, TipManager.Instance.CurrentTipCount);

                // The pack bought from the popup opens pack index 3 and sets the
                // ShowPurchaseTutorial pref.
                game.Player.Click("GetMorePacks");
                game.Player.Click("BuyPackButton");
                game.Until(() => Packs.Instance.PackArray[3].IsAvalable, 10);
                Assert.True(PlayerPrefs.HasKey("ShowPurchaseTutorial"));
                // After playing the new pack's first level and going back, the menu shows the gift
                // button again.
                game.Level(3, 0);
                LevelLoader.Instance.LoadMenu();
                game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Menu);
                game.Player.Wait(1);
                Assert.NotNull(Player.FindObject("GiftButton"));
            }
            // LastTimeGiftOpen set 31 minutes back, in ticks, makes the gift interactable again
            // when the menu opens.
            using (new Session(folder: folder, prefs: () => PlayerPrefs.SetString("LastTimeGiftOpen", System.DateTime.Now.AddMinutes(-31).Ticks.ToString())))
            {
                Assert.True(Player.FindObject("GiftButton").GetComponent<UnityEngine.UI.Button>().interactable);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FirstHintOverlayGivesABonusHintOnItsLevelOnce()
        {
            using var game = new Session();
            // Level index 1 of the first pack gives one bonus hint at start, 5 becoming 6, under
            // an accent mask that locks every cell.
            FieldScript field = game.Level(0, 1);
            Assert.Equal(6, TipManager.Instance.CurrentTipCount);
            Assert.True(Player.FindObject("AccentMask") != null);
            Assert.DoesNotContain(field.Field.Cast<Cell>(), c => c.IsClickable);

            // The accent button spends one hint, 6 back to 5, places a Tip town and unlocks the
            // whole field.
            game.Player.Click("AccentTipButton");
            Assert.Equal(5, TipManager.Instance.CurrentTipCount);
            Assert.Equal(Town.ComplitionState.Tip, Assert.Single(field.Towns).State);
            Assert.All(field.Field.Cast<Cell>(), c => Assert.True(c.IsClickable));

            // Opening the level again shows no mask and gives no bonus, so the count stays at 5.
            game.Level(0, 1);
            Assert.Null(Player.FindObject("AccentMask"));
            Assert.Equal(5, TipManager.Instance.CurrentTipCount);
        }

        [Fact]
        public void RulesOverlayBlocksTheFieldUntilClosed()
        {
            using var game = new Session();
            game.Level(0, 0);
            // The rules overlay turns off the field's touch controller, so a tap on (0, 3) places
            // no town.
            FieldTouchController touch = Object.FindObjectOfType<FieldTouchController>();
            game.Player.Click("RulesButton");
            Assert.NotNull(Player.FindObject("GameRules"));
            Assert.False(touch.IsActive);
            game.Player.Tap(0, 3);
            Assert.Empty(FieldScript.Instance.Towns);

            // Closing hides the overlay within a limit of 2 and turns touch back on.
            game.Player.Click("CloseRulesButton");
            game.Until(() => Player.FindObject("GameRules") == null, 2);
            Assert.True(touch.IsActive);
        }

        [Fact]
        public void MenuAdsFollowTheRemoteConfigPattern()
        {
            using var game = new Session();
            // The first menu entry at launch shows one interstitial.
            Assert.Equal(1, game.Count("ads: interstitial shown"));
            // Two trips from a level back to the menu add only one more interstitial, 1 becoming
            // 2.
            for (int entry = 0; entry < 2; entry++)
            {
                game.Level(0, 0);
                LevelLoader.Instance.LoadMenu();
                game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Menu && MenuController.Instance != null);
                game.Player.Wait(0.2f);
            }
            Assert.Equal(2, game.Count("ads: interstitial shown"));
        }

        [Fact]
        public void AnalyticsSendsLevelEventsPropertiesAndTheQuitEvent()
        {
            using var game = new Session();
            game.Level(0, 0);
            Solve(game, Config(0, 0));
            // The solve event carries pack and level numbers counted from 1, the town size and the
            // Uid; the levels_solved property counts the one solved level.
            Assert.True(game.Logged("analytics: solved_level_1_1 pack_number=1 level_number=1 town_size=2 uid=" + Config(0, 0).Uid));
            Assert.True(game.Logged("analytics: property levels_solved=1"));

            // The first pause logs first_app_quit with the scene and the solved count, the next
            // one not_first_app_quit.
            game.Player.Pause();
            Assert.True(game.Logged("analytics: first_app_quit scene_name=Game solved_level_count=1"));
            game.Player.Pause();
            Assert.True(game.Logged("analytics: not_first_app_quit"));
        }

        [Fact]
        public void EachSceneHasItsMusicAndTheFieldItsSounds()
        {
            using var game = new Session();
            Assert.True(game.Logged("sound: loop Menu Music"));
            game.Level(0, 0);
            Assert.True(game.Logged("sound: loop Game Music 1"));
            Assert.True(game.Logged("sound: play LevelStarted"));
            game.Player.Tap(0, 3);
            Assert.True(game.Logged("sound: play TownSet"));
            // After a wait of 60 in the level the game music moves to its second track.
            game.Player.Wait(60);
            Assert.True(game.Logged("sound: loop Game Music 2"));
        }

        [Fact]
        public void CloudsCoverTheSceneChange()
        {
            using var game = new Session();
            game.Level(0, 0);
            LevelLoader.Instance.LoadMenu();
            GameObject clouds = CloudController.Instance.gameObject;
            // Two frames after LoadMenu the clouds are up while the Game scene still shows; they
            // stay up through the scene change and hide within a limit of 1 after it.
            game.Player.Frames(2);
            Assert.True(clouds.activeSelf);
            Assert.Equal(SceneNamesProvider.Game, Engine.ActiveSceneName);
            game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Menu, 1);
            Assert.True(clouds.activeSelf);
            game.Until(() => !clouds.activeSelf, 1);
            Assert.Equal(20, Application.targetFrameRate);
        }

        [Fact]
        public void LanguageButtonsAndDropdownTranslateTermsWithParameters()
        {
            using var game = new Session();
            game.Player.Click("RussianButton");
            Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
            game.Player.Click("GetMorePacks");
            Assert.Equal("Открыть сейчас за 5", Player.FindObject("PriceText").GetComponent<TMPro.TMP_Text>().text);

            game.Level(0, 0);
            // Russian terms with parameters: the town size, and the level number out of the pack's
            // 4.
            Assert.Equal("Размер города: 2", Player.FindObject("TownSizeText").GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal("Уровень 1/4", Player.FindObject("LevelNumberText").GetComponent<TMPro.TMP_Text>().text);

            LevelLoader.Instance.LoadMenu();
            game.Until(() => Player.FindObject("LanguageDropdown") != null);
            UnityEngine.UI.Dropdown dropdown = Player.FindObject("LanguageDropdown").GetComponent<UnityEngine.UI.Dropdown>();
            // The dropdown shows Russian as index 1; setting index 0 switches back to English at
            // once.
            Assert.Equal(1, dropdown.value);
            dropdown.value = 0;
            Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
        }

        [Fact]
        public void DecorationSurroundsTheFieldAndMoves()
        {
            using (var tutorial = new Session(tutorialPassed: false))
            {
                // The river glow is switched on in the tutorial scene and its alpha must change
                // over a quarter of a wait.
                SpriteRenderer glow = Engine.SceneObjectsByName("RiverGlow").Single().GetComponent<SpriteRenderer>();
                glow.gameObject.SetActive(true);
                tutorial.Player.Wait(0.25f);
                float alpha = glow.color.a;
                tutorial.Player.Wait(0.25f);
                Assert.NotEqual(alpha, glow.color.a);
            }
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            // The scenery generator is found only by name, not by FindObjectOfType, and none of
            // its objects stands inside the field's rectangle around the origin.
            Assert.Null(Object.FindObjectOfType<ObjectGenerator>());
            ObjectGenerator generator = Engine.SceneObjectsByName("Scenery").Single().GetComponent<ObjectGenerator>();
            Assert.NotEmpty(generator.GetComponentsInChildren<CollisionObject>(true));
            Assert.All(generator.GetComponentsInChildren<CollisionObject>(true), o => Assert.False(
                Mathf.Abs(o.transform.position.x) < field.FieldWidth / 2f && Mathf.Abs(o.transform.position.y) < field.FieldHeight / 2f));
            Assert.Null(Player.FindObject("Background Camera"));
            Assert.NotNull(Player.FindObject("BackgroundImage").GetComponent<UnityEngine.UI.RawImage>().texture);
            // The counter pads scale with the camera: an orthographic size of 10 gives a pad scale
            // of 2.
            Assert.Equal(Camera.main.orthographicSize / 5, field.TownsOnRiversTexts.Values.First().Pad.transform.localScale.x, 3);
            Assert.Equal(1.5f, Engine.SceneObjectsByName("Cloud").Single().transform.localScale.x);

            Vector3 walker = Player.FindObject("Walker").transform.position;
            // A tap at (0, 3) puts houses on that cell; over a wait of 3 their windmill turns and
            // the walker moves.
            game.Player.Tap(0, 3);
            Transform windmill = field.Field[0, 3].transform.Find("Houses").GetComponentInChildren<Houses.Rotation>().transform;
            Quaternion turned = windmill.rotation;
            game.Player.Wait(3);
            Assert.NotEqual(walker, Player.FindObject("Walker").transform.position);
            Assert.NotEqual(turned.eulerAngles.z, windmill.rotation.eulerAngles.z);

            // A field away from the origin: the scenery lands on the screen around it, deeper the higher it stands.
            foreach (GameObject edge in GameObject.FindGameObjectsWithTag("FieldEdge")) edge.transform.position += new Vector3(20, 20);
            Camera.main.transform.position += new Vector3(20, 20);
            // A fresh generator with the same objects, added after the field edges and the camera
            // moved by 20, 20, spawns its scenery one frame later.
            ObjectGenerator moved = new GameObject("Moved Scenery").AddComponent<ObjectGenerator>();
            moved.CollectionOfObjectsForSpawn = generator.CollectionOfObjectsForSpawn;
            game.Player.Frames(1);
            Vector3 low = Camera.main.ViewportToWorldPoint(Vector3.zero), high = Camera.main.ViewportToWorldPoint(Vector3.one);
            // Ground pieces are left out and the rest sorted by height, so the first and last
            // plants are the lowest and the highest.
            CollisionObject[] plants = moved.GetComponentsInChildren<CollisionObject>(true).Where(o => !o.name.Contains("ground")).OrderBy(o => o.transform.position.y).ToArray();
            // Each plant's x lies within one unit of the camera's visible width.
            Assert.All(plants, o => Assert.InRange(o.transform.position.x, low.x - 1, high.x + 1));
            Assert.True(plants.First().transform.position.z < plants.Last().transform.position.z);
        }
    }
}
