/*
 * Drives an enemy through a state machine whose entry state is Wander. It reads the player from a
 * StageCharacterManager that StartRobot looks up and later updates rely on. Each state polls
 * operateInterface every frame and attacks when the player is within weapon range. Otherwise
 * Wander and Chase walk a queue of waypoints one at a time, and Retreat moves away from the player
 * in timed bursts. Waypoints come from a straight circle cast when the way is clear, or else from
 * the Seeker's path search, during which waitNavigation pauses movement until the callback refills
 * the queue.
 */
using SeldaDex.Utils;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using SeldaDex;

[RequireComponent(typeof(Seeker))]
public class EnemyRobotController : BaseRobotController
{
    private StageCharacterManager characterManager;
    private Seeker pathSeeker;
    private bool waitNavigation;

    /// <summary>
    /// wanderDistance sets how far each random wander goal lies; the retreat timer's length of 1 is
    /// both the interval between retreat bursts and, through GetTotalTime, part of the look-ahead
    /// in FindRetreatDirection.
    /// </summary>
    protected override void PreloadRobot()
    {
        pathSeeker = GetComponent<Seeker>();

        wanderDistance = 4f;
        chaseTimer = new CommonTimer(NumberUtils.RandomFloat(2f, 1f), true);

        retreatTimer = new CommonTimer(1f, true);
    }

    #region "Robot Update"

    /// <summary>
    /// Forces Idle and clears isRobotExecute once the player is dead; it dereferences
    /// characterManager, so StartRobot must have run first.
    /// </summary>
    protected override void RobotUpdate()
    {
        ICharacter character = characterManager.PlayerCharacter.GetComponent<ICharacter>();
        if (!character.GetAlive())
        {
            ChangeState(RobotState.Idle);
            isRobotExecute = false;
        }
    }

    protected override void StartRobot()
    {
        characterManager = SeldaDex.ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");

        SetupEntryState(RobotState.Wander);

        isActive = true;

        StartMachine();
    }

    #endregion

    #region "Idle"

    protected override void EnterIdle()
    {
        operateInterface.StopMove();
    }

    /// <summary>
    /// An active robot only watches for a visible player within 4 units to start a chase; an
    /// inactive one stays in place and attacks only what comes into range.
    /// </summary>
    protected override void UpdateIdle()
    {
        if (operateInterface.CanOperate())
        {
            if (isActive)
            {
                if (TargetDetected(4f))
                    ChangeState(RobotState.Chase);
            }
            else
            {
                if (TargetInRange() && operateInterface.CanAttack())
                    operateInterface.Attack(characterManager.PlayerCharacter.transform.position);
            }

        }
    }

    protected override void ExitIdle()
    {
        operateInterface.StopMove();
    }

    #endregion

    #region "Wander"

    protected override void EnterWander()
    {
        operateInterface.StopMove();

        isWander = false;
    }

    /// <summary>
    /// Checks run in priority order: nothing while a path search is pending or the robot can't
    /// operate, then a chase if the player is seen, then an attack if in range, and only then
    /// waypoint movement.
    /// </summary>
    protected override void UpdateWander()
    {
        if (isDebug)
            LogUtils.LogNotice($"Next Point: {wanderPoint}, isWander: {isWander}, isMove: {operateInterface.IsMove()}");

        if (!waitNavigation)
        {
            if (operateInterface.CanOperate())
            {
                if (isActive && TargetDetected(4f))
                {
                    ChangeState(RobotState.Chase);
                    return;
                }

                if (TargetInRange())
                {
                    operateInterface.StopMove();
                    if (operateInterface.CanAttack())
                        operateInterface.Attack(characterManager.PlayerCharacter.transform.position);
                }
                else
                {

                    // isWander marks wanderPoint as the current goal; clearing it on arrival makes
                    // the next frame dequeue the following point, and an empty queue triggers a
                    // new random goal.
                    if (isWander)
                    {
                        if (CheckCloseToPoint(wanderPoint))
                        {
                            operateInterface.StopMove();

                            isWander = false;
                        }
                        else
                        {
                            // Wandering moves at half the queried speed.
                            MoveToTargetDir(wanderPoint, 0.5f);
                        }
                    }
                    else
                    {
                        if (wanderQueue.Count > 0)
                        {
                            wanderPoint = GetNextWanderPoint();

                            isWander = true;
                        }
                        else
                        {
                            RequestWanderNavigation();
                        }
                    }

                }
            }
        }
    }

    protected override void ExitWander()
    {
        operateInterface.StopMove();
    }

    #endregion

    #region "Chase"

    protected override void EnterChase()
    {
        operateInterface.StopMove();

        isChase = false;
    }

