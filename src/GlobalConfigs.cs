/*
 * Holds the game's shared vocabulary as constants: string keys for broadcast filters, broadcast
 * contents and their extra fields, object tags, physics and sorting layers, and resource, sprite,
 * audio and animator names, plus numeric tuning values and integer copies of enum members. Const
 * members are compile-time values copied into every caller. The arrays and health-bar colors are
 * static readonly and are built by the class's type initializer. GAME_VERSION is the one mutable
 * field, and IsTestVersion reads it on each call. The helper methods at the end hold no state,
 * need no call order, and match tags by exact, case-sensitive string equality.
 */
using UnityEngine;

public static class GlobalConfigs
{
    /******************************** 游戏版本常量 *********************************/
    public static int GAME_VERSION = 1;  // 0-测试版本，1-正式版本

    /// <summary>
    /// GAME_VERSION is a plain static int rather than a const, so any code may reassign it at
    /// runtime, and this check reads its current value on each call. The comparison uses the
    /// integer value of ENUM_GAME_VERSION.TEST_VERSION, so the result depends only on that enum
    /// member's number. Any other value of GAME_VERSION counts as not a test version.
    /// </summary>
    public static bool IsTestVersion() { return GAME_VERSION == (int) ENUM_GAME_VERSION.TEST_VERSION; }

    /******************************** 组件ID常量 *********************************/
    public const string ID_VIRTUAL_CAMERA = "VirtualCamera";

    /******************************** 设备ID常量 *********************************/
    public const string DOMAIN_GLOBAL = "Global";
    /// <summary>
    /// Three of the four domain values are the same text as the matching SCENE_NAME constants
    /// further down, so a domain string and a scene name compare equal wherever strings are
    /// compared with ==. DOMAIN_GLOBAL has no equal value among the scene names.
    /// </summary>
    public const string DOMAIN_MENU_SCENE = "MenuScene";
    public const string DOMAIN_THEATER_SCENE = "TheaterScene";
    public const string DOMAIN_STAGE_SCENE = "StageScene";

    /******************************** 广播过滤常量 *********************************/
    public const string BROADCAST_FILTER_CONVERSATION_OPERATE = "ConversationOperate";
    /// <summary>
    /// Filter values are told apart only by their text, so each must stay unique within the filter
    /// group. The constant names can change freely, but changing a value changes the key that every
    /// sender and receiver sees, because const values are copied into callers when they compile.
    /// </summary>
    public const string BROADCAST_FILTER_GAME_SYSTEM_OPERATE = "GameSystemOperate";

    /// <summary>
    /// The player filters carry short values without the PLAYER word, e.g. "ElementSwitch".
    /// Searching data or logs for the constant name will not find the key, so search for the value
    /// instead.
    /// </summary>
    public const string BROADCAST_FILTER_PLAYER_ELEMENT_SWITCH = "ElementSwitch";
    public const string BROADCAST_FILTER_PLAYER_ELEMENT_CHANGE = "ElementChange";
    public const string BROADCAST_FILTER_PLAYER_WEAPON_CHANGE = "WeaponChange";
    public const string BROADCAST_FILTER_PLAYER_WEAPON_SWAP = "WeaponSwap";
    public const string BROADCAST_FILTER_PLAYER_UPGRADE_APPLY = "UpgradeApply";
    public const string BROADCAST_FILTER_PLAYER_STATUS_CHANGE = "StatusChange";

    /// <summary>
    /// Stage filters and stage contents are different strings even where their words overlap:
    /// BROADCAST_FILTER_STAGE_OPERATE is "StageOperate", while BRAODCAST_CONTENT_STAGE_START is
    /// "StageStart". A filter value never equals a content value from this block.
    /// </summary>
    public const string BROADCAST_FILTER_STAGE_INFO_TEXT_SHOW = "StageInfoTextShow";
    public const string BROADCAST_FILTER_STAGE_MAP_OPERATE = "StageMapOperate";
    public const string BROADCAST_FILTER_STAGE_OPERATE = "StageOperate";
    public const string BROADCAST_FILTER_STAGE_EVENT_OPERATE = "StageEventOperate";
    public const string BROADCAST_FILTER_TELEPORT_OPERATE = "TeleportOperate";

    public const string BROADCAST_FILTER_CHARACTER_DAMAGE = "CharacterDamage";

    public const string BROADCAST_FILTER_AUDIO_OPERATE = "AudioOperate";

    public const string BROADCAST_FILTER_SPLASH_ADVERTISE = "SplashAdvertise";
    public const string BROADCAST_FILTER_REWARD_VIDEO = "RewardVideo";
    public const string BROADCAST_FILTER_INTERACTION_AD = "InteractionAd";

    /******************************** 广播内容常量 *********************************/
    public const string BRAODCAST_CONTENT_CONVERSATION_START = "ConversationStart";

    /// <summary>
    /// Content values are unique within their group but not across groups. "StageClear" and
    /// "GameOver" are also audio group names below, and "StageExit" is also a tag, a sprite and a
    /// prefab name. Code that receives a bare string cannot tell which group it came from.
    /// </summary>
    public const string BRAODCAST_CONTENT_GAME_INIT = "GameInit";
    public const string BRAODCAST_CONTENT_GAME_START = "GameStart";
    public const string BRAODCAST_CONTENT_GAME_RANDOM = "GameRandom";
    public const string BRAODCAST_CONTENT_GUIDE_START = "GuideStart";
    public const string BRAODCAST_CONTENT_GAME_ENTER = "GameEnter";
    public const string BRAODCAST_CONTENT_GAME_PAUSE = "GamePause";
    public const string BRAODCAST_CONTENT_GAME_RESUME = "GameResume";
    public const string BRAODCAST_CONTENT_GAME_RESTART = "GameRestart";
    public const string BRAODCAST_CONTENT_GAME_NEXT = "GameNext";
    public const string BRAODCAST_CONTENT_GAME_EXIT = "GameExit";
    public const string BRAODCAST_CONTENT_GAME_OVER = "GameOver";

    public const string BRAODCAST_CONTENT_STAGE_RESET = "StageReset";

    public const string BRAODCAST_CONTENT_APPLICATION_QUIT = "ApplicationQuit";

    public const string BRAODCAST_CONTENT_SHOW_COMMON_TEXT = "ShowCommonText";
    public const string BRAODCAST_CONTENT_SHOW_REACTION_TEXT = "ShowReactionText";
    public const string BRAODCAST_CONTENT_SHOW_DAMAGE_TEXT = "ShowDamageText";
    public const string BRAODCAST_CONTENT_SHOW_HEAL_TEXT = "ShowHealText";
    public const string BRAODCAST_CONTENT_SHOW_STATUS_TEXT = "ShowStatusText";

    /// <summary>
    /// SwapToLeft/SwapToRight here and ChangeLeft/ChangeRight further down are four distinct
    /// strings, so a receiver that matches one pair never matches the other.
    /// </summary>
    public const string BRAODCAST_CONTENT_SWAP_TO_LEFT = "SwapToLeft";
    public const string BRAODCAST_CONTENT_SWAP_TO_RIGHT = "SwapToRight";

    public const string BRAODCAST_CONTENT_STAGE_MAP_LOADED = "StageMapLoaded";
    public const string BRAODCAST_CONTENT_STAGE_MAP_GENERATED = "StageMapGenerated";
    public const string BRAODCAST_CONTENT_STAGE_MAP_SHOW = "StageMapShow";

    public const string BRAODCAST_CONTENT_STAGE_START = "StageStart";
    public const string BRAODCAST_CONTENT_STAGE_CLEAR = "StageClear";
    public const string BRAODCAST_CONTENT_STAGE_EXIT = "StageExit";
    public const string BRAODCAST_CONTENT_STAGE_FINISH = "StageFinish";
    /// <summary>
    /// AttackPause and CameraShake sit among the stage contents, but their constant names carry
    /// GAME_ instead of STAGE_. Only the value is seen by any comparison.
    /// </summary>
    public const string BRAODCAST_CONTENT_GAME_ATTACK_PAUSE = "AttackPause";
    public const string BRAODCAST_CONTENT_GAME_CAMERA_SHAKE = "CameraShake";
    public const string BRAODCAST_CONTENT_CHANGE_LEFT = "ChangeLeft";
    public const string BRAODCAST_CONTENT_CHANGE_RIGHT = "ChangeRight";
    public const string BRAODCAST_CONTENT_STAGE_SHOW_NOTICE = "StageShowNotice";
    public const string BRAODCAST_CONTENT_STAGE_HIDE_NOTICE = "StageHideNotice";
    public const string BRAODCAST_CONTENT_STAGE_EXECUTE_SCRIPT = "StageExecuteScript";

    public const string BRAODCAST_CONTENT_TELEPORT_TO_TARGET = "TeleportToTarget";
    public const string BRAODCAST_CONTENT_TELEPORT_TO_POSITION = "TeleportToPosition";

    public const string BRAODCAST_CONTENT_DAMAGE_TO_PLAYER = "DamageToPlayer";
    public const string BRAODCAST_CONTENT_DAMAGE_TO_MONSTER = "DamageToMonster";

    public const string BRAODCAST_CONTENT_AUDIO_INVOKE = "AudioInvoke";
    public const string BRAODCAST_CONTENT_AUDIO_FOLLOW = "AudioFollow";

    /// <summary>
    /// The three advertise contents name an outcome (show, done, error) and not an ad kind. Where
    /// one of them is the content, only the advertising filter values above distinguish splash,
    /// reward video and interaction ads.
    /// </summary>
    public const string BRAODCAST_CONTENT_ADVERTISE_SHOW = "AdvertiseShow";
    public const string BRAODCAST_CONTENT_ADVERTISE_DONE = "AdvertiseDone";
    public const string BRAODCAST_CONTENT_ADVERTISE_ERROR = "AdvertiseError";

