using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SeldaDex.Basics {
    /// <summary>
    /// One row of a list: it loads once (ItemLoadViews, ItemPostLoad), knows its index in the list
    /// and tells the click callback that index when its Button is clicked.
    /// </summary>
    public class BaseItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        protected int itemIndex;
        private Action<int> clickCallback;
        private bool isUpdatePending;

        private void Awake() {
            ItemLoadViews();
            ItemPostLoad();
        }

        protected virtual void ItemLoadViews() { }

        protected virtual void ItemPostLoad() {
            Button button = GetComponent<Button>();
            if (button != null) {
                button.onClick.AddListener(OnItemClick);
            }
        }

        public void SetIndex(int index) {
            itemIndex = index;
        }

        public void OnClick(Action<int> callback) {
            clickCallback = callback;
        }

        private void OnItemClick() {
            clickCallback?.Invoke(itemIndex);
        }

        public virtual void UpdateViews() { }

        /// <summary>Refreshes the views at the end of the frame the item is shown in.</summary>
        public void NotifyUpdate() {
            isUpdatePending = true;
        }

        private void LateUpdate() {
            if (isUpdatePending) {
                isUpdatePending = false;
                UpdateViews();
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        protected T FindComponent<T>(string childPath) {
            Transform child = transform.Find(childPath);
            return child != null ? child.GetComponent<T>() : default(T);
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }
    }
}
