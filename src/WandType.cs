/// <summary>Wand ids: the two shooting wands and the area wand.</summary>
public static class WandType {
    public const int Star = WeaponConfig.WEAPON_TYPE_HANDWAND;
    public const int Spark = WeaponConfig.WEAPON_TYPE_MAGICWAND;
    public const int Wind = WeaponConfig.WEAPON_TYPE_STAVES;
}
