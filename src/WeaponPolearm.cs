/*
 * Two-hit melee polearm. OnAttack spawns an element-specific spin effect at the attack point,
 * scaled by 3.2, and registers SlashSpinCallback with 0.1 rather than the 0.15 the other melee
 * weapons use. It then plays the swing and wave sounds and runs the base cone hit, radius 3.2 over
 * 150 degrees. The callback hits everything within the smaller spinRadius of 1.6 around attackPos
 * through ExtraHitTarget.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponPolearm : BaseCloseWeapon
{
    ResourceURI spinRes;
    float spinRadius;
    public WeaponPolearm(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_POLEARM;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        weaponRange = 3.2f;
        weaponAngle = 150;
        spinRadius = 1.6f;
        spinRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        spinRes.resPath = string.Format("{0}{1}", "CloseSlashSpin_", weaponElement);
        GameObject vfx = GameSystem.CreateObject(spinRes);
        vfx.transform.position = pos;
        vfx.transform.localScale *= 3.2f;
        ParticleController particle = vfx.GetComponent<ParticleController>();
        particle.RegisterEvent(0.1f, SlashSpinCallback);
        particle.SetupAutoDestory();
        particle.StartPlay();
        GameSystem.PlaySFX("PolearmSwing");
        GameSystem.PlaySFX("PolearmWave");
        base.OnAttack(pos, dir);
    }

    void SlashSpinCallback(GameObject vfx)
    {
        // The cone reaches 3.2 units but only in front. This circle reaches 1.6 units in every
        // direction, including behind the attacker.
        var colliders = Physics2D.OverlapCircleAll(attackPos, spinRadius, hitMask);
        if (colliders != null && colliders.Length > 0)
        {
            foreach (var collider in colliders)
            {
                ExtraHitTarget(collider.gameObject);
            }
        }
    }

    protected override void HitTarget(GameObject target)
    {
        // Split by CheckHittable. Hittable tags get IHittable and the structure sound, and
        // anything else is treated as a body.
        if (GlobalConfigs.CheckHittable(target.tag))
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
            GameSystem.PlaySFX("PolearmHitStructure");
        }
        else
        {
            target.GetComponent<IPhysics>()?.ImposeForce(Vector2.zero, 0);
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, true);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
    }

    /// <summary>
    /// Same as HitTarget but reports a non-direct hit and plays no sound.
    /// </summary>
    protected void ExtraHitTarget(GameObject target)
    {
        if (GlobalConfigs.CheckHittable(target.tag))
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
        }
        else
        {
            target.GetComponent<IPhysics>()?.ImposeForce(Vector2.zero, 0);
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, false);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
    }
}
