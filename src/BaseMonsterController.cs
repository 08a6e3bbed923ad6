/*
 * Abstract base for enemy monsters: it wires a five-state machine (idle, move, immobile,
 * manipulate, dead) driven by triggers, and routes incoming damage through shields before health.
 * PreloadCharacter finds the value bars and sets the weapon mask, which SetupMonsterBaseData later
 * hands to the weapon it builds, so preload must run first. OnMachineStart declares the states and
 * registers the monster with the stage's enemy registry, and OnLazyLoad hooks the death animation
 * and starts the machine. Each frame CharacterUpdate ticks the weapon and refreshes the bars, and
 * fires BeKill once health reaches zero. Death then runs from the dead state to the end of the
 * animation, a particle effect, resource drops and finally Destroy.
 */
using System;
using DG.Tweening;
using SeldaDex;
using SeldaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

// ********************************
// 怪物控制器：所有怪物的基础行为实现，怪物动画继承自此类。
// 通过GameSystem分发角色反馈信息。
// ********************************
public abstract class BaseMonsterController : BaseCharacterController, IOperate, IOperateQuery
{
    /// <summary>
    /// 怪物的状态枚举。
    /// </summary>
    public enum MonsterState
    {
        /// <summary>
        /// Idle is the entry state set by SetupEntryState; Dead is terminal because it grants no
        /// transitions.
        /// </summary>
        Idle,
        Move,
        Immobile,
        Manipulate,
        Dead
    }

    /// <summary>
    /// 怪物状态转换用的触发器枚举。
    /// </summary>
    public enum MonsterTrigger
    {
        /// <summary>
        /// BeKill is granted from every state except Dead, so any living monster can be killed from
        /// whatever it is doing.
        /// </summary>
        StartMove,
        StopMove,
        GetImmobile,
        DoneImmobile,
        GetManipulate,
        DoneManipulate,
        BeKill
    }

    //怪物形象对象
    public GameObject characterAvatar;
    //武器节点
    public Transform weaponRoot;

    //角色管理器
    protected StageCharacterManager characterManager;
    //生命条
    protected ValueBar healthBar;
    //物理属性条
    protected ValueBar physicBar;
    //魔法属性条
    protected ValueBar magicBar;

    //怪物数据
    protected MonsterData monster;
    //武器数据
    protected WeaponData weapon;
    //武器实现对象
    protected BaseWeapon weaponImp;
    //武器动画对象
    protected WeaponAnimController weaponController;
    //预攻击状态
    protected bool isPreAtk;

    /// <summary>
    /// 怪物攻击方法，不同的怪物攻击方式不同。
    /// </summary>
    /// <param name="target">攻击目标位置</param>
    public abstract void Attack(Vector2 target);

    /// <summary>
    /// 预加载方法：完成怪物的基础数据准备等。
    /// </summary>
    protected override void PreloadCharacter()
    {
        // Bars are looked up by child name; UpdateCharacterValueBar writes to all three every
        // frame.
        healthBar = this.FindComponent<ValueBar>("HealthBar");
        physicBar = this.FindComponent<ValueBar>("PhysicBar");
        magicBar = this.FindComponent<ValueBar>("MagicBar");

        // Starts facing right, which matches flipX being false in UpdateMonsterFacing.
        characterFaceDir = Vector2.right;
        // The mask is passed to the weapon in SetupMonsterBaseData, so it must be set before that
        // call.
        weaponMask = LayerMask.GetMask("StageStructure", "StageObject", "Player");
    }

    //**********状态机相关方法**********

