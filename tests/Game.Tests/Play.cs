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
            GameSystem.Instance.ChangeInputType(GlobalConfigs.GAME_INPUT_TYPE_VIRTUAL);
            Do("click StartGuideButton");
            RunUntil(() => EngineHost.ActiveSceneName == "StageScene", 10);
            Wait(3);
        }

        /// <summary>From a fresh menu into "Tiny 1", the normal game's first stage, as the theater
        /// sends the player there: the left weapon chosen, autolock input, its skeletons out (two unless told).</summary>
        public static void ToTinyStage(int leftWeapon, int skeletons = 2)
        {
            ToMenu();
            GameSystem.Instance.ChangeInputType(GlobalConfigs.GAME_INPUT_TYPE_AUTOLOCK);
            GameSystem.Instance.dynamicData.ResetPlayerData();
            GameSystem.Instance.dynamicData.ChangeLeftWeapon(leftWeapon);
            GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "StageScene");
            GameSystem.Instance.PutSceneLoadExtra("StageLoadType", "Normal");
            GameSystem.Instance.PutSceneLoadExtra("LoadStageMapIntroID", "T1");
            SeldaDex.SceneManagement.SceneLoader.Instance.SwitchScene("LoadingScene", null, true);
            RunUntil(() => EngineHost.ActiveSceneName == "StageScene", 10);
            RunUntil(() => UnityEngine.Object.FindObjectsOfType<MSkeletonController>().Length == skeletons, 5);
        }

        /// <summary>The guide stage left through its exit: the stage-clear window is up.</summary>
        public static void FinishGuide()
        {
            ToGuideStage();
            Player().transform.position = GameObject.Find("StageExit(Clone)").transform.position;
            Wait(0.3f);
            Press("InteractButton", 0.2f);
            Wait(0.4f);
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

        /// <summary>Arms the player's left hand as the stage event scripts do (their Lua API).</summary>
        public static void Equip(int weapon, int element = 0)
        {
            LuaFunctions.instance.ChangeLeftWeapon(weapon);
            LuaFunctions.instance.ChangeLeftElement(element);
            Wait(0.1f);
        }

        /// <summary>Holds an on-screen button for some seconds, then lets it go.</summary>
        public static void Press(string button, float seconds)
        {
            Do("down " + button);
            Wait(seconds);
            Do("up " + button);
            Wait(0.1f);
        }

        /// <summary>The joystick dragged the given way for some seconds.</summary>
        public static void Walk(Vector2 direction, float seconds)
        {
            Do("down Joystick");
            Do($"drag Joystick {direction.normalized.x * 100} {direction.normalized.y * 100}");
            Wait(seconds);
            Do("up Joystick");
        }

        /// <summary>The virtual stick's attack: the touch area dragged the given way, held, let go.</summary>
        public static void Attack(Vector2 direction, float seconds)
        {
            Do("down TouchArea");
            Do($"drag TouchArea {direction.normalized.x * 100} {direction.normalized.y * 100}");
            Wait(seconds);
            Do("up TouchArea");
            Wait(0.1f);
        }

        /// <summary>The damage numbers the stage shows from now on: the object hit and the element.</summary>
        public static System.Collections.Generic.List<(int id, int element)> WatchDamage()
        {
            var shown = new System.Collections.Generic.List<(int, int)>();
            GameSystem.Instance.broadcastService.RegisterReceiver(shown, new SeldaDex.Services.Broadcast.BroadcastFilter("StageInfoTextShow"),
                m => { if (m.BroadcastContent == "ShowDamageText") shown.Add((m.GetIntegerExtra("EnemyObjectID"), m.GetIntegerExtra("DamageType"))); });
            return shown;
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

        /// <summary>A monster of a template, made as the enemy spawner makes it (strategy 0 idle, 1
        /// wander; an inactive one stands still), at a stage level.</summary>
        public static BaseMonsterController SpawnMonster(string actor, int template, Vector2 at, string strategy = "1", bool active = true, int level = 0)
        {
            var features = new System.Collections.Generic.Dictionary<string, FeatureData>();
            features["MonsterStrategy"] = new FeatureData("MonsterStrategy") { dataContent = strategy };
            features["MonsterActive"] = new FeatureData("MonsterActive") { dataContent = active ? "1" : "0" };
            var manager = SeldaDex.ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
            GameObject monster = UnityEngine.Object.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(new SeldaDex.Services.ResourceURI(actor)), manager.transform);
            monster.transform.position = at;
            var controller = monster.GetComponent<BaseMonsterController>();
            controller.SetupMonsterBaseData(GameSystem.Instance.persistData.monsterTemplates[template], level);
            monster.GetComponent<BaseMonsterRobot>().SetupRobotFeature(features);
            return controller;
        }

        /// <summary>A skeleton that stands still where it is put (a target); gives its object's id.</summary>
        public static int Target(Vector2 at) => SpawnMonster("MonsterSkeleton", 0, at, "0", false).gameObject.GetInstanceID();

        public static string Do(string command) => Program.Run(command.Split(' '));

        public static void Wait(float seconds) => Do($"wait {seconds}");

        public static bool RunUntil(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds / EngineHost.FrameStep && !done(); i++) EngineHost.RunFrame();
            return done();
        }
    }
}
