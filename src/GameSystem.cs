/*
 * Process-wide game hub: one static instance holds the service references, the user settings
 * record and a string map passed between scene loads. Many static methods turn a game action into
 * a named BroadcastInformation message sent through the broadcast service. Initialize must run
 * before the broadcast, asset and settings paths are used, because it fetches the services and
 * loads or creates the saved configuration. Settings changes stay in memory until
 * UpdateGameConfiguration writes them back to PlayerPrefs as JSON. The PlayerPrefs getters return
 * sentinel values for keys that were never stored.
 */
using SeldaDex.Basics;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using SeldaDex.InputManagement;
using SeldaDex.AudioManagement;
using SeldaDex.Utils;

public class GameSystem
{
    /// <summary>
    /// Created eagerly; the private constructor below makes this the only instance.
    /// </summary>
    public static readonly GameSystem Instance = new GameSystem();

    /// <summary>
    /// PauseGame sets this to false and ResumeGame sets it to true. ChangeTimeScale and
    /// RestoreTimeScale leave it alone, so it can disagree with Time.timeScale.
    /// </summary>
    public bool isGameExecute = true;

    /// <summary>
    /// Guards Initialize so that repeated calls neither fetch the services again nor reload the
    /// saved configuration.
    /// </summary>
    private bool isInitialized;

    public bool isGameOver;

    /// <summary>
    /// Holds the constructor defaults until Initialize replaces it with the saved copy. Edits made
    /// through the Change methods live only here until UpdateGameConfiguration persists them.
    /// </summary>
    public GameConfiguration gameConfigs;

    public bool isCommonResourceLoaded;

    public bool isRandomGame;

    public int pauseAdvertiseCount;

    /// <summary>
    /// String key/value pairs that one scene stores for the next; entries stay until
    /// ClearSceneLoadExtra is called.
    /// </summary>
    private Dictionary<string, string> sceneLoadExtra;

    /// <summary>
    /// Each service is null until Initialize runs, and the private setters mean only this class
    /// assigns them.
    /// </summary>
    public AssetService assetService { get; private set; }
    public SpriteAtlasService atlasService { get; private set; }
    public TilePaletteService paletteService { get; private set; }
    public EventService eventService { get; private set; }
    public BroadcastService broadcastService { get; private set; }
    public DynamicDataService dynamicData { get; private set; }
    public PersistDataService persistData { get; private set; }
    public StageMapService mapService { get; private set; }

    private GameSystem()
    {
        // A default configuration exists from construction, so the IsCurrent checks and the Change
        // methods work before Initialize.
        gameConfigs = new GameConfiguration();
        sceneLoadExtra = new Dictionary<string, string>();
    }

