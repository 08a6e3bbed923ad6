/*
 * A popup widget that shows a sprite from the atlas service over a text label. SetupData only
 * stores the icon key and text, and UpdateViews applies them, so new data stays hidden until the
 * next UpdateViews. SetupPosition places it by anchored position.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Services;
using SeldaDex;

public class GamePopupItem : BaseWidget
{
    private Image popupIcon;
    private Text popupText;

    private string iconUri;
    private string textStr;

    protected override void LoadViews()
    {
        base.LoadViews();

        this.popupIcon = this.FindComponent<Image>("Icon");
        this.popupText = this.FindComponent<Text>("Icon/Text");
    }

    public void SetupData(string icon,string text)
    {
        this.iconUri = icon;
        this.textStr = text;
    }

    public override void UpdateViews()
    {
        base.UpdateViews();

        this.popupIcon.sprite = GameSystem.Instance.atlasService.GetSprite(this.iconUri);
        this.popupText.text = this.textStr;
    }

    public void SetupPosition(Vector2 pos)
    {
        this.viewTransform.anchoredPosition = pos;
    }
}
