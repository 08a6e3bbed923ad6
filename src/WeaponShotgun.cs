/*
 * Shotgun that plays its fire sound and fires five pooled GunBullets at speed 80, 2 degrees apart.
 * The fan covers -4 to 4 degrees around the aim.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponShotgun : BaseRangeWeapon
{
    public WeaponShotgun(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_SHOTGUN;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        bulletRes = new ResourceURI("GunBullet", ResourceType.Asset_Bundle);
        bulletCountPerShot = 5;
        bulletSpeed = 80;
        bulletSpread = 2;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("ShotGunFire");
        base.OnAttack(pos, dir);
    }
}
