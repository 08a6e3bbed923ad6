/*
 * Abstract base for characters that combines a hierarchy state machine with the body, physics and
 * shield contracts it implements. OnMachineAwake fetches the Rigidbody2D and collider, subscribes
 * to callbacks on elementBuffer, physicStatus and a new DOTBuffer, builds the resource URIs, then
 * hands off to PreloadCharacter. Each update ticks the DOT buffer and CharacterUpdate only while
 * alive, and FixedUpdate rewrites the velocity every physics step. Elemental hits go through
 * TakeDamage to ApplyMagicDamage and ApplyMagicElement, which feed both buffers. Their reaction
 * callback lands in TakeReaction, which can deal further damage and impose physic statuses.
 * Imposing and removing those statuses runs through ImposePhysicStatus and FinishPhysicStatus,
 * which start and stop DOTs whose ticks come back through UpdateDOTBuffer.
 */
using UnityEngine;

using SeldaDex.Utils;
using SeldaDex.Services;
using SeldaDex.Components;

/// <summary>
/// base class of all character state containers
/// </summary>
public abstract class BaseCharacterController : HierarchyStateMachine, IBody, ICharacter, IPhysics, IShield {
    /// <summary>
    /// When true, OnMachineUpdate logs the current state and rigidbody velocity on every update,
    /// whether or not the character is alive.
    /// </summary>
    public bool            isDebug   = false;
    /// <summary>
    /// Set true in OnMachineAwake, and only subclasses can change it; it gates DOT ticking,
    /// CharacterUpdate and all of TakeDamage.
    /// </summary>
    public bool            IsAlive   { get; protected set; }

    /// <summary>
    /// Optional: every place that touches Animator.speed checks this for null first.
    /// </summary>
    public AnimatorStateMachine animatorStateMachine;
    /// <summary>
    /// elementBuffer and physicStatus must be non-null when OnMachineAwake runs, because their
    /// callbacks are subscribed there without null checks.
    /// </summary>
    public ElementBuffer        elementBuffer;
    public PhysicStatus         physicStatus;

    /// <summary>
    /// Fetched from the same GameObject in OnMachineAwake; CharacterFixedUpdate writes its velocity
    /// every physics step and GetCoordinate reads its position.
    /// </summary>
    protected Rigidbody2D     characterRigid;
    protected LayerMask           blockMask,
                                  weaponMask;
    /// <summary>
    /// Its radius is the basis of GetSize.
    /// </summary>
    protected CircleCollider2D    characterCollider;
    
    protected ResourceURI                    gunFireRes,          
                                             reactionAreaRes;
    /// <summary>
    /// One shared instance whose resPath TakeHit overwrites on every close-weapon or claw hit, so
    /// the path only ever reflects the latest hit.
    /// </summary>
    protected ResourceURI                    closeHitRes;
    protected ResourceURI                    deathEffectRes;

    protected CommonTimer                    hurtTimer,
                                             manipulateTimer;
    /// <summary>
    /// Created in OnMachineAwake and advanced only while IsAlive; its ticks turn into damage
    /// through UpdateDOTBuffer.
    /// </summary>
    protected DOTBuffer                      dotBuffer;

    /// <summary>
    /// Starts with an empty path in OnMachineAwake; GenerateMagicShield builds the shield from
    /// whatever path this holds when it is called.
    /// </summary>
    protected ResourceURI                    magicShieldRes;
    /// <summary>
    /// At most one shield child exists at a time, because GenerateMagicShield destroys the previous
    /// one; stunEffect and healEffect are created on first use and then reused.
    /// </summary>
    protected ParticleController             magicShield;
    protected ParticleController             stunEffect;
    protected ParticleController             healEffect;

    /// <summary>
    /// Facing starts as Vector2.right and drives GetShootPoint; the move direction is multiplied
    /// straight into the velocity.
    /// </summary>
    protected Vector2                        characterFaceDir,
                                             characterMoveDir;

