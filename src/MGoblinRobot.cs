/*
 * Goblin AI that flees once its health drops to half. RobotUpdate enters Retreat, UpdateRetreat
 * takes timed steps away from the player, and then it hands over to Wander. Speed is 1.2 times
 * normal while retreating.
 */
using System;
using UnityEngine;

public class MGoblinRobot : BaseMonsterRobot
{
    bool hasRetreated;
    int retreatCounter;

    protected override float GetSpeedMultiplier()
    {
        return CurrentState.Equals(BaseRobotController.RobotState.Retreat) ? 1.2f : 1.0f;
    }

    // ---- Behavior Section ---- //
    #region STATE_MACHINE_UPDATE
    protected override void RobotUpdate()
    {
        base.RobotUpdate();

        // hasRetreated is set in EnterRetreat, so this fires at most once; dropping to 50% or
        // below starts it.
        if (queryInterace.GetHealthPercetage() <= 0.5f && !hasRetreated)
        {
            ChangeState(BaseRobotController.RobotState.Retreat);
        }
    }

    protected override void EnterRetreat()
    {
        base.EnterRetreat();

        hasRetreated = true;
        retreatCounter = 0;
        // Any pending attack is stopped so the goblin starts fleeing at once.
        operateInterface.StopAttack();
    }

    protected override void UpdateRetreat()
    {
        if (operateInterface.CanOperate())
        {
            if (retreatTimer.Done)
            {
                Vector2 selfV2 = transform.position;
                Vector2 targetV2 = characterManager.PlayerCharacter.transform.position;
                retreatDirection = (selfV2 - targetV2).normalized;
                // The raw away-from-player direction is passed through FindRetreatDirection before
                // moving.
                retreatDirection = FindRetreatDirection(retreatDirection);

                MoveToDirection(retreatDirection);

                retreatTimer.ResetTimer();
                retreatCounter++;
            }

            // Checked after the increment, so the fourth step switches to Wander in the same
            // update.
            if (retreatCounter > 3)
            {
                ChangeState(BaseRobotController.RobotState.Wander);
            }

            // Advanced only while CanOperate is true, so the retreat pauses whenever it is false.
            retreatTimer.UpdateTimer(Time.deltaTime);
        }
    }
    #endregion
}
