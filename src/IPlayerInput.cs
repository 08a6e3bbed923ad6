/*
 * Declares what one input source must answer: a refresh call, each stick axis in a plain and a raw
 * form, dodge, interact and both attack buttons, left and right weapon switches, and UI confirm,
 * exit and arrow input.
 */
using UnityEngine;

/// <summary>A source of the player's input, read once a frame by InputManager.</summary>
public interface IPlayerInput {
    void UpdateInput();
    Vector2 LeftAxisInput();
    Vector2 LeftRawAxisInput();
    Vector2 RightAxisInput();
    Vector2 RightRawAxisInput();
    bool DodgeKeyDown();
    bool InteractKeyDown();
    bool InteractKeyPress();
    bool InteractKeyUp();
    bool LeftAttackDown();
    bool LeftAttackPress();
    bool LeftAttackUp();
    bool RightAttackDown();
    bool RightAttackPress();
    bool RightAttackUp();
    bool LeftSwitch();
    bool RightSwitch();
    bool UIConfirm();
    bool UIExit();
    Vector2Int UIArrow();
}
