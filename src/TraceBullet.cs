/*
 * A homing variant of MagicBullet. While it has a target within 30 degrees of its heading it
 * steers toward it. Without one it searches a 3-unit circle for an opposing character ahead of it.
 * Steering changes only direction, at the current speed, before MagicBullet's movement applies the
 * lifetime, the facing and the per-frame step. A target can be set beforehand with
 * SetupTraceTraget or found in flight.
 */
using UnityEngine;

public class TraceBullet:MagicBullet
{
    protected Transform traceTarget;

    public void SetupTraceTraget(GameObject target)
    {
        traceTarget = target.transform;
    }

    public override void FireBullet(GameObject src, Vector3 dir, int weapon, int element, int enhance, int phy, float speed, float atk)
    {
        base.FireBullet(src, dir, weapon, element, enhance, phy, speed, atk);

        // Sets the same lifetime formula again after the base call.
        bulletDeathTimer = new CommonTimer(16f / speed, false);
    }

    protected override Vector3 UpdateBulletMovement()
    {
        if (traceTarget != null)
        {
            Vector3 targetDir = traceTarget.position - transform.position;
            // Zeroing z keeps steering in the 2D plane.
            targetDir.z = 0;
            Vector3 goalVelocity = targetDir.normalized * bulletVelocity.magnitude;
            if (Vector3.Angle(bulletVelocity.normalized,goalVelocity.normalized) <= 30f)
            {
                // Lerp at 10 × deltaTime: at 60 fps each frame closes about a sixth of the gap to
                // the goal velocity.
                bulletVelocity = Vector3.Lerp(bulletVelocity, goalVelocity, Time.deltaTime * 10f);
            }
            else
            {
                // Once the target leaves the 30-degree cone the lock is dropped, and the search
                // runs again next frame.
                traceTarget = null;
            }
        }
        else
        {
            SearchForTarget();
        }

        return base.UpdateBulletMovement();
    }

    protected void SearchForTarget()
    {
        // Player shots look for monster tags and all other shots look for player tags. The first
        // collider in the cone wins, in the order OverlapCircleAll returns them.
        if (GlobalConfigs.CheckPlayerTag(sourceShooter.tag))
        {
            Collider2D[] hitTargets = Physics2D.OverlapCircleAll(transform.position, 3f, hitMask);
            if (hitTargets != null && hitTargets.Length > 0)
            {
                foreach (Collider2D target in hitTargets)
                {
                    if (GlobalConfigs.CheckMonsterTag(target.tag))
                    {
                        Vector3 targetDir = target.transform.position - transform.position;
                        // transform.right is the heading MagicBullet's movement sets, so only
                        // targets less than 30 degrees off it qualify.
                        if (Vector3.Angle(transform.right, targetDir.normalized) < 30f)
                        {
                            traceTarget = target.transform;
                            break;
                        }
                    }

                }
            }

        }
        else
        {

            Collider2D[] hitTargets = Physics2D.OverlapCircleAll(transform.position, 3f, hitMask);
            if (hitTargets != null && hitTargets.Length > 0)
            {
                foreach (Collider2D target in hitTargets)
                {
                    if (GlobalConfigs.CheckPlayerTag(target.tag))
                    {
                        Vector3 targetDir = target.transform.position - transform.position;
                        if (Vector3.Angle(transform.right, targetDir.normalized) < 30f)
                        {
                            traceTarget = target.transform;
                            break;
                        }
                    }
                }
            }
        }
        
    }

}
