/*
 * Runs the between-stages window. In it the player spends essence to restore health and shields,
 * sets element types for the left, right and shield slots, and browses four randomly drawn upgrade
 * offers. The player can also watch reward videos for extra essence or material, then exit the
 * game or go on to the next stage. LoadViews finds the views, and PostLoad then wires the
 * broadcasts, the confirm-window callback, the gamepad update and the selector data. Showing the
 * window pauses the game and hiding it resumes play. Gamepad navigation moves through four parts
 * tracked by selectPartIndex: 0 status buttons, 1 element selectors, 2 upgrade boxes and 3 the
 * exit and next buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Views;
using SeldaDex.Services.Broadcast;
using UnityEngine.UI;
using SeldaDex.Services.Events;

public class StageClearWindow : ViewWindow
{
    public const string WINDOW_IDENTIFIER = "StageClearWindow";
    #region 界面成员
    private Selectable windowContentSelect;

    private UIValueBar healthBar;
    private UIValueBar phyShieldBar;
    private UIValueBar magShieldBar;
    private Button healButton;
    private Button fullHealButton;
    private Button repairButton;
    private Button fullReapirButton;
    private Button chargeButton;
    private Button fullChargeButton;
    /// <summary>
    /// Holds the six restore buttons in the order LoadViews adds them, which is also the order the
    /// gamepad steps through with statusSelectIndex.
    /// </summary>
    private List<Button> statusButtonList;

    private TextBox essenceBox;
    private Button getEssenceButton;
    private Image statusFrame;

    private int statusSelectIndex;
    /// <summary>
    /// Each selector gets its own list of the same six element entries, filled in PostLoad.
    /// </summary>
    private List<BaseItemData> leftElementData = new List<BaseItemData>();
    private List<BaseItemData> rightElementData = new List<BaseItemData>();
    private List<BaseItemData> shieldElementData = new List<BaseItemData>();
    private HorizontalScrollerSelector leftElementSelector;
    private HorizontalScrollerSelector rightElementSelector;
    private HorizontalScrollerSelector shieldElementSelector;
    private List<HorizontalScrollerSelector> elementSelectorList;

    private int elementSelectIndex;
    /// <summary>
    /// While this is set, the next UpdateViews draws fresh upgrade offers and then clears it.
    /// BeforeWindowShow sets it, so each showing gets new offers while later refreshes keep them.
    /// </summary>
    private bool pickNewUpgrades = true;
    private List<UpgradeBox> upgradeBoxList;
    private int upgradeSelectIndex;
    /// <summary>
    /// Scratch pool of upgrade type numbers that PickRandomUpgradeItems refills and draws from.
    /// </summary>
    private List<int> upgradeList;
    private TextBox materialBox;
    private Button getMaterialButton;

    private Button exitButton;
    private Button nextButton;
    /// <summary>
    /// True when the gamepad highlight in the button area is on Next, and false when it is on Exit.
    /// </summary>
    private bool selectConfirmButton;
    #endregion

    #region 其他成员
    private DynamicDataService dynamicData;
    private WindowCallbackProcessor callbackProcessor;
    /// <summary>
    /// Throttles Exit and Next: a click acts only once this three-second timer is done, and each
    /// accepted click restarts it.
    /// </summary>
    private CommonTimer buttonTimer;
    /// <summary>
    /// Limits gamepad navigation to one step per quarter second; each step resets it.
    /// </summary>
    private CommonTimer verticalSwitchTimer;
    private int selectPartIndex;
    private bool isFocused;
    /// <summary>
    /// Set once the Next button has requested the interstitial ad, so the request is made at most
    /// once; nothing in this class clears it.
    /// </summary>
    private bool isExpressShow;
    /// <summary>
    /// Set by the "InteractionAd" broadcast. Until then, Next requests the ad instead of advancing.
    /// </summary>
    private bool canMoveNext;
    /// <summary>
    /// Guards against opening a second reward-video prompt while one is pending. The confirm
    /// callback and most reward-video broadcasts clear it.
    /// </summary>
    private bool isVideoPlay;
    /// <summary>
    /// Chooses what a finished video pays: essence when true, common material when false.
    /// </summary>
    private bool isGetEssence;
    /// <summary>
    /// Number of finished videos for each reward kind, used to step the reward down from 5 to 3 to
    /// 1.
    /// </summary>
    private int videoWatchTimeEssence;
    private int videoWatchTimeMaterial;
    #endregion

    protected override void LoadMembers()
    {
        base.LoadMembers();
        callbackProcessor = new WindowCallbackProcessor();
        verticalSwitchTimer = new CommonTimer(0.25f, true);
        buttonTimer = new CommonTimer(3.0f, true);
        statusButtonList = new List<Button>();
        elementSelectorList = new List<HorizontalScrollerSelector>();
        upgradeList = new List<int>();
        upgradeBoxList = new List<UpgradeBox>();
        statusSelectIndex = 0;
        elementSelectIndex = 0;
        upgradeSelectIndex = 0;
        selectPartIndex = 0;
        selectConfirmButton = true;
    }

    protected override void LoadViews()
    {
        base.LoadViews();
        windowContentSelect = FindComponent<Selectable>("WindowContent");

        healthBar = FindComponent<UIValueBar>("WindowContent/LeftArea/PlayerStatusBox/StateValueBars/HealthBox/ValueBar");
        phyShieldBar = FindComponent<UIValueBar>("WindowContent/LeftArea/PlayerStatusBox/StateValueBars/PhysicBox/ValueBar");
        magShieldBar = FindComponent<UIValueBar>("WindowContent/LeftArea/PlayerStatusBox/StateValueBars/MagicBox/ValueBar");
        healButton = FindComponent<Button>("WindowContent/LeftArea/PlayerStatusBox/ButtonArea/SingleHealButton");
        repairButton = FindComponent<Button>("WindowContent/LeftArea/PlayerStatusBox/ButtonArea/SingleRepairButton");
        chargeButton = FindComponent<Button>("WindowContent/LeftArea/PlayerStatusBox/ButtonArea/SingleChargeButton");
        fullHealButton = FindComponent<Button>("WindowContent/LeftArea/PlayerStatusBox/ButtonArea/FullHealButton");
        fullReapirButton = FindComponent<Button>("WindowContent/LeftArea/PlayerStatusBox/ButtonArea/FullRepairButton");
        fullChargeButton = FindComponent<Button>("WindowContent/LeftArea/PlayerStatusBox/ButtonArea/FullChargeButton");
        statusButtonList.Add(healButton);
        statusButtonList.Add(repairButton);
        statusButtonList.Add(chargeButton);
        statusButtonList.Add(fullHealButton);
        statusButtonList.Add(fullReapirButton);
        statusButtonList.Add(fullChargeButton);

        essenceBox = FindComponent<TextBox>("WindowContent/LeftArea/EssenceBox/TextBox");
        getEssenceButton = FindComponent<Button>("WindowContent/LeftArea/EssenceBox/ADButton");
        statusFrame = FindComponent<Image>("WindowContent/LeftArea/Frame");

        leftElementSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/MiddleArea/PlayerElementBox/LeftBox/Selector");
        rightElementSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/MiddleArea/PlayerElementBox/RightBox/Selector");
        shieldElementSelector = FindComponent<HorizontalScrollerSelector>("WindowContent/MiddleArea/PlayerElementBox/ShieldBox/Selector");
        elementSelectorList.Add(leftElementSelector);
        elementSelectorList.Add(rightElementSelector);
        elementSelectorList.Add(shieldElementSelector);

        // Four upgrade boxes are expected, named Upgrade (0) to Upgrade (3). Both the navigation
        // and the offer picker rely on this count.
        for (int i = 0; i < 4; i++)
        {
            upgradeBoxList.Add(FindComponent<UpgradeBox>(string.Format("WindowContent/RightArea/UpgradeBox/Upgrade ({0})", i)));
        }
        materialBox = FindComponent<TextBox>("WindowContent/RightArea/MaterialBox/TextBox");
        getMaterialButton = FindComponent<Button>("WindowContent/RightArea/MaterialBox/ADButton");
        

        exitButton = FindComponent<Button>("WindowContent/ButtonArea/ExitButton");
        nextButton = FindComponent<Button>("WindowContent/ButtonArea/NextButton");
        exitButton.SetupButtonListener(OnExitButtonClick);
        nextButton.SetupButtonListener(OnNextButtonClick);

        healButton.SetupButtonListener(OnHealButtonClick);
        repairButton.SetupButtonListener(OnAddPhyShieldButtonClick);
        chargeButton.SetupButtonListener(OnAddMagShieldButtonClick);
        fullHealButton.SetupButtonListener(OnFullHealButtonClick);
        fullReapirButton.SetupButtonListener(OnFullReapirButtonClick);
        fullChargeButton.SetupButtonListener(OnFullChargeButtonClick);
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        dynamicData = GameSystem.Instance.dynamicData;
        BroadcastFilter filter = new BroadcastFilter("UpgradeApply", "InteractionAd","RewardVideo");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
        callbackProcessor.RegisterWindowCallback("ConfirmWindow", OnConfirmWindowCallback);

        // Gamepad input is read in the FINAL update pass. The frame that marks part 0 is shown
        // only when a gamepad is the current input.
        RegisterUpdateFunction(ActiveUpdateType.FINAL, GamepadInputUpdate);
        statusFrame.gameObject.SetActive(GameSystem.IsCurrentGamePad());

        // Six element entries, numbered 0 to 5, are built for each selector. Their titles come
        // from ElementConfig.elementLongNameList, which must hold at least six names.
        for (int i = 0; i <= 5; i++)
        {
            BaseItemData leftElement = new BaseItemData();
            leftElement.number = i;
            leftElement.identifier = "ElementIcon_";
            leftElement.title = ElementConfig.elementLongNameList[i];
            leftElementData.Add(leftElement);

            BaseItemData rightElement = new BaseItemData();
            rightElement.number = i;
            rightElement.identifier = "ElementIcon_";
            rightElement.title = ElementConfig.elementLongNameList[i];
            rightElementData.Add(rightElement);

            BaseItemData shieldElement = new BaseItemData();
            shieldElement.number = i;
            shieldElement.identifier = "ElementIcon_";
            shieldElement.title = ElementConfig.elementLongNameList[i];
            shieldElementData.Add(shieldElement);
        }
        leftElementSelector.SetupData(leftElementData);
        // Selector changes are written straight back to the dynamic data through the three
        // element-change handlers.
        leftElementSelector.itemSelectListener += OnLeftElementChange;
        rightElementSelector.SetupData(rightElementData);
        rightElementSelector.itemSelectListener += OnRightElementChange;
        shieldElementSelector.SetupData(shieldElementData);
        shieldElementSelector.itemSelectListener += OnShieldElementChange;

        // Boxes are tagged with this window's tag name and start unselected; a box is marked only
        // when gamepad navigation enters part 2.
        for (int i = 0; i < upgradeBoxList.Count; i++)
        {
            upgradeBoxList[i].SetupParentIdentifier(identifier.TagName);
            upgradeBoxList[i].Unselect();
        }
        getEssenceButton.SetupButtonListener(OnGetEssenceButtonClick);
        getMaterialButton.SetupButtonListener(OnGetMaterialButtonClick);
    }

    protected override void HandleEvent(EventMessage e)
    {
        base.HandleEvent(e);
        // Events are passed on so the callback processor can route the confirm window's reply to
        // OnConfirmWindowCallback.
        callbackProcessor.ProcessEvent(e);
    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();
        // Resumes the game that OnAfterShow paused.
        GameSystem.ResumeGame();
    }

    #region 按键行为
    private void GamepadInputUpdate()
    {
        // The click throttle runs on every pass whatever the input device, so mouse and touch
        // clicks are throttled too.
        buttonTimer.UpdateTimer(activeDeltaTime);

        // Navigation runs only with a gamepad while the window is focused. Focus is dropped while
        // a confirm window is open.
        if (GameSystem.IsCurrentGamePad() && isFocused)
        {
            verticalSwitchTimer.UpdateTimer(activeDeltaTime);

            int x = InputManager.Instance.uiData.uiArrow.x;
            int y = InputManager.Instance.uiData.uiArrow.y;
            bool lb = InputManager.Instance.Data.leftSwitch;
            bool rb = InputManager.Instance.Data.rightSwitch;

            // Frames with no arrow or shoulder input dispatch nothing; otherwise the active part
            // decides how the input is used.
            if (x != 0 || y != 0 || lb || rb)
            {
                if (selectPartIndex == 0)
                {
                    OperateStatusBox(x, y);
                }
                else if (selectPartIndex == 1)
                {
                    OperateElementBox(x, y, lb, rb);
                }
                else if(selectPartIndex == 2)
                {
                    OperateUpgradeBox(x, y);
                }
                else
                {
                    OperateButtonArea(x, y);
                }
            }
        }
    }

    private void OperateStatusBox(int x, int y)
    {
        // A positive y lowers the index. For example, with the third button (index 2) selected, y
        // = 1 gives index 1. The index is worked out before the timer check but is used only once
        // the timer is done.
        int index = statusSelectIndex - y;

        if (verticalSwitchTimer.Done)
        {
            // Only a rightward push leaves this part, moving to the element selectors.
            if (x > 0)
            {
                OnSelectPartChange(1);
                verticalSwitchTimer.ResetTimer();
            }

            // Indices outside 0 to 5 are ignored, so pushing past the first or last button does
            // nothing.
            if (statusSelectIndex != index && index >= 0 && index < statusButtonList.Count)
            {
                statusButtonList[index].Select();
                statusSelectIndex = index;
                verticalSwitchTimer.ResetTimer();
            }
        }
    }

    private void OperateElementBox(int x, int y, bool lb, bool rb)
    {
        if (verticalSwitchTimer.Done)
        {
            int index = elementSelectIndex - y;
            // Three selectors are stacked, so only indices 0 to 2 are accepted. The old selector
            // is cleared before the new one is marked.
            if (elementSelectIndex != index && index >= 0 && index < 3)
            {
                elementSelectorList[elementSelectIndex].SetSelected(false);
                elementSelectorList[index].SetSelected(true);
                elementSelectIndex = index;
                verticalSwitchTimer.ResetTimer();
            }

            // Left goes back to the status buttons and right goes on to the upgrade boxes.
            if (x < 0)
            {
                OnSelectPartChange(0);
                verticalSwitchTimer.ResetTimer();
            }
            else if (x > 0)
            {
                OnSelectPartChange(2);
                verticalSwitchTimer.ResetTimer();
            }

            // Shoulder buttons step the focused selector to its previous or next element. A
            // vertical move made earlier in the same step has already changed which selector that
            // is.
            if (lb)
            {
                elementSelectorList[elementSelectIndex].MovePrev();
                verticalSwitchTimer.ResetTimer();
            }
            if(rb)
            {
                elementSelectorList[elementSelectIndex].MoveNext();
                verticalSwitchTimer.ResetTimer();
            }
        }
    }

    private void OperateUpgradeBox(int x, int y)
    {
        if (verticalSwitchTimer.Done)
        {
            int index = upgradeSelectIndex - y;
            if (upgradeSelectIndex != index)
            {
                // Within range, the highlight moves between boxes. Moving down past the last box,
                // where the index equals the count, goes to the button area; moving up past the
                // first box is ignored.
                if (index >= 0 && index < upgradeBoxList.Count)
                {
                    upgradeBoxList[upgradeSelectIndex].Unselect();
                    upgradeBoxList[index].Select();
                    upgradeSelectIndex = index;
                    verticalSwitchTimer.ResetTimer();
                }
                else
                {
                    if (y < 0)
                    {
                        OnSelectPartChange(3);
                        verticalSwitchTimer.ResetTimer();
                    }
                }
            }

            // Left returns to the element selectors; this part has no rightward exit.
            if(x < 0)
            {
                OnSelectPartChange(1);
                verticalSwitchTimer.ResetTimer();
            }
        }
    }

    private void OperateButtonArea(int x, int y)
    {
        if (verticalSwitchTimer.Done)
        {
            if (x != 0)
            {
                // Any horizontal push toggles between Next and Exit, since the area holds only
                // those two buttons.
                selectConfirmButton = !selectConfirmButton;
                if (selectConfirmButton)
                {
                    nextButton.Select();
                }
                else
                {
                    exitButton.Select();
                }
            }
            else
            {
                // Up returns to the upgrade boxes. The timer is reset after any input in this
                // part, even shoulder presses that do nothing here.
                if (y > 0)
                {
                    OnSelectPartChange(2);
                }
            }
            verticalSwitchTimer.ResetTimer();
        }
    }

    /// <summary>
    /// First leaves the current part, clearing its highlight and resetting its index, then enters
    /// the new part. Nothing happens if the part is unchanged.
    /// </summary>
    private void OnSelectPartChange(int index)
    {
        if (selectPartIndex != index)
        {
            if (selectPartIndex == 0)
            {
                statusFrame.gameObject.SetActive(false);
            }
            else if (selectPartIndex == 1)
            {
                elementSelectorList[elementSelectIndex].SetSelected(false);
                elementSelectIndex = 0;
            }
            else if (selectPartIndex == 2)
            {
                upgradeBoxList[upgradeSelectIndex].Unselect();
                upgradeSelectIndex = 0;
            }
            else
            {
                // Leaving the button area parks the selection on the window content and makes Next
                // the default target again.
                windowContentSelect.Select();
                selectConfirmButton = true;
            }

            if (index == 0)
            {
                statusFrame.gameObject.SetActive(true);
                statusButtonList[statusSelectIndex].Select();
            }
            else if (index == 1)
            {
                windowContentSelect.Select();
                elementSelectorList[elementSelectIndex].SetSelected(true);
            }
            else if (index == 2)
            {
                // selectPartIndex still holds the old part here. Coming back up from the button
                // area (3) therefore starts on the last box, index 3 with four boxes, while coming
                // from the element selectors starts on index 0.
                if (selectPartIndex > index)
                {
                    upgradeSelectIndex = upgradeBoxList.Count - 1;
                }
                upgradeBoxList[upgradeSelectIndex].Select();
            }
            else
            {
                nextButton.Select();
            }
            selectPartIndex = index;
        }
    }

    /// <summary>
    /// Focus is dropped while the exit confirm window is up and restored in its callback. On a
    /// gamepad, the selection moves to the content panel or back to Exit to match.
    /// </summary>
    private void SetupFocus(bool focus)
    {
        isFocused = focus;

        if (GameSystem.IsCurrentGamePad())
        {
            if (focus)
            {
                exitButton.Select();
            }
            else
            {
                windowContentSelect.Select();
            }
        }
    }
    #endregion

    #region 界面显示
    protected override void OnAfterShow()
    {
        base.OnAfterShow();
        // The pause taken here is undone in OnAfterHide, and setting isFocused enables gamepad
        // navigation.
        GameSystem.PauseGame();
        isFocused = true;
    }

    protected override void BeforeWindowShow()
    {
        base.BeforeWindowShow();
        pickNewUpgrades = true;
        NotifyUpdate();
        // Preloads the interstitial ad that the Next button may request later.
        AnalysisManager.Instance.LoadExpressIntersititialAdvertise();
    }

    protected override void BeforeUpdate()
    {
        base.BeforeUpdate();
        leftElementSelector.UpdateViews();
        rightElementSelector.UpdateViews();
        shieldElementSelector.UpdateViews();
        // Every refresh moves the gamepad selection back to the first status button; on other
        // devices it parks the selection on the window content.
        if (GameSystem.IsCurrentGamePad())
        {
            statusButtonList[0].Select();
        }
        else
        {
            windowContentSelect.Select();
        }
    }

    public override void UpdateViews()
    {
        base.UpdateViews();
        UpdatePlayerStatus();
        UpdatePlayerElementInfo();
        UpdatePlayerResourceInfo();

        if(pickNewUpgrades)
        {
            PickRandomUpgradeItems();
            pickNewUpgrades = false;
        }
    }

    private void UpdatePlayerStatus()
    {
        float value = dynamicData.GetPlayerHealthPercentage();
        healthBar.ChangeValue(value);

        string atlas = "DynamicUISprite";
        string healBtn;
        // Uses the same tiers as the HUD health bar. At 0.8 and above it is bar_HP_1, from 0.35 it
        // is bar_HP_2, and lower values get bar_HP_3; for example, 0.3 gets bar_HP_3.
        if(value >= 0.8f)
        {
            //状态良好
            healBtn = "bar_HP_1";
            healthBar.ChangeSprite(GameSystem.Instance.atlasService.GetSprite(atlas, healBtn));
        }
        else if(value >= 0.35f)
        {
            //状态一般
            healBtn = "bar_HP_2";
            healthBar.ChangeSprite(GameSystem.Instance.atlasService.GetSprite(atlas, healBtn));
        }
        else
        {
            //状态糟糕
            healBtn = "bar_HP_3";
            healthBar.ChangeSprite(GameSystem.Instance.atlasService.GetSprite(atlas, healBtn));
        }

        value = dynamicData.GetPhysicShieldPercentage();
        phyShieldBar.ChangeValue(value);

        value = dynamicData.GetMagicShieldPercentage();
        magShieldBar.ChangeValue(value);
    }

    private void UpdatePlayerElementInfo()
    {
        //玩家元素类型
        leftElementSelector.SetupCurrentSelect(dynamicData.GetPlayerLeftElement());
        rightElementSelector.SetupCurrentSelect(dynamicData.GetPlayerRightElement());
        shieldElementSelector.SetupCurrentSelect(dynamicData.GetMagicShieldElement());
    }

    private void UpdatePlayerResourceInfo()
    {
        //玩家资源
        essenceBox.text = dynamicData.GetPlayerMagicEssenceCount().ToString();
        materialBox.text = dynamicData.GetPlayerCommonMaterialCount().ToString();
    }

    private void PickRandomUpgradeItems()
    {
        upgradeList.Clear();
        // The pool holds eleven upgrade types, numbered 0 to 10.
        for(int i = 0; i <= 10; i++)
        {
            upgradeList.Add(i);
        }

        for(int i = 0; i < 4; i++)
        {
            int index = SeldaDex.Utils.NumberUtils.RandomInteger(upgradeList.Count - 1);
            int upgrade = upgradeList[index];
            upgradeBoxList[i].SetupUpgradeType(upgrade);
            upgradeBoxList[i].NotifyUpdate();
            // Each drawn type is removed from the pool, so the four boxes never share a type. The
            // pool shrinks from 11 to 7 over the loop, and the draw bound follows its count.
            upgradeList.RemoveAt(index);
        }
    }
    #endregion

    #region 界面交互
    private void OnConfirmWindowCallback(EventMessage e)
    {
        SetupFocus(true);
        bool confirmResult = e.GetExtra<bool>("ConfirmResult");
        string content = e.GetExtra<string>("ConfirmContent");

        // Only a confirmed exit prompt ends the game. The execution flag and time scale are set
        // back to normal before exiting.
        if (confirmResult && content == "ConfirmGameExit")
        {
            GameSystem.Instance.isGameExecute = true;
            Time.timeScale = 1.0f;
            GameSystem.ExitGame();
        }

        // Every reply, to either prompt, clears isVideoPlay so a new reward prompt can open.
        isVideoPlay = false;
    }


    private void OnLeftElementChange(int index)
    {
        dynamicData.ChangeLeftElement(index);
    }

    private void OnRightElementChange(int index)
    {
        dynamicData.ChangeRightElement(index);
    }

    private void OnShieldElementChange(int index)
    {
        dynamicData.SetupMagicShieldElement(index);
    }

    private void OnExitButtonClick()
    {
        if (buttonTimer.Done)
        {
            SetupFocus(false);
            WindowUtils.RequestConfirmWindow(identifier.TagName, "是否确认退出游戏", "ConfirmGameExit");
            buttonTimer.ResetTimer();
        }
    }

    private void OnNextButtonClick()
    {
        if (buttonTimer.Done)
        {
            // Until the "InteractionAd" broadcast sets canMoveNext, Next only requests the
            // interstitial, and only on its first press. Once allowed, Next broadcasts GameNext to
            // the game system.
            if (!canMoveNext)
            {
                if(!isExpressShow)
                {
                    AnalysisManager.Instance.ShowExpressIntersititialAdvertise();
                    isExpressShow = true;
                }
            }
            else
            {
                GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameNext"));
            }
            buttonTimer.ResetTimer();
        }
    }

    private void OnHealButtonClick()
    {
        // Heal works only below full health and costs one essence for a restore of 10. Without
        // enough essence, a reward video is offered instead.
        if(dynamicData.GetPlayerHealthPercentage() < 1.0f)
        {
            if (dynamicData.GetPlayerMagicEssenceCount() >= 1)
            {
                dynamicData.ChangePlayerMagicEssence(-1);
                dynamicData.PlayerRestoreHealth(10);
                NotifyUpdate();
            }
            else
            {
                OnNoEnoughEssence();
            }
        }
        else
        {
            GameSystem.ShowGameNotice("生命值已满", 2.0f);
        }
    }

    private void OnAddPhyShieldButtonClick()
    {
        // The shield must be above zero and below full; otherwise the full-shield notice is shown.
        if(dynamicData.GetPhysicShield() > 0 && dynamicData.GetPhysicShieldPercentage() < 1.0f)
        {
            if (dynamicData.GetPlayerMagicEssenceCount() >= 1)
            {
                dynamicData.ChangePlayerMagicEssence(-1);
                dynamicData.PlayerRestorePhysicShield(10);
                NotifyUpdate();
            }
            else
            {
                OnNoEnoughEssence();
            }
        }
        else
        {
            GameSystem.ShowGameNotice("物理护盾完好", 2.0f);
        }
    }

    private void OnAddMagShieldButtonClick()
    {
        if (dynamicData.GetMagicShield() > 0 && dynamicData.GetMagicShieldPercentage() < 1.0f)
        {
            if (dynamicData.GetPlayerMagicEssenceCount() >= 1)
            {
                dynamicData.ChangePlayerMagicEssence(-1);
                dynamicData.PlayerRestoreMagicShield(10);
                NotifyUpdate();
            }
            else
            {
                OnNoEnoughEssence();
            }
        }
        else
        {
            GameSystem.ShowGameNotice("魔法护盾完好", 2.0f);
        }
    }

    private void OnFullHealButtonClick()
    {
        // The check's result is read as a cost. Above zero, it is the essence a full restore
        // needs; zero means already full; below zero means not enough essence.
        int requirement = dynamicData.CheckHealthRecoverEssence();
        if(requirement > 0)
        {
            dynamicData.ChangePlayerMagicEssence(-requirement);
            dynamicData.PlayerResetHealth();
            NotifyUpdate();
        }
        else if(requirement == 0)
        {
            GameSystem.ShowGameNotice("生命值已满", 2.0f);
        }
        else
        {
            OnNoEnoughEssence();
        }
    }

    private void OnFullReapirButtonClick()
    {
        int requirement = dynamicData.CheckPhysicShieldRecoverEssence();
        if (requirement > 0)
        {
            dynamicData.ChangePlayerMagicEssence(-requirement);
            dynamicData.PlayerResetPhysicShield();
            NotifyUpdate();
        }
        else if (requirement == 0)
        {
            GameSystem.ShowGameNotice("物理护盾完好", 2.0f);
        }
        else
        {
            OnNoEnoughEssence();
        }
    }

    private void OnFullChargeButtonClick()
    {
        int requirement = dynamicData.CheckMagicShieldRecoverEssence();
        if (requirement > 0)
        {
            dynamicData.ChangePlayerMagicEssence(-requirement);
            dynamicData.PlayerResetMagicShield();
            NotifyUpdate();
        }
        else if (requirement == 0)
        {
            GameSystem.ShowGameNotice("魔法护盾完好", 2.0f);
        }
        else
        {
            OnNoEnoughEssence();
        }
    }

    /// <summary>
    /// Opens the reward-video prompt unless one is already pending; isGetEssence makes a finished
    /// video pay essence.
    /// </summary>
    private void OnNoEnoughEssence()
    {
        if (!isVideoPlay)
        {
            isGetEssence = true;
            WindowUtils.RequestConfirmWindow(identifier.TagName, "当前魔素数量不足，是否观看视频广告获取额外魔素？", "ConfirmRewardVideo");
            isVideoPlay = true;
        }
    }

    private void OnGetEssenceButtonClick()
    {
        if (!isVideoPlay)
        {
            isGetEssence = true;
            WindowUtils.RequestConfirmWindow(identifier.TagName, "是否观看视频广告获取额外魔素？", "ConfirmRewardVideo");
            isVideoPlay = true;
        }
    }

    private void OnGetMaterialButtonClick()
    {
        if (!isVideoPlay)
        {
            // Clearing isGetEssence makes a finished video pay common material instead of essence.
            isGetEssence = false;
            WindowUtils.RequestConfirmWindow(identifier.TagName, "是否观看视频广告获取额外素材？", "ConfirmRewardVideo");
            isVideoPlay = true;
        }
    }
    #endregion

    #region 消息
    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        string action = msg.BroadcastAction;

        if (action == "UpgradeApply")
        {
            // An applied upgrade changes player data, so the window is refreshed.
            NotifyUpdate();
        }
        else if (action == "InteractionAd")
        {
            canMoveNext = true;
        }
        else if(action == "RewardVideo" && isVisible)
        {
            // Reward-video news is handled only while the window is visible. When the ad shows,
            // the prompt guard is released.
            if(msg.BroadcastContent == "AdvertiseShow")
            {
                isVideoPlay = false;
            }
            else if(msg.BroadcastContent == "AdvertiseDone")
            {
                if (isGetEssence)
                {
                    int offset;
                    // The reward falls with each watch of the same kind: 5 for the first, 3 for
                    // the second and 1 for every later one. Essence and material keep separate
                    // counts, so a first material video still pays 5 after two essence videos.
                    if (videoWatchTimeEssence == 0)
                    {
                        offset = 5;
                    }
                    else if (videoWatchTimeEssence == 1)
                    {
                        offset = 3;
                    }
                    else
                    {
                        offset = 1;
                    }
                    dynamicData.ChangePlayerMagicEssence(offset);
                    videoWatchTimeEssence++;
                    WindowUtils.RequestNoticeWindow(identifier.TagName, string.Format("观看视频获得{0}个魔素", offset));
                }
                else
                {
                    int offset;
                    if (videoWatchTimeMaterial == 0)
                    {
                        offset = 5;
                    }
                    else if (videoWatchTimeMaterial == 1)
                    {
                        offset = 3;
                    }
                    else
                    {
                        offset = 1;
                    }
                    dynamicData.ChangePlayerCommonMaterial(offset);
                    videoWatchTimeMaterial++;
                    WindowUtils.RequestNoticeWindow(identifier.TagName, string.Format("观看视频获得{0}个素材", offset));
                }
                NotifyUpdate();
                isGetEssence = false;
            }
            else
            {
                // Any other content releases both the prompt guard and the reward choice.
                isVideoPlay = false;
                isGetEssence = false;
            }
        }
    }
    #endregion
}
