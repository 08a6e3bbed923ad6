/*
 * A straight-flying gun bullet on BaseBullet. Each frame it checks the segment it is about to
 * cover and stops at the first reported hit. Hittable objects only take a hit. Other colliders
 * take a hit and damage and may receive the bullet's physics effect, and then an impact spark is
 * chosen by whether the target is a character with a magic or physical shield. The body and
 * hit-spark paths are set from the element in GenerateBulletBody.
 */
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.AudioManagement;

public class GunBullet : BaseBullet
{
    private ResourceURI wallSparkRes;
    private ResourceURI bodySparkRes;

    protected override void PreloadBullet()
    {
        
        // Unlike the other two URIs, the wall spark's path does not depend on the element.
        wallSparkRes = new ResourceURI("GunBulletDead", ResourceType.Asset_Bundle);

        bulletBodyRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        bodySparkRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void InitBullet()
    {
        
    }

    public override void FireBullet(GameObject src, Vector3 dir, int weapon, int element, int enhance, int phy, float speed, float atk)
    {
        base.FireBullet(src, dir, weapon, element, enhance, phy, speed, atk);

        // Friendly-fire filter: player shots skip the Player tag and the rest skip all monster
        // tags.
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
        
        bulletBodyRes.resPath = $"GunBullet_{bulletElement}";
        bodySparkRes.resPath = $"GunBulletHit_{bulletElement}";
        GameObject particleObject = GameSystem.CreateObject(bulletBodyRes);
        particleObject.transform.SetParent(transform);
        particleObject.transform.localPosition = Vector3.zero;

        bulletBody = particleObject.GetComponent<ParticleController>();
    }

    protected override Vector3 UpdateBulletMovement()
    {
        
        // No lifetime timer is updated here, so velocity stays constant until a hit.
        return bulletVelocity * Time.deltaTime;
    }

   
    protected override RaycastHit2D[] PhysicsCheck(Vector3 moveVector)
    {
        // A line cast from the current position to the next one covers the whole step, so a fast
        // bullet does not pass a collider between frames.
        return Physics2D.LinecastAll(transform.position, transform.position + moveVector, hitMask);
    }

    
    protected override bool HitTargetCheck(RaycastHit2D hit)
    {
        if (GlobalConfigs.CheckHittable(hit.collider.tag))
        {
            hit.collider.GetComponent<IHittable>()?.TakeHit(sourceShooter);
            GameSystem.PlaySFX("BulletHitRock");
            // Hittable objects end here, with no damage, physics effect or shield check.
            DoHit(hit.point, ENUM_BULLET_HIT_TYPE_STRUCTURE);
            return true;
        }

        IBody target = hit.collider.GetComponent<IBody>();
        target?.TakeHit(bulletWeaponType, bulletElement, true);
        target?.TakeDamage(bulletElement, bulletEnhance, bulletDamage, GetDamageSource());

        // bulletPhyEffect 1 applies the effect with no force, 2 pushes the target with force 8
        // along the line from the bullet to the hit point, and any other value applies nothing.
        if( bulletPhyEffect == 1 )
        {
            ApplyBulletPhysicEffect(hit.collider.GetComponent<IPhysics>(), Vector2.zero, 0);
        }
        else if( bulletPhyEffect == 2 )
        {
            // Example: a bullet at (0, 0) hitting at (3, 4) gives the push direction (0.6, 0.8).
            Vector2 knockForce = hit.point - (Vector2)transform.position;
            ApplyBulletPhysicEffect(hit.collider.GetComponent<IPhysics>(), knockForce.normalized, 8f);
        }
        

        // Only player or monster colliders are checked for shields; anything else counts as a
        // structure and plays the rock sound.
        if (GlobalConfigs.CheckPlayerTag(hit.collider.tag) || GlobalConfigs.CheckMonsterTag(hit.collider.tag))
        {
            IShield shield = hit.collider.GetComponent<IShield>();
            // The magic shield is checked first, so a target with both shields gets the magic
            // result.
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
            GameSystem.PlaySFX("BulletHitRock");
            DoHit(hit.point, ENUM_BULLET_HIT_TYPE_STRUCTURE);
        }

        return true;
    }

    private void DoHit(Vector3 hitPoint, int hitType)
    {
        GameObject spark;

        // Body and magic-shield hits use the element's hit spark, while physical-shield and
        // structure hits use the fixed wall spark.
        if (hitType == ENUM_BULLET_HIT_TYPE_BODY)
        {
            spark = GameObjectPooler.Instance.PickObject(bodySparkRes, hitPoint);
        }
        else if (hitType == ENUM_BULLET_HIT_TYPE_SHIELD_MAGIC)
        {
            spark = GameObjectPooler.Instance.PickObject(bodySparkRes, hitPoint);
        }

        else if (hitType == ENUM_BULLET_HIT_TYPE_SHIELD_PHYSIC)
        {
            spark = GameObjectPooler.Instance.PickObject(wallSparkRes, hitPoint);
        }
        else
        {
            spark = GameObjectPooler.Instance.PickObject(wallSparkRes, hitPoint);
        }

        ParticleController hitSpark = spark.GetComponent<ParticleController>();
        hitSpark.SetupAutoDestory();
        hitSpark.StartPlay();
        
        isFired = false;
    }
}
