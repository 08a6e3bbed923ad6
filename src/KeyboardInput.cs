/*
 * Keyboard-and-mouse implementation of IPlayerInput. Buttons and movement come from SimpleInput by
 * the virtual names below, while aiming is the world-space vector from a follow target to the
 * mouse cursor. Every gameplay button method reports false while the pointer is over a UI element
 * of the current EventSystem, so UI clicks do not also trigger actions. Values are read on demand,
 * so UpdateInput has nothing to do.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SeldaDex.InputManagement;

public class KeyboardInput : IPlayerInput {

    /// <summary>
    /// Virtual axis and button names passed to SimpleInput; they must match the names configured
    /// for it.
    /// </summary>
    public const string NAME_AXIS_HORIZONTAL = "Horizontal";
    public const string NAME_AXIS_VERTICAL = "Vertical";
    public const string NAME_BUTTON_LEFT_ATTACK = "LeftAttack";
    public const string NAME_BUTTON_RIGHT_ATTACK = "RightAttack";
    public const string NAME_BUTTON_DODGE = "Dodge";
    public const string NAME_BUTTON_INTERACT = "Interact";
    public const string NAME_BUTTON_LEFT_SWITCH = "LeftSwitch";
    public const string NAME_BUTTON_RIGHT_SWITCH = "RightSwitch";
    public const string NAME_BUTTON_UI_CONFIRM = "UIConfirm";
    public const string NAME_BUTTON_UI_EXIT = "UIExit";

    private Camera gameCamera;
    private Transform followTarget;

    public KeyboardInput(Camera camera)
    {
        gameCamera = camera;
        // Until SetupFollowTarget is called, aim is measured from the camera's own position.
        followTarget = camera.transform;
    }

    public void SetupFollowTarget(Transform target)
    {
        followTarget = target;
    }

    public bool DodgeKeyDown()
    {
        // Requires an active EventSystem in the scene, because EventSystem.current is used without
        // a null check.
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonDown(NAME_BUTTON_DODGE);
    }

    public bool DodgeKeyPress()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButton(NAME_BUTTON_DODGE);
    }

    public bool DodgeKeyUp()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonUp(NAME_BUTTON_DODGE);
    }

    public bool InteractKeyDown()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonDown(NAME_BUTTON_INTERACT);
    }

    public bool InteractKeyPress()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButton(NAME_BUTTON_INTERACT);
    }

    public bool InteractKeyUp()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonUp(NAME_BUTTON_INTERACT);
    }

    public bool LeftSwitch()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonDown(NAME_BUTTON_LEFT_SWITCH);
    }

    public bool LeftAttackDown()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonDown(NAME_BUTTON_RIGHT_ATTACK);
    }

    public bool LeftAttackPress()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButton(NAME_BUTTON_RIGHT_ATTACK);
    }

    public bool LeftAttackUp()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonUp(NAME_BUTTON_RIGHT_ATTACK);
    }

    public Vector2 LeftAxisInput()
    {
        // The movement axes are not gated by the pointer-over-UI check, so movement continues
        // while the cursor is over UI.
        return new Vector2(SimpleInput.GetAxisRaw(NAME_AXIS_HORIZONTAL), SimpleInput.GetAxisRaw(NAME_AXIS_VERTICAL));
    }

    public Vector2 LeftRawAxisInput()
    {
        return new Vector2(SimpleInput.GetAxis(NAME_AXIS_HORIZONTAL), SimpleInput.GetAxis(NAME_AXIS_VERTICAL));
    }

    public bool RightSwitch()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonDown(NAME_BUTTON_RIGHT_SWITCH);
    }

    public bool RightAttackDown()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonDown(NAME_BUTTON_LEFT_ATTACK);
    }

    public bool RightAttackPress()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButton(NAME_BUTTON_LEFT_ATTACK);
    }

    public bool RightAttackUp()
    {
        bool isOnUI = EventSystem.current.IsPointerOverGameObject();
        return isOnUI ? false : SimpleInput.GetButtonUp(NAME_BUTTON_LEFT_ATTACK);
    }

    public Vector2 RightAxisInput()
    {
        Vector2 rightAxis = Vector2.zero;
        if (gameCamera != null && followTarget != null) {
            Vector2 targetCenter = followTarget.position;
            // Converts the mouse screen position to world space, drops z and subtracts the target.
            // For example, target (1,1) and cursor (4,5) give (3,4), which normalizes to
            // (0.6,0.8); a cursor exactly on the target gives zero.
            rightAxis = (Vector2)gameCamera.ScreenToWorldPoint(Input.mousePosition) - targetCenter;
            rightAxis = rightAxis.normalized;
        }
        return rightAxis;
    }

    public Vector2 RightRawAxisInput()
    {
        Vector2 rightAxis = Vector2.zero;
        if (gameCamera != null && followTarget != null) {
            Vector2 targetCenter = followTarget.position;
            // Same as RightAxisInput but without normalizing, so the length is the world distance
            // from target to cursor: (3,4) in the example above.
            rightAxis = (Vector2)gameCamera.ScreenToWorldPoint(Input.mousePosition) - targetCenter;
        }
        return rightAxis;
    }

    public bool UIConfirm()
    {
        // UI buttons skip the pointer-over-UI check so they still work while the cursor is over
        // menus.
        return SimpleInput.GetButtonDown(NAME_BUTTON_UI_CONFIRM);
    }

    public bool UIExit()
    {
        return SimpleInput.GetButtonDown(NAME_BUTTON_UI_EXIT);
    }

    /// <summary>
    /// Required by the interface; each method reads SimpleInput directly, so there is no per-frame
    /// state to refresh.
    /// </summary>
    public void UpdateInput()
    {
    }

    public Vector2Int UIArrow()
    {
        Vector2Int arrowVec = Vector2Int.zero;
        float horizontal = SimpleInput.GetAxis(NAME_AXIS_HORIZONTAL);
        float vertical = SimpleInput.GetAxis(NAME_AXIS_VERTICAL);
        // Uses a 0.8 threshold on the smoothed axes, and horizontal wins when both pass, so at
        // most one component is non-zero. For example, (0.9, 0.95) gives (1,0) and (0.5, -0.9)
        // gives (0,-1).
        if (Mathf.Abs(horizontal) > 0.8f) {
            arrowVec.x = horizontal > 0 ? 1 : -1;
        } else if (Mathf.Abs(vertical) > 0.8f) {
            arrowVec.y = vertical > 0 ? 1 : -1;
        }
        return arrowVec;
    }
}
