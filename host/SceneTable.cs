using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>The player's build settings: each scene and the layout it starts with.</summary>
    public static class SceneTable
    {
        public const string FirstScene = "StartupScene";

        public static readonly string[] Scenes = { "StartupScene", "LoadingScene", "MenuScene", "TheaterScene", "StageScene" };

        public static void Register()
        {
            foreach (string scene in Scenes)
            {
                EngineHost.RegisterScene(scene, Path.Combine(AppContext.BaseDirectory, "Scenes", scene + ".layout"));
            }
        }
    }
}
