/*
 * Drives a lich that attacks only with magic and becomes a soul box on death. While the box is
 * intact, UpdateDead checks each frame whether the player overlaps it. On overlap it registers the
 * lich with the player's PlayerController and shows an input hint. SoulBreak clears soulBox, and
 * the next UpdateDead runs the final break once: it unregisters, hides the hint and sets the broke
 * animation flag. The lich ignores knockback and slow strength, and still reports it can operate
 * while dead with its soul intact.
 */
using System;
using UnityEngine;
using SeldaDex;
using SeldaDex.Utils;
using SeldaDex.Services;
using static WeaponConfig;

public class MLichController : BaseMonsterController, ISoulBreaker
{

    #region Variable
    public ShotIndicator shotIndicator;

    private ResourceURI areaIndicatorRes;
    private AreaIndicator areaIndicator;

    /// <summary>
    /// Found in OnMachineStart; shows and hides the hint above the soul box.
    /// </summary>
    private GamePopupPanel popupPanel;
    /// <summary>
    /// The icon is chosen once in PreloadCharacter from the input device in use then; the key label
    /// is chosen again each time the hint is shown.
    /// </summary>
    private string popupIconUri;

    private LayerMask playerMask;

    /// <summary>
    /// Starts true; only SoulBreak clears it, which lets UpdateDead run the final break.
    /// </summary>
    private bool soulBox = true;
    /// <summary>
    /// Set once the final break has run so it does not repeat; EnterDead resets it.
    /// </summary>
    private bool lastDeath;
    /// <summary>
    /// Tracks whether the hint is shown so the popup changes only when the player enters or leaves.
    /// </summary>
    private bool isPlayerInTrigger;

    int hashSoulMarkAnimator = Animator.StringToHash("isSoul");
    int hashBrokeMarkAnimator = Animator.StringToHash("isBroke");
    #endregion

    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();

        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
        playerMask = LayerMask.GetMask("Player");

