namespace SeldaDex {
    public static class CommonConfigs {
        /// <summary>Screen width against the 1920-pixel reference layout.</summary>
        public static float GUI_ANCHORED_RATIO = 1f;
    }
}
