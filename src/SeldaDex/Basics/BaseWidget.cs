using UnityEngine;

namespace SeldaDex.Basics {
    /// <summary>
    /// A BaseObject with views: it loads once with PreLoad, LoadMembers, LoadViews and PostLoad,
    /// and refreshes with BeforeUpdate and UpdateViews. Widgets below it load before it does, so its
    /// PostLoad can use them.
    /// </summary>
    public abstract class BaseWidget : BaseObject {
        private bool isLoaded;

        public RectTransform viewTransform {
            get { return transform as RectTransform; }
        }

        internal override void OnFrameworkAwake() {
            BaseWidget[] widgets = GetComponentsInChildren<BaseWidget>(true);
            for (int i = widgets.Length - 1; i >= 0; i--) {
                widgets[i].LoadWidget();
            }
        }

        private void LoadWidget() {
            if (isLoaded) {
                return;
            }
            isLoaded = true;
            PreLoad();
            LoadMembers();
            LoadViews();
            PostLoad();
        }

        protected virtual void PreLoad() { }

        protected virtual void LoadMembers() { }

        protected virtual void LoadViews() { }

        protected virtual void PostLoad() { }

        protected virtual void BeforeUpdate() { }

        public virtual void UpdateViews() { }

        protected void RefreshViews() {
            BeforeUpdate();
            UpdateViews();
        }

        /// <summary>Refreshes the views on the next frame.</summary>
        public void NotifyUpdate() {
            ExecuteNext(RefreshViews);
        }

        protected GameObject FindGameObject(string childPath) {
            Transform child = transform.Find(childPath);
            return child != null ? child.gameObject : null;
        }
    }
}
