/*
 * Two-hit melee sword. OnAttack spawns an element-specific slash-wave effect turned to the attack
 * direction and registers SlashWaveCallback. It then plays the swing and wave sounds and runs the
 * base cone hit, radius 2.4 over 150 degrees. The callback hits everything in a 2.4-unit box ahead
 * of the effect through ExtraHitTarget. ExtraHitTarget reports a non-direct hit and plays no
 * structure sound.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponClaymore : BaseCloseWeapon
{
    ResourceURI waveRes;
    Vector2 waveAreaSize;
    public WeaponClaymore(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_CLAYMORE;
        weaponName = WeaponConfig.weaponNameList[weaponType];
        weaponRange = 2.4f;
        weaponAngle = 150;
        waveAreaSize = Vector2.one * 2.4f;
        waveRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        waveRes.resPath = string.Format("{0}{1}", "CloseSlashWave_", weaponElement);
        GameObject vfx = GameSystem.CreateObject(waveRes);
        vfx.transform.position = pos;
        vfx.transform.localScale *= 1.8f;
        vfx.transform.up = dir;
        ParticleController particle = vfx.GetComponent<ParticleController>();
        particle.RegisterEvent(0.15f, SlashWaveCallback);
        particle.SetupAutoDestory();
        particle.StartPlay();
        GameSystem.PlaySFX("ClaymoreSwing");
        GameSystem.PlaySFX("ClaymoreWave");
        base.OnAttack(pos, dir);
    }

    void SlashWaveCallback(GameObject vfx)
    {
        // The box centre is 1.2 units ahead of the effect along attackDir, and the box is turned
        // by attackDir's angle from up. Both values read attackDir, which base.OnAttack sets.
        float angle = Vector2.Angle(Vector2.up, attackDir);
        float offset = 1.2f;
        var colliders = Physics2D.OverlapBoxAll((Vector2)(vfx.transform.position) + offset * attackDir, waveAreaSize, angle, hitMask);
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
        // Targets are split by CheckHittable, not by player or monster tag. Hittable tags only get
        // IHittable and a sound. Every other target is treated as a body, so a target without
        // IBody takes nothing.
        if (GlobalConfigs.CheckHittable(target.tag))
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
            GameSystem.PlaySFX("ClaymoreHitStructure");
        }
        else
        {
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
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, false);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
    }
}
