/*
 * Holds a story's data in plain public fields. The three dictionaries are keyed by string and
 * start empty, and the constructor only sets the identifier.
 */
using System.Collections.Generic;

namespace SeldaDex.DialogueSystem {
    /// <summary>A story: its actors, locations and plots (lines of nodes) by identifier.</summary>
    public class ScenarioData {
        public string scenarioIdentifier;
        public Dictionary<string, DialogueActor> scenarioActors = new Dictionary<string, DialogueActor>();
        public Dictionary<string, DialogueLocation> scenarioLocations = new Dictionary<string, DialogueLocation>();
        /// <summary>
        /// Holds whole plots rather than single lines; each plot keeps its own nodes.
        /// </summary>
        public Dictionary<string, ScenarioPlot> scenarioLines = new Dictionary<string, ScenarioPlot>();

        public ScenarioData(string id) {
            scenarioIdentifier = id;
        }
    }
}
