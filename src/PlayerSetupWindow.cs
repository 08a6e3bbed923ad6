/*
 * Runs a menu that pauses the game while the player reviews health, mana and shield bars, swaps
 * the weapon and elements on each hand, spends magic essence on stat upgrades or refills, and then
 * moves to the next stage or quits. Setup happens in layers: LoadViews binds each widget by its
 * hierarchy path and wires the clicks, LoadMembers creates the callback processor and a list, and
 * PostLoad fetches the shared dynamic data and registers handlers for the weapon, element and
 * confirm dialogs. Each refresh first caches display strings in BeforeUpdate, and UpdateViews then
 * writes them into the widgets and broadcasts change notices. A click either opens a selection or
 * confirm dialog, whose answer arrives later through HandleEvent, or changes the dynamic data
 * directly and calls NotifyUpdate.
 */
using SeldaDex.Services.Broadcast;
using SeldaDex.Services.Events;
using SeldaDex.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window shown between play sessions; it holds no player data of its own and reads and writes
/// everything through dynamicData.
/// </summary>
public class PlayerSetupWindow : ViewWindow
{
    #region 公有
    /// <summary>
    /// Name under which this window is known to the window system; the dialogs opened here are
    /// addressed with identifier.TagName instead.
    /// </summary>
    public const string WINDOW_IDENTIFIER = "PlayerSetupWindow";

    private Button nextButton; //进入下一个关卡
    private Button exitButton; //游戏退出键

    private UIValueBar healthBar; //玩家生命进度条
    private UIValueBar manaBar; //玩家能量进度条
    private UIValueBar physicShieldBar; //玩家物理护盾进度条
    private UIValueBar magicShieldBar; //玩家魔法护盾进度条

    //玩家装备相关
    private Button leftWeaponButton; //左手武器选择键
    private Button leftMajorElementButton; //左武器主属性键
    private Button leftMinorElementButton; //左武器副属性键
    private Button rightWeaponButton; //右手武器选择键
    private Button rightMajorElementButton; //右武器主属性键
    private Button rightMinorElementButton; //右武器副属性键

    //玩家升级相关
    //主属性
    private Button healthUpgradeButton; //生命升级
    private Button manaUpgradeButton; //能量升级
    private Button physicShieldUpgradeButton; //物理护盾升级
    private Button magicShieldUpgradeButton; //魔法护盾升级
    private Button magicShieldElementButton; //魔法护盾类型选择键
    //副属性
    private Button physicResistUpgradeButton; //物理防御升级
    private Button magicResistUpgradeButton; //魔法防御升级
    private Button magicEnhanceUpgradeButton; //魔法加成升级
    private Button moveSpeedUpgradeButton; //移动速度升级
    //各种文字
    private Text leftWeaponText; //左手武器选择键的文字
    private Text leftMajorElementText; //左手武器主属性选择键文字
    private Text leftMinorElementText; //左手武器副属性选择键文字
    private Text rightWeaponText; //右手武器选择建文字
    private Text rightMajorElementText; //右手武器主属性选择键文字
    private Text rightMinorElementText; //右手武器副属性选择文字
    private Text healthUpgradeText; //生命升级文字
    private Text manaUpgradeText; //能量升级文字
    private Text physicShieldUpgradeText; //物理护盾升级文字
    private Text magicShieldUpgradeText; //魔法护盾升级文字
    private Text magicShieldElementText; //魔法护盾类型文字
    private Text physicResistUpgradeText; //物理防御升级文字
    private Text magicResistUpgradeText; //魔法防御升级文字
    private Text magicEnhanceUpgradeText; //魔法加成升级文字
    private Text moveSpeedUpgradeText; //移动速度升级文字

    //恢复生命力相关  
    private Button healthRecoverButton; //回复血量
    private Button manaRecoverButton; //回复能量
    private Button physicShieldRecoverButton; //回复物理护盾
    private Button magicShieldRecoverButton; //回复魔法护盾

    //游戏剩余货币 
    private TextBox magicEssenceText; //剩余魔素数量

