using System;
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
            EngineHost.StartScene("MenuScene");
            Wait(1.5f);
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
