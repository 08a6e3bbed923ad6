using System.Collections.Generic;

namespace SeldaDex.DialogueSystem {
    /// <summary>One plot of a story: its entrance nodes and its nodes by identifier.</summary>
    public class ScenarioPlot {
        public string plotIdentifier;
        public List<int> plotEntrance = new List<int>();
        public Dictionary<int, ScenarioNode> plotNodes = new Dictionary<int, ScenarioNode>();

        public ScenarioPlot(string id) {
            plotIdentifier = id;
        }
    }
}
