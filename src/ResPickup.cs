/*
 * Pickup that shows a resource effect and applies its value to the player. BeforeDrop chooses the
 * effect asset by pickupType and plays it at the pickup's position. OnPlayerPickup adds
 * pickupValue to health, magic essence or common material.
 */
using UnityEngine;

using SeldaDex.Services;

public class ResPickup : BasePickupObject
{
    protected override void BeforeDrop()
    {
        // Types not covered by the switch keep the empty path, which is still passed to
        // CreateObject.
        ResourceURI pickupUri = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        switch (pickupType)
        {
            case GlobalConfigs.PICKUP_TYPE_HEAL_PACKAGE:
                pickupUri.resPath = "ResHealPoint";
                break;

            case GlobalConfigs.PICKUP_TYPE_MAGIC_ESSENCE:
                pickupUri.resPath = "ResMagPoint";
                break;

            case GlobalConfigs.PICKUP_TYPE_COMMON_MATERIAL:
                pickupUri.resPath = "ResMatPoint";
                break;
        }

        GameObject pickupObj = GameSystem.CreateObject(pickupUri);
        pickupObj.transform.SetParent(this.transform);
        pickupObj.transform.localPosition = Vector3.zero;

        pickupEffect = pickupObj.GetComponent<ParticleController>();
        pickupEffect.StartPlay();
    }

    protected override void OnPlayerPickup()
    {
        // Nothing is applied once the player has no health left.
        if (GameSystem.Instance.dynamicData.PlayerHasHealth())
        {
            switch (pickupType)
            {
                case GlobalConfigs.PICKUP_TYPE_HEAL_PACKAGE:
                    GameSystem.Instance.dynamicData.PlayerRestoreHealth(pickupValue);
                    break;

                case GlobalConfigs.PICKUP_TYPE_MAGIC_ESSENCE:
                    // Essence and material take whole numbers. Mathf.RoundToInt rounds halves to
                    // even, so 2.5 gives 2 and 3.5 gives 4.
                    GameSystem.Instance.dynamicData.ChangePlayerMagicEssence(Mathf.RoundToInt(pickupValue));
                    break;

                case GlobalConfigs.PICKUP_TYPE_COMMON_MATERIAL:
                    GameSystem.Instance.dynamicData.ChangePlayerCommonMaterial(Mathf.RoundToInt(pickupValue));
                    break;
            }
        }
    }
}
