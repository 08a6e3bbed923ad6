/*
 * Drives a skeleton monster whose weapon type picks one of three attack paths. Close weapons show
 * a box indicator on weaponRoot. Guns show the shot indicator. Magic either fires at once or shows
 * a circle indicator. Each path sets the shared isPreAtk guard when it starts, and a callback
 * clears it when the attack resolves. Taking damage stops any running indicator, and shields
 * decide how incoming damage is scaled.
 */
using SeldaDex.Services;
using UnityEngine;

public class MSkeletonController : BaseMonsterController
{
    #region Interface
    /// <summary>
    /// This class never creates it, so it must be assigned before a gun attack; InteruptAttack
    /// skips it when null.
    /// </summary>
    public ShotIndicator shotIndicator;
    #endregion

    #region Asset
    /// <summary>
    /// Built in PreloadCharacter and loaded only when a blade or magic attack first needs an
    /// indicator.
    /// </summary>
    private ResourceURI areaIndicatorRes;
    #endregion

    #region Instance
    /// <summary>
    /// Blade swings and spells share one instance. Whichever method creates it first decides its
    /// parent: weaponRoot for BladeSwing, this transform for MagicRelease.
    /// </summary>
    private AreaIndicator areaIndicator;
    #endregion

    #region Setup
    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();
        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
    }

    protected override void UpdateMonsterSlash(Vector2 dir)
    {
        // A negative x scale mirrors the root, so its visual right points opposite
        // transform.right; the direction is negated to keep the weapon facing dir. A zero dir has
        // no direction and is ignored.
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
    /// Types 0 through 5 map to fixed sprites in the CharacterBase atlas; any other type falls back
    /// to the base lookup.
    /// </summary>
    protected override Sprite GetWeaponAvatar(int type)
    {
        SpriteAtlasService spriteService = GameSystem.Instance.atlasService;
        switch (type)
        {
            case 0:
                {
                    return spriteService.GetSprite("CharacterBase", "SkeletonSword");
                }
            case 1:
                {
                    return spriteService.GetSprite("CharacterBase", "SkeletonClaymore");
                }
            case 2:
                {
                    return spriteService.GetSprite("CharacterBase", "SkeletonPolearm");
                }
            case 3:
                {
                    return spriteService.GetSprite("CharacterBase", "SkeletonHammer");
                }
            case 4:
                {
                    return spriteService.GetSprite("CharacterBase", "SkeletonAutoGun");
                }
            case 5:
                {
                    return spriteService.GetSprite("CharacterBase", "SkeletonSemiGun");
                }
        }
        return base.GetWeaponAvatar(type);
    }

    protected override void GenerateWeaponControls()
    {
        int weaponType = GetWeaponType();
        ResourceURI weaponControllerURI = GetWeaponControllerURI(weaponType);

        // 1.创造控制器
        if (SeldaDex.Utils.TextUtils.HasData(weaponControllerURI.resPath))
        {
            GameObject weaponController = GameSystem.CreateObject(weaponControllerURI);
            // Parenting at zero local position makes the controller turn with the aim that
            // UpdateMonsterSlash sets on weaponRoot.
            weaponController.transform.SetParent(weaponRoot);
            weaponController.transform.localPosition = Vector3.zero;
            this.weaponController = weaponController.GetComponent<WeaponAnimController>();
            this.weaponController.ChangeWeaponSprite(GetWeaponAvatar(weaponType));
        }
        // 2.组件绑定
        if (WeaponConfig.CheckCloseWeapon(weaponType))
        {
            // For melee weapons, the swing effect calls SlashCallback at 0.05, so the hit is
            // applied during the swing animation.
            this.weaponController.weaponFX.RegisterEvent(
                0.05f,
                SlashCallback
            );
        }
    }

    private void SlashCallback(GameObject vfx)
    {
        // Applies the melee hit from the body position and facing, then releases isPreAtk so
        // CloseAttack can start the next swing.
        GetCurrentWeapon()?.DoAttack(characterRigid.position, characterFaceDir);
        isPreAtk = false;
    }
    #endregion

    #region Attack
    private void CloseAttack(Vector2 dir)
    {
        IWeapon curWeapon = GetCurrentWeapon();
        // In this class, isPreAtk is cleared only by SlashCallback, RangeFireCallback,
        // MagicReleaseCallback, or right away for shoot-type magic.
        if (!isPreAtk && curWeapon.Ready())
        {
            isPreAtk = true;
            UpdateMonsterFacing(dir);
            BladeSwing();
        }
    }

    private void RangeAttack(Vector2 dir)
    {
        IWeapon curWeapon = GetCurrentWeapon();
        if (!isPreAtk && curWeapon.Ready())
        {
            isPreAtk = true;
            UpdateMonsterFacing(dir);
            // The shot starts from the weapon controller's effect point.
            RangeFire(weaponController.GetEffectPosition());
        }
    }

    private void MagicAttack(Vector2 target)
    {
        IWeapon curWeapon = GetCurrentWeapon();
        if (!isPreAtk && curWeapon.Ready())
        {
            isPreAtk = true;
            // Magic receives a world point rather than a direction, so facing comes from the
            // offset to the body.
            UpdateMonsterFacing(target - characterRigid.position);
            MagicFire(target, GetWeaponType());
        }
    }

    private void BladeSwing()
    {
        if (areaIndicator == null)
        {
            GameObject areaIndiInst = Instantiate(
                GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), weaponRoot);
            // Placement is set only at creation: a -90 degree z rotation under weaponRoot, after
            // which the indicator turns with the weapon.
            areaIndiInst.transform.rotation = Quaternion.identity;
            areaIndiInst.transform.localPosition = Vector3.zero;
            Vector3 rotPos = Vector3.zero;
            rotPos.z = -90f;
            areaIndiInst.transform.localEulerAngles = rotPos;
            areaIndicator = areaIndiInst.GetComponent<AreaIndicator>();
        }
        // Callback and shape are reset on every swing, because MagicRelease may have switched the
        // shared indicator to a circle with its own callback.
        areaIndicator.SetupAreaCallback(BladeSwingCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_BOX);
        int weaponType = GetWeaponType();
        // Both the delay and the size come from the weapon type; the close radius sets the box
        // size.
        areaIndicator.StartIndicator(
            GetWeaponIndicatorDelay(weaponType),
            WeaponConfig.GetCloseRadiusByType(weaponType),
            false);
    }

    private void BladeSwingCallback(Vector2 pos)
    {
        // Only plays the weapon animation; the damage comes from SlashCallback through the effect
        // event bound in GenerateWeaponControls.
        weaponController.DoAttack();
    }

    private void RangeFire(Vector2 point)
    {
        int weaponType = GetWeaponType();
        // The shotgun type passes depth 5 to the indicator, every other gun passes 1.
        int depth      = weaponType == WeaponConfig.WEAPON_TYPE_SHOTGUN ? 5 : 1;
        shotIndicator.SetupCallback(RangeFireCallback);
        shotIndicator.StartIndicator(
            point,
            characterFaceDir,
            GetWeaponIndicatorDelay(weaponType),
            depth,
            2.0f);
    }

    private void RangeFireCallback(Vector2 pos, Vector2 dir)
    {
        // Releases the guard, plays the animation, then fires from the position and direction the
        // indicator reports.
        isPreAtk = false;
        IWeapon curWeapon = GetCurrentWeapon();
        weaponController.DoAttack();
        curWeapon.DoAttack(pos, dir);
    }

    private void MagicFire(Vector2 target, int type)
    {
        // Shoot-type spells fire at once with no indicator. Type 10 casts a radius 3 circle near
        // the target. Any other type centres a radius 5 circle on the caster.
        IWeapon curWeapon = GetCurrentWeapon();
        // 非爆破法术
        if (WeaponConfig.CheckShootWeapon(type))
        {
            curWeapon.DoAttack(GetShootPoint(), characterFaceDir);
            isPreAtk = false;
        }
        else if (type == 10)
        {
            // The target is clamped to 4 units from the body: a target 10 units east lands 4 units
            // east.
            Vector2 leftDist = target - characterRigid.position;
            if (leftDist.magnitude <= 4)
            {
                // 4步长以内
                MagicRelease(target, 3, GetWeaponIndicatorDelay(type));
            }
            else
            {
                // 目标较远
                Vector2 realTarget = characterRigid.position + leftDist.normalized * 4;
                MagicRelease(realTarget, 3, GetWeaponIndicatorDelay(type));
            }
        }
        else
        {
            // 爆炸核心使用 直接施放
            MagicRelease(characterRigid.position, 5, GetWeaponIndicatorDelay(type));
        }
    }

    private void MagicRelease(Vector3 point, float radius, float delay)
    {
        if (areaIndicator == null)
        {
            GameObject areaIndiInst = Instantiate(
                GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), transform);
            areaIndiInst.transform.rotation = Quaternion.identity;
            areaIndiInst.transform.position = point;
            areaIndicator = areaIndiInst.GetComponent<AreaIndicator>();
        }
        // Alignment and position are reapplied on every cast, since BladeSwing may have created
        // the shared indicator under weaponRoot with its own rotation.
        areaIndicator.transform.right = transform.right;
        // Each spell moves the reused indicator to its own point.
        areaIndicator.transform.position = point;
        areaIndicator.SetupAreaCallback(MagicReleaseCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_CIRCLE);
        areaIndicator.StartIndicator(
            delay,
            radius,
            false);
    }

    private void MagicReleaseCallback(Vector2 position)
    {
        isPreAtk = false;
        IWeapon curWeapon = GetCurrentWeapon();
        weaponController.DoAttack();
        // Area spells hit at the indicator position with a zero direction.
        curWeapon.DoAttack(position, Vector2.zero);
    }
    #endregion

    #region Monster
    public override void Attack(Vector2 target)
    {
        // Close and gun attacks get a normalized direction from body to target; magic gets the raw
        // target point.
        if (WeaponConfig.CheckCloseWeapon(weapon.weaponType))
        {
            Vector2 targetDir = (target - characterRigid.position).normalized;
            CloseAttack(targetDir);
        }
        else if (WeaponConfig.CheckGunWeapon(weapon.weaponType))
        {
            Vector2 targetDir = (target - characterRigid.position).normalized;
            RangeAttack(targetDir);
        }
        else
        {
            MagicAttack(target);
        }
    }
    #endregion

    #region Condition
    public override void TakeDamage(int element, int enhance, float dmg, int source)
    {
        // A hit cancels any pending attack, stopping the running indicators before the damage is
        // applied.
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

    protected override float MagicDamageMultiplier(int element, float dmg)
    {
        // Without a magic shield, element NONE doubles the base multiplier and any other element
        // scales it by 0.8. With the shield, the base value is used unchanged.
        if (CheckMagicShield())
        {
            // 魔法防御状态
            return base.MagicDamageMultiplier(element, dmg);
        }
        else
        {
            if (element == ElementConfig.ELEMENT_NONE)
            {
                return 2f * base.MagicDamageMultiplier(element, dmg);
            }
            else
            {
                return 0.8f * base.MagicDamageMultiplier(element, dmg);
            }
        }
    }

    protected override float PhysicDamageMultiplier(float dmg)
    {
        if (CheckPhysicShield())
        {
            // 物理防御状态
            return base.PhysicDamageMultiplier(dmg);
        }
        else
        {
            // Without a physical shield, physical damage is doubled.
            return 2f * base.PhysicDamageMultiplier(dmg);
        }
    }

    public override void ImposeForce(Vector2 dir, float force)
    {
        // A push also deals physical damage of force times 5, with a floor of 5: force 0.4 gives
        // 2, raised to 5; force 3 gives 15.
        float shiftForce = Mathf.Clamp(force * 5f, 5f, float.MaxValue);
        ApplyPhysicDamage(shiftForce, 7);

        base.ImposeForce(dir, force);
    }
    #endregion
}
