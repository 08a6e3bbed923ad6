/*
 * Matches by exact, case-sensitive action string; duplicate actions collapse, and a filter built
 * with no actions accepts none.
 */
using System.Collections.Generic;

namespace SeldaDex.Services.Broadcast {
    /// <summary>The broadcast actions a receiver listens to.</summary>
    public class BroadcastFilter {
        private HashSet<string> actions;

        public BroadcastFilter(params string[] actions) {
            this.actions = new HashSet<string>(actions);
        }

        public bool Accepts(string action) {
            return actions.Contains(action);
        }
    }
}
