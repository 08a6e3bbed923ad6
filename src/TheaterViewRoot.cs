/*
 * Drives the intro story view. On load it fades the mask from opaque to clear and starts the
 * music, then broadcasts activation of node 0 of the "Intro" plot. Node broadcasts look up the
 * node in the persisted intro story and announce a conversation for it. Skip requests walk forward
 * to a node that can be shown. Game enter and exit requests store scene extras, queue the loading
 * scene and fade the mask back in, and that fade's callback activates the queued scene.
 */
using SeldaDex.AudioManagement;
using SeldaDex.Basics;
using SeldaDex.Components;
using SeldaDex.DialogueSystem;
using SeldaDex.SceneManagement;
using SeldaDex.Services.Broadcast;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 剧场视图根.
/// </summary>
public class TheaterViewRoot : BaseView
{
    /// <summary>
    /// 场景遮罩.
    /// </summary>
    public Image sceneMask;

    /// <summary>
    /// 持久数据服务.
    /// </summary>
    private PersistDataService persistData;

    /// <summary>
    /// 图片透明过度动画.
    /// </summary>
    private ImageFadeAnimation fadeAnimation;

    /// <summary>
    /// BGM播放器.
    /// </summary>
    private AudioController bgmPlayer;

    /// <summary>
    /// 当前剧情节点.
    /// </summary>
    private ScenarioNode currentNode;

    /// <summary>
    /// The fade is configured for 1 second from alpha 1 to 0. Forward play reveals the view, and
    /// reverse play covers it again.
    /// </summary>
    protected override void LoadMembers()
    {
        base.LoadMembers();
        fadeAnimation = new ImageFadeAnimation(sceneMask);
        fadeAnimation.SetupAlpha(1, 0);
        fadeAnimation.SetupDuration(1);
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        persistData = GameSystem.Instance.persistData;

        sceneMask.gameObject.SetActive(true);

        BroadcastFilter theaterFilter = new BroadcastFilter(
            "GameSystemOperate",
            "StageMapOperate",
            "NodeOperate"
        );

        RegisterBroadcastReceiver(theaterFilter, ReceiveBroadcast);
        // OnMaskHide deactivates the mask once it is fully transparent, so it stops covering the
        // view.
        fadeAnimation.Play(true, OnMaskHide);

        //播放BGM.
        bgmPlayer = AudioManager.Instance.Play("GameBGM", "TheaterMusic", Vector3.zero);
    }

    protected override void OnLazyLoad()
    {
        base.OnLazyLoad();
        // Starts the story at node 0 of the "Intro" plot. The resulting NodeActivate broadcast
        // comes back through ReceiveBroadcast.
        broadcastService.BroadcastInformation(DialogueSystem.GetNodeActivateBroadcast("Intro", 0));
    }

