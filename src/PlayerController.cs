/*
 * Runs the player character: each frame it reads input, updates the character's status, and drives
 * a state machine with Idle, Move, Dodge, Immobile, Manipulate and Dead states. It also runs
 * coroutines that swing, shoot or cast with one of two weapon slots. Health, shields, mana, weapon
 * data and cooldown settings all live in the shared dynamicData service, so every damage, healing
 * and mana change goes through it. PreloadCharacter must build the child references and
 * collections first, because OnMachineStart and OnLazyLoad both use them. The fields isAttack and
 * isPreAtk are shared between the attack coroutines, the per-frame checks and the weapon
 * callbacks. They keep a second attack or a weapon swap from starting while a swing is still
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Utils;
using DG.Tweening;

/// <summary>
/// Hooks into BaseCharacterController through overrides for loading, per-frame update, damage and
/// shields. It implements IOverwhelming so other objects can register interactables and soul boxes,
/// or kill the player outright.
/// </summary>
public class PlayerController : BaseCharacterController, IOverwhelming
{
    #region Animator传入固定状态

    /// <summary>
    /// Each value is a state set up in OnMachineStart. Every state except Dead has at least one way
    /// out.
    /// </summary>
    public enum PlayerState
    {
        Idle,
        Move,
        Dodge,
        Immobile,
        Manipulate,
        Dead
    }

    /// <summary>
    /// Each trigger is granted only from the states listed in OnMachineStart. Firing it from any
    /// other state has no transition to follow.
    /// </summary>
    public enum PlayerTrigger
    {
        StartMove,
        StopMove,
        GetDodge,
        DoneDodge,
        GetImmobile,
        DoneImmobile,
        GetManipulate,
        DoneManipulate,
        BeKill
    }

    #endregion

    #region 角色身上的上组件
    /// <summary>
    /// UpdatePlayerFacing sets flipX on this avatar's SpriteRenderer, and the dodge and death code
    /// fades or clears its color.
    /// </summary>
    public GameObject characterAvatar;
    private SpriteRenderer avatarSprite;

    // 表征武器的GameObject是武器控制员的父结点；Area在子结点SpriteRenderer的GameObject身上，每个武器有各自的控制员
    private Transform leftWeaponRoot;
    /// <summary>
    /// Stays null until GenerateWeaponControls creates it under leftWeaponRoot. It is set back to
    /// null when UpdatePlayerLeftWeaponControls destroys it, so that the next generation pass
    /// rebuilds it.
    /// </summary>
    private WeaponAnimController leftWeaponController;
    /// <summary>
    /// Aiming indicator for a magic weapon in the left slot. It is hidden at preload, after a cast
    /// and on death, and shown again by UpdateMagicIndicator.
    /// </summary>
    private SpriteRenderer leftMagicArea;
    private Transform rightWeaponRoot;
    private WeaponAnimController rightWeaponController;
    private SpriteRenderer rightMagicArea;

    // 以碰撞体为标识的物体集合
    private InteractableCollection interactables;
    /// <summary>
    /// Kept apart from interactables so that one interact press can reach both an Interactable and
    /// an ISoulBreaker.
    /// </summary>
    private InteractableCollection soulboxCollection;
    #endregion

    /// <summary>
    /// Particle effect spawned at the start point of each dodge.
    /// </summary>
    private ResourceURI flashRes;
    private DynamicDataService dynamicData;
    /// <summary>
    /// Created with a total time of 0. UpdatePlayerDodge changes the total to the configured
    /// cooldown before it is first used.
    /// </summary>
    private CommonTimer dodgeCooldownTimer;

    /// <summary>
    /// Also picks which attack coroutine CheckPlayerAttack starts and which weapon type sets the
    /// auto-lock search radius.
    /// </summary>
    private bool isLeftHand = true;// 哪个武器激活状态的标识
    private Vector2 lastLeftAxis;// 召唤Area时的朝向，当武器被取消时会使用这个变量

    // 怪物的相关
    private Vector2 monsterDelta;
    private LayerMask monsterMask;

    // 与拾取交互相关
    private LayerMask pickupMask;

    // 一轮攻击的两个阶段
    private bool isPreAtk;
    /// <summary>
    /// isAttack is true for the whole life of an attack coroutine and blocks weapon swaps and new
    /// attacks. isPreAtk stops a repeat swing or shot inside that loop until a callback or a failed
    /// mana check clears it.
    /// </summary>
    private bool isAttack;


    /// <summary>
    /// The weapon roots are found by the child names "LeftWeapon" and "RightWeapon", and each must
    /// have a child named "Area" with a SpriteRenderer. A missing child breaks the chained lookup.
    /// </summary>
    protected override void PreloadCharacter()
    {
        interactables = new InteractableCollection();
        soulboxCollection = new InteractableCollection();

        avatarSprite = characterAvatar.GetComponent<SpriteRenderer>();

        leftWeaponRoot = this.FindComponent<Transform>("LeftWeapon");
        leftMagicArea = leftWeaponRoot.FindComponent<SpriteRenderer>("Area");

        rightWeaponRoot = this.FindComponent<Transform>("RightWeapon");
        rightMagicArea = rightWeaponRoot.FindComponent<SpriteRenderer>("Area");


        flashRes = new ResourceURI("DodgeFlash", ResourceType.Asset_Bundle);

        // weaponMask is handed to dynamicData in OnMachineStart, and blockMask is what
        // FlashTargetCheck casts against.
        weaponMask = LayerMask.GetMask("StageStructure", "StageObject", "Enemy");
        pickupMask = LayerMask.GetMask("StageObject");
        blockMask = LayerMask.GetMask("StageStructure", "StageObject");
        monsterMask = LayerMask.GetMask("Enemy");

        // Zero total time for now, because the real cooldown is read from dynamicData on the first
        // update.
        dodgeCooldownTimer = new CommonTimer(0f, false);

        // Starts pointing right so the fallback aim direction in GetClosestMonsterDelta is never
        // zero before the player first moves.
        lastLeftAxis = Vector2.right;
        leftMagicArea.gameObject.SetActive(false);
        rightMagicArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dodge grants only DoneDodge, so the machine defines no path from Dodge to Immobile,
    /// Manipulate or Dead until the dodge coroutine finishes. Immobile and Manipulate can switch
    /// into each other.
    /// </summary>
    protected override void OnMachineStart()
    {
        SetupState(PlayerState.Idle).
            Grant(PlayerState.Move, PlayerTrigger.StartMove).
            Grant(PlayerState.Dodge, PlayerTrigger.GetDodge).
            Grant(PlayerState.Immobile, PlayerTrigger.GetImmobile).
            Grant(PlayerState.Manipulate, PlayerTrigger.GetManipulate).
            Grant(PlayerState.Dead, PlayerTrigger.BeKill).
            OnEntry(EnterIdle).
            OnUpdate(UpdateIdle);
        SetupState(PlayerState.Move).
            Grant(PlayerState.Idle, PlayerTrigger.StopMove).
            Grant(PlayerState.Dodge, PlayerTrigger.GetDodge).
            Grant(PlayerState.Immobile, PlayerTrigger.GetImmobile).
            Grant(PlayerState.Manipulate, PlayerTrigger.GetManipulate).
            Grant(PlayerState.Dead, PlayerTrigger.BeKill).
            OnEntry(EnterMove).
            OnUpdate(UpdateMove);
        SetupState(PlayerState.Dodge).
            Grant(PlayerState.Idle, PlayerTrigger.DoneDodge).
            OnEntry(EnterDodge).
            OnUpdate(UpdateDodge);
        SetupState(PlayerState.Immobile).
            Grant(PlayerState.Idle, PlayerTrigger.DoneImmobile).
            Grant(PlayerState.Manipulate, PlayerTrigger.GetManipulate).
            Grant(PlayerState.Dead, PlayerTrigger.BeKill).
            OnEntry(EnterImmobile).
            OnUpdate(UpdateImmobile);
        SetupState(PlayerState.Manipulate).
            Grant(PlayerState.Idle, PlayerTrigger.DoneManipulate).
            Grant(PlayerState.Immobile, PlayerTrigger.GetImmobile).
            Grant(PlayerState.Dead, PlayerTrigger.BeKill).
            OnEntry(EnterManipulate).
            OnUpdate(UpdateManipulate);
        SetupState(PlayerState.Dead).
            OnEntry(EnterDead);// 死亡状态没有离开的转换

        // Idle is both the entry state and the target of every Done trigger.
        SetupEntryState(PlayerState.Idle);

        // Fetched here because UpdatePlayerWeapon and the later per-frame code need it. OnLazyLoad
        // fetches it again.
        dynamicData = GameSystem.Instance.dynamicData;
        dynamicData.UpdatePlayerWeapon(this.gameObject, weaponMask);
        // Both collections are bound to the same rigidbody as the one this controller moves.
        interactables.SetupRigid(characterRigid);
        soulboxCollection.SetupRigid(characterRigid);


        // Called only after all states and transitions are defined.
        StartMachine();
    }

    /// <summary>
    /// Builds the shield visual and both weapon controllers, then shows only the left weapon to
    /// match isLeftHand's starting value of true.
    /// </summary>
    protected override void OnLazyLoad()
    {
        dynamicData = GameSystem.Instance.dynamicData;
        int currentShieldElement = dynamicData.GetMagicShieldElement();
        // The shield resource path is the prefix plus the element number, so element 2 gives
        // "MagicShield_2".
        magicShieldRes.resPath = "MagicShield_" + currentShieldElement;
        GenerateMagicShield();

        GenerateWeaponControls();

        leftWeaponRoot.gameObject.SetActive(true);// 默认使用左手武器
        rightWeaponRoot.gameObject.SetActive(false);


        // ActivateDeathEffect runs when the animator leaves the die state. Its isDying guard
        // limits it to a death begun by EnterDead.
        animatorStateMachine.RegisterStateExitMethod(dieStateAnimator, ActivateDeathEffect);
    }
    /// <summary>
    /// The collection, weapon timer, status and pickup updates run every frame even while the game
    /// is not executing. Mana restore and all input handling run only while isGameExecute is true.
    /// </summary>
    protected override void CharacterUpdate()
    {
        // Refreshes which registered object counts as the top entry before UpdatePlayerInteract
        // reads ListTop.
        interactables.UpdateListTop();
        soulboxCollection.UpdateListTop();


        UpdateWeaponTimer(Time.deltaTime);
        UpdatePlayerStatus();
        UpdatePlayerPickup();

        if (GameSystem.Instance.isGameExecute)
        {
            dynamicData.UpdateManaAutoRestore(Time.deltaTime);

            // CanOperate only asks physicStatus, so input is ignored while a status effect blocks
            // control, whatever the state machine state.
            if (CanOperate())
            {
                if (InputManager.Instance.Data.leftAxis != Vector2.zero)
                {
                    // Only a non-zero stick is stored, so lastLeftAxis keeps the last real
                    // direction after the stick is released.
                    lastLeftAxis = InputManager.Instance.Data.leftAxis;
                }
                // 修复角色朝向改变时状态不会刷新的BUG
                if (InputManager.Instance.Data.rightAxis != Vector2.zero)
                {
                    // Facing, including auto-lock, is refreshed only on frames when the right
                    // stick is pushed. An attack coroutine refreshes it every frame while
                    // auto-lock is on.
                    UpdatePlayerFacing();
                }
                UpdatePlayerWeaponSwap();
                UpdatePlayerInteract();
                UpdatePlayerDodge();

                // Checked last, so a weapon swap on the same frame has already flipped isLeftHand
                // before the attack hand is chosen.
                CheckPlayerAttack();
            }
        }

    }

    #region State Update

    /// <summary>
    /// Only sets direction and speed. The base controller is left to apply them.
    /// </summary>
    private void UpdatePlayerMovement(Vector2 dir)
    {
        characterMoveDir = dir;
        characterMoveSpeed = dynamicData.GetPlayerMoveSpeed();
    }

    /// <summary>
    /// When the configured cooldown changes, the timer takes the new total and is marked finished,
    /// so a dodge is available right away. The values are compared with exact float equality.
    /// </summary>
    private void UpdatePlayerDodge()
    {
        if (dodgeCooldownTimer.GetTotalTime() != dynamicData.GetDodgeCooldownTime())
        {
            dodgeCooldownTimer.ChangeTotalTime(dynamicData.GetDodgeCooldownTime());
            dodgeCooldownTimer.FinishTimer();
        }

        dodgeCooldownTimer.UpdateTimer(Time.deltaTime);
        // Fired from any state, but only Idle and Move grant GetDodge. UpdateDodgeMove resets the
        // cooldown when the dodge actually starts.
        if (InputManager.Instance.Data.dodgeDown && dodgeCooldownTimer.Done)
        {
            FireTrigger(PlayerTrigger.GetDodge);
        }
    }

    /// <summary>
    /// Blocked while an attack coroutine is running, so the active weapon root never changes in the
    /// middle of an attack.
    /// </summary>
    private void UpdatePlayerWeaponSwap()
    {
        if (IsAlive && !isAttack)
        {
            if (InputManager.Instance.Data.rightSwitch)
            {
                isLeftHand = !isLeftHand;
                leftWeaponRoot.gameObject.SetActive(isLeftHand);
                rightWeaponRoot.gameObject.SetActive(!isLeftHand);

                // Tells other listeners which hand is now active after both roots have been
                // toggled.
                GameSystem.BroadcastPlayerWeaponSwap(isLeftHand);
            }
        }
    }

    /// <summary>
    /// One press can trigger both the top interactable and the top soul box.
    /// </summary>
    private void UpdatePlayerInteract()
    {
        if (InputManager.Instance.Data.interactDown)
        {
            // ListTop may be null when nothing is registered, and the null-conditional operator
            // then leaves interactable null.
            var interactable = interactables.ListTop?.GetComponent<Interactable>();
            if (interactable != null)
            {
                if (interactable.CanInteract())
                {
                    interactable.Interact(this.gameObject);
                }
            }
            var soulbox = soulboxCollection.ListTop?.GetComponent<ISoulBreaker>();
            if (soulbox != null)
            {
                // SoulBreak is called only when CheckLastDeath returns false.
                if (soulbox.CheckLastDeath() == false)
                {
                    soulbox.SoulBreak(this.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// With auto-lock on, facing points at the nearest enemy within weapon range. Otherwise it
    /// follows the raw right stick.
    /// </summary>
    private void UpdatePlayerFacing()
    {
        if (GameSystem.IsCurrentAutolock())
        {
            monsterDelta = GetClosestMonsterDelta();
            characterFaceDir = monsterDelta.normalized;
            lastLeftAxis = characterFaceDir;// 使得武器朝向最近的敌人
        }
        else
        {
            var inputData = InputManager.Instance.Data;
            characterFaceDir = inputData.rightRawAxis.normalized;
        }

        // A dot product of 0, such as facing straight up, counts as facing right.
        float xDir = Vector2.Dot(characterFaceDir, Vector2.right);
        var scale = Vector3.one;
        if (xDir >= 0)
        {
            characterAvatar.GetComponent<SpriteRenderer>().flipX = false;
            scale.x = 1f;
        }
        else
        {
            characterAvatar.GetComponent<SpriteRenderer>().flipX = true;
            scale.x = -1f;
        }

        // UpdatePlayerSlash reads this sign to choose how to orient each root.
        leftWeaponRoot.localScale = scale;
        rightWeaponRoot.localScale = scale;

        UpdatePlayerSlash(characterFaceDir);
    }

    /// <summary>
    /// Returns the vector to the closest enemy inside the weapon's search circle. For example, with
    /// a sword the radius is 1.6 and the start value is 3.2; enemies at distances 1.2 and 0.9 leave
    /// the 0.9 vector. If nothing is hit, it returns lastLeftAxis.
    /// </summary>
    private Vector2 GetClosestMonsterDelta()
    {
        var orig = characterRigid.position;
        var result = Vector2.zero;
        var checkR = GetCheckRangeByWeapon();
        var shortest = checkR * 2;// 绝不可能获取到这个值
        var hits = Physics2D.OverlapCircleAll(orig, checkR, monsterMask);
        if (hits != null && hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                var dir = (Vector2)hits[i].transform.position - orig;
                if (dir.magnitude < shortest)
                {
                    result = dir;
                    shortest = dir.magnitude;
                }
            }
        }
        else
        {
            result = lastLeftAxis;// 不存在怪物，索敌方向保持上一次滑动的方向
        }
        return result;
    }

    /// <summary>
    /// Unlisted weapon types fall back to a radius of 3. Every gun and wand type listed with the
    /// guns shares a radius of 6.
    /// </summary>
    private float GetCheckRangeByWeapon()
    {
        float r = 0;
        int type = isLeftHand ? dynamicData.GetPlayerLeftWeaponType() : dynamicData.GetPlayerRightWeaponType();
        switch (type)
        {
            case WeaponConfig.WEAPON_TYPE_SWORD:
                r = 1.6f;
                break;
            case WeaponConfig.WEAPON_TYPE_CLAYMORE:
                r = 2.4f;
                break;
            case WeaponConfig.WEAPON_TYPE_POLEARM:
                r = 3.2f;
                break;
            case WeaponConfig.WEAPON_TYPE_HAMMER:
                r = 2.4f;
                break;
            case WeaponConfig.WEAPON_TYPE_AUTOGUN:
            case WeaponConfig.WEAPON_TYPE_SEMIGUN:
            case WeaponConfig.WEAPON_TYPE_SHOTGUN:
            case WeaponConfig.WEAPON_TYPE_GRENADE:
            case WeaponConfig.WEAPON_TYPE_HANDWAND:
            case WeaponConfig.WEAPON_TYPE_MAGICWAND:
                r = 6f;
                break;
            case WeaponConfig.WEAPON_TYPE_STAVES:
                r = 4f;
                break;
            case WeaponConfig.WEAPON_TYPE_LONGWAND:
                r = 5f;
                break;
            default:
                r = 3f;
                break;
        }
        return r;
    }

    // 根据武器是近战武器、枪武器，调整武器方向
    private void UpdatePlayerSlash(Vector2 dir)
    {
        // A zero direction leaves both roots as they are. On a root mirrored to scale.x -1, its
        // right is set to the negated direction so the flipped weapon still points along dir.
        if (dir != Vector2.zero)
        {
            if (leftWeaponRoot != null)
            {
                if (leftWeaponRoot.localScale.x >= 0)
                {
                    leftWeaponRoot.right = dir.normalized;
                }
                else
                {
                    leftWeaponRoot.right = -dir.normalized;
                }
            }

            if (rightWeaponRoot != null)
            {
                bool isFacingRight = rightWeaponRoot.localScale.x >= 0;
                if (isFacingRight)
                {
                    rightWeaponRoot.right = dir.normalized;
                }
                else
                {
                    rightWeaponRoot.right = -dir.normalized;
                }
            }
        }
    }

    #endregion


    /// <summary>
    /// Weapon readiness timers live in dynamicData, so this forwards the frame time every frame.
    /// </summary>
    private void UpdateWeaponTimer(float deltaTime)
    {
        dynamicData.UpdateWeaponTimer(deltaTime);
    }

    #region Generate Weapon Controls
    /// <summary>
    /// Only the left controller is cleared, so GenerateWeaponControls rebuilds it and leaves the
    /// right one in place. Unity's Destroy removes the old object at the end of the frame.
    /// </summary>
    public void UpdatePlayerLeftWeaponControls()
    {
        // 先销毁原来的武器控制器
        Destroy(leftWeaponController.gameObject);
        leftWeaponController = null;
        // 再加载一个武器控制器
        GenerateWeaponControls();
    }
    public void UpdatePlayerRightWeaponControls()
    {
        Destroy(rightWeaponController.gameObject);
        rightWeaponController = null;
        GenerateWeaponControls();
    }

    /// <summary>
    /// Each slot gets a new controller only when its field is null and the resource path has data.
    /// Close-range and other non-gun weapons are turned -90 degrees on z, while guns keep zero
    /// rotation. Only close-range weapons register a slash callback.
    /// </summary>
    protected override void GenerateWeaponControls()
    {
        #region 左手武器
        int weaponType = dynamicData.GetPlayerLeftWeaponType();
        dynamicData.GetPlayerLeftElement();// 武器附元素
        if (leftWeaponController == null)
        {
            var res = GetWeaponControllerURI(weaponType);
            if (res.resPath.HasData())
            {
                var go = GameSystem.CreateObject(res);
                go.transform.SetParent(leftWeaponRoot);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                leftWeaponController = go.GetComponent<WeaponAnimController>();
            }
        }
        if (WeaponConfig.CheckCloseWeapon(weaponType))
        {
            var angle = Vector3.zero;
            angle.z = -90f;
            leftWeaponController.transform.localEulerAngles = angle;
            // LeftSlashCallback is the step that makes the swing hit and frees isPreAtk for the
            // next swing.
            leftWeaponController.weaponFX.RegisterEvent(0.05f, LeftSlashCallback);
        }
        else
        {
            if (WeaponConfig.CheckGunWeapon(weaponType))
            {
                leftWeaponController.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                var angle = Vector3.zero;
                angle.z = -90f;
                leftWeaponController.transform.localEulerAngles = angle;
            }
        }
        #endregion

        #region 右手武器
        // Same steps as the left slot, using the right weapon data, root and callback.
        weaponType = dynamicData.GetPlayerRightWeaponType();
        dynamicData.GetPlayerRightElement();// 武器附元素
        if (rightWeaponController == null)
        {
            var res = GetWeaponControllerURI(weaponType);
            if (res.resPath.HasData())
            {
                var go = GameSystem.CreateObject(res);
                go.transform.SetParent(rightWeaponRoot);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                rightWeaponController = go.GetComponent<WeaponAnimController>();
            }
        }
        if (WeaponConfig.CheckCloseWeapon(weaponType))
        {
            var angle = Vector3.zero;
            angle.z = -90f;
            rightWeaponController.transform.localEulerAngles = angle;
            rightWeaponController.weaponFX.RegisterEvent(0.05f, RightSlashCallback);
        }
        else
        {
            if (WeaponConfig.CheckGunWeapon(weaponType))
            {
                rightWeaponController.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                var angle = Vector3.zero;
                angle.z = -90f;
                rightWeaponController.transform.localEulerAngles = angle;
            }
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Halves movement speed while physicStatus reports a slow-down. BeKill is fired on every frame
    /// with no health, but only the first one from a granting state leads anywhere.
    /// </summary>
    private void UpdatePlayerStatus()
    {
        characterMoveSpeedRatio = physicStatus.CheckSlowDown() ? 0.5f : 1f;
        if (dynamicData.PlayerHasHealth() == false)// 检查角色是否死亡
        {
            FireTrigger(PlayerTrigger.BeKill);
        }

    }

    // 拾取物启动拾取，拾取动作由拾取物执行
    private void UpdatePlayerPickup()
    {
        // Every object in a radius of 2 whose tag passes CheckPickupTag has its own IPickup run
        // the pickup. A tagged object without IPickup fails at the call.
        if (IsAlive)
        {
            var hits = Physics2D.OverlapCircleAll(characterRigid.position, 2f, pickupMask);
            if (hits != null && hits.Length > 0)
            {
                foreach (var hit in hits)
                {
                    if (GlobalConfigs.CheckPickupTag(hit.tag))
                    {
                        hit.GetComponent<IPickup>().Pickup(this.gameObject);
                    }
                }
            }
        }
    }

    // 索敌方向使用武器开火方向
    private void CheckPlayerAttack()
    {
        // No attack starts while an attack is running or while the player is being pushed in the
        // Manipulate state.
        if (IsAlive && !isAttack && !CurrentState.Equals(PlayerState.Manipulate))
        {
            if (InputManager.Instance.Data.rightAttackDown)
            {
                if (this.isLeftHand)
                    StartCoroutine(ExecutePlayerLeftAttack());
                else
                    StartCoroutine(ExecutePlayerRightAttack());
            }
        }
    }

    #region 攻击过程
    /// <summary>
    /// Loops once per frame until the attack button is released. Close and shooting weapons attack
    /// repeatedly while it is held, and magic weapons only aim and fire on release. The weapon data
    /// is captured at the start, so a change mid-attack is not seen.
    /// </summary>
    private IEnumerator ExecutePlayerLeftAttack()
    {
        var leftWeapon = dynamicData.GetPlayerLeftWeapon();
        int leftWeaponType = leftWeapon.GetWeaponType();
        int leftWeaponElement = dynamicData.GetPlayerLeftElement();
        float manaCost = leftWeapon.GetWeaponManaCost();

        // This stays true until the final frame below, which blocks swaps and a second coroutine.
        isAttack = true;
        while (!InputManager.Instance.Data.rightAttackUp)
        {
            if (GameSystem.IsCurrentAutolock())
            {
                UpdatePlayerFacing();
            }

            if (WeaponConfig.CheckCloseWeapon(leftWeaponType))
            {
                // isPreAtk is set before the mana check. After that only LeftSlashCallback or a
                // failed mana check clears it, which limits swings to one per callback.
                if (!isPreAtk && leftWeapon.Ready())
                {
                    isPreAtk = true;
                    if (dynamicData.CheckPlayerMana(manaCost))
                    {
                        leftWeaponController.DoAttack();
                        if (leftWeaponElement != ElementConfig.ELEMENT_NONE)
                        {
                            dynamicData.PlayerConsumeMana(manaCost);
                        }
                        else// 武器没有元素属性，武器自带的动画效果，比元素动画更耗费魔力
                        {
                            dynamicData.PlayerConsumeMana(leftWeaponType);
                        }
                    }
                    else
                    {
                        isPreAtk = false;
                    }
                }
            }
            else if (WeaponConfig.CheckShootWeapon(leftWeaponType))
            {
                // TakeShot clears isPreAtk at once, so the pace of fire is set only by
                // leftWeapon.Ready().
                if (!isPreAtk && leftWeapon.Ready())
                {
                    if (dynamicData.CheckPlayerMana(manaCost))
                    {
                        leftWeaponController.DoAttack();
                        TakeShot(-1, leftWeaponController.GetEffectPosition(), characterFaceDir);
                        dynamicData.PlayerConsumeMana(manaCost);
                    }
                    else
                    {
                        isPreAtk = false;
                    }
                }
            }
            else if (WeaponConfig.CheckMagicWeapon(leftWeaponType))
            {
                // While the button is held, the indicator is shown and repositioned each frame,
                // and no mana is spent.
                if (!isPreAtk && leftWeapon.Ready())
                {
                    UpdateMagicIndicator(leftMagicArea, leftWeaponType);
                }
            }

            yield return null;
        }

        // The cast happens once, on release, at the indicator's position. If mana is short, the
        // indicator is hidden without casting.
        if (WeaponConfig.CheckMagicWeapon(leftWeaponType))
        {
            if (leftWeapon.Ready())
            {
                if (dynamicData.CheckPlayerMana(manaCost))
                {
                    leftWeaponController.DoAttack();
                    ReleaseMagic(-1, leftMagicArea.transform.position);
                    dynamicData.PlayerConsumeMana(manaCost);
                }
                else
                {
                    leftMagicArea.gameObject.SetActive(false);
                }
            }
        }

        // Waits one more frame before clearing the flags, so the attack state lasts through the
        // release frame.
        yield return null;

        isAttack = false;
        isPreAtk = false;
    }

    /// <summary>
    /// Mirrors ExecutePlayerLeftAttack for the right slot, passing hand 1 to TakeShot and
    /// ReleaseMagic.
    /// </summary>
    private IEnumerator ExecutePlayerRightAttack()
    {
        var rightWeapon = dynamicData.GetPlayerRightWeapon();
        int rightWeaponType = rightWeapon.GetWeaponType();
        int rightWeaponElement = dynamicData.GetPlayerRightElement();
        float manaCost = rightWeapon.GetWeaponManaCost();

        isAttack = true;
        while (!InputManager.Instance.Data.rightAttackUp)
        {
            if (GameSystem.IsCurrentAutolock())
            {
                UpdatePlayerFacing();
            }

            if (WeaponConfig.CheckCloseWeapon(rightWeaponType))
            {
                if (!isPreAtk && rightWeapon.Ready())
                {
                    isPreAtk = true;
                    if (dynamicData.CheckPlayerMana(manaCost))
                    {
                        rightWeaponController.DoAttack();
                        if (rightWeaponElement != ElementConfig.ELEMENT_NONE)
                        {
                            dynamicData.PlayerConsumeMana(manaCost);
                        }
                        else// 武器没有元素属性，武器自带的动画效果，比元素动画更耗费魔力
                        {
                            dynamicData.PlayerConsumeMana(rightWeaponType);
                        }
                    }
                    else
                    {
                        isPreAtk = false;
                    }
                }
            }
            else if (WeaponConfig.CheckShootWeapon(rightWeaponType))
            {
                if (!isPreAtk && rightWeapon.Ready())
                {
                    if (dynamicData.CheckPlayerMana(manaCost))
                    {
                        rightWeaponController.DoAttack();
                        TakeShot(1, rightWeaponController.GetEffectPosition(), characterFaceDir);
                        dynamicData.PlayerConsumeMana(manaCost);
                    }
                    else
                    {
                        isPreAtk = false;
                    }
                }
            }
            else if (WeaponConfig.CheckMagicWeapon(rightWeaponType))
            {
                if (!isPreAtk && rightWeapon.Ready())
                {
                    UpdateMagicIndicator(rightMagicArea, rightWeaponType);
                }
            }

            yield return null;
        }


        if (WeaponConfig.CheckMagicWeapon(rightWeaponType))
        {
            if (rightWeapon.Ready())
            {
                if (dynamicData.CheckPlayerMana(manaCost))
                {
                    rightWeaponController.DoAttack();
                    ReleaseMagic(1, rightMagicArea.transform.position);
                    dynamicData.PlayerConsumeMana(manaCost);
                }
                else
                {
                    rightMagicArea.gameObject.SetActive(false);
                }
            }
        }

        yield return null;

        isAttack = false;
        isPreAtk = false;
    }

    #endregion


    /// <summary>
    /// Uses the player's current position and facing at callback time, not those at the start of
    /// the swing.
    /// </summary>
    private void LeftSlashCallback(GameObject vfx)
    {
        dynamicData.GetPlayerLeftWeapon()?.DoAttack(this.characterRigid.position, characterFaceDir);
        isPreAtk = false;
    }

    private void RightSlashCallback(GameObject vfx)
    {
        dynamicData.GetPlayerRightWeapon()?.DoAttack(this.characterRigid.position, characterFaceDir);
        isPreAtk = false;
    }


    /// <summary>
    /// TORNADO gets a 6×6 indicator and BOMBARD a 10×10 one. Other magic types keep the current
    /// size.
    /// </summary>
    private void UpdateMagicIndicator(SpriteRenderer area, int weaponType)
    {
        if (!area.gameObject.activeSelf)
        {
            area.gameObject.SetActive(true);
        }

        if (weaponType == (int)WeaponConfig.MagicWeapon.TORNADO)
        {
            area.size = Vector2.one * 3 * 2;
        }
        else if (weaponType == (int)WeaponConfig.MagicWeapon.BOMBARD)
        {
            area.size = Vector2.one * 5 * 2;
        }

        area.transform.localPosition = GetMagicOffsetByType(weaponType);
    }

    /// <summary>
    /// Hand -1 selects the left weapon, and any other value the right one.
    /// </summary>
    private void TakeShot(int hand, Vector3 gunPoint, Vector2 dir)
    {
        if (hand == -1)
        {
            dynamicData.GetPlayerLeftWeapon().DoAttack(gunPoint, dir);
            isPreAtk = false;
        }
        else
        {
            dynamicData.GetPlayerRightWeapon().DoAttack(gunPoint, dir);
            isPreAtk = false;
        }
    }

    /// <summary>
    /// Magic is cast at a point with a zero direction. The matching indicator is then hidden and
    /// the swing gate opened.
    /// </summary>
    private void ReleaseMagic(int hand, Vector2 magicPoint)
    {
        if (hand == -1)
        {
            dynamicData.GetPlayerLeftWeapon().DoAttack(magicPoint, Vector2.zero);
            leftMagicArea.gameObject.SetActive(false);
            isPreAtk = false;
        }
        else
        {
            dynamicData.GetPlayerRightWeapon().DoAttack(magicPoint, Vector2.zero);
            rightMagicArea.gameObject.SetActive(false);
            isPreAtk = false;
        }
    }

    /// <summary>
    /// Only TORNADO is offset, along the area's local x-axis. With auto-lock the offset is the
    /// distance to the locked enemy. Otherwise it is the stick magnitude, times 4 on a non-keyboard
    /// device and capped at 4. For example, a gamepad magnitude of 0.7 gives 2.8. All other types
    /// get zero.
    /// </summary>
    private Vector3 GetMagicOffsetByType(int type)
    {
        var result = Vector3.zero;
        if (type == (int)WeaponConfig.MagicWeapon.TORNADO)
        {
            if (GameSystem.IsCurrentAutolock())
            {
                result = Vector3.right * monsterDelta.magnitude;
            }
            else
            {
                result = Vector3.right * InputManager.Instance.Data.rightRawAxis.magnitude;
                if (!GameSystem.IsCurrentKeyboard())
                {
                    result *= 4;
                }

                if (result.magnitude > 4f)
                {
                    result = result.normalized * 4f;
                }
            }
        }

        return result;
    }


    #region State Methods

    /// <summary>
    /// Clears both the walk and dizzy flags, because Idle is the return point from Move, Immobile,
    /// Manipulate and Dodge.
    /// </summary>
    private void EnterIdle()
    {
        characterMoveDir = Vector2.zero;
        animatorStateMachine.Animator.SetBool(hashWalkMarkAnimator, false);
        animatorStateMachine.Animator.SetBool(hashDizzyMarkAnimator, false);
    }

    private void UpdateIdle()
    {
        if (InputManager.Instance.Data.leftAxis != Vector2.zero)
        {
            FireTrigger(PlayerTrigger.StartMove);
        }
    }

    private void EnterMove()
    {
        animatorStateMachine.Animator.SetBool(hashWalkMarkAnimator, true);
    }

    /// <summary>
    /// Direction is normalized, so stick tilt does not change speed. A zero axis stops movement on
    /// the same frame it is read.
    /// </summary>
    private void UpdateMove()
    {
        var moveAxis = InputManager.Instance.Data.leftAxis;
        UpdatePlayerMovement(moveAxis.normalized);
        if (moveAxis == Vector2.zero)
        {
            FireTrigger(PlayerTrigger.StopMove);
        }
    }

    /// <summary>
    /// The dodge is driven entirely by the coroutine, which fires DoneDodge itself, so UpdateDodge
    /// has no work.
    /// </summary>
    private void EnterDodge()
    {
        StartCoroutine(UpdateDodgeMove());
    }

    private void UpdateDodge()
    {
    }

    /// <summary>
    /// Movement is stopped on entry. UpdateImmobile leaves as soon as physicStatus allows control
    /// again.
    /// </summary>
    private void EnterImmobile()
    {
        characterMoveDir = Vector2.zero;
        characterMoveSpeed = 0f;
        animatorStateMachine.Animator.SetBool(hashDizzyMarkAnimator, true);
    }

    private void UpdateImmobile()
    {
        if (physicStatus.CheckCanOperate())
        {
            FireTrigger(PlayerTrigger.DoneImmobile);
        }
    }

    /// <summary>
    /// Speed starts at the imposed force and falls linearly to 0 over manipulateTimer. For example,
    /// a force of 10 at 50% elapsed gives 5. The state is left only once the timer is done and
    /// control is allowed.
    /// </summary>
    private void EnterManipulate()
    {
        characterMoveDir = imposeForceDir;
        characterMoveSpeed = imposeForceValue;
        manipulateTimer.ResetTimer();
        animatorStateMachine.Animator.SetBool(hashDizzyMarkAnimator, true);
    }
    private void UpdateManipulate()
    {
        manipulateTimer.UpdateTimer(Time.deltaTime);
        if (manipulateTimer.Done == false)
        {
            characterMoveSpeed = Mathf.Lerp(imposeForceValue, 0f, manipulateTimer.GetPercentage());
        }
        else
        {
            if (physicStatus.CheckCanOperate())
            {
                FireTrigger(PlayerTrigger.DoneManipulate);
            }
        }
    }

    /// <summary>
    /// Turns off physics simulation and sets isDying, which ActivateDeathEffect checks when the die
    /// animation ends.
    /// </summary>
    private void EnterDead()
    {
        characterMoveDir = Vector2.zero;
        animatorStateMachine.Animator.SetBool(hashDeadMarkAnimator, true);
        IsAlive = false;
        characterRigid.simulated = false;
        this.isDying = true;
    }

    protected bool CanOperate()
    {
        return physicStatus.CheckCanOperate();
    }

    /// <summary>
    /// ChangeState goes to Idle directly, without a trigger.
    /// </summary>
    protected void StopBehavior()
    {
        ChangeState(PlayerState.Idle);
    }



    #endregion

    #region 通用效果实现

    /// <summary>
    /// The avatar is hidden and physics is off for the whole dodge, and the cooldown starts here.
    /// One frame later the player jumps to a checked target, and then fades back in over about 0.1
    /// s, since timer grows ten times faster than real time. Physics is turned back on and
    /// DoneDodge returns to Idle.
    /// </summary>
    private IEnumerator UpdateDodgeMove()
    {
        var originColor = avatarSprite.color;
        characterRigid.simulated = false;// Character不再受Physics2D管理
        avatarSprite.color = Color.clear;


        var flashGO = GameSystem.CreateObject(flashRes);
        flashGO.transform.position = transform.position;
        var flashEffect = flashGO.GetComponent<ParticleController>();
        flashEffect.SetupAutoDestory();
        flashEffect.StartPlay();


        dodgeCooldownTimer.ResetTimer();
        GameSystem.PlaySFX("DodgeFlash");

        yield return null;

        var targetPos = transform.position;
        if (InputManager.Instance.Data.leftAxis != Vector2.zero)
        {
            // The dodge distance equals the current move speed. For example, a speed of 5 moves 5
            // units along the move direction, or along the facing direction when the stick is
            // idle.
            targetPos += (Vector3)(characterMoveDir * characterMoveSpeed);
        }
        else
        {
            targetPos += (Vector3)(characterFaceDir * characterMoveSpeed);
        }
        transform.position = FlashTargetCheck(targetPos);
        yield return null;

        var timer = 0f;
        while (timer < 1f)
        {
            timer += Time.deltaTime * 10;
            avatarSprite.color = Color.Lerp(Color.clear, originColor, timer);
            yield return null;
        }

        characterRigid.simulated = true;
        FireTrigger(PlayerTrigger.DoneDodge);
    }

    /// <summary>
    /// Clamps the target into the map. If that point is blocked by a flash block, it steps back
    /// from the target toward the start one unit at a time. For example, a 5.4-unit dodge tests the
    /// target minus 1 through minus 4. If all are blocked, a circle cast stops the player at the
    /// first blocking surface, or in place if nothing is hit.
    /// </summary>
    private Vector3 FlashTargetCheck(Vector3 targetPosition)
    {
        var targetPos = (Vector2)targetPosition;
        var rawDir = targetPos - characterRigid.position;

        targetPosition = GameSystem.Instance.mapService.ClampPointWithinMap(targetPosition, characterCollider.radius);

        if (GameSystem.Instance.mapService.CheckFlashBlock(targetPosition))
        {
            var step = rawDir.normalized;
            int count = Mathf.FloorToInt(rawDir.magnitude);
            for (int i = 1; i < count; i++)
            {
                var iterPos = targetPos - step * i;
                if (GameSystem.Instance.mapService.CheckFlashBlock(iterPos) == false)
                {
                    return iterPos;
                }
            }

            var hit = Physics2D.CircleCast(characterRigid.position, characterCollider.radius, rawDir.normalized, rawDir.magnitude, blockMask);
            if (hit)
            {
                // Offsets along the hit normal by the collider radius so the player ends up beside
                // the surface, not inside it.
                return hit.point + hit.normal * characterCollider.radius;
            }
            else
            {
                return transform.position;
            }
        }
        else
        {
            return targetPosition;
        }
    }


    /// <summary>
    /// Hides both weapons, both aiming areas and the status visuals, then plays the death particle.
    /// Its finish callback ends the game.
    /// </summary>
    private void ActivateDeathEffect()
    {
        if (isDying)
        {
            leftMagicArea.gameObject.SetActive(false);
            rightMagicArea.gameObject.SetActive(false);

            leftWeaponRoot.gameObject.SetActive(false);
            rightWeaponRoot.gameObject.SetActive(false);

            elementBuffer.gameObject.SetActive(false);
            physicStatus.gameObject.SetActive(false);

            var dieEffect = GameSystem.CreateObject(deathEffectRes);
            dieEffect.transform.position = transform.position;
            var deathParticle = dieEffect.GetComponent<ParticleController>();
            deathParticle.RegisterFinishCallback(OnAfterDeath);
            deathParticle.SetupAutoDestory();
            deathParticle.StartPlay();
            avatarSprite.color = Color.clear;


            GameSystem.PlaySFX("CharacterDeath");
            isDying = false;
        }
    }

    /// <summary>
    /// Destroys the player, then plays the game-over sound and requests the game-over window using
    /// the identifier's tag name.
    /// </summary>
    private void OnAfterDeath(GameObject vfx)
    {
        Destroy(this.gameObject);
        GameSystem.PlaySFX("GameOver");
        WindowUtils.RequestGameOverWindow(identifier.TagName);
    }

    #endregion

    #region IOverwhelming
    // 以碰撞体为标识的物体的互动方法
    public void RegisterInteractable(GameObject it)
    {
        // These methods are the only way objects enter the collections that UpdatePlayerInteract
        // reads.
        interactables.RegisterObject(it);
    }
    public void UnregisterInteractable(GameObject it)
    {
        interactables.UnregisterObject(it);
    }

    public void RegisterSoulBox(GameObject soulbox)
    {
        soulboxCollection.RegisterObject(soulbox);
    }

    public void UnregisterSoulBox(GameObject soulbox)
    {
        soulboxCollection.UnregisterObject(soulbox);
    }

    /// <summary>
    /// Shows the fixed info text and then kills the player, whatever src is.
    /// </summary>
    public void GetOverwhelmed(GameObject src)
    {
        DispatchCommonInfo("恶魔主宰");
        FireTrigger(PlayerTrigger.BeKill);
    }
    #endregion

    #region BaseCharacter Interface

    /// <summary>
    /// Dodging makes the player immune to damage.
    /// </summary>
    public override bool CanGetDamage()
    {
        return !CurrentState.Equals(PlayerState.Dodge);
    }

    protected override void GetImmobile()
    {
        FireTrigger(PlayerTrigger.GetImmobile);
    }

    /// <summary>
    /// Types 0 and 2 reduce health directly. Type 1 also forces Idle first, and type 3 goes through
    /// TakeDamage with the DOT-buff source. Other types do nothing.
    /// </summary>
    protected override void UpdateDOTBuffer(int type, float dmg)
    {
        switch (type)
        {
            case 0:
                ChangeHealth(-dmg);
                break;
            case 1:
                StopBehavior();
                ChangeHealth(-dmg);
                break;
            case 2:
                ChangeHealth(-dmg);
                break;
            case 3:
                TakeDamage(0, 0, dmg, GlobalConfigs.ENUM_DAMAGE_SOURCE_DOT_BUFF);
                break;
        }
    }

    #region Change Status Value

    /// <summary>
    /// Immune only to the element that matches the current magic shield.
    /// </summary>
    protected override bool CheckElementImmune(int element)
    {
        return element == dynamicData.GetMagicShieldElement();
    }

    /// <summary>
    /// The sign picks restore or reduce, and the reduction gets a positive amount. A zero value
    /// goes to reduce with 0.
    /// </summary>
    protected override void ChangeMagicShield(float value)
    {
        if (value > 0)
        {
            dynamicData.PlayerRestoreMagicShield(value);
        }
        else
        {
            dynamicData.PlayerReduceMagicShield(-value);
        }
    }

    protected override void ChangePhysicShield(float value)
    {
        if (value > 0)
        {
            dynamicData.PlayerRestorePhysicShield(value);
        }
        else
        {
            dynamicData.PlayerReducePhysicShield(-value);
        }
    }

    protected override void ChangeHealth(float value)
    {
        if (value > 0)
        {
            dynamicData.PlayerRestoreHealth(value);
        }
        else
        {
            dynamicData.PlayerDamageHealth(-value);
        }
    }

    #endregion

    #region Damage
    /// <summary>
    /// Damage is divided by 1 + 0.1 × resist. For example, a resist of 10 halves 100 damage to 50.
    /// </summary>
    protected override float MagicDamageMultiplier(int element, float dmg)
    {
        float resp = dynamicData.GetPlayerMagicResist();
        return (1 / (0.1f * resp + 1)) * dmg;
    }

    /// <summary>
    /// While a magic shield exists, it takes the whole hit and health is untouched. A relation of 1
    /// doubles the shield loss and -1 halves it. Health damage also posts a damage-info display.
    /// </summary>
    protected override void ApplyMagicDamage(int element, float dmg, int source)
    {
        if (CheckMagicShield())
        {
            int shieldAttr = dynamicData.GetMagicShieldElement();
            int compare = GameSystem.Instance.persistData.GetElementRelation(shieldAttr, element);
            float subValue = MagicDamageMultiplier(element, dmg);
            if (compare != -1)
            {
                if (compare == 1)
                {
                    subValue *= 2f;
                }
            }
            else
            {
                subValue /= 2f;
            }

            ChangeMagicShield(-subValue);
            UpdateMagicShield();
        }
        else
        {
            float damageValue = MagicDamageMultiplier(element, dmg);
            ChangeHealth(-damageValue);
            DispatchDamageInfo(element, damageValue);
        }
    }

    protected override float PhysicDamageMultiplier(float dmg)
    {
        float resp = dynamicData.GetPlayerPhysicResist();
        return (1 / (0.1f * resp + 1)) * dmg;
    }

    /// <summary>
    /// A physical shield takes 80% of the resisted damage and health takes none. For example, 100
    /// damage with a resist of 5 gives 66.7, so the shield loses 53.3.
    /// </summary>
    protected override void ApplyPhysicDamage(float dmg, int source)
    {
        if (CheckPhysicShield())
        {
            float subValue = PhysicDamageMultiplier(dmg);
            subValue *= 0.8f;
            ChangePhysicShield(-subValue);
        }
        else
        {
            float damageValue = PhysicDamageMultiplier(dmg);
            ChangeHealth(-damageValue);
            DispatchDamageInfo(0, damageValue);
        }
    }

    #endregion

    public override void InstantKill(GameObject src, string info)
    {
        DispatchCommonInfo(info);
        FireTrigger(PlayerTrigger.BeKill);
    }
    /// <summary>
    /// Stores the push for EnterManipulate before firing the trigger. Dodge and Dead do not grant
    /// GetManipulate.
    /// </summary>
    public override void ImposeForce(Vector2 dir, float force)
    {
        imposeForceDir = dir;
        imposeForceValue = force;
        FireTrigger(PlayerTrigger.GetManipulate);
    }
    #endregion
    
    #region 剧情中角色回复
    /// <summary>
    /// After the base recovery, restores a quarter of total health (50 of 200, for example) and
    /// resets mana.
    /// </summary>
    public override void StatusRecover()
    {
        base.StatusRecover();
        
        float totalHealth = dynamicData.GetPlayerTotalHealth();
        totalHealth *= 0.25f;
        dynamicData.PlayerRestoreHealth(totalHealth);
        dynamicData.PlayerResetMana();
    }
    #endregion


    #region Get Methods
    /// <summary>
    /// Both shield checks read dynamicData. The damage methods use them to decide whether a shield
    /// absorbs a hit.
    /// </summary>
    public override bool CheckPhysicShield()
    {
        return dynamicData.PlayerHasPhysicShield();
    }
    public override bool CheckMagicShield()
    {
        return dynamicData.PlayerHasMagicShield();
    }

    #endregion

}
