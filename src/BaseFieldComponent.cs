/*
 * Abstract base for a stage field that waits out a cooldown, then polls a circular area and
 * activates once anything on fieldCheckMask lies inside it. GenerateStageObject reads optional
 * FieldRadius (default 1) and CooldownTime (default 5) features and creates the cooldown timer
 * before calling OnComponentGenerate. While the field is inactive, OnUpdate advances the timer and
 * runs FieldCheck once the timer is done. After activation, OnUpdate forwards every frame to
 * OnComponentUpdate instead. This class never sets isActivated back to false; only a subclass can.
 */
using System.Globalization;
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Utils;

/// <summary>
/// 基础磁场控件。
/// 定义一个基础的磁场，磁场一旦接触到玩家就开始运作。
/// </summary>
public abstract class BaseFieldComponent : BaseStageObjectController, IField
{
	protected float fieldCheckRadius;
	protected float fieldCooldownTime;

	protected LayerMask fieldCheckMask;

	protected CommonTimer cooldownTimer;
	protected bool isActivated;
	protected GamePopupPanel popupPanel;
	protected string popupIconUri;


	protected abstract void OnComponentGenerate();

	public abstract void Activate();

	/// <summary>
	/// 初始化加载
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();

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
		fieldCheckRadius = 1.0f;
		if (objectData.featureData.ContainsKey("FieldRadius"))
			fieldCheckRadius = float.Parse(objectData.featureData["FieldRadius"].dataContent, CultureInfo.InvariantCulture);

		fieldCooldownTime = 5.0f;
		if (objectData.featureData.ContainsKey("CooldownTime"))
			fieldCooldownTime = float.Parse(objectData.featureData["CooldownTime"].dataContent, CultureInfo.InvariantCulture);

		cooldownTimer = new CommonTimer(fieldCooldownTime, true);


		OnComponentGenerate();
	}

	protected override void OnUpdate()
	{
		if (!isActivated)
		{
			if (cooldownTimer != null)
			{
				cooldownTimer.UpdateTimer(Time.deltaTime);

				if (cooldownTimer.Done)
				{
					FieldCheck();
				}
			}
		}
		else
		{
			OnComponentUpdate();
		}
	}

	protected virtual void OnComponentUpdate()
	{
	}

	/// <summary>
	/// 磁场探测
	/// </summary>
	protected virtual void FieldCheck()
	{
		Collider2D[] allTargets = Physics2D.OverlapCircleAll(this.transform.position, fieldCheckRadius, fieldCheckMask);
		// Any single overlap counts. Activate runs first, then isActivated is set and the timer
		// reset, so after a later deactivation a fresh cooldown passes before the next check.
		if (allTargets != null && allTargets.Length != 0)
		{
			Activate();
			isActivated = true;

			cooldownTimer.ResetTimer();
		}
	}
}
