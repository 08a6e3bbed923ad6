/// <summary>
/// Physical status ids of characters and their tables (indexed by id): how long each holds and the
/// name shown when it is imposed.
/// </summary>
public static class PhysicsStateConfigs {
    public const int P_STAT_DEFENDLESS = 0;
    public const int P_STAT_SLOW = 1;
    public const int P_STAT_KNOCKDOWN = 2;
    public const int P_STAT_FREEZE = 3;
    public const int P_STAT_WEAKNESS = 4;
    public const int P_STAT_ROOTED = 5;
    public const int P_STAT_FIXED = 6;

    // 持续时间（秒）
    public readonly static float[] physicStatusTimeList = new float[] { 5f, 3f, 1.5f, 3f, 5f, 3f, 3f };

    public readonly static string[] physicStatusNameList = new string[] { "破防", "减速", "击倒", "冰冻", "虚弱", "束缚", "石化" };
}
