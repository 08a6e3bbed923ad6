/*
 * Runs the menu scene: it fades in past a full-screen mask, plays the menu music, and in the
 * background pans the menu camera across a randomly chosen StageMapShowCase. isScanMap gates that
 * loop. While it is false, UpdateScan ticks a two-second cooldown and then starts a scan, which
 * fades the map mask, walks the camera through the case's tracker points and back to the first,
 * fades out and resets the cooldown. Broadcast commands store scene-load extras for
 * LoadController, start switching to LoadingScene and fade the mask in; the fade's callback stops
 * the music and activates that scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Services.Broadcast;
using SeldaDex.Basics;
using SeldaDex.Components;
using SeldaDex.AudioManagement;
using SeldaDex.SceneManagement;
using SeldaDex.Utils;

/// 菜单场景控制器，菜单场景逻辑层
public class MenuController : BaseObject
{
    public Image sceneMask;
    public Camera menuCamera;
    public Image mapMask;
    public Transform menuBackground;

    private ImageFadeAnimation fadeAnimation;
    private AudioController bgmPlayer;
    private ImageFadeAnimation mapFadeAnimation;

    /// <summary>
    /// Filled in OnAwake from each direct child of menuBackground; stays empty when menuBackground
    /// is unassigned.
    /// </summary>
    private List<StageMapShowCase> mapShowCases;
    private StageMapShowCase currentCase;
    private CommonTimer scanCooldownTimer;
    /// <summary>
    /// Starts true so no scan begins until the opening fade ends; it is true again while a scan
    /// runs, which pauses the cooldown.
    /// </summary>
    private bool isScanMap = true;          // 逻辑层判定状态

    /// 初始化
    protected override void OnAwake()
    {
        base.OnAwake();

        mapShowCases = new List<StageMapShowCase>();
        if(menuBackground != null)
        {
            for(int i = 0; i < menuBackground.childCount; i++)
            {
                mapShowCases.Add(menuBackground.GetChild(i).GetComponent<StageMapShowCase>());
            }
        }
    }

    /// 开始
    protected override void OnStart()
    {
        base.OnStart();

        BroadcastFilter filter = new BroadcastFilter("GameSystemOperate");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);

        sceneMask.gameObject.SetActive(true);

        fadeAnimation = new ImageFadeAnimation(sceneMask);
        fadeAnimation.SetupDuration(1f);
        fadeAnimation.SetupAlpha(1f, 0f);
        fadeAnimation.Play(true, OnMaskHide);

        mapFadeAnimation = new ImageFadeAnimation(mapMask);
        mapFadeAnimation.SetupDuration(1f);
        // The map mask fades between full opacity and 0.375, never becoming fully clear.
        mapFadeAnimation.SetupAlpha(1f, 0.375f);

        bgmPlayer = AudioManager.Instance.Play("GameBGM", "MenuMusic", Vector3.zero);

        scanCooldownTimer = new CommonTimer(2f, true);
        RegisterUpdateFunction(1, UpdateScan);
    }

    
    /// 开场遮罩消失时的动作
    private void OnMaskHide()
    {
        sceneMask.gameObject.SetActive(false);
        // Extras from the previous load are cleared once the menu is visible; the broadcast
        // handlers write fresh ones.
        GameSystem.Instance.ClearSceneLoadExtra();

        isScanMap = false;
    }

    /// 结尾遮罩出现时的动作
    private void OnMaskShow()
    {
        bgmPlayer.Stop();
        SceneLoader.Instance.ActivateScene();
    }

    /// 退出游戏
    private void OnQuit()
    {
        Application.Quit();
    }

    /// 更新地图扫描间歇
    private void UpdateScan()
    {
        if(!isScanMap)
        {
            scanCooldownTimer.UpdateTimer(Time.deltaTime);
            // StartMapScan sets isScanMap, so the timer stops ticking until OnMapHide resets it
            // and lowers the flag.
            if(scanCooldownTimer.Done)
            {
                StartMapScan();
            }
        }
    }

    /// 随机一个扫描案例
    private void RandomCase()
    {
        // The previous case is hidden first so only one case is active at a time.
        if(currentCase != null)
        {
            currentCase.SetActive(false);
            currentCase = null;
        }

        if(mapShowCases.Count > 0)
        {
            int index = NumberUtils.RandomInteger(mapShowCases.Count - 1, 0);
            currentCase = mapShowCases[index];

            currentCase.SetActive(true);
        }
    }

    /// 开始地图摄像扫描
    private void StartMapScan()
    {
        isScanMap = true;
    
        RandomCase();
        // With no cases, nothing plays and isScanMap stays true, so UpdateScan never ticks the
        // cooldown again.
        if(currentCase != null)
        {
            currentCase.ResetCase();
            
            Vector3 newPos = currentCase.GetCurrentCusor();
            // The camera keeps its own z, so only x and y follow the tracker point.
            newPos.z = menuCamera.transform.position.z;
            menuCamera.transform.position = newPos;

            // The scan coroutine starts from OnMapShow once this fade ends.
            mapFadeAnimation.Play(true, OnMapShow);
        }
    }

    private IEnumerator UpdateMapScan()
    {
        // The first point is remembered so the camera can pan back to it after the last step.
        Vector3 startPos = currentCase.GetCurrentCusor();
        startPos.z = menuCamera.transform.position.z;

        while(currentCase.HasNext())
        {
            // The cursor advances before it is read, so each pass pans to the next point.
            currentCase.MoveNext();

            Vector3 targetPos = currentCase.GetCurrentCusor();
            targetPos.z = menuCamera.transform.position.z;

            yield return UpdateSingleScan(targetPos);
        }

        yield return UpdateSingleScan(startPos);

        mapFadeAnimation.Play(false, OnMapHide);
    }

    private IEnumerator UpdateSingleScan(Vector3 target)
    {
        float scanTimer = 0;
        Vector3 startPos = menuCamera.transform.position;

        float distance = (target - startPos).magnitude;
        // Duration equals distance, so the camera moves at one unit per second: a 3-unit hop takes
        // 3 s, and a zero-length hop skips the loop.
        float timeLength = distance;
        while(scanTimer < timeLength)
        {
            scanTimer += Time.deltaTime;

            float scanRatio = scanTimer / timeLength;
            // Vector3.Lerp clamps the ratio to 1, so overshooting on the last frame lands exactly
            // on the target.
            Vector3 midPos = Vector3.Lerp(startPos, target, scanRatio);

            menuCamera.transform.position = midPos;
            yield return null;
        }
    }

    /// 当地图扫描关闭时
    private void OnMapHide()
    {
        isScanMap = false;
        // Restarts the two-second wait before the next scan.
        scanCooldownTimer.ResetTimer();
    }

    private void OnMapShow()
    {
        StartCoroutine(UpdateMapScan());
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        // Each command fills the extras LoadController reads (ForwardScene, StageLoadType and, for
        // the guide, LoadStageMapIntroID) before switching.
        if(msg.BroadcastAction == "GameSystemOperate")
        {
            if(msg.BroadcastContent == "GameStart")
            {
                GameSystem.Instance.isRandomGame = false;

                GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "TheaterScene");
                GameSystem.Instance.PutSceneLoadExtra("StageLoadType", "Normal");

                // LoadingScene is requested with a false third argument and is activated in
                // OnMaskShow after the mask covers the screen.
                SceneLoader.Instance.SwitchScene("LoadingScene", null, false);
                sceneMask.gameObject.SetActive(true);
                fadeAnimation.Play(false, OnMaskShow);
            }
            else if(msg.BroadcastContent == "GuideStart")
            {
                GameSystem.Instance.isRandomGame = false;

                GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "StageScene");
                GameSystem.Instance.PutSceneLoadExtra("StageLoadType", "Normal");
                GameSystem.Instance.PutSceneLoadExtra("LoadStageMapIntroID", GameSystem.Instance.persistData.GetGuideStage());

                SceneLoader.Instance.SwitchScene("LoadingScene", null, false);
                sceneMask.gameObject.SetActive(true);
                fadeAnimation.Play(false, OnMaskShow);
            }
            else if(msg.BroadcastContent == "GameRandom")
            {
                GameSystem.Instance.isRandomGame = true;

                GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "TheaterScene");
                GameSystem.Instance.PutSceneLoadExtra("StageLoadType", "Random");

                SceneLoader.Instance.SwitchScene("LoadingScene", null, false);
                sceneMask.gameObject.SetActive(true);
                fadeAnimation.Play(false, OnMaskShow);
            }
            else if(msg.BroadcastContent == "ApplicationQuit")
            {
                // Quitting waits until the mask has faded in.
                sceneMask.gameObject.SetActive(true);
                fadeAnimation.Play(false, OnQuit);
            }
        }
    }
}
