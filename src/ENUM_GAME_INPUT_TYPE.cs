/// <summary>Input types, in the order of GlobalConfigs.GameInputTypeNameList.</summary>
public enum ENUM_GAME_INPUT_TYPE {
    KEYBOARD,
    GAMEPAD,
    VIRTUAL,
    AUTOLOCK
}