    /// <summary>
    /// 开始调用状态机方法。
    /// </summary>
    protected override void OnMachineStart()
    {
        SetupState(MonsterState.Idle)
            .Grant(MonsterState.Move, MonsterTrigger.StartMove)
            .Grant(MonsterState.Immobile, MonsterTrigger.GetImmobile)
            .Grant(MonsterState.Manipulate, MonsterTrigger.GetManipulate)
            .Grant(MonsterState.Dead, MonsterTrigger.BeKill)
            .OnEntry(EnterIdle)
            .OnUpdate(UpdateIdle);

        SetupState(MonsterState.Move)
            .Grant(MonsterState.Idle, MonsterTrigger.StopMove)
            .Grant(MonsterState.Immobile, MonsterTrigger.GetImmobile)
            .Grant(MonsterState.Manipulate, MonsterTrigger.GetManipulate)
            .Grant(MonsterState.Dead, MonsterTrigger.BeKill)
            .OnEntry(EnterMove)
            .OnUpdate(UpdateMove);

        // Manipulate has no route to Move: it leaves only to Idle, Immobile or Dead, and movement
        // resumes from Idle.
        SetupState(MonsterState.Manipulate)
            .Grant(MonsterState.Idle, MonsterTrigger.DoneManipulate)
            .Grant(MonsterState.Immobile, MonsterTrigger.GetImmobile)
            .Grant(MonsterState.Dead, MonsterTrigger.BeKill)
            .OnEntry(EnterManipulate)
            .OnUpdate(UpdateManipulate);

        // Immobile also returns through Idle; UpdateIdle then switches to Move on the next update
        // if a move direction has been set.
        SetupState(MonsterState.Immobile)
            .Grant(MonsterState.Idle, MonsterTrigger.DoneImmobile)
            .Grant(MonsterState.Manipulate, MonsterTrigger.GetManipulate)
            .Grant(MonsterState.Dead, MonsterTrigger.BeKill)
            .OnEntry(EnterImmobile)
            .OnUpdate(UpdateImmobile);

        // No Grant calls, so once dead no trigger leads anywhere else.
        SetupState(MonsterState.Dead)
            .OnEntry(EnterDead)
            .OnUpdate(UpdateDead);

        SetupEntryState(MonsterState.Idle);

        // Registered by instance id; Release removes it with the same key.
        characterManager =
            ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
        characterManager.RegisterEnemyCharacter(gameObject.GetInstanceID(), gameObject);
    }
    protected override void OnLazyLoad()
    {
        base.OnLazyLoad();
        // Ties the death effect to leaving the die animation state; this hook is added before
        // StartMachine runs.
        animatorStateMachine.RegisterStateExitMethod(dieStateAnimator, ActivateDeathEffect);

        StartMachine();
    }
    protected override void CharacterUpdate()
    {
        // Any slow-down status halves movement, for example speed 4 moves at an effective 2.
        characterMoveSpeedRatio = physicStatus.CheckSlowDown() ? 0.5f : 1f;

        // The weapon is ticked in every state, including while immobile or manipulated.
        weaponImp.UpdateWeapon(Time.deltaTime);
        UpdateCharacterValueBar();
    }

    /// <summary>
    /// 更新角色的属性条。
    /// </summary>
    private void UpdateCharacterValueBar()
    {
        var percentage = monster.monsterProperty.physicShield.GetPercentage();
        physicBar.ChangeValue(percentage);
        percentage = monster.monsterProperty.magicShield.GetPercentage();
        magicBar.ChangeValue(percentage);
        percentage = monster.monsterProperty.healthMeter.GetPercentage();
        healthBar.ChangeValue(percentage);
        // Colour bands by health fraction: 0.8 and up is green, 0.35 up to 0.8 is yellow, below
        // 0.35 is red; for example 0.5 gives yellow.
        if (percentage >= 0.8f)
        {
            healthBar.ChangeColor(GlobalConfigs.HEALTH_BAR_GREEN);
        }
        else if (percentage >= 0.35f)
        {
            healthBar.ChangeColor(GlobalConfigs.HEALTH_BAR_YELLOW);
        }
        else
        {
            healthBar.ChangeColor(GlobalConfigs.HEALTH_BAR_RED);
        }

        // This check runs every frame, so BeKill keeps firing while health is zero; in Dead there
        // is no granted transition for it.
        if (monster.monsterProperty.healthMeter.GetPercentage() == 0)
        {
            FireTrigger(MonsterTrigger.BeKill);
        }
    }

