using System;
using System.Collections.Generic;
using SeldaDex.Services.Events;

namespace SeldaDex.Services {
    /// <summary>
    /// Delivers an EventMessage to the one receiver registered under a tag (a view's
    /// identifier.TagName), such as the callback of a window to the view that asked for it.
    /// </summary>
    public class EventService : EmptyService {
        private Dictionary<string, Action<EventMessage>> receivers = new Dictionary<string, Action<EventMessage>>();

        public void RegisterReceiver(string tag, Action<EventMessage> receiver) {
            receivers[tag] = receiver;
        }

        public void UnregisterReceiver(string tag, Action<EventMessage> receiver) {
            if (receivers.TryGetValue(tag, out Action<EventMessage> current) && current == receiver) {
                receivers.Remove(tag);
            }
        }

        /// <summary>Returns false when nobody is registered under the tag.</summary>
        public bool SendEvent(string tag, EventMessage e) {
            if (tag != null && receivers.TryGetValue(tag, out Action<EventMessage> receiver)) {
                receiver(e);
                return true;
            }
            return false;
        }
    }
}
