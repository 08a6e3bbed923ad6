/*
 * Drives a weapon's visuals. Awake caches the Animator and stops the effect one frame later;
 * DoAttack plays the effect and fires the attack trigger. The sprite can be swapped, and the
 * effect position can be queried.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 武器动作管理
/// </summary>
public class WeaponAnimController : MonoBehaviour
{
	public ParticleController weaponFX;

	public SpriteRenderer weaponSprite;

	private Animator weaponAnim;

	/// <summary>
	/// The hash is computed once per instance, so each attack passes an int rather than a string to
	/// SetTrigger.
	/// </summary>
	private int attackTriggerHash = Animator.StringToHash("AttackTrigger");

	private void Awake()
	{
		this.weaponAnim = this.GetComponent<Animator>();

		StartCoroutine(LazyInitialize());
	}

	private IEnumerator LazyInitialize()
	{
		yield return null;

		this.weaponFX?.StopPlay();
	}

	public void DoAttack()
	{
		this.weaponFX?.StartPlay();

		if (this.weaponAnim != null)
		{
			this.weaponAnim.SetTrigger(attackTriggerHash);
		}
	}

	public void ChangeWeaponSprite(Sprite img)
	{
		this.weaponSprite.sprite = img;
	}

	public Vector2 GetEffectPosition()
	{
		// Falls back to this object's own position when no effect is assigned.
		if (weaponFX != null)
			return weaponFX.transform.position;
		else
			return transform.position;
	}
}
