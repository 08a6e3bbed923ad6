/*
 * A grenade projectile built on BaseBullet. It flies straight, sweeping a small circle for
 * collisions, and explodes on first contact or when its lifetime runs out. The explosion is a
 * pooled particle effect with an event registered 0.1 s in. That event hits objects tagged
 * hittable and damages, pushes and knocks down the other colliders within 1.5 units. Resource
 * paths for the body and blast are set from the element in GenerateBulletBody.
 */
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.AudioManagement;

public class GrenadeBullet : BaseBullet
{
    private ResourceURI sparkRes;

    protected override void PreloadBullet()
    {
        bulletBodyRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        sparkRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
    }

    protected override void InitBullet()
    {
    }

    public override void FireBullet(GameObject src, Vector3 dir, int weapon, int element, int enhance, int phy, float speed, float atk)
    {
        base.FireBullet(src, dir, weapon, element, enhance, phy, speed, atk);
        // Lifetime is 10f / speed seconds: at speed 5 the grenade lives 2 s.
        bulletDeathTimer = new CommonTimer(10f / speed, false);

        // Player shots ignore the Player tag and every other shot ignores all monster tags, so the
        // grenade passes through the shooter's own side.
        if(GlobalConfigs.CheckPlayerTag(src.tag))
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
        bulletBodyRes.resPath = $"Grenade_{bulletElement}";
        sparkRes.resPath = $"GrenadeBlast_{bulletElement}";
        GameObject particleObject = GameSystem.CreateObject(bulletBodyRes);
        particleObject.transform.SetParent(transform);
        particleObject.transform.localPosition = Vector3.zero;

        bulletBody = particleObject.GetComponent<ParticleController>();
    }

    protected override Vector3 UpdateBulletMovement()
    {
        bulletDeathTimer.UpdateTimer(Time.deltaTime);
        // Points the x axis along the flight direction each frame.
        transform.right = bulletVelocity.normalized;
        if (bulletDeathTimer.Done)
        {
            // On timeout the grenade explodes where it is rather than vanishing.
            DoHit(transform.position);
            CacheBullet();
        }

        return bulletVelocity * Time.deltaTime;
    }

    protected override bool HitTargetCheck(RaycastHit2D hit)
    {
        DoHit(hit.point);
        // Any collider the sweep reports detonates the grenade, and ExplosionCallback sorts the
        // targets afterwards.
        return true;
    }

    protected override RaycastHit2D[] PhysicsCheck(Vector3 moveVector)
    {
        return Physics2D.CircleCastAll(transform.position, 0.1f,
            moveVector.normalized, moveVector.magnitude, hitMask);
    }

    protected void DoHit(Vector3 hitPoint)
    {
        GameSystem.PlaySFX("GrenadeExplosion");
        GameObject sparkPrefab = GameObjectPooler.Instance.PickObject(sparkRes, hitPoint);
        sparkPrefab.transform.up = Vector3.up;
        ParticleController explosionSpark = sparkPrefab.GetComponent<ParticleController>();
        explosionSpark.SetupAutoDestory();
        // Damage comes from ExplosionCallback 0.1 s into the effect, not at the moment of impact.
        explosionSpark.RegisterEvent(0.1f, ExplosionCallback);
        explosionSpark.StartPlay();
        isFired = false;
    }

    private void ExplosionCallback(GameObject vfx)
    {
        Vector2 explosionCenter = vfx.transform.position;

        Collider2D[] hitTargets = Physics2D.OverlapCircleAll(explosionCenter, 1.5f, hitMask);

        if(hitTargets != null && hitTargets.Length > 0)
        {
            foreach(Collider2D hitCollider in hitTargets)
            {
                if (GlobalConfigs.CheckHittable(hitCollider.tag))
                {
                    // Hittable objects take a plain hit from the shooter and get no damage or
                    // push.
                    hitCollider.GetComponent<IHittable>()?.TakeHit(sourceShooter);
                }
                else
                {
                    hitCollider.GetComponent<IBody>()?.TakeDamage(bulletElement, bulletEnhance, bulletDamage, GetDamageSource());

                    Vector2 moveVector = hitCollider.transform.position;

                    moveVector = moveVector - explosionCenter;


                    // Push falls off with distance: 20 at the centre, 10 at 1 unit and 8 at the
                    // 1.5-unit edge.
                    float power = 20f / (moveVector.magnitude+1);

                    IPhysics target = hitCollider.GetComponent<IPhysics>();
                    // A target exactly at the centre has a zero offset, which normalizes to zero,
                    // so it gets no push direction.
                    target?.ImposeForce(moveVector.normalized, power);
                    target?.ImposeStatus(PhysicsStateConfigs.P_STAT_KNOCKDOWN);
                }
            }

        }
    }
}
