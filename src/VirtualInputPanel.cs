/*
 * Feeds on-screen controls into named SimpleInput axes and buttons. Awake creates the inputs,
 * starts tracking them and hooks UpdateVirtualInput into both SimpleInput's static update event
 * and this object's update list. Each pass copies the joystick, right stick and virtual button
 * states into those inputs, depending on whether the current control mode is virtual or autolock.
 * Weapon, element and stage map broadcasts refresh the weapon box, element icon and attack button
 * icon for the hand held in isLeftHand. Release stops tracking and unhooks the event.
 */
using DG.Tweening;
using SeldaDex.Basics;
using SeldaDex.InputManagement;
using SeldaDex.Services.Broadcast;
using static SeldaDex.InputManagement.SimpleInput;

/// <summary>
/// 项目游戏控制面板.
/// </summary>
public class VirtualInputPanel : BaseObject
{
    /// <summary>
    /// 摇杆.
    /// </summary>
    public JoystickControl joystick;

    /// <summary>
    /// 按钮控制杆.
    /// </summary>
    public BtnstickControl rightStick;

    /// <summary>
    /// 触碰屏幕面板.
    /// </summary>
    public ScreenTouchArea touchArea;

    /// <summary>
    /// 虚拟闪避.
    /// </summary>
    public VirtualButtonControl dodgeVirtualButton;

    /// <summary>
    /// 虚拟交互.
    /// </summary>
    public VirtualButtonControl interactVirtualButton;

    /// <summary>
    /// 虚拟切换武器按钮.
    /// </summary>
    public VirtualButtonControl swapVirtualButton;

    /// <summary>
    /// 虚拟菜单按钮.
    /// </summary>
    public VirtualButtonControl menuVirtualButton;

    /// <summary>
    /// 虚拟攻击按钮.
    /// </summary>
    public VirtualButtonControl attackVirtualButton;

    /// <summary>
    /// These are found by child path in OnAwake. UpdateWeaponInfo fills them with the current
    /// hand's weapon and element.
    /// </summary>
    private TextIcon weaponBox;
    private TextIcon elementIcon;

    /// <summary>
    /// 左手水平轴向输入.
    /// </summary>
    private AxisInput leftHAxis;

    /// <summary>
    /// 左手垂直轴向输入.
    /// </summary>
    private AxisInput leftVAxis;

    /// <summary>
    /// 右手水平轴向输入.
    /// </summary>
    private AxisInput rightHAxis;

    /// <summary>
    /// 右手垂直轴向输入.
    /// </summary>
    private AxisInput rightVAxis;

    /// <summary>
    /// 左侧按键输入.
    /// </summary>
    private ButtonInput leftButton;

    /// <summary>
    /// 右侧按键输入.
    /// </summary>
    private ButtonInput rightButton;

    /// <summary>
    /// 切换按键输入.
    /// </summary>
    private ButtonInput switchButton;

    /// <summary>
    /// 闪避按键输入.
    /// </summary>
    private ButtonInput dodgeButton;

    /// <summary>
    /// 交互输入.
    /// </summary>
    private ButtonInput interactButton;

    /// <summary>
    /// 按键输入.
    /// </summary>
    private ButtonInput menuButton;

    /// <summary>
    /// 右侧面板触发阈值.
    /// </summary>
    private float rightStickThreshold;

    /// <summary>
    /// 右按键是否按下.
    /// </summary>
    private bool rightButtonPressed;

    /// <summary>
    /// 拿在武器的左手上.
    /// </summary>
    private bool isLeftHand = true;

    /// <summary>
    /// Each input must be created and tracked before UpdateVirtualInput can run, so the update
    /// hooks are added last.
    /// </summary>
    protected override void OnAwake()
    {
        weaponBox = FindComponent<TextIcon>("WeaponBox");
        elementIcon = FindComponent<TextIcon>("ElementBox/Major");

        // This is the right stick magnitude at or above which the right attack counts as pressed
        // while touching.
        rightStickThreshold = 0.5f;

        leftHAxis = new AxisInput("LeftHorizontal");
        leftVAxis = new AxisInput("LeftVertical");
        rightHAxis = new AxisInput("RightTouchHorizontal");
        rightVAxis = new AxisInput("RightVertical");
        leftButton = new ButtonInput("LeftTouchAttack");
        rightButton = new ButtonInput("RightTouchAttack");
        switchButton = new ButtonInput("RightSwitch");
        dodgeButton = new ButtonInput("Dodge");
        interactButton = new ButtonInput("Interact");
        menuButton = new ButtonInput("UIExit");

        leftHAxis.StartTracking();
        leftVAxis.StartTracking();
        rightHAxis.StartTracking();
        rightVAxis.StartTracking();
        leftButton.StartTracking();
        rightButton.StartTracking();
        switchButton.StartTracking();
        dodgeButton.StartTracking();
        interactButton.StartTracking();
        menuButton.StartTracking();

        // SimpleInput.OnUpdate is a static event, so Release removes this handler to stop calls
        // into a released object.
        SimpleInput.OnUpdate += UpdateVirtualInput;
        RegisterUpdateFunction(0, UpdateVirtualInput);
    }

    protected override void OnStart()
    {
        BroadcastFilter weaponFilter = new BroadcastFilter(
            "ElementChange",
            "WeaponChange",
            "WeaponSwap",
            "StageMapOperate"
        );

        RegisterBroadcastReceiver(weaponFilter, ReceiveBroadcast);
    }

