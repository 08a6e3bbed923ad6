/*
 * One row of the choice list: SetupContent stores its text and selected flag, and UpdateViews
 * writes them to the label and the highlight frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SeldaDex.Basics;
using SeldaDex.Services.Broadcast;
using SeldaDex.Utils;
using SeldaDex.DialogueSystem;
using SeldaDex.Widgets;

public class DialogueDecisionItem : BaseItem {

    private Text itemText;
    private Image itemFrame;

    private string contentStr;
    private bool isSelected;

    protected override void ItemLoadViews() {
        itemText = FindComponent<Text>("Text");
        itemFrame = FindComponent<Image>("Frame");
    }

    public void SetupContent(string content, bool select) {
        contentStr = content;
        isSelected = select;
    }

    public override void UpdateViews() {
        base.UpdateViews();
        itemText.text = contentStr;
        itemFrame.gameObject.SetActive(isSelected);
    }

    /// <summary>
    /// Hover changes only this item's own flag, not the list data, so the next UpdateViews restores
    /// whatever SetupContent last gave.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData) {
        base.OnPointerEnter(eventData);
        isSelected = true;
        itemFrame.gameObject.SetActive(isSelected);
    }

    public override void OnPointerExit(PointerEventData eventData) {
        base.OnPointerExit(eventData);
        isSelected = false;
        itemFrame.gameObject.SetActive(isSelected);
    }
}