    /// <summary>
    /// 怪物朝向设置为指定方向。
    /// </summary>
    /// <param name="dir">朝向方向</param>
    protected virtual void UpdateMonsterFacing(Vector2 dir)
    {
        characterFaceDir = dir.normalized;
        // The sign of the dot product is the sign of the x component, e.g. (-0.3, 1) flips the
        // sprite, while straight up (0, 1) gives 0 and stays unflipped.
        var dotFlip = Vector2.Dot(characterFaceDir, Vector2.right);
        var weaponScale = Vector3.one;
        if (dotFlip >= 0f)
        {
            characterAvatar.GetComponent<SpriteRenderer>().flipX = false;
            weaponScale.x = 1f;
        }
        else
        {
            characterAvatar.GetComponent<SpriteRenderer>().flipX = true;
            weaponScale.x = -1f;
        }

        // A negative x scale mirrors the whole weapon subtree so it stays on the side the monster
        // faces.
        weaponRoot.localScale = weaponScale;

        // Receives the normalized direction; the base hook does nothing and subclasses may
        // override it.
        UpdateMonsterSlash(characterFaceDir);
    }

    /// <summary>
    /// 更新怪物武器指示条方比。
    /// </summary>
    /// <param name="dir">朝向方向</param>
    protected virtual void UpdateMonsterSlash(Vector2 dir)
    {
        return;
    }

    //状态机状态方法
    protected virtual void EnterIdle()
    {
        // Clearing the direction means that after leaving Immobile or Manipulate the monster stays
        // idle until Move is called again, instead of reusing a stale direction.
        characterMoveDir = Vector2.zero;
        animatorStateMachine.Animator.SetBool(hashWalkMarkAnimator, false);
        animatorStateMachine.Animator.SetBool(hashDizzyMarkAnimator, false);
    }
    protected virtual void UpdateIdle()
    {
        // Move only sets characterMoveDir; the state follows it here and in UpdateMove.
        if (characterMoveDir != Vector2.zero)
        {
            FireTrigger(MonsterTrigger.StartMove);
        }
    }
    protected virtual void EnterMove()
    {
        animatorStateMachine.Animator.SetBool(hashWalkMarkAnimator, true);
    }
    protected virtual void UpdateMove()
    {
        if (characterMoveDir == Vector2.zero)
        {
            FireTrigger(MonsterTrigger.StopMove);
        }
    }
    protected virtual void EnterImmobile()
    {
        // Both direction and speed are zeroed so nothing carries over from a move or a knockback.
        characterMoveDir = Vector2.zero;
        characterMoveSpeed = 0f;
        animatorStateMachine.Animator.SetBool(hashDizzyMarkAnimator, true);
    }
    protected virtual void UpdateImmobile()
    {
        // Stays immobile until the physic status allows operation again.
        if (physicStatus.CheckCanOperate())
        {
            FireTrigger(MonsterTrigger.DoneImmobile);
        }
    }
    protected virtual void EnterManipulate()
    {
        // The knockback reuses normal movement: the impose direction and force set by ImposeForce
        // become the move direction and speed.
        characterMoveDir = imposeForceDir;
        characterMoveSpeed = imposeForceValue;
        // The timer is restarted on every entry so each knockback decays over its full duration.
        manipulateTimer.ResetTimer();
        InteruptAttack();
        animatorStateMachine.Animator.SetBool(hashDizzyMarkAnimator, true);
    }
    protected virtual void UpdateManipulate()
    {
        manipulateTimer.UpdateTimer(Time.deltaTime);
        if (!manipulateTimer.Done)
        {
            // Speed decays linearly to zero; with force 10 and the timer 40% done, speed is 6.
            characterMoveSpeed = Mathf.Lerp(imposeForceValue, 0f, manipulateTimer.GetPercentage());
            return;
        }

        // After the knockback ends, the monster goes to Idle if it can act, otherwise to Immobile.
        if (physicStatus.CheckCanOperate())
        {
            FireTrigger(MonsterTrigger.DoneManipulate);
        }
        else
        {
            FireTrigger(MonsterTrigger.GetImmobile);
        }
    }
    protected virtual void EnterDead()
    {
        characterMoveDir = Vector2.zero;
        InteruptAttack();
        animatorStateMachine.Animator.SetBool(hashDeadMarkAnimator, true);
        // IsAlive false makes CanOperate, CanAttack and IsAttack return false from here on.
        IsAlive = false;
        // Turning off rigidbody simulation removes the body from physics, so it no longer collides
        // or moves.
        characterRigid.simulated = false;
        // isDying gates ActivateDeathEffect, which runs when the die animation state exits.
        isDying = true;
    }
    protected virtual void UpdateDead()
    {
        return;
    }

