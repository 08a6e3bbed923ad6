namespace SeldaDex.Widgets {
    /// <summary>Where a row of a list view lies along the scroll axis, and its type.</summary>
    public class RecycleItemPlaceHolder {
        public float itemSize;
        public float itemOffset;
        public int itemType;
    }
}
