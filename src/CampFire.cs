/*
 * Campfire that can be used once. Generation marks it active and starts its particles; interacting
 * stops the particles, clears isActive and has the player's IBody recover its status.
 */
using UnityEngine;
using SeldaDex.Services;

/// <summary>
/// 营火。
/// 游戏场景里的营火，因为游戏是关卡制的，角色挂掉后从最近的一个营火重生，相关数据会重置。
/// </summary>
public class CampFire : BaseInteractableComponent
{
	public ParticleController campFireParticle;

	private StageCharacterManager characterManager;

	protected override void OnComponentGenerate()
	{
		this.isActive = true;

		//启动粒子
		campFireParticle.StartPlay();

		this.characterManager = SeldaDex.ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
	}

	/// <summary>
	/// Reverses the base rule, where isActive blocks use: here active means usable, and the
	/// cooldown is ignored.
	/// </summary>
	public override bool CanInteract()
	{
		return this.isActive;
	}

	/// <summary>
	/// 营火触发
	/// </summary>
	/// <param name="src"></param>
	protected override void OnInteract(GameObject src)
	{
		//关闭粒子
		campFireParticle.StopPlay();
		this.isActive = false;

		//恢复所有属性
		characterManager.PlayerCharacter.GetComponent<IBody>().StatusRecover();
	}
}
