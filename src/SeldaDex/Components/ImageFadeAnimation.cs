/*
 * Animates a UI Image's alpha linearly toward one of two values set by SetupAlpha, over the
 * inherited durationTime.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace SeldaDex.Components {
    public class ImageFadeAnimation : AbstractAnimation {
        protected Image animateImage;
        /// <summary>
        /// Until SetupAlpha is called both values are 0, so either direction fades the image to
        /// fully transparent.
        /// </summary>
        protected float startAlpha, completeAlpha;

        public ImageFadeAnimation(Image image) {
            this.animateImage = image;
        }

        public void SetupAlpha(float start, float complete) {
            this.startAlpha = start;
            this.completeAlpha = complete;
        }

        /// <summary>
        /// Forward targets completeAlpha and backward targets startAlpha; DOFade starts from the
        /// image's current alpha.
        /// </summary>
        protected override void InitiateAnimation(bool isForward) {
            this.animSequence = DOTween.Sequence();
            this.animSequence.Append(animateImage
                                        .DOFade( isForward ? completeAlpha : startAlpha, durationTime)
                                        .SetEase(Ease.Linear));
        }
    }
}
