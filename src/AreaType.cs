/// <summary>Warning area shapes of AreaIndicator.</summary>
public static class AreaType {
    public const int Aura = AreaIndicator.ENUM_ARAE_TYPE_CIRCLE;
    public const int Sector = AreaIndicator.ENUM_ARAE_TYPE_FAN;
}