    //玩家操作方法
    protected override void GetImmobile()
    {
        FireTrigger(MonsterTrigger.GetImmobile);
    }

    /// <summary>
    /// 打断攻击方法。
    /// </summary>
    protected virtual void InteruptAttack()
    {
        isPreAtk = false;
    }

    /// <summary>
    /// 安装怪物的基础数据。
    /// </summary>
    /// <param name="data">怪物的数据对象</param>
    /// <param name="level">怪物的等级</param>
    public void SetupMonsterBaseData(MonsterBaseData data, int level)
    {
        monster = new MonsterData(data, level);
        weapon = new WeaponData();
        weapon.weaponType = data.monsterWeapon.weaponType;
        weapon.weaponElement = data.monsterWeapon.weaponElement;
        weapon.weaponElement = data.monsterWeapon.weaponElement;

        // CreateWeaponImp reads weapon.weaponType, so the weapon data is filled in before this
        // call.
        weaponImp = CreateWeaponImp();
        weaponImp.SetupMask(weaponMask);
        weaponImp.SetupWeapon(weapon.weaponElement, monster.monsterLevel, monster.monsterProperty.magicEnhance);
        // The shield resource name is the prefix followed by the shield element number, e.g.
        // element 3 gives "MagicShield_3".
        magicShieldRes.resPath = string.Format("{0}{1}", "MagicShield_", monster.monsterProperty.shieldElement);
        // Shield and weapon control creation are handed to ExecuteNext rather than called here.
        ExecuteNext(GenerateMagicShield);
        ExecuteNext(GenerateWeaponControls);
    }

    /// <summary>
    /// 得到武器图片，不同的类型只有重载才能实现。
    /// </summary>
    /// <param name="type">武器类型</param>
    /// <returns>返回对应的武器图片</returns>
    protected virtual Sprite GetWeaponAvatar(int type)
    {
        return null;
    }

    /// <summary>
    /// 生成武器实现。生成与武器类型相对应的武器实现对象。
    /// </summary>
    /// <returns>武器的实现对象</returns>
    protected BaseWeapon CreateWeaponImp()
    {
        // Each weapon type maps to its own weapon class and a fixed float argument; any type not
        // listed returns null.
        switch (weapon.weaponType)
        {
            case WeaponType.SWORD:
                return new WeaponSword(gameObject, 0.8f);
            case WeaponType.CLAYMORE:
                return new WeaponClaymore(gameObject, 1.2f);
            case WeaponType.POLEARM:
                return new WeaponPolearm(gameObject, 1.6f);
            case WeaponType.HAMMER:
                return new WeaponHammer(gameObject, 1.6f);
            case WeaponType.SEMIGUN:
                return new WeaponSemigun(gameObject, 1.2f);
            case WeaponType.AUTOGUN:
                return new WeaponAutogun(gameObject, 0.6f);
            case WeaponType.SHOTGUN:
                return new WeaponShotgun(gameObject, 1.6f);
            case WeaponType.GRENADE:
                return new WeaponGrenade(gameObject, 1.4f);
            case WeaponType.HANDWAND:
                return new WeaponHandwand(gameObject, 0.8f);
            case WeaponType.MAGEWAND:
                return new WeaponMagewand(gameObject, 0.8f);
            case WeaponType.STAVES:
                return new WeaponStaves(gameObject, 1.2f);
            case WeaponType.LONGWAND:
                return new WeaponLongwand(gameObject, 1.6f);
            case WeaponType.CERBERUS:
                return new WeaponCerberusClaw(gameObject, 0.5f);
            case WeaponType.BARLOG:
                return new WeaponBarlogArm(gameObject, 2.2f);
            case WeaponType.ABYSS_CLAW:
                return new WeaponAbyssClaw(gameObject, 1.2f);
            case WeaponType.ABYSS_SWORD:
                return new WeaponAbyssSword(gameObject, 1.8f);
            default:
                return null;
        }
    }

