/*
 * Drives a goblin that can wield melee, gun or magic weapons, with Attack choosing the flow from
 * the weapon type. Each flow sets isPreAtk, telegraphs with an indicator and clears isPreAtk in
 * the callback that lands the hit. Shoot-type magic fires at once instead. Melee and magic share
 * one lazily created area indicator, and any damage taken first interrupts the pending attack.
 * Physical damage, and magic of element 3, are doubled when the matching shield check fails.
 */
using UnityEngine;
using SeldaDex.Utils;
using SeldaDex.Services;
using static WeaponConfig;

public class MGoblinController : BaseMonsterController
{

    #region Variable
    /// <summary>
    /// Not assigned in this class; only the gun flow and InteruptAttack use it.
    /// </summary>
    public ShotIndicator shotIndicator;

    private ParticleController gunFireCtrl;

    private ResourceURI areaIndicatorRes;
    /// <summary>
    /// Shared by BladeSwing and MagicRelease: whichever creates it first decides its parent
    /// (weaponRoot or this transform) and its starting rotation.
    /// </summary>
    private AreaIndicator areaIndicator;

    #endregion

    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();

        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
    }

    // ------ Skill Section ------ //
    protected override void UpdateMonsterSlash(Vector2 dir)
    {
        if (dir != Vector2.zero && weaponRoot != null)
        {
            if (weaponRoot.localScale.x >= 0)
            {
                // A negative x scale mirrors the weapon, so the direction is negated to keep it
                // aimed along dir.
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
            // Only types 0, 1, 5, 6, 8 and 9 have goblin sprites; other types use the base avatar.
            case 0: return atlasService.GetSprite("CharacterBase", "GoblinSword");
            case 1: return atlasService.GetSprite("CharacterBase", "GoblinClaymore");

            case 5: return atlasService.GetSprite("CharacterBase", "GoblinSemiGun");
            case 6: return atlasService.GetSprite("CharacterBase", "GoblinShotGun");

            case 8: return atlasService.GetSprite("CharacterBase", "GoblinHandWand");
            case 9: return atlasService.GetSprite("CharacterBase", "GoblinMagicWand");
        }

        return base.GetWeaponAvatar(type);
    }

    protected override void GenerateWeaponControls()
    {
        int weaponType = GetWeaponType();
        ResourceURI weaponUri = GetWeaponControllerURI(weaponType);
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
            // Melee damage lands when this effect event fires at 0.05, through SlashCallback.
            weaponController.weaponFX.RegisterEvent(0.05f, SlashCallback);
        }
    }

    private void SlashCallback(GameObject vfx)
    {
        GetCurrentWeapon()?.DoAttack(characterRigid.position, characterFaceDir);
        // Cleared even when there is no weapon to hit with, so the attack ends either way.
        isPreAtk = false;
    }
    
    private void CloseAttack(Vector2 dir)
    {
        IWeapon currentWeapon = GetCurrentWeapon();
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

            RangeFire(weaponController.GetEffectPosition());
        }
    }

    private void MagicAttack(Vector2 target)
    {
        IWeapon currentWeapon = GetCurrentWeapon();
        // The same isPreAtk and Ready gate as the melee and gun flows.
        if (!isPreAtk && currentWeapon.Ready())
        {
            isPreAtk = true;
            UpdateMonsterFacing(target - characterRigid.position);

            MagicFire(target, GetWeaponType());
        }
    }

    #region CLOSE_ATTACK
    private void BladeSwing()
    {
        if (areaIndicator == null)
        {
            GameObject areaIndicatorObj = Instantiate(
                GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), weaponRoot);

            areaIndicatorObj.transform.rotation = Quaternion.identity;
            areaIndicatorObj.transform.localPosition = Vector3.zero;
            areaIndicatorObj.transform.localEulerAngles = new Vector3(0, 0, -90);

            areaIndicator = areaIndicatorObj.GetComponent<AreaIndicator>();
        }

        areaIndicator.SetupAreaCallback(BladeSwingCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_BOX);

        int weaponType = GetWeaponType();
        float delay = GetWeaponIndicatorDelay(weaponType);
        float radius = GetCloseRadiusByType(weaponType);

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
        isPreAtk = false;

        IWeapon currWeapon = GetCurrentWeapon();
        weaponController.DoAttack();
        currWeapon.DoAttack(pos, dir);
    }
    #endregion

    #region MAGIC_ATTACK
    private void MagicFire(Vector2 target, int type)
    {
        IWeapon currWeapon = GetCurrentWeapon();

        // Shoot-type magic has no telegraph: it fires from the shoot point along the current
        // facing and ends the attack at once.
        if (CheckShootWeapon(type))
        {
            currWeapon.DoAttack(GetShootPoint(), characterFaceDir);
            isPreAtk = false;
        }
        else
        {
            // Type 10 puts a radius-3 circle at the target but no farther than 4 units away: a
            // target 10 units east lands 4 units east, a target 3 units away stays as is.
            if (type == 10)
            {
                Vector2 dir = target - characterRigid.position;
                if (dir.magnitude <= 4.0f)
                {
                    MagicRelease(target, 3.0f, GetWeaponIndicatorDelay(type));
                }
                else
                {
                    Vector3 point_1 = characterRigid.position + dir.normalized * 4.0f;
                    MagicRelease(point_1, 3.0f, GetWeaponIndicatorDelay(type));
                }
            }
            else
            {
                // Every other non-shoot magic type centres a radius-5 circle on the goblin itself.
                MagicRelease(characterRigid.position, 5.0f, GetWeaponIndicatorDelay(type));
            }
        }
    }

    private void MagicRelease(Vector3 point, float radius, float delay)
    {
        if (areaIndicator == null)
        {
            GameObject indicator = Instantiate(
                GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), transform);

            indicator.transform.rotation = Quaternion.identity;

            areaIndicator = indicator.GetComponent<AreaIndicator>();
        }
        // Orientation and position are set again on each cast because the reused indicator may
        // still sit at an earlier point.
        areaIndicator.transform.right = transform.right;
        areaIndicator.transform.position = point;

        areaIndicator.SetupAreaCallback(MagicReleaseCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_CIRCLE);
        areaIndicator.StartIndicator(delay, radius, false);
    }

    private void MagicReleaseCallback(Vector2 position)
    {
        isPreAtk = false;

        IWeapon currWeapon = GetCurrentWeapon();
        weaponController.DoAttack();
        // Area magic has no direction, so Vector2.zero goes with the landing point.
        currWeapon.DoAttack(position, Vector2.zero);
    }
    #endregion
    // ---------------------- //

    // ---- Operate Section ---- //
    public override void Attack(Vector2 target)
    {
        // Any weapon that is not melee or gun is treated as magic.
        if (CheckCloseWeapon(weapon.weaponType))
        {
            CloseAttack((target - characterRigid.position).normalized);
        }
        else if (CheckGunWeapon(weapon.weaponType))
        {
            RangeAttack((target - characterRigid.position).normalized);
        }
        else
        {
            MagicAttack(target);
        }
    }

    // -------- Passive ------- //
    public override void TakeDamage(int element, int enhance, float dmg, int source)
    {
        // Interrupting before the base damage handling means any hit cancels a telegraphed attack
        // in progress.
        InteruptAttack();

        base.TakeDamage(element, enhance, dmg, source);
    }

    protected override void InteruptAttack()
    {
        base.InteruptAttack();

        if (areaIndicator != null)
        {
            areaIndicator.StopIndicator();
        }

        if (shotIndicator != null)
        {
            shotIndicator.StopIndicator();
        }
    }
    // --------- Calculator -------- //
    protected override float MagicDamageMultiplier(int element, float dmg) {
        // Doubled only for element 3 with no magic shield; every other case returns the base
        // multiplier.
        return CheckMagicShield() || element != 3 ?
            base.MagicDamageMultiplier(element, dmg) : 2.0f * base.MagicDamageMultiplier(element, dmg);
    }

    protected override float PhysicDamageMultiplier(float dmg)
    {
        // Without a physical shield, physical damage is doubled.
        return CheckPhysicShield() ?
            base.PhysicDamageMultiplier(dmg) : 2.0f * base.PhysicDamageMultiplier(dmg);
    }

}
