/*
 * Drives a monster with two attack paths. The first is a claw swing that Attack starts, which goes
 * through a box AreaIndicator and an animation event. The second is an automatic bite checked
 * every frame while the monster is alive. When player colliders touch the area just around the
 * monster's own collider and the bite cooldown is done, any attack in progress is interrupted.
 * Each touched target is then bitten and the cooldown restarts. isPreAtk marks a claw in progress
 * from CloseAttack until SlashCallback.
 */
using UnityEngine;
using SeldaDex.Services;
using DG.Tweening;
using SeldaDex.Utils;

public class MCerberusController : BaseMonsterController
{
    /// <summary>
    /// Optional. InteruptAttack stops it only when it is assigned.
    /// </summary>
    public ShotIndicator shotIndicator;

    ResourceURI areaIndicatorRes;
    AreaIndicator areaIndicator;

    LayerMask biteMask;
    CommonTimer biteCooldownTimer;

    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();

        biteCooldownTimer = new CommonTimer(5, true);

        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
        // Only player-layer colliders can be bitten.
        biteMask = LayerMask.GetMask("Player");
    }

    protected override void UpdateMonsterSlash(Vector2 dir)
    {
        if (dir != Vector2.zero && weaponRoot != null)
        {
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

    protected override void CharacterUpdate()
    {
        base.CharacterUpdate();

        // Bite checks run only while alive, and so does the advance of the bite cooldown.
        if(IsAlive == true)
        {
            CheckBiteTargetInRange();
        }
    }

    /// <summary>
    /// Until a target is found, the cooldown stays done and the overlap test repeats every frame.
    /// The circle is centered on the collider offset with the collider's radius plus 0.1, so a 0.5
    /// radius bites anything within 0.6.
    /// </summary>
    void CheckBiteTargetInRange()
    {
        biteCooldownTimer.UpdateTimer(Time.deltaTime);
        if(biteCooldownTimer.Done == true)
        {
            Vector2 biteCenter = characterRigid.position + characterCollider.offset;
            float biteRadius = characterCollider.radius + 0.1f;

            Collider2D[] targets = Physics2D.OverlapCircleAll(biteCenter, biteRadius, biteMask);
            if(targets != null && targets.Length > 0)
            {
                // Interrupting first cancels a pending claw and stops the indicators, so the bite
                // replaces the swing rather than overlapping it.
                InteruptAttack();
                for(int i = 0; i < targets.Length; ++i)
                {
                    BiteAttack(targets[i].gameObject);
                }

                // The timer restarts only after an actual bite.
                biteCooldownTimer.ResetTimer();
            }
        }
    }

    protected override void GenerateWeaponControls()
    {
        int weaponType = GetWeaponType();
        ResourceURI controllerURI = GetWeaponControllerURI(weaponType);

        if (controllerURI.resPath.HasData() == true)
        {
            GameObject weaponController = GameSystem.CreateObject(controllerURI);
            weaponController.transform.SetParent(weaponRoot);
            weaponController.transform.localPosition = Vector3.zero;

            this.weaponController = weaponController.GetComponent<WeaponAnimController>();
        }

        // SlashCallback is hooked only for the claw, 0.05 into the effect. This reads the field,
        // since the local of the same name ends with the if block.
        if(weaponType == WeaponConfig.WEAPON_TYPE_CERBERUS_CLAW)
        {
            weaponController.weaponFX.RegisterEvent(0.05f, SlashCallback);
        }
    }

    /// <summary>
    /// Final step of the claw. The weapon hits from the monster's position along its facing, and
    /// clearing isPreAtk allows the next claw.
    /// </summary>
    void SlashCallback(GameObject vfx)
    {
        IWeapon currWeapon = GetCurrentWeapon();
        currWeapon?.DoAttack(characterRigid.position, characterFaceDir);

        isPreAtk = false;
    }

    /// <summary>
    /// Starts a claw only when none is pending and the weapon is ready. Raising isPreAtk first
    /// refuses repeat calls until SlashCallback runs.
    /// </summary>
    void CloseAttack(Vector2 dir)
    {
        IWeapon currWeapon = GetCurrentWeapon();
        bool ready = currWeapon.Ready();
        if(isPreAtk == false && ready == true)
        {
            isPreAtk = true;
            UpdateMonsterFacing(dir);

            BladeSwing();
        }
    }

    void MagicAttack(Vector2 target)
    {
        IWeapon currWeapon = GetCurrentWeapon();
        bool ready = currWeapon.Ready();
        if (isPreAtk == false && ready == true)
        {
            isPreAtk = true;
            UpdateMonsterFacing(target - characterRigid.position);

            MagicFire(target, GetWeaponType());
        }
    }

    /// <summary>
    /// The indicator is created once under weaponRoot, turned -90 degrees about z, and reused
    /// afterwards. The callback and box type are reapplied on each claw before the countdown
    /// starts.
    /// </summary>
    void BladeSwing()
    {
        if(areaIndicator == null)
        {
            GameObject areaController = GameObject.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), weaponRoot);
            areaController.transform.rotation = Quaternion.identity;
            areaController.transform.localPosition = Vector3.zero;
            Vector3 localEular = Vector3.zero;
            localEular.z = -90;
            areaController.transform.localEulerAngles = localEular;
            areaIndicator = areaController.GetComponent<AreaIndicator>();
        }

        areaIndicator.SetupAreaCallback(BladeSwingCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_BOX);
        int bladeType = GetWeaponType();
        areaIndicator.StartIndicator(GetWeaponIndicatorDelay(bladeType), WeaponConfig.GetCloseRadiusByType(bladeType));
    }

    /// <summary>
    /// Plays the weapon animation after the countdown. The hit follows through the animation event.
    /// </summary>
    void BladeSwingCallback(Vector2 pos)
    {
        weaponController.DoAttack();
    }

    void MagicFire(Vector2 target, int type)
    {
        IWeapon currWeapon = GetCurrentWeapon();
        if (WeaponConfig.CheckShootWeapon(type) == true)
        {
            currWeapon.DoAttack(GetShootPoint(), characterFaceDir);
            isPreAtk = false;
        }
        else
        {
            if(type == WeaponConfig.WEAPON_BARLOG_NAIL)
            {
                Vector2 dir = target - characterRigid.position;
                float dist = 4.0f;

                if (dir.magnitude >= dist)
                {
                    Vector3 releasePoint = characterRigid.position + dir.normalized * dist;
                    MagicRelease(releasePoint, 3.0f, GetWeaponIndicatorDelay(type));
                }
                else
                {
                    MagicRelease(target, 3.0f, GetWeaponIndicatorDelay(type));
                }

            }
            else
            {
                MagicRelease(characterRigid.position, 5.0f, GetWeaponIndicatorDelay(type));
            }
        }
    }

    void MagicRelease(Vector3 point, float radius, float delay)
    {
        if(areaIndicator == null)
        {
            GameObject areaController = GameObject.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), transform);
            areaController.transform.rotation = Quaternion.identity;
            areaController.transform.position = point;
            areaIndicator = areaController.GetComponent<AreaIndicator>();
        }

        areaIndicator.transform.right = transform.right;
        areaIndicator.SetupAreaCallback(MagicReleaseCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_CIRCLE);
        areaIndicator.StartIndicator(delay, radius);
    }

    void MagicReleaseCallback(Vector2 position)
    {
        isPreAtk = false;
        IWeapon currWeapon = GetCurrentWeapon();
        currWeapon.DoAttack(position, Vector2.zero);
    }

    public override void Attack(Vector2 target)
    {
        // Only the claw weapon attacks. For any other weapon, Attack does nothing.
        if (weapon.weaponType == WeaponConfig.WEAPON_TYPE_CERBERUS_CLAW)
        {
            CloseAttack((target - characterRigid.position).normalized);
        }
    }

    /// <summary>
    /// Every bitten object plays the sound. If it has an IBody, it takes a hit of 12 with the
    /// weapon element, then a TakeDamage call on HP with 0 and 25 from the monster source. Objects
    /// without an IBody get only the sound.
    /// </summary>
    void BiteAttack(GameObject target)
    {
        GameSystem.PlaySFX("CerberusBite");
        IBody body = target.GetComponent<IBody>();
        body?.TakeHit(12, GetWeaponElement(), true);

        if(body != null)
        {
            body.TakeDamage(StatusType.HP,0, 25f, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
        }
    }

    /// <summary>
    /// Stops the shared area indicator and shotIndicator when present, on top of the base
    /// interruption. The bite check calls this before biting.
    /// </summary>
    protected override void InteruptAttack()
    {
        base.InteruptAttack();
        if(areaIndicator != null)
        {
            areaIndicator.StopIndicator();
        }

        if (shotIndicator != null)
        {
            shotIndicator.StopIndicator();
        }
    }
}
