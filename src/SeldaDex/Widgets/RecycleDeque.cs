/*
 * A list used as a double-ended queue: the head is index 0 and the tail the last index. Head
 * operations shift every element, so they cost time in proportion to Count.
 */
using System.Collections.Generic;

namespace SeldaDex.Widgets {
    /// <summary>The live rows of a list view in index order; taking from an empty end gives null.</summary>
    public class RecycleDeque {
        private List<RecycleItem> items = new List<RecycleItem>();

        public int Count {
            get { return items.Count; }
        }

        public RecycleItem this[int index] {
            get { return items[index]; }
        }

        public RecycleItem PeekHead() {
            return items.Count > 0 ? items[0] : null;
        }

        public RecycleItem PeekTail() {
            return items.Count > 0 ? items[items.Count - 1] : null;
        }

        public RecycleItem DequeueHead() {
            RecycleItem item = PeekHead();
            if (item != null) {
                // A null row reads the same as an empty end and is never removed here, so only
                // non-null rows should be enqueued.
                items.RemoveAt(0);
            }
            return item;
        }

        public RecycleItem DequeueTail() {
            RecycleItem item = PeekTail();
            if (item != null) {
                items.RemoveAt(items.Count - 1);
            }
            return item;
        }

        public void EnqueueHead(RecycleItem item) {
            items.Insert(0, item);
        }

        public void EnqueueTail(RecycleItem item) {
            items.Add(item);
        }
    }
}
