/*
 * Rapid-fire gun that plays its fire sound and then fires one pooled GunBullet straight along the
 * aim at speed 80, with no spread. SetupBulletCount and SetupBulletSpread can change the count and
 * spread later.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponAutogun : BaseRangeWeapon
{
    public WeaponAutogun(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_AUTOGUN;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        bulletRes = new ResourceURI("GunBullet", ResourceType.Asset_Bundle);
        bulletCountPerShot = 1;
        bulletSpeed = 80;
        bulletSpread = 0;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("AutoGunFire");
        base.OnAttack(pos, dir);
    }
}
