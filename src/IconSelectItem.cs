/*
 * Shows a text label from a stored string. SetupContent only records the string, and UpdateViews
 * copies it onto the child Text found as "Text".
 */
using SeldaDex.Basics;
using UnityEngine.UI;

public class IconSelectItem : BaseItem
{
    private Image iconImage;
    private Text itemText;
    private string itemContent;
    protected override void ItemLoadViews()
    {
        iconImage = this.FindComponent<Image>("Icon");
        itemText = this.FindComponent<Text>("Text");
    }
    public override void UpdateViews()
    {
        itemText.text = itemContent;
    }

    /// <summary>
    /// The label does not change until UpdateViews runs.
    /// </summary>
    public void SetupContent(string content){
        itemContent = content;
    }
}
