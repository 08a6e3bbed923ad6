/*
 * A plain pair of an actor's identifier and display name, set by the constructor and publicly
 * writable.
 */
namespace SeldaDex.DialogueSystem {
    public class DialogueActor {
        public string actorIdentifier;
        public string actorName;

        public DialogueActor(string id, string name) {
            actorIdentifier = id;
            actorName = name;
        }
    }
}
