/*
 * Area-magic wand that plays the large release sound and then releases a pooled MagicArea of
 * radius 5 as a Shockwave. Its damage and mana cost come from its own WeaponConfig entries.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponLongwand : BaseMagicWeapon
{
    public WeaponLongwand(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_LONGWAND;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        magicPhyEffect = (int)MagicArea.PhyMagicEffect.Stun;
        magicAreaRes = new ResourceURI("MagicArea", ResourceType.Asset_Bundle);
        magicRadius = 5;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("MagicReleaseLarge");
        base.OnAttack(pos, dir);
    }

    protected override MagicArea.MagicType GetMagicType()
    {
        return MagicArea.MagicType.Shockwave;
    }
}
