/*
 * Wand that plays the magic shot sound and fires one pooled TraceBullet along the aim at speed 8,
 * with no spread, through the shared range-weapon path.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponMagewand : BaseRangeWeapon
{
    public WeaponMagewand(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_MAGICWAND;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        bulletRes = new ResourceURI("TraceBullet", ResourceType.Asset_Bundle);
        bulletCountPerShot = 1;
        bulletSpeed = 8;
        bulletSpread = 0;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("MagicShot");
        base.OnAttack(pos, dir);
    }
}
