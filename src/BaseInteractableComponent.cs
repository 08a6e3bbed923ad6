/*
 * Abstract base for objects the player uses by pressing a button while nearby. Entering the
 * trigger records the player as interactSource, registers this object with the player's
 * PlayerController and shows a key hint. Leaving the trigger, or moving more than 1 unit away as
 * checked in OnUpdate, unregisters the object and hides the hint. Interact runs OnInteract only
 * when CanInteract allows it and then restarts the cooldown. The cooldown length comes from an
 * optional CooldownTime feature (default 3 seconds).
 */
using System.Globalization;
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Utils;

/// <summary>
/// 交互对象基类。
/// 游戏里玩家可以与之进行交互的物体。
/// </summary>
public abstract class BaseInteractableComponent : BaseStageObjectController, Interactable
{
	protected float interactCooldownTime;
	protected CommonTimer cooldownTimer;
	protected GameObject interactSource;
	protected GamePopupPanel popupPanel;
	protected string popupIconUri;


	protected abstract void OnComponentGenerate();

	protected abstract void OnInteract(GameObject src);


	/// <summary>
	/// 初始加载
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();

		// The icon is picked once at Awake from the current input device, while ShowInteractHint
		// picks its label text on every call.
		if (GameSystem.IsCurrentKeyboard())
		{
			this.popupIconUri = "DynamicUISprite.desktop_key";
		}
		else if (GameSystem.IsCurrentGamePad())
		{
			this.popupIconUri = "DynamicUISprite.xbox_btn";
		}
		else
		{
			this.popupIconUri = "DynamicUISprite.IconInteract";
		}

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
		interactCooldownTime = 3.0f;
		if (objectData.featureData.ContainsKey("CooldownTime"))
			interactCooldownTime = float.Parse(objectData.featureData["CooldownTime"].dataContent, CultureInfo.InvariantCulture);

		cooldownTimer = new CommonTimer(interactCooldownTime, true);


		OnComponentGenerate();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (interactSource != null)
		{
			// Releases the player once they are more than 1 unit away, for example at 1.2 units,
			// even without a trigger exit. The same unregister, hook and hide steps as
			// OnTriggerExit2D follow.
			if ((interactSource.transform.position - this.transform.position).magnitude > 1.0f)
			{
				this.interactSource.GetComponent<PlayerController>().UnregisterInteractable(this.gameObject);
				OnAfterTriggerExit(this.interactSource);
				popupPanel.HidePopup(this.gameObject);
				this.interactSource = null;
			}
		}
	}

	public virtual bool CanInteract()
	{
		// Here isActive means busy, so interaction is blocked both while the device is working and
		// during cooldown.
		return !this.isActive && this.cooldownTimer.Done;
	}

	public virtual void Interact(GameObject src)
	{
		if (CanInteract())
		{
			OnInteract(src);

			this.cooldownTimer.ResetTimer();
		}
	}

	public virtual void SwitchInteractable(bool isOn)
	{
		isActive = isOn;
	}


	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (GlobalConfigs.CheckPlayerTag(collision.gameObject.tag))
		{
			interactSource = collision.gameObject;
			interactSource.GetComponent<PlayerController>().RegisterInteractable(gameObject);
			OnAfterTriggerEnter(interactSource);
			ShowInteractHint();
		}
	}

	private void OnTriggerExit2D(Collider2D collision)
	{
		if (GlobalConfigs.CheckPlayerTag(collision.gameObject.tag))
		{
			if (this.interactSource != null)
			{
				this.interactSource.GetComponent<PlayerController>().UnregisterInteractable(this.gameObject);
			}

			OnAfterTriggerExit(collision.gameObject);
			popupPanel.HidePopup(this.gameObject);
			this.interactSource = null;
		}
	}

	protected virtual void OnAfterTriggerEnter(GameObject collider)
	{
	}

	protected virtual void OnAfterTriggerExit(GameObject collider)
	{
	}

	protected void ShowInteractHint()
	{
		if (this.CanInteract())
		{
			if (GameSystem.IsCurrentKeyboard())
			{
				popupPanel.ShowPopup(this.gameObject, popupIconUri, "F");
			}
			else if (GameSystem.IsCurrentGamePad())
			{
				popupPanel.ShowPopup(this.gameObject, popupIconUri, "X");
			}
			else
			{
				popupPanel.ShowPopup(this.gameObject, popupIconUri, string.Empty);
			}
		}
	}
}
