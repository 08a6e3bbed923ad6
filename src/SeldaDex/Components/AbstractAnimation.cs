using System;

using DG.Tweening;

namespace SeldaDex.Components {
    /// <summary>
    /// A tween-driven animation of the interface: Play kills a running sequence, builds a new one
    /// through InitiateAnimation and calls back before and after it. Interface animations run on
    /// unscaled time, so they go on while the game is paused.
    /// </summary>
    public abstract class AbstractAnimation {
        protected float durationTime;
        protected Sequence animSequence;

        public bool IsPlaying {
            get { return animSequence != null && animSequence.IsActive(); }
        }

        public void SetupDuration(float seconds) {
            this.durationTime = seconds;
        }

        protected abstract void InitiateAnimation(bool isForward);

        protected virtual void OnBeforeAnimate() { }

        protected virtual void OnAfterAnimate() { }

        public void Play(bool isForward, Action onAfter = null, Action onBefore = null) {
            Stop(false);
            onBefore?.Invoke();
            OnBeforeAnimate();
            InitiateAnimation(isForward);
            animSequence.SetUpdate(true);
            animSequence.OnComplete(() => {
                OnAfterAnimate();
                onAfter?.Invoke();
            });
        }

        /// <summary>Stops the running sequence; with complete, it jumps to its end first.</summary>
        public void Stop(bool complete) {
            if (animSequence != null && animSequence.IsActive()) {
                animSequence.Kill(complete);
            }
        }
    }
}
