using UnityEngine;

namespace SeldaDex.Utils {
    public static class NumberUtils {
        /// <summary>An integer from min to max, both ends included.</summary>
        public static int RandomInteger(int max, int min = 0) {
            return Random.Range(min, max + 1);
        }

        /// <summary>A float from min to max.</summary>
        public static float RandomFloat(float max, float min = 0) {
            return Random.Range(min, max);
        }

        /// <summary>A random point inside the unit circle.</summary>
        public static Vector2 RandomVector2() {
            return Random.insideUnitCircle;
        }
    }
}
