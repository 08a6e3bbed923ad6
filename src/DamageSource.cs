/// <summary>
/// Damage sources as the stage code names them, on the codes of ENUM_DAMAGE_SOURCE: a player's
/// own hit, a monster's bullet turned against a monster, and a player-set area release.
/// </summary>
public enum DamageSource {
    DirectApproach = (int)ENUM_DAMAGE_SOURCE.PLAYER,
    BulletReflect = (int)ENUM_DAMAGE_SOURCE.MONSTER,
    AreaRelease = (int)ENUM_DAMAGE_SOURCE.AOE_PLAYER
}
