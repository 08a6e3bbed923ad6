/*
 * Base for stage objects built from StageMapObject data. SetupObjectData stores the data, and
 * NotifyUpdate hands GenerateStageObject to ExecuteNext only when data has been set. SwitchState
 * swaps the sprite to the StageObject atlas entry named by spriteUriPrefix plus an on or off
 * suffix.
 */
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Services;

/// <summary>
/// 场景物体控制控件的基类。
/// 定义场景中特定物体的组装与运作。
/// 比如说场景中构植物的生成
/// </summary>
public abstract class BaseStageObjectController : BaseObject
{
	public SpriteRenderer objectSprite;

	protected StageMapObject objectData;
	protected string spriteUriPrefix;

	protected bool isActive;

	protected abstract void GenerateStageObject();

	public virtual void SetupObjectData(StageMapObject data)
	{
		objectData = data;
	}

	public virtual void NotifyUpdate()
	{
		if (objectData != null)
		{
			ExecuteNext(GenerateStageObject);
		}
	}

	protected virtual void SwitchState(bool isOn)
	{
		objectSprite.sprite = GameSystem.Instance.atlasService.GetSprite("StageObject", spriteUriPrefix + GlobalConfigs.GetStageObjectActiveSuffix(isOn));
	}
}
