/*
 * All three builders make a NodeOperate broadcast whose content names the operation, NodeActivate,
 * NodeComplete or NodeSkip, and whose extras carry the plot as PlotIdentifier and the node number
 * as NodeIdentifier.
 */
using SeldaDex.Services.Broadcast;

namespace SeldaDex.DialogueSystem {
    /// <summary>Builds the "NodeOperate" broadcasts that move a story along.</summary>
    public static class DialogueSystem {
        public static BroadcastInformation GetNodeActivateBroadcast(string plot, int node) {
            return GetNodeBroadcast("NodeActivate", plot, node);
        }

        public static BroadcastInformation GetNodeCompleteBroadcast(string plot, int node) {
            return GetNodeBroadcast("NodeComplete", plot, node);
        }

        public static BroadcastInformation GetNodeSkipBroadcast(string plot, int node) {
            return GetNodeBroadcast("NodeSkip", plot, node);
        }

        private static BroadcastInformation GetNodeBroadcast(string content, string plot, int node) {
            BroadcastInformation info = BroadcastInformation.CreateInformation("NodeOperate", content);
            info.PutStringExtra("PlotIdentifier", plot);
            // Receivers read these back with GetStringExtra and GetIntegerExtra; a node that is
            // absent reads as 0.
            info.PutIntegerExtra("NodeIdentifier", node);
            return info;
        }
    }
}