        if (GameSystem.IsCurrentKeyboard())
        {
            popupIconUri = "DynamicUISprite.desktop_key";
        }
        else if (GameSystem.IsCurrentGamePad())
        {
            popupIconUri = "DynamicUISprite.xbox_btn";
        }
        else
        {
            popupIconUri = "DynamicUISprite.IconInteract";
        }
    }

    protected override void OnMachineStart()
    {
        // Both are assigned before the base call so they are already in place while it runs.
        dieStateAnimator = "BaseLayer.BrokeState";

        popupPanel = ObjectManagement.FindComponent<GamePopupPanel>("GamePopupPanel", "StageScene");

        base.OnMachineStart();
    }

    // ------ Skill Section ------ //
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

    protected override Sprite GetWeaponAvatar(int type)
    {
        SpriteAtlasService atlasService = GameSystem.Instance.atlasService;

        switch (type)
        {
            case 8: return atlasService.GetSprite("CharacterBase", "LichHandWand");
            case 9: return atlasService.GetSprite("CharacterBase", "LichMagicWand");
            case 10: return atlasService.GetSprite("CharacterBase", "LichStaves");
            case 11: return atlasService.GetSprite("CharacterBase", "LichLongWand");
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
    }

    private void MagicAttack(Vector2 target)
    {
        IWeapon currentWeapon = GetCurrentWeapon();
        // isPreAtk blocks a new cast until the pending one's callback clears it.
        if (!isPreAtk && currentWeapon.Ready())
        {
            isPreAtk = true;
            UpdateMonsterFacing(target - characterRigid.position);

            MagicFire(target, GetWeaponType());
        }
    }

    #region MAGIC_FIRE
    private void MagicFire(Vector2 target, int type)
    {
        IWeapon currWeapon = GetCurrentWeapon();

        // Shoot-type magic fires at once from the shoot point and ends the attack without a
        // telegraph.
        if (CheckShootWeapon(type))
        {
            currWeapon.DoAttack(GetShootPoint(), characterFaceDir);
            isPreAtk = false;
        }
        else
        {
            // Type 10 puts a radius-3 circle at the target, capped at 4 units away; other types
            // centre a radius-5 circle on the lich.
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
                MagicRelease(characterRigid.position, 5.0f, GetWeaponIndicatorDelay(type));
            }
        }
    }

    private void MagicRelease(Vector3 point, float radius, float delay)
    {
        if (areaIndicator == null)
        {
            // Created once, parented to the lich, and then reused; each cast sets its orientation
            // and position again.
            GameObject indicator = Instantiate(
                GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), transform);
            indicator.transform.rotation = Quaternion.identity;

            areaIndicator = indicator.GetComponent<AreaIndicator>();
        }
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
        currWeapon.DoAttack(position, Vector2.zero);
    }
    #endregion
    // ----------------------- //

    private void OnAfterDead()
    {
        // Runs 0.1 s after death through EnterDead and switches the animator to the soul flag.
        animatorStateMachine.Animator.SetBool(hashSoulMarkAnimator, true);
    }

    protected override void EnterDead()
    {
        characterMoveDir = Vector2.zero;
        InteruptAttack();
        animatorStateMachine.Animator.SetBool(hashDeadMarkAnimator, true);

        // A trigger collider no longer blocks the player, who can then overlap the body for the
        // soul check.
        characterCollider.isTrigger = true;
         IsAlive = false;
        lastDeath = false;
        isDying = true;

        ExecuteDelay(0.1f, OnAfterDead);
    }

    protected override void UpdateDead()
    {
        // Runs every frame while dead; CheckPlayerInTrigger stops acting once the final break has
        // run.
        CheckPlayerInTrigger();
        if (!soulBox && !lastDeath)
        {
            InteruptAttack();
            lastDeath = true;
            // The player must stop holding this box before the broke animation plays.
            characterManager.PlayerCharacter.GetComponent<PlayerController>().UnregisterSoulBox(gameObject);
            animatorStateMachine.Animator.SetBool(hashBrokeMarkAnimator, true);
            if (isPlayerInTrigger)
            {
                popupPanel.HidePopup(gameObject);
            }
        }
    }

    // ---- Operate Section ---- //
    public override void Attack(Vector2 target)
    {
        // Melee and gun weapons are ignored; only magic types attack.
        if (!CheckCloseWeapon(weapon.weaponType) && !CheckGunWeapon(weapon.weaponType))
        {
            MagicAttack(target);
        }
    }

    public override void SlowDown(float rate)
    {
        // The requested rate is ignored; every slow applies 0.75.
        base.SlowDown(0.75f);
    }

    // -------- Passive ------- //
    public override bool CanOperate()
    {
        if (IsAlive && CurrentState != null)
        {
            if(CurrentState.Equals(BaseMonsterController.MonsterState.Manipulate))
            {
                return false;
            }

            // Physic check
            return physicStatus.CheckCanOperate();
        }

        // A dead lich still counts as able to operate while its soul box is intact, and returns
        // false once it is broken.
        return !IsAlive && soulBox;
    }

    public override bool CanAttack()
    {
        // Only weapon readiness is checked, with no state or life condition.
        return GetCurrentWeapon().Ready();
    }

    public override void ImposeForce(Vector2 dir, float force)
    {
        // Knockback is cancelled by passing a zero direction and zero force to the base.
        base.ImposeForce(Vector2.zero, 0);
    }

    public void SoulBreak(GameObject src)
    {
        soulBox = false;
    }

    public bool CheckLastDeath()
    {
        return lastDeath;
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

    // --------- Soul Logic -------- //
    private void CheckPlayerInTrigger()
    {
        if (!IsAlive && !lastDeath)
        {
            // The overlap circle uses the collider's centre and radius and checks only the Player
            // layer.
            Vector2 castPoint = characterRigid.position + characterCollider.offset;
            float radius = characterCollider.radius;
            Collider2D[] stuffs = Physics2D.OverlapCircleAll(castPoint, radius, playerMask);

            if (stuffs != null && stuffs.Length > 0)
            {
                if (!isPlayerInTrigger)
                {
                    isPlayerInTrigger = true;
                    // The hint is shown only on the first frame of overlap.
                    ShowSoulBreakHint();
                }
                // Registration repeats every frame while the player overlaps, using only the first
                // hit collider.
                stuffs[0].GetComponent<PlayerController>().RegisterSoulBox(gameObject);
            }
            else
            {
                if (isPlayerInTrigger)
                {
                    isPlayerInTrigger = false;
                    popupPanel.HidePopup(gameObject);
                }
                // Unregistration also repeats every frame the player is away, whether or not it
                // was registered.
                characterManager.PlayerCharacter.GetComponent<PlayerController>().UnregisterSoulBox(gameObject);
            }
        }
    }

    private void ShowSoulBreakHint()
    {
        if (GameSystem.IsCurrentKeyboard())
        {
            // The label is F for keyboard, X for gamepad and empty otherwise.
            popupPanel.ShowPopup(gameObject, popupIconUri, "F");
        }
        else if (GameSystem.IsCurrentGamePad())
        {
            popupPanel.ShowPopup(gameObject, popupIconUri, "X");
        }
        else
        {
            popupPanel.ShowPopup(gameObject, popupIconUri, string.Empty);
        }
    }
    // ----------------------- //
    protected override void Release()
    {
        // The null-conditionals let the release go ahead when the player or its controller is
        // gone.
        characterManager.PlayerCharacter?.GetComponent<PlayerController>()?.UnregisterSoulBox(gameObject);

        base.Release();
    }
}
