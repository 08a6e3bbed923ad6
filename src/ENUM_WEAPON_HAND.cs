/// <summary>
/// The hand a weapon is held in: LEFT is 0 and RIGHT is 1.
/// </summary>
public enum ENUM_WEAPON_HAND {
    LEFT,
    RIGHT
}
