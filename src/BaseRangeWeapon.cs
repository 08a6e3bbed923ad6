/*
 * Base for projectile weapons. Each attack fires bulletCountPerShot pooled bullets from the attack
 * point, fanned evenly around the aim direction. Each bullet carries the owner, type, element,
 * enhancement, physics effect, speed and current damage.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public abstract class BaseRangeWeapon : BaseWeapon
{
    protected int bulletPhyEffect;
    protected float bulletSpeed;
    protected int bulletCountPerShot;
    protected float bulletSpread;
    protected ResourceURI bulletRes;

    public BaseRangeWeapon(GameObject owner, float delay) : base(owner, delay)
    {

    }

    public virtual void SetupBulletCount(int count)
    {
        bulletCountPerShot = count;
    }

    public virtual void SetupBulletSpread(float spread)
    {
        bulletSpread = spread;
    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        // Centres the fan on dir. With 5 bullets and spread 2 the offset is -4, giving angles of
        // -4, -2, 0, 2 and 4 degrees about the z axis. One bullet gets offset 0, and a count of 0
        // fires nothing.
        float offset = -(bulletCountPerShot - 1) * bulletSpread / 2;
        for (int i = 0; i < bulletCountPerShot; i++)
        {
            Vector2 singleDir = Quaternion.Euler(0, 0, offset + bulletSpread * i) * dir;
            var bullet = GameObjectPooler.Instance.PickObject(bulletRes, pos).GetComponent<BaseBullet>();
            bullet.SetupHitMask(hitMask);
            bullet.FireBullet(weaponOwner, singleDir, weaponType, weaponElement, magicEnhance, bulletPhyEffect, bulletSpeed, GetDamage());
        }
    }
}
