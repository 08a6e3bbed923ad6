using UnityEngine;

namespace SeldaDex.Widgets {
    /// <summary>A live row of a list view: its index and its object (null until the adapter makes one).</summary>
    public class RecycleItem {
        public int itemIndex;
        public int itemType;
        public GameObject itemObject;
    }
}