    /// <summary>
    /// Velocity is moveDir * speed * speedRatio * slowDownRatio; for example, dir (1,0), speed 4,
    /// ratio 1 and slowdown 0.5 give (2,0). SlowDown sets the last factor and SlowRecover resets it
    /// to 1.
    /// </summary>
    protected float                          characterMoveSpeed,
                                             characterMoveSpeedRatio = 1f,
                                             characterSlowDownRatio  = 1f;
    
    protected Vector2 imposeForceDir;              // the direction of character imposed force.
    protected float imposeForceValue;              // the scalar of character imposed force.

    protected bool                           isDying;

    /// <summary>
    /// Animator parameter hashes are computed once per instance, so parameter access does not need
    /// to hash the string names each time.
    /// </summary>
    protected int                            hashWalkMarkAnimator = Animator.StringToHash("isWalk");
    protected int                            hashDizzyMarkAnimator = Animator.StringToHash("isDizzy");
    protected int                            hashDeadMarkAnimator  = Animator.StringToHash("isDead");
    protected string                         dieStateAnimator = "BaseLayer.DieState";

    /// <summary>
    /// Sealed, so subclasses hook in through PreloadCharacter. Components and callbacks are set up
    /// before that call, so preload code can already rely on them.
    /// </summary>
    protected sealed override void OnMachineAwake() {
        characterRigid    = GetComponent<Rigidbody2D>();
        characterCollider = GetComponent<CircleCollider2D>();

        // assign taking reaction
        elementBuffer.reactionCallback += TakeReaction;
        physicStatus.reactionCallback  += TakeReaction;

        // physicStatus reports imposed and removed statuses here. The two handlers must stay
        // paired, because each DOT started on impose is removed by the matching finish case.
        physicStatus.statusImposeCallback += ImposePhysicStatus;
        physicStatus.statusRemoveCallback += FinishPhysicStatus;       

        // The buffer is recreated on every awake and immediately subscribed, so DOT ticks always
        // route to this instance's UpdateDOTBuffer.
        dotBuffer = new DOTBuffer();
        dotBuffer.UpdateDOTCallback += UpdateDOTBuffer;

        hurtTimer   = new CommonTimer(0.5f);
        manipulateTimer = new CommonTimer(1);


        magicShieldRes = new ResourceURI(string.Empty);
        gunFireRes     = new ResourceURI("GunBulletShoot");
        reactionAreaRes = new ResourceURI("ReactionArea");
        closeHitRes   = new ResourceURI(string.Empty);
        deathEffectRes  = new ResourceURI("DeathEffect");

        // setup main controls
        characterFaceDir = Vector2.right;
        // IsAlive must be true before PreloadCharacter runs, because damage and updates are
        // ignored while it is false.
        IsAlive    = true;

        // preload object
        PreloadCharacter();
    }

    /// <summary>
    /// The last step of OnMachineAwake, after components, callbacks, timers and URIs exist.
    /// </summary>
    protected abstract void PreloadCharacter();

    /// <summary>
    /// The path is a size prefix plus the element number; for example, a sword with element 3 gives
    /// "CloseSlashMid_3". Polearm, hammer, barlog arm and abyss sword share the Large prefix. Any
    /// type not listed, such as guns, wands or abyss claw, returns a URI with an empty path.
    /// </summary>
    protected ResourceURI GetSlashResourceURI(int type, int element) {
        ResourceURI uri = new ResourceURI(string.Empty);
        switch (type) {
            case WeaponConfig.WEAPON_TYPE_SWORD:
            case WeaponConfig.WEAPON_TYPE_CLAYMORE: {
                uri.resPath = string.Format("{0}{1}", "CloseSlashMid_", element);
                break;
            }
            case WeaponConfig.WEAPON_TYPE_POLEARM:
            case WeaponConfig.WEAPON_TYPE_HAMMER: {
                uri.resPath = string.Format("{0}{1}", "CloseSlashLarge_", element);
                break;
            }
            case WeaponConfig.WEAPON_TYPE_CERBERUS_CLAW: {
                uri.resPath = string.Format("{0}{1}", "CloseSlashTiny_", element);
                break;
            }
            case WeaponConfig.WEAPON_TYPE_BARLOG_ARM:
            case WeaponConfig.WEAPON_TYPE_ABYSS_SWORD: {
                uri.resPath = string.Format("{0}{1}", "CloseSlashLarge_", element);
                break;
            }
        }
        return uri;
    }