    //武器相关升级  
    //近战
    private Button swordUpgradeButton; //单手剑改进
    private Button claymoreUpgradeButton; //双手剑改進
    private Button polearmUpgradeButton; //枪矛改进
    private Button hammerUpgradeButton; //单体锤武器升级
    private Button RFUpgradeButton; //普通射手武器升级
    private Button MGUpgradeButton; //机枪改進
    private Button SGUpgradeButton; //霰弹枪改进
    private Button GDUpgradeButton; //炮手武器升级
    private Button handUpgradeButton; //空手武器升级
    private Button mageUpgradeButton; //杖铸武器升级
    private Button stavesUpgradeButton; //杖武器升级
    private Button longUpgradeButton; //远程武器升级
    private TextBox commonMaterialText; //剩余铸造材料数量
    //武器升级文字
    private Text swordUpgradeText; //单手剑改进
    private Text claymoreUpgradeText; //双手剑改進
    private Text polearmUpgradeText; //枪矛改进
    private Text hammerUpgradeText; //单体锤武器升级
    private Text RFUpgradeText; //普通射手武器升级
    private Text MGUpgradeText; //机枪改進
    private Text SGUpgradeText; //霰弹枪改进
    private Text GDUpgradeText; //炮手武器升级
    private Text handUpgradeText; //空手武器升级
    private Text mageUpgradeText; //杖铸武器升级
    private Text stavesUpgradeText; //杖武器升级
    private Text longUpgradeText; //远程升级
    /// <summary>
    /// Text widgets for the weapon upgrade rows in a fixed order from sword to long;
    /// UpdateWeaponUpgradeInfo pairs entry i with entry i of weaponUpgradeInfoList, so both lists
    /// must keep the same order.
    /// </summary>
    private List<Text> weaponTextList; //武器升级文字列表
    #endregion

    /// <summary>
    /// Shared player state taken from GameSystem; every getter, upgrade and essence change in this
    /// window goes through it, and while it is null no refresh writes anything.
    /// </summary>
    private DynamicDataService dynamicData;
    /// <summary>
    /// Routes dialog results to the handlers registered in PostLoad, keyed by the name of the
    /// window that answered.
    /// </summary>
    private WindowCallbackProcessor callbackProcessor;

    //武器方向，本地变量
    private string leftWeaponName;
    /// <summary>
    /// Strings cached by BeforeUpdate and only copied into widgets by the Update methods, so they
    /// show whatever the last BeforeUpdate computed.
    /// </summary>
    private string leftMajorElementName;
    private string leftMinorElementName;
    private string rightWeaponName;
    private string rightMajorElementName;
    private string rightMinorElementName;

    //主属性升级方向，本地变量
    private string healthUpgradeInfo;
    /// <summary>
    /// Each upgrade string holds the current level and the essence price of the next level, built
    /// by the same format in BeforeUpdate.
    /// </summary>
    private string manaUpgradeInfo;
    private string physicShieldUpgradeInfo;
    private string magicShieldUpgradeInfo;
    private string magicShieldElementName;

    //副属性升级方向，本地变量
    private string physicResistUpgradeInfo;
    private string magicResistUpgradeInfo;
    private string magicEnhanceUpgradeInfo;
    private string moveSpeedUpgradeInfo;

    //武器升级方向，本地变量
    private List<string> weaponUpgradeInfoList;