    /******************************** 业务扩展常量 *********************************/
    public const string EXTRA_EXCLUDE_INDEX = "ExcludeIndex";
    /// <summary>
    /// Each extra key is stored as its value text, which sometimes differs from the constant name:
    /// EXTRA_FORWARD_SCENE_NAME is "ForwardScene" and EXTRA_ENEMY_OBJECT_ID is "EnemyObjectID".
    /// Renaming a constant is harmless, but changing a value changes the key that lookups match.
    /// </summary>
    public const string EXTRA_SELECT_INDEX = "SelectIndex";
    public const string EXTRA_WEAPON_HAND = "WeaponHand";
    public const string EXTRA_ELEMENT_SPEC = "ElementSpec";
    public const string EXTRA_ENEMY_OBJECT_ID = "EnemyObjectID";
    public const string EXTRA_STAGE_INFO_TEXT = "StageInfoText";
    public const string EXTRA_DAMAGE_TYPE = "DamageType";
    public const string EXTRA_REACTION_TYPE = "ReactionType";
    public const string EXTRA_STATUS_TYPE = "StatusType";
    public const string EXTRA_TARGET_NAME = "TargetName";
    public const string EXTRA_TARGET_POSITION = "TargetPosition";
    public const string EXTRA_EVENT_NAME = "EventName";
    public const string EXTRA_WEAPON_TYPE = "WeaponType";
    public const string EXTRA_ELEMENT_INDEX = "ElementIndex";
    public const string EXTRA_FORWARD_SCENE_NAME = "ForwardScene";
    public const string EXTRA_LOAD_STAGE_MAP_ID = "LoadStageMapID";
    public const string EXTRA_LOAD_STAGE_MAP_INTRO_ID = "LoadStageMapIntroID";
    public const string EXTRA_STAGE_LOAD_TYPE = "StageLoadType";
    public const string EXTRA_NOTICE_CONTENT = "NoticeContent";
    public const string EXTRA_NOTICE_FADE_TIME = "NoticeFadeTime";
    public const string EXTRA_CONFIRM_RESULT = "ConfirmResult";
    public const string EXTRA_CONFIRM_CONTENT = "ConfirmContent";
    public const string EXTRA_CONVERSATION_ID = "ConversationID";
    public const string EXTRA_DAMAGE_VALUE = "DamageValue";
    public const string EXTRA_DAMAGE_SOURCE = "DamageSource";
    public const string EXTRA_AUDIO_DATABASE_NAME = "AudioDatabaseName";
    public const string EXTRA_AUDIO_GROUP_NAME = "AudioGroupName";
    public const string EXTRA_AUDIO_INVOKE_POSITION = "AudioInvokePosition";
    public const string EXTRA_AUDIO_FOLLOW_TARGET_ID = "AudioFollowTargetID";
    public const string EXTRA_AUDIO_FOLLOW_TARGET_DOMAIN = "AudioFollowTargetDomain";

    /******************************** 通用类型常量 *********************************/
    public readonly static string[] GameInputTypeNameList = new string[] {"键盘和鼠标", "手柄", "虚拟摇杆", "自动锁定"};
    /// <summary>
    /// A cast of an enum member to int is a compile-time constant, so these can be const. They
    /// follow the enum's numbers after a recompile and can serve as switch case labels, which
    /// static readonly ints could not. GameInputTypeNameList above has four entries, so indexing it
    /// outside 0 to 3 throws IndexOutOfRangeException. Its readonly modifier fixes only the array
    /// reference, so its elements can still be reassigned.
    /// </summary>
    public const int GAME_INPUT_TYPE_KEYBOARD = (int) ENUM_GAME_INPUT_TYPE.KEYBOARD;
    public const int GAME_INPUT_TYPE_GAMEPAD = (int) ENUM_GAME_INPUT_TYPE.GAMEPAD;
    public const int GAME_INPUT_TYPE_VIRTUAL = (int) ENUM_GAME_INPUT_TYPE.VIRTUAL;
    public const int GAME_INPUT_TYPE_AUTOLOCK = (int) ENUM_GAME_INPUT_TYPE.AUTOLOCK;

    /// <summary>
    /// The weapon hand integers copy ENUM_WEAPON_HAND numbers. The string key EXTRA_WEAPON_HAND is
    /// a separate value and is unrelated to these numbers.
    /// </summary>
    public const int ENUM_WEAPON_HAND_LEFT = (int) ENUM_WEAPON_HAND.LEFT;
    public const int ENUM_WEAPON_HAND_RIGHT = (int) ENUM_WEAPON_HAND.RIGHT;

    /// <summary>
    /// There is one key for the whole game configuration. Keep the value stable, since lookups
    /// match this exact text.
    /// </summary>
    public const string PREF_GAME_CONFIGURATION = "GameConfiguration";

    /// <summary>
    /// At 2.0 this stays below MAGIC_RELEASE_MAX_DISTANCE of 4.0. Nothing here enforces that order,
    /// so changing either value can reverse it.
    /// </summary>
    public const float MAGE_WAND_RELEASE_DISTANCE = 2.0f;      // 法杖发射距离

    public const float MAGIC_RELEASE_MAX_DISTANCE = 4.0f;      // 魔力相关最大距离

    public const float AOE_LAST_TIME = 5.0f;                   // AOE持续时间

    /// <summary>
    /// With 1 and 20, Mathf.Clamp(25f, PHY_MINIMUM_FORCE, PHY_MAXIMUM_FORCE) gives 20 and
    /// Mathf.Clamp(0.5f, PHY_MINIMUM_FORCE, PHY_MAXIMUM_FORCE) gives 1. The minimum-below-maximum
    /// order is not checked here, so keep it when editing either value.
    /// </summary>
    public const float PHY_MAXIMUM_FORCE = 20.0f;              // 物理作用最大值
    public const float PHY_MINIMUM_FORCE = 1.0f;               // 物理作用最小值

    public const float RAID_ATTACK_MAX_SPEED = 10.0f;          // Raid攻击最大速度
    
    /// <summary>
    /// Pickup kinds are integer copies of ENUM_PICKUP_TYPE. CheckPickupTag recognises only the one
    /// tag "ResourceItem", so the tag alone cannot tell a heal package from an essence or a
    /// material.
    /// </summary>
    public const int PICKUP_TYPE_HEAL_PACKAGE = (int) ENUM_PICKUP_TYPE.HEAL_PACKAGE;
    public const int PICKUP_TYPE_MAGIC_ESSENCE = (int) ENUM_PICKUP_TYPE.MAGIC_ESSENCE;
    public const int PICKUP_TYPE_COMMON_MATERIAL = (int) ENUM_PICKUP_TYPE.COMMON_MATERIAL;

    /******************************* 游戏系统常量 *******************************/
    public const int ENUM_STAGE_LAYER_TYPE_STATIC = (int) ENUM_STAGE_LAYER_TYPE.STATIC;
    /// <summary>
    /// These stage layer numbers come from ENUM_STAGE_LAYER_TYPE. They are integers, unlike the
    /// sorting-layer and physics-layer constants below, which are names matched as text.
    /// </summary>
    public const int ENUM_STAGE_LAYER_TYPE_PHYSIC = (int) ENUM_STAGE_LAYER_TYPE.PHYSIC;
    public const int ENUM_STAGE_LAYER_TYPE_DECORATE = (int) ENUM_STAGE_LAYER_TYPE.DECORATE;
    public const int ENUM_STAGE_LAYER_TYPE_EFFECT = (int) ENUM_STAGE_LAYER_TYPE.EFFECT;

    /******************************* 属性相关常量 *******************************/
    public readonly static string[] PlayerUpgradeTypeNameList = new string[]
    {
        "生命值", "魔力回复", "物理盾", "魔法盾", "物理抗性", "魔法抗性", "反应级", "移动速度", "基础伤害", "闪避冷却", "攻击回复"
    };

    /// <summary>
    /// PlayerUpgradeTypeNameList above and this info list are parallel arrays: both have eleven
    /// entries in the same order as the eleven ENUM_PLAYER_UPGRADE_TYPE constants below. Index 0
    /// pairs 生命值 with its description, and index 10 pairs 攻击回复 with its description. Adding,
    /// removing or reordering an upgrade must touch both arrays at the same index, and any index
    /// outside 0 to 10 throws.
    /// </summary>
    public readonly static string[] PlayerUpgradeTypeInfoList = new string[]
    {
        "无防护时能承受的伤害", "魔力自动恢复的速率", "抵抗物理伤害的护盾", "抵抗魔法伤害的护盾", "削减所承受的物理伤害", "削减所承受的魔法伤害", "提高元素反应效果", "提高角色移动速度", "提高角色可造成的伤害", "减少闪避的冷却间隔", "攻击伤害少量恢复生命"
    };

    /// <summary>
    /// These colors are static readonly, so ExtraFunctions.CompileColor runs in the type
    /// initializer, not at compile time. If that call throws, every later access to this class's
    /// static fields and methods fails with TypeInitializationException. Const values are
    /// unaffected, because they are already copied into callers.
    /// </summary>
    public readonly static Color HEALTH_BAR_GREEN = ExtraFunctions.CompileColor("#009966");
    public readonly static Color HEALTH_BAR_YELLOW = ExtraFunctions.CompileColor("#CCCC33");
    public readonly static Color HEALTH_BAR_RED = ExtraFunctions.CompileColor("#CC0033");

