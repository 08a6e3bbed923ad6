/*
 * Elements sit in a list as an implicit heap: the children of index i are at 2i+1 and 2i+2, and no
 * child ranks above its parent. Enqueue appends and sifts the new element up; Dequeue moves the
 * last element to the root and sifts it down. Both take logarithmic time in Count.
 */
using System.Collections.Generic;

namespace SeldaDex.Data {
    /// <summary>
    /// A binary heap: Dequeue gives the element the comparer ranks greatest. Elements that compare
    /// equal come out in no fixed order.
    /// </summary>
    public class PriorityQueue<T> {
        private List<T> heap = new List<T>();
        private IComparer<T> comparer;

        public PriorityQueue(IComparer<T> comparer) {
            this.comparer = comparer;
        }

        public int Count {
            get { return heap.Count; }
        }

        public void Clear() {
            heap.Clear();
        }

        public void Enqueue(T item) {
            heap.Add(item);
            int child = heap.Count - 1;
            while (child > 0) {
                int parent = (child - 1) / 2;
                // A tie also stops the climb, so an equal element never passes its parent.
                if (comparer.Compare(heap[child], heap[parent]) <= 0) {
                    break;
                }
                Swap(child, parent);
                child = parent;
            }
        }

        public T Dequeue() {
            // Count must be above zero: on an empty queue the list indexer throws here.
            T top = heap[0];
            int last = heap.Count - 1;
            // With one element, last is 0: the root is overwritten with itself and removed, and
            // the loop ends at once on the empty list.
            heap[0] = heap[last];
            heap.RemoveAt(last);
            int parent = 0;
            while (true) {
                int left = parent * 2 + 1, right = left + 1, largest = parent;
                if (left < heap.Count && comparer.Compare(heap[left], heap[largest]) > 0) largest = left;
                if (right < heap.Count && comparer.Compare(heap[right], heap[largest]) > 0) largest = right;
                if (largest == parent) {
                    break;
                }
                Swap(parent, largest);
                parent = largest;
            }
            return top;
        }

        private void Swap(int a, int b) {
            T temp = heap[a];
            heap[a] = heap[b];
            heap[b] = temp;
        }
    }
}
