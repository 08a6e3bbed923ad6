/*
 * The sword plays its swing sound before the base attack runs, and a structure-hit sound after
 * striking a hittable target. Its settings come from WeaponConfig by its type, except the angle of
 * 150, which is fixed here.
 */
using UnityEngine;
using SeldaDex.Services;

public class WeaponSword : BaseCloseWeapon
{
    public WeaponSword(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_SWORD;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        weaponRange = WeaponConfig.GetCloseRadiusByType(weaponType);
        weaponAngle = 150;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX(GlobalConfigs.NAME_AUDIO_GROUP_SWORD_SWING);
        base.OnAttack(pos, dir);
    }

    protected override void HitTarget(GameObject target)
    {
        // Hittable-tagged objects are struck; any other collider is treated as a body.
        if (GlobalConfigs.CheckHittable(target.tag))
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
            GameSystem.PlaySFX(GlobalConfigs.NAME_AUDIO_GROUP_SWORD_HIT_STRUCTURE);
        }
        else
        {
            // The hit reaction is applied before the damage; both are skipped when the target has
            // no IBody.
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, true);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
    }
}
