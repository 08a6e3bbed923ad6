/*
 * Task that ends only through DoStop, which reports Stopped with sucessWhenStopped, so it stops as
 * a failure by default.
 */
namespace SeldaDex.Machines.BehaviorTree {
    //Task that always runs until stopped from outside
    public class WaitUntilStopped : Task {
        private bool sucessWhenStopped;

        public WaitUntilStopped(string name, bool sucessWhenStopped = false) : base("WaitUntilStopped[" + name + "]") {
            this.sucessWhenStopped = sucessWhenStopped;
        }

        protected override void DoStop() {            
            this.Stopped(sucessWhenStopped);
        }
        
    }
}
