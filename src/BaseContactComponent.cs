/*
 * Abstract base for stage objects that react when a player-tagged body touches them, through
 * either collisions or triggers. Awake caches the CircleCollider2D and popup icon, then calls the
 * OnComponentInitialize hook, and Start looks up the shared popup panel. GenerateStageObject reads
 * an optional CooldownTime feature (default 5 seconds), builds the cooldown timer and then calls
 * OnComponentGenerate. OnUpdate advances that timer every frame. Each of the four physics
 * callbacks calls GetContact only when CanContact passes, then resets the timer so the next
 * contact waits a full cooldown.
 */
using System.Globalization;
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Utils;

/// <summary>
/// 基础接触器控件。
/// 定义一个基础的接触器，接触感应。
/// 接触后进入冷却，冷却结束才能再次接触。
/// </summary>
public abstract class BaseContactComponent : BaseStageObjectController, IContact
{
	/// <summary>
	/// Cooldown length in seconds, set in GenerateStageObject: a CooldownTime value of "2.5" gives
	/// 2.5, and a missing key gives 5.
	/// </summary>
	protected float contactCooldownTime;
	protected CircleCollider2D componentCollider;
	protected CommonTimer cooldownTimer;
	protected GamePopupPanel popupPanel;
	protected string popupIconUri;


	protected abstract void OnComponentGenerate();

	public abstract void GetContact(GameObject src);

	/// <summary>
	/// 初始化加载
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();

		this.componentCollider = this.GetComponent<CircleCollider2D>();

		this.popupIconUri = "DynamicUISprite.xbox_btn";

		OnComponentInitialize();
	}

	protected virtual void OnComponentInitialize()
	{
	}

	protected override void OnStart()
	{
		base.OnStart();

		popupPanel = SeldaDex.ObjectManagement.FindComponent<GamePopupPanel>("GamePopupPanel", "StageScene");
	}

	protected override void GenerateStageObject()
	{
		contactCooldownTime = 5.0f;
		// Parsed with the invariant culture, so the feature text must use a decimal point whatever
		// the machine locale is.
		if (objectData.featureData.ContainsKey("CooldownTime"))
			contactCooldownTime = float.Parse(objectData.featureData["CooldownTime"].dataContent, CultureInfo.InvariantCulture);

		cooldownTimer = new CommonTimer(contactCooldownTime, true);


		OnComponentGenerate();
	}

	protected override void OnUpdate()
	{
		// The timer exists only after GenerateStageObject has run, so frames before that skip the
		// update.
		if (cooldownTimer != null)
		{
			cooldownTimer.UpdateTimer(Time.deltaTime);
		}
	}

	protected virtual bool CanContact(GameObject obj)
	{
		// Needs cooldownTimer to exist, so GenerateStageObject must have run first; both the
		// player tag check and a finished cooldown must hold.
		return GlobalConfigs.CheckPlayerTag(obj.tag) && this.cooldownTimer.Done;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (this.CanContact(collision.gameObject))
		{
			GetContact(collision.gameObject);

			this.cooldownTimer.ResetTimer();
		}
	}

	/// <summary>
	/// Stay callbacks fire on every physics step while touching, so a player who stays in contact
	/// gets a new contact each time the cooldown finishes, not just on entry.
	/// </summary>
	private void OnCollisionStay2D(Collision2D collision)
	{
		if (this.CanContact(collision.gameObject))
		{
			this.GetContact(collision.gameObject);

			this.cooldownTimer.ResetTimer();
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (this.CanContact(collision.gameObject))
		{
			this.GetContact(collision.gameObject);

			this.cooldownTimer.ResetTimer();
		}
	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		if (this.CanContact(collision.gameObject))
		{
			this.GetContact(collision.gameObject);

			this.cooldownTimer.ResetTimer();
		}
	}
}