    /// <summary>
    /// 得到武器的准备时间。指得是武器挥舞指示器运动的时间。
    /// </summary>
    /// <param name="type">武器类型</param>
    /// <returns>武器挥舞时间</returns>
    protected float GetWeaponIndicatorDelay(int type)
    {
        // Types not listed in the switch keep 0.5; for example SWORD gives 0.6 and LONGWAND 1.6.
        var delay = 0.5f;
        switch (type)
        {
            case WeaponType.SWORD:
                delay = 0.6f;
                break;
            case WeaponType.CLAYMORE:
                delay = 0.8f;
                break;
            case WeaponType.POLEARM:
                delay = 1.0f;
                break;
            case WeaponType.HAMMER:
                delay = 1.0f;
                break;
            case WeaponType.SEMIGUN:
                delay = 0.8f;
                break;
            case WeaponType.AUTOGUN:
                delay = 0.6f;
                break;
            case WeaponType.SHOTGUN:
                delay = 1.0f;
                break;
            case WeaponType.GRENADE:
                delay = 1.2f;
                break;
            case WeaponType.HANDWAND:
                delay = 0.8f;
                break;
            case WeaponType.MAGEWAND:
                delay = 0.8f;
                break;
            case WeaponType.STAVES:
                delay = 1.2f;
                break;
            case WeaponType.LONGWAND:
                delay = 1.6f;
                break;
            case WeaponType.CERBERUS:
                delay = 0.4f;
                break;
            case WeaponType.BARLOG:
                delay = 1.2f;
                break;
            case WeaponType.ABYSS_SWORD:
                delay = 0.8f;
                break;
            case WeaponType.ABYSS_CLAW:
                delay = 0.8f;
                break;
        }

        return delay;
    }

    /// <summary>
    /// 得到武器的实现对象。
    /// </summary>
    /// <returns></returns>
    protected virtual IWeapon GetCurrentWeapon()
    {
        // The element is reapplied on every query, so a change to weapon.weaponElement reaches the
        // weapon the next time it is fetched.
        weaponImp.ChangeElement(weapon.weaponElement);
        return weaponImp;
    }

    //怪物操作接口实现

    public virtual Vector2 GetPosition()
    {
        return characterRigid.position;
    }
    public virtual Vector2 GetFaceDirection()
    {
        return characterFaceDir;
    }
    public virtual float GetMoveSpeed()
    {
        return monster.monsterProperty.moveSpeed;
    }
    public virtual void Move(Vector2 dir, float speed)
    {
        characterMoveDir = dir;
        characterMoveSpeed = speed;
    }
    public virtual void StopMove()
    {
        characterMoveDir = Vector2.zero;
        characterMoveSpeed = 0f;
    }

