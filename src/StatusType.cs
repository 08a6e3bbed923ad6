/// <summary>What a plain hit takes away: health, with no element.</summary>
public static class StatusType {
    public const int HP = ElementConfig.ELEMENT_NONE;
}
