/*
 * Keeps the shared state of a recycling list: placeholderList with each row's offset, activeDeque
 * with the rows that hold live objects, and one stack of parked rows per object type. Initialize
 * runs once, from Awake or from the first SetAdapter, so the subclass's container exists before
 * any data arrives. Every scroll change calls UpdateRecycle. UpdateSlider is attached as the
 * adapter's listener and also runs once in SetAdapter. Rows travel between the cache stacks and
 * sliderRoot through TakeItemFromCache, PutItemIntoSlider and PutItemIntoCache.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Basics;

namespace SeldaDex.Widgets {
    /// <summary>
    /// A scrolling list on a ScrollRect that keeps live objects only for the rows near the
    /// viewport: rows leaving it are parked (inactive) by type under the cache root and reused. The
    /// subclasses lay the rows out along their axis.
    /// </summary>
    public abstract class BaseComplexListView : MonoBehaviour {
        public RectOffset paddingOffset = new RectOffset();

        protected ScrollRect scrollRect;
        protected RectTransform contentRoot;
        protected Transform cacheRoot;
        protected RectTransform sliderRoot;
        protected BaseAdapter baseAdapter;
        protected List<RecycleItemPlaceHolder> placeholderList = new List<RecycleItemPlaceHolder>();
        protected RecycleDeque activeDeque = new RecycleDeque();

        private Dictionary<int, Stack<RecycleItem>> itemCache = new Dictionary<int, Stack<RecycleItem>>();
        private bool isInitialized;

        private void Awake() {
            Initialize();
        }

        private void Initialize() {
            // SetAdapter can run before Awake, so both call this, and the flag keeps the scroll
            // listener from being added twice.
            if (isInitialized) {
                return;
            }
            isInitialized = true;
            scrollRect = GetComponent<ScrollRect>();
            contentRoot = scrollRect.content;
            InitializeContainer();
            scrollRect.onValueChanged.AddListener(position => UpdateRecycle());
        }

        public void SetAdapter(BaseAdapter adapter) {
            Initialize();
            baseAdapter = adapter;
            adapter.AttachListener(UpdateSlider);
            UpdateSlider();
        }

        protected abstract void InitializeContainer();

        protected abstract void UpdateRecycle();

        protected abstract void UpdateSlider();

        protected abstract void PutSliderIntoPosition(float targetOffset);

        /// <summary>The last placeholder that starts at or before pos (0 when there is none).</summary>
        protected int FindIndexByPosition(float pos) {
            // Example: with offsets 20, 130 and 220, pos 150 gives 1 and pos 10 gives 0.
            int index = 0;
            for (int i = 0; i < placeholderList.Count; i++) {
                if (placeholderList[i].itemOffset <= pos) {
                    index = i;
                }
                else {
                    // Offsets ascend, so no later placeholder can start at or before pos.
                    break;
                }
            }
            return index;
        }

        /// <summary>A parked row of the type, or a new one without an object.</summary>
        protected RecycleItem TakeItemFromCache(int objectType) {
            Stack<RecycleItem> stack;
            if (itemCache.TryGetValue(objectType, out stack) && stack.Count > 0) {
                return stack.Pop();
            }
            // The new row's itemObject is null, so the adapter's GetObject must create it.
            return new RecycleItem { itemType = objectType };
        }

        protected void PutItemIntoCache(RecycleItem item) {
            if (item == null) {
                return;
            }
            if (item.itemObject != null) {
                item.itemObject.SetActive(false);
                // A parked object is inactive and out of the layout group, so it no longer takes
                // space in the list.
                item.itemObject.transform.SetParent(cacheRoot, false);
            }
            Stack<RecycleItem> stack;
            if (!itemCache.TryGetValue(item.itemType, out stack)) {
                stack = new Stack<RecycleItem>();
                itemCache[item.itemType] = stack;
            }
            // Last in, first out: the most recently parked row of a type is the next one reused.
            stack.Push(item);
        }

        protected void PutItemIntoSlider(RecycleItem item, bool head) {
            if (item.itemObject == null) {
                return;
            }
            item.itemObject.transform.SetParent(sliderRoot, false);
            item.itemObject.SetActive(true);
            // Head rows go first among the siblings, so the layout order matches the deque order.
            if (head) {
                item.itemObject.transform.SetAsFirstSibling();
            }
            else {
                item.itemObject.transform.SetAsLastSibling();
            }
        }
    }
}
