/*
 * Runs a monster AI that, on the first update where its ICharacter reports not alive, moves into
 * its single registered state, LastTime. On entry it stops moving. After that it keeps attacking
 * the player's position each update, as long as the ISoulBreaker check returns false.
 */
using UnityEngine;

public class MLichRobot : BaseMonsterRobot
{
    public enum MLichRobotState
    {
        LastTime
    }

    #region CharacterSetup
    private ICharacter operateChar;
    private ISoulBreaker operateSoul;
    #endregion

    protected override void PreloadRobot()
    {
        base.PreloadRobot();
        // Both components come from the same GameObject during preload; later updates call them
        // without further lookup.
        operateChar  = GetComponent<ICharacter>();
        operateSoul  = GetComponent<ISoulBreaker>();
    }

    protected override void OnMachineStart()
    {
        SetupState(MLichRobotState.LastTime)
            .OnEntry(EnterLastTime)
            .OnUpdate(UpdateLastTime)
            .OnExit(ExitLastTime);
        base.OnMachineStart();
    }

    protected override void RobotUpdate()
    {
        base.RobotUpdate();
        // The state test means ChangeState is requested once, on the first dead update, not every
        // frame.
        if (!CurrentState.Equals(MLichRobotState.LastTime))
        {
            if (!operateChar.GetAlive())
            {
                ChangeState(MLichRobotState.LastTime);
            }
        }
    }

    protected virtual void EnterLastTime()
    {
        operateInterface.StopMove();
    }

    protected virtual void UpdateLastTime()
    {
        if (!operateSoul.CheckLastDeath())
        {
            if (operateInterface.CanOperate() && TargetInRange() && operateInterface.CanAttack())
            {
                operateInterface.Attack(characterManager.PlayerCharacter.transform.position);
            }
        }
    }

    protected virtual void ExitLastTime()
    {
    }

}
