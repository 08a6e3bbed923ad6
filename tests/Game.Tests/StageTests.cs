/*
 * Checks how the stage scene is built and how its interactive pieces behave. It covers the guide
 * stage's map and object counts, the camera confiner and pathfinding grid, and the virtual
 * joystick. It also covers event and notice triggers, the exit, the teleport, clear-stage rules, a
 * one-shot spawner, and a random stage loaded through the loading scene. Most tests put the player
 * straight onto a placed object, found by its "(Clone)" name, and press the interact button. Exit
 * attempts are seen through StageOperate broadcasts collected by Play.Listen, not through a scene
 * change.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StageTests
    {
        /// <summary>
        /// Child count of the object at path; GameObject.Find gives null when nothing matches, so
        /// this throws then.
        /// </summary>
        static int Children(string path) => GameObject.Find(path).transform.childCount;

        [Fact]
        public void GuideStageBuildsItsMapObjectsAndPlayer()
        {
            Play.ToGuideStage();
            // The guide stage always builds three map children and seven objects, with the player
            // starting at (-4.5, 0.5).
            Assert.Equal(3, Children("MapRoot"));
            Assert.Equal(7, Children("ObjectRoot"));
            Assert.Equal(new Vector2(-4.5f, 0.5f), (Vector2)Play.Player().transform.position);
            Assert.NotNull(Object.FindObjectOfType<DummyController>());
        }

        [Fact]
        public void ConfinerAndGridFollowTheMapRectangle()
        {
            Play.ToGuideStage();
            var confiner = GameObject.Find("MapConfiner").GetComponent<PolygonCollider2D>();
            // The rectangle -7..7 gives a centre at 0 and half sizes widened by 5 and 9.
            Assert.Equal(Vector2.zero, (Vector2)confiner.transform.position);
            // points[2] is the corner at 7 + 5 = 12 across and 7 + 9 = 16 up.
            Assert.Equal(new Vector2(12, 16), confiner.points[2]);
            // Cells from -7 to 7 inclusive make a grid 15 wide.
            Assert.Equal(15, AstarPath.active.data.gridGraph.width);
        }

        [Fact]
        public void JoystickMovesThePlayerAndItsKnobGoesBackOnRelease()
        {
            Play.ToGuideStage();
            Vector2 start = Play.Player().transform.position;
            Play.Do("down Joystick");
            // Half a unit of dragging 100 to the right must carry the player more than one unit.
            Play.Do("drag Joystick 100 0");
            Play.Wait(0.5f);
            Play.Do("up Joystick");
            Play.Wait(0.5f);
            Vector2 right = Play.Player().transform.position;
            Assert.True(right.x > start.x + 1);
            // A new drag starts from the centre again: straight up, not up and on to the right.
            Play.Do("down Joystick");
            Play.Do("drag Joystick 0 100");
            Play.Wait(0.5f);
            Play.Do("up Joystick");
            Vector2 up = Play.Player().transform.position;
            Assert.True(up.y > right.y + 1);
            // x after the upward drag must equal x after the first drag to one decimal, which
            // shows the knob went back to centre on release.
            Assert.Equal(right.x, up.x, 1);
        }

        [Fact]
        public void EventTriggerRunsItsScriptByName()
        {
            Play.ToGuideStage();
            GameObject trigger = GameObject.Find("EventTrigger(Clone)");
            // Placing the player on the trigger and waiting 0.3 lets the trigger register it
            // before the press.
            Play.Player().transform.position = trigger.transform.position;
            Play.Wait(0.3f);
            Play.Press("InteractButton", 0.2f);
            Play.Wait(0.3f);
            // The guide's event script is "API:ChangeLeftWeapon(1)".
            Assert.Equal(1, GameSystem.Instance.dynamicData.GetPlayerLeftWeaponType());
        }

        [Fact]
        public void NoticeTriggerShowsItsNoticeOnlyWhileThePlayerIsOnIt()
        {
            Play.ToGuideStage();
            var panel = GameObject.Find("GameNoticePanel").GetComponent<CanvasGroup>();
            Vector2 start = Play.Player().transform.position;
            // On the sign and off again before the notice has faded in.
            Play.Player().transform.position = GameObject.Find("NoticeTrigger(Clone)").transform.position;
            Play.Wait(0.1f);
            // The notice text is checked 0.1 after stepping on.
            Assert.Equal("移动到出口", panel.transform.Find("NoticeText/Text").GetComponent<UnityEngine.UI.Text>().text);
            Play.Player().transform.position = start;
            Play.Wait(1);
            // One unit after stepping off, the panel's alpha must be back at 0.
            Assert.Equal(0, panel.alpha);
        }

        [Fact]
        public void EscapeStageExitIsOpenFromTheStart()
        {
            Play.ToGuideStage();
            // On the guide stage the exit must send StageExit on the first press.
            var stage = Play.Listen("StageOperate");
            Play.Player().transform.position = GameObject.Find("StageExit(Clone)").transform.position;
            Play.Wait(0.3f);
            Play.Press("InteractButton", 0.2f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(stage);
            Assert.Contains("StageExit", stage);
        }

        [Fact]
        public void TeleportMovesThePlayerToItsTarget()
        {
            Play.ToGuideStage();
            Play.Player().transform.position = GameObject.Find("TeleportDevice(Clone)").transform.position;
            Play.Wait(0.3f);
            Play.Press("InteractButton", 0.2f);
            Play.Wait(3);
            // The teleport's target lies at x 4.5; three units give the move time to finish.
            Assert.Equal(4.5f, Play.Player().transform.position.x, 1);
        }

        [Fact]
        public void ClearStageOpensItsExitOnlyWhenTheMonstersAreDead()
        {
            Play.ToTinyStage(WeaponConfig.WEAPON_TYPE_SWORD);
            var stage = Play.Listen("StageOperate");
            // The tiny stage starts with two skeletons, both alive when the exit is first pressed.
            Assert.Equal(2, Object.FindObjectsOfType<MSkeletonController>().Length);
            Play.Player().transform.position = GameObject.Find("StageExit(Clone)").transform.position;
            Play.Wait(0.3f);
            Play.Press("InteractButton", 0.2f);
            // While monsters live, pressing at the exit must send no StageExit.
            Assert.DoesNotContain("StageExit", stage);

            foreach (var skeleton in Object.FindObjectsOfType<MSkeletonController>())
                skeleton.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            // Killing both must lead to a StageClear broadcast within 10.
            Assert.True(Play.RunUntil(() => stage.Contains("StageClear"), 10));
            // The player waits 3.5 before pressing at the exit again.
            Play.Wait(3.5f);
            Play.Press("InteractButton", 0.2f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(stage);
            Assert.Contains("StageExit", stage);
        }

        [Fact]
        public void OneShotSpawnerDoesNotReplaceItsDead()
        {
            // "Tiny 1" spawns two skeletons a second apart; the first dies before the second is out.
            Play.ToTinyStage(WeaponConfig.WEAPON_TYPE_SWORD, 1);
            Object.FindObjectOfType<MSkeletonController>().TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Play.Wait(4);
            // Four units is long enough for the second skeleton to appear, and exactly one must
            // exist; the dead first one is not replaced.
            Assert.Single(Object.FindObjectsOfType<MSkeletonController>());
        }

        [Fact]
        public void RandomStageIsGeneratedAndPlayable()
        {
            Play.ToMenu();
            // Virtual input is chosen before the load, the same as for the other stage loads.
            GameSystem.Instance.ChangeInputType(GlobalConfigs.GAME_INPUT_TYPE_VIRTUAL);
            // The scene load extras tell the loading scene which scene follows and to generate a
            // random stage.
            GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "StageScene");
            GameSystem.Instance.PutSceneLoadExtra("StageLoadType", "Random");
            SeldaDex.SceneManagement.SceneLoader.Instance.SwitchScene("LoadingScene", null, true);
            Assert.True(Play.RunUntil(() => EngineHost.ActiveSceneName == "StageScene", 20));
            Play.Wait(3);
            Assert.NotNull(Play.Player());
            // A generated map has at least its player spawner and its exit.
            Assert.True(Children("ObjectRoot") >= 2);
            // A generated map has the same three map children as the guide stage.
            Assert.True(Children("MapRoot") == 3);
        }
    }
}
