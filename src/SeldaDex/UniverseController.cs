/*
 * Builds the game's shared services once per run. Initialize creates the event, broadcast and
 * asset services and registers each with ServiceProvider under a string key. It then scales the
 * GUI anchor ratio to the screen width and spawns a LuaMachine object that survives scene loads. A
 * repeated call does nothing because of the static flag.
 */
using SeldaDex.Framework.CodeMachine;
using SeldaDex.Services;

namespace SeldaDex
{
    /// <summary>
    /// 游戏逻辑总控
    /// </summary>
    public class UniverseController
    {
        public static UniverseController Instance { get; } = new UniverseController();
        /// <summary>
        /// Guards Initialize so services are registered and LuaMachine is spawned at most once.
        /// </summary>
        private static bool isInitialized = false;

        private UniverseController()
        {
        }

        public static void Initialize()
        {
            if (!isInitialized)
            {
                EventService eventService = new EventService();
                ServiceProvider.Instance.RegisterService("EventService", eventService);

                BroadcastService broadcastService = new BroadcastService();
                ServiceProvider.Instance.RegisterService("BroadcastService", broadcastService);

                AssetService assetService = new AssetService();
                ServiceProvider.Instance.RegisterService("AssetService", assetService);

                // Ratio of the current screen width to a 1920-wide layout, for example a 1280-wide
                // screen gives about 0.667.
                CommonConfigs.GUI_ANCHORED_RATIO = UnityEngine.Screen.width / 1920f;

                isInitialized = true;

                UnityEngine.GameObject luaMachine = new UnityEngine.GameObject("LuaMachine");
                luaMachine.AddComponent<LuaMachine>();
                // Keeps the Lua host alive across scene changes.
                UnityEngine.Object.DontDestroyOnLoad(luaMachine);
            }
        }

    }
}
