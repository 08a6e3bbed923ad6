/*
 * Semi-automatic gun that plays its fire sound and fires one pooled GunBullet along the aim at
 * speed 80, with no spread. It differs from the autogun only in its type index and sound.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponSemigun : BaseRangeWeapon
{
    public WeaponSemigun(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_SEMIGUN;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        bulletRes = new ResourceURI("GunBullet", ResourceType.Asset_Bundle);
        bulletCountPerShot = 1;
        bulletSpeed = 80;
        bulletSpread = 0;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("SemiGunFire");
        base.OnAttack(pos, dir);
    }
}
