/*
 * Drives a monster whose only attack is a circular close swing with WEAPON_BARLOG_LYY. Attack
 * faces the target, the shared AreaIndicator counts down, and its callback plays the weapon
 * animation. An animation event then makes the weapon hit and clears isPreAtk. The monster also
 * blocks magic element 3 entirely, scales physical damage by 0.75, and discards slows and pushes.
 */
using SeldaDex.Services;
using SeldaDex.Utils;
using UnityEngine;

public class MBarlogController : BaseMonsterController
{
    ResourceURI areaIndicatorRes;
    AreaIndicator areaIndicator;

    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();

        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
    }


    /// <summary>
    /// Mirrors the aim when weaponRoot's x scale is negative, so the flipped weapon still points
    /// along dir. A zero direction keeps the old aim.
    /// </summary>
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

    /// <summary>
    /// SlashCallback is hooked only for WEAPON_BARLOG_LYY, 0.05 into the effect. That hook reads
    /// the field, because the local GameObject of the same name ends with the if block.
    /// </summary>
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

        if (weaponType == WeaponConfig.WEAPON_BARLOG_LYY)
        {
            weaponController.weaponFX.RegisterEvent(0.05f, SlashCallback);
        }
    }

    /// <summary>
    /// Final step of a swing. The weapon hits from the monster's position along its facing, and
    /// clearing isPreAtk allows the next swing.
    /// </summary>
    void SlashCallback(GameObject vfx)
    {
        IWeapon currWeapon = GetCurrentWeapon();
        currWeapon?.DoAttack(characterRigid.position, characterFaceDir);

        isPreAtk = false;
    }

    /// <summary>
    /// Starts a swing only when none is pending and the weapon is ready. Raising isPreAtk first
    /// refuses repeat calls on later frames until SlashCallback runs.
    /// </summary>
    void CloseAttack(Vector2 dir)
    {
        IWeapon currWeapon = GetCurrentWeapon();
        bool ready = currWeapon.Ready();
        if (isPreAtk == false && ready == true)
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
    /// afterwards. The callback and type are reapplied on every swing before its countdown starts,
    /// and the radius is the weapon's close radius.
    /// </summary>
    void BladeSwing()
    {
        if (areaIndicator == null)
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
        areaIndicator.SetupType(AreaIndicator.TYPE_CIRCLE);
        int bladeType = GetWeaponType();
        areaIndicator.StartIndicator(GetWeaponIndicatorDelay(bladeType), WeaponConfig.GetCloseRadiusByType(bladeType));
    }

    /// <summary>
    /// Plays the weapon animation when the circle countdown ends. The hit follows through the
    /// animation event.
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
            if (type == WeaponConfig.WEAPON_BARLOG_NAIL)
            {
                Vector2 dir = target - characterRigid.position;
                float dist = 4.0f;

                Vector3 releasePoint = target;
                if (dir.magnitude <= dist)
                {
                    MagicRelease(releasePoint, 3.0f, 0.8f);
                }
                else
                {
                    releasePoint = characterRigid.position + dir.normalized * dist;
                    MagicRelease(releasePoint, 3.0f, 0.8f);
                }
            }
            else
            {
                MagicRelease(characterRigid.position, 5.0f, 1.2f);
            }
        }
    }

    void MagicRelease(Vector3 point, float radius, float delay)
    {
        if (areaIndicator == null)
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

    /// <summary>
    /// Only WEAPON_BARLOG_LYY reaches CloseAttack. For any other weapon, Attack does nothing.
    /// </summary>
    public override void Attack(Vector2 target)
    {
        if (weapon.weaponType == WeaponConfig.WEAPON_BARLOG_LYY)
        {
            CloseAttack((target - characterRigid.position).normalized);
        }
    }

    /// <summary>
    /// The empty body keeps base slow handling from running. SlowRecover below matches it.
    /// </summary>
    public override void SlowDown(float rate)
    {
        //ignore
    }

    public override void SlowRecover()
    {
        //ignore
    }

    /// <summary>
    /// The shared indicator is stopped as well as the base interruption, if it exists.
    /// </summary>
    protected override void InteruptAttack()
    {
        base.InteruptAttack();
        if (areaIndicator != null)
        {
            areaIndicator.StopIndicator();
        }
    }

    /// <summary>
    /// Element 3 damage is replaced by the info message.
    /// </summary>
    protected override void ApplyMagicDamage(int element, float dmg, int source)
    {
        if(element == 3)
        {
            DispatchCommonInfo("免疫");
        }
        else
        {
            base.ApplyMagicDamage(element, dmg, source);
        }
    }

    /// <summary>
    /// Element 3 is also kept from applying its element effect, with no message.
    /// </summary>
    protected override void ApplyMagicElement(int element, int enhance, int source)
    {
        if(element != 3)
        {
            base.ApplyMagicElement(element, enhance, source);
        }
    }

    /// <summary>
    /// Example: if the base returns 20, this returns 15.
    /// </summary>
    protected override float PhysicDamageMultiplier(float dmg)
    {
        return 0.75f * base.PhysicDamageMultiplier(dmg);
    }

    /// <summary>
    /// The base still runs, but always with a zero direction and zero force, so any requested
    /// knockback is discarded.
    /// </summary>
    public override void ImposeForce(Vector2 dir, float force)
    {
        base.ImposeForce(Vector2.zero, 0);
    }
}
