/*
 * Per-frame polling hub for the active input source. Each update it asks the IPlayerInput to
 * refresh, then copies its readings into two snapshot structs, one for gameplay and one for UI
 * navigation, which other code reads through the static Instance. Gameplay and UI reading can be
 * switched off separately, and a disabled side yields an all-zero snapshot rather than stale
 * values. Until SetupPlayerInput supplies a source, both snapshots keep their default, all-zero
 * contents.
 */
using UnityEngine;
using SeldaDex.Basics;

public class InputManager : BaseObject {

    /// <summary>
    /// The active device. SetupPlayerInput replaces it, so switching devices is a single assignment
    /// that takes effect on the next update.
    /// </summary>
    private IPlayerInput playerInput;
    private bool allowPlayerInput = true;
    private bool allowUIOperate = true;

    public static InputManager Instance { get; private set; }
    public PlayerInputData Data { get; private set; }
    public UIOperateData uiData { get; private set; }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Survives scene loads; Instance points at the most recently awakened manager.
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    public void SetupPlayerInput(IPlayerInput input)
    {
        playerInput = input;
    }

    public void SwitchPlayerInput(bool isOn)
    {
        allowPlayerInput = isOn;
    }

    public void SwitchUIOperate(bool isOn)
    {
        allowUIOperate = isOn;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (playerInput != null)
        {
            // Runs even when both switches are off, so the source keeps its own state current
            // while its readings are ignored.
            playerInput.UpdateInput();
            if (allowPlayerInput) {
                // A fresh struct is built each frame. Data is a value type, so readers get a copy
                // that later frames do not change.
                Data = new PlayerInputData {
                    leftAxis = playerInput.LeftAxisInput(),
                    leftRawAxis = playerInput.LeftRawAxisInput(),
                    rightAxis = playerInput.RightAxisInput(),
                    rightRawAxis = playerInput.RightRawAxisInput(),
                    dodgeDown = playerInput.DodgeKeyDown(),
                    interactDown = playerInput.InteractKeyDown(),
                    interactPress = playerInput.InteractKeyPress(),
                    interactUp = playerInput.InteractKeyUp(),
                    leftAttackDown = playerInput.LeftAttackDown(),
                    leftAttackPress = playerInput.LeftAttackPress(),
                    leftAttackUp = playerInput.LeftAttackUp(),
                    rightAttackDown = playerInput.RightAttackDown(),
                    rightAttackPress = playerInput.RightAttackPress(),
                    rightAttackUp = playerInput.RightAttackUp(),
                    leftSwitch = playerInput.LeftSwitch(),
                    rightSwitch = playerInput.RightSwitch()
                };
            }
            else {
                // Disabled gameplay input reads as neutral instead of keeping last frame's values,
                // so a held button does not stay pressed.
                Data = new PlayerInputData
                {
                    leftAxis = Vector2.zero,
                    leftRawAxis = Vector2.zero,
                    rightAxis = Vector2.zero,
                    rightRawAxis = Vector2.zero,
                    dodgeDown = false,
                    interactDown = false,
                    interactPress = false,
                    interactUp = false,
                    leftAttackDown = false,
                    leftAttackPress = false,
                    leftAttackUp = false,
                    rightAttackDown = false,
                    rightAttackPress = false,
                    rightAttackUp = false,
                    leftSwitch = false,
                    rightSwitch = false
                };
            }
            // The UI switch is independent of the gameplay switch, so menus can still be navigated
            // while gameplay input is off.
            if (allowUIOperate)
            {
                uiData = new UIOperateData
                {
                    uiConfirm = playerInput.UIConfirm(),
                    uiExit = playerInput.UIExit(),
                    uiArrow = playerInput.UIArrow(),
                };
            }
            else
            {
                uiData = new UIOperateData
                {
                    uiConfirm = false,
                    uiExit = false,
                    uiArrow = Vector2Int.zero
                };
            }
        }
    }

    public struct PlayerInputData
    {
        public Vector2 leftAxis;
        public Vector2 leftRawAxis;
        public Vector2 rightAxis;
        public Vector2 rightRawAxis;
        public bool dodgeDown;
        public bool interactDown;
        public bool interactPress;
        public bool interactUp;
        public bool leftAttackDown;
        public bool leftAttackPress;
        public bool leftAttackUp;
        public bool rightAttackDown;
        public bool rightAttackPress;
        public bool rightAttackUp;
        public bool leftSwitch;
        public bool rightSwitch;
    }

    public struct UIOperateData
    {
        public bool uiConfirm;
        public bool uiExit;
        public Vector2Int uiArrow;
    }
}
