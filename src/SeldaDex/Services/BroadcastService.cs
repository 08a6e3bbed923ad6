using System;
using System.Collections.Generic;
using SeldaDex.Services.Broadcast;

namespace SeldaDex.Services {
    /// <summary>
    /// Sends a broadcast at once to every receiver whose filter names its action.
    /// </summary>
    public class BroadcastService : EmptyService {
        private class Receiver {
            public object owner;
            public BroadcastFilter filter;
            public Action<Broadcast.BroadcastInformation> callback;
        }

        private List<Receiver> receivers = new List<Receiver>();

        public void RegisterReceiver(object owner, BroadcastFilter filter, Action<Broadcast.BroadcastInformation> callback) {
            receivers.Add(new Receiver { owner = owner, filter = filter, callback = callback });
        }

        public void UnregisterReceivers(object owner) {
            receivers.RemoveAll(r => r.owner == owner);
        }

        /// <summary>
        /// Receivers are told in the order they registered. One that registers or leaves during the
        /// broadcast does not change who hears this one.
        /// </summary>
        public void BroadcastInformation(Broadcast.BroadcastInformation info) {
            foreach (Receiver r in receivers.ToArray()) {
                if (r.filter.Accepts(info.BroadcastAction) && receivers.Contains(r)) {
                    r.callback(info);
                }
            }
        }
    }
}
