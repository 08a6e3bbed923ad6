/*
 * Heavy melee arm that strikes twice per attack and knocks targets back. OnAttack spawns an
 * element-specific shock effect at the attack point, scaled by 4.8, and registers
 * SlashShockCallback on it. It then plays the swing sound and runs the base cone hit, radius 3.6
 * over 150 degrees. The callback plays the impact sound, requests a camera shake and hits
 * everything on hitMask within shockRadius through ExtraHitTarget.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponBarlogArm : BaseCloseWeapon
{
    ResourceURI shockRes;
    float shockRadius;
    public WeaponBarlogArm(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_BARLOG_ARM;
        weaponName = "岩柱";
        weaponRange = 3.6f;
        weaponAngle = 150;
        shockRadius = 3.6f;
        shockRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        shockRes.resPath = string.Format("{0}{1}", "CloseSlashShock_", weaponElement);
        GameObject vfx = GameSystem.CreateObject(shockRes);
        vfx.transform.position = pos;
        vfx.transform.localScale *= 4.8f;
        ParticleController particle = vfx.GetComponent<ParticleController>();
        particle.RegisterEvent(0.15f, SlashShockCallback);
        particle.SetupAutoDestory();
        particle.StartPlay();
        GameSystem.PlaySFX("HammerSwing");
        base.OnAttack(pos, dir);
    }

    void SlashShockCallback(GameObject vfx)
    {
        GameSystem.PlaySFX("BarlogHammer");
        GameSystem.BroadcastCameraShake();
        // Centred on attackPos, which base.OnAttack stored, rather than on the effect's own
        // position.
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
        if (GlobalConfigs.CheckPlayerTag(target.tag) || GlobalConfigs.CheckMonsterTag(target.tag))
        {
            // Knockback points from the owner to the target, normalized and applied with strength
            // 2. This needs a non-null weaponOwner. A target at exactly the owner's position gets
            // a zero direction.
            Vector2 dir = target.transform.position - weaponOwner.transform.position;
            target.GetComponent<IPhysics>()?.ImposeForce(dir.normalized, 2);
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, true);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
        else
        {
            // Targets without a body tag go through IHittable here, as with the abyss sword.
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
        }
    }

    /// <summary>
    /// Same as HitTarget except that the hit is reported as not direct. A target in both the cone
    /// and the shock circle is handled twice.
    /// </summary>
    protected void ExtraHitTarget(GameObject target)
    {
        if (GlobalConfigs.CheckPlayerTag(target.tag) || GlobalConfigs.CheckMonsterTag(target.tag))
        {
            Vector2 dir = target.transform.position - weaponOwner.transform.position;
            target.GetComponent<IPhysics>()?.ImposeForce(dir.normalized, 2);
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, false);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
        else
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
        }
    }
}
