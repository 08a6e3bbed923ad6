/*
 * Drives the stage scene's full-screen mask and its scene transitions. On lazy load it broadcasts
 * StageMapLoaded to start the map build. On StageMapShow it fades the mask away, clears the
 * scene-load extras and then shows a notice for the stage goal. Restart, reset, next and exit
 * broadcasts select the loading scene with its extras and cover the screen with the mask,
 * activating the scene once the fade ends. Pause and resume tint a second mask.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Components;
using SeldaDex.Services.Broadcast;
using SeldaDex.Services;
using SeldaDex.SceneManagement;

public class StageViewRoot : BaseObject
{
    public Image sceneMask;
    public Image windowMask;
    public CanvasGroup operateGroup;

    private ImageFadeAnimation fadeAnimation;

    private Color pauseColor;

    protected override void OnAwake()
    {
        this.pauseColor = ExtraFunctions.CompileColor("#C4000000");

        // A single fade between alpha 1 and 0 over one second, shared by the reveal on
        // StageMapShow and every exit transition.
        this.fadeAnimation = new ImageFadeAnimation(this.sceneMask);
        this.fadeAnimation.SetupAlpha(1.0f,0.0f);
        this.fadeAnimation.SetupDuration(1.0f);
    }

    protected override void OnStart()
    {
        // The mask starts visible, so the scene stays covered until StageMapShow.
        this.sceneMask.gameObject.SetActive(true);

        BroadcastFilter filter = new BroadcastFilter(new string[]{
            "GameSystemOperate",
            "StageMapOperate",
            "StageEventOperate"
        });
        this.RegisterBroadcastReceiver(filter,this.ReceiveBroadcast);
    }

    protected override void OnLazyLoad()
    {
        base.OnLazyLoad();

        // This broadcast starts map generation in StageController.
        this.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("StageMapOperate","StageMapLoaded"));
        if(this.operateGroup != null){
            // uiTrasparent is scaled by 0.25; for example, a setting of 2 gives alpha 0.5.
            this.operateGroup.alpha = GameSystem.Instance.gameConfigs.uiTrasparent * 0.25f;
        }
    }

    private void OnMaskHide()
    {
        this.sceneMask.gameObject.SetActive(false);
        this.ShowNoticeForStageTarget();
    }

    /// <summary>
    /// Guide stages get no notice. A Boss stage type takes precedence over the target; otherwise
    /// Clear and Escape targets each get their own two-second notice.
    /// </summary>
    private void ShowNoticeForStageTarget()
    {
        if(GameSystem.Instance.mapService.mapData.stageType != "Guide"){
            if(GameSystem.Instance.mapService.mapData.stageType == "Boss"){
                GameSystem.ShowGameNotice("强敌来袭，请小心应对",2.0f);
            }else if(GameSystem.Instance.mapService.mapData.stageTarget == "Clear"){
                GameSystem.ShowGameNotice("请消灭所有怪物后从出口离开",2.0f);
            }else if(GameSystem.Instance.mapService.mapData.stageTarget == "Escape"){
                GameSystem.ShowGameNotice("请寻找出口并逃离",2.0f);
            }
        }
    }

    /// <summary>
    /// All four fade callbacks activate the scene that was switched to before the fade began.
    /// </summary>
    private void OnRestartGame()
    {
        SceneLoader.Instance.ActivateScene();
    }

    private void OnResetStage()
    {
        SceneLoader.Instance.ActivateScene();
    }

    private void OnNextStage()
    {
        SceneLoader.Instance.ActivateScene();
    }

    private void OnExitGame()
    {
        SceneLoader.Instance.ActivateScene();
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if(msg.BroadcastAction == "GameSystemOperate"){
            if(msg.BroadcastContent == "GamePause"){
                this.windowMask.color = this.pauseColor;
            }else if(msg.BroadcastContent == "GameResume"){
                this.windowMask.color = Color.clear;
            }else if(msg.BroadcastContent == "GameRestart"){
                
                // The loading scene is selected first along with its extras, and it is activated
                // only when the covering fade ends. The random flag picks the load type.
                SceneLoader.Instance.SwitchScene("LoadingScene");
                GameSystem.Instance.PutSceneLoadExtra("ForwardScene","TheaterScene");
                if(GameSystem.Instance.isRandomGame){
                    GameSystem.Instance.PutSceneLoadExtra("StageLoadType","Random");
                }else{
                    GameSystem.Instance.PutSceneLoadExtra("StageLoadType","Normal");
                }
                this.sceneMask.gameObject.SetActive(true);
                this.fadeAnimation.Play(false,this.OnRestartGame);
            }else if(msg.BroadcastContent == "StageReset"){
                
                SceneLoader.Instance.SwitchScene("LoadingScene");
                GameSystem.Instance.PutSceneLoadExtra("ForwardScene","StageScene");
                GameSystem.Instance.PutSceneLoadExtra("StageLoadType","Reset");
                this.sceneMask.gameObject.SetActive(true);
                this.fadeAnimation.Play(false,this.OnResetStage);
                
            }else if(msg.BroadcastContent == "GameExit"){

                SceneLoader.Instance.SwitchScene("LoadingScene");
                GameSystem.Instance.PutSceneLoadExtra("ForwardScene","MenuScene");
                this.sceneMask.gameObject.SetActive(true);
                this.fadeAnimation.Play(false,this.OnExitGame);
                
            }else if(msg.BroadcastContent == "GameNext"){
                
                SceneLoader.Instance.SwitchScene("LoadingScene");
                GameSystem.Instance.PutSceneLoadExtra("ForwardScene","StageScene");
                if(GameSystem.Instance.isRandomGame){
                    GameSystem.Instance.PutSceneLoadExtra("StageLoadType","Random");
                }else{
                    GameSystem.Instance.PutSceneLoadExtra("StageLoadType","Normal");
                    // In normal mode, persistent data advances to the next stage and its result is
                    // passed as LoadStageMapIntroID. Dynamic data marks the stage complete in both
                    // modes.
                    GameSystem.Instance.PutSceneLoadExtra("LoadStageMapIntroID",GameSystem.Instance.persistData.MoveToNextStage());
                }
                GameSystem.Instance.dynamicData.CompleteStage();
                this.sceneMask.gameObject.SetActive(true);
                this.fadeAnimation.Play(false,this.OnNextStage);
                
            }
        }else if(msg.BroadcastAction == "StageMapOperate"){
            if(msg.BroadcastContent == "StageMapShow"){
                this.fadeAnimation.Play(true,this.OnMaskHide);
                
                // The load extras are cleared once the map is shown, so the next transition starts
                // from an empty set.
                GameSystem.Instance.ClearSceneLoadExtra();
            }
        }
    }
}
