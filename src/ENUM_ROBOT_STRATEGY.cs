/// <summary>
/// Three robot behaviour choices, IDLE, WANDER and PATROL, numbered 0 to 2.
/// </summary>
public enum ENUM_ROBOT_STRATEGY {
    IDLE,
    WANDER,
    PATROL
}
