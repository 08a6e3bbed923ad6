/*
 * Short melee claw that plays a sword swing sound and then hits targets within 1 unit and 150
 * degrees of the aim. Player- or monster-tagged targets get a direct hit reaction and damage. Any
 * other target goes through IHittable and plays the structure sound.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponCerberusClaw : BaseCloseWeapon
{
    public WeaponCerberusClaw(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_CERBERUS_CLAW;
        weaponName = "爪子";
        weaponRange = 1f;
        weaponAngle = 150;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        GameSystem.PlaySFX("SwordSwing");
        base.OnAttack(pos, dir);
    }

    protected override void HitTarget(GameObject target)
    {
        if (GlobalConfigs.CheckPlayerTag(target.tag) || GlobalConfigs.CheckMonsterTag(target.tag))
        {
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, true);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
        else
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
            GameSystem.PlaySFX("SwordHitStructure");
        }
    }
}
