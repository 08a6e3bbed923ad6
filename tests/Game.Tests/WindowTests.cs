/*
 * xUnit tests that drive the game's windows with scripted pointer commands ("click", "down",
 * "drag", "up") on scene object paths, then check the results in the dynamic and persist data
 * services, Time.timeScale, active scenes and broadcasts. Each test first reaches either the
 * finished guide, where the stage clear window is open, or the guide stage. Broadcast listeners
 * from Play.Listen are unregistered before their contents are asserted, so later broadcasts cannot
 * change the count.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Resolved through the GameSystem singleton on every access, so it always reaches the
        /// dynamicData instance that is current when the test runs.
        /// </summary>
        static DynamicDataService Data => GameSystem.Instance.dynamicData;
        /// <summary>
        /// Path prefix of the clear window's heal button area; the button name is appended to it.
        /// </summary>
        const string ClearButtons = "StageClearWindow/WindowContent/LeftArea/PlayerStatusBox/ButtonArea/";

        [Fact]
        public void StageClearHealSpendsEssenceAndIsRefusedWhenShort()
        {
            Play.FinishGuide();
            Assert.NotNull(GameObject.Find("StageClearWindow"));
            Assert.Equal(0, Time.timeScale);
            // Damage comes first so the heal has missing health to restore.
            Data.PlayerDamageHealth(50);
            // Adds the difference so essence ends at exactly 1, e.g. 4 held gives a change of -3,
            // leaving enough for one heal.
            Data.ChangePlayerMagicEssence(1 - Data.GetPlayerMagicEssenceCount());
            float health = Data.GetPlayerHealth();
            Play.Do("click " + ClearButtons + "SingleHealButton");
            Assert.Equal(health + 10, Data.GetPlayerHealth());
            Assert.Equal(0, Data.GetPlayerMagicEssenceCount());
            // With essence now 0, this second heal is refused and health stays at health + 10.
            Play.Do("click " + ClearButtons + "SingleHealButton");
            Assert.Equal(health + 10, Data.GetPlayerHealth());
        }

        [Fact]
        public void ElementSelectorDraggedPastItsEndIsPulledBackInside()
        {
            Play.FinishGuide();
            const string scroller = "StageClearWindow/WindowContent/MiddleArea/PlayerElementBox/LeftBox/Selector/Scroller";
            // Down, drag and up form one gesture; a -2000 drag overshoots the end, and the
            // selector settles on the last index, 5 of 0..5.
            Play.Do("down " + scroller);
            Play.Do($"drag {scroller} -2000 0");
            Play.Do("up " + scroller);
            Assert.Equal(5, Data.GetPlayerLeftElement());
            // From the last of the six elements, three widths back is the third.
            Play.Do("down " + scroller);
            // A positive drag moves toward lower indices: from index 5, three steps back gives 2.
            Play.Do($"drag {scroller} 300 0");
            Play.Do("up " + scroller);
            Assert.Equal(2, Data.GetPlayerLeftElement());
        }

        [Fact]
        public void AnUpgradeIsAppliedOnce()
        {
            Play.FinishGuide();
            // The material count is raised by 100; the final assertion only checks that the
            // upgrade spent some of it.
            Data.ChangePlayerCommonMaterial(100);
            var applied = Play.Listen("UpgradeApply");
            // The same button is clicked twice, but only one "UpgradeApply" broadcast may arrive.
            Play.Do("click StageClearWindow/WindowContent/RightArea/UpgradeBox/Upgrade (0)/Button");
            Play.Do("click StageClearWindow/WindowContent/RightArea/UpgradeBox/Upgrade (0)/Button");
            GameSystem.Instance.broadcastService.UnregisterReceivers(applied);
            Assert.Single(applied);
            Assert.True(Data.GetPlayerCommonMaterialCount() < 100);
        }

        [Fact]
        public void RewardVideoOfferGrantsNothingOnTheAdError()
        {
            Play.FinishGuide();
            int essence = Data.GetPlayerMagicEssenceCount();
            // The ad button opens a confirm window, and confirming requests the reward video; once
            // the ad reports its error, essence must be unchanged.
            Play.Do("click StageClearWindow/WindowContent/LeftArea/EssenceBox/ADButton");
            Play.Do("click ConfirmWindow/WindowContent/ButtonArea/ConfirmButton");
            Play.Wait(1);
            Assert.Equal(essence, Data.GetPlayerMagicEssenceCount());
        }

        [Fact]
        public void NextGoesOnToTheNextStageOfTheList()
        {
            Play.FinishGuide();
            PersistDataService persist = GameSystem.Instance.persistData;
            // Builds a fresh random stage list, so the seven moves below start from its beginning.
            persist.InitRandomStageList();
            // Seven stages on, the next one of the list is the eighth: a boss's.
            for (int i = 0; i < 7; i++) persist.MoveToNextStage();
            GameObject oldRoot = GameObject.Find("StageRoot");
            // A magic enhance bought here goes with the weapons of the next stage's player.
            Data.UpgradeMagicEnhance();
            Play.Wait(3.2f);
            // The first click asks for the interstitial; after its (error) answer the next one goes on.
            Play.Do("click StageClearWindow/WindowContent/ButtonArea/NextButton");
            // Unity's bool conversion of a GameObject is false once the object is destroyed, so
            // this checks that the first click has not left the stage yet.
            Assert.True(oldRoot);
            Play.Wait(3.2f);
            Play.Do("click StageClearWindow/WindowContent/ButtonArea/NextButton");
            // Waits up to 10 seconds for the old root to be destroyed and StageScene to be active
            // again.
            Assert.True(Play.RunUntil(() => !oldRoot && EngineHost.ActiveSceneName == "StageScene", 10));
            // The boss stage must spawn exactly one MBarlogController.
            Assert.True(Play.RunUntil(() => Object.FindObjectsOfType<MBarlogController>().Length == 1, 5));
            Assert.Equal("Boss", GameSystem.Instance.mapService.mapData.stageType);
            Assert.Equal("B1", persist.GetCurrentStage());
            Assert.True(Play.RunUntil(() => GameObject.Find("GameNoticePanel").transform.Find("NoticeText/Text").GetComponent<UnityEngine.UI.Text>().text == "强敌来袭，请小心应对", 3));
            // magicEnhance is a non-public BaseWeapon field, so it is read by reflection; its
            // value of 1 is the single UpgradeMagicEnhance bought before leaving.
            var enhance = typeof(BaseWeapon).GetField("magicEnhance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal(1, enhance.GetValue(Data.GetPlayerLeftWeapon()));
            // The new stage runs: the clear window's pause ended with it, so the menu button pauses.
            Play.Do("down MenuButton");
            Play.Do("up MenuButton");
            Assert.NotNull(GameObject.Find("GamePauseWindow"));
        }

        [Fact]
        public void StageFinishPanelRequestsTheClearWindow()
        {
            Play.ToGuideStage();
            // The StageOperate/StageFinish information is broadcast directly, so the stage does
            // not need to be played to its end before FinishButton appears.
            GameSystem.Instance.broadcastService.BroadcastInformation(SeldaDex.Services.Broadcast.BroadcastInformation.CreateInformation("StageOperate", "StageFinish"));
            Play.Wait(0.5f);
            Play.Do("click FinishButton");
            Play.Wait(0.5f);
            Assert.NotNull(GameObject.Find("StageClearWindow"));
        }

        [Fact]
        public void PauseStopsTimeResumesAndExitsAfterAsking()
        {
            Play.ToGuideStage();
            // Records "GameSystemOperate" broadcasts, and the pause must send "GamePause".
            var system = Play.Listen("GameSystemOperate");
            Play.Do("down MenuButton");
            Play.Do("up MenuButton");
            Assert.NotNull(GameObject.Find("GamePauseWindow"));
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("GamePause", system);
            Play.Do("click ResumeButton");
            Assert.Equal(1, Time.timeScale);

            Play.Do("down MenuButton");
            Play.Do("up MenuButton");
            // A declined video offer can be asked for again.
            Play.Do("click GamePauseWindow/WindowContent/ButtonArea/AdvertiseButton");
            Play.Do("click ConfirmWindow/WindowContent/ButtonArea/CancelButton");
            Play.Wait(0.5f);
            Play.Do("click GamePauseWindow/WindowContent/ButtonArea/AdvertiseButton");
            Assert.NotNull(GameObject.Find("ConfirmWindow"));
            Play.Do("click ConfirmWindow/WindowContent/ButtonArea/CancelButton");
            Play.Wait(0.5f);
            // Exit also asks for confirmation, and only the confirm leads back to MenuScene.
            Play.Do("click GamePauseWindow/WindowContent/ButtonArea/ExitButton");
            Play.Do("click ConfirmWindow/WindowContent/ButtonArea/ConfirmButton");
            GameSystem.Instance.broadcastService.UnregisterReceivers(system);
            Assert.True(Play.RunUntil(() => EngineHost.ActiveSceneName == "MenuScene", 10));
        }

        [Fact]
        public void GameOverRestartReloadsTheSameMap()
        {
            Play.ToGuideStage();
            StageMapData map = GameSystem.Instance.mapService.mapData;
            // The damage is large enough to end the run, as the wait for GameOverWindow shows.
            Play.Player().TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Assert.True(Play.RunUntil(() => GameObject.Find("GameOverWindow") != null, 5));
            // Kept so that its destruction shows the stage was reloaded.
            GameObject oldRoot = GameObject.Find("StageRoot");
            // The window waits for the player: the video's load error restarts nothing by itself.
            Play.Wait(1);
            Assert.NotNull(GameObject.Find("GameOverWindow"));
            // Counts "RewardVideo" broadcasts across both restart clicks.
            var video = Play.Listen("RewardVideo");
            // A quick second press shows no second video.
            Play.Do("click RestartButton");
            Play.Do("click RestartButton");
            Assert.True(Play.RunUntil(() => !oldRoot && EngineHost.ActiveSceneName == "StageScene", 10));
            GameSystem.Instance.broadcastService.UnregisterReceivers(video);
            Assert.Single(video);
            Play.Wait(2);
            // Assert.Same requires the very same StageMapData object, not just an equal map.
            Assert.Same(map, GameSystem.Instance.mapService.mapData);
            Assert.NotNull(Play.Player());
        }

        [Fact]
        public void SetupWindowChangesTheLeftWeaponThroughTheSelectWindow()
        {
            Play.ToGuideStage();
            // Sets a known left weapon first, so the choice below has to change it to type 2.
            Data.ChangeLeftWeapon(1);
            WindowUtils.RequestStagePlayerSetupWindow("StageController@StageScene");
            Play.Do("click PlayerLeftWeaponBox/WeaponBox/Button");
            Play.Wait(0.5f);
            Assert.NotNull(GameObject.Find("WeaponSelectWindow"));
            Play.Do("click ArrowSelectItem(Clone)#1");
            Play.Wait(0.5f);
            Assert.Equal(2, Data.GetPlayerLeftWeaponType());
            // Opened again, only the new choice's row shows the arrow.
            Play.Do("click PlayerLeftWeaponBox/WeaponBox/Button");
            Play.Wait(0.5f);
            // The predicate form of Assert.Single requires exactly one item whose Arrow child is
            // active.
            Assert.Single(Object.FindObjectsOfType<ArrowSelectItem>(), i => i.transform.Find("Arrow").gameObject.activeSelf);
        }

        [Fact]
        public void HudFollowsTheValuesAndNoticesShowWhilePaused()
        {
            Play.ToGuideStage();
            // Adds the difference so essence ends at exactly 7, the text checked below.
            Data.ChangePlayerMagicEssence(7 - Data.GetPlayerMagicEssenceCount());
            // The HUD and notice checks below run while the game is paused.
            GameSystem.PauseGame();
            GameSystem.ShowGameNotice("测试通知", 1);
            Play.Wait(1);
            Assert.Equal("7", GameObject.Find("PlayerResourcePanel").transform.Find("EssenceBox/TextBox/Text").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("测试通知", GameObject.Find("GameNoticePanel").transform.Find("NoticeText/Text").GetComponent<UnityEngine.UI.Text>().text);
            // Resumes the game so the pause set above does not remain in place.
            GameSystem.ResumeGame();
        }
    }
}
