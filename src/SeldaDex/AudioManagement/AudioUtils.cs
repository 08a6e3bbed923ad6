using UnityEngine;

namespace SeldaDex.AudioManagement {
    public static class AudioUtils {
        /// <summary>Silence (linear 0) is -80 dB, the bottom of a mixer's range.</summary>
        public static float LinearToDecibel(float linear) {
            return linear > 0.0001f ? 20f * Mathf.Log10(linear) : -80f;
        }

        public static float DecibelToLinear(float decibel) {
            return decibel <= -80f ? 0f : Mathf.Pow(10f, decibel / 20f);
        }
    }
}
