namespace SeldaDex.DialogueSystem {
    /// <summary>Node type codes; nodes store them as plain ints.</summary>
    public static class ScenarioType {
        public const int SAY = 0;
    }
}
