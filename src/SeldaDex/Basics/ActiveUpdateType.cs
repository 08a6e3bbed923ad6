namespace SeldaDex.Basics {
    /// <summary>
    /// Update slots for BaseObject.RegisterUpdateFunction: EARLY runs before every OnUpdate of the
    /// frame, FINAL after them.
    /// </summary>
    public static class ActiveUpdateType {
        public const int EARLY = 0;
        public const int FINAL = 1;
    }
}
