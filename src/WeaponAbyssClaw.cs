/*
 * Area-magic weapon that plays the small release sound and then releases a pooled MagicArea of
 * radius 4 with the Release magic type. Its type index, and so its name, damage and mana cost,
 * come from the staves entries of WeaponConfig.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponAbyssClaw : BaseMagicWeapon
{
    public WeaponAbyssClaw(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_STAVES;
        magicPhyEffect = (int)MagicArea.PhyMagicEffect.Restrain;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        magicAreaRes = new ResourceURI("MagicArea", ResourceType.Asset_Bundle);
        magicRadius = 4;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("MagicReleaseSmall");
        base.OnAttack(pos, dir);
    }

    protected override MagicArea.MagicType GetMagicType()
    {
        return MagicArea.MagicType.Release;
    }
}
