/*
 * Runs the boot sequence: sets up the game systems, Lua machine, asset maps, bundles and saved
 * volumes, then fades the mask out over 2 seconds. It then queues the menu behind a loading scene,
 * fades the mask back in after 1 second, stops the startup music and requests a splash advert. A
 * countdown restarted at that point activates the queued scene when it runs out, but only while no
 * advert is showing. Advert broadcasts can pause that countdown, resume it or activate the scene
 * directly.
 */
using UnityEngine;
using DG.Tweening;
using SeldaDex.Basics;
using SeldaDex.Framework.CodeMachine;
using UnityEngine.UI;
using SeldaDex.Components;
using SeldaDex.Services.Broadcast;
using SeldaDex.SceneManagement;
using SeldaDex.AudioManagement;

/// <summary>
/// 场景启动控制器.
/// </summary>
public class StartupController : BaseObject
{
    /// <summary>
    /// 场景遮罩.
    /// </summary>
    public Image sceneMask;

    /// <summary>
    /// 图片过渡动画.
    /// </summary>
    private ImageFadeAnimation fadeAnimation;

    /// <summary>
    /// BGM播放.
    /// </summary>
    private AudioController bgmPlayer;

    /// <summary>
    /// 闪屏等待计时器.
    /// </summary>
    private CommonTimer splashWaitTimer;

    /// <summary>
    /// 闪屏广告展示流程时,禁止进入主场景.
    /// </summary>
    private bool isSplashShow;

    /// <summary>
    /// The fade and the timer are built here because OnStarupShow and OnStartupHide run from fade
    /// callbacks and need them ready. Playing forward from alpha 1 to 0 over 2 seconds uncovers the
    /// scene first.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        sceneMask.gameObject.SetActive(true);
        fadeAnimation = new ImageFadeAnimation(sceneMask);
        fadeAnimation.SetupDuration(2);
        fadeAnimation.SetupAlpha(1, 0);
        fadeAnimation.Play(true, OnStarupShow);

        // The countdown length is 5 and OnUpdate advances it by Time.deltaTime, so it covers about
        // 5 seconds of unpaused time.
        splashWaitTimer = new CommonTimer(5, false);
    }

    protected override void OnStart()
    {
        base.OnStart();

        //构建游戏系统.
        GameSystem.Instance.Initialize();

        //初始化资源盒子服务.
        BetterStreamingAssets.Initialize();

        //初始化 LuaMachine.
        LuaMachine.Machine.LoadType("LuaFunctions", "functions");
        // The Lua type and preload code are registered ahead of the Machine.Initialize("Main")
        // call further down. Keep that order when adding Lua setup.
        LuaMachine.Machine.AppendCustomPreloadCode("API = functions.instance");

        var assetService = GameSystem.Instance.assetService;

        //加载游戏资源映射.
        assetService.LoadAssetMappingInfoSync("AssetMap");

        //加载资源映射清单.
        var manifestPath = Application.streamingAssetsPath + "/Android";
        var appBundlePath = Application.streamingAssetsPath + "/basebundle.ab";

        BroadcastFilter splashFilter = new BroadcastFilter(
            "SplashAdvertise"
        );

        RegisterBroadcastReceiver(splashFilter, ReceiveBroadcast);

        assetService.LoadManifestLocal(manifestPath);

        //游戏基础资源服务.
        assetService.LoadBundleLocal(appBundlePath);

        //注册Lua注入功能.
        LuaMachine.Machine.Initialize("Main");

        //保存初始化音量.
        InitializeAudioVolume();
    }

    protected override void OnLazyLoad()
    {
        // OnStartupHide calls Stop on this player, so this method must have run before the second
        // fade finishes.
        bgmPlayer = AudioManager.Instance.Play("GameBGM", "StartupMusic", Vector3.zero);
    }

    private void InitializeAudioVolume()
    {
        var config = GameSystem.Instance.gameConfigs;
        int musicLevel = config.musicVolume;
        int effectLevel = config.effectVolume;

        // Stored levels are scaled by 0.25 before the decibel conversion, so level 4 gives 1.0 and
        // level 2 gives 0.5.
        float musicVolume = AudioUtils.LinearToDecibel(musicLevel * 0.25f);
        float effectVolume = AudioUtils.LinearToDecibel(effectLevel * 0.25f);

        AudioManager.Instance.SetupMusicVolume(musicVolume);
        AudioManager.Instance.SetupEffectVolume(effectVolume);
    }

    /// <summary>
    /// 显示开始界面.
    /// </summary>
    private void OnStarupShow()
    {
        GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "MenuScene");

        //进入黑屏场景.
        SceneLoader.Instance.SwitchScene("LoadingScene", null, false);

        // The loading scene is only entered through a later ActivateScene call. This 1 second
        // pause, followed by the reverse fade to opaque, leads into OnStartupHide.
        ExecuteDelay(1f, () =>
        {
            fadeAnimation.Play(false, OnStartupHide);
        });
    }

    /// <summary>
    /// 隐藏开始界面.
    /// </summary>
    private void OnStartupHide()
    {
        bgmPlayer.Stop();

        //加载闪屏素材.
        AnalysisManager.Instance.LoadSplashAdvertise();

        //启动倒计时.
        splashWaitTimer.ResetTimer();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // While an advert is on screen the countdown is frozen. When the countdown is done, the
        // scene is activated and the timer is reset.
        if (!isSplashShow)
        {
            splashWaitTimer.UpdateTimer(Time.deltaTime);

            if (splashWaitTimer.Done)
            {
                SceneLoader.Instance.ActivateScene();
                splashWaitTimer.ResetTimer();
            }
        }
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if (msg.BroadcastAction == "SplashAdvertise")
        {
            if (msg.BroadcastContent == "AdvertiseShow")
            {
                // AdvertiseShow pauses the countdown. AdvertiseDone activates the next scene
                // immediately and leaves the flag unchanged. Any other content clears the flag, so
                // the countdown resumes.
                isSplashShow = true;
            }
            else if (msg.BroadcastContent == "AdvertiseDone")
            {
                //进入下一场景.
                SceneLoader.Instance.ActivateScene();
            }
            else
            {
                isSplashShow = false;
            }
        }
    }
}
