using System.Collections.Generic;

namespace SeldaDex.DialogueSystem {
    /// <summary>
    /// One step of a plot: a line said by an actor (ScenarioType.SAY) or a decision, the nodes it
    /// leads to, and a Lua script run when it is reached.
    /// </summary>
    public class ScenarioNode {
        public int nodeIdentifier;
        public int nodeType = ScenarioType.SAY;
        public string nodePlot;
        public string nodeActor;
        public string nodeTitle;
        public string nodeDialogue;
        public string nodeScript = string.Empty;
        public List<int> nodeConnection = new List<int>();

        public ScenarioNode(int id) {
            nodeIdentifier = id;
        }
    }
}