    protected override void UpdateChase()
    {
        if (isDebug)
            LogUtils.LogNotice($"Next Point: {chasePoint}, isChase: {isChase}, canOperate: {operateInterface.CanOperate()}");

        // Chase is kept while the player stays within 8 units, double the 4 needed to start it, so
        // small moves near the edge don't toggle states; no line of sight is needed to continue,
        // and a dead player fails this test.
        if (!ChaseDetected(8f))
        {
            if (PreviousState != null)
                ChangeState(PreviousState);
            else
                ChangeState(RobotState.Wander);

            return;
        }

        if (!waitNavigation)
        {
            if (operateInterface.CanOperate())
            {
                if (TargetInRange())
                {
                    operateInterface.StopMove();
                    if (operateInterface.CanAttack())
                        operateInterface.Attack(characterManager.PlayerCharacter.transform.position);
                }
                else
                {
                    // While an attack is playing the robot holds position instead of stepping
                    // toward the next point.
                    if (operateInterface.IsAttack())
                        return;

                    if (isChase)
                    {
                        // On reaching a point the route is kept only if the player is still within
                        // 4 units of where it was planned to; otherwise a new route to the
                        // player's current position is requested.
                        if (CheckCloseToPoint(chasePoint))
                        {
                            if (ChaseTargetConfirm(4f))
                            {
                                operateInterface.StopMove();

                                isChase = false;
                            }
                            else
                            {
                                RequestChaseNavigation();
                            }
                        }
                        else
                        {
                            MoveToTargetDir(chasePoint, 1f);
                        }

                    }
                    else
                    {
                        if (chaseQueue.Count > 0)
                        {
                            chasePoint = GetNextChasePoint();

                            isChase = true;
                        }
                        else
                        {
                            RequestChaseNavigation();
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// The queue is emptied on exit so the next chase plans from scratch.
    /// </summary>
    protected override void ExitChase()
    {
        operateInterface.StopMove();

        chaseQueue.Clear();
        isChase = false;
    }

    #endregion

    #region "Patrol"

    protected override void EnterPatrol()
    {

    }

    protected override void UpdatePatrol()
    {

    }

    protected override void ExitPatrol()
    {

    }

    #endregion

    #region "Retreat"

    /// <summary>
    /// Retreat fields are reset on both entry and exit; UpdateRetreat picks a direction only when
    /// retreatTimer reports Done.
    /// </summary>
    protected override void EnterRetreat()
    {
        operateInterface.StopMove();

        retreatTimer.FinishTimer();
        isRetreat = false;

    }

    /// <summary>
    /// Each time the timer is done the robot turns away from the player, steers around walls and
    /// moves at 0.8 times its speed until the next reset; in between it may attack if active and in
    /// range. The timer advances only while the robot can operate.
    /// </summary>
    protected override void UpdateRetreat()
    {
        if (operateInterface.CanOperate())
        {
            if (retreatTimer.Done)
            {
                Vector2 robotPos = transform.position;
                Vector2 enemyPos = characterManager.PlayerCharacter.transform.position;

                retreatDirection = (robotPos - enemyPos).normalized;
                retreatDirection = FindRetreatDirection(retreatDirection);
                operateInterface.Move(retreatDirection, queryInterace.GetMoveSpeed() * 0.8f);

                retreatTimer.ResetTimer();
            }
            else
            {
                if (isActive && TargetInRange() && operateInterface.CanAttack())
                    operateInterface.Attack(characterManager.PlayerCharacter.transform.position);
            }

            retreatTimer.UpdateTimer(Time.deltaTime);
        }

    }

    protected override void ExitRetreat()
    {
        operateInterface.StopMove();

        retreatTimer.FinishTimer();
        isRetreat = false;
    }

    #endregion

    #region "Tool Functions"

    private void MoveToTargetDir(Vector2 target, float spMulti = 1f)
    {
        operateInterface.Move((target - (Vector2)transform.position).normalized, queryInterace.GetMoveSpeed() * spMulti);

    }

    /// <summary>
    /// The player must be alive and strictly closer than the weapon's range, with walls not
    /// checked: 1.6 barehanded, 2.4 other close weapons, 6 for Star, Spark and Wind wands, 5 other
    /// magic, 6 otherwise, so a sword user with the player exactly 2.4 away does not attack.
    /// </summary>
    private bool TargetInRange()
    {
        bool check = false;

        ICharacter character = characterManager.PlayerCharacter.GetComponent<ICharacter>();
        if (character.GetAlive())
        {
            float range;
            int type = queryInterace.GetWeaponType();

            Vector2 dir = characterManager.PlayerCharacter.transform.position - transform.position;
            if (WeaponConfig.CheckCloseWeapon(type))
            {
                if (type == BladeType.Barehanded)
                    range = 1.6f;
                else if (type == BladeType.Sword)
                    range = 2.4f;
                else
                    range = 2.4f;
            }
            else if (WeaponConfig.CheckMagicWeapon(type))
            {
                if (type == WandType.Star || type == WandType.Spark)
                    range = 6f;
                else if (type == WandType.Wind)
                    range = 6f;
                else
                    range = 5f;
            }
            else
            {
                range = 6f;
            }

            check = range > dir.magnitude;
        }

        return check;
    }

    /// <summary>
    /// A missing manager, player or ICharacter, a dead player, or a player beyond the distance all
    /// give false.
    /// </summary>
    private bool TargetDetected(float distance)
    {
        if (characterManager != null && characterManager.PlayerCharacter != null)
        {
            ICharacter character = characterManager.PlayerCharacter.GetComponent<ICharacter>();
            if (character != null && character.GetAlive())
            {
                Vector2 dir = characterManager.PlayerCharacter.transform.position - transform.position;
                if (dir.magnitude <= distance)
                {
                    // The raycast stops at the player, so only a wall in between blocks detection.
                    return !Physics2D.Raycast(transform.position, dir.normalized, dir.magnitude, blockMask);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Dequeues the next waypoint and circle casts toward it with a radius slightly under half the
    /// body size; on a hit the goal becomes the hit point passed through the map service's two
    /// clamps, and the rest of the queue is dropped so a fresh route is planned once it is reached.
    /// An empty queue returns the current position.
    /// </summary>
    private Vector2 GetNextWanderPoint()
    {
        Vector2 pos = transform.position;
        float size = operateBody.GetSize() / 2f;

        if (wanderQueue.Count > 0)
        {
            Vector2 point = wanderQueue.Dequeue();

            Vector2 dir = point - pos;

            var hit = Physics2D.CircleCast(pos, size - POSITION_CHECK_THRESHOLD, dir.normalized, dir.magnitude, blockMask);

            if (hit)
            {
                point = mapService.ClampPointWithinMap(hit.point, size);
                point = mapService.ClampPointWithGrid(point, 0.5f);

                wanderQueue.Clear();
            }

            return point;
        }

        return pos;
    }

    /// <summary>
    /// Picks a goal wanderDistance away in a random direction, e.g. straight up from (1,1) gives
    /// (1,5) before the map service clamps it. If a full-width circle cast reaches it unblocked,
    /// that goal alone is queued; otherwise a Seeker search starts and waitNavigation holds the
    /// wander update until WanderNaviCallback runs.
    /// </summary>
    private void RequestWanderNavigation()
    {
        Vector2 pos = transform.position;
        Vector2 target = NumberUtils.RandomVector2().normalized;

        wanderPathFinish = mapService.ClampPointWithinMap(pos + target * wanderDistance, 0.5f);
        wanderPathFinish = mapService.ClampPointWithGrid(wanderPathFinish, 0.5f);

        if (CheckPath(wanderPathFinish))
        {
            wanderQueue.Clear();
            wanderQueue.Enqueue(wanderPathFinish);
        }
        else
        {
            pathSeeker.StartPath(pos, wanderPathFinish, WanderNaviCallback);
            waitNavigation = true;

        }
    }

    /// <summary>
    /// Path point 0 is the search's start, so queuing begins at 1, and the goal itself is appended
    /// last. On failure the goal is pulled back to where a slightly narrower circle cast first
    /// meets a wall, so the robot walks only as far as the cast is clear.
    /// </summary>
    private void WanderNaviCallback(Path path)
    {
        wanderQueue.Clear();

        if (path != null && path.vectorPath.Count > 1)
        {
            for (var i = 1; i < path.vectorPath.Count; i++)
            {
                wanderQueue.Enqueue(path.vectorPath[i]);
            }
        }
        else
        {
            LogUtils.LogWarning($"Wander Naviagtion Failed...");

            Vector2 pos = transform.position;
            float size = operateBody.GetSize() / 2f;

            Vector2 dir = wanderPathFinish - pos;

            var hit = Physics2D.CircleCast(pos, size - POSITION_CHECK_THRESHOLD, dir.normalized, dir.magnitude, blockMask);

            if (hit)
            {
                wanderPathFinish = mapService.ClampPointWithinMap(hit.point, size);
                wanderPathFinish = mapService.ClampPointWithGrid(wanderPathFinish, 0.5f);
            }
        }

        wanderQueue.Enqueue(wanderPathFinish);
        waitNavigation = false;
    }

    /// <summary>
    /// Measures the player against chasePathFinish, the position the current route was planned to,
    /// not against the robot.
    /// </summary>
    private bool ChaseTargetConfirm(float distance)
    {
        if (characterManager.PlayerCharacter.GetComponent<ICharacter>().GetAlive())
            return ((Vector2)characterManager.PlayerCharacter.transform.position - chasePathFinish).magnitude <= distance;

        return false;
    }

    private bool ChaseDetected(float distance)
    {
        if (characterManager.PlayerCharacter.GetComponent<ICharacter>().GetAlive())
            return ((Vector2)(characterManager.PlayerCharacter.transform.position - transform.position)).magnitude <= distance;

        return false;
    }

    /// <summary>
    /// Works like GetNextWanderPoint on the chase queue: a blocked step is cut at the wall and the
    /// rest of the queue dropped.
    /// </summary>
    private Vector2 GetNextChasePoint()
    {
        Vector2 pos = transform.position;
        float size = operateBody.GetSize() / 2f;

        if (chaseQueue.Count > 0)
        {
            Vector2 point = chaseQueue.Dequeue();

            Vector2 dir = point - pos;

            var hit = Physics2D.CircleCast(pos, size - POSITION_CHECK_THRESHOLD, dir.normalized, dir.magnitude, blockMask);

            if (hit)
            {
                point = mapService.ClampPointWithinMap(hit.point, size);
                point = mapService.ClampPointWithGrid(point, 0.5f);
                chaseQueue.Clear();
            }

            return point;
        }

        return pos;
    }

    /// <summary>
    /// The goal is the player's position at the time of the request; a clear straight cast queues
    /// it directly, otherwise a Seeker search starts and waitNavigation holds the chase update.
    /// </summary>
    private void RequestChaseNavigation()
    {
        Vector2 pos = transform.position;
        chasePathFinish = characterManager.PlayerCharacter.transform.position;
        if (CheckPath(chasePathFinish))
        {
            chaseQueue.Clear();
            chaseQueue.Enqueue(chasePathFinish);
        }
        else
        {
            pathSeeker.StartPath(pos, chasePathFinish, ChaseNaviCallback);
            waitNavigation = true;
        }
    }

    /// <summary>
    /// On failure the robot falls back to Wander; in both cases the position the search aimed for
    /// is appended as the last point and waitNavigation is released.
    /// </summary>
    private void ChaseNaviCallback(Path path)
    {
        chaseQueue.Clear();

        if (path != null && path.vectorPath.Count > 1)
        {
            for (var i = 1; i < path.vectorPath.Count; i++)
            {
                chaseQueue.Enqueue(path.vectorPath[i]);
            }
        }
        else
        {
            LogUtils.LogWarning($"Chase Naviagtion Failed...");

            ChangeState(RobotState.Wander);
        }

        chaseQueue.Enqueue(chasePathFinish);
        waitNavigation = false;
    }

    /// <summary>
    /// The look-ahead is the ground covered in one burst, speed times 0.8 times the timer's total
    /// time, e.g. speed 5 with a timer of 1 gives 4. If that way is blocked, directions turned 45,
    /// 90 and so on up to 315 degrees about z are tried in order and the first clear one is used;
    /// if all seven are blocked, the original direction is kept.
    /// </summary>
    private Vector2 FindRetreatDirection(Vector2 dir)
    {
        Vector2 pos = transform.position;
        float size = operateBody.GetSize() / 2f;

        float distance = queryInterace.GetMoveSpeed() * 0.8f * retreatTimer.GetTotalTime();

        var hit = Physics2D.CircleCast(pos, size, dir, distance, blockMask);
        if (hit)
        {
            for (int j = 1; j < 8; j++)
            {
                Vector2 newTryDir = Quaternion.AngleAxis(45f * j, Vector3.forward) * dir;

                var qhit = Physics2D.CircleCast(pos, size, newTryDir, distance, blockMask);
                if (!qhit)
                {
                    return newTryDir;
                }
            }
        }

        return dir;
    }

    /// <summary>
    /// Casts a circle of the full half body size, wider than the waypoint casts, along the straight
    /// line to target; true means nothing on blockMask is in the way.
    /// </summary>
    private bool CheckPath(Vector2 target)
    {
        Vector2 pos = transform.position;
        Vector2 dir = target - pos;

        float size = operateBody.GetSize() / 2f;

        var hit = Physics2D.CircleCast(pos, size, dir.normalized, dir.magnitude, blockMask);
        return !hit;
    }
    #endregion

    public override void SetupRobotFeature(Dictionary<string, FeatureData> robotFeature)
    {

    }
}
