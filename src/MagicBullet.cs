/*
 * An elemental bolt on BaseBullet. It flies straight, sweeps a small circle for collisions, and
 * bursts into an element-specific spark on first hit or when its lifetime ends. Hit handling
 * mirrors the gun bullet's damage and shield checks, but every impact shows the same spark. Its
 * members are protected, so TraceBullet reuses this movement and hit handling.
 */
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.AudioManagement;

public class MagicBullet : BaseBullet
{
    protected ResourceURI sparkRes;

    protected override void PreloadBullet()
    {
       
        bulletBodyRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        sparkRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void InitBullet()
    {
        
    }

    public void SetupBulletElement(int element)
    {
        // Sets only the element; GenerateBulletBody derives the resource paths from it later.
        bulletElement = element;
    }

    public override void FireBullet(GameObject src, Vector3 dir, int weapon, int element, int enhance, int phy, float speed, float atk)
    {
        base.FireBullet(src, dir, weapon, element, enhance, phy, speed, atk);
        // Lifetime is 16f / speed seconds: at speed 8 the bolt lasts 2 s.
        bulletDeathTimer = new CommonTimer(16f / speed, false);

        if (GlobalConfigs.CheckPlayerTag(src.tag))
        {
            extraIgnoreTags.Add("Player");
        }
        else
        {
            extraIgnoreTags.UnionWith(GlobalConfigs.MONSTER_TAGS);
        }
    }

    protected override void GenerateBulletBody()
    {
        bulletBodyRes.resPath = $"MagicBullet_{bulletElement}";
        sparkRes.resPath = $"MagicBulletHit_{bulletElement}";
        GameObject particleObject = GameSystem.CreateObject(bulletBodyRes);
        particleObject.transform.SetParent(transform);
        particleObject.transform.localPosition = Vector3.zero;

        bulletBody = particleObject.GetComponent<ParticleController>();
    }

    protected override Vector3 UpdateBulletMovement()
    {
        bulletDeathTimer.UpdateTimer(Time.deltaTime);

        transform.right = bulletVelocity.normalized;

        if(bulletDeathTimer.Done)
        {
            // On timeout the bolt leaves a spark where it is and deals no damage.
            ReleaseSpark(transform.position);
            CacheBullet();
        }

        return bulletVelocity * Time.deltaTime;
    }

    protected override RaycastHit2D[] PhysicsCheck(Vector3 moveVector)
    {
        // A circle of radius 0.1 swept along this frame's move, so the bolt is wider than a line
        // cast.
        return Physics2D.CircleCastAll(transform.position, 0.1f,
            moveVector.normalized, moveVector.magnitude, hitMask);
    }

    protected override bool HitTargetCheck(RaycastHit2D hit)
    {
        if (GlobalConfigs.CheckHittable(hit.collider.tag))
        {
            hit.collider.GetComponent<IHittable>()?.TakeHit(sourceShooter);
            // Hittable targets get the spark with no sound, while other structures also play
            // "MagicHit".
            DoHit(hit.point, ENUM_BULLET_HIT_TYPE_STRUCTURE);
            return true;
        }

        IBody target = hit.collider.GetComponent<IBody>();
        target?.TakeHit(bulletWeaponType, bulletElement, true);
        target?.TakeDamage(bulletElement, bulletEnhance, bulletDamage, GetDamageSource());

        if (GlobalConfigs.CheckPlayerTag(hit.collider.tag) || GlobalConfigs.CheckMonsterTag(hit.collider.tag))
        {
            IShield shield = hit.collider.GetComponent<IShield>();
            // Magic is checked before physical, so a target with both shields takes the magic
            // branch.
            if (shield.CheckMagicShield())
            {
                DoHit(hit.point, ENUM_BULLET_HIT_TYPE_SHIELD_MAGIC);
            }
            else if (shield.CheckPhysicShield())
            {
                DoHit(hit.point, ENUM_BULLET_HIT_TYPE_SHIELD_PHYSIC);
            }
            else
            {
                DoHit(hit.point, ENUM_BULLET_HIT_TYPE_BODY);
            }
        }
        else
        {
            GameSystem.PlaySFX("MagicHit");
            DoHit(hit.point, ENUM_BULLET_HIT_TYPE_STRUCTURE);
        }

        return true;
    }

    protected void DoHit(Vector3 hitPoint, int hitType)
    {
        // Every hit type produces the same spark.
        ReleaseSpark(hitPoint);
        isFired = false;
    }
    protected void ReleaseSpark(Vector3 pos)
    {
        GameObject spark = GameObjectPooler.Instance.PickObject(sparkRes, pos);
        ParticleController hitSpark = spark.GetComponent<ParticleController>();
        hitSpark.SetupAutoDestory();
        hitSpark.StartPlay();
    }
}
