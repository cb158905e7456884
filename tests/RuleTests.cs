/*
 * Exercises the game's rules, level loader, hint counter, timer, time formatting and ads through
 * Session, which starts the game fresh in its own data folder, runs frames on demand and lets a
 * Player tap, drag, click, wait and step frames. Each test builds its own Session and disposes it
 * at the end, so static game state and PlayerPrefs start clean; tests cannot run in parallel
 * because they share that state. Results are checked on the game's objects and on the engine's
 * log, through Logged and Count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ads;
using Firebase.RemoteConfig;
using GameScreen;
using LevelPacks;
using Menu;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The game's rules and error paths: towns, rivers, touches, the loader, hints, the timer and ads.</summary>
    public class RuleTests
    {
        // Pack 1 level 1 (4x4, town size 2): river A needs 2 towns over (3,0) (3,1) (3,2) (2,2) (1,2) (1,3) (0,3);
        // river B needs 1 over (0,2) (0,1) (0,0) (1,0); the other cells are free.

        [Fact]
        public void FinderGroupsTouchingCellsAndGivesTheirNeighbours()
        {
            using var game = new Session();
            Cell[,] field = game.Level(0, 0).Field;
            // (0,1) touches both (0,0) and (1,1), so these three form one group; (3,3) is apart
            // from them.
            foreach (var (x, y) in new[] { (0, 0), (0, 1), (1, 1), (3, 3) }) field[x, y].IsClicked = true;
            // A tipped cell counts as part of a town, so (3,2) joins (3,3) in a second group of
            // two.
            field[3, 2].IsTipped = true;

            List<List<Cell>> towns = Finder.GetConnectedTowns(field);
            Assert.Equal(2, towns.Count);
            Assert.Equal(3, towns.Single(t => t.Contains(field[0, 0])).Count);
            Assert.Equal(new[] { field[3, 2], field[3, 3] }, towns.Single(t => t.Contains(field[3, 3])).OrderBy(c => c.Y));
            // The neighbour flags mark touching town cells: (0,1) has (1,1) on its Right and (0,0)
            // on its Bottom, while (0,2) is empty and x = -1 is off the field.
            Cell.NeighboursStruct corner = field[0, 1].Neighbours;
            Assert.True(corner.Bottom && corner.Right && !corner.Top && !corner.Left);
            // (3,3) sees the tipped (3,2) below it; y = 4 is outside the 4x4 field.
            Assert.True(field[3, 3].Neighbours.Bottom && !field[3, 3].Neighbours.Top);
        }

        [Fact]
        public void TownStatesFollowSizeRiversAndHints()
        {
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            Town TownAt(int x, int y) => field.Field[x, y].BelongsToTown;

            // A lone cell is below the town size of 2, so the town is Incomplete.
            game.Player.Tap(1, 2);
            Assert.Equal(Town.ComplitionState.Incomplete, TownAt(1, 2).State);
            game.Player.Drag((3, 0), (3, 1));
            Assert.Equal(Town.ComplitionState.Complete, TownAt(3, 0).State);
            // The Incomplete town at (1,2) still keeps the whole field from being right.
            Assert.False(field.IsAllTownsRight);

            // ClearField(true) empties the field, so each block below starts from nothing.
            field.ClearField(true);
            game.Player.Drag((3, 3), (2, 3));
            // (3,3) and (2,3) are free cells on no river; the test expects this two-cell town to
            // be Overcomplete.
            Assert.Equal(Town.ComplitionState.Overcomplete, TownAt(3, 3).State);
            game.Player.Tap(3, 2);
            // Tapping river cell (3,2) grows the town to three cells, one over the size of 2.
            Assert.Equal(3, TownAt(3, 3).Cells.Count);
            Assert.Equal(Town.ComplitionState.Overcomplete, TownAt(3, 3).State);

            field.ClearField(true);
            // (0,3) is on river A and (0,2) on river B, so one town spans two rivers.
            game.Player.Drag((0, 3), (0, 2));
            Assert.True(TownAt(0, 3).TownDependsMoreThanOneRiver);
            Assert.False(field.IsAllTownsRight);
            // Such a town gets this outline colour.
            Assert.Equal(new Color(1, 0.3f, 0.3f), field.Field[0, 3].transform.Find("Outline/Outline Sprite").GetComponent<SpriteRenderer>().color);

            // The hint button turns some town into a Tip town.
            game.Player.Click("HintButton");
            Assert.Contains(field.Towns, t => t.State == Town.ComplitionState.Tip);
        }

        [Fact]
        public void RiverCountsOnlyRightTownsUntilTheRiverIsFull()
        {
            using var game = new Session();
            FieldScript field = game.Level(0, 0);
            // River A is the only river needing two towns.
            FieldScript.River riverA = field.TownsOnRiversTexts.Keys.Single(r => r.OverallNumberOfTowns == 2);

            game.Player.Drag((3, 0), (3, 1));
            game.Player.Drag((0, 0), (0, 1));
            game.Player.Tap(0, 3);
            game.Player.Tap(1, 2);
            // Of river A's three towns, only (3,0)-(3,1) has the right size; the lone cells at
            // (0,3) and (1,2) are not counted.
            Assert.Equal(1, riverA.CurrentNumberOfTowns);
            Assert.False(field.IsAllRiversRight);

            game.Player.Tap(2, 2);
            // (2,2) completes (1,2)-(2,2), giving river A its two right towns; from then on every
            // town on it counts, including the lone (0,3), so 3.
            Assert.Equal(3, riverA.CurrentNumberOfTowns);
            // The label shows towns needed minus towns counted: 2 - 3 = -1.
            Assert.Equal("-1", field.TownsOnRiversTexts[riverA].GetComponentInChildren<TMPro.TextMeshPro>(true).text);
            Assert.False(field.IsAllRiversRight);

            game.Player.Tap(0, 3);
            // Removing (0,3) leaves exactly the two right towns, so both checks pass.
            Assert.Equal(2, riverA.CurrentNumberOfTowns);
            Assert.True(field.IsAllRiversRight && field.IsAllTownsRight);
        }

        [Fact]
        public void TouchesCapFillTrimAndEraseButLeaveHints()
        {
            using var game = new Session(prefs: () => PlayerPrefs.SetInt("ShowTip", 1));
            FieldScript field = game.Level(0, 0);
            Cell[,] cells = field.Field;

            game.Player.Drag((1, 1), (2, 1), (2, 0));
            Assert.True(cells[1, 1].IsClicked && cells[2, 1].IsClicked);
            // The drag stops at the town size of 2, so the third cell stays empty.
            Assert.False(cells[2, 0].IsClicked);

            game.Player.Drag((2, 3), (3, 3), (2, 3));
            Assert.True(cells[2, 3].IsClicked);
            // Dragging back onto (2,3) trims (3,3) from the stroke.
            Assert.False(cells[3, 3].IsClicked);

            game.Player.Drag((1, 1), (2, 1));
            // A drag that starts on a clicked cell erases the touched cells.
            Assert.False(cells[1, 1].IsClicked || cells[2, 1].IsClicked);

            FieldScript big = game.Level(1, 2);
            // Finds the first row of three side-by-side cells that are neither stones nor clicked
            // in pack 1, level 2.
            var (x, y) = Enumerable.Range(0, big.FieldWidth - 2).SelectMany(i => Enumerable.Range(0, big.FieldHeight).Select(j => (i, j)))
                .First(p => Enumerable.Range(0, 3).All(k => !big.Field[p.i + k, p.j].IsStone && !big.Field[p.i + k, p.j].IsClicked));
            game.Player.Drag((x, y), (x + 2, y));
            // All three are expected to fill, so this level allows a town of at least three.
            Assert.True(Enumerable.Range(0, 3).All(k => big.Field[x + k, y].IsClicked));

            big.ClearField(true);
            game.Player.Click("HintButton");
            Cell hinted = big.Field.Cast<Cell>().First(c => c.IsTipped);
            game.Player.Tap(hinted.X, hinted.Y);
            // Tapping a hinted cell clicks it and keeps the hint mark.
            Assert.True(hinted.IsClicked && hinted.IsTipped);
        }

        [Fact]
        public void LoaderGoesToTheNextLevelTheNextAvailablePackOrTheMenu()
        {
            using var game = new Session();
            Pack[] packs = Packs.Instance.PackArray;
            // Waits 1.5 s of game time so the scene change can finish.
            void Next() { LevelLoader.Instance.LoadNextLevel(); game.Player.Wait(1.5f); }

            game.Level(0, 2);
            Next();
            // Level 2 of pack 0 leads to level 3 of the same pack.
            Assert.Equal((0, 3), (LevelLoader.Instance.CurrentPackNumber, LevelLoader.Instance.CurrentLevelNumber));
            Next();
            // After level 3 the loader moves to level 0 of pack 1.
            Assert.Equal((1, 0), (LevelLoader.Instance.CurrentPackNumber, LevelLoader.Instance.CurrentLevelNumber));
            game.Level(2, 3);
            Next();
            // Pack 3 is not yet available, so finishing pack 2 returns to the menu.
            Assert.Equal(SceneNamesProvider.Menu, Engine.ActiveSceneName);
            LevelLoader.Instance.SetPackAvailable(packs[3].Uid);
            LevelLoader.Instance.SetPackAvailable(packs[4].Uid);
            game.Level(4, 3);
            Next();
            // Finishing pack 4 also leads to the menu.
            Assert.Equal(SceneNamesProvider.Menu, Engine.ActiveSceneName);

            LevelLoader.Instance.LoadLevel(packs[2].Configs[1].Uid);
            Assert.Equal((2, 1), (LevelLoader.Instance.CurrentPackNumber, LevelLoader.Instance.CurrentLevelNumber));
            game.Player.Wait(1.5f);
            // An unknown uid throws exactly Exception, since Assert.Throws does not accept
            // subclasses.
            Assert.Throws<Exception>(() => LevelLoader.Instance.LoadLevel("no such level"));
        }

        [Fact]
        public void PassingEveryLevelOfAPackCompletesIt()
        {
            using var game = new Session();
            Pack first = Packs.Instance.PackArray[0];
            game.Level(0, 0);
            foreach (JsonClasses.GameLevelConfig level in first.Configs.Take(3)) LevelLoader.Instance.MarkLevelAsPassed(level.Uid);
            // Three passed levels are not enough; the fourth completes the pack.
            Assert.False(first.IsCompleted);
            Assert.Equal(3, LevelLoader.Instance.NumberOfPassedLevels);

            LevelLoader.Instance.MarkLevelAsPassed(first.Configs[3].Uid);
            Assert.True(first.IsCompleted);
            // Completion is stored in the "PackCompleted" prefs array and reported to analytics.
            Assert.Contains(first.Uid, PlayerPrefsX.GetStringArray("PackCompleted"));
            Assert.True(game.Logged("analytics: property packs_solved=1"));
        }

        [Fact]
        public void HintChangesWaitForTheirFlushExceptTheBonus()
        {
            using var game = new Session();
            TipManager tips = TipManager.Instance;
            tips.AddHints(3);
            // The count starts at 5, and added hints show only after the next frame.
            Assert.Equal(5, tips.CurrentTipCount);
            game.Player.Frames(1);
            Assert.Equal(8, tips.CurrentTipCount);
            // After the flush, 5 + 3 = 8 is also stored under "TipCount".
            Assert.Equal(8, PlayerPrefs.GetInt("TipCount"));

            tips.UseHint();
            game.Player.Frames(1);
            Assert.Equal(8, tips.CurrentTipCount);
            tips.BonusHint();
            // The test expects neither the hint use after its frame nor the bonus to move the
            // count off 8.
            Assert.Equal(8, tips.CurrentTipCount);

            tips.RemoveHints(4);
            game.Player.Frames(1);
            // 8 - 4 = 4 after the frame; the removal is logged as one pack bought for four hints.
            Assert.Equal(4, tips.CurrentTipCount);
            Assert.True(game.Logged("analytics: property packs_bought=1"));
            Assert.True(game.Logged("analytics: property hints_spent_on_packs=4"));
        }

        [Fact]
        public void TimerSurvivesARestartElapsesOnceAndEndsWhenSetToZero()
        {
            string folder = Session.NewFolder();
            // Both sessions share the folder, so the second is a restart that reads the first
            // one's saved data.
            using (new Session(folder: folder))
            {
                Utilities.Timer timer = MenuController.Instance.Selector.Timer;
                timer.StartTimer(5000);
            }
            using (var game = new Session(folder: folder))
            {
                Utilities.Timer timer = MenuController.Instance.Selector.Timer;
                Assert.True(timer.IsActivated);
                // The timer keeps running across the restart, so it has dropped below 5000 ms but
                // stays above 1000 ms.
                Assert.InRange(timer.CurrentTime, 1000UL, 5000UL);
                Assert.Equal(new TimeContainer(timer.CurrentTime).ToString(), Host.Player.FindObject("TimerText").GetComponent<TMPro.TMP_Text>().text);

                int elapsed = 0;
                timer.Elapsed += () => elapsed++;
                // Setting the time to zero ends the timer; three frames must raise Elapsed only
                // once.
                timer.CurrentTime = 0;
                game.Player.Frames(3);
                Assert.Equal(1, elapsed);
                // The timer's end makes pack 3 available.
                Assert.True(Packs.Instance.PackArray[3].IsAvalable);
            }
        }

        [Fact]
        public void TimeContainerRoundsUpAndPrintsHoursOnlyWhenThereAreSome()
        {
            var time = new TimeContainer(3723001);
            // 3723001 ms is 1 h 2 min 3.001 s; the seconds round up to 4.
            Assert.Equal((4, 2, 1), (time.Seconds, time.Minutes, time.Hours));
            Assert.Equal("01:02:04", time.ToString());
            // The rounded value gives 3600000 + 120000 + 4000 = 3724000 ms.
            Assert.Equal(3724000UL, time.ToMilliseconds());
            // With no hours, only minutes and seconds are printed.
            Assert.Equal("02:05", new TimeContainer(125000).ToString());
            Assert.Equal("12:00:00", new TimeContainer(12 * 3600000UL).ToString());
        }

        [Fact]
        public void WithoutTheServerNoAdIsShown()
        {
            string server = FirebaseRemoteConfig.ServerFile;
            // Points remote config at a file that does not exist so that the fetch fails.
            FirebaseRemoteConfig.ServerFile = Path.Combine(Path.GetTempPath(), "no-such-server.json");
            try
            {
                using var game = new Session();
                Assert.True(game.Logged("remote config: fetch failed"));
                game.Level(0, 0);
                LevelLoader.Instance.LoadMenu();
                game.Until(() => Engine.ActiveSceneName == SceneNamesProvider.Menu);
                game.Player.Wait(0.5f);
                Assert.False(game.Logged("ads: interstitial shown") || game.Logged("ads: rewarded video shown"));
                Assert.False(MultisceneManagers.Ads.AdsManager.Instance.IsAggressiveAd);
            }
            finally
            {
                // Restores the static server path so later tests fetch normally.
                FirebaseRemoteConfig.ServerFile = server;
            }
        }

        [Fact]
        public void PredictorAveragesTheLastSixPressesAndTimesTheLevelAd()
        {
            // Seeds five saved delays, one short of the six the predictor needs.
            using var game = new Session(prefs: () => PlayerPrefsX.SetFloatArray("lastPressDelays", new[] { 9f, 1, 1, 1, 1 }));
            PlayerPressPredictor predictor = PlayerPressPredictor.Instance;
            Assert.False(predictor.IsReady());
            predictor.OnPressedNextLevel(1000);
            // One more press makes six delays, enough for a prediction.
            Assert.True(predictor.IsReady());
            predictor.OnPressedNextLevel(1000);
            // The second press pushes out the 9, leaving six delays of 1 and an average of 1; the
            // 1000 arguments come out as 1 in the stored array.
            Assert.Equal(1f, predictor.GetPredictedDelay());
            Assert.Equal(6, PlayerPrefsX.GetFloatArray("lastPressDelays").Length);

            FieldScript field = game.Level(0, 0);
            // Solves the level by dragging each town's cells from the level config.
            foreach (JsonClasses.Town town in LevelLoader.Instance.CurrentLevel.Towns) game.Player.Drag(town.Cells.Select(c => (c.X, c.Y)).ToArray());
            game.Until(() => field.UILevelCompletePanel.activeSelf, 10);
            int before = game.Count("ads: interstitial shown");
            game.Player.Wait(0.8f);
            Assert.Equal(before, game.Count("ads: interstitial shown"));
            game.Player.Wait(0.4f);
            // The interstitial is not shown after 0.8 s but has been shown by 1.2 s, which matches
            // the predicted delay of one second.
            Assert.Equal(before + 1, game.Count("ads: interstitial shown"));
        }
    }
}
