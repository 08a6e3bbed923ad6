using System;
using System.IO;
using Xunit;

// The engine stand-in and the game's services are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Points saved data at a fresh folder before any test touches PlayerPrefs.</summary>
    public static class TestSetup
    {
        static bool done;

        public static void FreshDataFolder()
        {
            if (done) return;
            done = true;
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        }
    }
}
