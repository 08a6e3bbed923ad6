/*
 * Bomb device that, when used, sets off a series of explosions at random points around itself,
 * damaging and pushing enemies. Stage feature data sets the deploy radius, explosion count and
 * damage radius (defaults 3, 3 and 2), and the current stage level scales the damage. Interacting
 * starts a coroutine that marks the device busy, resets the cooldown and places an area indicator
 * every 0.75 seconds. Each indicator's callback spawns the explosion effect and applies hits,
 * damage and knockback. The cooldown only advances while the device is idle.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using SeldaDex.AudioManagement;
using SeldaDex.Services;
using SeldaDex.Utils;

/// <summary>
/// 炸弹装置。
/// 启动后在装置周围的随机位置连续爆炸，对范围内的敌人造成伤害和冲击。
/// </summary>
public class DeviceExplosive : BaseInteractableComponent
{
	private int explosionLevel;
	private int explosionElement;

	private ResourceURI areaIndicatorRes;
	private ResourceURI explosionRes;

	//炸弹的部署范围和爆炸数量
	private float deployRadius;
	private int explosionCount;

	//炸弹爆炸的冲击范围和伤害
	private float explosionRange;
	private LayerMask explosionMask;

	//爆炸间隔
	private WaitForSeconds explosionInterval;

	//爆炸警告音效播放器
	private AudioController alarmPlayer;


	protected override void OnComponentInitialize()
	{
		base.OnComponentInitialize();

		explosionMask = LayerMask.GetMask("Enemy");

		areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
		// The path starts empty and is filled in OnComponentGenerate once the element is known.
		explosionRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);

		explosionInterval = new WaitForSeconds(0.75f);

		spriteUriPrefix = "StageExplosionDevice";
	}

	protected override void OnComponentGenerate()
	{
		//覆盖初始化
		explosionElement = (int)ElementCode.Water;


		explosionLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();

		//炸弹的部署范围，默认是3
		deployRadius = 3.0f;
		if (this.objectData.featureData.ContainsKey("DeployRadius"))
			deployRadius = float.Parse(this.objectData.featureData["DeployRadius"].dataContent, CultureInfo.InvariantCulture);

		//爆炸次数，默认是3
		explosionCount = 3;
		if (this.objectData.featureData.ContainsKey("ExplodeCount"))
			explosionCount = int.Parse(this.objectData.featureData["ExplodeCount"].dataContent);

		//爆炸范围，默认是2
		explosionRange = 2.0f;
		if (this.objectData.featureData.ContainsKey("DamageRadius"))
			explosionRange = float.Parse(this.objectData.featureData["DamageRadius"].dataContent, CultureInfo.InvariantCulture);


		explosionRes.resPath = $"BombExplosion_{this.explosionElement}";

		this.SwitchState(this.isActive);
	}

	protected override void OnUpdate()
	{
		// Does not call base.OnUpdate, so the 1-unit distance release from the base class does not
		// apply to this device.
		if (!isActive && cooldownTimer != null)
		{
			cooldownTimer.UpdateTimer(Time.deltaTime);
		}
	}

	protected override void OnInteract(GameObject src)
	{
		// Acts only when a player is currently registered in range and src carries the same tag.
		if (this.interactSource != null && this.interactSource.tag == src.tag)
		{
			GameSystem.PlaySFX("ButtonPress");

			StartCoroutine(UpdateExplosionArea());
		}
	}

	private IEnumerator UpdateExplosionArea()
	{
		this.isActive = true;
		this.SwitchState(this.isActive);
		this.cooldownTimer.ResetTimer();

		//触发音效
		this.alarmPlayer = GameSystem.DirectSFX("BombingAlarm", this.transform.position);

		int explodeCount = this.explosionCount;
		while (explodeCount > 0)
		{
			// The random vector is scaled by deployRadius, so the spread of the explosion points
			// grows with that feature.
			Vector3 explosionPos = this.transform.position + (Vector3)(NumberUtils.RandomVector2() * this.deployRadius);
			GenerateIndicator(explosionPos);

			yield return explosionInterval;

			explodeCount -= 1;
		}

		// The loop waits one interval after each indicator, so with 3 explosions the device stays
		// busy for 3 × 0.75 = 2.25 seconds.
		this.isActive = false;
		this.SwitchState(this.isActive);

		alarmPlayer.Stop();
	}

	private void GenerateIndicator(Vector3 pos)
	{
		var go = GameObjectPooler.Instance.PickObject(areaIndicatorRes, pos);
		var indicator = go.GetComponent<AreaIndicator>();
		indicator.SetupType((int)AreaIndicator.IndicatorType.Circle);
		indicator.SetupAreaCallback(IndicatorCallback);
		indicator.StartIndicator(1.0f, this.explosionRange, true);
	}

	private void IndicatorCallback(Vector2 pos)
	{
		var go = GameObjectPooler.Instance.PickObject(explosionRes, pos);
		// Scale is multiplied by the blast diameter; a range of 2 gives a factor of 4.
		go.transform.localScale *= this.explosionRange * 2.0f;
		var fxCtrlr = go.GetComponent<ParticleController>();
		fxCtrlr.SetupAutoDestory();
		fxCtrlr.StartPlay();

		//播放爆炸音效
		GameSystem.PlaySFX("DeviceExplosion");
		//抖动屏幕
		GameSystem.BroadcastCameraShake();

		//产生伤害
		var allTargets = Physics2D.OverlapCircleAll(pos, this.explosionRange, this.explosionMask);
		if (allTargets != null && allTargets.Length > 0)
		{
			foreach (var target in allTargets)
			{
				// Targets with a hittable tag only receive TakeHit; every other target takes
				// damage and knockback.
				if (GlobalConfigs.CheckHittable(target.tag))
				{
					//可策划目标直接策划
					target.GetComponent<IHittable>()?.TakeHit(this.gameObject);
				}
				else
				{
					//敌人承受造成伤害
					target.GetComponent<IBody>()?.TakeDamage(this.explosionElement, this.explosionLevel, this.GetExplosionDamage(), (int)DamageSource.AreaRelease);

					//敌人承受冲击
					Vector2 impactVector = target.transform.position;
					impactVector -= pos;
					// Knockback falls off with distance: 20 at the centre, 10 at 1 unit, and 5 at
					// 3 units.
					float impactForce = 20.0f / (impactVector.magnitude + 1.0f);

					target.GetComponent<IPhysics>()?.ImposeForce(impactVector.normalized, impactForce);
				}
			}
		}
	}

	//获得爆炸的伤害数值
	private float GetExplosionDamage()
	{
		//50 * (1 + 0.25 * Level) 
		float result = 50;
		// For example, level 2 gives 50 × 1.5 = 75 damage.
		result *= (1.0f + 0.25f * this.explosionLevel);
		return result;
	}
}
