/*
 * Lazily creates one hidden ticker object, kept across scene loads, whose Update advances a single
 * shared Clock by each frame's scaled delta time.
 */
using UnityEngine;

namespace SeldaDex.Machines.BehaviorTree {
    /// <summary>The clock of every tree, ticked once a frame by a kept object.</summary>
    public static class UnityContext {
        private class ClockTicker : MonoBehaviour {
            public Clock clock = new Clock();

            private void Update() {
                clock.Update(Time.deltaTime);
            }
        }

        private static ClockTicker ticker;

        public static Clock GetClock() {
            // Unity's null check also catches a destroyed ticker; the replacement brings a fresh
            // Clock without the old timers.
            if (ticker == null) {
                ticker = new GameObject("BehaviorTreeClock").AddComponent<ClockTicker>();
                Object.DontDestroyOnLoad(ticker.gameObject);
            }
            return ticker.clock;
        }
    }
}
