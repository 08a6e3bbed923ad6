/*
 * Area-magic staff that plays the small release sound and releases a pooled MagicArea of radius 3
 * with the Release magic type at the attack point. Its damage and mana cost come from the staves
 * entries of WeaponConfig.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponStaves : BaseMagicWeapon
{
    public WeaponStaves(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_STAVES;
        magicPhyEffect = (int)MagicArea.PhyMagicEffect.Restrain;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        magicAreaRes = new ResourceURI("MagicArea", ResourceType.Asset_Bundle);
        magicRadius = 3;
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
