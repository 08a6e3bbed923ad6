using System.Collections.Generic;
using SeldaDex.Basics;
using SeldaDex.Components;
using SeldaDex.Services;
using SeldaDex.Services.Events;

namespace SeldaDex.Views {
    /// <summary>
    /// A window: registered with WindowManager when it awakes, then hidden until requested. A show
    /// runs BeforeWindowShow, BeforeUpdate and UpdateViews, OnBeforeShow and OnAfterShow, and holds
    /// the request's parameters as callback data; DismissWindow hides it and sends what is left of
    /// that data back to the requester as a "CallbackWindow" event. A window destroyed with its
    /// scene while shown still runs its hide steps, so what its show began (a pause) is undone.
    /// </summary>
    public class ViewWindow : BaseView {
        public string viewName;
        public string viewCategory;
        public bool isStaticWindow;

        protected Dictionary<string, object> callbackData = new Dictionary<string, object>();
        private string sourceTag;
        private bool isShown;

        internal override void OnFrameworkAwake() {
            base.OnFrameworkAwake();
            WindowManager.RegisterWindow(new WindowInfo(this, isStaticWindow));
            gameObject.SetActive(false);
        }

        internal void ShowWindow(string source, Dictionary<string, object> windowParams) {
            sourceTag = source;
            isShown = true;
            callbackData = windowParams != null ? new Dictionary<string, object>(windowParams) : new Dictionary<string, object>();
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
            BeforeWindowShow();
            RefreshViews();
            ShowView(true);
        }

        /// <summary>Reads the request's parameters; runs before the first update of the views.</summary>
        protected virtual void BeforeWindowShow() { }

        protected T ExcludeCallbackData<T>(string key) {
            object value;
            if (callbackData.TryGetValue(key, out value)) {
                callbackData.Remove(key);
                if (value is T) {
                    return (T)value;
                }
            }
            return default(T);
        }

        protected void IncludeCallbackData(string key, object value) {
            callbackData[key] = value;
        }

        protected void DismissWindow() {
            isShown = false;
            HideView(true);
            WindowManager.HideWindow(this);
            EventMessage message = new EventMessage(EventType.Callback, "CallbackWindow", callbackData);
            message.PutExtra("WindowIdentifier", identifier.ObjectID);
            callbackData = new Dictionary<string, object>();
            eventService.SendEvent(sourceTag, message);
        }

        protected override void Release() {
            if (isShown) {
                isShown = false;
                HideView(true);
            }
            base.Release();
        }
    }
}
