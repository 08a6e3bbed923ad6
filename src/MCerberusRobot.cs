/*
 * Adjusts the shared monster robot. While chasing, it moves 1.5 times as fast and each frame calls
 * WarnActivate on every enemy-layer object within 4 units, passing itself. Detection always uses
 * 12 as the distance. Its chase step stops and attacks the player as soon as the target is in
 * range and attacking is allowed.
 */
using SeldaDex.Services;
using SeldaDex.Utils;
using UnityEngine;

public class MCerberusRobot : BaseMonsterRobot
{
    LayerMask warnMask;

    protected override void PreloadRobot()
    {
        base.PreloadRobot();
        warnMask = LayerMask.GetMask("Enemy");
    }

    protected override void RobotUpdate()
    {
        base.RobotUpdate();
        WarnSurrounding();
    }

    protected override float GetSpeedMultiplier()
    {
        if (Equals(CurrentState, RobotState.Chase))
        {
            return 1.5f;
        }
        return base.GetSpeedMultiplier();
    }

    protected override void UpdateChase()
    {
        if (isDebug)
        {
            LogUtils.LogNotice($"Next Point: {chasePoint}, isChase: {isChase}, canOperate: {operateInterface.CanOperate()}");
        }

        if (waitNavigation == false && operateInterface.CanOperate() == true)
        {
            if (TargetInRange() == true)
            {
                operateInterface.StopMove();

                if (operateInterface.CanAttack() == true)
                {
                    // Attacking ends the chase, so the queued path is dropped and isChase is
                    // cleared.
                    operateInterface.Attack(characterManager.PlayerCharacter.transform.position);

                    chaseQueue.Clear();
                    isChase = false;
                }
            }
            else
            {
                // Out of range, the chase continues only while no attack is running.
                if (operateInterface.IsAttack() == false)
                {
                    ChaseCycle();
                }
            }
        }
    }

    void WarnSurrounding()
    {
        if (Equals(CurrentState, RobotState.Chase))
        {
            // A radius of 4 around the transform. Each enemy is warned again on every frame of the
            // chase.
            Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, 4, warnMask);
            if (targets != null && targets.Length > 0)
            {
                for (int i = 0; i < targets.Length; ++i)
                {
                    targets[i].GetComponent<IWarnActivate>()?.WarnActivate(gameObject);
                }
            }
        }
    }

    protected override bool TargetDetected(float distance)
    {
        // The passed distance is ignored, and the base is always asked with 12.
        return base.TargetDetected(12);
    }
}
