/// <summary>
/// Weapon types and their tables. Every list is indexed by weapon type (0-15): the player's
/// weapons 0-11, then the monsters' own weapons.
/// </summary>
public static class WeaponConfig {
    public const int WEAPON_TYPE_SWORD = 0;
    public const int WEAPON_TYPE_CLAYMORE = 1;
    public const int WEAPON_TYPE_POLEARM = 2;
    public const int WEAPON_TYPE_HAMMER = 3;
    public const int WEAPON_TYPE_AUTOGUN = 4;
    public const int WEAPON_TYPE_SEMIGUN = 5;
    public const int WEAPON_TYPE_SHOTGUN = 6;
    public const int WEAPON_TYPE_GRENADE = 7;
    public const int WEAPON_TYPE_HANDWAND = 8;
    public const int WEAPON_TYPE_MAGICWAND = 9;
    public const int WEAPON_TYPE_STAVES = 10;
    public const int WEAPON_TYPE_LONGWAND = 11;
    public const int WEAPON_TYPE_CERBERUS_CLAW = 12;
    public const int WEAPON_TYPE_BARLOG_ARM = 13;
    public const int WEAPON_TYPE_ABYSS_CLAW = 14;
    public const int WEAPON_TYPE_ABYSS_SWORD = 15;

    // 怪物专属武器
    public const int WEAPON_SLASH = WEAPON_TYPE_ABYSS_SWORD;
    public const int WEAPON_FIRE_PILLAR = WEAPON_TYPE_ABYSS_CLAW;
    public const int WEAPON_BARLOG_LYY = WEAPON_TYPE_BARLOG_ARM;
    public const int WEAPON_BARLOG_NAIL = -1;

    /// <summary>The area spells of the wands that cast one.</summary>
    public enum MagicWeapon {
        TORNADO = WEAPON_TYPE_STAVES,
        BOMBARD = WEAPON_TYPE_LONGWAND
    }

    public readonly static string[] weaponNameList = new string[] {
        "单手剑", "双手剑", "长枪", "战锤", "自动枪", "半自动枪", "霰弹枪", "榴弹枪",
        "短杖", "法杖", "长杖", "长法杖", "利爪", "魔臂", "深渊之爪", "深渊之剑"
    };

    // 攻击间隔（秒）
    public readonly static float[] weaponAttackDelay = new float[] {
        0.4f, 0.9f, 0.7f, 1.0f, 0.1f, 0.3f, 0.8f, 1.0f,
        0.3f, 0.5f, 1.2f, 1.5f, 1.0f, 1.5f, 1.2f, 1.2f
    };

    // 基础伤害
    public readonly static float[] weaponBaseDamageList = new float[] {
        10f, 18f, 14f, 22f, 4f, 8f, 5f, 16f,
        6f, 10f, 12f, 20f, 15f, 25f, 20f, 25f
    };

    // 每级升级的伤害增幅
    public readonly static float[] weaponUpgradeRatioList = new float[] {
        0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f,
        0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f
    };

    // 魔力消耗，只有法杖消耗魔力
    public readonly static float[] weaponManaCostList = new float[] {
        0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f,
        5f, 8f, 15f, 20f, 0f, 0f, 0f, 0f
    };

    public static bool CheckCloseWeapon(int type) {
        return type >= WEAPON_TYPE_SWORD && type <= WEAPON_TYPE_HAMMER;
    }

    public static bool CheckGunWeapon(int type) {
        return type >= WEAPON_TYPE_AUTOGUN && type <= WEAPON_TYPE_GRENADE;
    }

    public static bool CheckMagicWeapon(int type) {
        return type >= WEAPON_TYPE_HANDWAND && type <= WEAPON_TYPE_LONGWAND;
    }

    /// <summary>The wands that shoot a bullet rather than cast an area.</summary>
    public static bool CheckMagicShootWeapon(int type) {
        return type == WEAPON_TYPE_HANDWAND || type == WEAPON_TYPE_MAGICWAND;
    }

    /// <summary>Weapons that fire at once: the guns and the shooting wands.</summary>
    public static bool CheckShootWeapon(int type) {
        return CheckGunWeapon(type) || CheckMagicShootWeapon(type);
    }

    /// <summary>The test version offers the close weapons and the guns only.</summary>
    public static bool CheckWeaponByVersion(int type) {
        return !GlobalConfigs.IsTestVersion() || CheckCloseWeapon(type) || CheckGunWeapon(type);
    }

    /// <summary>The reach of a close weapon; 0 for the others.</summary>
    public static float GetCloseRadiusByType(int type) {
        switch (type) {
            case WEAPON_TYPE_SWORD: return 2.0f;
            case WEAPON_TYPE_CLAYMORE: return 2.4f;
            case WEAPON_TYPE_POLEARM: return 3.2f;
            case WEAPON_TYPE_HAMMER: return 2.4f;
            case WEAPON_TYPE_CERBERUS_CLAW: return 1.0f;
            case WEAPON_TYPE_BARLOG_ARM: return 3.6f;
            case WEAPON_TYPE_ABYSS_SWORD: return 3.2f;
            default: return 0f;
        }
    }
}
