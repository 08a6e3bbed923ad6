/*
 * Lets the player pick left and right weapons, their elements and a shield element before the game
 * starts. PostLoad fills five horizontal selectors from the weapon and element configs with the
 * stored choices preselected, and Confirm resets player data, writes the chosen values and enters
 * the game. Cancel asks for exit confirmation through a confirm window whose answer returns via
 * HandleEvent and the callback processor. Gamepad input moves an active index over the selectors
 * and the button row, and shoulder switches scroll the active selector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Services.Events;
using SeldaDex.Services.Broadcast;
using SeldaDex.Components;
using SeldaDex.Utils;
using SeldaDex.Basics;
using SeldaDex.Views;
using SeldaDex.Widgets;

public class PlayerInitWindow : ViewWindow {

    public const string WINDOW_IDENTIFIER = "PlayerInitWindow";

    private DynamicDataService dynamicData;

    // 界面显示类
    private Selectable windowContentSelect;
    private HorizontalScrollerSelector leftWeaponSelector;
    private HorizontalScrollerSelector leftElementSelector;
    private HorizontalScrollerSelector rightWeaponSelector;
    private HorizontalScrollerSelector rightElementSelector;
    private HorizontalScrollerSelector shieldElementSelector;
    private List<HorizontalScrollerSelector> selectorList;
    private Button cancelButton;
    private Button confirmButton;
    
    // 界面数据类
    private List<BaseItemData> leftWeaponData = new List<BaseItemData>();
    private List<BaseItemData> rightWeaponData = new List<BaseItemData>();
    private List<BaseItemData> leftElementData = new List<BaseItemData>();
    private List<BaseItemData> rightElementData = new List<BaseItemData>();
    private List<BaseItemData> shieldElementData = new List<BaseItemData>();

    private WindowCallbackProcessor callbackProcessor;
    /// <summary>
    /// Three-second gap between Cancel or Confirm presses; it counts in GamepadInputUpdate before
    /// the gamepad check, so mouse users get it too.
    /// </summary>
    private CommonTimer buttonTimer;

    /// <summary>
    /// Positions within each data list, not weapon or element numbers; they stay 0 when the stored
    /// value is not in the list.
    /// </summary>
    private int leftWeaponSelectIndex;
    private int leftElementSelectIndex;
    private int rightWeaponSelectIndex;
    private int rightElementSelectIndex;
    private int shieldElementSelectIndex;

    /// <summary>
    /// Values 0 to 4 index selectorList; 5, equal to its count, means the Cancel and Confirm
    /// buttons.
    /// </summary>
    private int currentActiveSelector;
    private CommonTimer verticalSwitchTimer;
    /// <summary>
    /// Which button the gamepad has selected in the button row; horizontal input toggles it.
    /// </summary>
    private bool selectConfirmButton;

    protected override void LoadMembers() {
        base.LoadMembers();
        callbackProcessor = new WindowCallbackProcessor();
        buttonTimer = new CommonTimer(3.0f, true);
        verticalSwitchTimer = new CommonTimer(0.25f, false);
        selectConfirmButton = true;
    }

    protected override void LoadViews() {
        base.LoadViews();
        windowContentSelect = FindComponent<Selectable>("WindowContent");
        selectorList = new List<HorizontalScrollerSelector>();
        leftWeaponSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/LeftArea/PlayerLeftWeaponBox/Selector");
        leftElementSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/LeftArea/PlayerLeftElementBox/Selector");
        rightWeaponSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/RightArea/PlayerRightWeaponBox/Selector");
        rightElementSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/RightArea/PlayerRightElementBox/Selector");
        shieldElementSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/PlayerShieldElementBox/Selector");
        // This order fixes the gamepad indices: 0 left weapon, 1 left element, 2 right weapon, 3
        // right element, 4 shield.
        selectorList.Add(leftWeaponSelector);
        selectorList.Add(leftElementSelector);
        selectorList.Add(rightWeaponSelector);
        selectorList.Add(rightElementSelector);
        selectorList.Add(shieldElementSelector);
        cancelButton = FindComponent<Button>("WindowContent/ButtonArea/CancelButton");
        confirmButton = FindComponent<Button>("WindowContent/ButtonArea/ConfirmButton");
        cancelButton.SetupButtonListener(OnCancelButtonClick);
        confirmButton.SetupButtonListener(OnConfirmButtonClick);

        RegisterUpdateFunction(1, GamepadInputUpdate);
    }

    protected override void PostLoad() {
        base.PostLoad();
        dynamicData = GameSystem.Instance.dynamicData;

        // Answers from the exit confirm window arrive through HandleEvent and this callback.
        callbackProcessor.RegisterWindowCallback("ConfirmWindow", OnConfirmWindowCallback);

        // Gamepad navigation starts on the left weapon selector.
        currentActiveSelector = 0;
        int defaultLeft = dynamicData.GetPlayerLeftWeaponType();
        int defaultRight = dynamicData.GetPlayerRightWeaponType();
        // Weapon numbers 0 through 11, skipping any CheckWeaponByVersion rejects; both hands get
        // the same entries. Skipped numbers leave gaps, so the stored weapon is matched to its
        // list position: with 2 rejected, stored weapon 3 gets index 2.
        for (int i = 0; i <= 11; i++) {
            if (WeaponConfig.CheckWeaponByVersion(i) == false) continue;
            BaseItemData lwd = new BaseItemData();
            lwd.number = i;
            lwd.identifier = "WeaponIcon_";
            lwd.title = WeaponConfig.weaponNameList[i];
            leftWeaponData.Add(lwd);
            if (defaultLeft == i) {
                leftWeaponSelectIndex = leftWeaponData.Count - 1;
            }

            BaseItemData rwd = new BaseItemData();
            rwd.number = i;
            rwd.identifier = "WeaponIcon_";
            rwd.title = WeaponConfig.weaponNameList[i];
            rightWeaponData.Add(rwd);
            if (defaultRight == i) {
                rightWeaponSelectIndex = rightWeaponData.Count - 1;
            }
        }

        // Six elements, 0 through 5, none filtered, so each select index equals its element
        // number.
        int leftElement = dynamicData.GetPlayerLeftElement();
        int rightElement = dynamicData.GetPlayerRightElement();
        int shieldElement = dynamicData.GetMagicShieldElement();
        for (int i = 0; i <= 5; i++) {
            BaseItemData led = new BaseItemData();
            led.number = i;
            led.identifier = "ElementIcon_";
            led.title = ElementConfig.elementLongNameList[i];
            leftElementData.Add(led);
            if (leftElement == i) {
                leftElementSelectIndex = leftElementData.Count - 1;
            }

            BaseItemData red = new BaseItemData();
            red.number = i;
            red.identifier = "ElementIcon_";
            red.title = ElementConfig.elementLongNameList[i];
            rightElementData.Add(red);
            if (rightElement == i) {
                rightElementSelectIndex = rightElementData.Count - 1;
            }

            BaseItemData sed = new BaseItemData();
            sed.number = i;
            sed.identifier = "ElementIcon_";
            sed.title = ElementConfig.elementLongNameList[i];
            shieldElementData.Add(sed);
            if (shieldElement == i) {
                shieldElementSelectIndex = shieldElementData.Count - 1;
            }
        }

        leftWeaponSelector.SetupData(leftWeaponData);
        leftElementSelector.SetupData(leftElementData);
        rightWeaponSelector.SetupData(rightWeaponData);
        rightElementSelector.SetupData(rightElementData);
        shieldElementSelector.SetupData(shieldElementData);

        // Only gamepad users see the first selector highlighted; the window content takes the UI
        // selection in either case.
        if (GameSystem.IsCurrentGamePad()) {
            selectorList[currentActiveSelector].SetSelected(true);
        }
        windowContentSelect.Select();
    }

    protected override void HandleEvent(EventMessage e) {
        base.HandleEvent(e);
        // Passes events on so window callbacks, such as the confirm answer, reach their handlers.
        callbackProcessor.ProcessEvent(e);
    }

    protected override void BeforeWindowShow() {
        base.BeforeWindowShow();
        NotifyUpdate();
    }

    protected override void BeforeUpdate() {
        base.BeforeUpdate();
        leftWeaponSelector.UpdateViews();
        leftElementSelector.UpdateViews();
        rightWeaponSelector.UpdateViews();
        rightElementSelector.UpdateViews();
        shieldElementSelector.UpdateViews();
    }

    public override void UpdateViews() {
        base.UpdateViews();
        // dynamicData is set in PostLoad; before that the stored indices are not yet known.
        if (dynamicData == null) return;
        // Pushes the stored preselections into the selectors.
        leftWeaponSelector.SetupCurrentSelect(leftWeaponSelectIndex);
        leftElementSelector.SetupCurrentSelect(leftElementSelectIndex);
        rightWeaponSelector.SetupCurrentSelect(rightWeaponSelectIndex);
        rightElementSelector.SetupCurrentSelect(rightElementSelectIndex);
        shieldElementSelector.SetupCurrentSelect(shieldElementSelectIndex);
    }

    private void GamepadInputUpdate() {
        buttonTimer.UpdateTimer(Time.deltaTime);
        if (GameSystem.IsCurrentGamePad() == false) return;
        verticalSwitchTimer.UpdateTimer(Time.deltaTime);
        int iy = InputManager.Instance.uiData.uiArrow.y;
        int ix = InputManager.Instance.uiData.uiArrow.x;

        // Up maps 1→0, 3→2, 4→3, 5→4; down maps 0→1, 2→3, 3→4, 4→5. Down from the left element
        // selector does nothing, so the shield and button row are reached from the right column.
        if (iy != 0 && verticalSwitchTimer.Done) {
            if (iy > 0) {
                if (currentActiveSelector == 1) {
                    OnSelectorChange(0);
                } else if (currentActiveSelector == 3) {
                    OnSelectorChange(2);
                } else if (currentActiveSelector == 4) {
                    OnSelectorChange(3);
                } else if (currentActiveSelector == 5) {
                    OnSelectorChange(4);
                }
            } else {
                if (currentActiveSelector == 0) {
                    OnSelectorChange(1);
                } else if (currentActiveSelector == 2) {
                    OnSelectorChange(3);
                } else if (currentActiveSelector == 3) {
                    OnSelectorChange(4);
                } else if (currentActiveSelector == 4) {
                    OnSelectorChange(5);
                }
            }
            // The horizontal and switch checks below also require this timer to be done.
            verticalSwitchTimer.ResetTimer();
        }
        if (ix != 0 && verticalSwitchTimer.Done) {
            // Left and right move between the weapon and element columns (0↔2, 1↔3); at the shield
            // they do nothing, and in the button row they toggle between Cancel and Confirm.
            if (currentActiveSelector < selectorList.Count) {
                if (ix > 0) {
                    // These checks run one after another, but a move from 0 lands on 2, so the
                    // second cannot also fire.
                    if (currentActiveSelector == 0) {
                        OnSelectorChange(2);
                    }
                    if (currentActiveSelector == 1) {
                        OnSelectorChange(3);
                    }
                } else {
                    if (currentActiveSelector == 2) {
                        OnSelectorChange(0);
                    }
                    if (currentActiveSelector == 3) {
                        OnSelectorChange(1);
                    }
                }
            } else {
                if (selectConfirmButton) {
                    cancelButton.Select();
                    selectConfirmButton = false;
                } else {
                    confirmButton.Select();
                    selectConfirmButton = true;
                }
            }
            verticalSwitchTimer.ResetTimer();
        }

        // Shoulder switches scroll the active selector's value and share the same repeat timer;
        // they do nothing in the button row.
        bool isLeftSwitch = InputManager.Instance.Data.leftSwitch;
        bool isRightSwitch = InputManager.Instance.Data.rightSwitch;
        if (isLeftSwitch && verticalSwitchTimer.Done && currentActiveSelector < selectorList.Count) {
            selectorList[currentActiveSelector].MovePrev();
            verticalSwitchTimer.ResetTimer();
        }
        if (isRightSwitch && verticalSwitchTimer.Done && currentActiveSelector < selectorList.Count) {
            selectorList[currentActiveSelector].MoveNext();
            verticalSwitchTimer.ResetTimer();
        }
    }

    private void OnConfirmWindowCallback(EventMessage e) {
        // Only a confirmed answer to the exit prompt acts; the time scale is set back to 1 before
        // exiting.
        bool isConfirm = e.GetExtra<bool>("ConfirmResult");

        if (isConfirm && e.GetExtra<string>("ConfirmContent") == "ConfirmGameExit") {
            GameSystem.Instance.isGameExecute = true;
            Time.timeScale = 1.0f;
            GameSystem.ExitGame();
        }
    }

    private void OnSelectorChange(int index) {
        if (currentActiveSelector == index) return;
        // Leaving a selector clears its highlight; leaving the button row returns the UI selection
        // to the window content.
        if (currentActiveSelector < selectorList.Count) {
            selectorList[currentActiveSelector].SetSelected(false);
        } else {
            windowContentSelect.Select();
        }

        if (index < selectorList.Count) {
            selectorList[index].SetSelected(true);
        } else {
            // Entering the button row always selects Confirm and records it, so the next
            // horizontal press moves to Cancel.
            selectConfirmButton = true;
            confirmButton.Select();
        }
        currentActiveSelector = index;
    }

    private void OnCancelButtonClick() {
        if (buttonTimer.Done == false) return;
        // The content key ties the confirm answer back to OnConfirmWindowCallback.
        WindowUtils.RequestConfirmWindow(identifier.TagName, "是否确认退出游戏", "ConfirmGameExit");
        buttonTimer.ResetTimer();
    }

    private void OnConfirmButtonClick() {
        if (buttonTimer.Done == false) return;
        
        // Player data is reset first, then each selector's position is mapped through its data
        // list to the stored number: position 2 with weapon 2 filtered out sets weapon 3.
        dynamicData.ResetPlayerData();
        int leftWeaponIndex = leftWeaponSelector.GetCurrentSelectIndex();
        dynamicData.ChangeLeftWeapon(leftWeaponData[leftWeaponIndex].number);
        int leftElementIndex = leftElementSelector.GetCurrentSelectIndex();
        dynamicData.ChangeLeftElement(leftElementData[leftElementIndex].number);
        int rightWeaponIndex = rightWeaponSelector.GetCurrentSelectIndex();
        dynamicData.ChangeRightWeapon(rightWeaponData[rightWeaponIndex].number);
        int rightElementIndex = rightElementSelector.GetCurrentSelectIndex();
        dynamicData.ChangeRightElement(rightElementData[rightElementIndex].number);
        int shieldElementIndex = shieldElementSelector.GetCurrentSelectIndex();
        dynamicData.SetupMagicShieldElement(shieldElementData[shieldElementIndex].number);
        GameSystem.EnterGame();
        buttonTimer.ResetTimer();
    }
}
