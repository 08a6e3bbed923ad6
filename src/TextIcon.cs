/*
 * Exposes the assigned Image's sprite and the Text's string as properties that read and write
 * those components directly.
 */
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Basics;

public class TextIcon : BaseWidget
{
    public Image icon;
    public Text text;

    public Sprite IconSprite
    {
        get => icon.sprite;
        set => icon.sprite = value;
    }
    public string Text
    {
        get => text.text;
        set => text.text = value;
    }
}
