/// <summary>Close weapon ids by reach: bare swing (the sword) and sword (the claymore).</summary>
public static class BladeType {
    public const int Barehanded = WeaponConfig.WEAPON_TYPE_SWORD;
    public const int Sword = WeaponConfig.WEAPON_TYPE_CLAYMORE;
}
