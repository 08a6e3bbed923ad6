/*
 * Shows an icon sprite, fetched by name from the game's atlas service, with a selection frame.
 * SetupData stores both values until the next UpdateViews. SetupFrame and SetupFrameColor change
 * the frame at once.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;

public class SelectBoxItem : BaseItem
{
    private Image iconImage;
    private Image frameImage;
    private string iconURI;
    private bool isSelected;
 
    protected override void ItemLoadViews()
    {
        iconImage = this.FindComponent<Image>("Icon");
        frameImage = this.FindComponent<Image>("Frame");
        // The frame stays hidden until SetupFrame or UpdateViews shows it for a selected item.
        frameImage.gameObject.SetActive(false);
    }

    public void SetupData(string icon, bool select)
    {
        iconURI = icon;
        isSelected = select;
    }
    public void SetupFrame(bool select){
        isSelected = select;
        frameImage.gameObject.SetActive(select);
    }
    public void SetupFrameColor(Color color){
        frameImage.color = color;
    }
    public override void UpdateViews()
    {
        iconImage.sprite = GameSystem.Instance.atlasService.GetSprite(iconURI);
        frameImage.gameObject.SetActive(isSelected);
    }

}
