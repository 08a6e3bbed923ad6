/*
 * Holds the shared state and cooldown for every weapon kind. Subclasses set weaponType and their
 * stats in their constructors, and the Setup and Change methods overwrite element, upgrade,
 * enhancement, mask and owner afterwards. DoAttack runs the subclass's OnAttack and then restarts
 * weaponTimer. Ready reports when the timer has run out, and the timer only advances through
 * UpdateWeapon. weaponType indexes the WeaponConfig tables for damage, upgrade ratio and mana
 * cost.
 */
using UnityEngine;

public abstract class BaseWeapon : IWeapon
{
    protected GameObject weaponOwner;
    protected int weaponType;
    protected string weaponName;
    protected int weaponElement;
    protected int weaponUpgrade;
    protected int magicEnhance;
    protected Vector2 attackDir;
    protected Vector2 attackPos;
    protected LayerMask hitMask;

    protected CommonTimer weaponTimer;

    public BaseWeapon(GameObject owner, float delay)
    {
        weaponOwner = owner;
        weaponTimer = new CommonTimer(delay, true);
    }

    public virtual void SetupWeapon(int element, int upgrade, int enchance)
    {
        weaponElement = element;
        weaponUpgrade = upgrade;
        magicEnhance = enchance;
    }

    public virtual void SetupMask(LayerMask mask)
    {
        hitMask = mask;
    }

    public virtual void ChangeOwner(GameObject owner)
    {
        weaponOwner = owner;
    }

    public virtual void ChangeElement(int element)
    {
        weaponElement = element;
    }

    public virtual void ChangeUpgrade(int upgrade)
    {
        weaponUpgrade = upgrade;
    }

    public virtual void ChangeMagicEnhance(int enhance)
    {
        magicEnhance = enhance;
    }

    /// <summary>
    /// Does not consult Ready. The cooldown restarts after every attack, whether or not anything
    /// was hit.
    /// </summary>
    public void DoAttack(Vector2 pos, Vector2 dir)
    {
        OnAttack(pos, dir);
        OnAttackDone(pos, dir);
    }

    protected virtual void OnAttackDone(Vector2 pos, Vector2 dir)
    {
        weaponTimer.ResetTimer();
    }

    protected virtual float GetDamage()
    {
        // Upgrades scale base damage linearly. With base 10, ratio 0.2 and upgrade 3, the result
        // is 10 * (0.6 + 1) = 16. Upgrade 0 gives the base value.
        return WeaponConfig.weaponBaseDamageList[weaponType] * (WeaponConfig.weaponUpgradeRatioList[weaponType] * weaponUpgrade + 1);
    }

    protected abstract void OnAttack(Vector2 pos, Vector2 dir);

    public virtual bool Ready()
    {
        return weaponTimer.Done;
    }

    public virtual void UpdateWeapon(float deltaTime)
    {
        weaponTimer.UpdateTimer(deltaTime);
    }

    public int GetWeaponType()
    {
        return weaponType;
    }

    public float GetWeaponManaCost()
    {
        return WeaponConfig.weaponManaCostList[weaponType];
    }

    /// <summary>
    /// Classifies the owner by tag for damage reports. A null owner, or one with neither a player
    /// nor a monster tag, yields -1.
    /// </summary>
    protected virtual int GetDamageSource()
    {
        if (weaponOwner != null)
        {
            if (GlobalConfigs.CheckPlayerTag(weaponOwner.tag))
            {
                return GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER;
            }
            else if (GlobalConfigs.CheckMonsterTag(weaponOwner.tag))
            {
                return GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER;
            }
        }
        return -1;
    }
}
