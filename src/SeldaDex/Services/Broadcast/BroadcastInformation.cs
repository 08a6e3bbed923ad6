/*
 * Extras live in one dictionary keyed by name, so a key holds one value of any type and a later
 * Put replaces it. The typed getters check the stored type rather than convert: a value stored
 * with PutIntegerExtra reads as 0f through GetFloatExtra, and a string reads as null through
 * GetComplexExtra of an unrelated class.
 */
using System.Collections.Generic;

namespace SeldaDex.Services.Broadcast {
    /// <summary>
    /// One broadcast: an action (the channel receivers filter on), a content (what happened) and
    /// named extras.
    /// </summary>
    public class BroadcastInformation {
        public string BroadcastAction { get; private set; }
        public string BroadcastContent { get; private set; }

        private Dictionary<string, object> extras = new Dictionary<string, object>();

        public BroadcastInformation(string action, string content) {
            BroadcastAction = action;
            BroadcastContent = content;
        }

        /// <summary>
        /// The content may be left out and then stays null.
        /// </summary>
        public static BroadcastInformation CreateInformation(string action, string content = null) {
            return new BroadcastInformation(action, content);
        }

        public void PutStringExtra(string key, string value) { extras[key] = value; }
        public void PutIntegerExtra(string key, int value) { extras[key] = value; }
        public void PutFloatExtra(string key, float value) { extras[key] = value; }
        public void PutComplexExtra(string key, object value) { extras[key] = value; }

        /// <summary>A missing extra reads as null, 0 or 0f.</summary>
        public string GetStringExtra(string key) { return GetComplexExtra<string>(key); }

        public int GetIntegerExtra(string key) {
            return extras.TryGetValue(key, out object v) && v is int i ? i : 0;
        }

        public float GetFloatExtra(string key) {
            return extras.TryGetValue(key, out object v) && v is float f ? f : 0f;
        }

        public T GetComplexExtra<T>(string key) where T : class {
            // Value types can't be read here, since T must be a class; the int and float getters
            // cover those.
            return extras.TryGetValue(key, out object v) ? v as T : null;
        }
    }
}
