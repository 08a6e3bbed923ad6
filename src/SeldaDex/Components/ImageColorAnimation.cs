/*
 * Animates a UI Image's color linearly toward one of two endpoints set by SetupColor, over the
 * inherited durationTime.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace SeldaDex.Components {
    public class ImageColorAnimation : AbstractAnimation {
        protected Image animateImage;
        /// <summary>
        /// Until SetupColor is called both endpoints are default(Color), which is transparent
        /// black.
        /// </summary>
        protected Color startColor, completeColor;

        public ImageColorAnimation(Image image) {
            this.animateImage = image;
        }

        public void SetupColor(Color start, Color complete) {
            this.startColor = start;
            this.completeColor = complete;
        }

        /// <summary>
        /// Forward targets completeColor and backward targets startColor; DOColor starts from the
        /// image's current color, not from the other endpoint.
        /// </summary>
        protected override void InitiateAnimation(bool isForward) {
            this.animSequence = DOTween.Sequence();
            this.animSequence.Append(animateImage
                                        .DOColor( isForward ? completeColor : startColor, durationTime)
                                        .SetEase(Ease.Linear));
        }
    }
}
