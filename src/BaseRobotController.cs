/*
 * Sets up the shared base for robot controllers. It registers five states on the
 * HierarchyStateMachine, with enter, update and exit callbacks that subclasses supply. It also
 * holds the per-state flags, target points, waypoint queues and timers those callbacks use. Setup
 * runs in two steps: awake fetches the operate, query and body components, builds the queues and
 * block mask, then calls PreloadRobot. Start registers the states, takes the map service, then
 * calls StartRobot.
 */
using System.Collections.Generic;
using UnityEngine;

using SeldaDex.Utils;

public abstract class BaseRobotController : HierarchyStateMachine
{
	protected enum RobotState
	{
		Idle,
		Wander,
		Patrol,
		Chase,
		Retreat
	}

	/// <summary>
	/// Applied per axis, so "close" is a 0.2 × 0.2 square. A target at (5,5) with the robot at
	/// (5.08,4.95) counts as reached.
	/// </summary>
	protected const float POSITION_CHECK_THRESHOLD = 0.1f;

	public bool isDebug = false;

	protected IOperate	      operateInterface;
	protected IOperateQuery   queryInterace;
	protected IBody			  operateBody;
	
	/// <summary>
	/// Gates only RobotUpdate. State callbacks are driven by the state machine, not by this flag.
	/// </summary>
	protected bool isRobotExecute = true;
	
	protected bool isActive;
	
	/// <summary>
	/// Made of the StageStructure and StageObject layers. Every sight, path and retreat cast in
	/// subclasses uses it.
	/// </summary>
	protected LayerMask			 blockMask;
	protected HashSet<string>    ignoreBlockTags;
	
	protected StageMapService 		mapService;

	// Wander
	protected bool isWander;
	protected Vector2 wanderPoint;
	protected Vector2 wanderPathFinish;
	protected Queue<Vector2> wanderQueue;
	protected float wanderDistance;
	
	// Chase
	protected bool isChase;
	protected Vector2 chasePoint;
	protected Vector2 chasePathFinish;
	protected Queue<Vector2> chaseQueue;
	protected CommonTimer chaseTimer;
	
	// Patrol
	protected bool isPatrol;
	protected Vector2 patrolStart;
	protected Vector2 patrolPoint;
	protected Vector2 patrolFinish;
	protected Vector2 tempPatrolStart;
	protected Vector2 tempPatrolFinish;
	protected Queue<Vector2> patrolQueue;
	protected CommonTimer patrolTimer;

	// Retreat
	protected bool    isRetreat;
	protected Vector2 retreatDirection;
	protected CommonTimer retreatTimer;
	
	// Method might use for override
	protected abstract void PreloadRobot();
	protected abstract void StartRobot();
	protected abstract void RobotUpdate();
	
	// State Function
	protected abstract void EnterIdle();
	protected abstract void UpdateIdle();
	protected abstract void ExitIdle();
	protected abstract void EnterWander();
	protected abstract void UpdateWander();
	protected abstract void ExitWander();
	protected abstract void EnterChase();
	protected abstract void UpdateChase();
	protected abstract void ExitChase();
	protected abstract void EnterPatrol();
	protected abstract void UpdatePatrol();
	protected abstract void ExitPatrol();
	protected abstract void EnterRetreat();
	protected abstract void UpdateRetreat();
	protected abstract void ExitRetreat();
	
	// Interface Implement
	public abstract void SetupRobotFeature(Dictionary<string, FeatureData> robotFeature);
	
	/// <summary>
	/// Sealed so subclasses hook in through PreloadRobot, which runs after the queues and mask
	/// exist.
	/// </summary>
	protected sealed override void OnMachineAwake()
	{
		// Behaviour management
		this.operateInterface = this.GetComponent<IOperate>() as IOperate;
		this.queryInterace    = this.GetComponent<IOperateQuery>() as IOperateQuery;
		this.operateBody	  = this.GetComponent<IBody>() as IBody;
		
		this.ignoreBlockTags  = new HashSet<string>();
		
		this.wanderQueue 	  = new Queue<Vector2>();
		this.chaseQueue 	  = new Queue<Vector2>();
		this.patrolQueue	  = new Queue<Vector2>();
		
		this.blockMask		  = LayerMask.GetMask("StageStructure", "StageObject");
		
		this.PreloadRobot();
	}
	
	protected override void OnMachineStart()
	{
		this.SetupState(RobotState.Idle)
			.OnEntry  (this.EnterIdle)
			.OnUpdate (this.UpdateIdle)
			.OnExit   (this.ExitIdle);
			
		this.SetupState(RobotState.Wander)
			.OnEntry  (this.EnterWander)
			.OnUpdate (this.UpdateWander)
			.OnExit   (this.ExitWander);
			
		this.SetupState(RobotState.Chase)
			.OnEntry  (this.EnterChase)
			.OnUpdate (this.UpdateChase)
			.OnExit   (this.ExitChase);
			
		this.SetupState(RobotState.Retreat)
			.OnEntry  (this.EnterRetreat)
			.OnUpdate (this.UpdateRetreat)
			.OnExit   (this.ExitRetreat);
			
		this.SetupState(RobotState.Patrol)
			.OnEntry  (this.EnterPatrol)
			.OnUpdate (this.UpdatePatrol)
			.OnExit   (this.ExitPatrol);
		
		// Assigned after the states are registered but before StartRobot. PreloadRobot runs
		// earlier and cannot use it.
		this.mapService   = GameSystem.Instance.mapService;
		
		this.StartRobot();
	}
	
	protected sealed override void OnMachineUpdate()
	{
		if(this.isRobotExecute)
		{
			this.RobotUpdate();
		}
		
		if(this.isDebug)
		{
			LogUtils.LogNotice("Current State: " + this.CurrentState);
		}
	}
	
	/// <summary>
	/// Reads the position from the query interface rather than the transform.
	/// </summary>
	protected virtual bool CheckCloseToPoint(Vector2 point)
	{
		Vector2 current = this.queryInterace.GetPosition();
		Vector2 dist = point - current;
		
		if(Mathf.Abs(dist.x) <= POSITION_CHECK_THRESHOLD && Mathf.Abs(dist.y) <= POSITION_CHECK_THRESHOLD)
		{
			return true;
		}
		return false;
	}
}
