/*
 * Chase-phase AI for the ghoul that chooses each update between a raid and an ordinary attack,
 * through the IRaidAttack component on the same object. A raid is preferred whenever one is
 * available. The normal attack path runs only when no raid is available and none is in progress.
 */
using UnityEngine;
using SeldaDex.Utils;

public class MGhoulRobot : BaseMonsterRobot
{
    private IRaidAttack raidInterface;

    protected override void PreloadRobot()
    {
        base.PreloadRobot();

        // Fetched from the same GameObject; UpdateChase calls it without a null check.
        raidInterface = GetComponent<IRaidAttack>();
    }

    // ----- Control Section ------ //
    protected override void UpdateChase()
    {
        if(isDebug) LogUtils.LogNotice("Next Point: " + chasePoint + ", isChase: " + isChase +
            ", canOperate: " + operateInterface.CanOperate());

        if (!waitNavigation && operateInterface.CanOperate())
        {
            // While a raid is available but the player is out of raid range, the ghoul keeps
            // chasing and skips ordinary attacks.
            if (raidInterface.CanRaidAttack())
            {
                if (RaidAttackCheck())
                {
                    operateInterface.StopMove();
                    // Movement stops first, then the raid aims at where the player stands at this
                    // moment.
                    raidInterface.RaidTarget(characterManager.PlayerCharacter.transform.position);
                }
                else
                {
                    ChaseCycle();
                }
            }
            else if (!raidInterface.IsRaidAttack())
            {
                if (TargetInRange())
                {
                    operateInterface.StopMove();
                    if (operateInterface.CanAttack())
                        operateInterface.Attack(characterManager.PlayerCharacter.transform.position);
                }
                else if (!operateInterface.IsAttack())
                {
                    ChaseCycle();
                }
            }
        }
    }

    protected virtual bool RaidAttackCheck()
    {
        bool ret = false;
        // A dead player never triggers a raid.
        if (characterManager.PlayerCharacter.GetComponent<ICharacter>().GetAlive())
        {
            // Distance is measured in 2D by dropping z: an offset of (1.5, 2) gives 2.5 and still
            // qualifies.
            ret = ((Vector2)(characterManager.PlayerCharacter.transform.position - transform.position)).magnitude <= 2.5f;
        }

        return ret;
    }
}
