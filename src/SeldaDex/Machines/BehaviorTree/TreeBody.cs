/*
 * Runs a behavior tree as repeating cycles around a root node, a blackboard and a clock. StartTree
 * enables the blackboard and starts the root; MainNodeStopped queues the root's Start on the clock
 * while the tree is active, or else disables the blackboard. The root and blackboard must be set
 * before StartTree, since both are dereferenced there.
 */
namespace SeldaDex.Machines.BehaviorTree {
    public class TreeBody {
        public string TreeName { get; private set; }
        public Node mainNode { get; private set; }
        public bool TreeActive { get; private set; }
        public Blackboard blackboard { get; private set; }
        public Clock clock { get; private set; }

        /// <summary>
        /// Builds its own Blackboard on the UnityContext clock; a null node can be attached later
        /// through SetupMainNode.
        /// </summary>
        public TreeBody(string name, Node node = null) {
            this.TreeActive = false;
            this.TreeName = name;
            this.mainNode = node;
            this.clock = UnityContext.GetClock();
            this.blackboard = new Blackboard(clock);
            this.mainNode?.SetupBody(this);
        }

        /// <summary>
        /// Accepts an existing blackboard, which this constructor does not bind to the chosen
        /// clock.
        /// </summary>
        public TreeBody(string name, Blackboard blackboard, Clock clock = null, Node node = null) {
            this.TreeActive = false;
            this.TreeName = name;
            this.mainNode = node;
            this.blackboard = blackboard;
            if(clock == null) {
                this.clock = UnityContext.GetClock();
            } else {
                this.clock = clock;
            }
            this.mainNode?.SetupBody(this);
        }
        
        public TreeBody SetupMainNode(Node node) {
            this.mainNode = node;
            this.mainNode?.SetupBody(this);
            return this;
        }

        public TreeBody SetupBlackboard(Blackboard blackboard) {
            this.blackboard = blackboard;
            return this;
        }

        public TreeBody SetupClock(Clock clock) {
            this.clock = clock;
            return this;
        }
                
        public void StartTree() {
            if (!this.TreeActive) {
                this.blackboard.Enable();
                this.TreeActive = true;
                // A root that is still running is not started again; with TreeActive set, its next
                // stop queues a new cycle through MainNodeStopped.
                if (!this.mainNode.IsActive) {
                    this.mainNode.Start();
                }
            }
        }

        /// <summary>
        /// If the main node is idle between cycles, the queued restart timer from MainNodeStopped
        /// is removed instead of calling Stop, and the tree stops as MainNodeStopped would stop it.
        /// </summary>
        public void StopTree() {
            if (this.TreeActive && this.mainNode.IsActive) {
                // Clearing the flag before Stop means MainNodeStopped, if it runs afterward,
                // disables the blackboard instead of queueing a restart.
                this.TreeActive = false;
                this.mainNode.Stop();
            } else {
                //if the tree waiting for next cycle, it will be false because it is suspended
                this.clock.RemoveTimer(mainNode.Start);
                if (this.TreeActive) {
                    this.TreeActive = false;
                    this.blackboard.Disable();
                }
            }
        }

        public T FindNode<T>(string path) where T : Node{
	       Node node = this.mainNode;
	       if(node == null) return null;
           return node.SearchNode<T>(path);
        } 

        #region Layered Update And Resume Internal
        public void MainNodeStopped() {
            if(this.TreeActive) {
                //revive main node cycle
                this.clock.AddTimer(0, 0, this.mainNode.Start);
            } else {
                this.blackboard.Disable();
            }
        }
        #endregion
    }
}
