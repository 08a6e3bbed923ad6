/*
 * Drives the main menu through Play and EngineHost: both start buttons lead through loading to
 * TheaterScene with a matching StageLoadType extra, the quit button ends in a quit request, option
 * changes apply to GameSystem.Instance.gameConfigs at once but reach player prefs only on confirm,
 * and window callbacks are dispatched by window identifier. Saved reads the configuration as
 * stored in player prefs, for comparison with the live one.
 */
using System.Collections.Generic;
using SeldaDex.Services;
using SeldaDex.Services.Events;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        static GameSystem.GameConfiguration Saved() => GameSystem.GetPlayerPrefs<GameSystem.GameConfiguration>("GameConfiguration");

        [Theory]
        [InlineData("StartGameButton", "TheaterScene", "Normal")]
        [InlineData("StartRandomButton", "TheaterScene", "Random")]
        public void StartButtonsGoThroughLoadingToTheTheater(string button, string scene, string loadType)
        {
            Play.ToMenu();
            Play.Do("click " + button);
            Assert.True(Play.RunUntil(() => EngineHost.ActiveSceneName == scene, 10));
            // The start button's choice is recorded as the StageLoadType scene-load extra and
            // mirrored in isRandomGame.
            Assert.Equal(loadType, GameSystem.Instance.GetSceneLoadExtra("StageLoadType"));
            Assert.Equal(loadType == "Random", GameSystem.Instance.isRandomGame);
        }

        [Fact]
        public void QuitButtonFadesOutAndQuits()
        {
            Play.ToMenu();
            Play.Do("click QuitGameButton");
            Assert.True(Play.RunUntil(() => EngineHost.QuitRequested, 3));
        }

        [Fact]
        public void OptionsApplyAtOnceButAreSavedOnlyOnConfirm()
        {
            Play.ToMenu();
            int before = Saved().musicVolume;
            Play.Do("click SetupGameButton");
            Play.Do("click MusicLevel1");
            Play.Do("click TransparentLevel2");
            // The live configuration already shows level 1 while the saved value is still the one
            // read before the window opened.
            Assert.Equal(1, GameSystem.Instance.gameConfigs.musicVolume);
            Assert.Equal(before, Saved().musicVolume);

            Play.Do("click GameOptionWindow/WindowContent/ConfirmButton");
            Assert.Equal(1, Saved().musicVolume);
            Assert.Equal(2, Saved().uiTrasparent);
            // Confirming both saves and closes the window, so Find no longer locates it.
            Assert.False(GameObject.Find("GameOptionWindow"));

            // Reopened (after the menu's button cooldown), the window shows the saved levels.
            Play.Wait(3);
            Play.Do("click SetupGameButton");
            Assert.True(GameObject.Find("TransparentLevel2").GetComponent<UnityEngine.UI.Toggle>().isOn);
            // Music level 4 is chosen and confirmed, so the saved configuration ends with that
            // level.
            Play.Do("click MusicLevel4");
            Play.Do("click GameOptionWindow/WindowContent/ConfirmButton");
        }

        [Fact]
        public void OptionsForceASavedKeyboardSettingToTheVirtualStick()
        {
            GameSystem.Instance.ChangeInputType(GlobalConfigs.GAME_INPUT_TYPE_KEYBOARD);
            GameSystem.Instance.UpdateGameConfiguration();
            Play.ToMenu();
            Play.Do("click SetupGameButton");
            // Opening the options window alone turns the saved keyboard type into 2 and saves it
            // at once, before any confirm.
            Assert.Equal(2, GameSystem.Instance.gameConfigs.inputType);
            Assert.Equal(2, Saved().inputType);
            Play.Do("click GameOptionWindow/WindowContent/ConfirmButton");
        }

        [Fact]
        public void WindowCallbacksAreRoutedByWindowIdentifier()
        {
            Play.ToMenu();
            var processor = new WindowCallbackProcessor();
            var results = new List<string>();
            processor.RegisterWindowCallback("ConfirmWindow", e => results.Add("confirm:" + e.GetExtra<bool>("ConfirmResult")));
            processor.RegisterWindowCallback("NoticeWindow", e => results.Add("notice"));
            // The processor receives events sent to the requester name TestRequester, the same
            // name passed to RequestConfirmWindow.
            GameSystem.Instance.eventService.RegisterReceiver("TestRequester", processor.ProcessEvent);

            WindowUtils.RequestConfirmWindow("TestRequester", "确定？", null);
            Play.Wait(0.1f);
            Assert.Equal("确定？", GameObject.Find("ConfirmWindow").GetComponentInChildren<UnityEngine.UI.Text>().text);
            Play.Do("click ConfirmWindow/WindowContent/ButtonArea/ConfirmButton");
            // A CallbackWindow message built by hand, without window extras, adds no result, and
            // the NoticeWindow callback never runs.
            processor.ProcessEvent(new EventMessage(EventType.Common, "CallbackWindow"));

            Assert.Equal(new[] { "confirm:True" }, results);
        }
    }
}
