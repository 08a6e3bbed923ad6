namespace SeldaDex.Machines.BehaviorTree {
    /// <summary>
    /// A node of a behaviour tree. Start runs DoStart; Stop asks DoStop to end the node, which
    /// reports with Stopped to its parent, or to the tree body for the main node.
    /// </summary>
    public abstract class Node {
        public string Name { get; private set; }
        public bool IsActive { get; private set; }

        protected TreeBody Body { get; private set; }
        protected Container Parent { get; private set; }

        public Node(string name) {
            this.Name = name;
        }

        public virtual void SetupBody(TreeBody body) {
            this.Body = body;
        }

        public void SetupParent(Container parent) {
            this.Parent = parent;
        }

        public void Start() {
            if (!this.IsActive) {
                this.IsActive = true;
                DoStart();
            }
        }

        public void Stop() {
            if (this.IsActive) {
                DoStop();
            }
        }

        protected virtual void DoStart() {
        }

        /// <summary>By default a stop ends the node as failed.</summary>
        protected virtual void DoStop() {
            Stopped(false);
        }

        protected virtual void Stopped(bool success) {
            this.IsActive = false;
            if (this.Parent != null) {
                this.Parent.ChildStopped(this, success);
            } else {
                this.Body?.MainNodeStopped();
            }
        }

        /// <summary>Stops the node and detaches it from its parent.</summary>
        public void CleanUp() {
            Stop();
            this.Parent = null;
        }

        /// <summary>Told when the composite above has stopped.</summary>
        public void ParentCompositeStopped(Composite composite) {
            DoParentCompositeStopped(composite);
        }

        protected virtual void DoParentCompositeStopped(Composite composite) {
        }

        public virtual T SearchNode<T>(string path) where T : Node {
            return this.Name.Equals(path) ? this as T : null;
        }
    }
}
