namespace SeldaDex.Utils {
    public static class TextUtils {
        /// <summary>False for null and for the empty string.</summary>
        public static bool HasData(this string text) {
            return !string.IsNullOrEmpty(text);
        }
    }
}