    /// <summary>
    /// These integers follow the order of the two display arrays above. If the enum numbers start
    /// at 0, each constant indexes both arrays directly: ENUM_PLAYER_UPGRADE_TYPE_MOVE_SPEED,
    /// eighth in the list, would be 7 and select 移动速度.
    /// </summary>
    public const int ENUM_PLAYER_UPGRADE_TYPE_HEALTH = (int) ENUM_PLAYER_UPGRADE_TYPE.HEALTH;
    public const int ENUM_PLAYER_UPGRADE_TYPE_MAGIC_REGEN = (int) ENUM_PLAYER_UPGRADE_TYPE.MAGIC_REGEN;
    public const int ENUM_PLAYER_UPGRADE_TYPE_PHY_SHIELD = (int) ENUM_PLAYER_UPGRADE_TYPE.PHY_SHIELD;
    public const int ENUM_PLAYER_UPGRADE_TYPE_MAG_SHIELD = (int) ENUM_PLAYER_UPGRADE_TYPE.MAG_SHIELD;
    public const int ENUM_PLAYER_UPGRADE_TYPE_PHY_RESIST = (int) ENUM_PLAYER_UPGRADE_TYPE.PHY_RESIST;
    public const int ENUM_PLAYER_UPGRADE_TYPE_MAG_RESIST = (int) ENUM_PLAYER_UPGRADE_TYPE.MAG_RESIST;
    public const int ENUM_PLAYER_UPGRADE_TYPE_REACT_LEVEL = (int) ENUM_PLAYER_UPGRADE_TYPE.REACT_LEVEL;
    public const int ENUM_PLAYER_UPGRADE_TYPE_MOVE_SPEED = (int) ENUM_PLAYER_UPGRADE_TYPE.MOVE_SPEED;
    public const int ENUM_PLAYER_UPGRADE_TYPE_DAMAGE = (int) ENUM_PLAYER_UPGRADE_TYPE.DAMAGE;
    public const int ENUM_PLAYER_UPGRADE_TYPE_DODGE_COOLDOWN = (int) ENUM_PLAYER_UPGRADE_TYPE.DODGE_COOLDOWN;
    public const int ENUM_PLAYER_UPGRADE_TYPE_HIT_HEALTH = (int) ENUM_PLAYER_UPGRADE_TYPE.HIT_HEALTH;
    /// <summary>
    /// AOE_PLAYER and AOE_MONSTER are separate values from PLAYER and MONSTER, so a test for ==
    /// ENUM_DAMAGE_SOURCE_PLAYER does not match area damage from the player. The string key for a
    /// source is EXTRA_DAMAGE_SOURCE.
    /// </summary>
    public const int ENUM_DAMAGE_SOURCE_PLAYER = (int) ENUM_DAMAGE_SOURCE.PLAYER;
    public const int ENUM_DAMAGE_SOURCE_MONSTER = (int) ENUM_DAMAGE_SOURCE.MONSTER;
    public const int ENUM_DAMAGE_SOURCE_STAGE = (int) ENUM_DAMAGE_SOURCE.STAGE;
    public const int ENUM_DAMAGE_SOURCE_REACTION = (int) ENUM_DAMAGE_SOURCE.REACTION;
    public const int ENUM_DAMAGE_SOURCE_AOE_PLAYER = (int) ENUM_DAMAGE_SOURCE.AOE_PLAYER;
    public const int ENUM_DAMAGE_SOURCE_AOE_MONSTER = (int) ENUM_DAMAGE_SOURCE.AOE_MONSTER;
    public const int ENUM_DAMAGE_SOURCE_DOT_BUFF = (int) ENUM_DAMAGE_SOURCE.DOT_BUFF;
    public const int ENUM_DAMAGE_SOURCE_PHY_FORCE = (int) ENUM_DAMAGE_SOURCE.PHY_FORCE;

    // 角色基本移动速度
    public const float CHARACTER_MOVE_BASE_SPEED = 4.0f;

    /******************************** 物理标记常量 ********************************/
    public const string PHY_LAYER_STAGE_STRUCTURE = "StageStructure";
    /// <summary>
    /// Physics layer names must match layers defined in the Unity project exactly, since
    /// LayerMask.NameToLayer returns -1 for an undefined name. The values "Player" and
    /// "StageObject" also appear as a tag and an atlas name, which Unity keeps in separate
    /// namespaces.
    /// </summary>
    public const string PHY_LAYER_STAGE_OBJECT = "StageObject";
    public const string PHY_LAYER_PLAYER = "Player";
    public const string PHY_LAYER_ENEMY = "Enemy";

    /******************************** 渲染层常量 *********************************/
    public const string NAME_SORTING_LAYER_BACKGROUND = "Background";  // 背景层
    /// <summary>
    /// Sorting layer names are matched against the project's sorting layers by exact text. Unity
    /// draws in the order set in the project settings, not in the order these constants are
    /// declared.
    /// </summary>
    public const string NAME_SORTING_LAYER_STATIC_STRUCTURE = "StaticStructure";  // 静态结构建筑层
    public const string NAME_SORTING_LAYER_STATIC_OBJECT = "StaticObject";  // 静态对象层
    public const string NAME_SORTING_LAYER_DYNAMIC_STRUCTURE = "DynamicStructure";  // 动态结构建筑层
    public const string NAME_SORTING_LAYER_DYNAMIC_OBJECT = "DynamicObject";  // 动态对象层
    public const string NAME_SORTING_LAYER_DECORATION = "Decoration";  // 装饰层
    public const string NAME_SORTING_LAYER_FOREGROUND = "Foreground";  // 前景层
    public const string NAME_SORTING_LAYER_TRANSPARENT_FX = "TransparentFX";  // 透明特效层
    public const string NAME_SORTING_LAYER_OVERLAY_UI = "OverlayUI";  // UI层

    /******************************* 游戏对象常量 *****************************/
    public const string TAG_NAME_PLAYER = "Player";
    /// <summary>
    /// Tag values must match tags defined in the project, since GameObject.CompareTag logs an error
    /// for an undefined tag. The helpers below use plain ==, which is ordinal and case-sensitive
    /// and returns false for null.
    /// </summary>
    public const string TAG_NAME_DUMMY = "Dummy";
    public const string TAG_NAME_RESOURCE_PICKUP = "ResourceItem";
    public const string TAG_NAME_STAGE_NOTICE = "StageNotice";
    public const string TAG_NAME_STAGE_EVENT = "StageEvent";
    public const string TAG_NAME_STAGE_DEVICE_EXPLOSIVE = "DeviceExplosive";
    public const string TAG_NAME_STAGE_DEVICE_MAGIC = "DeviceMagic";
    public const string TAG_NAME_STAGE_DEVICE_TELEPORT = "DeviceTeleport";
    public const string TAG_NAME_STAGE_TRAP_CONTACT = "TrapContact";
    public const string TAG_NAME_STAGE_TRAP_DURATIVE = "TrapDurative";
    public const string TAG_NAME_STAGE_TRAP_EXPLOSIVE = "TrapExplosive";
    public const string TAG_NAME_STAGE_TRAP_FALLDOWN = "TrapFalldown";
    public const string TAG_NAME_STAGE_TRAP_MANIPULATE = "TrapManipulate";
    public const string TAG_NAME_STAGE_ELEMENT_BOMB = "ElementBomb";
    public const string TAG_NAME_STAGE_ELEMENT_SPRAYER = "ElementSprayer";
    public const string TAG_NAME_STAGE_EXIT = "StageExit";
    public const string TAG_NAME_STAGE_DUMMY_OBJECT = "DummyObject";
    public const string TAG_NAME_MONSTER_SKELETON = "MonsterSkeleton";
    public const string TAG_NAME_MONSTER_GOBLIN = "MonsterGoblin";
    public const string TAG_NAME_MONSTER_GHOUL = "MonsterGhoul";
    public const string TAG_NAME_MONSTER_CERBERUS = "MonsterCerberus";
    public const string TAG_NAME_MONSTER_LICH = "MonsterLich";
    public const string TAG_NAME_MONSTER_BARLOG = "MonsterBarlog";
    public const string TAG_NAME_MONSTER_ABYSS = "MonsterAbyss";

    /// <summary>
    /// This array lists the same seven tags that CheckMonsterTag tests one by one, but that method
    /// never reads the array. Adding a monster therefore means updating both, and the
    /// RES_PATH_PREFAB_MONSTER values, which equal these tags, as well. Since readonly fixes only
    /// the reference, changing an element here would not affect CheckMonsterTag.
    /// </summary>
    public readonly static string[] MONSTER_TAGS = new string[]
    {
        TAG_NAME_MONSTER_SKELETON,
        TAG_NAME_MONSTER_GOBLIN,
        TAG_NAME_MONSTER_GHOUL,
        TAG_NAME_MONSTER_CERBERUS,
        TAG_NAME_MONSTER_LICH,
        TAG_NAME_MONSTER_BARLOG,
        TAG_NAME_MONSTER_ABYSS
    };

    /// <summary>
    /// "DodgeFlash" is also the value of RES_PATH_PREFAB_DODGE_FLASH and
    /// NAME_AUDIO_GROUP_DODGE_FLASH. The same text names an effect, a prefab and an audio group,
    /// depending on which lookup reads it.
    /// </summary>
    public const string FX_NAME_SLASH_SPARK = "SlashSpark";
    public const string FX_NAME_BULLET_SPARK = "BulletSpark";
    public const string FX_NAME_MAGIC_SPARK = "MagicSpark";
    public const string FX_NAME_DODGE_FLASH = "DodgeFlash";
    public const string FX_NAME_EXPLOSION_SPARK = "ExplosionSpark";

    /// <summary>
    /// These names are compared by exact text, so each value must stay identical to the name used
    /// wherever the event is raised.
    /// </summary>
    public const string ANIM_EVENT_CLOSE_SLASH = "CloseSlash";
    public const string ANIM_EVENT_BULLET_SPARK_FINISH = "BulletSparkFinish";

