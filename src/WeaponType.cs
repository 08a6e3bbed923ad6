/// <summary>Weapon type ids as monster data names them; the same ids as WeaponConfig.WEAPON_TYPE_*.</summary>
public static class WeaponType {
    /// <summary>
    /// Each is a const, so it can serve as a case label in a switch on a weapon type.
    /// </summary>
    public const int SWORD = WeaponConfig.WEAPON_TYPE_SWORD;
    public const int CLAYMORE = WeaponConfig.WEAPON_TYPE_CLAYMORE;
    public const int POLEARM = WeaponConfig.WEAPON_TYPE_POLEARM;
    public const int HAMMER = WeaponConfig.WEAPON_TYPE_HAMMER;
    public const int AUTOGUN = WeaponConfig.WEAPON_TYPE_AUTOGUN;
    public const int SEMIGUN = WeaponConfig.WEAPON_TYPE_SEMIGUN;
    public const int SHOTGUN = WeaponConfig.WEAPON_TYPE_SHOTGUN;
    public const int GRENADE = WeaponConfig.WEAPON_TYPE_GRENADE;
    public const int HANDWAND = WeaponConfig.WEAPON_TYPE_HANDWAND;
    /// <summary>
    /// MAGEWAND maps to WEAPON_TYPE_MAGICWAND; the names differ here.
    /// </summary>
    public const int MAGEWAND = WeaponConfig.WEAPON_TYPE_MAGICWAND;
    public const int STAVES = WeaponConfig.WEAPON_TYPE_STAVES;
    public const int LONGWAND = WeaponConfig.WEAPON_TYPE_LONGWAND;
    /// <summary>
    /// CERBERUS and BARLOG drop the _CLAW and _ARM endings of their WeaponConfig names.
    /// </summary>
    public const int CERBERUS = WeaponConfig.WEAPON_TYPE_CERBERUS_CLAW;
    public const int BARLOG = WeaponConfig.WEAPON_TYPE_BARLOG_ARM;
    public const int ABYSS_CLAW = WeaponConfig.WEAPON_TYPE_ABYSS_CLAW;
    public const int ABYSS_SWORD = WeaponConfig.WEAPON_TYPE_ABYSS_SWORD;
}
