/*
 * A plain pair of a location's identifier and display name, set by the constructor and publicly
 * writable.
 */
namespace SeldaDex.DialogueSystem {
    public class DialogueLocation {
        public string locationIdentifier;
        public string locationName;

        public DialogueLocation(string id, string name) {
            locationIdentifier = id;
            locationName = name;
        }
    }
}
