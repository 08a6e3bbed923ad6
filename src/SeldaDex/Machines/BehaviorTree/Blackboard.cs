namespace SeldaDex.Machines.BehaviorTree {
    /// <summary>The shared state of a tree on its clock; a tree enables it while it runs.</summary>
    public class Blackboard {
        public Clock clock { get; private set; }
        public bool IsEnabled { get; private set; }

        public Blackboard(Clock clock) {
            this.clock = clock;
        }

        public void Enable() {
            IsEnabled = true;
        }

        public void Disable() {
            IsEnabled = false;
        }
    }
}
