/*
 * Device holding a randomly chosen element that casts an area spell around itself when used. Using
 * it places a circular indicator with magicReleaseDelay and the spell range, marks the device busy
 * and resets the cooldown. The indicator callback spawns a pooled MagicArea set up with the range,
 * element, stage level and damage. When the area reports it is done, the device goes idle and a
 * coroutine advances the cooldown until it finishes.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Utils;

/// <summary>
/// 魔法装置。
/// 场景中的魔法装置，元素随机生成，交互后在装置位置释放相应范围的魔法。
/// </summary>
public class DeviceMagic : BaseInteractableComponent
{
	private float magicReleaseDelay = 0.5f;

	private int magicLevel;
	private int magicElement;

	private float magicRange;
	private LayerMask magicMask;

	private ResourceURI areaIndicatorRes;
	private ResourceURI magicAreaRes;

	protected override void OnComponentInitialize()
	{
		base.OnComponentInitialize();

		areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
		magicAreaRes = new ResourceURI("MagicArea", ResourceType.Asset_Bundle);

		magicMask = LayerMask.GetMask("Enemy");

		spriteUriPrefix = "StageMagicDevice_";
	}

	protected override void OnComponentGenerate()
	{
		// The element comes from NumberUtils.RandomInteger with arguments 5 and 1, and it is also
		// appended to the sprite prefix so the device shows its element.
		magicElement = NumberUtils.RandomInteger(5, 1);
		magicLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();

		//魔法的触发伤害范围，默认是3
		magicRange = 3.0f;
		if (this.objectData.featureData.ContainsKey("DamageRadius"))
			magicRange = float.Parse(this.objectData.featureData["DamageRadius"].dataContent, CultureInfo.InvariantCulture);

		spriteUriPrefix = $"{this.spriteUriPrefix}{this.magicElement}";

		this.SwitchState(this.isActive);
	}

	protected override void OnInteract(GameObject src)
	{
		if (this.interactSource != null && this.interactSource.tag == src.tag)
		{
			MagicRelease();
		}
	}

	private void MagicRelease()
	{
		var go = GameObjectPooler.Instance.PickObject(areaIndicatorRes, this.transform.position);
		var indicator = go.GetComponent<AreaIndicator>();
		indicator.SetupType((int)AreaIndicator.IndicatorType.Circle);
		indicator.SetupAreaCallback(IndicatorCallback);
		indicator.StartIndicator(this.magicReleaseDelay, this.magicRange, true);

		isActive = true;
		this.SwitchState(this.isActive);
		this.cooldownTimer.ResetTimer();
	}

	private void IndicatorCallback(Vector2 pos)
	{
		var go = GameObjectPooler.Instance.PickObject(magicAreaRes, pos);
		var magic = go.GetComponent<MagicArea>();
		magic.SetupHitMask(this.magicMask);
		magic.SetupMagic(this.magicRange, this.magicElement, this.magicLevel, this.GetMagicDamage());

		// interactSource is read when the callback fires, so it is null if the player has already
		// left range by then.
		magic.ReleaseMagic(MagicArea.MagicType.Release, interactSource, MagicReleaseDone);
	}

	private void MagicReleaseDone(GameObject area)
	{
		isActive = false;
		this.SwitchState(this.isActive);

		StartCoroutine(UpdateDeviceCooldown());
	}

	/// <summary>
	/// The cooldown only advances here, after the spell has finished, so the full cooldown counts
	/// from the end of the release rather than from the button press.
	/// </summary>
	private IEnumerator UpdateDeviceCooldown()
	{
		while (!cooldownTimer.Done)
		{
			cooldownTimer.UpdateTimer(Time.deltaTime);

			yield return null;
		}
	}

	//获得魔法的伤害数值
	private float GetMagicDamage()
	{
		//80 * (1+ 0.3  * 层数) 
		float result = 80;
		// For example, level 1 gives 80 × 1.3 = 104 damage.
		result *= (1.0f + 0.3f * this.magicLevel);
		return result;
	}
}