    public virtual bool CanOperate()
    {
        // This returns false before the machine has a current state, during knockback, after
        // death, and while physic status forbids acting.
        return CurrentState != null &&
               !CurrentState.Equals(MonsterState.Manipulate) &&
               IsAlive &&
               physicStatus.CheckCanOperate();
    }
    public virtual void StopAttack()
    {
        InteruptAttack();
    }
    public virtual bool CanAttack()
    {
        // Also consults the weapon's readiness through GetCurrentWeapon, which reapplies the
        // element first.
        return IsAlive && GetCurrentWeapon().Ready();
    }

    public virtual bool IsMove()
    {
        return CurrentState.Equals(MonsterState.Move);
    }
    
    public virtual bool IsAttack()
    {
        // isPreAtk is cleared by InteruptAttack, which runs on manipulate, on death and from
        // StopAttack.
        return IsAlive && isPreAtk;
    }
    public virtual int GetWeaponType()
    {
        return weapon.weaponType;
    }
    public virtual int GetWeaponElement()
    {
        return weapon.weaponElement;
    }
    public virtual float GetHealthPercetage()
    {
        return monster.monsterProperty.healthMeter.GetPercentage();
    }

    public override void ImposeForce(Vector2 dir, float force)
    {
        // Direction and force are stored before the trigger because EnterManipulate reads them
        // when the transition happens.
        imposeForceDir = dir;
        imposeForceValue = force;
        FireTrigger(MonsterTrigger.GetManipulate);
    }
    public override bool CheckPhysicShield()
    {
        // A shield counts as up while its current value is above zero; at exactly 0 damage goes to
        // health.
        return monster.monsterProperty.physicShield.currentValue > 0.0f;
    }
    public override bool CheckMagicShield()
    {
        return monster.monsterProperty.magicShield.currentValue > 0.0f;
    }
    protected override bool CheckElementImmune(int element)
    {
        // Immunity applies only to the element that matches the shield element.
        return element == monster.monsterProperty.shieldElement;
    }
    protected override void ChangeMagicShield(float value)
    {
        monster.monsterProperty.magicShield.ChangeCurrentValue(value);
    }
    protected override void ChangePhysicShield(float value)
    {
        monster.monsterProperty.physicShield.ChangeCurrentValue(value);
    }
    protected override void ChangeHealth(float value)
    {
        monster.monsterProperty.healthMeter.ChangeCurrentValue(value);
    }
    protected override float MagicDamageMultiplier(int element, float dmg)
    {
        var magicResist = monster.monsterProperty.magicResist;
        // Damage is divided by 1 + 0.1 × resist; resist 10 halves it, so 100 becomes 50, and
        // resist 0 leaves it unchanged.
        return 1f / (0.1f * magicResist + 1f) * dmg;
    }
    protected override void ApplyMagicDamage(int element, float dmg, int source)
    {
        if (CheckMagicShield())
        {
            var shieldElement = monster.monsterProperty.shieldElement;
            var relation = GameSystem.Instance.persistData.GetElementRelation(shieldElement, element);
            var v = MagicDamageMultiplier(element, dmg);
            // A relation of 1 doubles shield damage, -1 halves it, and any other value leaves it
            // as is; e.g. 100 damage with resist 0 and relation 1 takes 200 off the shield.
            if (relation != -1)
            {
                if (relation == 1)
                {
                    v *= 2f;
                }
            }
            else
            {
                v /= 2f;
            }

            // Shield hits are not dispatched or broadcast as damage; only health damage is
            // reported.
            ChangeMagicShield(-v);
            UpdateMagicShield();
        }
        else
        {
            var v = MagicDamageMultiplier(element, dmg);
            ChangeHealth(-v);
            DispatchDamageInfo(element, v);
            // The source id goes to the global broadcast together with the already reduced amount.
            GameSystem.BroadcastMonsterDamageInfo(v, source);
        }
    }
    protected override float PhysicDamageMultiplier(float dmg)
    {
        var physicResist = monster.monsterProperty.physicResist;
        // Same reduction curve as magic damage, using physical resist.
        return 1.0f / (0.1f * physicResist + 1.0f) * dmg;
    }
    protected override void ApplyPhysicDamage(float dmg, int source)
    {
        if (CheckPhysicShield())
        {
            var w = PhysicDamageMultiplier(dmg);
            // The shield takes 80% of the reduced damage; with resist 5, 100 damage becomes 100 /
            // 1.5 ≈ 66.7 and then ≈ 53.3.
            w *= 0.8f;
            ChangePhysicShield(-w);
        }
        else
        {
            var w = PhysicDamageMultiplier(dmg);
            ChangeHealth(-w);
            // Physical hits are reported with element 0.
            DispatchDamageInfo(0, w);
            GameSystem.BroadcastMonsterDamageInfo(w, source);
        }
    }

