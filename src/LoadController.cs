/*
 * Runs the loading scene. An opening fade clears a full-screen mask. A coroutine then reads the
 * ForwardScene load extra, starts switching to that scene, and loads whatever data that scene
 * needs that is not yet cached. Three flags meet in OnUpdate: isWaiting is set when loading
 * begins, isTargetSceneLoaded is set by the scene loader's callback, and isDataLoaded is set when
 * the data steps end. Only when all three hold does the mask fade back in, and that fade's
 * callback stops the loading music and activates the target scene. Each package loader resets the
 * shared PackageProcessor, decodes a file from streaming assets, passes the result to the
 * persistent data service, and sets that service's loaded flags so later visits skip the work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using SeldaDex.Services;
using SeldaDex.Basics;
using SeldaDex.Components;
using SeldaDex.AudioManagement;
using SeldaDex.SceneManagement;

/// 加载场景控制器，加载场景逻辑层
public class LoadController : BaseObject
{
    public Image sceneMask;

    /// <summary>
    /// One animation serves both fades: Play(true) runs toward the hidden end and calls OnMaskHide,
    /// and Play(false) runs back and calls OnMaskShow.
    /// </summary>
    private ImageFadeAnimation fadeAnimation;

    private PersistDataService persistData;         // 持久化数据服务
    private StageMapService mapService;             // 游戏地图数据服务
    private DynamicDataService dynamicData;         // 动态数据服务
    private SpriteAtlasService atlasService;        // 贴图图集数据服务
    private AssetService assetService;              // 资源数据服务

    /// <summary>
    /// Every package loader shares this processor, so each one calls ResetProcessor before feeding
    /// it a new package.
    /// </summary>
    private PackageProcessor packageProcessor;

    private AudioController bgmPlayer;
    /// <summary>
    /// Raised when LoadSceneData starts and lowered once the closing fade begins, so OnUpdate
    /// starts that fade only once.
    /// </summary>
    private bool isWaiting;
    /// <summary>
    /// Set by OnSceneLoaded, the callback handed to SwitchScene.
    /// </summary>
    private bool isTargetSceneLoaded;
    /// <summary>
    /// Set at the end of LoadSceneData, and only when the ForwardScene extra is non-empty;
    /// otherwise it stays false and OnUpdate never starts the closing fade.
    /// </summary>
    private bool isDataLoaded;

    protected override void OnAwake()
    {
        base.OnAwake();

        packageProcessor = new PackageProcessor();

        // The mask is shown before the fade so the screen starts fully covered.
        sceneMask.gameObject.SetActive(true);

        fadeAnimation = new ImageFadeAnimation(sceneMask);
        fadeAnimation.SetupAlpha(1f, 0f);
        fadeAnimation.SetupDuration(0.5f);

        // Data loading starts only from OnMaskHide, that is, after this half-second fade
        // completes.
        fadeAnimation.Play(true, OnMaskHide);
    }

    protected override void OnStart()
    {
        base.OnStart();

        persistData = GameSystem.Instance.persistData;
        dynamicData = GameSystem.Instance.dynamicData;
        atlasService = GameSystem.Instance.atlasService;
        assetService = GameSystem.Instance.assetService;
        mapService = GameSystem.Instance.mapService;

        // WaitForSeconds in LoadSceneData uses scaled time, so a timeScale of 0 would stall it.
        Time.timeScale = 1;

        bgmPlayer = AudioManager.Instance.Play("GameBGM", "LoadingMusic", Vector3.zero);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // The scene switch and the data loading run side by side and may finish in either order;
        // the closing fade waits for both.
        if(isWaiting && isTargetSceneLoaded && isDataLoaded)
        {
            sceneMask.gameObject.SetActive(true);
            fadeAnimation.Play(false, OnMaskShow);
            isWaiting = false;
        }
    }

    /// 开场遮罩消失时的动作
    private void OnMaskHide()
    {
        sceneMask.gameObject.SetActive(false);
        StartCoroutine(LoadSceneData());
    }

    /// 结尾遮罩出现时的动作
    private void OnMaskShow()
    {
        bgmPlayer.Stop();
        // The target scene was requested with a false third argument and is activated here, once
        // the mask covers the screen.
        SceneLoader.Instance.ActivateScene();
    }

    /// 当目标场景完成载入时
    /// <param name="name">场景名称</param>
    private void OnSceneLoaded(string name)
    {
        isTargetSceneLoaded = true;
    }

    /// <summary>
    /// 加载游戏场景数据
    /// </summary>
    private IEnumerator LoadSceneData()
    {
        isWaiting = true;

        yield return new WaitForSeconds(0.5f);

        string forwardScene = GameSystem.Instance.GetSceneLoadExtra("ForwardScene");
        if (!string.IsNullOrEmpty(forwardScene))
        {
            // The switch starts before the data steps so the scene loads while they run;
            // OnSceneLoaded reports when it ends.
            SceneLoader.Instance.SwitchScene(forwardScene, OnSceneLoaded, false);
            
            // Each menu step checks its loaded flag first, so returning to the menu skips data
            // already cached in the services.
            if(forwardScene == "MenuScene")
            {
                if(!GameSystem.Instance.isCommonResourceLoaded)
                {
                    yield return LoadCommonResources();
                }

                if(!persistData.isMonsterTemplateLoaded)
                {
                    yield return LoadMonsterTemplate();
                }

                if (!persistData.isStageEventIntroLoaded)
                {
                    yield return LoadStageEventData();
                }

                // If either flag is unset, the whole map package is reloaded, intro and map
                // records alike.
                if (!persistData.isStageMapIntroLoaded || !persistData.isStageMapDataLoaded)
                {
                    yield return LoadStageMapData();
                }

                yield return null;
            }
            else if(forwardScene == "StageScene")
            {
                if(!persistData.isStageMapResourceLoaded)
                {
                    yield return LoadStageMapResource();
                }

                // Normal loads the saved map named by LoadStageMapIntroID, Random has the map
                // service generate one, and Reset or any other value loads no map.
                string loadType = GameSystem.Instance.GetSceneLoadExtra("StageLoadType");
                if(loadType == "Normal")
                {
                    string introID = GameSystem.Instance.GetSceneLoadExtra("LoadStageMapIntroID");
                    yield return LoadStageMapFile(introID);
                }
                else if(loadType == "Random")
                {
                    yield return mapService.RandomGenerateStageMap();
                }
                else if(loadType == "Reset")
                {
                    yield return null;
                }
            }

            // Reached for any non-empty ForwardScene, so a scene other than MenuScene or
            // StageScene, such as TheaterScene, proceeds with no data loaded here.
            isDataLoaded = true;
        }
    }

    /// 加载通用素材资源
    private IEnumerator LoadCommonResources()
    {
        // Yields once before loading, so the atlases load on a later frame.
        yield return null;

        ResourceURI commonIconUri = new ResourceURI("CommonIconPack", ResourceType.Asset_Bundle);
        GameSystem.Instance.atlasService.CacheAtlas("CommonIcon",
            GameSystem.Instance.assetService.LoadAssetByURI<SpriteAtlas>(commonIconUri));

        ResourceURI dynamicUISpriteUri = new ResourceURI("DynamicUISpritePack", ResourceType.Asset_Bundle);
        GameSystem.Instance.atlasService.CacheAtlas("DynamicUISprite",
            GameSystem.Instance.assetService.LoadAssetByURI<SpriteAtlas>(dynamicUISpriteUri));

        // This flag lives on GameSystem rather than on the persistent data service.
        GameSystem.Instance.isCommonResourceLoaded = true;
    }

    /// 加载角色模板数据数据
    private IEnumerator LoadMonsterTemplate()
    {
        packageProcessor.ResetProcessor();

        string monsterTemplatePath = "Packages/MonsterData.pkg";
        string templatePackage = BetterStreamingAssets.ReadAllText(monsterTemplatePath);

        packageProcessor.SetupRawData(templatePackage);
        // The monster package decodes to a single JSON string, which is loaded whole.
        string monsterTemplateJson = packageProcessor.ProcessDataToString();
        persistData.LoadMonsterBaseData(monsterTemplateJson);
        persistData.isMonsterTemplateLoaded = true;

        yield return null;
    }

    /// 加载游戏事件数据
    private IEnumerator LoadStageEventData()
    {
        packageProcessor.ResetProcessor();

        string eventDataPath = "Packages/EventData.pkg";
        string eventPackage = BetterStreamingAssets.ReadAllText(eventDataPath);
        packageProcessor.SetupRawData(eventPackage);
        // The event package decodes to UTF-8 text with two Base64 lines: the first holds the intro
        // JSON and the second the script JSON.
        byte[] dataBuffer = packageProcessor.ProcessDataToArray();
        
        yield return null;

        MemoryStream stream = new MemoryStream(dataBuffer);
        StreamReader reader = new StreamReader(stream, Encoding.UTF8);

        string eventIntroLine = reader.ReadLine();
        string introJson = PackageProcessor.ConvertFromBase64(eventIntroLine);
        persistData.LoadStageEventIntroData(introJson);
        // Only the intro has a loaded flag, and LoadSceneData checks it to decide whether to rerun
        // this whole loader, script included.
        persistData.isStageEventIntroLoaded = true;

        yield return null;
        
        string eventScriptLine = reader.ReadLine();
        string scriptJson = PackageProcessor.ConvertFromBase64(eventScriptLine);
        persistData.LoadStageEventScriptData(scriptJson);

        // Closing the reader also closes the memory stream under it.
        reader.Close();
    }

    /// <summary>
    /// 加载游戏地图数据
    /// </summary>
    private IEnumerator LoadStageMapData()
    {
        packageProcessor.ResetProcessor();

        string mapDataPath = "Packages/MapData.pkg";
        string mapPackage = BetterStreamingAssets.ReadAllText(mapDataPath);
        
        packageProcessor.SetupRawData(mapPackage);
        // The map package decodes to UTF-8 lines: the first is Base64 intro JSON, and each later
        // line is a Base64 map record.
        byte[] dataBuffer = packageProcessor.ProcessDataToArray();

        yield return null;

        MemoryStream stream = new MemoryStream(dataBuffer);
        StreamReader reader = new StreamReader(stream, Encoding.UTF8);

        string mapIntroLine = reader.ReadLine();
        string introJsonStr = PackageProcessor.ConvertFromBase64(mapIntroLine);
        persistData.LoadStageMapIntroData(introJsonStr);
        persistData.isStageMapIntroLoaded = true;

        yield return null;

        string mapDataLine;
        // Reads records until ReadLine returns null at the end of the data or returns an empty
        // line, yielding one frame per record; anything after an empty line is not read.
        do
        {
            mapDataLine = reader.ReadLine();
            if(!string.IsNullOrEmpty(mapDataLine))
            {
                string mapDataJson = PackageProcessor.ConvertFromBase64(mapDataLine);
                persistData.LoadStageMapData(mapDataJson);
            }
            
            yield return null;
        }
        while(!string.IsNullOrEmpty(mapDataLine));

        persistData.isStageMapDataLoaded = true;

        reader.Close();
    }

    /// <summary>
    /// 加载游戏主场景地图资源
    /// </summary>
    private IEnumerator LoadStageMapResource()
    {
        // Four asset bundle files are loaded by full path from the streaming assets folder.
        string tileVFXPath = Application.streamingAssetsPath + "/stagevfxbundle.ab";
        GameSystem.Instance.assetService.LoadBundleLocal(tileVFXPath);

        string tileObjectPath = Application.streamingAssetsPath + "/stageobjectbundle.ab";
        GameSystem.Instance.assetService.LoadBundleLocal(tileObjectPath);

        string stageCharacterPath = Application.streamingAssetsPath + "/stagecharacterbundle.ab";
        GameSystem.Instance.assetService.LoadBundleLocal(stageCharacterPath);

        string stagePalettePath = Application.streamingAssetsPath + "/tilepalettebundle.ab";
        GameSystem.Instance.assetService.LoadBundleLocal(stagePalettePath);

        // Sprites, two atlases and palette data follow; the flag is set only after all of them, so
        // a later StageScene visit skips this whole step.
        GameSystem.Instance.atlasService.LoadSpriteMapFromResource();

        ResourceURI characterBaseUri = new ResourceURI("CharacterBasePack", ResourceType.Asset_Bundle);
        GameSystem.Instance.atlasService.CacheAtlas("CharacterBase",
            GameSystem.Instance.assetService.LoadAssetByURI<SpriteAtlas>(characterBaseUri));

        ResourceURI stageObjectUri = new ResourceURI("StageObjectPack", ResourceType.Asset_Bundle);
        GameSystem.Instance.atlasService.CacheAtlas("StageObject",
             GameSystem.Instance.assetService.LoadAssetByURI<SpriteAtlas>(stageObjectUri));

        GameSystem.Instance.paletteService.LoadPaletteData();

        persistData.isStageMapResourceLoaded = true;

        yield return null;
    }

    /// <summary>
    /// 加载游戏地图内容数据
    /// <param name="introID">地图介绍ID（档位ID）</param>
    /// </summary>
    private IEnumerator LoadStageMapFile(string introID)
    {
        // A null or empty id loads no map, leaving the map service with whatever it already holds.
        if(!string.IsNullOrEmpty(introID))
        {
            StageMapData mapSaveData = persistData.GetStageMapData(introID);
            mapService.LoadMap(mapSaveData);
        }

        yield return null;
    }
}
