using System;
using System.Linq;
using Host;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Drives the game as the host does: scenes from the host's table, typed commands.</summary>
    public static class Play
    {
        static bool started;

        /// <summary>Starts the game once (start-up, loading, menu), then enters a fresh menu.</summary>
        public static void ToMenu()
        {
            TestSetup.FreshDataFolder();
            if (!started)
            {
                started = true;
                SceneTable.Register();
                EngineHost.StartScene(SceneTable.FirstScene);
                RunUntil(() => EngineHost.ActiveSceneName == "MenuScene", 20);
            }
            EngineHost.Reset();
            // Nor with a global window (a confirm left open) that outlives the scene.
            foreach (GameObject window in EngineHost.ActiveObjects().Where(o => o.transform.parent == null && o.GetComponent<SeldaDex.Views.ViewWindow>() != null).ToList())
                UnityEngine.Object.Destroy(window);
            // A test may end with the game paused by a window.
            GameSystem.Instance.isGameExecute = true;
            GameSystem.Instance.isGameOver = false;
            EngineHost.StartScene("MenuScene");
            Wait(1.5f);
        }

        /// <summary>From a fresh menu through the loading scene into the theater's first line.</summary>
        public static void ToTheater()
        {
            ToMenu();
            Do("click StartGameButton");
            RunUntil(() => EngineHost.ActiveSceneName == "TheaterScene", 10);
            Wait(2);
        }

        /// <summary>The player's click on the conversation: a press held for one frame.</summary>
        public static void Confirm()
        {
            Do("down ConversationArea");
            Do("up ConversationArea");
            Wait(0.3f);
        }

        public static string TextOf(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;

        /// <summary>From a fresh menu into the guide stage (its map built, the player spawned).</summary>
        public static void ToGuideStage()
        {
            ToMenu();
            GameSystem.Instance.ChangeInputType(2);
            Do("click StartGuideButton");
            RunUntil(() => EngineHost.ActiveSceneName == "StageScene", 10);
            Wait(3);
        }

        /// <summary>From a fresh menu into "Tiny 1", the normal game's first stage, as the theater
        /// sends the player there: the left weapon chosen, autolock input, its two skeletons out.</summary>
        public static void ToTinyStage(int leftWeapon)
        {
            ToMenu();
            GameSystem.Instance.ChangeInputType(3);
            GameSystem.Instance.dynamicData.ResetPlayerData();
            GameSystem.Instance.dynamicData.ChangeLeftWeapon(leftWeapon);
            GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "StageScene");
            GameSystem.Instance.PutSceneLoadExtra("StageLoadType", "Normal");
            GameSystem.Instance.PutSceneLoadExtra("LoadStageMapIntroID", "T1");
            SeldaDex.SceneManagement.SceneLoader.Instance.SwitchScene("LoadingScene", null, true);
            RunUntil(() => EngineHost.ActiveSceneName == "StageScene", 10);
            RunUntil(() => UnityEngine.Object.FindObjectsOfType<MSkeletonController>().Length == 2, 5);
        }

        /// <summary>The guide stage left through its exit: the stage-clear window is up.</summary>
        public static void FinishGuide()
        {
            ToGuideStage();
            Player().transform.position = GameObject.Find("StageExit(Clone)").transform.position;
            Wait(0.3f);
            Do("down InteractButton");
            Wait(0.2f);
            Do("up InteractButton");
            Wait(0.5f);
        }

        public static PlayerController Player()
            => SeldaDex.ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene").PlayerCharacter?.GetComponent<PlayerController>();

        /// <summary>Watches one broadcast action, from now on.</summary>
        public static System.Collections.Generic.List<string> Listen(string action)
        {
            var heard = new System.Collections.Generic.List<string>();
            GameSystem.Instance.broadcastService.RegisterReceiver(heard, new SeldaDex.Services.Broadcast.BroadcastFilter(action), m => heard.Add(m.BroadcastContent));
            return heard;
        }

        /// <summary>A fresh empty arena with the stage bundles loaded and keyboard input to feed.</summary>
        public static void ToArena()
        {
            ToMenu();
            foreach (string bundle in new[] { "stagevfxbundle.ab", "stageobjectbundle.ab", "stagecharacterbundle.ab", "tilepalettebundle.ab" })
            {
                GameSystem.Instance.assetService.LoadBundleLocal(System.IO.Path.Combine(Application.streamingAssetsPath, bundle));
            }
            EngineHost.RegisterScene("CombatArena", System.IO.Path.Combine(AppContext.BaseDirectory, "Scenes", "CombatArena.layout"));
            EngineHost.StartScene("CombatArena");
            GameSystem.Instance.ChangeInputType(0);
            InputManager.Instance.SetupPlayerInput(new KeyboardInput(Camera.main));
            Wait(0.1f);
        }

        /// <summary>The player actor with these weapons, registered with the character manager.</summary>
        public static PlayerController SpawnPlayer(Vector2 at, int leftWeapon, int leftElement = 0)
        {
            DynamicDataService data = GameSystem.Instance.dynamicData;
            data.ResetPlayerData();
            data.ChangeLeftWeapon(leftWeapon);
            data.ChangeLeftElement(leftElement);
            GameObject player = GameSystem.CreateObject(new SeldaDex.Services.ResourceURI("PlayerActor"));
            player.transform.position = at;
            SeldaDex.ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene").RegisterPlayerCharacter(player);
            Wait(0.2f);
            return player.GetComponent<PlayerController>();
        }

        /// <summary>A stage object from its prefab, set up as the stage controller sets it up.</summary>
        public static BaseStageObjectController PlaceObject(string prefab, int objectClass, Vector2 at, params (string key, string value)[] features)
        {
            var data = new StageMapObject { objectName = prefab, objectClass = objectClass };
            foreach (var (key, value) in features) data.featureData[key] = new FeatureData(key) { dataContent = value };
            GameObject obj = UnityEngine.Object.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(new SeldaDex.Services.ResourceURI(prefab)));
            obj.transform.position = at;
            var controller = obj.GetComponent<BaseStageObjectController>();
            controller.SetupObjectData(data);
            controller.NotifyUpdate();
            Wait(0.1f);
            return controller;
        }

        /// <summary>A monster of a template, made as the enemy spawner makes it (active; strategy 0 idle, 1 wander).</summary>
        public static BaseMonsterController SpawnMonster(string actor, int template, Vector2 at, string strategy = "1")
        {
            var features = new System.Collections.Generic.Dictionary<string, FeatureData>();
            features["MonsterStrategy"] = new FeatureData("MonsterStrategy") { dataContent = strategy };
            features["MonsterActive"] = new FeatureData("MonsterActive") { dataContent = "1" };
            var manager = SeldaDex.ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
            GameObject monster = UnityEngine.Object.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(new SeldaDex.Services.ResourceURI(actor)), manager.transform);
            monster.transform.position = at;
            var controller = monster.GetComponent<BaseMonsterController>();
            controller.SetupMonsterBaseData(GameSystem.Instance.persistData.monsterTemplates[template], 0);
            monster.GetComponent<BaseMonsterRobot>().SetupRobotFeature(features);
            return controller;
        }

        /// <summary>Puts the mouse (the aim of keyboard input) over a point of the world.</summary>
        public static void AimAt(Vector2 world) => Input.mousePosition = Camera.main.WorldToScreenPoint(world);

        /// <summary>Holds a named button of the input for some seconds.</summary>
        public static void Hold(string button, float seconds)
        {
            var input = new SeldaDex.InputManagement.SimpleInput.ButtonInput(button) { value = true };
            input.StartTracking();
            Wait(seconds);
            input.value = false;
            Wait(0.1f);
            input.StopTracking();
        }

        public static string Do(string command) => Program.Run(command.Split(' '));

        public static void Wait(float seconds) => Do($"wait {seconds}");

        public static bool RunUntil(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds / EngineHost.FrameStep && !done(); i++) EngineHost.RunFrame();
            return done();
        }
    }
}
