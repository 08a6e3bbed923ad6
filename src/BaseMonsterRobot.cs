/*
 * Drives an enemy robot through Idle, Wander, Patrol, Chase and Retreat states on a 2D tile map,
 * and picks its starting behaviour from feature data after setup. Most state updates first look
 * for the player by distance, plus line of sight for detection. They then either attack within
 * weapon range or walk along a queue of waypoints. A waypoint queue is filled in one of two ways:
 * a clear CircleCast queues just the destination, or a Seeker path fills it in its callback.
 * Movement decisions pause while waitNavigation is set. WarnActivate forces a chase for a short
 * window through forceActive and its timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

using SeldaDex;
using SeldaDex.Utils;

public abstract class BaseMonsterRobot : BaseRobotController, IWarnActivate
{		
	/// <summary>
	/// Resolved in StartRobot. Its PlayerCharacter is the target for every detection, range and
	/// attack call in this class.
	/// </summary>
	protected StageCharacterManager characterManager;
	protected Seeker pathSeeker;
	/// <summary>
	/// Set when a Seeker path is requested and cleared by the matching callback. While it is true,
	/// the Wander, Chase and Patrol updates skip all decisions, so a queue is never read while its
	/// path is still pending.
	/// </summary>
	protected bool waitNavigation;
	
	/// <summary>
	/// Restarted by WarnActivate and ticked in RobotUpdate. forceActive stays on until it reports
	/// Done, which is 3 seconds after the latest warning.
	/// </summary>
	protected CommonTimer forceActiveTimer;
	protected bool forceActive;
	
	/// <summary>
	/// Defaults to the idle strategy when the feature data carries no MonsterStrategy entry.
	/// </summary>
	protected int    monsterStrategy;
	/// <summary>
	/// True only when the patrol strategy is chosen and both PatrolStart and PatrolFinish were
	/// supplied.
	/// </summary>
	protected bool	 canPatrol;
	
	protected override void PreloadRobot()
	{
		// Called from OnMachineAwake after the base class has built the waypoint queues. The
		// Seeker component must sit on the same GameObject, or path requests have nothing to call.
		this.pathSeeker = this.GetComponent<Seeker>();
		
		this.wanderDistance   = 4.0f;
		
		this.chaseTimer       = new CommonTimer(NumberUtils.RandomFloat(2.0f, 1.0f), true);
		this.retreatTimer     = new CommonTimer(1.0f, true);
		this.forceActiveTimer = new CommonTimer(3.0f, false);
	}
	
	protected override void StartRobot()
	{
		// Runs from OnMachineStart after all five states are registered, so Idle can be named as
		// the entry state here.
		this.characterManager = ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
		
		// Setup Entry State
		this.SetupEntryState(RobotState.Idle);
		this.StartMachine();
	}
	
	protected override void RobotUpdate()
	{
		// While forced, any state except Chase or Retreat is pushed into Chase on every update
		// until the timer ends. A retreating robot is left to keep retreating.
		if(this.forceActive)
		{
			if(!this.CurrentState.Equals(RobotState.Chase) && !this.CurrentState.Equals(RobotState.Retreat))
			{
				this.ChangeState(RobotState.Chase);
			}
			
			this.forceActiveTimer.UpdateTimer(Time.deltaTime);
			
			if(this.forceActiveTimer.Done)
			{
				this.forceActive = false;
			}
		}
		
		// Once a player exists but is dead, the robot drops to Idle and clears isRobotExecute.
		// OnMachineUpdate then stops calling RobotUpdate, and nothing in this class sets the flag
		// back.
		ICharacter targetCharacter = this.characterManager.PlayerCharacter?.GetComponent<ICharacter>();
		if(targetCharacter != null && !targetCharacter.GetAlive())
		{
			this.ChangeState(RobotState.Idle);
			this.isRobotExecute = false;
		}
	}
	
	protected override void EnterIdle()
	{
		this.operateInterface.StopMove();
	}
	
	protected override void UpdateIdle()
	{
		// Inactive robots never chase or attack from Idle. The attack check is not skipped after
		// Chase is requested, so both can happen in the same update.
		if(this.operateInterface.CanOperate() && this.isActive)
		{
			if(this.TargetDetected(4.0f))
			{
				this.ChangeState(RobotState.Chase);
			}
			
			if(this.TargetInRange() && this.operateInterface.CanAttack())
			{
				this.operateInterface.Attack(this.characterManager.PlayerCharacter.transform.position);
			}
		}
	}
	
	protected override void ExitIdle()
	{
		this.operateInterface.StopMove();
	}
	
	protected override void EnterWander()
	{
		// Clearing isWander makes the first WanderCycle pick a queued point or request a new one
		// instead of resuming an old target.
		this.operateInterface.StopMove();
		this.isWander = false;
	}
	
	protected override void UpdateWander()
	{
		if(this.isDebug)
		{
			LogUtils.LogNotice($"Next Point: {this.wanderPoint}, isWander: {this.isWander}, isMove: {this.operateInterface.IsMove()}");
		}
	
		// Detection (4 units, clear sight) is gated by isActive, but the in-range attack below is
		// not, so inactive robots still hit a player who walks up to them.
		if(!this.waitNavigation && this.operateInterface.CanOperate())
		{
			// InRange
			if(this.isActive && this.TargetDetected(4.0f))
			{
				this.ChangeState(RobotState.Chase);
				return;
			}
			
			// In range but with attack unavailable, the robot stands still rather than continuing
			// to wander.
			if(this.TargetInRange())
			{
				this.operateInterface.StopMove();
				
				if(this.operateInterface.CanAttack())
				{
					this.operateInterface.Attack(this.characterManager.PlayerCharacter.transform.position);
					return;
				}
			}
			else
			{
				this.WanderCycle();
			}
		}
	}
	
	/// <summary>
	/// Has two phases. With isWander set, the robot walks toward wanderPoint until it is within 0.1
	/// on each axis, or until a CircleCast shows the way blocked, which also drops the rest of the
	/// queue. With isWander clear, it takes the next queued point, or asks for navigation when the
	/// queue is empty.
	/// </summary>
	protected virtual void WanderCycle()
	{
		if(this.isWander)
		{
			if(this.CheckCloseToPoint(this.wanderPoint))
			{
				this.operateInterface.StopMove();
				this.isWander = false;
				return;
			}
			
			if(this.CheckPath(this.wanderPoint))
			{
				this.MoveToTargetDir(this.wanderPoint);
			}
			else
			{
				this.operateInterface.StopMove();
				this.wanderQueue.Clear();
				this.isWander = false;
			}
		}
		else
		{
			if(this.wanderQueue.Count > 0)
			{
				this.wanderPoint = this.GetNextWanderPoint();
				this.isWander = true;
			}
			else
			{
				this.RequestWanderNavigation();
			}
		}
	}
	
	protected override void ExitWander()
	{
		this.operateInterface.StopMove();
	}
	
	/// <summary>
	/// Resetting isChase forces the first ChaseCycle to take a fresh point rather than an old
	/// chasePoint.
	/// </summary>
	protected override void EnterChase()
	{
		this.operateInterface.StopMove();
		this.isChase = false;
	}
	
	protected override void UpdateChase()
	{
		if(this.isDebug)
		{
			LogUtils.LogNotice($"Next Point: {this.chasePoint}, isChase: {this.isChase}, canOperate: {this.operateInterface.CanOperate()}");
		}
	
		// Chase starts at 4 units but only ends beyond 8. For example, a player 6 units away keeps
		// an ongoing chase alive but would not start one. A forced robot never leaves here by
		// distance.
		if(!this.forceActive && !this.ChaseDetected(8.0f))
		{
			if(this.PreviousState != null)
			{
				this.ChangeState(this.PreviousState);
			}
			else
			{
				this.ChangeState(RobotState.Wander);
			}
			return;
		}
	
		if(!this.waitNavigation && this.operateInterface.CanOperate())
		{
			// InRange
			if(this.TargetInRange())
			{
				this.operateInterface.StopMove();
				
				// After attacking, the path is discarded so the next chase step plans from
				// wherever the player has moved.
				if(this.operateInterface.CanAttack())
				{
					this.operateInterface.Attack(this.characterManager.PlayerCharacter.transform.position);
					
					this.chaseQueue.Clear();
					this.isChase = false;
					return;
				}
			}
			else
			{
				// Attack seems might cancel by animation
				if(!this.operateInterface.IsAttack())
				{
					this.ChaseCycle();
				}
			}
		}
	}
	
	/// <summary>
	/// On reaching chasePoint, the robot compares the player with the finish of the current path.
	/// For example, finish (10,5) and player at (13,5) gives 3 ≤ 4, so it stops and keeps using the
	/// queue. A player 5 units off triggers a new path request. A blocked straight line to the next
	/// point discards the whole queue.
	/// </summary>
	protected virtual void ChaseCycle()
	{
		if(this.isChase)
		{
			if(this.CheckCloseToPoint(this.chasePoint))
			{
				if(this.ChaseTargetConfirm(4.0f))
				{
					this.operateInterface.StopMove();
					this.isChase = false;
				}
				else
				{
					this.RequestChaseNavigation();
				}
				return;
			}
			
			if(this.CheckPath(this.chasePoint))
			{
				this.MoveToTargetDir(this.chasePoint);
			}
			else
			{
				this.operateInterface.StopMove();
					
				this.chaseQueue.Clear();
				this.isChase = false;
			}
		}
		else
		{
			if(this.chaseQueue.Count > 0)
			{
				this.chasePoint = this.GetNextChasePoint();
				this.isChase = true;
			}
			else
			{
				this.RequestChaseNavigation();
			}
		}
	}
	
	/// <summary>
	/// Clearing the queue here means a later chase always starts from a new path to the player's
	/// current position.
	/// </summary>
	protected override void ExitChase()
	{
		this.operateInterface.StopMove();
		this.chaseQueue.Clear();
		this.isChase = false;
	}
	
	/// <summary>
	/// CompilePatrolDirection picks which end the first leg heads for. Clearing isPatrol then makes
	/// PatrolCycle request that leg's path.
	/// </summary>
	protected override void EnterPatrol()
	{
		this.operateInterface.StopMove();
		this.CompilePatrolDirection();
		this.isPatrol = false;
	}
	
	protected override void UpdatePatrol()
	{
		if(this.isDebug)
		{
			LogUtils.LogNotice($"Start Point: {this.patrolStart}, Finish Point: {this.patrolFinish}\n Current Point: {this.patrolPoint} isPatrol: {this.isPatrol}, canOperate: {this.operateInterface.CanOperate()}");
		}
		
		// Active robots switch to Chase on sight within 4 units. Inactive ones switch only when
		// the player is already inside weapon range.
		if(!this.waitNavigation && this.operateInterface.CanOperate())
		{
			if(this.isActive)
			{
				if(this.TargetDetected(4.0f))
				{
					this.ChangeState(RobotState.Chase);
					return;
				}
			}
			else
			{
				if(this.TargetInRange())
				{
					this.ChangeState(RobotState.Chase);
					return;
				}
			}
		
			this.PatrolCycle();
		}
	}
	
	/// <summary>
	/// Unlike wander and chase, patrol points are followed without a CircleCast check. When the
	/// queue runs dry, the leg is recompiled. A robot standing on patrolFinish gets tempPatrolStart
	/// = patrolFinish and tempPatrolFinish = patrolStart, so it walks back and patrols end to end.
	/// </summary>
	protected virtual void PatrolCycle()
	{
		if(this.isPatrol)
		{
			if(this.CheckCloseToPoint(this.patrolPoint))
			{
				this.operateInterface.StopMove();
				this.isPatrol = false;
			}
			else
			{
				this.MoveToTargetDir(this.patrolPoint);
			}
		}
		else
		{
			if(this.patrolQueue.Count > 0)
			{
				this.patrolPoint = this.GetNextPatrolPoint();
				this.isPatrol = true;
			}
			else
			{
				this.CompilePatrolDirection();
				this.RequestPatrolNavigation();
			}
		}
	}
	
	protected override void ExitPatrol()
	{
		
	}
	
	/// <summary>
	/// UpdateRetreat picks a new direction whenever retreatTimer is Done, so finishing it here lets
	/// the first update choose a direction at once.
	/// </summary>
	protected override void EnterRetreat()
	{
		this.operateInterface.StopMove();
		this.retreatTimer.FinishTimer();
		this.isRetreat = false;
	}
	
	/// <summary>
	/// Once per retreat timer period (1 second from PreloadRobot), the robot turns away from the
	/// player and steers round obstacles with FindRetreatDirection. It moves at 0.8 of its move
	/// speed, not the 1.2 from GetSpeedMultiplier. Between turns, active robots attack when in
	/// range. The timer is ticked after any reset, so the reset period starts counting in the same
	/// update.
	/// </summary>
	protected override void UpdateRetreat()
	{
		if(this.operateInterface.CanOperate())
		{
			if(this.retreatTimer.Done)
			{
				Vector2 currentPoint = this.transform.position;
				Vector2 targetPoint  = this.characterManager.PlayerCharacter.transform.position;
				
				this.retreatDirection = (currentPoint - targetPoint).normalized;
				this.retreatDirection = this.FindRetreatDirection(this.retreatDirection);
				
				this.operateInterface.Move(this.retreatDirection, this.queryInterace.GetMoveSpeed() * 0.8f);
				
				this.retreatTimer.ResetTimer();
			}
			else
			{
				if(this.isActive)
				{
					if(this.TargetInRange())
					{
						if(this.operateInterface.CanAttack())
						{
							this.operateInterface.Attack(this.characterManager.PlayerCharacter.transform.position);
						}
					}
				}
			}
			
			this.retreatTimer.UpdateTimer(Time.deltaTime);
		}
	}
	
	protected override void ExitRetreat()
	{
		this.operateInterface.StopMove();
		this.retreatTimer.FinishTimer();
		this.isRetreat = false;
	}
	
	/// <summary>
	/// Reads optional keys from the feature dictionary. Int32.Parse throws on non-numeric content.
	/// A missing MonsterActive entry leaves isActive unchanged. Patrol endpoints are only read
	/// under the patrol strategy. The state change is handed to ExecuteNext instead of being made
	/// directly.
	/// </summary>
	public override void SetupRobotFeature(Dictionary<string, FeatureData> robotFeature)
	{
		this.monsterStrategy = GlobalConfigs.ENUM_ROBOT_STRATEGY_IDLE;
		
		if(robotFeature.ContainsKey("MonsterStrategy"))
		{
			this.monsterStrategy = Int32.Parse(robotFeature["MonsterStrategy"].dataContent);
		}
		
		if(robotFeature.ContainsKey("MonsterActive"))
		{
			int activeNum = Int32.Parse(robotFeature["MonsterActive"].dataContent);
			
			this.isActive = activeNum > 0;
		}
		
		if(this.monsterStrategy == GlobalConfigs.ENUM_ROBOT_STRATEGY_PATROL && 
			robotFeature.ContainsKey("PatrolStart") && 
			robotFeature.ContainsKey("PatrolFinish"))
		{
			this.patrolStart  = FeatureData.Tuple2ToVector2(robotFeature["PatrolStart"].dataContent);
			this.patrolFinish = FeatureData.Tuple2ToVector2(robotFeature["PatrolFinish"].dataContent);
			
			this.canPatrol = true;
		}
		
		this.ExecuteNext(this.UpdateRobotStrategy);
	}
	
	/// <summary>
	/// The patrol strategy without both endpoints falls back to Wander. Any strategy value other
	/// than patrol or wander means Idle.
	/// </summary>
	protected void UpdateRobotStrategy()
	{
		if(this.monsterStrategy == GlobalConfigs.ENUM_ROBOT_STRATEGY_PATROL)
		{
			if(this.canPatrol)
			{
				this.ChangeState(RobotState.Patrol);
			}
			else
			{
				this.ChangeState(RobotState.Wander);
			}
		}
		else if(this.monsterStrategy == GlobalConfigs.ENUM_ROBOT_STRATEGY_WANDER)
		{
			this.ChangeState(RobotState.Wander);
		}
		else
		{
			this.ChangeState(RobotState.Idle);
		}
	}
	
	/// <summary>
	/// Idle and Wander use the 0.5 default. For example, with a move speed of 4, a patrolling robot
	/// moves at 3.2 and a chasing one at 4.
	/// </summary>
	protected virtual float GetSpeedMultiplier()
	{
		float speedMul = 0.5f;
		
		switch(this.CurrentState)
		{
			case BaseRobotController.RobotState.Patrol:
				speedMul = 0.8f;
				break;
			case BaseRobotController.RobotState.Chase:
				speedMul = 1.0f;
				break;
			case BaseRobotController.RobotState.Retreat:
				speedMul = 1.2f;
				break;
		}
		
		return speedMul;
	}
	
	/// <summary>
	/// When the robot already stands on the target, the offset is near zero and Unity's normalized
	/// yields Vector2.zero, so Move receives no direction.
	/// </summary>
	protected void MoveToTargetDir(Vector2 target)
	{
		Vector2 currentPoint = this.transform.position;
		Vector2 dir = (target - currentPoint).normalized;
		
		this.operateInterface.Move(dir, this.queryInterace.GetMoveSpeed() * this.GetSpeedMultiplier());
	}
	
	protected void MoveToDirection(Vector2 dir)
	{
		this.operateInterface.Move(dir, this.queryInterace.GetMoveSpeed() * this.GetSpeedMultiplier());
	}
	
	/// <summary>
	/// Picks an attack range from the weapon code and checks straight distance only, with no line
	/// of sight. Close weapons: code 0 gives 1.6, others 2.4. Magic weapons: codes 8, 9 and 10 give
	/// 6.0, others 5.0. Codes 12, 13 and 15 give 1.0, 3.6 and 3.2, and anything else 6.0. For
	/// example, code 13 with the player 3 units away is in range. At exactly 3.6 it is not, because
	/// the test is strict.
	/// </summary>
	protected virtual bool TargetInRange()
	{
		bool     inRange       = false;
		
		if(this.characterManager.PlayerCharacter != null && this.characterManager.PlayerCharacter.GetComponent<ICharacter>().GetAlive())
		{
			float attRange;
		
			int wType = this.queryInterace.GetWeaponType();
			Vector2 dir = this.characterManager.PlayerCharacter.transform.position - this.transform.position;
			
			if(WeaponConfig.CheckCloseWeapon(wType))
			{
				if(wType == 0)
				{
					attRange = 1.6f;
				}
				else if(wType == 1)
				{
					attRange = 2.4f;
				}
				else
				{
					attRange = 2.4f;
				}
			}
			else if(WeaponConfig.CheckMagicWeapon(wType))
			{
				if(wType == 8 || wType == 9)
				{
					attRange = 6.0f;
				}
				else if(wType == 10)
				{
					attRange = 6.0f;
				}
				else
				{
					attRange = 5.0f;
				}
			}
			else if(wType == 12)
			{
				attRange = 1.0f;
			}
			else if(wType == 13)
			{
				attRange = 3.6f;
			}
			else if(wType == 15)
			{
				attRange = 3.2f;
			}
			else
			{
				attRange = 6.0f;
			}
			
			inRange = attRange > dir.magnitude;
		}

		return inRange;
	}

	/// <summary>
	/// Needs a live player within the given distance (inclusive) and no blockMask collider on the
	/// straight line between them. A missing manager, player or ICharacter yields false.
	/// </summary>
	protected virtual bool TargetDetected(float distance)
	{
		if(this.characterManager != null)
		{
			if(this.characterManager.PlayerCharacter != null)
			{
				ICharacter targetCharacter = this.characterManager.PlayerCharacter.GetComponent<ICharacter>();
				if(targetCharacter != null && targetCharacter.GetAlive())
				{
					Vector2 dir = this.characterManager.PlayerCharacter.transform.position - this.transform.position;
					
					if(dir.magnitude <= distance)
					{
						// The cast stops at the player, so only a wall in between blocks sight.
						RaycastHit2D hit = Physics2D.Raycast(this.transform.position, dir.normalized, dir.magnitude, this.blockMask);
						
						// return true if no collides
						return !hit;					
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Dequeues one point and floors it to tile coordinates, so (3.7,2.2) checks tile (3,2). If the
	/// map reports an object there, the robot's own position is returned and the queue is emptied.
	/// WanderCycle then counts as arrived at once and requests a new route on a later update.
	/// </summary>
	protected virtual Vector2 GetNextWanderPoint()
	{
		Vector2 curPoint = this.transform.position;
		Vector2 nextWanderPoint;
		
		if(this.wanderQueue.Count > 0)
		{
			nextWanderPoint = this.wanderQueue.Dequeue();
			
			int tileX = Mathf.FloorToInt(nextWanderPoint.x);
			int tileY = Mathf.FloorToInt(nextWanderPoint.y);
			
			if(this.mapService.CheckMapObject(tileX, tileY))
			{
				nextWanderPoint = curPoint;
				this.wanderQueue.Clear();
			}
			
			if(this.isDebug)
			{
				LogUtils.LogNotice($"Wander Next: {nextWanderPoint} Finish: {this.wanderPathFinish}");
			}
			return nextWanderPoint;
		}
		return curPoint;
	}
	
	/// <summary>
	/// Aims wanderDistance (4 units) in a random direction, then clamps the point inside the map
	/// and snaps it to the grid with a 0.5 margin. A clear straight line queues just that point
	/// without asking the Seeker. Otherwise an async path is requested.
	/// </summary>
	protected virtual void RequestWanderNavigation()
	{
		Vector2 currentPoint = this.transform.position;
		Vector2 randomPoint  = NumberUtils.RandomVector2();
		
		randomPoint = randomPoint.normalized;
		
		this.wanderPathFinish = this.mapService.ClampPointWithinMap(currentPoint + randomPoint * this.wanderDistance, 0.5f);
		this.wanderPathFinish = this.mapService.ClampPointWithGrid(this.wanderPathFinish, 0.5f);
		
		if(this.CheckPath(this.wanderPathFinish))
		{
			this.wanderQueue.Clear();
			this.wanderQueue.Enqueue(this.wanderPathFinish);
			return;
		}
		
		pathSeeker.StartPath(currentPoint, this.wanderPathFinish, this.WanderNaviCallback);
		this.waitNavigation = true;
	}
	
	/// <summary>
	/// vectorPath[0] is skipped, and the clamped finish is appended after the path nodes. A null or
	/// single-node path leaves the queue empty, so the next WanderCycle requests again.
	/// </summary>
	protected virtual void WanderNaviCallback(Pathfinding.Path path)
	{
		this.wanderQueue.Clear();
		
		if(path != null && path.vectorPath.Count > 1)
		{
			for(int i = 1; i < path.vectorPath.Count; i++)
			{
				this.wanderQueue.Enqueue(path.vectorPath[i]);
			}
			this.wanderQueue.Enqueue(this.wanderPathFinish);
		}
		
		this.waitNavigation = false;
	}
	
	/// <summary>
	/// Measures the player against the finish of the last chase path, not against the robot. It
	/// answers whether the planned route still leads close enough to the player.
	/// </summary>
	protected virtual bool ChaseTargetConfirm(float distance)
	{
		ICharacter targetCharacter = this.characterManager.PlayerCharacter.GetComponent<ICharacter>();
		
		// In Range
		if(targetCharacter.GetAlive())
		{
			Vector2 targetPoint = this.characterManager.PlayerCharacter.transform.position;
			Vector2 finishPoint = this.chasePathFinish;
			
			return (targetPoint - finishPoint).magnitude <= distance;
		}
		return false;
	}
	
	/// <summary>
	/// Plain distance with no line-of-sight check. Once chasing, walls do not end the pursuit, only
	/// range or death.
	/// </summary>
	protected virtual bool ChaseDetected(float distance)
	{
		ICharacter targetCharacter = this.characterManager.PlayerCharacter.GetComponent<ICharacter>();
		
		// In Range
		if(targetCharacter.GetAlive())
		{
			Vector2 currentPoint = this.transform.position;
			Vector2 targetPoint  = this.characterManager.PlayerCharacter.transform.position;
			
			return (targetPoint - currentPoint).magnitude <= distance;
		}
		return false;
	}
	
	/// <summary>
	/// Applies the same tile-object rule as GetNextWanderPoint. A blocked tile returns the current
	/// position and drops the rest of the route.
	/// </summary>
	protected virtual Vector2 GetNextChasePoint()
	{
		Vector2 currentPoint   = this.transform.position;
		Vector2 nextChasePoint = currentPoint;
		
		if(this.chaseQueue.Count > 0)
		{
			nextChasePoint = this.chaseQueue.Dequeue();
			
			int tileX = Mathf.FloorToInt(nextChasePoint.x);
			int tileY = Mathf.FloorToInt(nextChasePoint.y);
			
			if(this.mapService.CheckMapObject(tileX, tileY))
			{
				nextChasePoint = currentPoint;
				this.chaseQueue.Clear();
			}
		}
		
		return nextChasePoint;
	}
	
	/// <summary>
	/// The destination is the player's position at request time. A clear straight line skips the
	/// Seeker and queues that single point.
	/// </summary>
	protected virtual void RequestChaseNavigation()
	{
		Vector2 fromPoint = this.transform.position;
		
		this.chasePathFinish = this.characterManager.PlayerCharacter.transform.position;
		
		if(this.CheckPath(this.chasePathFinish))
		{
			this.chaseQueue.Clear();
			this.chaseQueue.Enqueue(this.chasePathFinish);
			return;
		}
		
		this.pathSeeker.StartPath(fromPoint, this.chasePathFinish, this.ChaseNaviCallback);
		this.waitNavigation = true;
	}
	
	/// <summary>
	/// The finish point is appended even when the path fails. A failed path also sends the robot to
	/// Wander.
	/// </summary>
	protected virtual void ChaseNaviCallback(Pathfinding.Path path)
	{
		this.chaseQueue.Clear();
		
		if(path != null && path.vectorPath.Count > 1)
		{
			for(int i = 1; i < path.vectorPath.Count; i++)
			{
				this.chaseQueue.Enqueue(path.vectorPath[i]);
			}
		}
		else
		{
			LogUtils.LogWarning("Chase Naviagtion Failed...");
			this.ChangeState(RobotState.Wander);
		}
		
		this.chaseQueue.Enqueue(this.chasePathFinish);
		this.waitNavigation = false;
	}
	
	/// <summary>
	/// Both ends are first kept inside the map and snapped to the grid. Standing on either end
	/// makes it the leg's start, so the robot heads for the other end. Standing on neither sends it
	/// from its current position to patrolStart.
	/// </summary>
	protected void CompilePatrolDirection()
	{
		this.patrolStart  = this.mapService.ClampPointWithinMap(this.patrolStart, 0.5f);
		this.patrolStart  = this.mapService.ClampPointWithGrid(this.patrolStart, 0.5f);
		this.patrolFinish = this.mapService.ClampPointWithinMap(this.patrolFinish, 0.5f);
		this.patrolFinish = this.mapService.ClampPointWithGrid(this.patrolFinish, 0.5f);
		
		if(this.CheckCloseToPoint(this.patrolStart))
		{
			this.tempPatrolStart  = this.patrolStart;
			this.tempPatrolFinish = this.patrolFinish;
		}
		else if(this.CheckCloseToPoint(this.patrolFinish))
		{
			this.tempPatrolStart  = this.patrolFinish;
			this.tempPatrolFinish = this.patrolStart;
		}
		else
		{
			Vector2 currentPoint = this.queryInterace.GetPosition();
			
			this.tempPatrolStart  = currentPoint;
			this.tempPatrolFinish = this.patrolStart;
		}
	}
	
	/// <summary>
	/// Patrol points get no tile-object check, unlike wander and chase points.
	/// </summary>
	protected virtual Vector2 GetNextPatrolPoint()
	{
		Vector2 currentPoint = this.transform.position;
		Vector2 nextPatrolPoitn;
		
		if(this.patrolQueue.Count > 0)
		{
			nextPatrolPoitn = this.patrolQueue.Dequeue();
			return nextPatrolPoitn;
		}
		
		return currentPoint;
	}
	
	/// <summary>
	/// Always asks the Seeker, even for a clear line. The ends are re-snapped because the current
	/// position chosen by CompilePatrolDirection is not snapped.
	/// </summary>
	protected virtual void RequestPatrolNavigation()
	{
		this.tempPatrolStart  = this.mapService.ClampPointWithinMap(this.tempPatrolStart, 0.5f);
		this.tempPatrolStart  = this.mapService.ClampPointWithGrid(this.tempPatrolStart, 0.5f);
		this.tempPatrolFinish = this.mapService.ClampPointWithinMap(this.tempPatrolFinish, 0.5f);
		this.tempPatrolFinish = this.mapService.ClampPointWithGrid(this.tempPatrolFinish, 0.5f);
		
		pathSeeker.StartPath(this.tempPatrolStart, this.tempPatrolFinish, this.PatrolNaviCallback);
		this.waitNavigation = true;
	}
	
	/// <summary>
	/// No finish point is appended. A failed path leaves the queue empty, so PatrolCycle recompiles
	/// the leg and requests again.
	/// </summary>
	protected virtual void PatrolNaviCallback(Pathfinding.Path path)
	{
		this.patrolQueue.Clear();
		
		if(path != null && path.vectorPath.Count > 1)
		{
			for(int i = 1; i < path.vectorPath.Count; i++)
			{
				this.patrolQueue.Enqueue(path.vectorPath[i]);
			}
		}
		
		this.waitNavigation = false;
	}
	
	/// <summary>
	/// Casts the body's circle as far as one retreat interval travels. With speed 5 and a 1-second
	/// timer, that is 5 × 0.8 × 1 = 4 units. If blocked, it tries the direction rotated in 45°
	/// steps up to 315° and takes the first clear one. When all eight are blocked, the original
	/// direction is returned.
	/// </summary>
	protected virtual Vector2 FindRetreatDirection(Vector2 dir)
	{
		Vector2 origin = this.transform.position;
		Vector2 direct = dir;
		
		float circleRadius   = this.operateBody.GetSize() / 2.0f; 
		float collideCastLen = this.queryInterace.GetMoveSpeed() * 0.8f * this.retreatTimer.GetTotalTime();
		
		RaycastHit2D circleHit = Physics2D.CircleCast(origin, circleRadius, direct, collideCastLen, this.blockMask);
		if(circleHit)
		{
			for(int i = 1 ; i < 8; i++)
			{
				Vector2 tempDir    = Quaternion.AngleAxis(i * 45.0f, Vector3.forward) * dir;
				RaycastHit2D tempHit = Physics2D.CircleCast(origin, circleRadius, tempDir, collideCastLen, this.blockMask);
				
				if(!tempHit)
				{
					return tempDir;
				}
			}
		}
		
		return direct;
	}
	
	/// <summary>
	/// Checks that a body-sized circle can slide straight to the target without touching anything
	/// in blockMask. Callers use a clear result to skip the Seeker and a blocked result to abandon
	/// a route.
	/// </summary>
	protected bool CheckPath(Vector2 target)
	{
		Vector2 origin = this.transform.position;
		Vector2 direct = target - origin;
		
		float radius = this.operateBody.GetSize() / 2.0f;
		
		// CircleCast
		RaycastHit2D hit = Physics2D.CircleCast(origin, radius, direct.normalized, direct.magnitude, this.blockMask);
		
		// return true if no collides
		return !hit;
	}
	
	/// <summary>
	/// Each warning restarts the window, so repeated warnings keep the robot forced into Chase.
	/// </summary>
	public virtual void WarnActivate(GameObject src)
	{
		this.forceActive = true;
		this.forceActiveTimer.ResetTimer();
	}
}
