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
        // Defaults to -1 when the data has no ObjectType, which skips the switch in
        // GetDummyObjectSpriteName and yields an empty sprite name.
        objectType = -1;
        if (objectData.featureData.ContainsKey("ObjectType"))
        {
            objectType = int.Parse(objectData.featureData["ObjectType"].dataContent);
        }

        spriteName = GetDummyObjectSpriteName();
        // The name goes straight to the atlas service, including the empty name produced for
        // unmapped types.
        objectSprite.sprite = atlasService.GetSprite(spriteAtlasName, spriteName);
    }

    private string GetDummyObjectSpriteName()
    {
        // Each case names one fixed frame, such as an _ON, _OFF or _5_ variant, rather than one
        // that depends on state. Any value not listed, negative ones included, returns the empty
        // string.
        string result = string.Empty;

        if (objectType >= 0)
        {
            switch (objectType)
            {
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP:
                    result = "StageContactTrap";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP:
                    result = "StageExplosionTrap_ON";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_DURATIVE_TRAP:
                    result = "StageDurativeTrap_5_ON";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_MANIPULATE_TRAP:
                    result = "StageManipulateTrap_ON";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_FALLDOWN_TRAP:
                    result = "StageFalldownTrap_OFF";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_SPRAYER:
                    result = "StageElementSprayer_5_ON";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_BOMB:
                    result = "StageElementBomb_5_OFF";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_MAGIC_DEVICE:
                    result = "StageMagicDevice_5_ON";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_DEVICE:
                    result = "StageExplosionDevice_OFF";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_TELEPORT_DEVICE:
                    result = "StageTeleportDevice_ON";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_EXIT:
                    result = "StageExit_ON";
                    break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE:
                    result = "StageCampFire";
                    break;

                default:
                    break;
            }
        }

        return result;
    }
}