    //从Properties中加载内容
    protected override void LoadViews()
    {
        // The base class runs first so its own view setup is done before this window looks up its
        // children.
        base.LoadViews();
        // Each lookup uses a path relative to this window, so a renamed or moved node in the
        // window's hierarchy must be changed here too.
        nextButton = FindComponent<Button>("NextButton");
        exitButton = FindComponent<Button>("ExitButton");

        healthBar = FindComponent<UIValueBar>("PlayerStatusBox/HealthBox/ValueBar");
        manaBar = FindComponent<UIValueBar>("PlayerStatusBox/ManaBox/ValueBar");
        physicShieldBar = FindComponent<UIValueBar>("PlayerStatusBox/PhysicBox/ValueBar");
        magicShieldBar = FindComponent<UIValueBar>("PlayerStatusBox/MagicBox/ValueBar");

        leftWeaponButton = FindComponent<Button>("PlayerLeftWeaponBox/WeaponBox/Button");
        leftMajorElementButton = FindComponent<Button>("PlayerLeftWeaponBox/MajorElementBox/Button");
        leftMinorElementButton = FindComponent<Button>("PlayerLeftWeaponBox/MinorElementBox/Button");
        rightWeaponButton = FindComponent<Button>("PlayerRightWeaponBox/WeaponBox/Button");
        rightMajorElementButton = FindComponent<Button>("PlayerRightWeaponBox/MajorElementBox/Button");
        rightMinorElementButton = FindComponent<Button>("PlayerRightWeaponBox/MinorElementBox/Button");

        healthUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/HealthUpgrade/Button");
        manaUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/ManaUpgrade/Button");
        physicShieldUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/PhysicShieldUpgrade/Button");
        magicShieldUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/MagicShieldUpgrade/Button");
        // The shield element selector is a sibling node named Element in the same row as the magic
        // shield upgrade button, not a child of that button.
        magicShieldElementButton = FindComponent<Button>("PlayerUpgradeBox/MagicShieldUpgrade/Element");
        physicResistUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/PhysicResistUpgrade/Button");
        magicResistUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/MagicResistUpgrade/Button");
        magicEnhanceUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/MagicEnhanceUpgrade/Button");
        moveSpeedUpgradeButton = FindComponent<Button>("PlayerUpgradeBox/MoveSpeedUpgrade/Button");
        magicEssenceText = FindComponent<TextBox>("PlayerUpgradeBox/MagicEssenceBox/TextBox");

        swordUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/SwordUpgrade/Button");
        claymoreUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/ClaymoreUpgrade/Button");
        polearmUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/PolearmUpgrade/Button");
        hammerUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/HammerUpgrade/Button");
        RFUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/RFUpgrade/Button");
        MGUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/MGUpgrade/Button");
        SGUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/SGUpgrade/Button");
        GDUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/GDUpgrade/Button");
        handUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/HandUpgrade/Button");
        mageUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/MageUpgrade/Button");
        stavesUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/StavesUpgrade/Button");
        longUpgradeButton = FindComponent<Button>("WeaponUpgradeBox/LongUpgrade/Button");
        // Essence and material counts use TextBox widgets rather than plain Text, and their values
        // are written straight from dynamicData during the refresh.
        commonMaterialText = FindComponent<TextBox>("WeaponUpgradeBox/CommonMatierialBox/TextBox");

        leftWeaponText = FindComponent<Text>("PlayerLeftWeaponBox/WeaponBox/Button/Text");
        leftMajorElementText = FindComponent<Text>("PlayerLeftWeaponBox/MajorElementBox/Button/Text");
        leftMinorElementText = FindComponent<Text>("PlayerLeftWeaponBox/MinorElementBox/Button/Text");
        rightWeaponText = FindComponent<Text>("PlayerRightWeaponBox/WeaponBox/Button/Text");
        rightMajorElementText = FindComponent<Text>("PlayerRightWeaponBox/MajorElementBox/Button/Text");
        rightMinorElementText = FindComponent<Text>("PlayerRightWeaponBox/MinorElementBox/Button/Text");
        healthUpgradeText = FindComponent<Text>("PlayerUpgradeBox/HealthUpgrade/Button/Text");
        manaUpgradeText = FindComponent<Text>("PlayerUpgradeBox/ManaUpgrade/Button/Text");
        physicShieldUpgradeText = FindComponent<Text>("PlayerUpgradeBox/PhysicShieldUpgrade/Button/Text");
        magicShieldUpgradeText = FindComponent<Text>("PlayerUpgradeBox/MagicShieldUpgrade/Button/Text");
        magicShieldElementText = FindComponent<Text>("PlayerUpgradeBox/MagicShieldUpgrade/Element/Text");
        physicResistUpgradeText = FindComponent<Text>("PlayerUpgradeBox/PhysicResistUpgrade/Button/Text");
        magicResistUpgradeText = FindComponent<Text>("PlayerUpgradeBox/MagicResistUpgrade/Button/Text");
        magicEnhanceUpgradeText = FindComponent<Text>("PlayerUpgradeBox/MagicEnhanceUpgrade/Button/Text");
        moveSpeedUpgradeText = FindComponent<Text>("PlayerUpgradeBox/MoveSpeedUpgrade/Button/Text");
        // The four recover buttons sit in two rows inside the player upgrade box: health and mana
        // in the first row, the two shields in the second.
        healthRecoverButton = FindComponent<Button>("PlayerUpgradeBox/RecoverRow_0/HealthRecover/Button");
        manaRecoverButton = FindComponent<Button>("PlayerUpgradeBox/RecoverRow_0/ManaRecover/Button");
        physicShieldRecoverButton = FindComponent<Button>("PlayerUpgradeBox/RecoverRow_1/PhysicShieldRecover/Button");
        magicShieldRecoverButton = FindComponent<Button>("PlayerUpgradeBox/RecoverRow_1/MagicShieldRecover/Button");

        swordUpgradeText = FindComponent<Text>("WeaponUpgradeBox/SwordUpgrade/Button/Text");
        claymoreUpgradeText = FindComponent<Text>("WeaponUpgradeBox/ClaymoreUpgrade/Button/Text");
        polearmUpgradeText = FindComponent<Text>("WeaponUpgradeBox/PolearmUpgrade/Button/Text");
        hammerUpgradeText = FindComponent<Text>("WeaponUpgradeBox/HammerUpgrade/Button/Text");
        RFUpgradeText = FindComponent<Text>("WeaponUpgradeBox/RFUpgrade/Button/Text");
        MGUpgradeText = FindComponent<Text>("WeaponUpgradeBox/MGUpgrade/Button/Text");
        SGUpgradeText = FindComponent<Text>("WeaponUpgradeBox/SGUpgrade/Button/Text");
        GDUpgradeText = FindComponent<Text>("WeaponUpgradeBox/GDUpgrade/Button/Text");
        handUpgradeText = FindComponent<Text>("WeaponUpgradeBox/HandUpgrade/Button/Text");
        mageUpgradeText = FindComponent<Text>("WeaponUpgradeBox/MageUpgrade/Button/Text");
        stavesUpgradeText = FindComponent<Text>("WeaponUpgradeBox/StavesUpgrade/Button/Text");
        longUpgradeText = FindComponent<Text>("WeaponUpgradeBox/LongUpgrade/Button/Text");

        // Built in the same sword-to-long order as the field list, which is the index order the
        // upgrade text loop relies on.
        weaponTextList = new List<Text>();
        weaponTextList.Add(swordUpgradeText);
        weaponTextList.Add(claymoreUpgradeText);
        weaponTextList.Add(polearmUpgradeText);
        weaponTextList.Add(hammerUpgradeText);
        weaponTextList.Add(RFUpgradeText);
        weaponTextList.Add(MGUpgradeText);
        weaponTextList.Add(SGUpgradeText);
        weaponTextList.Add(GDUpgradeText);
        weaponTextList.Add(handUpgradeText);
        weaponTextList.Add(mageUpgradeText);
        weaponTextList.Add(stavesUpgradeText);
        weaponTextList.Add(longUpgradeText);

        // Listeners are attached only after every button field is assigned, so each handler is
        // bound to a widget that was actually looked up.
        ExtraFunctions.SetupButtonListener(nextButton, OnNextButtonClick);
        ExtraFunctions.SetupButtonListener(exitButton, OnExitButtonClick);

        // Both hands use the same pair of dialogs; the handlers differ only in the hand code they
        // pass, -1 for left and 1 for right.
        ExtraFunctions.SetupButtonListener(leftWeaponButton, OnLeftWeaponButtonClick);
        ExtraFunctions.SetupButtonListener(leftMajorElementButton, OnLeftMajorElementButtonClick);
        ExtraFunctions.SetupButtonListener(leftMinorElementButton, OnLeftMinorElementButtonClick);
        ExtraFunctions.SetupButtonListener(rightWeaponButton, OnRightWeaponButtonClick);
        ExtraFunctions.SetupButtonListener(rightMajorElementButton, OnRightMajorElementButtonClick);
        ExtraFunctions.SetupButtonListener(rightMinorElementButton, OnRightMinorElementButtonClick);

        // Each upgrade handler follows the same check, pay and upgrade order shown in
        // OnHealthUpgradeButtonClick.
        ExtraFunctions.SetupButtonListener(healthUpgradeButton, OnHealthUpgradeButtonClick);
        ExtraFunctions.SetupButtonListener(manaUpgradeButton, OnManaUpgradeButtonClick);
        ExtraFunctions.SetupButtonListener(physicShieldUpgradeButton, OnPhysicShieldUpgradeButtonClick);
        ExtraFunctions.SetupButtonListener(magicShieldUpgradeButton, OnMagicShieldUpgradeButtonClick);
        ExtraFunctions.SetupButtonListener(magicShieldElementButton, OnMagicShieldElementButtonClick);
        ExtraFunctions.SetupButtonListener(physicResistUpgradeButton, OnPhysicResistUpgradeButtonClick);
        ExtraFunctions.SetupButtonListener(magicResistUpgradeButton, OnMagicResistUpgradeButtonClick);
        ExtraFunctions.SetupButtonListener(magicEnhanceUpgradeButton, OnMagicEnhanceUpgradeButtonClick);
        ExtraFunctions.SetupButtonListener(moveSpeedUpgradeButton, OnMoveSpeedUpgradeButtonClick);

        // The recover handlers charge whatever amount the dynamic data reports and then refill the
        // matching stat.
        ExtraFunctions.SetupButtonListener(healthRecoverButton, OnHealthRecoverButtonClick);
        ExtraFunctions.SetupButtonListener(manaRecoverButton, OnManaRecoverButtonClick);
        ExtraFunctions.SetupButtonListener(physicShieldRecoverButton, OnPhysicShieldRecoverButtonClick);
        ExtraFunctions.SetupButtonListener(magicShieldRecoverButton, OnMagicShieldRecoverButtonClick);
    }