    public static void PutPlayerPrefsInteger(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static int GetPlayerPrefsInteger(string key)
    {
        // A missing key yields int.MinValue rather than 0, so callers can tell "never saved" from
        // a stored zero. A stored int.MinValue reads the same as absence.
        return PlayerPrefs.GetInt(key, int.MinValue);
    }

    public static void PutPlayerPrefsFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static float GetPlayerPrefsFloat(string key)
    {
        // Uses the same sentinel scheme as the integer getter: float.MinValue means the key was
        // not found.
        return PlayerPrefs.GetFloat(key, float.MinValue);
    }

    public static void PutPlayerPrefsString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static string GetPlayerPrefsString(string key)
    {
        // Returns null for a missing key, while an empty string means an empty value was stored.
        return PlayerPrefs.GetString(key, null);
    }

    public static void PutPlayerPrefs<T>(string key, T value) where T : class
    {
        // Stores the object as a JSON string under key. The class constraint pairs with the
        // getter, which uses null for "nothing stored".
        string json = JsonConvert.SerializeObject(value);
        PlayerPrefs.SetString(key, json);
    }

    public static T GetPlayerPrefs<T>(string key) where T : class
    {
        // An absent key gives the empty-string default, which is handled the same as a stored
        // empty string: both return null without attempting to deserialize.
        string json = PlayerPrefs.GetString(key, string.Empty);
        if (!string.IsNullOrEmpty(json)) {
            return JsonConvert.DeserializeObject<T>(json);
        }
        return null;
    }

    public static bool CheckPlayerPrefsKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public void Initialize()
    {
        if (!isInitialized) {
            // Services are looked up by string name from ServiceProvider, and the saved
            // configuration is loaded only after all of them are assigned.
            assetService = ServiceProvider.Instance.ProvideService<AssetService>("AssetService");
            atlasService = ServiceProvider.Instance.ProvideService<SpriteAtlasService>("SpriteAtlasService");
            paletteService = ServiceProvider.Instance.ProvideService<TilePaletteService>("TilePaletteService");
            eventService = ServiceProvider.Instance.ProvideService<EventService>("EventService");
            broadcastService = ServiceProvider.Instance.ProvideService<BroadcastService>("BroadcastService");
            dynamicData = ServiceProvider.Instance.ProvideService<DynamicDataService>("DynamicDataService");
            persistData = ServiceProvider.Instance.ProvideService<PersistDataService>("PersistDataService");
            mapService = ServiceProvider.Instance.ProvideService<StageMapService>("StageMapService");

            InitializeGameConfig();

            // Set only after every lookup and the config load have completed. An exception partway
            // through leaves the flag false, so a later call retries everything.
            isInitialized = true;
        }
    }

    private void InitializeGameConfig()
    {
        // Reads the JSON under the same "GameConfiguration" key that UpdateGameConfiguration
        // writes.
        gameConfigs = GetPlayerPrefs<GameConfiguration>("GameConfiguration");
        if (gameConfigs == null) {
            gameConfigs = new GameConfiguration();
            // On a first run, or when an empty value was saved, the defaults are stored at once so
            // the key exists afterwards.
            PutPlayerPrefs("GameConfiguration", gameConfigs);
        }
    }

    public void PutSceneLoadExtra(string key, string val)
    {
        // Indexer assignment overwrites an existing key instead of throwing on a duplicate.
        sceneLoadExtra[key] = val;
    }

    public string GetSceneLoadExtra(string key)
    {
        return ExtraFunctions.TryGetElement(sceneLoadExtra, key);
    }

    public void ClearSceneLoadExtra()
    {
        sceneLoadExtra.Clear();
    }

    /// <summary>
    /// 游戏暂停
    /// </summary>
    public static void PauseGame()
    {
        // The message goes out before isGameExecute and the time scale change; ResumeGame uses the
        // reverse order. Before Initialize the ?. skips only the message, and the flag and time
        // scale still change.
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GamePause"));
        Instance.isGameExecute = false;
        // A zero time scale halts scaled time, such as Time.deltaTime and physics steps, until
        // ResumeGame or RestoreTimeScale sets it back.
        Time.timeScale = 0;
    }

    /// <summary>
    /// 游戏启动
    /// </summary>
    public static void StartGame()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameStart"));
    }

