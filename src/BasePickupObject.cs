/*
 * Base for dropped items that scatter from their spawn point and then fly to whoever picks them
 * up. Drop starts a coroutine that calls BeforeDrop and moves the item to its offset position.
 * Pickup starts a follow coroutine, guarded by isPicked so it runs only once. Each frame the item
 * steps toward the target's transform until it is within 0.05 units. It then calls the subclass's
 * OnPlayerPickup and destroys itself.
 */
using System.Collections;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Basics;

/// <summary>
/// 场景上的拾取物品基类。
/// 将拾取物作为掉落物随机生成。然后可以被拾取。
/// 物品数值在生成时指定。
/// </summary>
public abstract class BasePickupObject : BaseObject, IPickup, IDrop
{
	protected const float PLAYER_PICKUP_THRESHOLD_DISTANCE = 0.05f;
	protected const float PICKUP_FOLLOW_SPEED = 8.0f;

	//拾取魔法物品粒子
	protected ParticleController pickupEffect;

	protected Transform followTarget;
	protected Vector3 currentMoveVector;

	protected int pickupType;
	protected float pickupValue;

	protected bool isPicked;

	public virtual void SetupPickupInfo(int type, float value)
	{
		pickupType = type;
		pickupValue = value;
	}

	public virtual void Drop(Vector2 offset)
	{
		this.StartCoroutine(UpdateDropPosition(offset));
	}

	protected virtual IEnumerator UpdateDropPosition(Vector2 offset)
	{
		Vector3 originPosition = this.transform.position;
		Vector3 finishPosition = originPosition + (Vector3)offset;

		float timer = 0.0f;
		BeforeDrop();
		while (timer < 1.0f)
		{
			// With a factor of 5, timer reaches 1 after 0.2 seconds of frame time. Lerp clamps
			// anything at or over 1 to the finish point, so the item lands exactly on it.
			timer += Time.deltaTime * 5.0f;

			this.transform.position = Vector3.Lerp(originPosition, finishPosition, timer);

			yield return null;
		}
	}

	public virtual void Pickup(GameObject src)
	{
		if (!this.isPicked)
		{
			this.followTarget = src.transform;
			this.StartCoroutine(UpdateFollowTarget());
		}
	}

	protected virtual IEnumerator UpdateFollowTarget()
	{
		// Set before the first yield; StartCoroutine runs the body at once, so a second Pickup
		// call in the same frame already sees the flag.
		this.isPicked = true;

		Vector2 delta = followTarget.position - this.transform.position;
		do
		{
			this.currentMoveVector = delta.normalized;
			Vector3 followPosition = this.transform.position;
			// The step stops at the target, so the pickup cannot jump back and forth over it.
			followPosition += this.currentMoveVector * Mathf.Min(Time.deltaTime * PICKUP_FOLLOW_SPEED, delta.magnitude);
			this.transform.position = followPosition;

			delta = followTarget.position - this.transform.position;

			yield return null;

		} while (delta.magnitude > PLAYER_PICKUP_THRESHOLD_DISTANCE);

		this.OnPlayerPickup();
		Destroy(this.gameObject);
	}

	protected abstract void OnPlayerPickup();

	protected virtual void BeforeDrop()
	{
	}
}