    //初始化本地变量
    protected override void LoadMembers()
    {
        // The list and processor are created here because PostLoad registers callbacks on
        // callbackProcessor and BeforeUpdate clears the list, so this must run before both.
        base.LoadMembers();
        weaponUpgradeInfoList = new List<string>();
        callbackProcessor = new WindowCallbackProcessor();
    }

    //加载数据
    protected override void PostLoad()
    {
        base.PostLoad();
        // The dynamic data is fetched here and again in BeforeWindowShow, so the window follows
        // any replacement of GameSystem's instance between shows.
        dynamicData = GameSystem.Instance.dynamicData;
        // The keys are the names of the dialogs opened by this window; a result from any other
        // window name reaches no handler.
        callbackProcessor.RegisterWindowCallback("WeaponSelectWindow", OnWeaponSelectCallback);
        callbackProcessor.RegisterWindowCallback("ElementSelectWindow", OnElementSelectCallback);
        callbackProcessor.RegisterWindowCallback("ConfirmWindow", OnConfirmWindowCallback);
    }

    //显示窗口前执行的操作
    protected override void BeforeWindowShow()
    {
        // Refreshes the data reference before the window is shown, so the first refresh reads the
        // current player state.
        dynamicData = GameSystem.Instance.dynamicData;
        // Gameplay stays paused the whole time the window is visible, and OnAfterHide resumes it.
        GameSystem.PauseGame();
    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();
        // Resumes after the base hide logic has run, pairing with the pause in BeforeWindowShow.
        GameSystem.ResumeGame();
    }

