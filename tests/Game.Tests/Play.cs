using System;
using Host;
using UnityEngine;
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
