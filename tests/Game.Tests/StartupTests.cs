/*
 * Runs the game from its start to the menu, then checks the loaded data packages, the menu's
 * buttons and the saved settings.
 */
using System.Linq;
using SeldaDex.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        /// <summary>The start: start-up screen, loading scene with the three packages read, then the menu.</summary>
        [Fact]
        public void StartReachesMenuWithDataLoaded()
        {
            Play.ToMenu();

            Assert.Equal("MenuScene", EngineHost.ActiveSceneName);
            PersistDataService persist = GameSystem.Instance.persistData;
            // All three package flags must be set before any of their contents are read.
            Assert.True(persist.isMonsterTemplateLoaded && persist.isStageEventIntroLoaded && persist.isStageMapDataLoaded);
            // Exactly 27 monster templates must be read.
            Assert.Equal(27, persist.monsterTemplates.Count);
            Assert.Equal("API:ChangeLeftWeapon(1)", persist.GetEventScript("GuideWeapon"));
            Assert.Equal("Guide", persist.GetStageMapData(persist.GetGuideStage()).stageType);
            string[] buttons = EngineHost.ActiveObjects().Where(o => o.GetComponent<Button>() != null).Select(o => o.name).ToArray();
            // Assert.Equal on arrays compares order, so the buttons must appear in exactly this
            // order among the active objects.
            Assert.Equal(new[] { "StartGameButton", "StartRandomButton", "StartGuideButton", "SetupGameButton", "QuitGameButton" }, buttons);

            // The settings are in PlayerPrefs from the first start on.
            var saved = GameSystem.GetPlayerPrefs<GameSystem.GameConfiguration>("GameConfiguration");
            Assert.NotNull(saved);
        }
    }
}
