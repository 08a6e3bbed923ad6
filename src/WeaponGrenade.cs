/*
 * Grenade launcher that plays its fire sound and fires one pooled GrenadeBullet along the aim at
 * speed 16, with no spread, through the shared range-weapon path.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponGrenade : BaseRangeWeapon
{
    public WeaponGrenade(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_GRENADE;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        bulletRes = new ResourceURI("GrenadeBullet", ResourceType.Asset_Bundle);
        bulletCountPerShot = 1;
        bulletSpeed = 16;
        bulletSpread = 0;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("GrenadeGunFire");
        base.OnAttack(pos, dir);
    }
}
