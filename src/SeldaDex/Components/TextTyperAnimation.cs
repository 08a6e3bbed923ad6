/*
 * Types a string into a UI Text with a DOTween DOText tween. PlayText stores the string, empties
 * the Text and plays forward; durationTime acts as a per-character time, and OnAfterAnimate writes
 * the full string once the animation ends.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace SeldaDex.Components {
    public class TextTyperAnimation : AbstractAnimation {
        private Text contentText;

        /// <summary>
        /// Passed to DOText so rich-text tags are handled as markup instead of being typed out.
        /// </summary>
        public bool isRichText;
        private string contentStr;

        public TextTyperAnimation(Text text) {
            this.contentText = text;
        }
        
        protected override void InitiateAnimation(bool isForward){
            this.animSequence = DOTween.Sequence();
            // Total time grows with length: a durationTime of 0.05 and a 20-character string give
            // 1 second.
            this.animSequence.Append(contentText
                                        .DOText(contentStr, durationTime * contentStr.Length, isRichText)
                                        .SetEase(Ease.Linear));
        }
        
        protected override void OnAfterAnimate() {
            base.OnAfterAnimate();
            this.contentText.text = this.contentStr;
        }

        /// <summary>play typing animation for contentText</summary>
        /// <param name="str">content string</param>
        /// <param name="onAfter">call after this animation</param>
        /// <param name="onBefore">call before this animation</param>
        public void PlayText(string str, Action onAfter = null, Action onBefore = null){
            this.contentStr = str;
            // DOText types from the current text, so clearing it first makes the typing start from
            // nothing.
            this.contentText.text = string.Empty;
            base.Play(true, onAfter, onBefore);
        }
    }
}
