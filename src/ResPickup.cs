using UnityEngine;

using SeldaDex.Services;

public class ResPickup : BasePickupObject
{
    protected override void BeforeDrop()
    {
        ResourceURI pickupUri = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        // Type 0 is health, 1 is magic essence and 2 is material; any other value leaves the path
        // empty.
        switch (pickupType)
        {
            case 0:
                pickupUri.resPath = "ResHealPoint";
                break;

            case 1:
                pickupUri.resPath = "ResMagPoint";
                break;

            case 2:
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
        // Nothing is granted when the player has no health left.
        if (GameSystem.Instance.dynamicData.PlayerHasHealth())
        {
            switch (pickupType)
            {
                case 0:
                    GameSystem.Instance.dynamicData.PlayerRestoreHealth(pickupValue);
                    break;

                case 1:
                    // Essence and material are whole numbers, so the value is rounded, e.g. 2.5
                    // becomes 2 by banker's rounding.
                    GameSystem.Instance.dynamicData.ChangePlayerMagicEssence(Mathf.RoundToInt(pickupValue));
                    break;

                case 2:
                    GameSystem.Instance.dynamicData.ChangePlayerCommonMaterial(Mathf.RoundToInt(pickupValue));
                    break;
            }
        }
    }
}