    /// <summary>
    /// Maps each listed weapon type to a fixed resource path; any other type returns a URI with an
    /// empty path.
    /// </summary>
    protected ResourceURI GetWeaponControllerURI(int type) {
        ResourceURI uri = new ResourceURI(string.Empty);
        switch (type) {
            case WeaponConfig.WEAPON_TYPE_SWORD: {
                uri.resPath = "Sword";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_CLAYMORE: {
                uri.resPath = "Claymore";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_POLEARM: {
                uri.resPath = "Polearm";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_HAMMER: {
                uri.resPath = "Hammer";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_AUTOGUN: {
                uri.resPath = "AutoGun";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_SEMIGUN: {
                uri.resPath = "SemiGun";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_SHOTGUN: {
                uri.resPath = "ShotGun";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_GRENADE: {
                uri.resPath = "Grenade";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_HANDWAND: {
                uri.resPath = "HandWand";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_MAGICWAND: {
                uri.resPath = "MagicWand";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_STAVES: {
                uri.resPath = "Staves";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_LONGWAND: {
                uri.resPath = "LongWand";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_CERBERUS_CLAW: {
                uri.resPath = "CerberusClaw";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_BARLOG_ARM: {
                uri.resPath = "BarlogArm";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_ABYSS_CLAW: {
                uri.resPath = "AbyssClaw";
                break;
            }
            case WeaponConfig.WEAPON_TYPE_ABYSS_SWORD: {
                uri.resPath = "AbyssSword";
                break;
            }
        }
        return uri;
    }

    protected abstract void GenerateWeaponControls();
    /// <summary>
    /// generate magic shield object and install controller script.
    /// </summary>
    protected virtual void GenerateMagicShield() {
        // Removes the old shield first, so repeated calls never stack shield children.
        if (magicShield != null) {
            Destroy(magicShield.gameObject);
        }

        GameObject node = GameSystem.CreateObject(magicShieldRes);
        // Parenting happens before localPosition is set, so the 0.3 lift is relative to the
        // character.
        node.transform.SetParent(transform);

        Vector3 shieldPos = Vector3.zero;
        shieldPos.y = 0.3f;
        node.transform.localPosition = shieldPos;

        magicShield = node.GetComponent<ParticleController>();
        // Syncs visibility to the current shield state right away, so a new shield does not show
        // when CheckMagicShield is false.
        UpdateMagicShield();
    }

    /// <summary>
    /// update magic shield display state.
    /// </summary>
    protected virtual void UpdateMagicShield() {
        // The object is shown and played only while CheckMagicShield is true. It is hidden only if
        // it was playing, so an object that is already stopped is left as it is.
        if (CheckMagicShield()) {
            magicShield.gameObject.SetActive(true);
            if (!magicShield.isPlaying) {
                magicShield.StartPlay();
            }
        } else {
            if (magicShield.isPlaying) {
                magicShield.StopPlay();
                magicShield.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Private Unity hook that only forwards to the overridable CharacterFixedUpdate.
    /// </summary>
    private void FixedUpdate() {
        CharacterFixedUpdate();
    }

    protected abstract void CharacterUpdate();

    protected virtual void CharacterFixedUpdate() {
        // Overwrites the velocity on every physics step, so any velocity set elsewhere lasts one
        // step at most unless a subclass overrides this.
        characterRigid.velocity = characterMoveDir * characterMoveSpeed * characterMoveSpeedRatio * characterSlowDownRatio;
    }

    /// <summary>
    /// Sealed so the alive gate cannot be bypassed. ExtraUpdate still runs after death, which gives
    /// subclasses a place for death-time work.
    /// </summary>
    protected sealed override void OnMachineUpdate() {
        // check alive
        if (isDebug) {
            LogUtils.LogNotice(string.Format("Current State: {0}, velocity: {1}", CurrentState, characterRigid.velocity));
        }
        
        if (IsAlive) {
            dotBuffer.UpdateDOTState(Time.deltaTime);
            CharacterUpdate();
        } 

        ExtraUpdate();
    }

    protected virtual void ExtraUpdate() {}

    /// <summary>
    /// Called both when status 5 is imposed and on every type-1 DOT tick.
    /// </summary>
    protected abstract void GetImmobile();

    /// <summary>
    /// dispatch the common info.
    /// </summary>
    /// <param name="content">The content need dispatch.</param>
    protected virtual void DispatchCommonInfo(string content) {
        // Every dispatcher keys its text by GetInstanceID, so the broadcast can be tied to this
        // object.
        GameSystem.BroadcastCommonInfoText(gameObject.GetInstanceID(), content);
    }

    protected virtual void DispatchDamageInfo(int type, float val) {
        GameSystem.BroadcastDamageInfoText(gameObject.GetInstanceID(), type, val);
    }

    protected virtual void DispatchReactionInfo(int type, string name) {
        GameSystem.BroadcastReactionInfoText(gameObject.GetInstanceID(), type, name);
    }

    protected virtual void DispatchStatusInfo(int type, string name) {
        GameSystem.BroadcastStatusInfoText(gameObject.GetInstanceID(), type, name);
    }

    protected virtual void DispatchHealInfo(float val) {
        GameSystem.BroadcastRecoverInfoText(gameObject.GetInstanceID(), val);
    }

    protected Vector3 GetShootPoint() {
        // The point is 0.5 units along the facing. For example, position (2,1,0) facing (3,0)
        // normalizes to (1,0) and gives (2.5,1,0). A zero facing normalizes to zero and returns
        // the position itself.
        return transform.position + (Vector3)(characterFaceDir.normalized * 0.5f);
    }

    /// <summary>
    /// reaction must be a valid index into reactionLongNameList. Returns 4 for reactions 2 and 12,
    /// 2 for reaction 10, and 0 otherwise. A reaction with no case still spawns the area and
    /// dispatches its name, but never calls raObj.TakeReaction.
    /// </summary>
    protected virtual int TakeReaction(int reaction, int enhance, int source) {
        int retStatus = 0;
        LogUtils.LogNotice(string.Format("Reaction:[{0}]", reaction));
        // generate reaction node.
        ReactionArea raObj = Instantiate<GameObject>(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(reactionAreaRes)).GetComponent<ReactionArea>();
        raObj.SetupReactionType(reaction);

        DispatchReactionInfo(reaction, ElementConfig.reactionLongNameList[reaction]);
        switch (reaction) {
            // ========================================================
            case 0: {
                retStatus = 0;
                // Reactions 0, 5, 6, 9, 13 and 7 pass a position snapshot; the other cases pass
                // the transform itself.
                raObj.TakeReaction(source, transform.position, enhance);
                break;
            }
            case 5: {
                retStatus = 0;
                raObj.TakeReaction(source, transform.position, enhance);
                break;
            }
            case 6: {
                retStatus = 0;
                raObj.TakeReaction(source, transform.position, enhance);
                break;
            }
            // ========================================================
            case 9: {
                retStatus = 0;
                raObj.TakeReaction(source, transform.position, enhance);
                break;
            }
            case 13: {
                retStatus = 0;
                raObj.TakeReaction(source, transform.position, enhance);
                break;
            }
            case 7: {
                retStatus = 0;
                raObj.TakeReaction(source, transform.position, enhance);
                break;
            }
            // ========================================================
            case 1: {
                retStatus = 0;
                raObj.TakeReaction(source, transform, enhance);
                physicStatus.ImposeStatus(PhysicsStateConfigs.P_STAT_FREEZE);
                break;
            }
            case 2: {
                retStatus = 4;
                raObj.TakeReaction(source, transform, enhance);
                physicStatus.ImposeStatus(PhysicsStateConfigs.P_STAT_SLOW);
                break;
            }
            case 3: {
                retStatus = 0;
                raObj.TakeReaction(source, transform, enhance);
                
                // Base damage scales with enhance; a multiplier of 1.5 would give 15. ELEMENT_NONE
                // sends it down TakeDamage's physic path, so no element is applied again.
                float dmg = 10f * ElementConfig.GetReactionMultiplier(enhance);
                // TakeDamage checks IsAlive and CanGetDamage itself, so this adds nothing on a
                // dead character.
                TakeDamage(ElementConfig.ELEMENT_NONE, enhance, dmg, GlobalConfigs.ENUM_DAMAGE_SOURCE_REACTION);
                
                physicStatus.ImposeStatus(PhysicsStateConfigs.P_STAT_ROOTED);
                break;
            }
            // ========================================================
            case 4: {
                retStatus = 0;
                raObj.TakeReaction(source, transform, enhance);
                physicStatus.ImposeStatus(PhysicsStateConfigs.P_STAT_WEAKNESS);
                break;
            }
            case 8: {
                retStatus = 0;
                raObj.TakeReaction(source, transform, enhance);
                
                float dmg = 25f * ElementConfig.GetReactionMultiplier(enhance);
                // This passes a numeric element rather than ELEMENT_NONE; TakeDamage routes any
                // element that differs from ELEMENT_NONE through the magic path, where it can
                // reach both buffers again.
                TakeDamage(5, enhance, dmg, GlobalConfigs.ENUM_DAMAGE_SOURCE_REACTION);
                
                physicStatus.ImposeStatus(PhysicsStateConfigs.P_STAT_DEFENDLESS);
                break;
            }
            // ========================================================
            case 10: {
                retStatus = 2;
                raObj.TakeReaction(source, transform, enhance);
                
                float dmg = 50f * ElementConfig.GetReactionMultiplier(enhance);
                TakeDamage(2, enhance, dmg, GlobalConfigs.ENUM_DAMAGE_SOURCE_REACTION);
                
                // The only case that removes a status instead of imposing one.
                physicStatus.RemoveStatus(PhysicsStateConfigs.P_STAT_FREEZE);
                break;
            }
            // ========================================================
            case 11: {
                retStatus = 0;
                raObj.TakeReaction(source, transform, enhance);
                
                float dmg = 25f * ElementConfig.GetReactionMultiplier(enhance);
                TakeDamage(ElementConfig.ELEMENT_NONE, enhance, dmg, GlobalConfigs.ENUM_DAMAGE_SOURCE_REACTION);
                
                physicStatus.ImposeStatus(PhysicsStateConfigs.P_STAT_DEFENDLESS);
                break;
            }
            // ========================================================
            case 12: {
                retStatus = 4;
                raObj.TakeReaction(source, transform, enhance);
                physicStatus.ImposeStatus(PhysicsStateConfigs.P_STAT_FIXED);
                break;
            }
            // ========================================================
        }
        return retStatus;
    }

    /// <summary>
    /// apply physic status.
    /// </summary>
    /// <param name="status">The status type needs to apply.</param>
    protected virtual void ImposePhysicStatus(int status) {
        // status must be a valid index into physicStatusNameList. Status 0 starts DOT 0, status 3
        // starts DOT 2, status 4 starts DOT 3 and status 5 starts DOT 1, each with value 5.
        // FinishPhysicStatus removes the same DOT types.
        DispatchStatusInfo(status, PhysicsStateConfigs.physicStatusNameList[status]);
        switch (status) {
            case 0: {
                dotBuffer.ImposeDOT(0, 5f);
                break;
            }
            case 2: {
                // Statuses 2, 3 and 6 clear any imposed force through ImposeForce with a zero
                // direction and value.
                ImposeForce(Vector2.zero, 0);
                
                ShowStunEffect();
                break;
            }
            case 3: {
                dotBuffer.ImposeDOT(2, 5f);
                ImposeForce(Vector2.zero, 0);
                
                if (animatorStateMachine != null) {
                    // Statuses 3 and 6 freeze animation; FinishPhysicStatus restores speed 1 only
                    // when physicStatus.CheckCanAnimate() allows it.
                    animatorStateMachine.Animator.speed = 0;
                }
                break;
            }
            case 4: {
                dotBuffer.ImposeDOT(3, 5f);
                break;
            }
            case 5: {
                dotBuffer.ImposeDOT(1, 5f);
                GetImmobile();
                break;
            }
            case 6: {
                ImposeForce(Vector2.zero, 0);

                if (animatorStateMachine != null) {
                    animatorStateMachine.Animator.speed = 0;
                }
                break;
            }
        }
    }

    protected virtual void ShowStunEffect() {
        // Built once: parented, placed one unit up, then stopped, so the first show starts play
        // the same way every later one does.
        if (stunEffect == null) {
            GameObject node = GameSystem.CreateObject(new ResourceURI("StunEffect"));
            node.transform.localScale = Vector3.one;
            node.transform.SetParent(transform);
            node.transform.localPosition = new Vector3(0, 1);

            stunEffect = node.GetComponent<ParticleController>();
            stunEffect.StopPlay();
        }
        stunEffect.StartPlay();
    }

    protected virtual void HideStunEffect() {
        // Stops play but keeps the object for reuse by ShowStunEffect.
        stunEffect.StopPlay();
    }

    /// <summary>
    /// update the DOT buffer value.
    /// </summary>
    /// <param name="type">The type of element needs to update.</param>
    /// <param name="dmg">The damage value needs to apply.</param>
    protected virtual void UpdateDOTBuffer(int type, float dmg) {
        // DOT type 0 deals magic damage with element 3 and type 2 with element 2; types 1 and 3
        // deal physic damage, all with source 6. These calls skip TakeDamage, so there are no
        // shield or immunity checks and no element is applied. Ticks only arrive while alive,
        // because the buffer is advanced only then.
        switch (type) {
            case 0: {
                ApplyMagicDamage(3, dmg, 6);
                break;
            }
            case 1: {
                GetImmobile();
                ApplyPhysicDamage(dmg, 6);
                break;
            }
            case 2: {
                ApplyMagicDamage(2, dmg, 6);
                break;
            }
            case 3: {
                ApplyPhysicDamage(dmg, 6);
                break;
            }
        }
    }

    /// <summary>
    /// remove physic status.
    /// </summary>
    /// <param name="status">The status type needs to remove.</param>
    protected virtual void FinishPhysicStatus(int status) {
        // Mirrors ImposePhysicStatus case by case; any status with no case is ignored on removal.
        switch (status) {
            case 0: {
                dotBuffer.RemoveDOT(0);
                break;
            }
            case 2: {
                HideStunEffect();
                break;
            }
            case 3: {
                dotBuffer.RemoveDOT(2);
                if (animatorStateMachine != null && physicStatus.CheckCanAnimate()) {
                    animatorStateMachine.Animator.speed = 1;
                }
                break;
            }
            case 4: {
                dotBuffer.RemoveDOT(3);
                break;
            }
            case 5: {
                dotBuffer.RemoveDOT(1);
                break;
            }
            case 6: {
                if (animatorStateMachine != null && physicStatus.CheckCanAnimate()) {
                    animatorStateMachine.Animator.speed = 1;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Identity hooks that subclasses can override to scale incoming damage.
    /// </summary>
    protected virtual float MagicDamageMultiplier(int element, float dmg) {
        return dmg;
    }

    protected virtual float PhysicDamageMultiplier(float dmg) {
        return dmg;
    }

    public virtual bool GetAlive() {
        return IsAlive;
    }

    /// <summary>
    /// The overridable gate that TakeDamage checks alongside IsAlive.
    /// </summary>
    public virtual bool CanGetDamage() { return true; }

    public virtual float GetSize() {
        // The diameter from the collider's local radius, so 0.4 gives 0.8; transform scale is not
        // included.
        return characterCollider.radius * 2;
    }

    /// <summary>
    /// process character hit by injurer.
    /// </summary>
    /// <param name="weaponType">the weapon type.</param>
    /// <param name="element">the element type.</param>
    public void TakeHit(int weaponType, int element, bool hasSound = true) {
        // Plays effects and sounds only, and never changes health. Close hits check the magic
        // shield first, and only for elemental hits, then the physic shield; only an unshielded
        // body hit broadcasts the attack pause.
        if (WeaponConfig.CheckCloseWeapon(weaponType)) {
            string hitSoundName = string.Empty;
            if (element != ElementConfig.ELEMENT_NONE && CheckMagicShield()) {
                closeHitRes.resPath = string.Empty;
                hitSoundName = "MagicShieldHit";
            } else if (CheckPhysicShield()) {
                closeHitRes.resPath = "CloseSlashHitSpark";
                hitSoundName = GlobalConfigs.GetSlashHitWallAudio(weaponType);
            } else {
                closeHitRes.resPath = "CloseHitCommon";
                hitSoundName = GlobalConfigs.GetSlashHitBodyAudio(weaponType);
                GameSystem.BroadcastAttackPause();
            }

            // Only physic-shield and body hits spawn an effect; a magic-shield hit clears the path.
            if (closeHitRes.resPath.HasData()) {
                // The effect appears at the character's world position but is not parented, so it
                // stays put when the character moves.
                GameObject node = GameSystem.CreateObject(closeHitRes);
                node.transform.position = transform.position;
                ParticleController pComp = node.GetComponent<ParticleController>();
                // Marked to auto-destroy, so the hit effect is not kept or reused.
                pComp.SetupAutoDestory();
                pComp.StartPlay();
            }

            // hasSound false suppresses only the sound; the effect and the pause still happen.
            if (hasSound && hitSoundName.HasData()) {
                GameSystem.PlaySFX(hitSoundName);
            }
        } else if (WeaponConfig.CheckGunWeapon(weaponType)) {
            // Gun hits only pick a sound from the shield state, with the same magic-then-physic
            // priority as close hits.
            string hitSoundName = string.Empty;
            if (element != ElementConfig.ELEMENT_NONE && CheckMagicShield()) {
                hitSoundName = "BulletHitShield";
            } else if (CheckPhysicShield()) {
                hitSoundName = "BulletHitMetal";
            } else {
                hitSoundName = "BulletHitBody";
            }

            if (hasSound && hitSoundName.HasData()) {
                GameSystem.PlaySFX(hitSoundName);
            }
        } else if (WeaponConfig.CheckMagicShootWeapon(weaponType)) {
            string hitSoundName = string.Empty;
            // Magic projectiles ignore the physic shield.
            if (element != ElementConfig.ELEMENT_NONE && CheckMagicShield()) {
                hitSoundName = "BulletHitShield";
            } else {
                hitSoundName = "MagicHit";
            }

            if (hasSound && hitSoundName.HasData()) {
                GameSystem.PlaySFX(hitSoundName);
            }
        } else {
            // These remaining types ignore shields entirely. The claw plays its sound, spawns an
            // effect and pauses; barlog arm and abyss sword only pause.
            if (weaponType == WeaponConfig.WEAPON_TYPE_CERBERUS_CLAW) {
                GameSystem.PlaySFX("SpikeContact");

                // Overwrites the shared closeHitRes path.
                closeHitRes.resPath = "CloseHitCommon";
                GameObject node = GameSystem.CreateObject(closeHitRes);
                node.transform.position = transform.position;
                ParticleController pComp = node.GetComponent<ParticleController>();
                pComp.SetupAutoDestory();
                pComp.StartPlay();

                GameSystem.BroadcastAttackPause();
            } else if (weaponType == WeaponConfig.WEAPON_TYPE_BARLOG_ARM) {
                GameSystem.BroadcastAttackPause();
            } else if (weaponType == WeaponConfig.WEAPON_TYPE_ABYSS_SWORD) {
                GameSystem.BroadcastAttackPause();
            }
        }
    }

    /// <summary>
    /// process character taking damage.
    /// </summary>
    /// <param name="element">the element type of damage.</param>
    /// <param name="enhance">the enhance level of element.</param>
    /// <param name="dmg">the damage amount.</param>
    /// <param name="source">the damage source.</param>
    public virtual void TakeDamage(int element, int enhance, float dmg, int source) {
        // ELEMENT_NONE always goes to physic damage, even behind a magic shield.
        if (IsAlive && CanGetDamage()) {
            if (element != ElementConfig.ELEMENT_NONE) {
                if (CheckMagicShield()) {
                    // An immune element deals no damage but still reaches the re-check below.
                    if (CheckElementImmune(element)) {
                        DispatchCommonInfo("免疫");
                    } else {
                        ApplyMagicDamage(element, dmg, source);
                    }

                    // Re-checks after the damage, so a hit that breaks the shield also applies its
                    // element, while a hit the shield survives applies none.
                    if (!CheckMagicShield()) {
                        ApplyMagicElement(element, enhance, source);
                    }
                } else {
                    ApplyMagicDamage(element, dmg, source);
                    ApplyMagicElement(element, enhance, source);
                }
            } else {
                ApplyPhysicDamage(dmg, source);
            }
        }
    }

    /// <summary>
    /// check the magic element passed to defender is immunity or not.
    /// </summary>
    /// <param name="element">The magic element check.</param>
    protected abstract bool CheckElementImmune(int element);

    protected virtual void ApplyMagicElement(int element, int enhance, int source) {
        // elementBuffer receives the element before physicStatus, so any reaction it triggers runs
        // first.
        elementBuffer.ImposeElement(element, enhance, source);
        physicStatus.ImposeElement(element, enhance, source);
    }

    /// <summary>
    /// apply magic damage to character.
    /// </summary>
    /// <param name="element">the magic element.</param>
    /// <param name="dmg">the damage amount value.</param>
    protected abstract void ApplyMagicDamage(int element, float dmg, int source);

    /// <summary>
    /// apply physic damage to character.
    /// </summary>
    /// <param name="dmg">the damage amount value.</param>
    protected abstract void ApplyPhysicDamage(float dmg, int source);

    protected abstract void ChangeMagicShield(float value);

    protected abstract void ChangePhysicShield(float value);
    
    protected abstract void ChangeHealth(float value);
    /// <summary>
    /// Applies instant kill to character body.
    /// </summary>
    /// <param name="src">The object apply the instant kill effect.</param>
    /// <param name="info">The information of object apply the instant kill effect.</param>
    public abstract void InstantKill(GameObject src, string info);

    public virtual void SlowDown(float rate) {
        // Replaces the ratio rather than stacking it, so after several calls only the last rate
        // applies.
        characterSlowDownRatio = rate;
    }

    public virtual void SlowRecover() {
        characterSlowDownRatio = 1f;
    }

    public virtual Vector2 GetCoordinate() {
        // Reads the rigidbody position, which can differ from transform.position between physics
        // steps.
        return characterRigid.position;
    }

    /// <summary>
    /// impose force to character.
    /// </summary>
    /// <param name="dir">The direction of force.</param>
    /// <param name="force">The force value.</param>
    public abstract void ImposeForce(Vector2 dir, float force);

    public abstract bool CheckPhysicShield();

    public abstract bool CheckMagicShield();

    public virtual void ImposeStatus(int status) {
        // Delegates to physicStatus, so effects come back through ImposePhysicStatus.
        physicStatus.ImposeStatus(status);
    }

    public virtual void StatusRecover() {
        // The heal effect is built once and scaled to 2 after parenting. Here the method only
        // plays the effect and a sound, with no status change.
        if (healEffect == null) {
            GameObject node = GameSystem.CreateObject(new ResourceURI("HealEffect"));
            node.transform.localScale = Vector3.one;
            node.transform.SetParent(transform);
            node.transform.localPosition = new Vector3(0, 0.2f);
            node.transform.localScale = Vector3.one * 2f;

            healEffect = node.GetComponent<ParticleController>();
            healEffect.StopPlay();
        }
        healEffect.StartPlay();
        GameSystem.PlaySFX("HealingSound");
    }
}
