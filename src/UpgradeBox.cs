/*
 * One upgrade card for a single player stat, chosen by SetupUpgradeType. BeforeUpdate reads the
 * stat's current level from DynamicDataService, the title and description from GlobalConfigs lists
 * indexed by type, and the material cost derived from that level. UpdateViews writes these to the
 * texts and makes the card non-interactive once upgraded. A button press compares the player's
 * materials with that cost and either spends them on the upgrade and broadcasts UpgradeApply, or
 * asks the parent window named through SetupParentIdentifier to confirm watching a reward video.
 * Select and Unselect only toggle the highlight frame and focus.
 */
using SeldaDex.Basics;
using SeldaDex.Services.Broadcast;
using SeldaDex.Widgets;
using UnityEngine.UI;
using UnityEngine;

public class UpgradeBox : BaseWidget
{
    private Image boxFrame;
    private Text upgradeContentText;
    private Text upgradeLevelText;
    private Text upgradeInfoText;
    private Button upgradeButton;
    private Text upgradeButtonText;

    /// <summary>
    /// Turned non-interactive in UpdateViews after an upgrade, which locks the whole card.
    /// </summary>
    private CanvasGroup group;

    private DynamicDataService dynamicData;

    private int upgradeType;
    private string upgradeTitle;
    private int upgradeLevel;
    private string upgradeInfo;
    private int upgradeCost;
    private bool isUpgraded;
    /// <summary>
    /// Set by Select and Unselect; GetSelected lets the owner find the highlighted card.
    /// </summary>
    private bool isSelected;

    private string parentIdentifier;

    protected override void LoadViews()
    {
        base.LoadViews();
        group = GetComponent<CanvasGroup>();
        boxFrame = FindComponent<Image>("Frame");
        upgradeContentText = FindComponent<Text>("TextArea/Content");
        upgradeLevelText = FindComponent<Text>("TextArea/Level");
        upgradeInfoText = FindComponent<Text>("TextArea/Info");
        upgradeButton = FindComponent<Button>("Button");
        upgradeButtonText = FindComponent<Text>("Button/Text");
        upgradeButton.SetupButtonListener(OnUpgradeButtonClick);
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        // Cached after load; the switches below read and change the player's stats through it.
        dynamicData = GameSystem.Instance.dynamicData;
    }

    private void OnUpgradeButtonClick()
    {
        // Uses the cost from the last BeforeUpdate, so the card must have been updated since its
        // type was set; NotifyUpdate then asks for a redraw showing the new level, cost and locked
        // state.
        ApplyUpgradeByType(upgradeType, upgradeCost);
        NotifyUpdate();
    }

    public void SetupUpgradeType(int type)
    {
        upgradeType = type;
        // Clearing the flag lets a reused card accept one upgrade for its new type.
        isUpgraded = false;
    }

    public void SetupParentIdentifier(string id)
    {
        parentIdentifier = id;
    }

    public void Select()
    {
        isSelected = true;
        boxFrame.gameObject.SetActive(true);
        // An upgraded card shows the frame but leaves the button unfocused.
        if (!isUpgraded)
        {
            upgradeButton.Select();
        }
    }

    public void Unselect()
    {
        isSelected = false;
        boxFrame.gameObject.SetActive(false);
    }

    public bool GetSelected()
    {
        return isSelected;
    }

    protected override void BeforeUpdate()
    {
        base.BeforeUpdate();
        upgradeLevel = GetUpgradeLevelByType(upgradeType);
        // upgradeType indexes both config lists directly, so it must be a valid position in each.
        upgradeTitle = GlobalConfigs.PlayerUpgradeTypeNameList[upgradeType];
        // The cost comes from the level read just above, so it must be computed after that line.
        upgradeCost = GlobalConfigs.CalculateMaterialCost(upgradeLevel);
        upgradeInfo = GlobalConfigs.PlayerUpgradeTypeInfoList[upgradeType];
    }

    public override void UpdateViews()
    {
        base.UpdateViews();
        group.interactable = !isUpgraded;
        upgradeContentText.text = upgradeTitle;
        upgradeLevelText.text = string.Format("+{0}", upgradeLevel);
        upgradeInfoText.text = upgradeInfo;
        // The label and the cost sit on two lines, with the cost in parentheses.
        upgradeButtonText.text = string.Format("升级\n({0})", upgradeCost);
    }

    private int GetUpgradeLevelByType(int type)
    {
        // A type matching no case leaves the level at 0.
        int result = 0;
        switch (type)
        {
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_HEALTH: result = dynamicData.GetHealthUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MAGIC_REGEN: result = dynamicData.GetManaUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_PHY_SHIELD: result = dynamicData.GetPhysicShieldUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MAG_SHIELD: result = dynamicData.GetMagicShieldUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_PHY_RESIST: result = dynamicData.GetPhysicResistUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MAG_RESIST: result = dynamicData.GetMagicResistUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_REACT_LEVEL: result = dynamicData.GetMagicEnhance();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MOVE_SPEED: result = dynamicData.GetMoveSpeedUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_DAMAGE: result = dynamicData.GetDamageUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_DODGE_COOLDOWN: result = dynamicData.GetDodgeCooldownUpgrade();
                break;
            case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_HIT_HEALTH: result = dynamicData.GetHitHealthUpgrade();
                break;
        }
        return result;
    }

    private void ApplyUpgradeByType(int type, int cost)
    {
        var materialCount = dynamicData.GetPlayerCommonMaterialCount();
        // Equal counts are enough: 10 materials against a cost of 10 buy the upgrade and leave 0.
        if (materialCount >= cost)
        {
            switch (type)
            {
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_HEALTH:
                    // Each case deducts the cost before raising its stat, so materials are only
                    // spent for a type that has a case.
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradePlayerHealth();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MAGIC_REGEN:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradePlayerMana();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_PHY_SHIELD:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradePhysicShield();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MAG_SHIELD:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradeMagicShield();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_PHY_RESIST:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradePhysicResist();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MAG_RESIST:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradeMagicResist();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_REACT_LEVEL:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradeMagicEnhance();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_MOVE_SPEED:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradeMoveSpeed();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_DAMAGE:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradeDamage();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_DODGE_COOLDOWN:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradeDodgeCooldown();
                    break;
                case GlobalConfigs.ENUM_PLAYER_UPGRADE_TYPE_HIT_HEALTH:
                    dynamicData.ChangePlayerCommonMaterial(-cost);
                    dynamicData.UpgradeHitHealth();
                    break;
            }
            isUpgraded = true;
            // Other views can listen for UpgradeApply to refresh after the purchase.
            broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("UpgradeApply"));
        }
        else
        {
            OnNoEnoughMaterial();
        }
    }

    private void OnNoEnoughMaterial()
    {
        // The confirm request goes to the parent window's identifier with ConfirmRewardVideo as
        // its action, so that window handles the answer.
        WindowUtils.RequestConfirmWindow(parentIdentifier, "当前素材数量不足，是否观看视频广告获取额外素材？", "ConfirmRewardVideo");
    }
}
