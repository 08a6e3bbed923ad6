namespace SeldaDex.Services.Events {
    /// <summary>Event type codes; the callback processors compare them with plain ints.</summary>
    public static class EventType {
        public const int Common = 0;
        public const int Callback = 1;
    }
}
