using System.Linq;
using GameScreen;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One short test a job, through the game's own code as the host joins it.</summary>
    public class JobTests
    {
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
    }
}
