/*
 * Basic wand that plays the magic shot sound and fires one pooled MagicBullet along the aim at
 * speed 8, with no spread, through the shared range-weapon path.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponHandwand : BaseRangeWeapon
{
    public WeaponHandwand(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_HANDWAND;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        bulletRes = new ResourceURI("MagicBullet", ResourceType.Asset_Bundle);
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
