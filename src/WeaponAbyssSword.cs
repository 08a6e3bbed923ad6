/*
 * Heavy melee sword that hits twice per swing. OnAttack spawns an element-specific slash-wave
 * effect facing the attack direction and registers SlashWaveCallback on its particle controller.
 * It then plays the swing sound and runs the base cone hit, radius 3.2 over 150 degrees. The
 * callback sweeps a 3.2-unit box in front of the effect and sends each find to ExtraHitTarget.
 * ExtraHitTarget matches HitTarget but reports the hit as not direct and plays no structure sound.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public class WeaponAbyssSword : BaseCloseWeapon
{
    ResourceURI waveRes;
    Vector2 waveAreaSize;
    public WeaponAbyssSword(GameObject owner, float delay) : base(owner, delay)
    {
        weaponType = WeaponConfig.WEAPON_TYPE_ABYSS_SWORD;
        weaponName = "深渊巨剑";
        weaponRange = 3.2f;
        weaponAngle = 150;
        waveAreaSize = Vector2.one * 3.2f;
        waveRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        // The wave asset is chosen by element, so element 2 loads CloseSlashWave_2. waveRes is
        // reused, so its path is rewritten on every attack.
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
        base.OnAttack(pos, dir);
    }

    void SlashWaveCallback(GameObject vfx)
    {
        // The box is turned by the angle between up and attackDir and centred 1.2 units ahead of
        // the effect along attackDir. attackDir is set in base.OnAttack, so this relies on that
        // call having run.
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
        // Player- and monster-tagged targets get a hit reaction and damage. Anything else goes
        // through IHittable, and only the direct hit plays the structure sound.
        if (GlobalConfigs.CheckPlayerTag(target.tag) || GlobalConfigs.CheckMonsterTag(target.tag))
        {
            IBody body = target.GetComponent<IBody>();
            body?.TakeHit(weaponType, weaponElement, true);
            body?.TakeDamage(weaponElement, magicEnhance, GetDamage(), GetDamageSource());
        }
        else
        {
            target.GetComponent<IHittable>()?.TakeHit(weaponOwner);
            GameSystem.PlaySFX("ClaymoreHitStructure");
        }
    }

    /// <summary>
    /// A target inside both the cone and the box is handled by both HitTarget and this method.
    /// </summary>
    protected void ExtraHitTarget(GameObject target)
    {
        if (GlobalConfigs.CheckPlayerTag(target.tag) || GlobalConfigs.CheckMonsterTag(target.tag))
        {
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
