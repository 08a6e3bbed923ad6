/*
 * Base for melee weapons. OnAttack stores the attack point and direction for use by subclass
 * callbacks. It then collects the colliders on hitMask within weaponRange and passes each one to
 * HitTarget if its transform position lies within half of weaponAngle either side of dir. With 150
 * degrees, that is -75 to 75.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public abstract class BaseCloseWeapon : BaseWeapon
{
    protected float weaponRange;
    protected float weaponAngle;

    public BaseCloseWeapon(GameObject owner, float delay) : base(owner, delay)
    {

    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        attackDir = dir;
        attackPos = pos;
        var colliders = Physics2D.OverlapCircleAll(pos, weaponRange, hitMask);
        foreach (var collider in colliders)
        {
            float angle = Vector2.SignedAngle(collider.transform.position - (Vector3)pos, dir);
            if (angle >= -weaponAngle / 2 && angle <= weaponAngle / 2)
            {
                HitTarget(collider.gameObject);
            }
        }
    }

    protected abstract void HitTarget(GameObject target);
}