    /// <summary>
    /// 隐藏遮罩.
    /// </summary>
    private void OnMaskHide()
    {
        sceneMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示遮罩.
    /// </summary>
    private void OnMaskShow()
    {
        //切换场景.
        SceneLoader.Instance.ActivateScene();
    }

    /// <summary>
    /// 退出游戏.
    /// </summary>
    private void OnExitGame()
    {
        //切换场景.
        SceneLoader.Instance.ActivateScene();
    }

    /// <summary>
    /// 激活当前剧情节点.
    /// </summary>
    private void OnActivateNode()
    {
        // Listeners identify the conversation only by the plot and node extras added below, so
        // currentNode must be set before this runs.
        BroadcastInformation info = BroadcastInformation.CreateInformation(
             "ConversationOperate",
             "ConversationStart"
        );

        info.PutStringExtra("PlotIdentifier", currentNode.nodePlot);
        info.PutIntegerExtra("NodeIdentifier", currentNode.nodeIdentifier);

        broadcastService.BroadcastInformation(info);
    }

    /// <summary>
    /// 跳过当前剧情节点.
    /// </summary>
    private void OnSkipCurrentNode()
    {
        //当前节点激活, 跳至下一节点.
        while (currentNode != null)
        {
            // A SAY node stops the walk and is activated. A node with connections moves to the
            // target that PickFirst returns, within the same plot. A node with no connections is
            // activated as the end. For example, non-SAY node 3 links to 4, and 4 links to SAY
            // node 5, so a skip from 3 starts a conversation at 5. If currentNode is null, nothing
            // happens.
            if (currentNode.nodeType == ScenarioType.SAY)
            {
                ExecuteNext(OnActivateNode);
                return;
            }

            if (currentNode.nodeConnection.Count > 0)
            {
                string plot = currentNode.nodePlot;
                var target = ExtraFunctions.PickFirst(currentNode.nodeConnection);
                currentNode = persistData.introStory.scenarioLines[plot].plotNodes[target];
            }
            else
            {
                ExecuteNext(OnActivateNode);
                return;
            }
        }
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if (msg.BroadcastAction == "GameSystemOperate")
        {
            if (msg.BroadcastContent == "GameEnter")
            {
                // A load type of "Normal" rebuilds the random stage list and records the current
                // stage. "Random" only sets the forward scene. Any other value sets neither.
                string loadType = GameSystem.Instance.GetSceneLoadExtra("StageLoadType");

                if (loadType == "Normal")
                {
                    //初始化剩余关卡列表.
                    GameSystem.Instance.persistData.InitRandomStageList();
                    GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "StageScene");
                    GameSystem.Instance.PutSceneLoadExtra("LoadStageMapIntroID", GameSystem.Instance.persistData.GetCurrentStage());
                }
                else if(loadType == "Random")
                {
                    GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "StageScene");

                }
                // The value read above is written back unchanged for every load type, including
                // values that match neither branch.
                GameSystem.Instance.PutSceneLoadExtra("StageLoadType", loadType);

                //重置暂停广告展示计数.
                GameSystem.Instance.pauseAdvertiseCount = 0;

                //进入黑屏场景.
                SceneLoader.Instance.SwitchScene("LoadingScene", null, false);
                sceneMask.gameObject.SetActive(true);
                // The mask is reactivated before fading to opaque, and OnMaskShow then activates
                // the loading scene queued just above.
                fadeAnimation.Play(false, OnMaskShow);
            }
            else if (msg.BroadcastContent == "GameExit")
            {
                //进入黑屏场景.
                SceneLoader.Instance.SwitchScene("LoadingScene", null, false);
                GameSystem.Instance.PutSceneLoadExtra("ForwardScene", "MenuScene");
                sceneMask.gameObject.SetActive(true);
                fadeAnimation.Play(false, OnExitGame);
            }
            else if (msg.BroadcastContent == "GameInit")
            {
                //播放游戏初始化开始剧情.
                WindowUtils.RequestPlayerInitWindow(identifier.TagName);

            }
        }
        else if (msg.BroadcastAction == "NodeOperate")
        {
            string plot = msg.GetStringExtra("PlotIdentifier");
            int node = msg.GetIntegerExtra("NodeIdentifier");

            if (msg.BroadcastContent == "NodeActivate")
            {
                // The node is stored here rather than passed along, because OnActivateNode is
                // deferred through ExecuteNext and reads currentNode when it runs.
                currentNode = persistData.introStory.scenarioLines[plot].plotNodes[node];
                ExecuteNext(OnActivateNode);
            }
            else if (msg.BroadcastContent == "NodeComplete")
            {
                // A negative node identifier in NodeComplete means no node follows, so the chain
                // stops there.
                if (node >= 0)
                {
                    broadcastService.BroadcastInformation(DialogueSystem.GetNodeActivateBroadcast(plot, node));
                }
            }
            else if (msg.BroadcastContent == "NodeSkip")
            {
                OnSkipCurrentNode();
            }
        }
    }

    protected override void Release()
    {
        //停止BGM.
        bgmPlayer.Stop();

        base.Release();
    }
}