    public override void InstantKill(GameObject src, string info)
    {
        // The info text is dispatched before the state change; BeKill then enters Dead unless the
        // monster is already dead.
        DispatchCommonInfo(info);
        FireTrigger(MonsterTrigger.BeKill);
    }

    protected override void ImposePhysicStatus(int status)
    {
        base.ImposePhysicStatus(status);
        // After the base class applies the status, a palsy hit kills instantly when the random
        // roll is at most 0.001.
        if (status == PhysicStatus.PALSY)
        {
            if (NumberUtils.RandomFloat(1f, 0f) <= 0.001f)
            {
                InstantKill(gameObject, "麻痹致死");
            }
        }

        else if (status == PhysicStatus.PARALYZE)
        {
            // Paralysis uses a larger threshold of 0.05 for the same instant kill.
            if (NumberUtils.RandomFloat(1f, 0f) <= 0.05f)
            {
                InstantKill(gameObject, "石化致死");
            }
        }
    }
    protected virtual void ActivateDeathEffect()
    {
        // The flag set in EnterDead makes this run once per death, because it is cleared at the
        // end.
        if (isDying)
        {
            elementBuffer.gameObject.SetActive(false);
            physicStatus.gameObject.SetActive(false);
            weaponRoot.gameObject.SetActive(false);
            var go = GameSystem.CreateObject(deathEffectRes);
            go.transform.position = transform.position;
            var pc = go.GetComponent<ParticleController>();
            // After 0.5 seconds OnDeath drops the loot and deactivates the monster; when the
            // effect finishes, OnAfterDeath destroys it.
            pc.RegisterEvent(0.5f, OnDeath);
            pc.RegisterFinishCallback(OnAfterDeath);
            pc.SetupAutoDestory();
            pc.StartPlay();
            // The avatar is hidden as soon as the effect starts, before the monster object itself
            // is deactivated.
            characterAvatar.SetActive(false);
            GameSystem.PlaySFX("CharacterDeath");

            isDying = false;
        }
    }
    protected virtual void OnDeath(GameObject vfx)
    {
        // Each resource kind is dropped only when its count is positive.
        var magicCount = monster.monsterResource.magicEssenceCount;
        if (magicCount > 0)
        {
            DropResource(GlobalConfigs.PICKUP_TYPE_MAGIC_ESSENCE, magicCount);
        }

        var commonCount = monster.monsterResource.commonMaterialCount;
        if (commonCount > 0)
        {
            DropResource(GlobalConfigs.PICKUP_TYPE_COMMON_MATERIAL, commonCount);
        }
        // The monster is deactivated here and destroyed later from the particle finish callback.
        gameObject.SetActive(false);
    }
    protected virtual void OnAfterDeath(GameObject vfx)
    {
        Destroy(gameObject);
    }
    protected virtual void DropResource(int type, int count)
    {
        // One drop is spawned per call and carries the whole count. OnDeath calls this only when
        // the count is above zero.
        GameSystem.DropResource(type, count, characterRigid.position);
    }

    protected override void Release()
    {
        base.Release();
        // Removes the registry entry added in OnMachineStart, using the same instance id.
        characterManager.UnregisterEnemyCharacter(gameObject.GetInstanceID());
    }
}
