/*
 * Runs the shared monster robot with a speed multiplier fixed at 1 in every state.
 */
using SeldaDex.Services;
using SeldaDex.Utils;
using UnityEngine;

public class MBarlogRobot : BaseMonsterRobot
{
    protected override float GetSpeedMultiplier()
    {
        return 1f;
    }
}
