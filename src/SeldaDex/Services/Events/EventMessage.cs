using System.Collections.Generic;

namespace SeldaDex.Services.Events {
    /// <summary>A message to one receiver: its type (EventType), content and named extras.</summary>
    public class EventMessage {
        public int Type;
        public string Content;

        private Dictionary<string, object> extras;

        public EventMessage(int type, string content, Dictionary<string, object> extras = null) {
            Type = type;
            Content = content;
            this.extras = extras ?? new Dictionary<string, object>();
        }

        public void PutExtra(string key, object value) { extras[key] = value; }

        /// <summary>A missing extra, or one of another type, reads as the default.</summary>
        public T GetExtra<T>(string key) {
            return extras.TryGetValue(key, out object v) && v is T t ? t : default(T);
        }
    }
}
