using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using Firebase.RemoteConfig;
using Host;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh start of the game in its own data folder: the host's scenes on the engine stand-in,
    /// frames run at once, the player's touches through the host's Player.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly Player Player = new Player(Engine.Frame);
        public readonly string Folder;
        private readonly bool ownFolder;

        /// <summary>A start in a new data folder, or in the given one as a restart.</summary>
        public Session(bool tutorialPassed = true, Action prefs = null, string folder = null)
        {
            ownFolder = folder == null;
            Folder = folder ?? NewFolder();
            Engine.Echo = false;
            Engine.Reset();
            foreach (FieldInfo field in typeof(LevelLoader).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                         .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                         .Where(f => !f.IsInitOnly && !f.IsLiteral && !f.FieldType.IsValueType && f.FieldType != typeof(string)))
                field.SetValue(null, null);
            FirebaseRemoteConfig.Reset();
            Appodeal.Reset();
            Application.DataPath = Folder;
            Scenes.Register();
            if (tutorialPassed) PlayerPrefs.SetInt(LevelLoader.PrefsKeyIsTutorialPassed, 1);
            prefs?.Invoke();
            Engine.LoadScene(SceneNamesProvider.Preloader);
            Until(() => Engine.ActiveSceneName != SceneNamesProvider.Preloader);
            Player.Wait(1);
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
        public void Until(Func<bool> condition, float seconds = 30)
        {
            for (float passed = 0; !condition(); passed += Player.FrameTime)
            {
                Assert.True(passed < seconds, "timed out; log:\n" + string.Join("\n", Engine.Records.TakeLast(30)));
                Engine.Frame(Player.FrameTime);
            }
        }

        /// <summary>Loads a level through the game's loader and waits for its field.</summary>
        public GameScreen.FieldScript Level(int pack, int level)
        {
            GameScreen.FieldScript previous = GameScreen.FieldScript.Instance;
            LevelLoader.Instance.LoadLevel(pack, level);
            Until(() => GameScreen.FieldScript.Instance != null && GameScreen.FieldScript.Instance != previous);
            Player.Wait(0.5f);
            return GameScreen.FieldScript.Instance;
        }

        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        public bool Logged(string text) => Engine.Records.Any(r => r.Contains(text));

        public int Count(string text) => Engine.Records.Count(r => r.Contains(text));

        public void Dispose()
        {
            Assert.True(!Engine.Records.Any(r => r.StartsWith("exception")), string.Join("\n", Engine.Records.Where(r => r.StartsWith("exception"))));
            Engine.Reset();
            if (ownFolder) Directory.Delete(Folder, true);
        }
    }
}
