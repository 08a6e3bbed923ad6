/*
 * Implements a stationary dummy character with a single Idle state that zeroes its rigidbody
 * velocity. On start it registers with StageCharacterManager under its instance ID, and it
 * unregisters on Release. Damage still flows through the usual apply methods and is reported
 * through DispatchDamageInfo, but health and shield changes do nothing. Forces, immobility and
 * instant kills are ignored as well. SetupDummyType picks which atlas sprite the avatar shows.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using SeldaDex;
using SeldaDex.Utils;

public class DummyController : BaseCharacterController
{
	public enum DummyState
	{
		Idle
	}
	
	private SpriteRenderer 		  characterAvatar;
	
	private StageCharacterManager characterManager;
	
	private int avatarType;

	protected override void PreloadCharacter()
	{
		this.characterAvatar = this.FindComponent<SpriteRenderer>("Avatar");
	}
	
	protected override void OnMachineStart()
	{
		// Base setup runs first. Registration happens after the machine starts and uses the same
		// instance ID that Release later unregisters.
		base.OnMachineStart();
		
		this.SetupState(DummyState.Idle)
			.OnEntry(this.EnterIdle)
			.OnUpdate(this.UpdateIdle);
			
		this.SetupEntryState(DummyState.Idle);
		this.StartMachine();
		
		this.characterManager = ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
	    this.characterManager.RegisterDummyCharacter(this.gameObject.GetInstanceID(), this.gameObject);
	}
	
	protected override void CharacterUpdate()
	{
		
	}
	
	private void EnterIdle()
	{
		this.characterRigid.velocity = Vector2.zero;
	}
	
	private void UpdateIdle()
	{
		
	}
	
	public override bool CheckMagicShield()
	{
		return false;
	}
	
	public override bool CheckPhysicShield()
	{
		return false;
	}
	
	public override void ImposeForce(Vector2 dir, float force)
	{
		// Monster won't get imposed...
	}
	
	/// <summary>
	/// CheckMagicShield returns false here, so damage takes the second branch. The amount is
	/// computed by MagicDamageMultiplier and reported under the given element, while ChangeHealth
	/// leaves health as it is.
	/// </summary>
	protected override void ApplyMagicDamage(int element, float dmg, int source)
	{
		float dmgMul, finalDmg;
	
		if(this.CheckMagicShield())
		{
			dmgMul = this.MagicDamageMultiplier(element, dmg);
			
			// soak damage
			this.ChangeMagicShield(-dmgMul);
			this.UpdateMagicShield();
		}
		else
		{
			dmgMul = this.MagicDamageMultiplier(element, dmg);
			finalDmg = dmgMul;
			
			this.ChangeHealth(-finalDmg);
			this.DispatchDamageInfo(element, finalDmg);
		}
	}
	
	/// <summary>
	/// Follows the magic path. The unshielded branch runs, reports under element 0, and changes no
	/// health.
	/// </summary>
	protected override void ApplyPhysicDamage(float dmg, int source)
	{
		float dmgMul, finalDmg;
	
		if(this.CheckPhysicShield())
		{
			dmgMul = this.PhysicDamageMultiplier(dmg);
			dmgMul *= 0.8f;
			
			// soak damage
			this.ChangePhysicShield(-dmgMul);
		}
		else
		{
			dmgMul = this.PhysicDamageMultiplier(dmg);
			finalDmg = dmgMul;
			
			this.ChangeHealth(-finalDmg);
			this.DispatchDamageInfo(0, finalDmg);
		}
	}
	
	protected override void ChangeHealth(float value) 
	{
		// We don't need Robot Controller to take damage...
	}
	protected override void ChangeMagicShield(float value) 
	{
		// We don't need Robot Controller to take damage...
	}
	
	protected override void ChangePhysicShield(float value)
	{
		// We don't need Robot Controller to take damage...
	}
	
	protected override bool CheckElementImmune(int element)
	{
		return false;
	}
	
	protected override void GetImmobile()
	{
		// Monster won't get immobile...
	}
	
	/// <summary>
	/// Types 0 to 2 report the tick directly under element 0. Type 3 goes back through TakeDamage
	/// tagged as a DOT source. Any other type value does nothing.
	/// </summary>
	protected override void UpdateDOTBuffer(int type, float dmg)
	{
		switch(type)
		{
			case 0:
				this.ChangeHealth(-dmg);
				this.DispatchDamageInfo(0, dmg);
				break;
			case 1:
				// Monster won't get immobile...
				this.GetImmobile();
				this.ChangeHealth(-dmg);
				this.DispatchDamageInfo(0, dmg);
				break;
			case 2:
				this.ChangeHealth(-dmg);
				this.DispatchDamageInfo(0, dmg);
				break;
			case 3:
				this.TakeDamage(0, 0, dmg, GlobalConfigs.ENUM_DAMAGE_SOURCE_DOT_BUFF);
				break;
		}
	}
	
	public override void InstantKill(GameObject src, string info)
	{
		
	}
	
	protected override void Release()
	{
		base.Release();
		
		this.characterManager.UnregisterDummyCharacter(this.gameObject.GetInstanceID());
	}
	
	protected override void GenerateWeaponControls()
	{
		// Monster won't need weapon control...
	}
	
	/// <summary>
	/// Only stores the type. The sprite swap is handed to ExecuteNext rather than done here.
	/// </summary>
	public void SetupDummyType(int type)
	{
		this.avatarType = type;
		this.ExecuteNext(this.UpdateCharacterAvatar);
	}
	
	/// <summary>
	/// Codes 0 to 6 pick a named sprite from the CharacterBase set, so type 3 shows AvatarCerberus.
	/// Any other code falls back to AvatarPlayer.
	/// </summary>
	private void UpdateCharacterAvatar()
	{
		string avatarSetName = "CharacterBase";
		string avatarName;
	
		switch(this.avatarType)
		{
			case 0:
				avatarName = "AvatarSkeleton";
				break;
			case 1:
				avatarName = "AvatarGoblin";
				break;
			case 2:
				avatarName = "AvatarGhoul";
				break;
			case 3:
				avatarName = "AvatarCerberus";
				break;
			case 4:
				avatarName = "AvatarLich";
				break;
			case 5:
				avatarName = "AvatarBarlog";
				break;
			case 6:
				avatarName = "AvatarAbyss";
				break;
			default:
				avatarName = "AvatarPlayer";
				break;
		}
		
		this.characterAvatar.sprite   = GameSystem.Instance.atlasService.GetSprite(avatarSetName, avatarName);
	}
}
