/// <summary>Weapon types, the same ids as WeaponConfig.WEAPON_TYPE_*.</summary>
public enum ENUM_WEAPON_TYPE {
    SWORD,
    CLAYMORE,
    POLEARM,
    HAMMER,
    AUTOGUN,
    SEMIGUN,
    SHOTGUN,
    GRENADE,
    HANDWAND,
    MAGICWAND,
    STAVES,
    LONGWAND
}
