/*
 * Runs an options window where the player picks an input type from a fixed subset of the global
 * input names, sets music and effect volume and a transparency level, and confirms. LoadViews
 * finds the controls and wires their handlers. PostLoad then fills the dropdown and presets each
 * selection control from GameSystem.Instance.gameConfigs. Each handler passes its change to
 * GameSystem straight away, and the confirm button calls UpdateGameConfiguration and dismisses the
 * window. Navigation is rebuilt before the window is shown and after each input change, so it
 * matches whether a gamepad is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.EventSystems;
using UnityEngine.UI;

using SeldaDex.Views;
using SeldaDex.Widgets;
using SeldaDex.AudioManagement;
using SeldaDex.Basics;

public class GameOptionWindow : ViewWindow
{
    /// <summary>
    /// MenuView compares this against a callback's WindowIdentifier extra to tell when this window
    /// has reported back.
    /// </summary>
    public const string WINDOW_IDENTIFIER = "GameOptionWindow";

    Selectable windowContentSelect;
    Button confirmButton;
    Dropdown inputDropdown;
    CheckGroup musicVolumeGroup;
    CheckGroup effectVolumeGroup;
    CheckGroup transparentGroup;

    /// <summary>
    /// Holds the names shown in the dropdown, in dropdown order; a dropdown value indexes this
    /// list, not GlobalConfigs.GameInputTypeNameList.
    /// </summary>
    List<string> platformInputList;

    int currentOptionIndex;
    CommonTimer verticalSwitchTimer;

    protected override void PreLoad()
    {
        base.PreLoad();
        platformInputList = new List<string>();
        verticalSwitchTimer = new CommonTimer(0.25f, true);

        // Only global entries 2 and 3 are offered, so dropdown value 0 is global entry 2 and value
        // 1 is global entry 3, mapped back by name through IndexOf.
        platformInputList.Add(GlobalConfigs.GameInputTypeNameList[2]);
        platformInputList.Add(GlobalConfigs.GameInputTypeNameList[3]);
    }

    protected override void LoadViews()
    {
        base.LoadViews();
        windowContentSelect = FindComponent<Selectable>("WindowContent");
        confirmButton = FindComponent<Button>("WindowContent/ConfirmButton");
        inputDropdown = FindComponent<Dropdown>("WindowContent/InputBox/Dropdown");
        musicVolumeGroup = FindComponent<CheckGroup>("WindowContent/MusicBox/VolumeGroup");
        effectVolumeGroup = FindComponent<CheckGroup>("WindowContent/EffectBox/VolumeGroup");
        transparentGroup = FindComponent<CheckGroup>("WindowContent/TransparentBox/TransparentGroup");

        inputDropdown.onValueChanged.AddListener(OnInputChange);
        musicVolumeGroup.OnGroupChange += OnMusicVolumeChange;
        effectVolumeGroup.OnGroupChange += OnEffectVolumeChange;
        transparentGroup.OnGroupChange += OnTransparentChange;

        confirmButton.SetupButtonListener(OnConfirmButtonClick);
    }

    protected override void PostLoad()
    {
        base.PostLoad();

        // Clearing first removes any options the dropdown already had, so its entries match
        // platformInputList one to one.
        inputDropdown.options.Clear();

        for (int i = 0; i < platformInputList.Count; i++)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(platformInputList[i]);
            inputDropdown.options.Add(optionData);
        }

        // check input select
        string inputTypeName = GlobalConfigs.GameInputTypeNameList[GameSystem.Instance.gameConfigs.inputType];
        int inputValue = platformInputList.IndexOf(inputTypeName);

        // If the stored input type is not one of the offered names, the first offered name is used
        // instead. Its global index is applied and saved so the stored configuration agrees with
        // the dropdown.
        if(inputValue < 0)
        {
            inputTypeName = platformInputList[0];
            inputValue = 0;
            int index = GlobalConfigs.GameInputTypeNameList.IndexOf(inputTypeName);
            GameSystem.Instance.ChangeInputType(index);
            GameSystem.Instance.UpdateGameConfiguration();
        }

        // Assigning a different value fires onValueChanged, which runs OnInputChange. Assigning
        // the same value fires nothing and leaves the caption as it was, so the caption is also
        // written directly below.
        inputDropdown.value = inputValue;
        inputDropdown.captionText.text = platformInputList[inputValue];

        // check volume select
        musicVolumeGroup.SetToggleSelected(GameSystem.Instance.gameConfigs.musicVolume, true);
        effectVolumeGroup.SetToggleSelected(GameSystem.Instance.gameConfigs.effectVolume, true);
        // Transparency is stored one higher than the toggle index, so a stored 1 selects toggle 0;
        // OnTransparentChange adds the 1 back.
        transparentGroup.SetToggleSelected(GameSystem.Instance.gameConfigs.uiTrasparent - 1, true);
    }

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();

        UpdateNavigation();
    }

    /// <summary>
    /// With a gamepad, every control gets automatic navigation and the dropdown takes focus.
    /// Otherwise navigation is turned off on every control and the content container is selected,
    /// so directional input cannot move between controls.
    /// </summary>
    void UpdateNavigation()
    {
        var navigation = new UnityEngine.UI.Navigation();

        if (GameSystem.IsCurrentGamePad())
        {
            navigation.mode = UnityEngine.UI.Navigation.Mode.Automatic;

            inputDropdown.navigation = navigation;
            confirmButton.navigation = navigation;
            musicVolumeGroup.SetToggleNavigation(navigation);
            effectVolumeGroup.SetToggleNavigation(navigation);
            transparentGroup.SetToggleNavigation(navigation);

            inputDropdown.Select();
        }
        else
        {
            navigation.mode = UnityEngine.UI.Navigation.Mode.None;

            inputDropdown.navigation = navigation;
            confirmButton.navigation = navigation;
            musicVolumeGroup.SetToggleNavigation(navigation);
            effectVolumeGroup.SetToggleNavigation(navigation);
            transparentGroup.SetToggleNavigation(navigation);


            windowContentSelect.Select();
        }
    }

    #region private listener
    /// <summary>
    /// index is a dropdown value, so the name is mapped back to its global index. Navigation is
    /// rebuilt because the new type may switch between gamepad and non-gamepad handling.
    /// </summary>
    void OnInputChange(int index)
    {
        var inputTypeName = platformInputList[index];
        int typeIndex = GlobalConfigs.GameInputTypeNameList.IndexOf(inputTypeName);
        GameSystem.Instance.ChangeInputType(typeIndex);
        UpdateNavigation();
    }

    void OnMusicVolumeChange(int index)
    {
        GameSystem.Instance.ChangeMusicVolume(index);

        //convert index to linear volume range
        float range = 0.25f * index;
        float convertedVolume = AudioUtils.LinearToDecibel(range);

        AudioManager.Instance.SetupMusicVolume(convertedVolume);
    }

    void OnEffectVolumeChange(int index)
    {
        GameSystem.Instance.ChangeEffectVolume(index);

        //convert index to linear volume range
        float range = 0.25f * index;
        float convertedVolume = AudioUtils.LinearToDecibel(range);

        AudioManager.Instance.SetupEffectVolume(convertedVolume);
    }

    void OnTransparentChange(int index)
    {
        GameSystem.Instance.ChangeTransparent(index + 1);
    }

    /// <summary>
    /// The handlers only call GameSystem's Change methods; UpdateGameConfiguration runs here, just
    /// before the window closes.
    /// </summary>
    void OnConfirmButtonClick()
    {
        GameSystem.Instance.UpdateGameConfiguration();
        DismissWindow();
    }
    #endregion
}
