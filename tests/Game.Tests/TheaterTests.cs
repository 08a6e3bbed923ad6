/*
 * Plays the intro story in the theater scene. It checks the first line and music, clicking and
 * skipping through lines, choices at a decision, the exit back to the menu, and the init window
 * that sets weapons and elements and enters the stage. Expected lines come from the loaded
 * scenario nodes through Node, so the tests follow the story data rather than fixed text.
 * ClickThrough is the shared driver: it confirms line after line, and whenever the decision window
 * is fully open it clicks the choice at the given index.
 */
using System.Linq;
using SeldaDex.AudioManagement;
using SeldaDex.DialogueSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TheaterTests
    {
        /// <summary>
        /// Looks up a plot node of the "Intro" line by id; a missing key throws.
        /// </summary>
        static ScenarioNode Node(int id) => GameSystem.Instance.persistData.introStory.scenarioLines["Intro"].plotNodes[id];

        /// <summary>Clicks through the story, taking the given choice, until the condition holds.</summary>
        static bool ClickThrough(int choice, System.Func<bool> done)
        {
            // At most 60 steps, so a story that never meets the condition ends with false instead
            // of looping for ever.
            for (int i = 0; i < 60 && !done(); i++)
            {
                // A choice is clicked only once the window's x scale is above 0.99, when its
                // opening has finished; otherwise a confirm moves the dialogue on.
                if (GameObject.Find("DialogueDecisionItem(Clone)") != null && GameObject.Find("DecisionWindow").transform.localScale.x > 0.99f)
                {
                    // #choice picks the item by index among the clones sharing that name.
                    Play.Do($"click DialogueDecisionItem(Clone)#{choice}");
                    Play.Wait(0.5f);
                }
                else Play.Confirm();
            }
            // The condition is checked once more, so reaching it on the last step still counts.
            return done();
        }

        [Fact]
        public void TheaterOpensWithMusicAndTheIntroFirstLine()
        {
            Play.ToTheater();
            Play.Wait(3);
            Assert.Equal(Node(0).nodeDialogue, Play.TextOf("ContentText"));
            Assert.Contains(Object.FindObjectsOfType<AudioController>(), a => a.name == "GameBGM.TheaterMusic");
        }

        [Fact]
        public void ClickingGoesOnToTheNextSpeakerAndLine()
        {
            Play.ToTheater();
            // The first click finishes the typing, the second goes on.
            Play.Confirm();
            Play.Confirm();
            Play.Wait(3);
            Assert.Equal("玩家", Play.TextOf("SpeakerText"));
            Assert.Equal(Node(1).nodeDialogue, Play.TextOf("ContentText"));
        }

        [Fact]
        public void SkipShowsTheWholeLineAndGoesOnToTheNextSayNode()
        {
            Play.ToTheater();
            Play.Do("click SkipButton");
            Play.Wait(4);
            Assert.Equal(Node(1).nodeDialogue, Play.TextOf("ContentText"));
        }

        [Fact]
        public void ADecisionFollowsTheChosenConnection()
        {
            Play.ToTheater();
            // The expected line is the node reached through connection 1 of node 11, and choice 1
            // must lead there.
            ScenarioNode refuse = Node(Node(11).nodeConnection[1]);
            Assert.True(ClickThrough(1, () => GameObject.Find("ContentText").GetComponent<UnityEngine.UI.Text>().text == refuse.nodeDialogue));
        }

        [Fact]
        public void ASecondClickWhileTheChoicesCloseIsIgnored()
        {
            Play.ToTheater();
            Assert.True(ClickThrough(0, () => GameObject.Find("DialogueDecisionItem(Clone)") != null && GameObject.Find("DecisionWindow").transform.localScale.x > 0.99f));
            Play.Do("click DialogueDecisionItem(Clone)#0");
            // The second click comes straight after the first, while the window closes. The line
            // shown must be the one reached through connection 0.
            Play.Do("click DialogueDecisionItem(Clone)#1");
            Play.Wait(4);
            Assert.Equal(Node(Node(11).nodeConnection[0]).nodeDialogue, Play.TextOf("ContentText"));
        }

        [Fact]
        public void RefusingEndsInTheExitScriptBackToTheMenu()
        {
            Play.ToTheater();
            Assert.True(ClickThrough(1, () => EngineHost.ActiveSceneName == "MenuScene"));
        }

        [Fact]
        public void InitWindowConfirmStoresTheChoiceAndEntersTheStage()
        {
            // The window starts at the choices of the last run.
            GameSystem.Instance.dynamicData.ResetPlayerData();
            Play.ToTheater();
            Assert.True(ClickThrough(0, () => GameObject.Find("PlayerInitWindow") != null));
            Play.Wait(3);
            // Drag lengths match the picks: -100 gives left weapon 1, -300 right weapon 3, -200
            // left element 2 and -500 shield element 5. The right element is not dragged and stays
            // 0.
            Play.Do("drag PlayerLeftWeaponBox/Selector/Scroller -100 0");
            Play.Do("drag PlayerRightWeaponBox/Selector/Scroller -300 0");
            Play.Do("drag PlayerLeftElementBox/Selector/Scroller -200 0");
            Play.Do("drag PlayerShieldElementBox/Selector/Scroller -500 0");
            Play.Do("click PlayerInitWindow/WindowContent/ButtonArea/ConfirmButton");

            DynamicDataService data = GameSystem.Instance.dynamicData;
            Assert.Equal(1, data.GetPlayerLeftWeaponType());
            Assert.Equal(3, data.GetPlayerRightWeaponType());
            Assert.Equal(2, data.GetPlayerLeftElement());
            Assert.Equal(0, data.GetPlayerRightElement());
            Assert.Equal(5, data.GetMagicShieldElement());
            Assert.True(Play.RunUntil(() => EngineHost.ActiveSceneName == "StageScene", 10));
            // The stage is entered as a Normal load, and the map loaded is of the Tiny type.
            Assert.Equal("Normal", GameSystem.Instance.GetSceneLoadExtra("StageLoadType"));
            Assert.Equal("Tiny", GameSystem.Instance.mapService.mapData.stageType);
        }

        [Fact]
        public void InitWindowCancelAsksAndReturnsToTheMenu()
        {
            Play.ToTheater();
            Assert.True(ClickThrough(0, () => GameObject.Find("PlayerInitWindow") != null));
            Play.Wait(3);
            Play.Do("click PlayerInitWindow/WindowContent/ButtonArea/CancelButton");
            // Cancel opens a confirm window, and its confirm button must lead back to the menu
            // within 10.
            Play.Do("click ConfirmWindow/WindowContent/ButtonArea/ConfirmButton");
            Assert.True(Play.RunUntil(() => EngineHost.ActiveSceneName == "MenuScene", 10));
        }
    }
}
