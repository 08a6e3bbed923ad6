/*
 * Chases at the unscaled speed multiplier of 1. While navigation is not pending and the character
 * can act, it stops and attacks the player's position when in range. Out of range, it keeps
 * chasing unless an attack is still running.
 */
using UnityEngine;

public class MSkeletonRobot : BaseMonsterRobot
{
    protected override float GetSpeedMultiplier()
    {
        return 1f;
    }

    protected override void UpdateChase()
    {
        if (isDebug)
        {
            SeldaDex.Utils.LogUtils.LogNotice($"Next Point: {chasePoint}, isChase: {isChase}, canOperate: {operateInterface.CanOperate()}");
        }
        if (!waitNavigation && operateInterface.CanOperate())
        {
            if (TargetInRange())
            {
                operateInterface.StopMove();
                if (operateInterface.CanAttack())
                {
                    operateInterface.Attack(characterManager.PlayerCharacter.transform.position);
                }
            }
            else if (!operateInterface.IsAttack())
            {
                ChaseCycle();
            }
        }
    }
}