    /// <summary>
    /// 启动随机游戏
    /// </summary>
    public static void StartRandom()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameRandom"));
    }

    /// <summary>
    /// 启动关卡引导
    /// </summary>
    public static void StartGuide()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GuideStart"));
    }

    /// <summary>
    /// 刚进入游戏
    /// </summary>
    public static void EnterGame()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameEnter"));
    }

    /// <summary>
    /// 游戏继续
    /// </summary>
    public static void ResumeGame()
    {
        Instance.isGameExecute = true;
        // Sets the scale to 1 rather than restoring any earlier value set by ChangeTimeScale.
        Time.timeScale = 1;
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameResume"));
    }

    /// <summary>
    /// 重新开始游戏
    /// </summary>
    public static void RestartGame()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameRestart"));
    }

    /// <summary>
    /// 游戏重置
    /// </summary>
    public static void ResetStage()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "StageReset"));
    }

    /// <summary>
    /// 游戏退出
    /// </summary>
    public static void ExitGame()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameExit"));
    }
    
    public static void GameOver()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameOver"));
    }
 
    public static void QuitApplication()
    {
        Instance.broadcastService?.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "ApplicationQuit"));
    }

    /// <summary>
    /// 更改时间缩放
    /// </summary>
    /// <param name="scale"></param>
    public static void ChangeTimeScale(float scale)
    {
        // Changes only the engine time scale; isGameExecute is untouched and no message is
        // broadcast.
        Time.timeScale = scale;
    }

    /// <summary>
    /// 还原时间缩放
    /// </summary>
    public static void RestoreTimeScale()
    {
        Time.timeScale = 1;
    }

    public static GameObject CreateObject(ResourceURI res)
    {
        // Loads the template through assetService, so Initialize must have run. Each call then
        // instantiates a fresh copy of the template.
        GameObject templet = Instance.assetService.LoadAssetByURI<GameObject>(res);
        return UnityEngine.Object.Instantiate(templet);
    }

    public static GameObject DropResource(int type, int count, Vector2 pos)
    {
        ResourceURI particleRes = new ResourceURI("ResParticle", ResourceType.Asset_Bundle);
        // The pickup comes from the object pool, keyed by this resource URI, rather than being
        // instantiated.
        GameObject particle = GameObjectPooler.Instance.PickObject(particleRes, null);
        // The Vector2 converts to a Vector3 with z set to 0.
        particle.transform.position = pos;

        //随机两个坐标
        Vector2 normalDist = NumberUtils.RandomVector2() * 2;
        BasePickupObject pickUpObj = particle.GetComponent<BasePickupObject>();
        // The pickup's type and count are set before IDrop.Drop is called with the random vector
        // from NumberUtils scaled by 2.
        pickUpObj.SetupPickupInfo(type, count);

        IDrop drop = particle.GetComponent<IDrop>();
        drop.Drop(normalDist);
        return particle;
    }

    public static void PlayMusic(string name)
    {
        // Audio is requested by message, naming the "GameBGM" database and the group.
        // broadcastService is dereferenced without ?., so Initialize must have run.
        BroadcastInformation broadInfo = new BroadcastInformation("AudioOperate", "AudioInvoke");
        broadInfo.PutStringExtra("AudioDatabaseName", "GameBGM");
        broadInfo.PutStringExtra("AudioGroupName", name);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void PlaySFX(string name)
    {
        BroadcastInformation broadInfo = new BroadcastInformation("AudioOperate", "AudioInvoke");
        broadInfo.PutStringExtra("AudioDatabaseName", "GameSFX");
        broadInfo.PutStringExtra("AudioGroupName", name);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static AudioController DirectSFX(string name, Vector3 pos)
    {
        // Unlike PlaySFX, this bypasses the broadcast service and plays at a world position
        // through AudioManager. It returns the controller to the caller.
        return AudioManager.Instance.Play("GameSFX", name, pos);
    }

    public static void PlaySFX_UI(string name)
    {
        BroadcastInformation broadInfo = new BroadcastInformation("AudioOperate", "AudioInvoke");
        broadInfo.PutStringExtra("AudioDatabaseName", "GameSFX_UI");
        broadInfo.PutStringExtra("AudioGroupName", name);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void ShowGameNotice(string content, float fadeTime = 0)
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageOperate", "StageShowNotice");
        broadInfo.PutStringExtra("NoticeContent", content);
        // fadeTime travels as the NoticeFadeTime extra and is 0 when the caller omits it.
        broadInfo.PutFloatExtra("NoticeFadeTime", fadeTime);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void HideGameNotice()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageOperate", "StageHideNotice");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    /// <summary>
    /// 播报玩家受伤属性
    /// </summary>
    /// <param name="value">伤害值</param>
    /// <param name="src">伤害来源</param>
    public static void BroadcastPlayerDamageInfo(float value, int src)
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("CharacterDamage", "DamageToPlayer");
        broadInfo.PutFloatExtra("DamageValue", value);
        broadInfo.PutIntegerExtra("DamageSource", src);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    /// <summary>
    /// 玩家攻击，伤害播报
    /// </summary>
    /// <param name="value">伤害值</param>
    /// <param name="src">伤害来源</param>
    public static void BroadcastMonsterDamageInfo(float value, int src)
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("CharacterDamage", "DamageToMonster");
        broadInfo.PutFloatExtra("DamageValue", value);
        broadInfo.PutIntegerExtra("DamageSource", src);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastCommonInfoText(int id, string text)
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageInfoTextShow", "ShowCommonText");
        // Every info text message carries the id under the "EnemyObjectID" key.
        broadInfo.PutIntegerExtra("EnemyObjectID", id);
        broadInfo.PutStringExtra("StageInfoText", text);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastDamageInfoText(int id, int type, float val)
    {
        // The value is rounded and prefixed with a minus sign; for example, 12.6 becomes "-13".
        string info = string.Format("-{0}", Mathf.RoundToInt(val));
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageInfoTextShow", "ShowDamageText");
        broadInfo.PutIntegerExtra("EnemyObjectID", id);
        broadInfo.PutIntegerExtra("DamageType", type);
        broadInfo.PutStringExtra("StageInfoText", info);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastReactionInfoText(int id, int type, string name)
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageInfoTextShow", "ShowReactionText");
        broadInfo.PutIntegerExtra("EnemyObjectID", id);
        broadInfo.PutIntegerExtra("ReactionType", type);
        broadInfo.PutStringExtra("StageInfoText", name);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastStatusInfoText(int id, int type, string name)
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageInfoTextShow", "ShowStatusText");
        broadInfo.PutIntegerExtra("EnemyObjectID", id);
        broadInfo.PutIntegerExtra("StatusType", type);
        broadInfo.PutStringExtra("StageInfoText", name);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastRecoverInfoText(int id, float val)
    {
        // Uses the same rounding as the damage text but with a plus sign; for example, 7.4 becomes
        // "+7".
        string info = string.Format("+{0}", Mathf.RoundToInt(val));
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageInfoTextShow", "ShowHealText");
        broadInfo.PutIntegerExtra("EnemyObjectID", id);
        broadInfo.PutStringExtra("StageInfoText", info);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastPlayerWeaponSwap(bool isLeft)
    {
        // The side chooses the message type, and the message carries no extras.
        string swapType = isLeft ? "SwapToLeft" : "SwapToRight";
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("WeaponSwap", swapType);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void ExecuteStageEventScript(string name)
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("StageEventOperate", "StageExecuteScript");
        broadInfo.PutStringExtra("EventName", name);
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastAttackPause()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("GameSystemOperate", "AttackPause");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastCameraShake()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("GameSystemOperate", "CameraShake");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    #region 广告广播
    /// <summary>
    /// Each ad kind (splash, reward video, interaction) has its own channel, and all share the
    /// AdvertiseShow, AdvertiseDone and AdvertiseError types.
    /// </summary>
    public static void BroadcastSplashAdvertiseShow()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("SplashAdvertise", "AdvertiseShow");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastSplashAdvertiseDone()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("SplashAdvertise", "AdvertiseDone");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastSplashAdvertiseError()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("SplashAdvertise", "AdvertiseError");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastRewardVideoShow()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("RewardVideo", "AdvertiseShow");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastRewardVideoDone()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("RewardVideo", "AdvertiseDone");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastRewardVideoError()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("RewardVideo", "AdvertiseError");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastInteractionAdShow()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("InteractionAd", "AdvertiseShow");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastInteractionAdDone()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("InteractionAd", "AdvertiseDone");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }

    public static void BroadcastInteractionAdError()
    {
        BroadcastInformation broadInfo = BroadcastInformation.CreateInformation("InteractionAd", "AdvertiseError");
        Instance.broadcastService.BroadcastInformation(broadInfo);
    }
    #endregion

    public static bool IsCurrentGamePad()
    {
        // Reads the in-memory config, so a ChangeInputType takes effect here before it is saved.
        return Instance.gameConfigs.inputType == GlobalConfigs.GAME_INPUT_TYPE_GAMEPAD;
    }

    public static bool IsCurrentKeyboard()
    {
        return Instance.gameConfigs.inputType == GlobalConfigs.GAME_INPUT_TYPE_KEYBOARD;
    }

    public static bool IsCurrentVirtual()
    {
        return Instance.gameConfigs.inputType == GlobalConfigs.GAME_INPUT_TYPE_VIRTUAL;
    }

    public static bool IsCurrentAutolock()
    {
        return Instance.gameConfigs.inputType == GlobalConfigs.GAME_INPUT_TYPE_AUTOLOCK;
    }

    #region 设置修改
    public void ChangeInputType(int type)
    {
        // The Change methods write only to the in-memory configuration; UpdateGameConfiguration
        // must be called to persist them.
        gameConfigs.inputType = type;
    }

    public void ChangeMusicVolume(int vol)
    {
        gameConfigs.musicVolume = vol;
    }

    public void ChangeEffectVolume(int vol)
    {
        gameConfigs.effectVolume = vol;
    }

    public void ChangeTransparent(int level)
    {
        gameConfigs.uiTrasparent = level;
    }

    public void UpdateGameConfiguration()
    {
        // Overwrites the whole saved JSON record with the current values.
        PutPlayerPrefs("GameConfiguration", gameConfigs);
    }
    #endregion

    /// <summary>
    /// Saved as JSON keyed by field name. Renaming a field makes old saves fall back to the
    /// constructor default for that field.
    /// </summary>
    [Serializable]
    public class GameConfiguration
    {
        //输入类型
        public int inputType;
        //音乐音量
        public int musicVolume;
        //音效音量
        public int effectVolume;
        //界面透明度
        public int uiTrasparent;

        public GameConfiguration()
        {
            // These defaults apply to fresh installs and to any field missing from the saved JSON,
            // because deserialization starts from this constructor.
            inputType = GlobalConfigs.GAME_INPUT_TYPE_VIRTUAL;
            musicVolume = 4;
            effectVolume = 4;
            uiTrasparent = 4;
        }
    }
}
