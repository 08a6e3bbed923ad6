/// <summary>Upgrade types, in the order of the upgrade name and info lists of GlobalConfigs.</summary>
public enum ENUM_PLAYER_UPGRADE_TYPE {
    HEALTH,
    MAGIC_REGEN,
    PHY_SHIELD,
    MAG_SHIELD,
    PHY_RESIST,
    MAG_RESIST,
    REACT_LEVEL,
    MOVE_SPEED,
    DAMAGE,
    DODGE_COOLDOWN,
    HIT_HEALTH
}
