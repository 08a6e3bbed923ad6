/*
 * Thin wrappers that send a message to Unity's console at log, warning or error level.
 */
using UnityEngine;

namespace SeldaDex.Utils {
    public static class LogUtils {
        public static void LogNotice(string message) {
            Debug.Log(message);
        }

        public static void LogWarning(string message) {
            Debug.LogWarning(message);
        }

        public static void LogError(string message) {
            Debug.LogError(message);
        }
    }
}
