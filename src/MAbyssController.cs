/*
 * Drives a monster that each frame slows nearby bodies in proportion to their distance, sometimes
 * overwhelms the nearby player, and rerolls two immune elements on a timer. Attacks share one
 * AreaIndicator. Attack picks either the close swing or the fire pillar. The indicator then counts
 * down, and its callback plays the weapon animation so the weapon hits. isPreAtk is raised when an
 * attack starts and cleared by the slash animation event or the magic callback, and it blocks new
 * attacks in between. The immune pair decides whether magic damage and magic element effects reach
 * the base logic.
 */
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Utils;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class MAbyssController : BaseMonsterController
{
    ResourceURI areaIndicatorRes;
    AreaIndicator areaIndicator;
    LayerMask pressureLayer;
    /// <summary>
    /// Objects currently slowed by ImposePressure. An entry stays until it is measured out of range
    /// or destroyed, and the Contains check keeps the list free of duplicates.
    /// </summary>
    List<GameObject> lastPressureTargetList;

    /// <summary>
    /// The two immune element values. Both keep the int default 0 until RandomPickImmuneElement
    /// first runs, and after that the two always differ.
    /// </summary>
    int randomImmune_0;
    int randomImmune_1;
    /// <summary>
    /// Reusable buffer of candidate elements, refilled on every reroll.
    /// </summary>
    List<int> elementList;

    CommonTimer randomImmuneTimer;
    CommonTimer overwhelmCooldownTimer;

    protected override void PreloadCharacter()
    {
        base.PreloadCharacter();

        elementList = new List<int>();
        lastPressureTargetList = new List<GameObject>();

        overwhelmCooldownTimer = new CommonTimer(180, false);
        randomImmuneTimer = new CommonTimer(30f, true);

        areaIndicatorRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
        // Both the Enemy and Player layers are pressed, so other monsters are slowed as well as
        // the player.
        pressureLayer = LayerMask.GetMask("Enemy", "Player");
    }

    protected override void CharacterUpdate()
    {
        base.CharacterUpdate();

        // Pressure runs every frame before the timers are checked, whatever the attack state.
        ImposePressure();

        // The cooldown is advanced before the range test, so PowerOverwhelming sees this frame's
        // timer state.
        overwhelmCooldownTimer.UpdateTimer(Time.deltaTime);
        if (CheckOverwhelmInRange())
        {
            PowerOverwhelming();
        }

        randomImmuneTimer.UpdateTimer(Time.deltaTime);
        if(randomImmuneTimer.Done)
        {
            RandomPickImmuneElement();
            // The timer is reset only after a reroll, so the immune pair changes once per timer
            // period.
            randomImmuneTimer.ResetTimer();
        }
    }

    /// <summary>
    /// Draws two distinct values from 1 to 5. The first pick is removed from the list before the
    /// second draw, so the pair can never repeat a value.
    /// </summary>
    void RandomPickImmuneElement()
    {
        elementList.Clear();

        for(int i = 1; i <= 5; ++i)
        {
            elementList.Add(i);
        }
        elementList.Shuffle();

        int index = SeldaDex.Utils.NumberUtils.RandomInteger(elementList.Count - 1);
        randomImmune_0 = elementList[index];
        elementList.RemoveAt(index);

        index =  SeldaDex.Utils.NumberUtils.RandomInteger(elementList.Count - 1);
        randomImmune_1 = elementList[index];
    }

    /// <summary>
    /// A zero direction is skipped, which keeps the last aim. When weaponRoot is mirrored (negative
    /// x scale), the right axis is set against dir so the flipped weapon still points along dir on
    /// screen.
    /// </summary>
    protected override void UpdateMonsterSlash(Vector2 dir)
    {
        if (dir != Vector2.zero && weaponRoot != null)
        {
            if(weaponRoot.localScale.x >= 0)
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
    /// Builds the weapon animation controller under weaponRoot when the weapon has a controller
    /// path. For the slash weapon it also hooks SlashCallback onto the effect, 0.05 into its
    /// playback.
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

            // The local GameObject shadows the field, so this. is needed to store the component.
            // The RegisterEvent call below reads the field, because the local ends with the if
            // block.
            this.weaponController = weaponController.GetComponent<WeaponAnimController>();
        }

        if (weaponType == WeaponConfig.WEAPON_SLASH)
        {
            weaponController.weaponFX.RegisterEvent(0.05f, SlashCallback);
        }
    }

    /// <summary>
    /// Last step of the slash chain. The weapon hits from the monster's position along its facing,
    /// and clearing isPreAtk lets the next attack start.
    /// </summary>
    void SlashCallback(GameObject vfx)
    {
        IWeapon currWeapon = GetCurrentWeapon();
        currWeapon?.DoAttack(characterRigid.position, characterFaceDir);

        isPreAtk = false;
    }

    /// <summary>
    /// Starts a slash only when no attack is pending and the weapon reports ready. isPreAtk is
    /// raised first, so calls on later frames are refused until SlashCallback clears it.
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
            // The facing is taken from the target offset, not a normalized direction.
            // UpdateMonsterSlash normalizes it anyway.
            UpdateMonsterFacing(target - characterRigid.position);

            MagicFire(target, GetWeaponType());
        }
    }

    /// <summary>
    /// areaIndicator is shared with MagicRelease and is created by whichever method runs first.
    /// When it is created here, it sits at weaponRoot's origin and is turned -90 degrees about z so
    /// the box follows the weapon's aim.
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

        // The callback is set again before every start, because MagicRelease points the same
        // indicator at its own callback.
        areaIndicator.SetupAreaCallback(BladeSwingCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_BOX);
        int bladeType = GetWeaponType();
        areaIndicator.StartIndicator(GetWeaponIndicatorDelay(bladeType), WeaponConfig.GetCloseRadiusByType(bladeType));
    }

    /// <summary>
    /// Plays the weapon animation once the box countdown ends. The hit itself comes later, from
    /// SlashCallback through the animation event.
    /// </summary>
    void BladeSwingCallback(Vector2 pos)
    {
        weaponController.DoAttack();
    }

    /// <summary>
    /// Only the fire pillar is handled. The release point is always 4 units from the monster toward
    /// the target, with radius 3. Example: with the monster at (0,0), a target at (10,0) and a
    /// target at (1,0) both give the point (4,0).
    /// </summary>
    void MagicFire(Vector2 target, int type)
    {
        if(type == WeaponConfig.WEAPON_FIRE_PILLAR) 
        {
            Vector2 dir = target - characterRigid.position;
            float dist = 4.0f;
            Vector3 releasePoint = characterRigid.position + dir.normalized * dist;
            MagicRelease(releasePoint, 3.0f, GetWeaponIndicatorDelay(type));
        }
    }

    void MagicRelease(Vector3 point, float radius, float delay)
    {
        if (areaIndicator == null)
        {
            GameObject areaController = GameObject.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(areaIndicatorRes), transform);
            areaController.transform.rotation = Quaternion.identity;
            areaIndicator = areaController.GetComponent<AreaIndicator>();
        }

        // Orientation and position are set on every cast, because the indicator may be left over
        // from an earlier swing or cast.
        areaIndicator.transform.right = transform.right;
        areaIndicator.transform.position = point;
        areaIndicator.SetupAreaCallback(MagicReleaseCallback);
        areaIndicator.SetupType(AreaIndicator.TYPE_CIRCLE);
        areaIndicator.StartIndicator(delay, radius);
    }

    /// <summary>
    /// Unlike the slash, the magic hit lands at the indicator position with a zero direction, right
    /// after the animation starts.
    /// </summary>
    void MagicReleaseCallback(Vector2 position)
    {
        isPreAtk = false;
        IWeapon currWeapon = GetCurrentWeapon();

        weaponController.DoAttack();
        currWeapon.DoAttack(position, Vector2.zero);
    }

    public override void Attack(Vector2 target)
    {
        // The slash receives a normalized direction. Every other weapon goes to MagicAttack, which
        // receives the target position itself.
        if (weapon.weaponType == WeaponConfig.WEAPON_SLASH)
        {
            CloseAttack((target - characterRigid.position).normalized);
        }
        else 
        {
            MagicAttack(target);
        }     
    }

    protected override void InteruptAttack()
    {
        base.InteruptAttack();
        // The shared indicator is stopped as well as the base interruption, but only if it was
        // ever created.
        if(areaIndicator != null)
        {
            areaIndicator.StopIndicator();
        }
    }


    protected override void ApplyMagicDamage(int element, float dmg, int source)
    {
        // An immune element produces only the info message, and no damage reaches the base.
        if(element == randomImmune_0 || element == randomImmune_1)
        {
            DispatchCommonInfo("免疫");
        }
        else
        {
            base.ApplyMagicDamage(element, dmg, source);
        }
    }

    protected override void ApplyMagicElement(int element, int enhance, int source)
    {
        // Immune elements are dropped silently here, with no message.
        if(element != randomImmune_0 && element != randomImmune_1)
        {
            base.ApplyMagicElement(element, enhance, source);
        }
    }

    /// <summary>
    /// The empty body keeps base slow handling from running for this monster. SlowRecover matches
    /// it.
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
    /// Gathers colliders within 4 units of the rigidbody on the pressure layers, then measures each
    /// tracked object's transform distance. Inside range it calls SlowDown with distance divided by
    /// range, so 1 unit gives 0.25 and 4 units gives 1.0. Beyond range it calls SlowRecover and
    /// stops tracking the object.
    /// </summary>
    void ImposePressure()
    {
        Vector2 checkPoint = characterRigid.position;
        float range = 4;

        Collider2D[] colls = Physics2D.OverlapCircleAll(checkPoint, range, pressureLayer);
        // Targets are only added here. They are released in the loop below once they measure out
        // of range.
        if (colls != null&& colls.Length > 0)
        {
            for(int i = 0; i < colls.Length; ++i)
            {
                if(lastPressureTargetList.Contains(colls[i].gameObject) == false)
                {
                    lastPressureTargetList.Add(colls[i].gameObject);
                }
            }
        }

        // A tracked target destroyed since the last check is dropped, as its transform is gone.
        lastPressureTargetList.RemoveAll(t => t == null);
        for(int i = 0; i < lastPressureTargetList.Count; ++i)
        {
            GameObject target = lastPressureTargetList[i];
            // This distance is between transform positions, not colliders. An object whose
            // collider touches the circle while its center lies beyond 4 units is therefore added
            // and released in the same call.
            Vector2 dist = target.transform.position - this.transform.position;

            IBody body = target.GetComponent<IBody>();
            if(dist.magnitude <= range)
            {
                body?.SlowDown(dist.magnitude / range);
            }
            else
            {
                body?.SlowRecover();

                lastPressureTargetList.Remove(target);
                // Steps back one slot because Remove shifted the later entries down.
                i--;
            }
        }
    }

    /// <summary>
    /// True when the player's position is within 3 units in the XY plane. The cast to Vector2 drops
    /// z.
    /// </summary>
    bool CheckOverwhelmInRange()
    {
        GameObject player = characterManager.PlayerCharacter;
        if(player != null)
        {
            float dist = 3.0f;
            float magnitude = ((Vector2)(player.transform.position - this.transform.position)).magnitude;

            return magnitude <= dist;
        }
        return false;
    }

    /// <summary>
    /// Acts only when the cooldown is done. The cooldown restarts even when the player is dead or
    /// has no ICharacter, so a failed attempt still costs a full period.
    /// </summary>
    void PowerOverwhelming()
    {
        if(overwhelmCooldownTimer.Done == true)
        {
            GameObject playerObj = characterManager?.PlayerCharacter;
            ICharacter player = playerObj?.GetComponent<ICharacter>();

            if (player != null && player.GetAlive() == true)
            {
                IOverwhelming playerOverwhelming = playerObj.GetComponent<IOverwhelming>();
                playerOverwhelming.GetOverwhelmed(this.gameObject);
            }

            overwhelmCooldownTimer.ResetTimer();
        }
    }
}
