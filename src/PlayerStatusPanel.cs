/*
 * Keeps a HUD strip of four value bars in step with the player's health, mana and two shield
 * percentages, read from the shared dynamic data service. The bars are refreshed every frame while
 * the game is executing, and also on each "StatusChange" broadcast that PostLoad subscribes to.
 * Both refresh paths use the bars found in LoadViews, so LoadViews must run first.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Services.Broadcast;

public class PlayerStatusPanel : BaseView
{
    #region 界面成员
    private Image playerStatusIcon;
    private Text playerStatusText;

    private UIValueBar healthBar;
    private UIValueBar manaBar;
    private UIValueBar physicBar;
    private UIValueBar magicBar;
    #endregion

    protected override void LoadViews()
    {
        playerStatusIcon = FindComponent<Image>("StatusIcon");
        playerStatusText = FindComponent<Text>("StatusIcon/Text");

        healthBar = FindComponent<UIValueBar>("BarArea/HealthBar");
        manaBar = FindComponent<UIValueBar>("BarArea/ManaBar");
        physicBar = FindComponent<UIValueBar>("BarArea/PhyShield");
        magicBar = FindComponent<UIValueBar>("BarArea/MagShield");
    }

    protected override void PostLoad()
    {
        BroadcastFilter filter = new BroadcastFilter("StatusChange");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
    }

    protected override void OnUpdate()
    {
        // While the game is not executing, the frame refresh is skipped and the bars keep their
        // last values; a status broadcast still refreshes them.
        if (GameSystem.Instance.isGameExecute)
        {
            UpdatePlayerStatusBars();
        }
    }

    #region 数据刷新
    private void UpdatePlayerStatusBars()
    {
        DynamicDataService dynamicData = GameSystem.Instance.dynamicData;
        float value = dynamicData.GetPlayerHealthPercentage();
        healthBar.ChangeValue(value);

        string atlas = "DynamicUISprite";
        string healBtn;
        // The sprite tier comes from the health fraction. At 0.8 and above it is bar_HP_1, from
        // 0.35 up to below 0.8 it is bar_HP_2, and lower values get bar_HP_3. For example, 0.5
        // gets bar_HP_2 and exactly 0.8 gets bar_HP_1.
        if (value >= 0.8f)
        {
            //状态良好
            healBtn = "bar_HP_1";
            healthBar.ChangeSprite(GameSystem.Instance.atlasService.GetSprite(atlas, healBtn));
        }
        else if (value >= 0.35f)
        {
            //状态一般
            healBtn = "bar_HP_2";
            healthBar.ChangeSprite(GameSystem.Instance.atlasService.GetSprite(atlas, healBtn));
        }
        else
        {
            //状态糟糕
            healBtn = "bar_HP_3";
            healthBar.ChangeSprite(GameSystem.Instance.atlasService.GetSprite(atlas, healBtn));
        }

        value = dynamicData.GetPlayerManaPercentage();
        manaBar.ChangeValue(value);

        value = dynamicData.GetPhysicShieldPercentage();
        physicBar.ChangeValue(value);

        value = dynamicData.GetMagicShieldPercentage();
        magicBar.ChangeValue(value);
    }
    #endregion

    #region 消息
    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        string action = msg.BroadcastAction;

        // The action is checked again here even though the filter was built for this action alone.
        if (action == "StatusChange")
        {
            UpdatePlayerStatusBars();
        }
    }
    #endregion
}
