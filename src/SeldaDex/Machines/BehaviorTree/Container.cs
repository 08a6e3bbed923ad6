/*
 * Base node for nodes that have children: ChildStopped is the public entry that passes a child's
 * stop result to the subclass's DoChildStopped.
 */
using UnityEngine;

namespace SeldaDex.Machines.BehaviorTree
{
    public abstract class Container : Node
    {
        public bool Collapse { get; set; }

        public Container(string name) : base(name)
        {
        }

        public void ChildStopped(Node child, bool succeeded)
        {
            DoChildStopped(child, succeeded);
        }

        protected abstract void DoChildStopped(Node child, bool succeeded);
    }
}
