/*
 * Drives a ghoul monster that fights with a melee weapon or a gun, and adds a dash-style raid
 * state to the base monster state machine. Attack picks a flow from the weapon type. Each flow
 * sets isPreAtk to block overlapping attacks and starts a telegraph indicator. A later callback
 * lands the hit and clears isPreAtk. A raid is started from outside through RaidTarget and lasts
 * for the 0.5 s raid timer while speed decays; the 10 s cooldown only counts once that timer is
 * done. A hit that leaves health under 10% starts a one-time heal over time.
 */
using System;
using System.Collections;
using UnityEngine;
using SeldaDex.Utils;
using SeldaDex.Services;
using static WeaponConfig;

public class MGhoulController : BaseMonsterController, IRaidAttack
{
    #region STATES
    /// <summary>
    /// Extra state added to the base MonsterState set; OnMachineStart wires it into the
    /// transitions.
    /// </summary>
    public enum MGhoulState
    {
        RaidAttack,
    }

    public enum MGhoulTrigger
    {
        StartRaid,
        FinishRaid,
    }
    #endregion

    /// <summary>
    /// Not assigned in this class; RangeFire uses it directly and InteruptAttack null-checks it.
    /// </summary>
    public ShotIndicator shotIndicator;

    private ParticleController gunFireCtrl;

    private ResourceURI areaIndicatorRes;
    /// <summary>
    /// Created lazily on the first BladeSwing from areaIndicatorRes and reused for every later
    /// swing.
    /// </summary>
    private AreaIndicator areaIndicator;

    // Raid Values
    private Vector2 raidAttackTarget;
    /// <summary>
    /// Raid duration: EnterRaid resets it, UpdateRaid advances it, and its percentage drives the
    /// speed decay until Done ends the raid.
    /// </summary>
    private CommonTimer raidAttackTimer;
    /// <summary>
    /// Reset on entering a raid but advanced in CharacterUpdate only once the raid timer is done,
    /// so the 10 s count starts after the dash ends.
    /// </summary>
    private CommonTimer raidCooldownTimer;

