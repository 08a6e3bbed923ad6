/*
 * Runs a monster's telegraphed attacks. Attack picks a close, gun or magic path by weapon type,
 * and each path shows an indicator first; damage goes through IWeapon.DoAttack only when that
 * indicator or effect calls back. isPreAtk is set when an attack starts and cleared in its last
 * callback, so no second attack begins while one is pending. Close swings and area spells share
 * one lazily created AreaIndicator. Gun shots use the ShotIndicator found at preload.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;
using SeldaDex.Utils;

public class EnemyController : BaseMonsterController
{
    // Component & Prefab
    private ParticleController slashCtrl;
    private ParticleController gunFireController;
    /// <summary>
    /// Only the address of the indicator prefab; the asset is loaded and instantiated the first
    /// time BladeSwing or MagicRelease needs it.
    /// </summary>
    private ResourceURI areaIndicatorRes;

    #region "Init"

    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();

        gunFireController = FindComponent<ParticleController>("Weapon/GunFire");
        shotIndicator = FindComponent<ShotIndicator>("ShootLines");
        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
    }

    #endregion

    private void UpdateCharacterSlash(Vector2 dir)
    {
        characterFaceDir = dir.normalized;
        slashCtrl.transform.right = dir.normalized;
    }

    /// <summary>
    /// Builds the slash effect under weaponRoot, scaled per weapon type and kept stopped until a
    /// swing plays it.
    /// </summary>
    protected override void GenerateWeaponControls()
    {
        int weaponType = GetWeaponType();

        if (WeaponConfig.CheckCloseWeapon(weaponType))
        {
            ResourceURI uri = GetSlashResourceURI(weaponType, GetWeaponElement());
            if (TextUtils.HasData(uri.resPath))
            {
                GameObject slash = GameSystem.CreateObject(uri);

                slash.transform.SetParent(weaponRoot);
                slash.transform.localPosition = Vector3.zero;

                // Claymore and hammer slashes are enlarged 2.4 times and polearm slashes 3.2
                // times; other close weapons keep the prefab's scale.
                if (weaponType == WeaponConfig.WEAPON_TYPE_CLAYMORE)
                    slash.transform.localScale *= 2.4f;
                if (weaponType == WeaponConfig.WEAPON_TYPE_POLEARM)
                    slash.transform.localScale *= 3.2f;
                if (weaponType == WeaponConfig.WEAPON_TYPE_HAMMER)
                    slash.transform.localScale *= 2.4f;

                slashCtrl = slash.GetComponent<ParticleController>();
                slashCtrl.StopPlay();
                slashCtrl.RegisterEvent(0.05f, SlashCallback);
            }
        }
    }

    /// <summary>
    /// Each attack method does nothing while an attack is pending or the weapon reports not ready,
    /// so repeated Attack calls are ignored until the current chain completes.
    /// </summary>
    private void CloseAttack(Vector2 dir)
    {
        IWeapon weapon = GetCurrentWeapon();

        if (!isPreAtk && weapon.Ready())
        {
            isPreAtk = true;
            UpdateCharacterSlash(dir);
            BladeSwing();
        }
    }

    private void RangeAttack(Vector2 dir)
    {
        IWeapon weapon = GetCurrentWeapon();

        if (!isPreAtk && weapon.Ready())
        {
            isPreAtk = true;
            UpdateCharacterSlash(dir);
            Vector2 point = characterRigid.position + characterFaceDir * 0.5f;
            RangeFire(point);
        }
    }

    private void MagicAttack(Vector2 target)
    {
        IWeapon weapon = GetCurrentWeapon();

        if (!isPreAtk && weapon.Ready())
        {
            isPreAtk = true;
            // Magic receives the raw target point, so the facing is derived here from the target
            // minus the body position.
            UpdateCharacterSlash(target - characterRigid.position);
            MagicFire(target, GetWeaponType());
        }
    }

    private AreaIndicator areaIndicator;

    /// <summary>
    /// Telegraphs a close swing with a sector indicator; when it finishes, BladeSwingCallback plays
    /// the slash, and the slash's event at 0.05 then deals the damage in SlashCallback.
    /// </summary>
    private void BladeSwing()
    {
        if (areaIndicator == null)
        {
            GameObject aiInstance = Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), transform);

            aiInstance.transform.rotation = Quaternion.identity;
            aiInstance.transform.localPosition = Vector3.zero; 

            areaIndicator = aiInstance.GetComponent<AreaIndicator>();

        }
        areaIndicator.transform.right = slashCtrl.transform.right;

        // This local rotation replaces the one just set from the slash's right vector, leaving the
        // indicator 45 less on z than the slash, e.g. a slash at 90 gives 45.
        Vector3 euler = slashCtrl.transform.localEulerAngles;
        euler.z -= 45;
        areaIndicator.transform.localEulerAngles = euler;

        areaIndicator.SetupAreaCallback(BladeSwingCallback);
        areaIndicator.SetupType(AreaType.Sector);
        int weaponType = GetWeaponType();
        // The wait grows with the weapon type number: type 2 gives 0.6 + 0.3 * 2 = 1.2.
        areaIndicator.StartIndicator(0.6f + 0.3f * weaponType, WeaponConfig.GetCloseRadiusByType(weaponType), false);
    }

    private void BladeSwingCallback(Vector2 pos)
    {
        slashCtrl.StartPlay();
    }

    /// <summary>
    /// Ends a close attack: damage is applied from the body position along the stored facing, and
    /// isPreAtk is released so the next swing can start.
    /// </summary>
    private void SlashCallback(GameObject vfx)
    {
        IWeapon weapon = GetCurrentWeapon();
        weapon?.DoAttack(characterRigid.position, characterFaceDir);

        isPreAtk = false;
    }

    private ShotIndicator shotIndicator;
    private void RangeFire(Vector2 point)
    {
        int weaponType = GetWeaponType();

        // A shotgun telegraphs five lines; every other gun telegraphs one.
        int lineNum = weaponType == WeaponConfig.WEAPON_TYPE_SHOTGUN ? 5 : 1;

        shotIndicator.SetupCallback(RangeFireCallback);
        shotIndicator.StartIndicator(point, characterFaceDir, GetWeaponIndicatorDelay(weaponType), lineNum, 2f);
    }

    /// <summary>
    /// Called by the shot indicator with the final position and direction; the muzzle effect is
    /// placed half a unit along that direction and faces against it.
    /// </summary>
    private void RangeFireCallback(Vector2 pos, Vector2 dir)
    {
        isPreAtk = false;

        IWeapon weapon = GetCurrentWeapon();
        weapon.DoAttack(pos, dir);

        gunFireController.transform.localPosition = dir * 0.5f;
        gunFireController.transform.forward = -dir;
        gunFireController.StartPlay();
    }

    /// <summary>
    /// Shoot-type weapons fire at once with no telegraph and release isPreAtk immediately; other
    /// magic is telegraphed as an area and released in MagicReleaseCallback.
    /// </summary>
    private void MagicFire(Vector2 target, int type)
    {
        IWeapon weapon = GetCurrentWeapon();

        if (WeaponConfig.CheckShootWeapon(type))
        {
            weapon.DoAttack(GetShootPoint(), characterFaceDir);

            isPreAtk = false;
        }
        else if (type == 10)
        {
            Vector2 dir = target - characterRigid.position;
            Vector3 point;
            // A target within 4 units is used as is; a farther one is pulled back to 4 units along
            // the same line, e.g. a target 10 units away lands 4 units out.
            if (dir.magnitude <= 4f)
            {
                point = target;
                MagicRelease(point, 3f, 0.8f);
            }
            else
            {
                point = characterRigid.position + dir.normalized * 4f;

                MagicRelease(point, 3f, 0.8f);
            }
        }
        else
        {
            MagicRelease(characterRigid.position, 5f, 1.2f);
        }

    }

    /// <summary>
    /// Reuses the shared indicator as an aura; when it finishes, MagicReleaseCallback applies
    /// damage at the position it reports, with a zero direction.
    /// </summary>
    private void MagicRelease(Vector3 point, float radius, float delay)
    {
        if (areaIndicator == null)
        {
            GameObject aiInstance = Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), transform);

            aiInstance.transform.rotation = Quaternion.identity;
            aiInstance.transform.position = point;

            areaIndicator = aiInstance.GetComponent<AreaIndicator>();

        }
        areaIndicator.transform.right = transform.right;
        // Every cast, and a swing's indicator reused for one, is moved to this cast's point.
        areaIndicator.transform.position = point;

        areaIndicator.SetupAreaCallback(MagicReleaseCallback);
        areaIndicator.SetupType(AreaType.Aura);

        areaIndicator.StartIndicator(delay, radius, false);
    }

    private void MagicReleaseCallback(Vector2 position)
    {
        isPreAtk = false;

        IWeapon weapon = GetCurrentWeapon();
        weapon.DoAttack(position, Vector2.zero);
    }

    #region "External"

    /// <summary>
    /// Cancels the pending telegraph of the current weapon kind before the base interrupt runs;
    /// when no attack is pending nothing is stopped.
    /// </summary>
    protected override void InteruptAttack()
    {
        int weaponType = GetWeaponType();

        if (WeaponConfig.CheckCloseWeapon(weaponType))
        {
            if (isPreAtk)
                areaIndicator.StopIndicator();
        }
        else if (WeaponConfig.CheckGunWeapon(weaponType))
        {
            if (isPreAtk)
                shotIndicator.StopIndicator();
        }
        else if (WeaponConfig.CheckMagicWeapon(weaponType))
        {
            if (isPreAtk)
                areaIndicator.StopIndicator();
        }

        base.InteruptAttack();
    }

    /// <summary>
    /// Close and gun attacks get a unit direction toward the target, while any type that is neither
    /// is treated as magic and gets the target point itself.
    /// </summary>
    public override void Attack(Vector2 target)
    {
        if (WeaponConfig.CheckCloseWeapon(weapon.weaponType))
            CloseAttack((target - characterRigid.position).normalized);
        else if (WeaponConfig.CheckGunWeapon(weapon.weaponType))
            RangeAttack((target - characterRigid.position).normalized);
        else
            MagicAttack(target);
    }

    #endregion

    #region "Death Effect"

    /// <summary>
    /// Destroy in Unity completes only at the end of the frame, so the indicator's coroutines are
    /// stopped first to halt them right away.
    /// </summary>
    protected override void ActivateDeathEffect()
    {
        if (areaIndicator != null)
        {
            areaIndicator.StopAllCoroutines();
            Destroy(areaIndicator.gameObject);
        }

        base.ActivateDeathEffect();
    }

    #endregion
}
