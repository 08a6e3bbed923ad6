using System.Collections.Generic;

namespace SeldaDex.Machines.BehaviorTree {
    /// <summary>
    /// Timers run by ticks: an action fires when its delay has passed, then again for each repeat
    /// (repeat -1: for ever). A zero delay fires on the next tick.
    /// </summary>
    public class Clock {
        private class Timer {
            public float delay;
            public int repeat;
            public float due;
            public System.Action action;
        }

        private List<Timer> timers = new List<Timer>();
        private float elapsed;

        public void AddTimer(float delay, int repeat, System.Action action) {
            timers.Add(new Timer { delay = delay, repeat = repeat, due = elapsed + delay, action = action });
        }

        /// <summary>Removes every timer of an equal action.</summary>
        public void RemoveTimer(System.Action action) {
            timers.RemoveAll(t => t.action == action);
        }

        public void Update(float deltaTime) {
            elapsed += deltaTime;
            foreach (Timer timer in timers.ToArray()) {
                if (timer.due <= elapsed && timers.Contains(timer)) {
                    if (timer.repeat == 0) {
                        timers.Remove(timer);
                    } else {
                        if (timer.repeat > 0) {
                            timer.repeat--;
                        }
                        timer.due = elapsed + timer.delay;
                    }
                    timer.action();
                }
            }
        }
    }
}
