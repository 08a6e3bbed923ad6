/*
 * Shows one dialogue node at a time. A ConversationStart broadcast loads the node and sets
 * showText, UpdateTextShow types the line out (or shows it at once when skipping), and
 * UpdateNextCheck completes the node on confirm input or after the auto-play delay. Completing
 * runs the node's script, then either opens an animated choice window, announces completion
 * towards the next node, or hides the view when nothing follows. isFocused splits input between
 * the dialogue and the choice window, and isDecision and isCurrentDone stop a node from being
 * completed twice or while choices are open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SeldaDex.Basics;
using SeldaDex.Services.Broadcast;
using SeldaDex.DialogueSystem;
using SeldaDex.Widgets;
using SeldaDex.Components;
using SeldaDex.Utils;

public class ConversationArea : BaseView {

    /// <summary>
    /// False while the pointer is over the button area, so a click on Auto or Skip does not also
    /// count as a confirm that advances the dialogue.
    /// </summary>
    private bool canMoveNext = true;
    /// <summary>
    /// Which button the gamepad has selected: true for Auto, false for Skip; horizontal arrows
    /// toggle it.
    /// </summary>
    private bool isLeftButton = true;
    /// <summary>
    /// True while input drives the dialogue; false while the choice window takes arrows and
    /// confirm. CheckUIConfirmInput and OnDecisionItemClick both read it.
    /// </summary>
    private bool isFocused = true;

    private Selectable convAreaSelect;
    private Text speakerText;
    private Text contentText;

    private GameObject buttonArea;
    private Button autoButton;
    private Text autoButtonText;
    private Button skipButton;

    private RectTransform decisionWindowRect;
    private ComplexVerticalListView decisionList;
    private DialogueDecisionListAdapter decisionListAdapter;
    private List<BaseItemData> decisionDataList;

    private PersistDataService persistData;
    private TextTyperAnimation typerAnimation;
    private CommonTimer nextDelayTimer;
    private CommonTimer autoPlayTimer;
    private CommonTimer skipTimer;

    /// <summary>
    /// Set by a start broadcast; UpdateTextShow consumes it once the view is visible and not
    /// animating, then clears it.
    /// </summary>
    private bool showText;
    private ScenarioNode nodeData;
    /// <summary>
    /// True from ShowDecisionWindow until the chosen node has been announced; it blocks completion
    /// and skipping meanwhile.
    /// </summary>
    private bool isDecision;
    /// <summary>
    /// Cleared when a node's text starts and set by CompleteCurrentNode, so each shown node is
    /// completed at most once however many confirms or auto ticks arrive.
    /// </summary>
    private bool isCurrentDone;
    private bool isAutoPlay;
    private bool isSkip;

    private CommonTimer verticalSwitchTimer;
    /// <summary>
    /// True while the gamepad selection sits on Auto or Skip; manual confirm is ignored then.
    /// </summary>
    private bool isButtonOperate;
    /// <summary>
    /// Position in decisionDataList, not a node index; the node index is the item's number.
    /// </summary>
    private int currentSelectDecisionIndex;

    protected override void LoadMembers() {
        base.LoadMembers();
        // Gamepad repeat gap: a held arrow steps once every 0.25 seconds.
        verticalSwitchTimer = new CommonTimer(0.25f, false);
        // Minimum gap between manual confirms; AfterTextAnimation finishes it early so the first
        // press after typing is not delayed.
        nextDelayTimer = new CommonTimer(0.2f, false);
        // Auto-play waits 2 seconds after typing stops before completing the node.
        autoPlayTimer = new CommonTimer(2, false);
        // Minimum gap of 0.5 seconds between skip presses.
        skipTimer = new CommonTimer(0.5f, true);
        decisionListAdapter = new DialogueDecisionListAdapter();
        decisionDataList = new List<BaseItemData>();
    }

    protected override void LoadViews() {
        base.LoadViews();
        convAreaSelect = GetComponent<Selectable>();
        speakerText = FindComponent<Text>("SpeakerText");
        contentText = FindComponent<Text>("ContentText");
        buttonArea = FindGameObject("ButtonArea");
        autoButton = FindComponent<Button>("ButtonArea/AutoButton");
        autoButtonText = autoButton.FindComponent<Text>("Text");
        skipButton = FindComponent<Button>("ButtonArea/SkipButton");
        decisionWindowRect = FindComponent<RectTransform>("DecisionWindow");
        decisionList = decisionWindowRect.FindComponent<ComplexVerticalListView>("OptionList");

        buttonArea.SetupEventTrigger(OnEnterButtonArea, EventTriggerType.PointerEnter);
        buttonArea.SetupEventTrigger(OnExitButtonArea, EventTriggerType.PointerExit);
        autoButton.SetupButtonListener(OnAutoButtonClick);
        skipButton.SetupButtonListener(OnSkipButtonClick);

        typerAnimation = new TextTyperAnimation(contentText);
        typerAnimation.SetupDuration(0.1f);
    }

    protected override void PostLoad() {
        base.PostLoad();
        persistData = GameSystem.Instance.persistData;

        // ShowDecisionWindow clears and refills this same list object, so the adapter is bound
        // only once, here.
        decisionListAdapter.SetupData(decisionDataList);
        decisionListAdapter.OnClick(OnDecisionItemClick);
        decisionList.SetAdapter(decisionListAdapter);

        BroadcastFilter convFilter = new BroadcastFilter("ConversationOperate");
        RegisterBroadcastReceiver(convFilter, ReceiveBroadcast);

        RegisterUpdateFunction(1, UpdateTextShow);
        RegisterUpdateFunction(1, UpdateNextCheck);

        decisionWindowRect.gameObject.SetActive(false);
        // The view stays hidden until a ConversationStart broadcast arrives.
        HideView(true);

        convAreaSelect.Select();
        RegisterUpdateFunction(1, GamepadInputUpdate);
    }

    protected override void OnBeforeShow() {
        base.OnBeforeShow();
        speakerText.text = string.Empty;
        contentText.text = string.Empty;
    }

    private void UpdateTextShow() {
        // Waiting for the show animation keeps typing from starting while the view is still
        // opening.
        if (isVisible == false || IsAnimating) return;
        if (showText == false || nodeData == null) return;
        isCurrentDone = false;

        speakerText.text = persistData.GetActorName(nodeData.nodeActor);
        // When skipping, the full line is set before CompleteCurrentNode, which may set nodeData
        // to null if the node has no connections; the flag is then cleared so only this node is
        // hurried.
        if (isSkip) {
            AfterTextAnimation();
            CompleteCurrentNode();
            isSkip = false;
        } else {
            contentText.text = string.Empty;
            typerAnimation.PlayText(nodeData.nodeDialogue, AfterTextAnimation);
        }

        showText = false;
    }

    private void AfterTextAnimation() {
        // Writes the whole line and finishes the confirm delay so the next press can advance at
        // once.
        contentText.text = nodeData.nodeDialogue;
        nextDelayTimer.FinishTimer();
    }

    private IEnumerator UpdateDecisionWindowShow() {
        float timer = 0;
        // Grows the window from scale 0 to 1 over about a quarter second: timer gains 4 per
        // second, roughly 15 frames at 60 fps, and Lerp clamps, so the last step lands exactly on
        // full size.
        decisionWindowRect.localScale = Vector3.zero;
        decisionWindowRect.gameObject.SetActive(true);
        while (timer < 1) {
            timer += Time.deltaTime * 4;
            decisionWindowRect.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, timer);
            yield return null;
        }
        // The list is refreshed only once the window is fully open.
        decisionListAdapter.NotifyDataChanged();
    }

    private void OnDecisionItemChange(int index) {
        // Wraps by one list length: with 3 choices, -1 becomes 2 and 3 becomes 0.
        if (index == currentSelectDecisionIndex) return;
        if (index < 0) {
            index += decisionDataList.Count;
        } else if (index >= decisionDataList.Count) {
            index -= decisionDataList.Count;
        }
        // Clears the old item's flag before setting the new one.
        decisionDataList[currentSelectDecisionIndex].isSelected = false;
        decisionDataList[index].isSelected = true;
        currentSelectDecisionIndex = index;
        decisionListAdapter.NotifyDataChanged();
    }

    private void OnDecisionItemClick(int index) {
        // Ignores clicks outside the current choice list, and any click once the hide has given
        // focus back to the dialogue.
        if (index < 0 || index >= decisionDataList.Count || isFocused) return;
        StartCoroutine(UpdateDecisionWindowHide(index));
    }

    private IEnumerator UpdateDecisionWindowHide(int index) {
        float timer = 0;
        decisionWindowRect.localScale = Vector3.one;
        decisionWindowRect.gameObject.SetActive(true);
        // Focus returns before the shrink, so OnDecisionItemClick rejects further clicks during
        // the animation.
        SetupFocus(true);
        while (timer < 1) {
            timer += Time.deltaTime * 4;
            decisionWindowRect.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, timer);
            yield return null;
        }
        // The item's number is the chosen node index; isDecision stays true until after the
        // broadcast, so completion and skip remain blocked through the animation.
        ForwardToNode(decisionDataList[index].number);
        isDecision = false;
    }

    private void OnEnterButtonArea(BaseEventData ev) {
        canMoveNext = false;
    }

    private void OnExitButtonArea(BaseEventData ev) {
        canMoveNext = true;
    }

    private void GamepadInputUpdate() {
        // Only runs for gamepad input; the timer gates every step, so a held arrow repeats at the
        // timer's rate.
        if (GameSystem.IsCurrentGamePad() == false) return;
        verticalSwitchTimer.UpdateTimer(Time.deltaTime);
        if (verticalSwitchTimer.Done) {
            int iy = InputManager.Instance.uiData.uiArrow.y;
            int ix = InputManager.Instance.uiData.uiArrow.x;

            if (ix != 0 || iy != 0) {
                if (iy != 0) {
                    // With dialogue focus, vertical arrows toggle the selection between the
                    // conversation area and the Auto button.
                    if (isFocused) {
                        if (isButtonOperate) {
                            isButtonOperate = false;
                            convAreaSelect.Select();
                        } else {
                            isButtonOperate = true;
                            autoButton.Select();
                        }
                    } else {
                        // Up (positive y) moves to a lower index; from the first choice, up gives
                        // -1, which OnDecisionItemChange wraps to the last.
                        int newIndex = currentSelectDecisionIndex - iy;
                        OnDecisionItemChange(newIndex);
                    }
                }
                // Horizontal arrows move between Auto and Skip only while a button is selected.
                if (ix != 0 && isFocused && isButtonOperate) {
                    if (isLeftButton) {
                        isLeftButton = false;
                        skipButton.Select();
                    } else {
                        isLeftButton = true;
                        autoButton.Select();
                    }
                }
                verticalSwitchTimer.ResetTimer();
            }

            // Confirm picks the highlighted choice, and is read only when the repeat timer is
            // done.
            if (isFocused == false) {
                if (InputManager.Instance.uiData.uiConfirm) {
                    OnDecisionItemClick(currentSelectDecisionIndex);
                    verticalSwitchTimer.ResetTimer();
                }
            }
        }
    }

    private void SetupFocus(bool focus) {
        isFocused = focus;
        // On gamepad, a focus change returns the selection to the conversation area and resets the
        // button state, so the next vertical press lands on Auto.
        if (GameSystem.IsCurrentGamePad()) {
            isButtonOperate = false;
            isLeftButton = true;
            convAreaSelect.Select();
        }
    }

    private void OnAutoButtonClick() {
        // The label swaps between the two strings, and the auto-play countdown restarts in either
        // case.
        if (isAutoPlay) {
            isAutoPlay = false;
            autoButtonText.text = "自动";
        } else {
            isAutoPlay = true;
            autoButtonText.text = "手动";
        }
        autoPlayTimer.ResetTimer();
    }

    private void OnSkipButtonClick() {
        // Ignored while a choice is open or within 0.5 seconds of the last skip. Typing stops, a
        // skip for the current node is announced, and isSkip makes UpdateTextShow complete the
        // next shown node at once.
        if (isDecision == false && skipTimer.Done) {
            isSkip = true;
            typerAnimation.Stop(true);
            SkipCurrentNode();
            skipTimer.ResetTimer();
        }
    }

    private void UpdateNextCheck() {
        if (isVisible == false || IsAnimating) return;

        // Auto mode counts only while typing is not playing; CompleteCurrentNode itself ignores
        // the tick while a choice is open.
        if (isAutoPlay) {
            if (typerAnimation.IsPlaying == false) {
                autoPlayTimer.UpdateTimer(Time.deltaTime);
                if (autoPlayTimer.Done) {
                    CompleteCurrentNode();
                    autoPlayTimer.ResetTimer();
                }
            }
        } else {
            // Manual advance needs the pointer off the buttons, no gamepad button selected, the
            // delay done and a confirm; a press during typing only finishes the text, a second
            // press completes the node.
            if (canMoveNext && isButtonOperate == false && nextDelayTimer.Done && CheckUIConfirmInput()) {
                if (typerAnimation.IsPlaying) {
                    typerAnimation.Stop(true);
                } else {
                    CompleteCurrentNode();
                }
                nextDelayTimer.ResetTimer();
            }
            nextDelayTimer.UpdateTimer(Time.deltaTime);
        }
        // The skip gap counts down in both modes.
        skipTimer.UpdateTimer(Time.deltaTime);
    }

    private bool CheckUIConfirmInput() {
        // Returns false while the choice window holds focus.
        if (isFocused == false) return false;
        if (GameSystem.IsCurrentGamePad()) {
            return InputManager.Instance.uiData.uiConfirm;
        } else {
            // GetMouseButton and GetKey report held input, so holding either repeats a confirm
            // each time nextDelayTimer runs out, every 0.2 seconds.
            return Input.GetMouseButton(0) || Input.GetKey(KeyCode.Return);
        }
    }

    private void ShowDecisionWindow() {
        isDecision = true;
        // Builds one item per connected node in the current plot: number is the node index and
        // title comes from that node.
        decisionDataList.Clear();
        currentSelectDecisionIndex = 0;

        foreach (int nodeIndex in nodeData.nodeConnection) {
            ScenarioNode nextNode = persistData.introStory.scenarioLines[nodeData.nodePlot].plotNodes[nodeIndex];
            BaseItemData itemData = new BaseItemData();
            itemData.number = nodeIndex;
            itemData.identifier = nodeIndex.ToString();
            itemData.title = nextNode.nodeTitle;
            itemData.isSelected = false;
            decisionDataList.Add(itemData);
        }

        // Only the gamepad starts with the first choice highlighted; with a mouse, hovering
        // highlights.
        if (GameSystem.IsCurrentGamePad()) {
            decisionDataList[0].isSelected = true;
        }
        // Focus moves to the choices before the window starts growing.
        SetupFocus(false);
        StartCoroutine(UpdateDecisionWindowShow());
    }

    private void CompleteCurrentNode() {
        // Blocks a second completion of the same node and any completion while choices are open.
        if (isDecision || isCurrentDone) return;
        if (nodeData.nodeScript.HasData()) {
            // The node's Lua script runs before moving on, whichever branch follows.
            SeldaDex.Framework.CodeMachine.LuaMachine.Machine.ExecuteLuaCode(nodeData.nodeScript, null);
        }
        // Node type 1 offers choices; other types go on to the connection PickFirst returns, or
        // end the conversation and hide the view when there are no connections.
        if (nodeData.nodeType == 1) {
            ShowDecisionWindow();
        } else {
            if (nodeData.nodeConnection.Count > 0) {
                int nodeIndex = nodeData.nodeConnection.PickFirst();
                ForwardToNode(nodeIndex);
            } else {
                nodeData = null;
                HideView(false);
            }
        }
        // Set in every branch, including the one that ended the conversation.
        isCurrentDone = true;
    }

    private void ForwardToNode(int nid) {
        // Announces completion towards node nid within the current node's plot; this view does not
        // load nid itself.
        BroadcastInformation binfo = DialogueSystem.GetNodeCompleteBroadcast(nodeData.nodePlot, nid);
        broadcastService.BroadcastInformation(binfo);
    }

    private void SkipCurrentNode() {
        // Announces a skip of the current node by its identifier.
        BroadcastInformation binfo = DialogueSystem.GetNodeSkipBroadcast(nodeData.nodePlot, nodeData.nodeIdentifier);
        broadcastService.BroadcastInformation(binfo);
    }

    private void ReceiveBroadcast(BroadcastInformation msg) {
        // Only ConversationStart content is handled; the extras name the plot and the node index
        // within it.
        if (msg.BroadcastAction == "ConversationOperate" && msg.BroadcastContent == "ConversationStart") {
            string storyIdentifier = msg.GetStringExtra("PlotIdentifier");
            int nodeIndex = msg.GetIntegerExtra("NodeIdentifier");
            nodeData = persistData.introStory.scenarioLines[storyIdentifier].plotNodes[nodeIndex];
            showText = true;
            // A new start arriving while the view is visible or opening only changes the node;
            // the text shows once the animation ends. One arriving while it hides shows it again.
            if (isVisible == false) {
                ShowView(false);
            }
        }
    }
}
