/*
 * Groups pieces shared across scenes. ScreenInput answers the game's IPlayerInput queries by
 * polling SimpleInput's named buttons and axes. ConfirmWindow and NoticeWindow are ViewWindow
 * dialogs that read their text from callback data before showing and choose the first selected
 * control by whether a gamepad is in use; the confirm dialog also reports a ConfirmResult bool.
 * WindowUtils builds parameter dictionaries under the key names those windows read and requests
 * windows through WindowManager by identifier and by a scene name or the Global group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SeldaDex.Basics;
using SeldaDex.Components;
using SeldaDex.AudioManagement;
using SeldaDex.Utils;
using SeldaDex.Views;
using SeldaDex.InputManagement;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using Cinemachine;

/// <summary>
/// Each query polls SimpleInput directly by one of the names below, so renaming a constant changes
/// which on-screen control it reads.
/// </summary>
public class ScreenInput : IPlayerInput
{
    public const string NAME_AXIS_LEFT_HORIZONTAL = "LeftHorizontal";
    public const string NAME_AXIS_LEFT_VERTICAL = "LeftVertical";
    public const string NAME_BUTTON_LEFT_ATTACK = "LeftTouchAttack";
    public const string NAME_BUTTON_LEFT_SWITCH = "LeftSwitch";
    public const string NAME_AXIS_RIGHT_HORIZONTAL = "RightTouchHorizontal";
    public const string NAME_AXIS_RIGHT_VERTICAL = "RightVertical";
    public const string NAME_BUTTON_RIGHT_ATTACK = "RightTouchAttack";
    public const string NAME_BUTTON_RIGHT_SWITCH = "RightSwitch";
    public const string NAME_BUTTON_DODGE = "Dodge";
    public const string NAME_BUTTON_INTERACT = "Interact";
    public const string NAME_BUTTON_UI_CONFIRM = "UIConfirm";
    public const string NAME_BUTTON_UI_EXIT = "UIExit";

    private Camera gameCamera;
    private Transform followTarget;

    /// 初始化输入系统
    public ScreenInput(Camera camera) {
        // The follow target defaults to the camera's own transform until SetupFollowTarget
        // replaces it.
        gameCamera = camera;
        followTarget = camera.transform;
    }

    /// 设置镜头跟随对象
    public void SetupFollowTarget(Transform target) {
        followTarget = target;
    }

    /// 查询是否按下了闪避键
    public bool DodgeKeyDown()
    {
        // Down, Press and Up follow SimpleInput's button calls: they are true on the frame the
        // button goes down, on every frame while it is held, and on the frame it is released.
        return SimpleInput.GetButtonDown(NAME_BUTTON_DODGE);
    }

    /// 查询是否按下了闪避键
    public bool DodgeKeyPress()
    {
        return SimpleInput.GetButton(NAME_BUTTON_DODGE);
    }

    /// 查询是否按下了闪避键
    public bool DodgeKeyUp()
    {
        return SimpleInput.GetButtonUp(NAME_BUTTON_DODGE);
    }

    /// 查询是否按下了交互键
    public bool InteractKeyDown()
    {
        return SimpleInput.GetButtonDown(NAME_BUTTON_INTERACT);
    }

    /// 查询是否按下了交互键
    public bool InteractKeyPress()
    {
        return SimpleInput.GetButton(NAME_BUTTON_INTERACT);
    }

    /// 查询是否按下了交互键
    public bool InteractKeyUp()
    {
        return SimpleInput.GetButtonUp(NAME_BUTTON_INTERACT);
    }

    /// 查询是否按下了左侧武器切换键
    public bool LeftSwitch()
    {
        // Switching reports only the frame the button goes down, with no held or released form.
        return SimpleInput.GetButtonDown(NAME_BUTTON_LEFT_SWITCH);
    }

    /// 查询是否按下了左侧攻击键
    public bool LeftAttackDown()
    {
        return SimpleInput.GetButtonDown(NAME_BUTTON_LEFT_ATTACK);
    }

    /// 查询是否按下了左侧攻击键
    public bool LeftAttackPress()
    {
        return SimpleInput.GetButton(NAME_BUTTON_LEFT_ATTACK);
    }

    /// 查询是否按下了左侧攻击键
    public bool LeftAttackUp()
    {
        return SimpleInput.GetButtonUp(NAME_BUTTON_LEFT_ATTACK);
    }

    /// 左侧十字键输入
    public Vector2 LeftAxisInput()
    {
        // Reads GetAxisRaw for both left axes, the unsmoothed values.
        return new Vector2(SimpleInput.GetAxisRaw(NAME_AXIS_LEFT_HORIZONTAL), SimpleInput.GetAxisRaw(NAME_AXIS_LEFT_VERTICAL));
    }

    /// 左侧十字键原始输入
    public Vector2 LeftRawAxisInput()
    {
        // Reads GetAxis for both left axes, the smoothed values.
        return new Vector2(SimpleInput.GetAxis(NAME_AXIS_LEFT_HORIZONTAL), SimpleInput.GetAxis(NAME_AXIS_LEFT_VERTICAL));
    }

    /// 查询是否按下了右侧武器切换键
    public bool RightSwitch()
    {
        return SimpleInput.GetButtonDown(NAME_BUTTON_RIGHT_SWITCH);
    }

    /// 查询是否按下了右侧攻击键
    public bool RightAttackDown()
    {
        return SimpleInput.GetButtonDown(NAME_BUTTON_RIGHT_ATTACK);
    }

    /// 查询是否按下了右侧攻击键
    public bool RightAttackPress()
    {
        return SimpleInput.GetButton(NAME_BUTTON_RIGHT_ATTACK);
    }

    /// 查询是否按下了右侧攻击键
    public bool RightAttackUp()
    {
        return SimpleInput.GetButtonUp(NAME_BUTTON_RIGHT_ATTACK);
    }

    /// 右侧十字键输入
    public Vector2 RightAxisInput()
    {
        // Reads GetAxis for both right axes.
        return new Vector2(SimpleInput.GetAxis(NAME_AXIS_RIGHT_HORIZONTAL), SimpleInput.GetAxis(NAME_AXIS_RIGHT_VERTICAL));
    }

    /// 右侧十字键原始输入
    public Vector2 RightRawAxisInput()
    {
        // Reads GetAxisRaw for both right axes.
        return new Vector2(SimpleInput.GetAxisRaw(NAME_AXIS_RIGHT_HORIZONTAL), SimpleInput.GetAxisRaw(NAME_AXIS_RIGHT_VERTICAL));
    }

    /// 查询是否按下了确认键
    public bool UIConfirm()
    {
        // Confirmation comes from the primary mouse button, index 0, going down rather than from a
        // named button.
        return SimpleInput.GetMouseButtonDown(0);
    }

    /// 查询是否按下了退出键
    public bool UIExit()
    {
        return SimpleInput.GetButtonDown(NAME_BUTTON_UI_EXIT);
    }

    /// 输入状态更新
    public void UpdateInput() { }

    /// 查询上下左右UI输入
    public Vector2Int UIArrow()
    {
        // Always zero, so this input gives no arrow navigation in UI.
        return Vector2Int.zero;
    }
}

/// 窗口控制器，确认选择窗口，窗口ID为ConfirmWindow
public class ConfirmWindow : ViewWindow
{
    /// <summary>
    /// Matches the identifier WindowUtils passes to WindowManager.
    /// </summary>
    public const string WINDOW_IDENTIFIER = "ConfirmWindow";

    /// <summary>
    /// Selected on open when no gamepad is in use.
    /// </summary>
    private Selectable windowContentSelect;
    private TextBox noticeText;
    private Button cancelButton;
    private Button confirmButton;

    private string contentStr;
    private string confirmContent;

    protected override void LoadViews()
    {
        base.LoadViews();

        windowContentSelect = FindComponent<Selectable>("WindowContent");
        noticeText = FindComponent<TextBox>("WindowContent/TextBox");
        cancelButton = FindComponent<Button>("WindowContent/ButtonArea/CancelButton");
        confirmButton = FindComponent<Button>("WindowContent/ButtonArea/ConfirmButton");

        ExtraFunctions.SetupButtonListener(cancelButton, OnCancelButtonClick);
        ExtraFunctions.SetupButtonListener(confirmButton, OnConfirmButtonClick);
    }

    protected override void BeforeWindowShow()
    {
        // NoticeContent is taken through ExcludeCallbackData, while ConfirmContent is read with
        // TryGetElement and cast with as, so a missing or non-string value leaves it null and no
        // ad step runs.
        contentStr = ExcludeCallbackData<string>("NoticeContent");
        confirmContent = callbackData.TryGetElement("ConfirmContent") as string;

        NotifyUpdate();
    }

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();

        // A gamepad starts on the confirm button; otherwise the content area takes the selection.
        if (GameSystem.IsCurrentGamePad())
        {
            confirmButton.Select();
        }
        else
        {
            windowContentSelect.Select();
        }

        // For reward-video confirmations the ad is loaded as the window opens, so it can be shown
        // when the player confirms.
        if(confirmContent == "ConfirmRewardVideo")
        {
            AnalysisManager.Instance.LoadRewardVideoAdvertise();
        }
    }

    public override void UpdateViews()
    {
        noticeText.text = contentStr;
    }

    private void OnCancelButtonClick()
    {
        // Cancel stores false under ConfirmResult before dismissing; confirm stores true.
        IncludeCallbackData("ConfirmResult", false);
        DismissWindow();
    }

    private void OnConfirmButtonClick()
    {
        IncludeCallbackData("ConfirmResult", true);
        DismissWindow();

        // The ad is shown only after the window is dismissed, and only for ConfirmRewardVideo.
        if(confirmContent == "ConfirmRewardVideo")
        {
            AnalysisManager.Instance.ShowRewardVideoAdvertise();
        }
    }
}

/// 窗口控制器，通知选择窗口，窗口ID为NoticeWindow
public class NoticeWindow : ViewWindow
{
    public const string WINDOW_IDENTIFIER = "NoticeWindow";

    private Selectable windowContentSelect;
    private TextBox noticeText;
    private Button confirmButton;

    private string contentStr;

    protected override void LoadViews()
    {
        base.LoadViews();

        windowContentSelect = FindComponent<Selectable>("WindowContent");
        noticeText = FindComponent<TextBox>("WindowContent/TextBox");
        confirmButton = FindComponent<Button>("WindowContent/ButtonArea/ConfirmButton");

        ExtraFunctions.SetupButtonListener(confirmButton, OnConfirmButtonClick);
    }

    protected override void BeforeWindowShow()
    {
        // NoticeContent supplies the only text this window shows.
        contentStr = ExcludeCallbackData<string>("NoticeContent");

        NotifyUpdate();
    }

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();

        // Same focus rule as ConfirmWindow: a gamepad starts on the confirm button, otherwise the
        // content area takes the selection.
        if (GameSystem.IsCurrentGamePad())
        {
            confirmButton.Select();
        }
        else
        {
            windowContentSelect.Select();
        }
    }

    public override void UpdateViews()
    {
        base.UpdateViews();
        noticeText.text = contentStr;
    }

    private void OnConfirmButtonClick()
    {
        DismissWindow();
    }
}

/// 窗口唤醒类
public static class WindowUtils
{
    /// 唤出确认窗口，确认窗口ID为ConfirmWindow，参数为两个字符串，内容为"NoticeContent"和"ConfirmContent"
    public static void RequestConfirmWindow(string src, string notice, string content) {
        // Keys match those ConfirmWindow reads; a null content gives a plain confirmation with no
        // ad step.
        Dictionary<string, object> windowParams = new Dictionary<string, object>();
        windowParams["NoticeContent"] = notice;
        windowParams["ConfirmContent"] = content;
        // Notice and confirm windows go to the Global group, while the requests below name the
        // scene they belong to.
        WindowManager.RequestWindow("ConfirmWindow", "Global", src, windowParams);
    }

    /// 唤出通知窗口，通知窗口ID为NoticeWindow，参数为一个字符串，内容为"NoticeContent"
    public static void RequestNoticeWindow(string src, string notice) {
        Dictionary<string, object> windowParams = new Dictionary<string, object>();
        windowParams["NoticeContent"] = notice;
        WindowManager.RequestWindow("NoticeWindow", "Global", src, windowParams);
    }

    /// 唤出游戏设置窗口，窗口ID为GameOptionWindow，无参数
    public static void RequestMenuGameOptionWindow(string src) {
        // No parameters are passed, so the window gets null data.
        WindowManager.RequestWindow("GameOptionWindow", "MenuScene", src, null);
    }

    public static void RequestPlayerInitWindow(string src) {
        WindowManager.RequestWindow("PlayerInitWindow", "TheaterScene", src, null);
    }

    public static void RequestStagePlayerSetupWindow(string src) {
        WindowManager.RequestWindow("PlayerSetupWindow", "StageScene", src, null);
    }

    /// 唤出游戏通关结算窗口，窗口ID为StageClearWindow
    public static void RequestStageClearWindow(string src) {
        WindowManager.RequestWindow("StageClearWindow", "StageScene", src, null);
    }

    /// 唤出玩家武器选择窗口，窗口ID为WeaponSelectWindow，参数为三个整型，内容为"ExcludeIndex"、"SelectIndex"和"WeaponHand"
    public static void RequestStageWeaponSelectWindow(string src, int excludeType, int selectType, int hand) {
        // The three integers are boxed into the object dictionary under ExcludeIndex, SelectIndex
        // and WeaponHand.
        Dictionary<string, object> windowParams = new Dictionary<string, object>();
        windowParams["ExcludeIndex"] = excludeType;
        windowParams["SelectIndex"] = selectType;
        windowParams["WeaponHand"] = hand;
        WindowManager.RequestWindow("WeaponSelectWindow", "StageScene", src, windowParams);
    }

    /// 唤出玩家属性选择窗口，窗口ID为ElementSelectWindow，参数为三个整型，内容为"ExcludeIndex"、"SelectIndex"和"WeaponHand"
    public static void RequestStageElementSelectWindow(string src, int excludeType, int selectType, int hand) {
        // Uses the same parameter keys as the weapon request, sent to ElementSelectWindow.
        Dictionary<string, object> windowParams = new Dictionary<string, object>();
        windowParams["ExcludeIndex"] = excludeType;
        windowParams["SelectIndex"] = selectType;
        windowParams["WeaponHand"] = hand;
        WindowManager.RequestWindow("ElementSelectWindow", "StageScene", src, windowParams);
    }

    /// 唤出游戏结束窗口，窗口ID为GameOverWindow
    public static void RequestGameOverWindow(string src) {
        WindowManager.RequestWindow("GameOverWindow", "StageScene", src, null);
    }

    /// 唤出游戏暂停窗口，窗口ID为GamePauseWindow
    public static void RequestGamePauseWindow(string src) {
        WindowManager.RequestWindow("GamePauseWindow", "StageScene", src, null);
    }
}
