using System;
using UnityEngine;

namespace SeldaDex.Basics {
    /// <summary>
    /// The data of a list view: how many rows, their data, sizes and types, and the row object
    /// for an index (prev is a row to reuse, or null to make one).
    /// </summary>
    public abstract class BaseAdapter {
        private Action dataChangedListener;

        public abstract int GetCount();

        public abstract object GetItem(int index);

        public abstract int GetItemId(int index);

        public abstract GameObject GetObject(GameObject prev, int index);

        public abstract float GetObjectSize(int index);

        public abstract int GetObjectType(int index);

        public abstract int GetObjectTypeCount();

        /// <summary>Makes the attached list view rebuild its rows.</summary>
        public void NotifyDataChanged() {
            dataChangedListener?.Invoke();
        }

        internal void AttachListener(Action listener) {
            dataChangedListener = listener;
        }
    }
}
