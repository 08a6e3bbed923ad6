/// <summary>
/// Six notice popup kinds, numbered from 0 for MOVE up to 5 for MENU.
/// </summary>
public enum ENUM_STAGE_NOTICE_POPUP_TYPE {
    MOVE,
    ATK,
    SWAP,
    DODGE,
    INTERACT,
    MENU
}