    protected override void OnLazyLoad()
    {
        // In virtual mode the touch area drives the right stick, and both the right stick visual
        // and the attack button are hidden. In autolock mode the touch area, right stick and
        // weapon box are hidden, and the attack button remains.
        if (GameSystem.IsCurrentVirtual())
        {
            touchArea.SetupButtonStick(rightStick);
            rightStick.GetRootObject().SetActive(false);
            attackVirtualButton.gameObject.SetActive(false);
        }
        else if (GameSystem.IsCurrentAutolock())
        {
            touchArea.SetActive(false);
            rightStick.GetRootObject().SetActive(false);
            weaponBox.SetActive(false);
        }
    }

    private void UpdateVirtualInput()
    {
        // If joystick, touchArea, dodgeVirtualButton or interactButton is null, this pass writes
        // nothing and every input keeps its previous value.
        if (joystick != null && touchArea != null && dodgeVirtualButton != null && interactButton != null)
        {
            leftHAxis.value = joystick.stickAxis.x;
            leftVAxis.value = joystick.stickAxis.y;

            if (GameSystem.IsCurrentVirtual())
            {
                if (touchArea.isTouch)
                {
                    rightHAxis.value = rightStick.stickAxis.x;
                    rightVAxis.value = rightStick.stickAxis.y;

                    // The press latches. Stick (0.3, 0.4) has magnitude 0.5 and sets it. Moving
                    // back to (0.1, 0) keeps it set, because the flag is only cleared when the
                    // touch ends. The right axes keep their last values after release.
                    if (rightStick.stickAxis.magnitude >= rightStickThreshold)
                    {
                        rightButtonPressed = true;
                    }
                    rightButton.value = rightButtonPressed;
                }
                else
                {
                    // Lifting the touch clears the latch and both attack buttons. This is the only
                    // place the left attack is written, and it is always written false.
                    rightButtonPressed = false;
                    leftButton.value = false;
                    rightButton.value = false;
                }
            }
            else if (GameSystem.IsCurrentAutolock())
            {
                // In autolock mode the right attack mirrors the on-screen attack button. In a mode
                // that is neither virtual nor autolock, it is not written.
                rightButton.value = attackVirtualButton.isPressed;
            }

            // These four buttons are copied in every control mode.
            dodgeButton.value = dodgeVirtualButton.isPressed;
            interactButton.value = interactVirtualButton.isPressed;
            switchButton.value = swapVirtualButton.isPressed;
            menuButton.value = menuVirtualButton.isPressed;
        }
    }

    private void UpdateWeaponInfo()
    {
        int weaponType, element;
        if (isLeftHand)
        {
            weaponType = GameSystem.Instance.dynamicData.GetPlayerLeftWeaponType();
            element = GameSystem.Instance.dynamicData.GetPlayerLeftElement();
        }
        else
        {
            weaponType = GameSystem.Instance.dynamicData.GetPlayerRightWeaponType();
            element = GameSystem.Instance.dynamicData.GetPlayerRightElement();
        }

        string commonAtlasName = "CommonIcon";
        // Sprite names append the raw number, so weapon type 3 gives "WeaponIcon_3" and element 2
        // gives "ElementIcon_2", both taken from the "CommonIcon" atlas.
        string weaponSpriteName = string.Format("{0}{1}", "WeaponIcon_", weaponType);
        string elementSpriteName = string.Format("{0}{1}", "ElementIcon_", element);

        var weaponSprite = GameSystem.Instance.atlasService.GetSprite(commonAtlasName, weaponSpriteName);
        weaponBox.IconSprite = weaponSprite;
        // weaponType must be a valid index into weaponNameList. The same weapon sprite also
        // becomes the attack button icon.
        weaponBox.Text = WeaponConfig.weaponNameList[weaponType];

        attackVirtualButton.SetupIcon(weaponSprite);

        var elementSprite = GameSystem.Instance.atlasService.GetSprite(commonAtlasName, elementSpriteName);
        elementIcon.IconSprite = elementSprite;
    }

    protected override void Release()
    {
        base.Release();

        // Tracking stops for each input started in OnAwake.
        leftHAxis.StopTracking();
        leftVAxis.StopTracking();
        rightHAxis.StopTracking();
        rightVAxis.StopTracking();
        leftButton.StopTracking();
        rightButton.StopTracking();
        switchButton.StopTracking();
        dodgeButton.StopTracking();
        interactButton.StopTracking();
        menuButton.StopTracking();

        SimpleInput.OnUpdate -= UpdateVirtualInput;
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        // Broadcasts that arrive while the panel is inactive are dropped, so the display stays
        // stale until the next qualifying broadcast.
        if (gameObject.activeSelf)
        {
            if (msg.BroadcastAction == "ElementChange")
            {
                ExecuteNext(UpdateWeaponInfo);
            }
            else if (msg.BroadcastAction == "WeaponChange")
            {
                ExecuteNext(UpdateWeaponInfo);
            }
            else if (msg.BroadcastAction == "StageMapOperate")
            {
                if (msg.BroadcastContent == "StageMapShow")
                {
                    ExecuteNext(UpdateWeaponInfo);
                }
            }
            else if (msg.BroadcastAction == "WeaponSwap")
            {
                // The hand is switched before the refresh is scheduled, so UpdateWeaponInfo reads
                // the new side's weapon and element.
                if (msg.BroadcastContent == "SwapToLeft")
                {
                    isLeftHand = true;
                    ExecuteNext(UpdateWeaponInfo);
                }
                else if (msg.BroadcastContent == "SwapToRight")
                {
                    isLeftHand = false;
                    ExecuteNext(UpdateWeaponInfo);
                }
            }
        }
    }
}