    //更新度窗口显示内容前执行的操作
    protected override void BeforeUpdate()
    {
        // Without dynamic data nothing is recomputed, so the cached strings keep their previous
        // values.
        if (dynamicData != null)
        {

            // Stored type and element indices are used directly as indexes into the config name
            // tables, so a value outside a table throws here.
            leftWeaponName = WeaponConfig.weaponNameList[dynamicData.GetPlayerLeftWeaponType()];
            leftMajorElementName = ElementConfig.elementLongNameList[dynamicData.GetPlayerLeftElement()];
            leftMinorElementName = ElementConfig.elementLongNameList[dynamicData.GetPlayerLeftElement()];
            rightWeaponName = WeaponConfig.weaponNameList[dynamicData.GetPlayerRightWeaponType()];
            rightMajorElementName = ElementConfig.elementLongNameList[dynamicData.GetPlayerRightElement()];
            rightMinorElementName = ElementConfig.elementLongNameList[dynamicData.GetPlayerRightElement()];

            int tempUpgrade;
            tempUpgrade = dynamicData.GetHealthUpgrade();
            // For a level of 3 and a cost of 40 returned by CalculateEssenceCost, the label reads
            // 3级[升级需要40魔素]; the cost shown is the price of the next step from the current level.
            healthUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));