    /******************************* 场景相关常量 *****************************/
    public const string SCENE_NAME_MENU_SCENE = "MenuScene";
    /// <summary>
    /// A scene loaded by name must have exactly this name in the build settings. The loading scene
    /// is the only one here with no equal DOMAIN value.
    /// </summary>
    public const string SCENE_NAME_LOAD_SCENE = "LoadingScene";
    public const string SCENE_NAME_THEATER_SCENE = "TheaterScene";
    public const string SCENE_NAME_STAGE_SCENE = "StageScene";

    /******************************** 资源包常量 ******************************/
    public const string NAME_BUNDLE_MANIFEST_STANDALONE = "StandaloneWindows";
    /// <summary>
    /// The two manifest values equal the names of Unity's BuildTarget.StandaloneWindows and
    /// BuildTarget.Android members. The bundle names are all lower case with an .ab extension, in
    /// line with Unity lower-casing asset bundle names.
    /// </summary>
    public const string NAME_BUNDLE_MANIFEST_ANDROID = "Android";
    public const string NAME_BUNDLE_BASE = "basebundle.ab";
    public const string NAME_BUNDLE_TILE_PALETTE = "tilepalettebundle.ab";
    public const string NAME_BUNDLE_STAGE_CHARACTER = "stagecharacterbundle.ab";
    public const string NAME_BUNDLE_STAGE_OBJECT = "stageobjectbundle.ab";
    public const string NAME_BUNDLE_STAGE_VFX = "stagevfxbundle.ab";

    /// <summary>
    /// The atlas names share stems with the *_PACK resource paths below, e.g. "CharacterBase" and
    /// "CharacterBasePack". One names an atlas and the other a resource path, and the two strings
    /// differ, so neither can stand in for the other.
    /// </summary>
    public const string NAME_ATLAS_CHARACTER_BASE = "CharacterBase";
    public const string NAME_ATLAS_MAP_PROTOTYPE_TILES = "PrototypeTiles";
    public const string NAME_ATLAS_MAP_STAGE_FLOOR_TILES = "StageFloorTiles";
    public const string NAME_ATLAS_MAP_STAGE_WALL_TILES = "StageWallTiles";
    public const string NAME_ATLAS_STAGE_OBJECT = "StageObject";
    public const string NAME_ATLAS_COMMON_ICON = "CommonIcon";
    public const string NAME_ATLAS_DYNAMIC_UI_SPRITE = "DynamicUISprite";

    /// <summary>
    /// NAME_SPRITE_ICON_SWAP is "IconWeapon", so the sprite itself must carry that name. The
    /// keyboard set has only a generic key, a move sprite and an attack sprite. The gamepad set
    /// adds dedicated sprites for direction, swap, dodge, interact and menu.
    /// </summary>
    public const string NAME_SPRITE_ICON_INTERACT = "IconInteract";
    public const string NAME_SPRITE_ICON_DODGE = "IconDodge";
    public const string NAME_SPRITE_ICON_SWAP = "IconWeapon";
    public const string NAME_SPRITE_KEYBOARD_KEY = "desktop_key";
    public const string NAME_SPRITE_GAMEPAD_BTN = "xbox_btn";
    public const string NAME_SPRITE_KEYBOARD_MOVE = "desktop_wasd";
    public const string NAME_SPRITE_GAMEPAD_MOVE = "xbox_leftstick";
    public const string NAME_SPRITE_GAMEPAD_DIR = "xbox_rightstick";
    public const string NAME_SPRITE_KEYBOARD_ATK = "desktop_mleft";
    public const string NAME_SPRITE_GAMEPAD_ATK = "xbox_rt";
    public const string NAME_SPRITE_GAMEPAD_SWAP = "xbox_rb";
    public const string NAME_SPRITE_GAMEPAD_DODGE = "xbox_abtn";
    public const string NAME_SPRITE_GAMEPAD_INTERACT = "xbox_xbtn";
    public const string NAME_SPRITE_GAMEPAD_MENU = "xbox_start";
    public const string NAME_SPRITE_SQUARE_CELL = "SquareCell";
    public const string NAME_SPRITE_CIRCLE_AREA = "CircleAreaIndicator";
    public const string NAME_SPRITE_FAN_AREA = "FanAreaIndicator";
    public const string NAME_SPRITE_STATUS_ICEUP = "EffectIceup";
    public const string NAME_SPRITE_STATUS_PETRIFY = "EffectPetrify";
    public const string NAME_SPRITE_STAGE_EVENT = "StageEventIcon";
    public const string NAME_SPRITE_STAGE_NOTICE = "StageNoticeIcon";

    /// <summary>
    /// There is one avatar for the player and one for each of the seven monsters in MONSTER_TAGS.
    /// Each value is "Avatar" followed by the word after "Monster" in the matching tag.
    /// </summary>
    public const string NAME_SPRITE_AVATAR_PLAYER = "AvatarPlayer";
    public const string NAME_SPRITE_AVATAR_SKELETON = "AvatarSkeleton";
    public const string NAME_SPRITE_AVATAR_GOBLIN = "AvatarGoblin";
    public const string NAME_SPRITE_AVATAR_GHOUL = "AvatarGhoul";
    public const string NAME_SPRITE_AVATAR_CERBERUS = "AvatarCerberus";
    public const string NAME_SPRITE_AVATAR_LICH = "AvatarLich";
    public const string NAME_SPRITE_AVATAR_BARLOG = "AvatarBarlog";
    public const string NAME_SPRITE_AVATAR_ABYSS = "AvatarAbyss";

    /// <summary>
    /// Weapon sprite names join a monster to a weapon, and not every pair has a constant. Goblins
    /// have no polearm, hammer or autogun entry, and only the lich has staves and a long wand. A
    /// name built by concatenation can therefore ask for a sprite that has no constant here.
    /// </summary>
    public const string NAME_SPRITE_WEAPON_SKELETON_SWORD = "SkeletonSword";
    public const string NAME_SPRITE_WEAPON_SKELETON_CLAYMORE = "SkeletonClaymore";
    public const string NAME_SPRITE_WEAPON_SKELETON_POLEARM = "SkeletonPolearm";
    public const string NAME_SPRITE_WEAPON_SKELETON_HAMMER = "SkeletonHammer";
    public const string NAME_SPRITE_WEAPON_SKELETON_AUTOGUN = "SkeletonAutoGun";
    public const string NAME_SPRITE_WEAPON_SKELETON_SEMIGUN = "SkeletonSemiGun";
    public const string NAME_SPRITE_WEAPON_GOBLIN_SWORD = "GoblinSword";
    public const string NAME_SPRITE_WEAPON_GOBLIN_CLAYMORE = "GoblinClaymore";
    public const string NAME_SPRITE_WEAPON_GOBLIN_SEMIGUN = "GoblinSemiGun";
    public const string NAME_SPRITE_WEAPON_GOBLIN_SHOTGUN = "GoblinShotGun";
    public const string NAME_SPRITE_WEAPON_GOBLIN_HAND_WAND = "GoblinHandWand";
    public const string NAME_SPRITE_WEAPON_GOBLIN_MAGIC_WAND = "GoblinMagicWand";
    public const string NAME_SPRITE_WEAPON_GHOUL_SWORD = "GhoulSword";
    public const string NAME_SPRITE_WEAPON_GHOUL_CLAYMORE = "GhoulClaymore";
    public const string NAME_SPRITE_WEAPON_GHOUL_POLEARM = "GhoulPolearm";
    public const string NAME_SPRITE_WEAPON_GHOUL_HAMMER = "GhoulHammer";
    public const string NAME_SPRITE_WEAPON_GHOUL_AUTOGUN = "GhoulAutoGun";
    public const string NAME_SPRITE_WEAPON_GHOUL_SEMIGUN = "GhoulSemiGun";
    public const string NAME_SPRITE_WEAPON_GHOUL_SHOTGUN = "GhoulShotGun";
    public const string NAME_SPRITE_WEAPON_LICH_HAND_WAND = "LichHandWand";
    public const string NAME_SPRITE_WEAPON_LICH_MAGIC_WAND = "LichMagicWand";
    public const string NAME_SPRITE_WEAPON_LICH_STAVES = "LichStaves";
    public const string NAME_SPRITE_WEAPON_LICH_LONG_WAND = "LichLongWand";
    /// <summary>
    /// These prefixes end in an underscore and take a suffix chosen by the caller:
    /// NAME_SPRITE_WEAPON_ICON_PREFIX + "Sword" gives "WeaponIcon_Sword".
    /// </summary>
    public const string NAME_SPRITE_WEAPON_ICON_PREFIX = "WeaponIcon_";
    public const string NAME_SPRITE_ELEMENT_ICON_PREFIX = "ElementIcon_";
    public const string NAME_SPRITE_STATUS_ICON_PREFIX = "IconStatus_";

    public const string NAME_SPRITE_STAGE_DURATIVE_TRAP_PREFIX = "StageDurativeTrap_";
    public const string NAME_SPRITE_STAGE_ELEMENT_BOMB_PREFIX = "StageElementBomb_";
    public const string NAME_SPRITE_STAGE_ELEMENT_SPRAYER_PREFIX = "StageElementSprayer_";
    public const string NAME_SPRITE_STAGE_MAGIC_DEVICE_PREFIX = "StageMagicDevice_";
    public const string NAME_SPRITE_STAGE_CONTACT_TRAP = "StageContactTrap";
    public const string NAME_SPRITE_STAGE_EXIT = "StageExit";
    public const string NAME_SPRITE_STAGE_EXPLOSION_DEVICE = "StageExplosionDevice";
    public const string NAME_SPRITE_STAGE_EXPLOSION_TRAP = "StageExplosionTrap";
    public const string NAME_SPRITE_STAGE_FALLDOWN_TRAP = "StageFalldownTrap";
    public const string NAME_SPRITE_STAGE_MANIPULATE_TRAP = "StageManipulateTrap";
    public const string NAME_SPRITE_STAGE_TELEPORT_DEVICE = "StageTeleportDevice";
    public const string NAME_SPRITE_STAGE_CAMP_FIRE = "StageCampFire";

