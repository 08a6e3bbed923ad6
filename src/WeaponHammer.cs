/*
 * Two-hit melee hammer that knocks targets down. OnAttack spawns an element-specific shock effect
 * at the attack point, scaled by 2.4, and registers SlashShockCallback. It then plays the swing
 * and shock sounds and runs the base cone hit, radius 2.4 over 150 degrees. The callback hits
 * everything within shockRadius of attackPos through ExtraHitTarget. ExtraHitTarget differs only
 * in reporting a non-direct hit and playing no structure sound.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponHammer : BaseCloseWeapon
{
    ResourceURI shockRes;
    float shockRadius;
    public WeaponHammer(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_HAMMER;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        weaponRange = 2.4f;
        weaponAngle = 150;
        shockRadius = 2.4f;
        shockRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        shockRes.resPath = string.Format("{0}{1}", "CloseSlashShock_", weaponElement);
        GameObject vfx = GameSystem.CreateObject(shockRes);
        vfx.transform.position = pos;
        vfx.transform.localScale *= 2.4f;
        ParticleController particle = vfx.GetComponent<ParticleController>();
        particle.RegisterEvent(0.15f, SlashShockCallback);
        particle.SetupAutoDestory();
        particle.StartPlay();
        GameSystem.PlaySFX("HammerSwing");
        GameSystem.PlaySFX("HammerShock");
        base.OnAttack(pos, dir);
    }

    void SlashShockCallback(GameObject vfx)
    {
        // attackPos is set by base.OnAttack, so the shock circle is centred on the attack point,
        // not on the effect object.
        var colliders = Physics2D.OverlapCircleAll(attackPos, shockRadius, hitMask);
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
        // Tags that pass CheckHittable only get IHittable. All other targets are treated as bodies
        // and are pushed, knocked down and damaged.
        if (GlobalConfigs.CheckHittable(target.tag))
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
            GameSystem.PlaySFX("HammerHitStructure");
        }
        else
        {
            // The push points from owner to target with strength 2 and is applied before the
            // knockdown status. It needs a non-null weaponOwner, and a target at the owner's
            // position gets a zero push.
            Vector2 dir = target.transform.position - weaponOwner.transform.position;
            target.GetComponent<IPhysics>()?.ImposeForce(dir.normalized, 2);
            target.GetComponent<IPhysics>()?.ImposeStatus(PhysicsStateConfigs.P_STAT_KNOCKDOWN);
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, true);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
    }

    protected void ExtraHitTarget(GameObject target)
    {
        if (GlobalConfigs.CheckHittable(target.tag))
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
        }
        else
        {
            Vector2 dir = target.transform.position - weaponOwner.transform.position;
            target.GetComponent<IPhysics>()?.ImposeForce(dir.normalized, 2);
            target.GetComponent<IPhysics>()?.ImposeStatus(PhysicsStateConfigs.P_STAT_KNOCKDOWN);
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, false);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
    }
}
