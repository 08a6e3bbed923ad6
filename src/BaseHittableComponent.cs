/*
 * Abstract base for stage objects that can be struck, with the reaction left to a subclass's
 * TakeHit. It follows the same setup order as the other stage components: Awake sets the popup
 * icon and calls OnComponentInitialize, and Start finds the popup panel. GenerateStageObject then
 * reads an optional CooldownTime (default 3 seconds) into a new timer before calling
 * OnComponentGenerate. This class does not advance cooldownTimer itself.
 */
using System.Globalization;
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Utils;

/// <summary>
/// 具备被策划的组件。
/// 就是一个隔几秒就可以被击中的物体。
/// </summary>
public abstract class BaseHittableComponent : BaseStageObjectController, IHittable
{
	protected float hitCooldownTime;
	protected CommonTimer cooldownTimer;
	protected GamePopupPanel popupPanel;
	protected string popupIconUri;


	protected abstract void OnComponentGenerate();

	public abstract void TakeHit(GameObject src);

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
		this.popupPanel = SeldaDex.ObjectManagement.FindComponent<GamePopupPanel>("GamePopupPanel", "StageScene");
	}

	protected override void GenerateStageObject()
	{
		hitCooldownTime = 3.0f;
		if (objectData.featureData.ContainsKey("CooldownTime"))
			hitCooldownTime = float.Parse(objectData.featureData["CooldownTime"].dataContent, CultureInfo.InvariantCulture);

		cooldownTimer = new CommonTimer(hitCooldownTime, true);


		OnComponentGenerate();
	}
}