    /// <summary>
    /// Both suffixes start with an underscore, so they append directly to a whole sprite name:
    /// NAME_SPRITE_STAGE_CAMP_FIRE + "_ON" is "StageCampFire_ON". GetStageObjectActiveSuffix picks
    /// between the two.
    /// </summary>
    public const string NAME_SPRITE_EXTRA_OBJECT_SUFFIX_OFF = "_OFF";
    public const string NAME_SPRITE_EXTRA_OBJECT_SUFFIX_ON = "_ON";

    /// <summary>
    /// The tile prefix needs a suffix appended after "PrototypeTiles_", whereas the three HP bar
    /// names are complete and numbered 1 to 3 in their values.
    /// </summary>
    public const string NAME_SPRITE_PREFIX_PROTOTYPE_TILES = "PrototypeTiles_";
    public const string NAME_SPRITE_UI_HP_BAR_1 = "bar_HP_1";
    public const string NAME_SPRITE_UI_HP_BAR_2 = "bar_HP_2";
    public const string NAME_SPRITE_UI_HP_BAR_3 = "bar_HP_3";

    /// <summary>
    /// MonsterData.dat and MonsterData.pkg share a stem but are separate constants. Pick the
    /// constant for the form you need instead of swapping extensions on a string.
    /// </summary>
    public const string FILE_NAME_TILE_PALETTE_LIST = "TilePaletteList.lst";
    public const string FILE_NAME_MAP_OBJECT_TEMPLATE = "MapObjectTemplate.dat";
    public const string FILE_NAME_MAP_INTRO_LIST = "MapIntroList.lst";
    public const string FILE_NAME_MONSTER_DATA = "MonsterData.dat";

    public const string FILE_NAME_COMPRESSED_MONSTER_DATA = "MonsterData.pkg";
    public const string FILE_NAME_COMPRESSED_MAP_DATA = "MapData.pkg";
    public const string FILE_NAME_COMPRESSED_EVENT_DATA = "EventData.pkg";

