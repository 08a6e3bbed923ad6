/*
 * Drives the main menu, whose five buttons start the game, start a random game, start the guide,
 * open the options window or quit. Every click is ignored unless the shared buttonTimer reports
 * Done, and the timer is reset after each accepted click. With a gamepad, a registered update
 * reads the vertical UI arrow and moves the selection through the buttons with wraparound,
 * throttled by verticalSwitchTimer. Opening the options window drops focus. When a callback event
 * reports that window, the player input is reinstalled and the last selected button is selected
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using SeldaDex.Basics;
using SeldaDex.Views;
using SeldaDex.Services.Events;

public class MenuView : BaseView {
    /// <summary>
    /// Gets selection when focus is dropped under a gamepad, so no menu button stays selected while
    /// the options window is open.
    /// </summary>
    Selectable menuSelectableArea;

    Button startGameButton;
    Button randomGameButton;
    Button startGuideButton;
    Button setupGameButton;
    Button exitGameButton;

    /// <summary>
    /// The order of this list is the navigation order: index 0 is start game and index 4 is quit.
    /// </summary>
    List<Button> menuButtonList;
    CommonTimer buttonTimer;
    CommonTimer verticalSwitchTimer;

    int currentSelectButtonIndex;

    /// <summary>
    /// While false, GamepadInputUpdate ignores arrows, so the menu does not move while the options
    /// window is in use.
    /// </summary>
    bool isFocused = true;

    protected override void LoadMembers() {
        base.LoadMembers();
        menuButtonList = new List<Button>();
        verticalSwitchTimer = new CommonTimer(0.25f, false);
        buttonTimer = new CommonTimer(3f, true);
        currentSelectButtonIndex = 0;
    }

    protected override void LoadViews() {
        base.LoadViews();

        menuSelectableArea = GetComponent<Selectable>();

        startGameButton = FindComponent<Button>("ButtonArea/StartGameButton");
        randomGameButton = FindComponent<Button>("ButtonArea/StartRandomButton");
        startGuideButton = FindComponent<Button>("ButtonArea/StartGuideButton");
        setupGameButton = FindComponent<Button>("ButtonArea/SetupGameButton");
        exitGameButton = FindComponent<Button>("ButtonArea/QuitGameButton");

        menuButtonList.Add(startGameButton);
        menuButtonList.Add(randomGameButton);
        menuButtonList.Add(startGuideButton);
        menuButtonList.Add(setupGameButton);
        menuButtonList.Add(exitGameButton);

        startGameButton.SetupButtonListener(OnStartGameClick);
        randomGameButton.SetupButtonListener(OnStartRandomClick);
        startGuideButton.SetupButtonListener(OnStartGuideClick);
        setupGameButton.SetupButtonListener(OnSetupGameClick);
        exitGameButton.SetupButtonListener(OnExitGameClick);
    }

    protected override void PostLoad() {
        base.PostLoad();
        UpdateInputManager();
        // Player input is installed before the gamepad update is registered, because that update
        // reads InputManager.Instance.uiData.
        RegisterUpdateFunction(1, GamepadInputUpdate);
    }

    protected override void OnLazyLoad() {
        SetupFocus(true);
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        // Only buttonTimer advances every frame; verticalSwitchTimer advances only while a gamepad
        // is current and the menu has focus.
        buttonTimer.UpdateTimer(Time.deltaTime);
    }

    protected override void HandleEvent(EventMessage e)
    {
        base.HandleEvent(e);

        if(e.Type == EventType.Callback)
        {
            if(e.Content == "CallbackWindow")
            {
                string windowIdentifier = e.GetExtra<string>("WindowIdentifier");

                if(windowIdentifier == GameOptionWindow.WINDOW_IDENTIFIER)
                {
                    // The options window may have changed the input type, so the player input is
                    // reinstalled before focus returns.
                    UpdateInputManager();
                    SetupFocus(true);
                }
            }
        }
    }

    void GamepadInputUpdate() {
        // menu input setup
        if (GameSystem.IsCurrentGamePad()) {
            if (isFocused) {
                verticalSwitchTimer.UpdateTimer(Time.deltaTime);
                if (verticalSwitchTimer.Done) {
                    var data = InputManager.Instance.uiData;
                    int arrow = data.uiArrow.y;

                    if (arrow != 0) {
                        // A positive y moves to the previous index. From index 0, newIndex is -1,
                        // which OnButtonSelecChange wraps to 4.
                        int newIndex = currentSelectButtonIndex - arrow;
                        OnButtonSelecChange(newIndex);
                        // The timer restarts only after a move, so a held arrow moves again only
                        // once the timer is Done, not every frame.
                        verticalSwitchTimer.ResetTimer();
                    }
                }
            }
        }
    }

    void OnButtonSelecChange(int index) {
        if (currentSelectButtonIndex != index) {
            // Wrapping corrects only one step past either end, which is all that an arrow of plus
            // or minus one can produce.
            if (index < 0) {
                index = index + menuButtonList.Count;
            }
            else if (index >= menuButtonList.Count) {
                index = index - menuButtonList.Count;
            }

            menuButtonList[index].Select();
            currentSelectButtonIndex = index;
        }
    }

    void SetupFocus(bool focus) {
        this.isFocused = focus;

        // Selection is moved only for gamepads; with other input types only the focus flag
        // changes.
        if (GameSystem.IsCurrentGamePad()) {
            if (focus) {
                menuButtonList[currentSelectButtonIndex].Select();
            }
            else {
                menuSelectableArea.Select();
            }
        }
    }

    #region private input manager function
    void UpdateInputManager() {
        // Keyboard and gamepad both read the named axes and buttons of KeyboardInput; the virtual
        // stick exists only on the stage.
        if (GameSystem.IsCurrentKeyboard() || GameSystem.IsCurrentGamePad()) {
            InputManager.Instance.SetupPlayerInput(new KeyboardInput(Camera.main));
        }
    }
    #endregion

    #region private function (button click)
    void OnStartGameClick() {
        if (buttonTimer.Done) {
            GameSystem.StartGame();
            buttonTimer.ResetTimer();
        }
    }

    void OnStartRandomClick() {
        if (buttonTimer.Done) {
            GameSystem.StartRandom();
            buttonTimer.ResetTimer();
        }
    }

    void OnStartGuideClick() {
        if (buttonTimer.Done) {
            // Unlike the other start buttons, this one resets the player data in dynamicData
            // first.
            GameSystem.Instance.dynamicData.ResetPlayerData();
            GameSystem.StartGuide();
            buttonTimer.ResetTimer();
        }
    }

    void OnSetupGameClick() {
        if (buttonTimer.Done) {
            // Focus is dropped before the window opens so gamepad arrows stop moving the menu;
            // HandleEvent restores focus when the window's callback arrives.
            SetupFocus(false);
            WindowUtils.RequestMenuGameOptionWindow(this.identifier.TagName);
            buttonTimer.ResetTimer();
        }
    }

    void OnExitGameClick() {
        if (buttonTimer.Done) {
            GameSystem.QuitApplication();
            buttonTimer.ResetTimer();
        }
    }
    #endregion
}
