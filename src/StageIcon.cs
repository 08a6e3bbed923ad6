/*
 * Displays an element or weapon icon from the "CommonIcon" atlas, chosen by the IconType value; a
 * missing or negative value clears the sprite.
 */
using UnityEngine;

using SeldaDex.Services;

public class StageIcon : BaseStageObjectController
{
    private int iconType;

    protected override void GenerateStageObject()
    {
        iconType = -1;
        if(objectData.featureData.ContainsKey("IconType"))
        {
            iconType = int.Parse(objectData.featureData["IconType"].dataContent);
        }

        OnIconSetup();
    }

    private void OnIconSetup()
    {
        if(iconType >= 0)
        {
            string atlasName = "CommonIcon";
            string spriteName = string.Empty;
            // Values 0 to 5 map to ElementIcon_0 to ElementIcon_5. From 6 upward the weapon index
            // restarts at zero, e.g. 6 gives WeaponIcon_0 and 8 gives WeaponIcon_2.
            if(iconType <= 5)
            {
                spriteName = string.Format("{0}{1}", "ElementIcon_", iconType);
            }
            else
            {
                int index = iconType - 5 - 1;
                spriteName = string.Format("{0}{1}", "WeaponIcon_", index);
            }

            objectSprite.sprite = GameSystem.Instance.atlasService.GetSprite(atlasName, spriteName);
        }
        else
        {
            objectSprite.sprite = null;
        }
    }
}
