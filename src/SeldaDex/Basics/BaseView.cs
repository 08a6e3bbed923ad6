/*
 * In OnFrameworkAwake the view subscribes HandleEvent under its identifier's TagName, and Release
 * removes that same subscription, so subclasses only override the hooks. ShowView runs
 * OnBeforeShow, fades to alpha 1 and then calls OnAfterShow; HideView fades to 0 and then calls
 * OnAfterHide. Only one fade runs at a time: a new request stops the running coroutine, whose
 * callback then never fires, and the new fade starts from whatever alpha was reached.
 */
using System.Collections;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Services.Events;

namespace SeldaDex.Basics {
    /// <summary>
    /// A widget that receives the events addressed to its identifier.TagName in HandleEvent, and
    /// shows or hides itself (a fade of its CanvasGroup on unscaled time; the object stays active).
    /// </summary>
    public abstract class BaseView : BaseWidget {
        // 显隐动画时长（秒）
        private const float VIEW_FADE_TIME = 0.25f;

        private CanvasGroup viewGroup;
        private Coroutine fadeRoutine;

        public bool isVisible { get; private set; } = true;

        public bool IsAnimating { get; private set; }

        /// <summary>Frame time that goes on while the game is paused.</summary>
        protected float activeDeltaTime {
            get { return Time.unscaledDeltaTime; }
        }

        protected EventService eventService {
            get { return ServiceProvider.Instance.ProvideService<EventService>("EventService"); }
        }

        internal override void OnFrameworkAwake() {
            base.OnFrameworkAwake();
            eventService.RegisterReceiver(identifier.TagName, HandleEvent);
        }

        protected virtual void HandleEvent(EventMessage e) { }

        protected virtual void OnBeforeShow() { }

        protected virtual void OnAfterShow() { }

        protected virtual void OnAfterHide() { }

        public void ShowView(bool immediate) {
            OnBeforeShow();
            isVisible = true;
            FadeTo(1f, immediate, OnAfterShow);
        }

        public void HideView(bool immediate) {
            isVisible = false;
            FadeTo(0f, immediate, OnAfterHide);
        }

        private void FadeTo(float alpha, bool immediate, System.Action onDone) {
            if (viewGroup == null) {
                viewGroup = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
            }
            // Clicks are blocked as soon as a hide begins and let through as soon as a show
            // begins, not when the fade ends.
            viewGroup.blocksRaycasts = alpha > 0f;
            if (fadeRoutine != null) {
                StopCoroutine(fadeRoutine);
                fadeRoutine = null;
            }
            // An inactive object can't start a coroutine, so it jumps to the end alpha and calls
            // the hook at once.
            if (immediate || !gameObject.activeInHierarchy) {
                viewGroup.alpha = alpha;
                IsAnimating = false;
                onDone();
            }
            else {
                fadeRoutine = StartCoroutine(FadeRoutine(alpha, onDone));
            }
        }

        private IEnumerator FadeRoutine(float alpha, System.Action onDone) {
            IsAnimating = true;
            float from = viewGroup.alpha;
            float timer = 0f;
            // Example: a fade from 0 to 1 with 0.1 s frames sets 0.4, then 0.8, then 1, because
            // Lerp clamps 1.2; the last value set is always the target.
            while (timer < VIEW_FADE_TIME) {
                timer += activeDeltaTime;
                viewGroup.alpha = Mathf.Lerp(from, alpha, timer / VIEW_FADE_TIME);
                yield return null;
            }
            IsAnimating = false;
            fadeRoutine = null;
            onDone();
        }

        protected override void Release() {
            eventService.UnregisterReceiver(identifier.TagName, HandleEvent);
            base.Release();
        }
    }
}