    /// <summary>
    /// The *_PACK values are bare names with no folder, unlike the UI prefab paths at the end of
    /// this group, which include Prefabs/UIComponents/.
    /// </summary>
    public const string RES_PATH_ASSET_MAP_FILE = "AssetMap";
    public const string RES_PATH_SPRITE_MAP_FILE = "SpriteMap";
    public const string RES_PATH_CHARACTER_BASE_PACK = "CharacterBasePack";
    public const string RES_PATH_STAGE_OBJECT_PACK = "StageObjectPack";
    public const string RES_PATH_COMMON_ICON_PACK = "CommonIconPack";
    public const string RES_PATH_DYNAMIC_UI_SPRITE_PACK = "DynamicUISpritePack";
    /// <summary>
    /// The close-slash prefixes differ only by size or shape word and all end in an underscore, so
    /// each needs a suffix: RES_PATH_PREFAB_CLOSE_SLASH_MID_PREFIX + "A" gives "CloseSlashMid_A".
    /// The hit names just below are complete names.
    /// </summary>
    public const string RES_PATH_PREFAB_CLOSE_SLASH_TINY_PREFIX = "CloseSlashTiny_";
    public const string RES_PATH_PREFAB_CLOSE_SLASH_MID_PREFIX = "CloseSlashMid_";
    public const string RES_PATH_PREFAB_CLOSE_SLASH_LARGE_PREFIX = "CloseSlashLarge_";
    public const string RES_PATH_PREFAB_CLOSE_SLASH_SPIN_PREFIX = "CloseSlashSpin_";
    public const string RES_PATH_PREFAB_CLOSE_SLASH_WAVE_PREFIX = "CloseSlashWave_";
    public const string RES_PATH_PREFAB_CLOSE_SLASH_SHOCK_PREFIX = "CloseSlashShock_";
    public const string RES_PATH_PREFAB_CLOSE_SLASH_HIT = "CloseSlashHit";
    public const string RES_PATH_PREFAB_CLOSE_SLASH_HIT_SPARK = "CloseSlashHitSpark";
    public const string RES_PATH_PREFAB_CLOSE_HIT_COMMON = "CloseHitCommon";
    /// <summary>
    /// RES_PATH_PREFAB_GUN_BULLET_PREFIX is "GunBullet_", while RES_PATH_PREFAB_GUN_BULLET further
    /// down is "GunBullet" without the underscore. Emptying the suffix of a prefixed name does not
    /// give the plain name.
    /// </summary>
    public const string RES_PATH_PREFAB_GUN_BULLET_PREFIX = "GunBullet_";
    public const string RES_PATH_PREFAB_GUN_BULLET_HIT_PREFIX = "GunBulletHit_";
    public const string RES_PATH_PREFAB_GUN_BULLET_DEAD = "GunBulletDead";
    public const string RES_PATH_PREFAB_GUN_BULLET_SHOOT = "GunBulletShoot";
    public const string RES_PATH_PREFAB_GRENADE_PREFIX = "Grenade_";
    public const string RES_PATH_PREFAB_GRENADE_BLAST_PREFIX = "GrenadeBlast_";
    public const string RES_PATH_PREFAB_MAGIC_BULLET_PREFIX = "MagicBullet_";
    public const string RES_PATH_PREFAB_MAGIC_BULLET_HIT_PREFIX = "MagicBulletHit_";
    public const string RES_PATH_PREFAB_MAGIC_RELEASE_PREFIX = "MagicRelease_";
    public const string RES_PATH_PREFAB_MAGIC_SHOCKWAVE_PREFIX = "MagicShockwave_";
    public const string RES_PATH_PREFAB_MAGIC_SHIELD_PREFIX = "MagicShield_";
    public const string RES_PATH_PREFAB_MAGIC_BLAST = "MagicBlast";
    /// <summary>
    /// There are six nova names, three by colour and three by element. Each is a complete name
    /// needing no suffix, unlike SprayerNova_ and the other prefixes around it.
    /// </summary>
    public const string RES_PATH_PREFAB_MAGIC_NOVA_BLUE = "NovaBlue";
    public const string RES_PATH_PREFAB_MAGIC_NOVA_GREEN = "NovaGreen";
    public const string RES_PATH_PREFAB_MAGIC_NOVA_YELLOW = "NovaYellow";
    public const string RES_PATH_PREFAB_MAGIC_NOVA_FIRE = "NovaFire";
    public const string RES_PATH_PREFAB_MAGIC_NOVA_ELECTRIC = "NovaElectric";
    public const string RES_PATH_PREFAB_MAGIC_NOVA_FROST = "NovaFrost";
    public const string RES_PATH_PREFAB_DUST_POPOUT = "DustPopout";
    public const string RES_PATH_PREFAB_LIQUID_POPOUT = "LiquidPopout";
    public const string RES_PATH_PREFAB_FIRE_POPOUT = "FirePopout";
    public const string RES_PATH_PREFAB_LAVA_POPOUT = "LavaPopout";
    public const string RES_PATH_PREFAB_WATER_POPOUT = "WaterPopout";
    public const string RES_PATH_PREFAB_FROST_POPOUT = "FrostPopout";
    public const string RES_PATH_PREFAB_VAPOR_POPOUT = "VaporPopout";
    public const string RES_PATH_PREFAB_PETRIFY_POPOUT = "PetrifyPopout";
    public const string RES_PATH_PREFAB_LIGHTNING_POPOUT = "LightningPopout";
    public const string RES_PATH_PREFAB_BOMB_EXPLOSION_PREFIX = "BombExplosion_";
    public const string RES_PATH_PREFAB_SLOWDOWN_FIELD_PREFIX = "SlowdownField_";
    public const string RES_PATH_PREFAB_BLAST_FIELD_PREFIX = "BlastField_";
    public const string RES_PATH_PREFAB_SHRINK_FIELD_PREFIX = "ShrinkField_";
    public const string RES_PATH_PREFAB_DRAGIN_FIELD_PREFIX = "DragInField_";
    public const string RES_PATH_PREFAB_PUSHOUT_FIELD_PREFIX = "PushOutField_";
    public const string RES_PATH_PREFAB_SPRAYER_NOVA_PREFIX = "SprayerNova_";
    public const string RES_PATH_PREFAB_DURATIVE_AREA_PREFIX = "DurativeArea_";
    public const string RES_PATH_PREFAB_MAGIC_FIELD = "MagicField";
    public const string RES_PATH_PREFAB_SWAMP_SLOWDOWN = "SwampSlowdown";
    public const string RES_PATH_PREFAB_SMOULDER_BURN = "SmoulderBurn";
    public const string RES_PATH_PREFAB_TURBO_AREA = "TurboArea";
    public const string RES_PATH_PREFAB_SHOOT_LINE = "ShootLine";
    public const string RES_PATH_PREFAB_SPIKE_HIT = "SpikeHit";
    public const string RES_PATH_PREFAB_DEATH_EFFECT = "DeathEffect";
    public const string RES_PATH_PREFAB_DODGE_FLASH = "DodgeFlash";
    public const string RES_PATH_PREFAB_TELEPORT_EFFECT = "TeleportEffect";
    public const string RES_PATH_PREFAB_RES_HEAL_POINT = "ResHealPoint";
    public const string RES_PATH_PREFAB_RES_MAT_POINT = "ResMatPoint";
    public const string RES_PATH_PREFAB_RES_MAG_POINT = "ResMagPoint";
    /// <summary>
    /// Explosion_0, Explosion_1, Explosion_2 and FrostExplosion_0 look like a prefix plus an index
    /// but are complete fixed names. None of them is built from a prefix constant.
    /// </summary>
    public const string RES_PATH_PREFAB_GRENADE_EXPLOSION = "Explosion_0";
    public const string RES_PATH_PREFAB_DEVICE_EXPLOSION = "Explosion_1";
    public const string RES_PATH_PREFAB_STORM_EXPLOSION = "Explosion_2";
    public const string RES_PATH_PREFAB_FROST_EXPLOSION = "FrostExplosion_0";
    public const string RES_PATH_PREFAB_LIGHTNING_BLAST = "LightningBlast";
    public const string RES_PATH_PREFAB_LIGHTNING_EXPLOSION = "LightningExplosion";
    public const string RES_PATH_PREFAB_STUN_EFFECT = "StunEffect";
    public const string RES_PATH_PREFAB_HEAL_EFFECT = "HealEffect";
    public const string RES_PATH_PREFAB_ENEMY_ACTOR = "EnemyActor";
    public const string RES_PATH_PREFAB_PLAYER_ACTOR = "PlayerActor";
    public const string RES_PATH_PREFAB_DUMMY_ACTOR = "DummyActor";
    /// <summary>
    /// Weapon prefab names are bare weapon words, while the weapon sprite names above put the
    /// monster in front: prefab "Sword" versus sprite "SkeletonSword". CerberusClaw, BarlogArm,
    /// AbyssClaw and AbyssSword appear only as prefabs.
    /// </summary>
    public const string RES_PATH_PREFAB_WEAPON_SWORD = "Sword";
    public const string RES_PATH_PREFAB_WEAPON_CLAYMORE = "Claymore";
    public const string RES_PATH_PREFAB_WEAPON_POLEARM = "Polearm";
    public const string RES_PATH_PREFAB_WEAPON_HAMMER = "Hammer";
    public const string RES_PATH_PREFAB_WEAPON_AUTO_GUN = "AutoGun";
    public const string RES_PATH_PREFAB_WEAPON_SEMI_GUN = "SemiGun";
    public const string RES_PATH_PREFAB_WEAPON_SHOT_GUN = "ShotGun";
    public const string RES_PATH_PREFAB_WEAPON_GRENADE = "Grenade";
    public const string RES_PATH_PREFAB_WEAPON_HAND_WAND = "HandWand";
    public const string RES_PATH_PREFAB_WEAPON_MAGIC_WAND = "MagicWand";
    public const string RES_PATH_PREFAB_WEAPON_STAVES = "Staves";
    public const string RES_PATH_PREFAB_WEAPON_LONG_WAND = "LongWand";
    public const string RES_PATH_PREFAB_WEAPON_CERBERUS_CLAW = "CerberusClaw";
    public const string RES_PATH_PREFAB_WEAPON_BARLOG_ARM = "BarlogArm";
    public const string RES_PATH_PREFAB_WEAPON_ABYSS_CLAW = "AbyssClaw";
    public const string RES_PATH_PREFAB_WEAPON_ABYSS_SWORD = "AbyssSword";
    public const string RES_PATH_PREFAB_GUN_BULLET = "GunBullet";
    public const string RES_PATH_PREFAB_MAGIC_BULLET = "MagicBullet";
    public const string RES_PATH_PREFAB_TRACE_BULLET = "TraceBullet";
    public const string RES_PATH_PREFAB_GRENADE_BULLET = "GrenadeBullet";
    public const string RES_PATH_PREFAB_MAGIC_AREA = "MagicArea";
    public const string RES_PATH_PREFAB_MAGIC_NOVA = "MagicNovaArea";
    public const string RES_PATH_PREFAB_ELEMENT_POINT = "ElementPoint";
    public const string RES_PATH_PREFAB_PHYSIC_SQUARE = "PhysicSquare";
    public const string RES_PATH_PREFAB_REACTION_AREA = "ReactionArea";
    public const string RES_PATH_PREFAB_SHOCK_EFFECT = "ShockEffect";
    public const string RES_PATH_PREFAB_AREA_INDICATOR = "AreaIndicator";
    public const string RES_PATH_PREFAB_AOE_POINT = "AOEPoint";
    public const string RES_PATH_PREFAB_RES_PARTICLE = "ResParticle";
    public const string RES_PATH_PREFAB_TILEMAP = "Tilemap";
    public const string RES_PATH_PREFAB_ENEMY_SPAWNER = "EnemySpawner";
    public const string RES_PATH_PREFAB_PLAYER_SPAWNER = "PlayerSpawner";
    /// <summary>
    /// Most trap and device prefab names reverse the word order of the matching tags: tag
    /// "TrapContact" versus prefab "ContactTrap", and tag "DeviceExplosive" versus prefab
    /// "ExplosiveDevice". A tag value therefore cannot be used as a prefab name.
    /// </summary>
    public const string RES_PATH_PREFAB_CONTACT_TRAP = "ContactTrap";
    public const string RES_PATH_PREFAB_DURATIVE_TRAP = "DurativeTrap";
    public const string RES_PATH_PREFAB_ELEMENT_BOMB = "ElementBomb";
    public const string RES_PATH_PREFAB_ELEMENT_SPRAYER = "ElementSprayer";
    public const string RES_PATH_PREFAB_EXPLOSIVE_DEVICE = "ExplosiveDevice";
    public const string RES_PATH_PREFAB_EXPLOSIVE_TRAP = "ExplosiveTrap";
    public const string RES_PATH_PREFAB_FALLDOWN_TRAP = "FalldownTrap";
    public const string RES_PATH_PREFAB_MAGIC_DEVICE = "MagicDevice";
    public const string RES_PATH_PREFAB_MANIPULATE_TRAP = "ManipulateTrap";
    public const string RES_PATH_PREFAB_TELEPORT_DEVICE = "TeleportDevice";
    public const string RES_PATH_PREFAB_STAGE_EXIT = "StageExit";
    public const string RES_PATH_PREFAB_DUMMY_SPAWNER = "DummySpawner";
    public const string RES_PATH_PREFAB_NOTICE_TRIGGER = "NoticeTrigger";
    public const string RES_PATH_PREFAB_EVENT_TRIGGER = "EventTrigger";
    public const string RES_PATH_PREFAB_DUMMY_OBJECT = "DummyObject";
    public const string RES_PATH_PREFAB_STAGE_ICON = "StageIcon";
    public const string RES_PATH_PREFAB_CAMP_FIRE = "CampFire";
    /// <summary>
    /// The monster prefab names equal the monster tag values exactly; for example, both are
    /// "MonsterLich".
    /// </summary>
    public const string RES_PATH_PREFAB_MONSTER_SKELETON = "MonsterSkeleton";
    public const string RES_PATH_PREFAB_MONSTER_GOBLIN = "MonsterGoblin";
    public const string RES_PATH_PREFAB_MONSTER_GHOUL = "MonsterGhoul";
    public const string RES_PATH_PREFAB_MONSTER_CERBERUS = "MonsterCerberus";
    public const string RES_PATH_PREFAB_MONSTER_LICH = "MonsterLich";
    public const string RES_PATH_PREFAB_MONSTER_BARLOG = "MonsterBarlog";
    public const string RES_PATH_PREFAB_MONSTER_ABYSS = "MonsterAbyss";
    /// <summary>
    /// Unlike every other entry in this group, these UI values are folder paths under
    /// Prefabs/UIComponents/, so a new UI entry needs the same folder prefix. The file name is
    /// "DialogueDecisionItem", although the constant says DIALOG.
    /// </summary>
    public const string RES_PATH_PREFAB_ICON_SELECT_ITEM = "Prefabs/UIComponents/IconSelectItem";
    public const string RES_PATH_PREFAB_ARROW_SELECT_ITEM = "Prefabs/UIComponents/ArrowSelectItem";
    public const string RES_PATH_PREFAB_DIALOG_DECISION_ITEM = "Prefabs/UIComponents/DialogueDecisionItem";
    public const string RES_PATH_PREFAB_INFO_LAUNCHER = "Prefabs/UIComponents/InfoLauncher";
    public const string RES_PATH_PREFAB_INFO_TEXT_ITEM = "Prefabs/UIComponents/InfoTextItem";
    public const string RES_PATH_PREFAB_SELECT_BOX_ITEM = "Prefabs/UIComponents/SelectBoxItem";
    public const string RES_PATH_PREFAB_GAME_POPUP_ITEM = "Prefabs/UIComponents/GamePopupItem";

    /// <summary>
    /// The folder ends in a slash, so joining it with a file name needs no separator: "Packages/" +
    /// FILE_NAME_COMPRESSED_MAP_DATA gives "Packages/MapData.pkg".
    /// </summary>
    public const string FOLDER_PATH_COMPRESSED_DATA_ROOT = "Packages/";

    /********************************** 音频常量 *******************************/
    public const string NAME_AUDIO_DATABASE_MUSIC = "GameBGM";
    /// <summary>
    /// The audio group names below do not record which of these three databases holds them.
    /// EXTRA_AUDIO_DATABASE_NAME and EXTRA_AUDIO_GROUP_NAME are two separate keys, one for each
    /// name.
    /// </summary>
    public const string NAME_AUDIO_DATABASE_EFFECT = "GameSFX";
    public const string NAME_AUDIO_DATABASE_UI_EFFECT = "GameSFX_UI";

    /// <summary>
    /// The volume names are separate strings from the database names above and are matched by exact
    /// text.
    /// </summary>
    public const string NAME_AUDIO_VOLUME_MUSIC = "MusicVolume";
    public const string NAME_AUDIO_VOLUME_EFFECT = "EffectVolume";

