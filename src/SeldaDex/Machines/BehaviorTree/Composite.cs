/*
 * Behavior-tree node that owns an ordered list of children and registers itself as each child's
 * parent when they come in through the constructor or AppendChild. SetupBody passes the same
 * TreeBody down to every child. Stopping notifies each child that this parent stopped before the
 * base stop logic runs. SearchNode resolves slash-separated name paths downward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SeldaDex.Machines.BehaviorTree
{
    public abstract class Composite : Container
    {
        protected List<Node> Children;

        public Composite(string name, Node[] children) : base(name)
        {
            Children = new List<Node>();
            if (children != null && children.Length > 0)
                for (var i = 0; i < children.Length; i++)
                {
                    // Each child gets this composite as parent before it is stored, so a null
                    // entry in the array throws here.
                    children[i].SetupParent(this);
                    Children.Add(children[i]);
                }
        }

        public override void SetupBody(TreeBody body)
        {
            base.SetupBody(body);
            for (var i = 0; i < Children.Count; i++) Children[i].SetupBody(body);
        }

        public virtual Composite AppendChild(Node child)
        {
            child.SetupParent(this);
            Children.Add(child);
            return this;
        }

        public virtual Composite RemoveChild(Node child)
        {
            // The child is cleaned up even when it is not in the list, since the result of Remove
            // is ignored.
            child.CleanUp();
            Children.Remove(child);
            return this;
        }

        public virtual Composite ClearChildren()
        {
            for (var i = 0; i < Children.Count; i++) Children[i].CleanUp();
            Children.Clear();
            return this;
        }

        public abstract void StopLowerPriorityChildrenForChild(Node child, bool immediateRestart);

        protected override void Stopped(bool success)
        {
            for (var i = 0; i < Children.Count; i++) Children[i].ParentCompositeStopped(this);
            base.Stopped(success);
        }

        public override T SearchNode<T>(string path)
        {
            if (Name.Equals(path))
            {
                if (this is T) return this as T;
            }
            else
            {
                // A path such as "root/a/b" that starts with this node's name "root" goes on as
                // "a/b" in the children, and the first child that returns a match wins.
                var index = path.IndexOf("/");
                var curr = path.Substring(0, index >= 0 ? index : 0);
                if (Name.Equals(curr))
                {
                    var rest = path.Substring(index + 1);
                    T found = null;
                    for (var i = 0; i < Children.Count; i++)
                    {
                        found = Children[i].SearchNode<T>(rest);
                        if (found != null)
                            break;
                    }

                    return found;
                }

                // A bare name with no slash that is not this node's own name is passed unchanged
                // to every child, so it can match any descendant; a slashed path whose first
                // segment differs returns null.
                if (index < 0)
                {
                    T found = null;
                    for (var i = 0; i < Children.Count; i++)
                    {
                        found = Children[i].SearchNode<T>(path);
                        if (found != null)
                            break;
                    }

                    return found;
                }
            }

            return null;
        }
    }
}
