using UnityEngine;

namespace SeldaDex.Utils {
    public static class ResourceUtils {
        /// <summary>Loads from Resources; logs and returns null when nothing is there.</summary>
        public static T LoadResource<T>(string path) where T : Object {
            T asset = Resources.Load<T>(path);
            if (asset == null) {
                LogUtils.LogError("Resource not found: " + path);
            }
            return asset;
        }
    }
}
