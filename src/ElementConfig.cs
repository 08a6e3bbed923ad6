/// <summary>
/// Elements (0 none, 1-5) and element reactions (ids 0-13, the values of PersistDataService's
/// reaction tables): their names and the reaction strength.
/// </summary>
public static class ElementConfig {
    public const int ELEMENT_NONE = 0;

    public readonly static string[] elementShortNameList = new string[] { "无", "木", "水", "火", "土", "金" };

    public readonly static string[] elementLongNameList = new string[] { "无属性", "木属性", "水属性", "火属性", "土属性", "金属性" };

    public readonly static string[] reactionLongNameList = new string[] {
        "蔓生", "冻结", "震荡", "灼烧", "锋锐", "滋养", "潮汐", "焚风", "熔岩", "锻金", "融冰", "蒸发", "石化", "燃爆"
    };

    /// <summary>Each reaction level adds a quarter of the base reaction damage.</summary>
    public static float GetReactionMultiplier(int enhance) {
        return 1f + 0.25f * enhance;
    }
}
