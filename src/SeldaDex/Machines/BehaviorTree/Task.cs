namespace SeldaDex.Machines.BehaviorTree {
    /// <summary>A leaf node: it does work and has no children.</summary>
    public abstract class Task : Node {
        public Task(string name) : base(name) {
        }
    }
}
