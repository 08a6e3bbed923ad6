using UnityEngine;
using UnityEngine.UI;

using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using SeldaDex.Utils;

public class DummyObject : BaseStageObjectController
{
    private SpriteAtlasService atlasService;

    private int objectType;
    private string spriteAtlasName;
    private string spriteName;

    protected override void OnAwake()
    {
        base.OnAwake();

        spriteAtlasName = "StageObject";
    }

    protected override void OnStart()
    {
        base.OnStart();

        atlasService = GameSystem.Instance.atlasService;
    }

    protected override void GenerateStageObject()
    {
        // With no "ObjectType" entry the type stays -1 and the sprite name stays empty.
        objectType = -1;
        if (objectData.featureData.ContainsKey("ObjectType"))
        {
            objectType = int.Parse(objectData.featureData["ObjectType"].dataContent);
        }

        spriteName = GetDummyObjectSpriteName();
        objectSprite.sprite = atlasService.GetSprite(spriteAtlasName, spriteName);
    }

    private string GetDummyObjectSpriteName()
    {
        string result = string.Empty;

        // Negative types and numbers without a case, such as 12, 13 or 15 to 19, leave the name
        // empty.
        if (objectType >= 0)
        {
            switch (objectType)
            {
                case 2:
                    result = "StageContactTrap";
                    break;
                case 3:
                    result = "StageExplosionTrap_ON";
                    break;
                case 4:
                    result = "StageDurativeTrap_5_ON";
                    break;
                case 5:
                    result = "StageManipulateTrap_ON";
                    break;
                case 6:
                    result = "StageFalldownTrap_OFF";
                    break;
                case 7:
                    result = "StageElementSprayer_5_ON";
                    break;
                case 8:
                    result = "StageElementBomb_5_OFF";
                    break;
                case 9:
                    result = "StageMagicDevice_5_ON";
                    break;
                case 10:
                    result = "StageExplosionDevice_OFF";
                    break;
                case 11:
                    result = "StageTeleportDevice_ON";
                    break;
                case 14:
                    result = "StageExit_ON";
                    break;
                case 20:
                    result = "StageCampFire";
                    break;

                default:
                    break;
            }
        }

        return result;
    }
}