    /// <summary>
    /// Every melee weapon here has a Swing, HitBody and HitStructure group; claymore and polearm
    /// add Wave and hammer adds Shock. GetSlashHitWallAudio and GetSlashHitBodyAudio map the four
    /// melee weapon types onto the HitStructure and HitBody sets.
    /// </summary>
    public const string NAME_AUDIO_GROUP_SWORD_SWING = "SwordSwing";
    public const string NAME_AUDIO_GROUP_CLAYMORE_SWING = "ClaymoreSwing";
    public const string NAME_AUDIO_GROUP_CLAYMORE_WAVE = "ClaymoreWave";
    public const string NAME_AUDIO_GROUP_POLEARM_SWING = "PolearmSwing";
    public const string NAME_AUDIO_GROUP_POLEARM_WAVE = "PolearmWave";
    public const string NAME_AUDIO_GROUP_HAMMER_SWING = "HammerSwing";
    public const string NAME_AUDIO_GROUP_HAMMER_SHOCK = "HammerShock";
    public const string NAME_AUDIO_GROUP_SWORD_HIT_BODY = "SwordHitBody";
    public const string NAME_AUDIO_GROUP_CLAYMORE_HIT_BODY = "ClaymoreHitBody";
    public const string NAME_AUDIO_GROUP_POLEARM_HIT_BODY = "PolearmHitBody";
    public const string NAME_AUDIO_GROUP_HAMMER_HIT_BODY = "HammerHitBody";
    public const string NAME_AUDIO_GROUP_SWORD_HIT_STRUCTURE = "SwordHitStructure";
    public const string NAME_AUDIO_GROUP_CLAYMORE_HIT_STRUCTURE = "ClaymoreHitStructure";
    public const string NAME_AUDIO_GROUP_POLEARM_HIT_STRUCTURE = "PolearmHitStructure";
    public const string NAME_AUDIO_GROUP_HAMMER_HIT_STRUCTURE = "HammerHitStructure";
    /// <summary>
    /// "BarlogHammer" is a separate group from "HammerShock", even though this constant's name ends
    /// in HAMMER_SHOCK.
    /// </summary>
    public const string NAME_AUDIO_GROUP_BARLOG_HAMMER_SHOCK = "BarlogHammer";

    public const string NAME_AUDIO_GROUP_CERBERUS_BITE = "CerberusBite";

    public const string NAME_AUDIO_GROUP_AUTO_GUN_FIRE = "AutoGunFire";
    public const string NAME_AUDIO_GROUP_SEMI_GUN_FIRE = "SemiGunFire";
    public const string NAME_AUDIO_GROUP_GRENADE_GUN_FIRE = "GrenadeGunFire";
    public const string NAME_AUDIO_GROUP_SHOT_GUN_FIRE = "ShotGunFire";

    /// <summary>
    /// Bullet hits have one body group and four surface groups: rock, brick, metal and shield.
    /// Unlike the melee groups, no helper here chooses among them.
    /// </summary>
    public const string NAME_AUDIO_GROUP_BULLET_HIT_BODY = "BulletHitBody";
    public const string NAME_AUDIO_GROUP_BULLET_HIT_ROCK = "BulletHitRock";
    public const string NAME_AUDIO_GROUP_BULLET_HIT_BRICK = "BulletHitBrick";
    public const string NAME_AUDIO_GROUP_BULLET_HIT_METAL = "BulletHitMetal";
    public const string NAME_AUDIO_GROUP_BULLET_HIT_SHIELD = "BulletHitShield";
    public const string NAME_AUDIO_GROUP_MAGIC_SHOT = "MagicShot";
    public const string NAME_AUDIO_GROUP_MAGIC_RELEASE_SMALL = "MagicReleaseSmall";
    public const string NAME_AUDIO_GROUP_MAGIC_RELEASE_LARGE = "MagicReleaseLarge";
    public const string NAME_AUDIO_GROUP_MAGIC_HIT = "MagicHit";
    public const string NAME_AUDIO_GROUP_MAGIC_SHIELD_HIT = "MagicShieldHit";

    /// <summary>
    /// Each of the fourteen reaction values is "React" plus the constant's last word, e.g.
    /// NAME_AUDIO_GROUP_REACT_MELT is "ReactMelt".
    /// </summary>
    public const string NAME_AUDIO_GROUP_REACT_EXPANSION = "ReactExpansion";
    public const string NAME_AUDIO_GROUP_REACT_FREEZE = "ReactFreeze";
    public const string NAME_AUDIO_GROUP_REACT_SAND = "ReactSand";
    public const string NAME_AUDIO_GROUP_REACT_ELECTRIC = "ReactElectric";
    public const string NAME_AUDIO_GROUP_REACT_CORRUPTION = "ReactCorruption";
    public const string NAME_AUDIO_GROUP_REACT_TIDE = "ReactTide";
    public const string NAME_AUDIO_GROUP_REACT_SWAMP = "ReactSwamp";
    public const string NAME_AUDIO_GROUP_REACT_SMOULDER = "ReactSmoulder";
    public const string NAME_AUDIO_GROUP_REACT_MELT = "ReactMelt";
    public const string NAME_AUDIO_GROUP_REACT_TURBO = "ReactTurbo";
    public const string NAME_AUDIO_GROUP_REACT_THAW = "ReactThaw";
    public const string NAME_AUDIO_GROUP_REACT_VAPOR = "ReactVapor";
    public const string NAME_AUDIO_GROUP_REACT_PETRIFY = "ReactPetrify";
    public const string NAME_AUDIO_GROUP_REACT_DEFLAGRATE = "ReactDeflagrate";

    /// <summary>
    /// NAME_AUDIO_GROUP_TRAP_CONTACT is "SpikeContact" and NAME_AUDIO_GROUP_BOMB_ALARM is
    /// "BombingAlarm". Here the value, not the constant name, must match the group in the audio
    /// database.
    /// </summary>
    public const string NAME_AUDIO_GROUP_TRAP_EXPLOSION = "TrapExplosion";
    public const string NAME_AUDIO_GROUP_GRENADE_EXPLOSION = "GrenadeExplosion";
    public const string NAME_AUDIO_GROUP_DEVICE_EXPLOSION = "DeviceExplosion";
    public const string NAME_AUDIO_GROUP_TRAP_FALLDOWN = "TrapFalldown";
    public const string NAME_AUDIO_GROUP_TRAP_CONTACT = "SpikeContact";
    public const string NAME_AUDIO_GROUP_BUTTON_PRESS = "ButtonPress";
    public const string NAME_AUDIO_GROUP_BOMB_ALARM = "BombingAlarm";
    public const string NAME_AUDIO_GROUP_COUNTDOWN_BEEP = "CountdownBeep";
    public const string NAME_AUDIO_GROUP_FUSE_BURN = "FuseBurn";
    public const string NAME_AUDIO_GROUP_MAGIC_SPRAY = "MagicSpray";
    public const string NAME_AUDIO_GROUP_MANIPULATE_LOOP = "ManipulateLoop";
    public const string NAME_AUDIO_GROUP_TELEPORT_START = "TeleportStart";
    public const string NAME_AUDIO_GROUP_TELEPORT_FINISH = "TeleportFinish";

    public const string NAME_AUDIO_GROUP_DODGE_FLASH = "DodgeFlash";
    public const string NAME_AUDIO_GROUP_CHARACTER_DEATH = "CharacterDeath";

    /// <summary>
    /// NAME_AUDIO_GROUP_HEALING has the value "HealingSound". "StageClear" and "GameOver" repeat
    /// two broadcast content values, so compare them only within their own group.
    /// </summary>
    public const string NAME_AUDIO_GROUP_STAGE_CLEAR = "StageClear";
    public const string NAME_AUDIO_GROUP_GAME_OVER = "GameOver";
    public const string NAME_AUDIO_GROUP_HEALING = "HealingSound";

    public const string NAME_AUDIO_GROUP_STARTUP_MUSIC = "StartupMusic";
    public const string NAME_AUDIO_GROUP_LOADING_MUSIC = "LoadingMusic";
    public const string NAME_AUDIO_GROUP_MENU_MUSIC = "MenuMusic";
    public const string NAME_AUDIO_GROUP_THEATER_MUSIC = "TheaterMusic";
    public const string NAME_AUDIO_GROUP_STAGE_MUSIC = "StageMusic";
    public const string NAME_AUDIO_GROUP_BOSS_MUSIC = "BossMusic";
    public const string NAME_AUDIO_GROUP_VICTORY_MUSIC = "VictoryMusic";
    public const string NAME_AUDIO_GROUP_CLEAR_MUSIC = "ClearMusic";
    public const string NAME_AUDIO_GROUP_FAILED_MUSIC = "FailedMusic";
    public const string NAME_AUDIO_GROUP_GUIDE_MUSIC = "GuideMusic";
    
    /******************************** 动画参数常量 ******************************/
    public const string NAME_ANIMATOR_MARKER_WALK = "isWalk";
    /// <summary>
    /// These names must equal the parameter names in the animator controllers exactly.
    /// Animator.SetBool with an unknown name changes nothing and logs a warning.
    /// </summary>
    public const string NAME_ANIMATOR_MARKER_DIZZY = "isDizzy";
    public const string NAME_ANIMATOR_MARKER_DEAD = "isDead";
    public const string NAME_ANIMATOR_MARKER_SOUL = "isSoul";
    public const string NAME_ANIMATOR_MARKER_BROKE = "isBroke";
    
