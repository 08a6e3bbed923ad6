/*
 * Keeps one player's run state in a single PlayerData object, plus a cache of weapon instances and
 * cooldown timers keyed by integer weapon type, and exposes reads, writes and upgrades over them.
 * InitService must run first, because it creates all three containers. UpdatePlayerWeapon then
 * fills the weapon and timer maps for types 0 to 11 and pushes the current upgrade levels into
 * each weapon. Most upgrade methods raise a counter in upgradeRecord, and some of them recompute a
 * derived stat from that counter. Per-frame callers drive mana regeneration and weapon cooldowns
 * through the two methods that take deltaTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicDataService : SeldaDex.Services.EmptyService {

    public const string SERVICE_NAME = "DynamicDataService";

    /// <summary>
    /// Replaced wholesale by ResetPlayerData, and every getter and setter reads through this
    /// reference.
    /// </summary>
    PlayerData playerData;
    /// <summary>
    /// One cooldown timer per weapon type, created in UpdatePlayerWeapon together with its weapon
    /// and never removed.
    /// </summary>
    Dictionary<int, CommonTimer> weaponTimer;
    /// <summary>
    /// Weapon instances are built once per type and reused, so later calls change their owner
    /// rather than rebuilding them.
    /// </summary>
    Dictionary<int, BaseWeapon> weaponSet;

    /// <summary>
    /// Any other member called before this one finds null fields and throws NullReferenceException.
    /// </summary>
    public override void InitService() {

        playerData = new PlayerData();
        weaponTimer = new Dictionary<int, CommonTimer>();
        weaponSet = new Dictionary<int, BaseWeapon>();
    }

    /// <summary>
    /// Matches the type against twelve constants, and each case passes the owner object and that
    /// type's attack delay to the weapon's constructor. The delay table is indexed only inside a
    /// matching case, so an unknown type returns null without touching the table.
    /// </summary>
    BaseWeapon CreateWeaponByType(int type, GameObject src) {

        switch (type) {
            case WeaponConfig.WEAPON_TYPE_SWORD: return new WeaponSword(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_CLAYMORE: return new WeaponClaymore(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_POLEARM: return new WeaponPolearm(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_HAMMER: return new WeaponHammer(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_SEMIGUN: return new WeaponSemigun(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_AUTOGUN: return new WeaponAutogun(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_SHOTGUN: return new WeaponShotgun(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_GRENADE: return new WeaponGrenade(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_HANDWAND: return new WeaponHandwand(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_MAGICWAND: return new WeaponMagewand(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_STAVES: return new WeaponStaves(src, WeaponConfig.weaponAttackDelay[type]);
            case WeaponConfig.WEAPON_TYPE_LONGWAND: return new WeaponLongwand(src, WeaponConfig.weaponAttackDelay[type]);

            default: return null;
        }
    }

    public void UpdatePlayerWeapon(GameObject player, LayerMask hitMask) {

        // Covers types 0 through 11 inclusive, which is twelve iterations. If CreateWeaponByType
        // returns null for any of them, the setup calls below throw NullReferenceException.
        for (int i = 0; i <= 11; ++i) {

            // The weapon and its timer are created together on the first call. Later calls keep
            // both objects, so a running cooldown survives a change of owner.
            if (!weaponSet.ContainsKey(i)) {
                weaponSet[i] = CreateWeaponByType(i, player);
                weaponTimer[i] = new CommonTimer(WeaponConfig.weaponAttackDelay[i], true);
            }
            else {
                weaponSet[i].ChangeOwner(player);
            }
            // The mask and both upgrade levels are applied to new and existing weapons alike. This
            // is what brings cached weapons back in line after ResetPlayerData clears
            // upgradeRecord.
            weaponSet[i].SetupMask(hitMask);
            weaponSet[i].ChangeMagicEnhance(playerData.upgradeRecord.magicUpgrade);
            weaponSet[i].ChangeUpgrade(playerData.upgradeRecord.damageUpgrade);
        }
    }

    /// <summary>
    /// Weapons and timers are left as they are, so they keep the old magic and damage levels until
    /// UpdatePlayerWeapon runs again.
    /// </summary>
    public void ResetPlayerData() {

        playerData = new PlayerData();
    }

    /// <summary>
    /// No upper bound; the count only feeds GetCurrentStageLevel.
    /// </summary>
    public void CompleteStage() {

        playerData.completeStageCount++;
    }

    public int GetCompleteStage() {

        return playerData.completeStageCount;
    }

    public int GetCurrentStageLevel() {

        // For example, 7 completed stages gives 7 / 3f = 2.33, which floors to level 2, while 0 to
        // 2 completed stages give level 0.
        return Mathf.FloorToInt(GetCompleteStage() / 3f); //Each area has 3 stages
    }

    public IWeapon GetPlayerLeftWeapon() {

        int weaponType = playerData.playerLeftWeapon.weaponType;
        int weaponElement = playerData.playerLeftWeapon.weaponElement;

        // The element is written into the shared cached instance before it is returned. If both
        // hands hold the same type, they get the same object, and the element from whichever
        // getter ran last applies. The indexer on the next line throws KeyNotFoundException when
        // the type has no entry.
        weaponSet.TryGetElement(weaponType)?.ChangeElement(weaponElement);
        return weaponSet[weaponType];
    }

    public IWeapon GetPlayerRightWeapon() {

        int weaponType = playerData.playerRightWeapon.weaponType;
        int weaponElement = playerData.playerRightWeapon.weaponElement;

        weaponSet.TryGetElement(weaponType)?.ChangeElement(weaponElement);
        return weaponSet[weaponType];
    }

    public int GetPlayerLeftWeaponType() { return playerData.playerLeftWeapon.weaponType; }

    public int GetPlayerLeftElement() { return playerData.playerLeftWeapon.weaponElement; }

    public int GetPlayerRightWeaponType() { return playerData.playerRightWeapon.weaponType; }

    public int GetPlayerRightElement() { return playerData.playerRightWeapon.weaponElement; }

    /// <summary>
    /// Only the stored type changes here; the weapon object is looked up afresh on the next
    /// GetPlayerLeftWeapon call.
    /// </summary>
    public void ChangeLeftWeapon(int type) {

        playerData.playerLeftWeapon.weaponType = type;
    }

    public void ChangeLeftElement(int element) {

        playerData.playerLeftWeapon.weaponElement = element;
    }

    public void ChangeRightWeapon(int type) {

        playerData.playerRightWeapon.weaponType = type;
    }

    public void ChangeRightElement(int element) {

        playerData.playerRightWeapon.weaponElement = element;
    }

    public float GetPlayerMoveSpeed() {

        return playerData.playerProperty.moveSpeed;
    }

    public float GetPlayerHealth() {

        return playerData.playerProperty.healthMeter.currentValue;
    }

    public float GetPlayerTotalHealth() {

        return playerData.playerProperty.healthMeter.totalValue;
    }

    public float GetPlayerHealthPercentage() {

        return playerData.playerProperty.healthMeter.GetPercentage();
    }

    /// <summary>
    /// Damage goes in as a negative change, so any limit on the result is up to the meter.
    /// </summary>
    public void PlayerDamageHealth(float dmg) {

        playerData.playerProperty.healthMeter.ChangeCurrentValue(-dmg);
    }

    public void PlayerRestoreHealth(float heal) {

        playerData.playerProperty.healthMeter.ChangeCurrentValue(heal);
    }

    /// <summary>
    /// The heal is |dmg| times 1% per hitHealthUpgrade level: 40 damage at level 3 gives 40 × 0.03
    /// = 1.2 health. Abs makes the sign of dmg irrelevant.
    /// </summary>
    public void PlayerGetHealthFromDamage(float dmg) {
        
        float healthRegen = Mathf.Abs(dmg) * (0.01f * playerData.upgradeRecord.hitHealthUpgrade);
        PlayerRestoreHealth(healthRegen);
    }

    /// <summary>
    /// Resets all four meters, but leaves upgrades, resources and the stage count alone.
    /// </summary>
    public void PlayerResetState() {

        PlayerResetHealth();
        PlayerResetMana();
        PlayerResetMagicShield();
        PlayerResetPhysicShield();
    }

    public void PlayerResetHealth() {

        playerData.playerProperty.healthMeter.ResetCurrentValue();
    }

    /// <summary>
    /// Strictly greater than zero, so a meter at exactly 0 counts as empty.
    /// </summary>
    public bool PlayerHasHealth() {

        return playerData.playerProperty.healthMeter.currentValue > 0;
    }

    public float GetPlayerMagicResist() {
        return playerData.playerProperty.magicResist;
    }

    public float GetPlayerPhysicResist() {
        return playerData.playerProperty.physicResist;
    }

    public float GetPlayerMana() {

        return playerData.playerProperty.manaMeter.currentValue;
    }

    /// <summary>
    /// Uses &gt;=, so exactly enough mana passes. It only checks and does not consume; call
    /// PlayerConsumeMana for that.
    /// </summary>
    public bool CheckPlayerMana(float cost) {

        return playerData.playerProperty.manaMeter.currentValue >= cost;
    }

    public float GetPlayerTotalMana() {

        return playerData.playerProperty.manaMeter.totalValue;
    }

    public float GetPlayerManaPercentage() {

        return playerData.playerProperty.manaMeter.GetPercentage();
    }

    public void PlayerConsumeMana(float mana) {

        playerData.playerProperty.manaMeter.ChangeCurrentValue(-mana);
    }

    public void PlayerRestoreMana(float mana) {

        playerData.playerProperty.manaMeter.ChangeCurrentValue(mana);
    }

    public void PlayerResetMana() {

        playerData.playerProperty.manaMeter.ResetCurrentValue();
    }

    public bool PlayerHasMana() {

        return playerData.playerProperty.manaMeter.currentValue > 0;
    }

    /// <summary>
    /// The rate is 5 per second times (1 + 0.1 × manaUpgrade). At level 2 this is 6 per second, and
    /// with deltaTime 0.5 that restores 3 mana.
    /// </summary>
    public void UpdateManaAutoRestore(float deltaTime) {

        float newManaRegen = 5 * (playerData.upgradeRecord.manaUpgrade * 0.1f + 1);
        PlayerRestoreMana(newManaRegen * deltaTime);
    }

    public float GetPhysicShield() {

        return playerData.playerProperty.physicShield.currentValue;
    }

    public float GetTotalPhysicShield() {

        return playerData.playerProperty.physicShield.totalValue;
    }

    public void PlayerReducePhysicShield(float dmg) {

        playerData.playerProperty.physicShield.ChangeCurrentValue(-dmg);
    }

    public void PlayerRestorePhysicShield(float val) {

        playerData.playerProperty.physicShield.ChangeCurrentValue(val);
    }

    public void PlayerResetPhysicShield() {

        playerData.playerProperty.physicShield.ResetCurrentValue();
    }

    public bool PlayerHasPhysicShield() {

        return playerData.playerProperty.physicShield.currentValue > 0;
    }

    public float GetPhysicShieldPercentage() {

        return playerData.playerProperty.physicShield.GetPercentage();
    }

    public float GetMagicShield() {

        return playerData.playerProperty.magicShield.currentValue;
    }

    public float GetTotalMagicShield() {

        return playerData.playerProperty.magicShield.totalValue;
    }

    public void PlayerReduceMagicShield(float dmg) {

        playerData.playerProperty.magicShield.ChangeCurrentValue(-dmg);
    }

    public void PlayerRestoreMagicShield(float val) {

        playerData.playerProperty.magicShield.ChangeCurrentValue(val);
    }

    public void PlayerResetMagicShield() {

        playerData.playerProperty.magicShield.ResetCurrentValue();
    }

    public bool PlayerHasMagicShield() {

        return playerData.playerProperty.magicShield.currentValue > 0;
    }

    public int GetMagicShieldElement() {

        return playerData.playerProperty.shieldElement;
    }

    public float GetMagicShieldPercentage() {

        return playerData.playerProperty.magicShield.GetPercentage();
    }

    public void SetupMagicShieldElement(int element) {

        playerData.playerProperty.shieldElement = element;
    }

    /// <summary>
    /// Pass a negative value to spend. Nothing here stops the count from going below zero.
    /// </summary>
    public void ChangePlayerMagicEssence(int val) {

        playerData.playerResource.magicEssenceCount += val;
    }

    public int GetPlayerMagicEssenceCount() {

        return playerData.playerResource.magicEssenceCount;
    }

    public void ChangePlayerCommonMaterial(int val) {

        playerData.playerResource.commonMaterialCount += val;
    }

    public int GetPlayerCommonMaterialCount() {

        return playerData.playerResource.commonMaterialCount;
    }

    /// <summary>
    /// Only compares the cost of the given level against the stock, without deducting anything.
    /// </summary>
    public bool CheckUpgradeMagicEssence(int upgrade) {

        return GlobalConfigs.CalculateEssenceCost(upgrade) <= playerData.playerResource.magicEssenceCount;
    }

    public bool CheckUpgradeCommonMaterial(int upgrade) {

        return GlobalConfigs.CalculateMaterialCost(upgrade) <= playerData.playerResource.commonMaterialCount;
    }

    /// <summary>
    /// Costs one essence per 10 missing points, rounded up. For example, total 100 and current 73
    /// gives ceil(2.7) = 3. A full meter costs 0, and -1 means the player cannot afford it. Nothing
    /// is deducted.
    /// </summary>
    public int CheckHealthRecoverEssence() {

        int cost = Mathf.CeilToInt((playerData.playerProperty.healthMeter.totalValue - playerData.playerProperty.healthMeter.currentValue) / 10f);
        if (cost <= playerData.playerResource.magicEssenceCount) {
            return cost;
        }
        else {
            return -1;
        }
    }

    public int CheckManaRecoverEssence() {

        int cost = Mathf.CeilToInt((playerData.playerProperty.manaMeter.totalValue - playerData.playerProperty.manaMeter.currentValue) / 10f);
        if (cost <= playerData.playerResource.magicEssenceCount) {
            return cost;
        }
        else {
            return -1;
        }
    }

    /// <summary>
    /// Same formula and -1 result as CheckHealthRecoverEssence, applied to the physical shield
    /// meter.
    /// </summary>
    public int CheckPhysicShieldRecoverEssence() {

        int cost = Mathf.CeilToInt((playerData.playerProperty.physicShield.totalValue - playerData.playerProperty.physicShield.currentValue) / 10f);
        if (cost <= playerData.playerResource.magicEssenceCount) {
            return cost;
        }
        else {
            return -1;
        }
    }

    public int CheckMagicShieldRecoverEssence() {

        int cost = Mathf.CeilToInt((playerData.playerProperty.magicShield.totalValue - playerData.playerProperty.magicShield.currentValue) / 10f);
        if (cost <= playerData.playerResource.magicEssenceCount) {
            return cost;
        }
        else {
            return -1;
        }
    }

    /// <summary>
    /// The new total is 100 × (1 + 0.25 × level), so level 2 gives 150. The total's increase is
    /// added to current health, which keeps the missing amount the same: total 125 and current 80
    /// become total 150 and current 105.
    /// </summary>
    public void UpgradePlayerHealth() {

        playerData.upgradeRecord.healthUpgrade++;
        float totalHealth = 100 * (playerData.upgradeRecord.healthUpgrade * 0.25f + 1);
        float restore = totalHealth - playerData.playerProperty.healthMeter.totalValue;
        playerData.playerProperty.healthMeter.SetupTotalValue(totalHealth);
        playerData.playerProperty.healthMeter.ChangeCurrentValue(restore);
    }

    public int GetHealthUpgrade() {

        return playerData.upgradeRecord.healthUpgrade;
    }

    /// <summary>
    /// Only the counter changes; the effect shows up through the rate formula in
    /// UpdateManaAutoRestore.
    /// </summary>
    public void UpgradePlayerMana() {

        playerData.upgradeRecord.manaUpgrade++;
    }

    public int GetManaUpgrade() {

        return playerData.upgradeRecord.manaUpgrade;
    }

    /// <summary>
    /// Pushed to every cached weapon, whether equipped or not.
    /// </summary>
    public void UpgradeMagicEnhance() {

        playerData.upgradeRecord.magicUpgrade++;

        foreach (int key in weaponSet.Keys) {
            weaponSet[key].ChangeMagicEnhance(playerData.upgradeRecord.magicUpgrade);
        }
    }

    public int GetMagicEnhance() {

        return playerData.upgradeRecord.magicUpgrade;
    }

    /// <summary>
    /// Level 1 gives a total of 125. When the shield already has a total, the increase is added to
    /// current as with health. When the total is still 0 or less, the new total is set and then
    /// ResetCurrentValue is called on the meter.
    /// </summary>
    public void UpgradePhysicShield() {

        playerData.upgradeRecord.physicShieldUpgrade++;
        float totalShield = 100 * (playerData.upgradeRecord.physicShieldUpgrade * 0.25f + 1);
        if (playerData.playerProperty.physicShield.totalValue > 0f) {
            float restore = totalShield - playerData.playerProperty.physicShield.totalValue;
            playerData.playerProperty.physicShield.SetupTotalValue(totalShield);
            playerData.playerProperty.physicShield.ChangeCurrentValue(restore);
        }
        else {
            playerData.playerProperty.physicShield.SetupTotalValue(totalShield);
            playerData.playerProperty.physicShield.ResetCurrentValue();
        }
    }

    public int GetPhysicShieldUpgrade() {

        return playerData.upgradeRecord.physicShieldUpgrade;
    }

    public void UpgradeMagicShield() {

        playerData.upgradeRecord.magicShieldUpgrade++;
        float totalShield = 100 * (playerData.upgradeRecord.magicShieldUpgrade * 0.25f + 1);
        if (playerData.playerProperty.magicShield.totalValue > 0f) {
            float restore = totalShield - playerData.playerProperty.magicShield.totalValue;
            playerData.playerProperty.magicShield.SetupTotalValue(totalShield);
            playerData.playerProperty.magicShield.ChangeCurrentValue(restore);
        }
        else {
            playerData.playerProperty.magicShield.SetupTotalValue(totalShield);
            playerData.playerProperty.magicShield.ResetCurrentValue();
        }
    }

    public int GetMagicShieldUpgrade() {

        return playerData.upgradeRecord.magicShieldUpgrade;
    }

    /// <summary>
    /// Resist is recomputed as 1 + 0.5 × level, so level 3 gives 2.5. Before the first upgrade, the
    /// value comes from PlayerData.
    /// </summary>
    public void UpgradePhysicResist() {

        playerData.upgradeRecord.physicResistUpgrade++;
        playerData.playerProperty.physicResist = 1 + playerData.upgradeRecord.physicResistUpgrade * 0.5f;
    }

    public int GetPhysicResistUpgrade() {

        return playerData.upgradeRecord.physicResistUpgrade;
    }

    public void UpgradeMagicResist() {

        playerData.upgradeRecord.magicResistUpgrade++;
        playerData.playerProperty.magicResist = 1 + playerData.upgradeRecord.magicResistUpgrade * 0.5f;
    }

    public int GetMagicResistUpgrade() {

        return playerData.upgradeRecord.magicResistUpgrade;
    }

    /// <summary>
    /// Mathf.Log with one argument is the natural log, so level 1 gives 4 + ln2 / 2 ≈ 4.35 and
    /// level 3 gives 4 + ln4 / 2 ≈ 4.69. Each level adds less than the last.
    /// </summary>
    public void UpgradeMoveSpeed() {

        playerData.upgradeRecord.moveSpeedUpgrade++;
        float speed = Mathf.Log(playerData.upgradeRecord.moveSpeedUpgrade + 1) / 2;
        playerData.playerProperty.moveSpeed = 4 + speed;
    }

    public int GetMoveSpeedUpgrade() {

        return playerData.upgradeRecord.moveSpeedUpgrade;
    }

    /// <summary>
    /// Only the two equipped types receive the new level here, and the other weapons get it on the
    /// next UpdatePlayerWeapon. The indexer throws KeyNotFoundException if an equipped type has no
    /// cached weapon.
    /// </summary>
    public void UpgradeDamage() {

        playerData.upgradeRecord.damageUpgrade++;
        int left = playerData.playerLeftWeapon.weaponType;
        int right = playerData.playerRightWeapon.weaponType;
        weaponSet[left].ChangeUpgrade(playerData.upgradeRecord.damageUpgrade);
        weaponSet[right].ChangeUpgrade(playerData.upgradeRecord.damageUpgrade);
    }

    public int GetDamageUpgrade() {

        return playerData.upgradeRecord.damageUpgrade;
    }

    public void UpgradeDodgeCooldown() {

        playerData.upgradeRecord.dodgeCooldownUpgrade++;
    }

    public int GetDodgeCooldownUpgrade() {
        
        return playerData.upgradeRecord.dodgeCooldownUpgrade;
    }

    /// <summary>
    /// The cooldown shrinks by 10% per level from a 3 second base: level 0 gives 3 and level 2
    /// gives 3 × 0.81 = 2.43.
    /// </summary>
    public float GetDodgeCooldownTime() {

        return 3 * Mathf.Pow(0.9f, playerData.upgradeRecord.dodgeCooldownUpgrade);
    }

    public void UpgradeHitHealth() {

        playerData.upgradeRecord.hitHealthUpgrade++;
    }

    public int GetHitHealthUpgrade() {

        return playerData.upgradeRecord.hitHealthUpgrade;
    }

    /// <summary>
    /// 2.5% per level, so level 4 reports 0.1. This value is computed separately from the 1% per
    /// level that PlayerGetHealthFromDamage applies.
    /// </summary>
    public float GetHitHealthRatio() {

        return 0.025f * playerData.upgradeRecord.hitHealthUpgrade;
    }

    /// <summary>
    /// Every timer is advanced first and then every cached weapon, each exactly once per call.
    /// Before the first UpdatePlayerWeapon, both maps are empty and nothing happens.
    /// </summary>
    public void UpdateWeaponTimer(float deltaTime) {

        foreach (int key in weaponTimer.Keys) {
            weaponTimer[key].UpdateTimer(deltaTime);
        }

        foreach (int key in weaponSet.Keys) {
            weaponSet[key].UpdateWeapon(deltaTime);
        }
    }

    public bool GetWeaponTimerDone(int type) {

        // Throws KeyNotFoundException when no timer exists for the type: before the first
        // UpdatePlayerWeapon, or outside 0 to 11.
        return weaponTimer[type].Done;
    }

    public void ResetWeaponTimer(int type) {

        weaponTimer[type].ResetTimer();
    }

    /// <summary>
    /// Has the same key requirement as GetWeaponTimerDone, and the scale of the result is set by
    /// CommonTimer.
    /// </summary>
    public float GetWeaponTimerPercentage(int type) {

        return weaponTimer[type].GetPercentage();
    }
}