            tempUpgrade = dynamicData.GetManaUpgrade();
            manaUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));

            tempUpgrade = dynamicData.GetPhysicShieldUpgrade();
            physicShieldUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));

            tempUpgrade = dynamicData.GetMagicShieldUpgrade();
            magicShieldUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));
            // The shield element uses the short name table, while the hand elements above use the
            // long one.
            magicShieldElementName = ElementConfig.elementShortNameList[dynamicData.GetMagicShieldElement()];

            tempUpgrade = dynamicData.GetPhysicResistUpgrade();
            physicResistUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));

            tempUpgrade = dynamicData.GetMagicResistUpgrade();
            magicResistUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));

            tempUpgrade = dynamicData.GetMagicEnhance();
            magicEnhanceUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));

            tempUpgrade = dynamicData.GetMoveSpeedUpgrade();
            moveSpeedUpgradeInfo = string.Format("{0}级[升级需要{1}魔素]", tempUpgrade, GlobalConfigs.CalculateEssenceCost(tempUpgrade));

            // The weapon upgrade strings are cleared on each pass, and UpdateWeaponUpgradeInfo
            // writes only as many rows as the list then holds.
            weaponUpgradeInfoList.Clear();

        }
    }

    public override void UpdateViews()
    {
        // Same null guard as BeforeUpdate, so when the data is missing the widgets stay as they
        // were.
        if (dynamicData != null)
        {
            // A full refresh sends the StatusChange broadcast twice, once from the status bars and
            // once from the upgrade info, plus one WeaponChange broadcast.
            UpdatePlayerStatus();
            UpdatePlayerWeaponInfo();
            UpdatePlayerUpgradeInfo();
            UpdateWeaponUpgradeInfo();
        }
    }

    //更新玩家状态
    private void UpdatePlayerStatus()
    {
        //更新血量相关
        float healthPercentage = dynamicData.GetPlayerHealthPercentage();
        // Bars take the fraction from dynamicData as it is; only the health bar also changes
        // color, with thresholds checked from high to low.
        healthBar.ChangeValue(healthPercentage);
        // At or above 0.8 the bar is green, from 0.35 up to just below 0.8 it is yellow, and below
        // 0.35 it is red; for example 0.8 gives green, 0.5 gives yellow and 0.3 gives red.
        if (healthPercentage >= 0.8f)
        {
            healthBar.ChangeColor(GlobalConfigs.HEALTH_BAR_GREEN);
        }
        else if (healthPercentage >= 0.35f)
        {
            healthBar.ChangeColor(GlobalConfigs.HEALTH_BAR_YELLOW);
        }
        else
        {
            healthBar.ChangeColor(GlobalConfigs.HEALTH_BAR_RED);
        }

        //更新能量相关  
        float manaPercentage = dynamicData.GetPlayerManaPercentage();
        // Mana and both shield bars keep whatever color they already have; only their fill value
        // is updated.
        manaBar.ChangeValue(manaPercentage);

        //更新物理护盾相关
        float physicPercentage = dynamicData.GetPhysicShieldPercentage();
        physicShieldBar.ChangeValue(physicPercentage);

        //更新魔法护盾相关  
        float magicPercentage = dynamicData.GetMagicShieldPercentage();
        magicShieldBar.ChangeValue(magicPercentage);

        //调用状态改变广播进行更新
        GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation(
            "StatusChange", "Default Message"));
    }

    //更新玩家装备信息区域
    private void UpdatePlayerWeaponInfo()
    {
        // Copies the names cached by BeforeUpdate, so a change in dynamicData shows up here only
        // after BeforeUpdate has run again.
        leftWeaponText.text = leftWeaponName;
        leftMajorElementText.text = leftMajorElementName;
        leftMinorElementText.text = leftMinorElementName;
        rightWeaponText.text = rightWeaponName;
        rightMajorElementText.text = rightMajorElementName;
        rightMinorElementText.text = rightMinorElementName;

        //调用武器改变广播进行更新
        GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation(
            "WeaponChange", "Default Message"));
    }

    //更新玩家升级信息区域
    private void UpdatePlayerUpgradeInfo()
    {
        //进行文字更新
        healthUpgradeText.text = healthUpgradeInfo;
        manaUpgradeText.text = manaUpgradeInfo;
        physicShieldUpgradeText.text = physicShieldUpgradeInfo;
        magicShieldUpgradeText.text = magicShieldUpgradeInfo;
        magicShieldElementText.text = magicShieldElementName;
        physicResistUpgradeText.text = physicResistUpgradeInfo;
        magicResistUpgradeText.text = magicResistUpgradeInfo;
        magicEnhanceUpgradeText.text = magicEnhanceUpgradeInfo;
        // Unlike the cached labels, the essence count is read live from dynamicData at this point.
        moveSpeedUpgradeText.text = moveSpeedUpgradeInfo;

        //更新魔素数量
        magicEssenceText.text = dynamicData.GetPlayerMagicEssenceCount().ToString();

        //调用升级状态改变广播进行更新
        GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation(
            "StatusChange", "Default Message"));
    }

    //更新武器升级信息区域
    private void UpdateWeaponUpgradeInfo()
    {
        // The material count is read live, and the loop writes at most twelve rows and never more
        // than either list holds, so a short info list leaves the remaining texts unchanged.
        commonMaterialText.text = dynamicData.GetPlayerCommonMaterialCount().ToString();
        for (int i = 0; i <= 11 && i < weaponTextList.Count && i < weaponUpgradeInfoList.Count; i++)
        {
            weaponTextList[i].text = weaponUpgradeInfoList[i];
        }
    }

    //处理事件
    protected override void HandleEvent(EventMessage e)
    {
        // Base handling runs first, and every event is then also handed to the processor, which
        // calls a registered handler only for the dialogs it knows.
        base.HandleEvent(e);
        callbackProcessor.ProcessEvent(e);
    }

    //对武器选择回调的处理
    private void OnWeaponSelectCallback(EventMessage e)
    {
        // Any hand code other than -1 is treated as the right hand, which matches the 1 sent by
        // OnRightWeaponButtonClick.
        int selectIndex = e.GetExtra<int>("SelectIndex");
        if (e.GetExtra<int>("WeaponHand") == -1)
        {
            dynamicData.ChangeLeftWeapon(selectIndex);
        }
        else
        {
            dynamicData.ChangeRightWeapon(selectIndex);
        }

        // After the data change, a refresh is requested so that the names are rebuilt and
        // broadcast.
        NotifyUpdate();
    }

    //处理属性选择回调
    private void OnElementSelectCallback(EventMessage e)
    {
        int selectIndex = e.GetExtra<int>("SelectIndex");
        // The codes match the requests: -1 for left, 1 for right, and 0 from
        // OnMagicShieldElementButtonClick, which falls into the last branch like any other value.
        int weaponHand = e.GetExtra<int>("WeaponHand");
        if (weaponHand == -1) //如果是左手属性切换
        {
            dynamicData.ChangeLeftElement(selectIndex);
        }
        else if (weaponHand == 1) //如果是右手属性切换
        {
            dynamicData.ChangeRightElement(selectIndex);
        }
        else
        { //如果是魔法护盾类型切换
            dynamicData.SetupMagicShieldElement(selectIndex);
        }
        NotifyUpdate();
    }

    private void OnConfirmWindowCallback(EventMessage e)
    {
        // A cancel, or a confirmation that carries some other content key, does nothing, so only
        // the exit prompt opened by OnExitButtonClick can end the game.
        bool result = e.GetExtra<bool>("ConfirmResult");
        if (result && e.GetExtra<string>("ConfirmContent") == "ConfirmGameExit")
        {
            // The game is marked as running and the time scale is set back to normal speed before
            // ExitGame, undoing the pause state this window holds while it is open.
            GameSystem.Instance.isGameExecute = true;
            Time.timeScale = 1.0f;
            GameSystem.ExitGame();
        }
    }

    //下一关键
    private void OnNextButtonClick()
    {
        // WeaponChange is sent before GameNext, so listeners receive the final weapon setup before
        // the stage advances.
        GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("WeaponChange", "Default Message"));
        GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameNext"));
    }

    //退出键
    private void OnExitButtonClick()
    {
        // The content key ConfirmGameExit comes back with the answer, and OnConfirmWindowCallback
        // matches it to act only on this prompt.
        WindowUtils.RequestConfirmWindow(identifier.TagName, "确认退出游戏？", "ConfirmGameExit");
    }

    #region Upgrade部分

    //武器选择方向
    //左手武器选择
    private void OnLeftWeaponButtonClick()
    {
        // The right-hand weapon is passed as the opponent value, and the -1 hand code tells
        // OnWeaponSelectCallback to apply the choice to the left hand.
        int opponentWeapon = dynamicData.GetPlayerRightWeaponType();
        int currentWeapon = dynamicData.GetPlayerLeftWeaponType();
        WindowUtils.RequestStageWeaponSelectWindow(identifier.TagName, opponentWeapon, currentWeapon, -1);
    }

    //左手武器主属性选择
    private void OnLeftMajorElementButtonClick()
    {
        // Element requests pass -1 as the opponent value and differ from one another only in the
        // current element and the hand code.
        int opponentElement = -1;
        int currentElement = dynamicData.GetPlayerLeftElement();
        WindowUtils.RequestStageElementSelectWindow(identifier.TagName, opponentElement, currentElement, -1);
    }

    //左手武器副属性选择
    private void OnLeftMinorElementButtonClick()
    {
        int opponentElement = -1;
        int currentElement = dynamicData.GetPlayerLeftElement();
        WindowUtils.RequestStageElementSelectWindow(identifier.TagName, opponentElement, currentElement, -1);
    }

    //右手武器选择
    private void OnRightWeaponButtonClick()
    {
        // Mirror of the left-hand request: the left weapon is the opponent value and hand code 1
        // routes the answer to ChangeRightWeapon.
        int opponentWeapon = dynamicData.GetPlayerLeftWeaponType();
        int currentWeapon = dynamicData.GetPlayerRightWeaponType();
        WindowUtils.RequestStageWeaponSelectWindow(identifier.TagName, opponentWeapon, currentWeapon, 1);
    }

    //右手武器主属性选择
    private void OnRightMajorElementButtonClick()
    {
        int opponentElement = -1;
        int currentElement = dynamicData.GetPlayerRightElement();
        WindowUtils.RequestStageElementSelectWindow(identifier.TagName, opponentElement, currentElement, 1);
    }

    //右手武器副属性选择
    private void OnRightMinorElementButtonClick()
    {

        int opponentElement = -1;
        int currentElement = dynamicData.GetPlayerRightElement();
        WindowUtils.RequestStageElementSelectWindow(identifier.TagName, opponentElement, currentElement, 1);
    }

    //主属性升级
    private void OnHealthUpgradeButtonClick()
    {
        // The rank is read before anything changes, so the check and the cost both use the level
        // shown on the label.
        int currentRank = dynamicData.GetHealthUpgrade();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            // Cost is worked out from the pre-upgrade rank; running UpgradePlayerHealth first
            // would make the next read return a higher rank and a different price.
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            // Essence is deducted before the stat rises; if the check fails, neither step runs and
            // no refresh is requested.
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradePlayerHealth();
            // The refresh rebuilds every upgrade label, so the new level and its next price both
            // appear.
            NotifyUpdate();
        }
    }

    private void OnManaUpgradeButtonClick()
    {
        // Same check, pay, upgrade and refresh sequence as the health upgrade, applied to mana.
        int currentRank = dynamicData.GetManaUpgrade();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradePlayerMana();
            NotifyUpdate();
        }
    }

    private void OnPhysicShieldUpgradeButtonClick()
    {
        // Same sequence as the health upgrade, applied to the physical shield rank.
        int currentRank = dynamicData.GetPhysicShieldUpgrade();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradePhysicShield();
            NotifyUpdate();
        }
    }

    private void OnMagicShieldUpgradeButtonClick()
    {
        // Same sequence as the health upgrade, applied to the magic shield rank.
        int currentRank = dynamicData.GetMagicShieldUpgrade();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradeMagicShield();
            NotifyUpdate();
        }
    }

    private void OnMagicShieldElementButtonClick()
    {
        int opponentElement = -1;
        int currentElement = dynamicData.GetMagicShieldElement();
        // Hand code 0 makes OnElementSelectCallback apply the chosen element to the magic shield
        // instead of a weapon.
        WindowUtils.RequestStageElementSelectWindow(identifier.TagName, opponentElement, currentElement, 0);
    }

    //副属性升级
    private void OnPhysicResistUpgradeButtonClick()
    {
        // Secondary upgrades use the same essence check and cost function as the main stats, each
        // keyed by its own rank.
        int currentRank = dynamicData.GetPhysicResistUpgrade();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradePhysicResist();
            NotifyUpdate();
        }
    }

    private void OnMagicResistUpgradeButtonClick()
    {
        // Same sequence as the health upgrade, applied to the magic resist rank.
        int currentRank = dynamicData.GetMagicResistUpgrade();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradeMagicResist();
            NotifyUpdate();
        }
    }

    private void OnMagicEnhanceUpgradeButtonClick()
    {
        // The rank comes from GetMagicEnhance, which is also the value BeforeUpdate shows on this
        // button's label.
        int currentRank = dynamicData.GetMagicEnhance();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradeMagicEnhance();
            NotifyUpdate();
        }
    }

    private void OnMoveSpeedUpgradeButtonClick()
    {
        // Same sequence as the health upgrade, applied to the move speed rank.
        int currentRank = dynamicData.GetMoveSpeedUpgrade();
        if (dynamicData.CheckUpgradeMagicEssence(currentRank))
        {
            int cost = GlobalConfigs.CalculateEssenceCost(currentRank);
            dynamicData.ChangePlayerMagicEssence(-cost);
            dynamicData.UpgradeMoveSpeed();
            NotifyUpdate();
        }
    }

    private void OnHealthRecoverButtonClick()
    {
        // The returned amount serves as both the gate and the charge: zero or a negative value
        // leaves the essence and health untouched, and a positive value is deducted in full before
        // the reset.
        int missingHealth = dynamicData.CheckHealthRecoverEssence();
        if (missingHealth > 0)
        {
            dynamicData.ChangePlayerMagicEssence(-missingHealth);
            dynamicData.PlayerResetHealth();
            NotifyUpdate();
        }
    }

    private void OnManaRecoverButtonClick()
    {
        // Same pattern as the health recover, using the mana amount and reset.
        int missingMana = dynamicData.CheckManaRecoverEssence();
        if (missingMana > 0)
        {
            dynamicData.ChangePlayerMagicEssence(-missingMana);
            dynamicData.PlayerResetMana();
            NotifyUpdate();
        }
    }

    private void OnPhysicShieldRecoverButtonClick()
    {
        // Same pattern as the health recover, using the physical shield amount and reset.
        int missingPhysicShield = dynamicData.CheckPhysicShieldRecoverEssence();
        if (missingPhysicShield > 0)
        {
            dynamicData.ChangePlayerMagicEssence(-missingPhysicShield);
            dynamicData.PlayerResetPhysicShield();
            NotifyUpdate();
        }
    }

    private void OnMagicShieldRecoverButtonClick()
    {
        // Same pattern as the health recover, using the magic shield amount and reset.
        int missingMagicShield = dynamicData.CheckMagicShieldRecoverEssence();
        if (missingMagicShield > 0)
        {
            dynamicData.ChangePlayerMagicEssence(-missingMagicShield);
            dynamicData.PlayerResetMagicShield();
            NotifyUpdate();
        }
    }
    #endregion
}