    /********************************** 文本常量 ********************************/
    public const string STR_CONFIRM_CONTENT_GAME_EXIT = "ConfirmGameExit";
    /// <summary>
    /// The values are short identifiers such as "ConfirmGameExit" and "Intro", not sentences, and
    /// they are matched as exact text.
    /// </summary>
    public const string STR_CONFIRM_CONTENT_REWARD_VIDEO = "ConfirmRewardVideo";
    public const string STR_INTRODUCTION_STORY_PLOT = "Intro";
    public const string STR_DIALOGUE_ACTOR_SYSTEM = "System";
    public const string STR_DIALOGUE_ACTOR_DEAMON = "Deamon";
    public const string STR_DIALOGUE_ACTOR_PLAYER = "Player";
    public const string STR_DIALOGUE_LOCATION_HELL = "Hell";
    /// <summary>
    /// The three load-type strings are distinct, so equality against one never matches another.
    /// </summary>
    public const string STR_STAGE_LOAD_TYPE_NORMAL = "Normal";
    public const string STR_STAGE_LOAD_TYPE_RANDOM = "Random";
    public const string STR_STAGE_LOAD_TYPE_RESET = "Reset";
    
    /********************************** 怪物常量 ********************************/
    public const float RANGE_ABYSS_PRESSURE_RADIUS = 4.0f;
    /// <summary>
    /// The overwhelm radius of 3 is smaller than the pressure radius of 4. Measured from the same
    /// point, a target 3.5 units away is inside the 4.0 circle but outside the 3.0 one. At exactly
    /// 3.0, the result depends on whether a check uses &lt; or &lt;=.
    /// </summary>
    public const float RANGE_ABYSS_OVERWHELM_RADIUS = 3.0f;

    /// <summary>
    /// Only IDLE, WANDER and PATROL get constants here. Any other member of ENUM_ROBOT_STRATEGY has
    /// to be read from the enum directly.
    /// </summary>
    public const int ENUM_ROBOT_STRATEGY_IDLE = (int) ENUM_ROBOT_STRATEGY.IDLE;
    public const int ENUM_ROBOT_STRATEGY_WANDER = (int) ENUM_ROBOT_STRATEGY.WANDER;
    public const int ENUM_ROBOT_STRATEGY_PATROL = (int) ENUM_ROBOT_STRATEGY.PATROL;
    
    /********************************** UI常量 *********************************/
    public const int ENUM_STAGE_NOTICE_POPUP_TYPE_MOVE = (int) ENUM_STAGE_NOTICE_POPUP_TYPE.MOVE;
    /// <summary>
    /// The six popup types line up with the control sprites above. Move, attack, swap, dodge,
    /// interact and menu each have a gamepad sprite, and move and attack also have a keyboard
    /// sprite.
    /// </summary>
    public const int ENUM_STAGE_NOTICE_POPUP_TYPE_ATK = (int) ENUM_STAGE_NOTICE_POPUP_TYPE.ATK;
    public const int ENUM_STAGE_NOTICE_POPUP_TYPE_SWAP = (int) ENUM_STAGE_NOTICE_POPUP_TYPE.SWAP;
    public const int ENUM_STAGE_NOTICE_POPUP_TYPE_DODGE = (int) ENUM_STAGE_NOTICE_POPUP_TYPE.DODGE;
    public const int ENUM_STAGE_NOTICE_POPUP_TYPE_INTERACT = (int) ENUM_STAGE_NOTICE_POPUP_TYPE.INTERACT;
    public const int ENUM_STAGE_NOTICE_POPUP_TYPE_MENU = (int) ENUM_STAGE_NOTICE_POPUP_TYPE.MENU;

    /********************************** 通用逻辑 ********************************/
    /// <summary>
    /// 判定标记是否为玩家对象
    /// </summary>
    public static bool CheckPlayerTag(string tag)
    {
        // String == compares content ordinally and case-sensitively, so "player" returns false,
        // and a null tag returns false instead of throwing.
        return tag == TAG_NAME_PLAYER;
    }

    /// <summary>
    /// 判定标记是否为怪物对象
    /// </summary>
    public static bool CheckMonsterTag(string tag)
    {
        // The chained == tests stop at the first match. This method does not read MONSTER_TAGS, so
        // edits to that array change nothing here. There is no prefix test, so "MonsterSkeleton2"
        // returns false.
        return tag == TAG_NAME_MONSTER_SKELETON || tag == TAG_NAME_MONSTER_GOBLIN ||
            tag == TAG_NAME_MONSTER_GHOUL || tag == TAG_NAME_MONSTER_CERBERUS ||
            tag == TAG_NAME_MONSTER_LICH || tag == TAG_NAME_MONSTER_BARLOG ||
            tag == TAG_NAME_MONSTER_ABYSS;
    }

    /// <summary>
    /// This matches only "Dummy". TAG_NAME_STAGE_DUMMY_OBJECT is "DummyObject", so that tag returns
    /// false here.
    /// </summary>
    public static bool CheckDummyTag(string tag)
    {
        return tag == TAG_NAME_DUMMY;
    }

    /// <summary>
    /// Only the element bomb tag counts. Every trap, device and monster tag returns false, so a new
    /// hittable stage object needs its tag added to this test.
    /// </summary>
    public static bool CheckHittable(string tag)
    {
        return tag == TAG_NAME_STAGE_ELEMENT_BOMB;
    }

    /// <summary>
    /// This returns true for five tags: the explosive, magic and teleport devices, stage events and
    /// the stage exit. Traps, sprayers, bombs, notices and pickups return false; pickups are tested
    /// by CheckPickupTag instead.
    /// </summary>
    public static bool CheckInteractable(string tag)
    {
        return tag == TAG_NAME_STAGE_DEVICE_EXPLOSIVE ||
            tag == TAG_NAME_STAGE_DEVICE_MAGIC ||
            tag == TAG_NAME_STAGE_DEVICE_TELEPORT ||
            tag == TAG_NAME_STAGE_EVENT ||
            tag == TAG_NAME_STAGE_EXIT;
    }

    /// <summary>
    /// Every pickup kind shares the one tag "ResourceItem", whose value differs from the constant's
    /// name.
    /// </summary>
    public static bool CheckPickupTag(string tag)
    {
        return tag == TAG_NAME_RESOURCE_PICKUP;
    }

    /// <summary>
    /// The cost starts at 2 and grows by 2 per level: upgrade 0 costs 2, 1 costs 4 and 5 costs 12.
    /// Negative input is not rejected, so -1 gives 0 and -3 gives -4. Without overflow checking, an
    /// upgrade of 1073741823 or more wraps to a negative cost.
    /// </summary>
    public static int CalculateEssenceCost(int upgrade)
    {
        return 2 + upgrade * 2;
    }

    /// <summary>
    /// This uses the same formula as CalculateEssenceCost, so the two costs are equal at every
    /// level. Editing only one formula makes them diverge.
    /// </summary>
    public static int CalculateMaterialCost(int upgrade)
    {
        return 2 + upgrade * 2;
    }

    /// <summary>
    /// The case labels cast ENUM_WEAPON_TYPE members to int, which is a constant expression and
    /// therefore allowed in a switch. Only the four melee weapon types get a structure-hit group.
    /// </summary>
    public static string GetSlashHitWallAudio(int type)
    {
        switch (type)
        {
            case (int) ENUM_WEAPON_TYPE.SWORD: return NAME_AUDIO_GROUP_SWORD_HIT_STRUCTURE;
            case (int) ENUM_WEAPON_TYPE.CLAYMORE: return NAME_AUDIO_GROUP_CLAYMORE_HIT_STRUCTURE;
            case (int) ENUM_WEAPON_TYPE.POLEARM: return NAME_AUDIO_GROUP_POLEARM_HIT_STRUCTURE;
            case (int) ENUM_WEAPON_TYPE.HAMMER: return NAME_AUDIO_GROUP_HAMMER_HIT_STRUCTURE;
            // Any other type, such as a gun or a wand, gets string.Empty, not null. A null check
            // alone will not catch the no-sound case; use string.IsNullOrEmpty.
            default: return string.Empty;
        }
    }

    /// <summary>
    /// This has the same shape as GetSlashHitWallAudio but returns the body-hit groups. Both
    /// switches list the same four weapons and need the same case added when a melee weapon is
    /// added.
    /// </summary>
    public static string GetSlashHitBodyAudio(int type)
    {
        switch (type)
        {
            case (int) ENUM_WEAPON_TYPE.SWORD: return NAME_AUDIO_GROUP_SWORD_HIT_BODY;
            case (int) ENUM_WEAPON_TYPE.CLAYMORE: return NAME_AUDIO_GROUP_CLAYMORE_HIT_BODY;
            case (int) ENUM_WEAPON_TYPE.POLEARM: return NAME_AUDIO_GROUP_POLEARM_HIT_BODY;
            case (int) ENUM_WEAPON_TYPE.HAMMER: return NAME_AUDIO_GROUP_HAMMER_HIT_BODY;
            // As in the wall version, non-melee types return string.Empty.
            default: return string.Empty;
        }
    }

    /// <summary>
    /// True gives "_ON" and false gives "_OFF". Appended to NAME_SPRITE_STAGE_EXPLOSION_TRAP, this
    /// yields "StageExplosionTrap_ON" or "StageExplosionTrap_OFF".
    /// </summary>
    public static string GetStageObjectActiveSuffix(bool isOn)
    {
        return isOn ? NAME_SPRITE_EXTRA_OBJECT_SUFFIX_ON : NAME_SPRITE_EXTRA_OBJECT_SUFFIX_OFF;
    }
    
    /// <summary>
    /// The path is built by plain concatenation onto Application.dataPath. On Android, dataPath is
    /// the .apk file, and "!/assets" is the in-archive form Unity uses for the assets folder inside
    /// it. On platforms where dataPath is a folder, the same suffix yields a path containing a
    /// literal "!".
    /// </summary>
    public static string GetAssetBundlePath()
    {
        return Application.dataPath + "!/assets";
    }
}
