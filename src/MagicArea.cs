/*
 * Runs an area spell from a pooled object: ReleaseMagic loads a particle effect chosen by type and
 * element, scales it to the radius, and 0.1 s into playback tests the circle on hitMask. Colliders
 * whose tag counts as hittable take a hit, tags in the static or per-instance ignore sets are
 * skipped, and the rest take element damage plus a push that depends on the type. When the
 * particles finish, the effect is destroyed, the caller's callback runs and the object goes back
 * to the pooler.
 */
using System;
using System.Collections.Generic;
using SeldaDex.Services;
using UnityEngine;

public class MagicArea : MonoBehaviour { 

    public enum MagicType {
        None,
        Release,
        Shockwave,
    }

    public enum PhyMagicEffect {
        None,
        Restrain,
        Stun,
    }

    private ResourceURI areaEffectRes;

    private ParticleController areaEffect;

    private GameObject magicSource;

    private MagicType magicType;

    private string magicSFX;

    private float magicRadius;

    private int magicElement;

    private int magicEnhance;

    private float magicDamage;

    private bool isReleased;

    protected LayerMask hitMask;

    protected Action<GameObject> magicCallback;

    /// <summary>
    /// Shared by every MagicArea, so a tag registered here is skipped by all areas, while
    /// extraIgnoreTags belongs to one instance.
    /// </summary>
    protected static HashSet<string> magicIgnoreTags = new HashSet<string>();

    protected HashSet<string> extraIgnoreTags;

    public static void RegisterIgnorance(string t) {
        magicIgnoreTags.Add(t);
    }

    public static void UnregisterIgnorance(string t) {
        magicIgnoreTags.Remove(t);
    }

    private void Awake() {
        extraIgnoreTags = new HashSet<string>();
        // Only resPath changes later; GenerateMagicEffect fills it in on each release.
        areaEffectRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        hitMask = LayerMask.GetMask(
            "StageObject",
            "Enemy",
            "Player");
    }

    public virtual void SetupHitMask(LayerMask mask) {
        hitMask = mask;
    }

    /// <summary>
    /// Must run before ReleaseMagic, which reads these values to build the effect and to deal
    /// damage.
    /// </summary>
    public void SetupMagic(float radius, int element, int enhance, float atk) {
        magicRadius = radius;
        magicElement = element;
        magicEnhance = enhance;
        magicDamage = atk;
    }

    public void ReleaseMagic(MagicType type, GameObject src, Action<GameObject> callback = null) {
        // A second release is ignored until the finish callback clears isReleased.
        if (isReleased) return;
        magicType = type;
        magicSource = src;
        magicCallback = callback;
        GenerateMagicEffect();
        areaEffect.StartPlay();
        isReleased = true;
    }

    private void GenerateMagicEffect() {
        if (magicType == MagicType.Release) {
            // E.g. element 2 loads MagicRelease_2.
            areaEffectRes.resPath = string.Format("{0}{1}", "MagicRelease_", magicElement);
            magicSFX = "MagicReleaseSmall";
        }
        else if (magicType == MagicType.Shockwave) {
            areaEffectRes.resPath = string.Format("{0}{1}", "MagicShockwave_", magicElement);
            magicSFX = "MagicReleaseLarge";
        }
        else {
            // MagicType.None uses the sprayer nova effect.
            areaEffectRes.resPath = string.Format("{0}{1}", "SprayerNova_", magicElement);
            magicSFX = "MagicSpray";
        }
        
        GameObject vfx = GameSystem.CreateObject(areaEffectRes);
        vfx.transform.SetParent(transform);
        vfx.transform.localPosition = Vector3.zero;
        // Multiplies the prefab's own scale by the diameter; e.g. radius 1.5 scales it by 3.
        vfx.transform.localScale *= magicRadius * 2;

        areaEffect = vfx.GetComponent<ParticleController>();
        // The overlap test runs once, at 0.1 s into playback, not every frame.
        areaEffect.RegisterEvent(0.1f, MagicEffectCallback);
        areaEffect.RegisterFinishCallback(MagicEffectFinishCallback);
        
        GameSystem.PlaySFX(magicSFX);
    }

    private void MagicEffectCallback(GameObject vfx) {
        Collider2D[] hitObjs = Physics2D.OverlapCircleAll(transform.position, magicRadius, hitMask);
        if (hitObjs == null || hitObjs.Length == 0) return;
        foreach (Collider2D d in hitObjs) {
            // The hittable check comes before the ignore sets, so a hittable tag is hit even if it
            // is also registered as ignored.
            if (GlobalConfigs.CheckHittable(d.tag)) {
                d.GetComponent<IHittable>()?.TakeHit(magicSource);
            }
            else if (magicIgnoreTags.Contains(d.tag) || extraIgnoreTags.Contains(d.tag)) {
                continue;
            }
            else {
                d.GetComponent<IBody>()?.TakeDamage(magicElement, magicEnhance, magicDamage, GetDamageSource());
                IPhysics imp = d.GetComponent<IPhysics>();
                // The physics effect is applied whether or not the collider has an IBody.
                ApplyPhysicEffect(imp, d.transform.position);
            }
        }
    }

    private void MagicEffectFinishCallback(GameObject vfx) {
        isReleased = false;
        // Only the spawned effect is destroyed; this object is handed to the pooler after the
        // caller's callback has run.
        Destroy(areaEffect.gameObject);   
        magicCallback?.Invoke(gameObject);
        GameObjectPooler.Instance.CacheObject(gameObject);
    }

    private void ApplyPhysicEffect(IPhysics imp, Vector2 targetPos) {
        if (imp == null) {
            return;
        }
        if (magicType == MagicType.Release) {
            // Release passes a zero direction with strength 0; Shockwave pushes away from the
            // centre with strength 8 and adds knockdown.
            imp.ImposeForce(Vector2.zero, 0f);
        }
        else if (magicType == MagicType.Shockwave) {
            Vector2 direction = targetPos - (Vector2)transform.position;
            // A target exactly at the centre gets a random direction, because normalizing a zero
            // vector gives zero.
            if (direction == Vector2.zero) {
                direction = SeldaDex.Utils.NumberUtils.RandomVector2();
            }
            imp.ImposeForce(direction.normalized, 8f);
            imp.ImposeStatus(PhysicsStateConfigs.P_STAT_KNOCKDOWN);
        }
    }

    /// <summary>
    /// The damage source is classed by the caster's tag and falls back to stage; -1 means no source
    /// was given.
    /// </summary>
    protected virtual int GetDamageSource() {
        if (magicSource != null) {
            if (GlobalConfigs.CheckPlayerTag(magicSource.tag)) {
                return GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER;
            }
            else if (GlobalConfigs.CheckMonsterTag(magicSource.tag)) {
                return GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER;
            }
            else return GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE;
        }
        else {
            return -1;
        }
    }

}