    /// <summary>
    /// Set in UpdateSlowRecover and never cleared in this class, so the low-health heal runs at
    /// most once per instance.
    /// </summary>
    private bool hasRecovered;
    /// <summary>
    /// Cached once so every tick of the recovery coroutine yields the same 1 s wait object.
    /// </summary>
    private WaitForSeconds recoverDelay;

    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();

        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);

        raidAttackTimer = new CommonTimer(0.5f, true);
        raidCooldownTimer = new CommonTimer(10, true);

        recoverDelay = new WaitForSeconds(1.0f);
    }

    // ------ Skill Section ------ //

    #region STATE_MACHINE
    protected override void OnMachineStart()
    {
        base.OnMachineStart();

        // Idle and Move both accept StartRaid; RaidAttack leaves only by FinishRaid back to Idle
        // or by BeKill to Dead.
        SetupState(MonsterState.Idle)
            .Grant(MGhoulState.RaidAttack, MGhoulTrigger.StartRaid);

        SetupState(MonsterState.Move)
            .Grant(MGhoulState.RaidAttack, MGhoulTrigger.StartRaid);

        SetupState(MGhoulState.RaidAttack)
            .Grant(MonsterState.Idle, MGhoulTrigger.FinishRaid)
            .Grant(MonsterState.Dead, MonsterTrigger.BeKill)
            .OnEntry(EnterRaid)
            .OnUpdate(UpdateRaid)
            .OnExit(ExitRaid);
    }
    #endregion

    protected override void CharacterUpdate()
    {
        base.CharacterUpdate();

        // A dead ghoul, or one still dashing, does not cool down.
        if (IsAlive && raidAttackTimer.Done)
        {
            raidCooldownTimer.UpdateTimer(Time.deltaTime);
        }
    }

    protected override void UpdateMonsterSlash(Vector2 dir)
    {
        if (dir != Vector2.zero && weaponRoot != null)
        {
            // With a mirrored root (negative x scale) the drawn weapon faces the other way, so the
            // direction is negated to keep it aimed along dir.
            if (weaponRoot.localScale.x >= 0)
            {
                weaponRoot.right = dir.normalized;
            }
            else
            {
                weaponRoot.right = -dir.normalized;
            }
        }
    }

    protected override Sprite GetWeaponAvatar(int type)
    {
        SpriteAtlasService atlasService = GameSystem.Instance.atlasService;

        switch (type)
        {
            // Types 0-3 get melee sprites and 4-6 gun sprites; any other type falls back to the
            // base avatar.
            case 0: return atlasService.GetSprite("CharacterBase", "GhoulSword");
            case 1: return atlasService.GetSprite("CharacterBase", "GhoulClaymore");
            case 2: return atlasService.GetSprite("CharacterBase", "GhoulPolearm");
            case 3: return atlasService.GetSprite("CharacterBase", "GhoulHammer");

            case 4: return atlasService.GetSprite("CharacterBase", "GhoulAutoGun");
            case 5: return atlasService.GetSprite("CharacterBase", "GhoulSemiGun");
            case 6: return atlasService.GetSprite("CharacterBase", "GhoulShotGun");
        }

        return base.GetWeaponAvatar(type);
    }

    protected override void GenerateWeaponControls()
    {
        int weaponType = GetWeaponType();
        ResourceURI weaponUri = GetWeaponControllerURI(weaponType);
        // When the controller path is empty, no weapon object is created and weaponController
        // keeps its earlier value.
        if (TextUtils.HasData(weaponUri.resPath))
        {
            GameObject weaponObj = GameSystem.CreateObject(weaponUri);
            weaponObj.transform.SetParent(weaponRoot);
            weaponObj.transform.localPosition = Vector3.zero;

            weaponController = weaponObj.GetComponent<WeaponAnimController>();
            weaponController.ChangeWeaponSprite(GetWeaponAvatar(weaponType));
        }

        if (CheckCloseWeapon(weaponType))
        {
            // Melee damage is not dealt when the swing starts; this effect event at 0.05 calls
            // SlashCallback, which deals it and ends the attack.
            weaponController.weaponFX.RegisterEvent(0.05f, SlashCallback);
        }
    }

    private void SlashCallback(GameObject vfx)
    {
        // The hit starts at the body position along the current facing; with no weapon the call is
        // skipped, but isPreAtk is still cleared.
        GetCurrentWeapon()?.DoAttack(characterRigid.position, characterFaceDir);
        isPreAtk = false;
    }

    private void CloseAttack(Vector2 dir)
    {
        IWeapon currentWeapon = GetCurrentWeapon();
        // isPreAtk blocks a new attack until the pending one's callback clears it; Ready is the
        // weapon's own gate.
        if (!isPreAtk && currentWeapon.Ready())
        {
            isPreAtk = true;
            UpdateMonsterFacing(dir);
            BladeSwing();
        }
    }

    private void RangeAttack(Vector2 dir)
    {
        IWeapon currentWeapon = GetCurrentWeapon();
        if (!isPreAtk && currentWeapon.Ready())
        {
            isPreAtk = true;
            UpdateMonsterFacing(dir);

            // The telegraph starts from the weapon controller's effect position rather than the
            // rigidbody position.
            RangeFire(weaponController.GetEffectPosition());
        }
    }

    #region CLOSE_ATTACK
    private void BladeSwing()
    {
        // Parented to weaponRoot so it follows the weapon; created only on the first swing.
        if (areaIndicator == null)
        {
            GameObject areaIndicatorObj = Instantiate(
                GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), weaponRoot);

            areaIndicatorObj.transform.rotation = Quaternion.identity;
            areaIndicatorObj.transform.localPosition = Vector3.zero;
            areaIndicatorObj.transform.localEulerAngles = new Vector3(0, 0, -90);

            areaIndicator = areaIndicatorObj.GetComponent<AreaIndicator>();
        }

        // Callback and shape are set on every swing because the same indicator object is reused.
        areaIndicator.SetupAreaCallback(BladeSwingCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_BOX);

        int weaponType = GetWeaponType();
        float delay = GetWeaponIndicatorDelay(weaponType);
        float radius = GetCloseRadiusByType(weaponType);

        // After the delay, BladeSwingCallback only plays the weapon animation; the damage arrives
        // through SlashCallback.
        areaIndicator.StartIndicator(delay, radius, false);
    }

    private void BladeSwingCallback(Vector2 pos)
    {
        weaponController.DoAttack();
    }
    #endregion

    #region RANGE_ATTACK
    private void RangeFire(Vector2 point)
    {
        int weaponType = GetWeaponType();
        // A shotgun telegraphs 5 shots; every other gun telegraphs 1.
        int shots = (weaponType == WEAPON_TYPE_SHOTGUN) ? 5 : 1;

        shotIndicator.SetupCallback(RangeFireCallback);
        shotIndicator.StartIndicator(point, characterFaceDir, GetWeaponIndicatorDelay(weaponType), shots, 2.0f);
    }

    private void RangeFireCallback(Vector2 pos, Vector2 dir)
    {
        // Cleared before firing so the next attack is not blocked by this one.
        isPreAtk = false;

        IWeapon currWeapon = GetCurrentWeapon();
        weaponController.DoAttack();
        // The controller plays the animation, and the IWeapon applies the shot at the position and
        // direction the indicator reports.
        currWeapon.DoAttack(pos, dir);
    }
    #endregion

    #region RAID_METHOD
    protected virtual void EnterRaid()
    {
        // The dash starts at speed 10 toward the point stored by RaidTarget; the direction is
        // fixed here and not re-aimed during the raid.
        characterMoveSpeed = 10.0f;
        characterMoveDir = (raidAttackTarget - characterRigid.position).normalized;

        raidAttackTimer.ResetTimer();
        // The cooldown cannot run during the dash, because CharacterUpdate advances it only after
        // the raid timer is done.
        raidCooldownTimer.ResetTimer();
        animatorStateMachine.Animator.SetBool(hashWalkMarkAnimator, true);
    }

    protected virtual void UpdateRaid()
    {
        if (IsAlive)
        {
            raidAttackTimer.UpdateTimer(Time.deltaTime);
            // Speed falls linearly from 10 to 0; a percentage of 0.5 gives speed 5.
            characterMoveSpeed = Mathf.Lerp(10.0f, 0, raidAttackTimer.GetPercentage());
            if (raidAttackTimer.Done)
            {
                // Returns to Idle, which runs ExitRaid.
                FireTrigger(MGhoulTrigger.FinishRaid);
            }
        }
    }

    protected virtual void ExitRaid()
    {
        // Clears leftover dash speed on any exit, whether the raid finished or the ghoul was
        // killed.
        characterMoveSpeed = 0;
    }
    #endregion

    #region IRAID_CONTROL
    public void RaidTarget(Vector2 target)
    {
        // Stored before the trigger fires because EnterRaid reads it to compute the dash
        // direction.
        raidAttackTarget = target;
        FireTrigger(MGhoulTrigger.StartRaid);
    }

    public bool CanRaidAttack()
    {
        // True only when the last raid has finished and its cooldown has elapsed.
        return raidAttackTimer.Done && raidCooldownTimer.Done;
    }

    public bool IsRaidAttack()
    {
        return CurrentState.Equals(MGhoulState.RaidAttack);
    }
    #endregion

    // ------------------------- //

    // ---- Operate Section ---- //
    public override void Attack(Vector2 target)
    {
        // Weapons that are neither melee nor gun make this a no-op for the ghoul.
        if (CheckCloseWeapon(weapon.weaponType))
        {
            CloseAttack((target - characterRigid.position).normalized);
        }
        else if (CheckGunWeapon(weapon.weaponType))
        {
            RangeAttack((target - characterRigid.position).normalized);
        }
    }

    // -------- Passive ------- //
    public override void TakeDamage(int element, int enhance, float dmg, int source)
    {
        base.TakeDamage(element, enhance, dmg, source);

        float healthRate = monster.monsterProperty.healthMeter.GetPercentage();
        // Health must be above 0 and below 10% after the hit; 9% starts the heal, 0% does not.
        if (healthRate > 0 && healthRate < 0.1f && !hasRecovered)
        {
            StartCoroutine(UpdateSlowRecover());
        }
    }

    protected override void InteruptAttack()
    {
        base.InteruptAttack();

        if (areaIndicator != null)
        {
            // Each indicator is null-checked because the area indicator exists only after the
            // first swing.
            areaIndicator.StopIndicator();
        }

        if (shotIndicator != null)
        {
            shotIndicator.StopIndicator();
        }
    }
    // --------- Calculator -------- //
    protected override float MagicDamageMultiplier(int element, float dmg)
    {
        if (CheckMagicShield())
        {
            return base.MagicDamageMultiplier(element, dmg);
        }

        // Without a magic shield, element-less damage is scaled by 0.8 and any element by 2.0 on
        // top of the base multiplier; with a shield the base value stands.
        return (element == ElementConfig.ELEMENT_NONE ? 0.8f : 2.0f) * base.MagicDamageMultiplier(element, dmg);
    }

    protected override float PhysicDamageMultiplier(float dmg)
    {
        if (CheckPhysicShield())
        {
            return base.PhysicDamageMultiplier(dmg);
        }

        // Without a physical shield, physical damage takes 0.8 of the base multiplier.
        return 0.8f * base.PhysicDamageMultiplier(dmg);
    }
    // -- Aura Recover -- //
    private IEnumerator UpdateSlowRecover()
    {
        hasRecovered = true;
        // Each tick heals 2.5% of the meter's total; ten ticks 1 s apart restore 25%, e.g. 40 per
        // tick and 400 overall for a total of 1600.
        float hp = monster.monsterProperty.healthMeter.totalValue * 0.025f;
        for(int i = 0; i < 10; i++)
        {
            ChangeHealth(hp);
            DispatchHealInfo(hp);
            yield return recoverDelay;
        }
    }
}
