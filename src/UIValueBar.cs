/*
 * Draws a horizontal fill bar inside this widget's rect. PostLoad anchors the bar image at its
 * left middle and offsets it by the padding. ChangeValue fits the bar to the padded inner area,
 * then scales its width by a fraction.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UIValueBar : BaseWidget
{
    public Image barImage;
    public RectOffset barPadding;
    private RectTransform barContainer;
    private RectTransform barRect;
    private float barHeight;
    private float maxWidth;
    protected override void LoadViews()
    {
        barContainer = GetComponent<RectTransform>();
        barRect = barImage?.GetComponent<RectTransform>();
    }

    protected override void PostLoad()
    {
        if (barRect != null)
        {
            barRect.anchorMin = barRect.anchorMax = barRect.pivot = new Vector2(0, 0.5f);
            barRect.anchoredPosition = new Vector2(barPadding.left, barPadding.bottom - barPadding.top);
        }
    }
    private void UpdateBarRect(){
        if(barRect != null){
            // The inner size is recomputed on every ChangeValue call, so container resizes are
            // picked up. A 200-wide rect with 10 padding on each side gives maxWidth 180.
            maxWidth = barContainer.rect.width - barPadding.left - barPadding.right;
            barHeight = barContainer.rect.height - barPadding.top - barPadding.bottom;
            barRect.sizeDelta = new Vector2(maxWidth, barHeight);
        }        
    }
    public void ChangeValue(float percentage)
    {
        UpdateBarRect();
        Vector2 barSize = barRect.sizeDelta;
        // A value of 0.5 with maxWidth 180 gives a bar 90 wide.
        barSize.x = percentage * maxWidth;
        barRect.sizeDelta = barSize;
    }

    public void ChangeSprite(Sprite bar){
        barImage.sprite = bar;
    }

    public void ChangeColor(Color color){
        barImage.color = color;
    }
}
