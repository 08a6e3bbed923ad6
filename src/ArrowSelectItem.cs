/*
 * Shows a text row with an arrow marker. SetupContent only stores the text and the selected flag,
 * and UpdateViews applies them, so a selected row keeps its arrow on. On unselected rows, pointer
 * enter and exit show and hide the arrow as a hover cue.
 */
using SeldaDex.Basics;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArrowSelectItem : BaseItem
{
    private Image itemArrow;

    private TextBox itemText;

    private string contentText;

    private bool selectFlag;

    protected override void ItemLoadViews()
    {
        itemArrow = FindComponent<Image>("Arrow");
        itemText = FindComponent<TextBox>("TextBox");
    }

    protected override void ItemPostLoad()
    {
        base.ItemPostLoad();
        // The arrow starts hidden, so it only appears after UpdateViews marks the row selected or
        // on hover.
        itemArrow.gameObject.SetActive(false);
    }

    public void SetupContent(string content, bool isSelect = false)
    {
        contentText = content;
        selectFlag = isSelect;
    }

    public override void UpdateViews()
    {
        itemText.text = contentText;
        // A recycled row that is no longer selected hides the arrow it showed.
        if (selectFlag)
        {
            itemArrow.gameObject.SetActive(true);
        }
        else
        {
            itemArrow.gameObject.SetActive(false);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Selected rows are skipped here and on exit, so moving off a selected row never hides its
        // arrow.
        if (!selectFlag)
        {
            itemArrow.gameObject.SetActive(true);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (!selectFlag)
        {
            itemArrow.gameObject.SetActive(false);
        }
    }
}
