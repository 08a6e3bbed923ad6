/*
 * Runs the pause menu: the game is paused just before the window is shown and resumed after it
 * hides, and three buttons resume, offer a reward video or ask to exit. Exit and video requests
 * open a confirm window. Its answer comes back as an event that HandleEvent passes to
 * callbackProcessor, which calls OnConfirmWindowCallback. A finished video arrives as a
 * RewardVideo broadcast, which grants magic essence in shrinking amounts and loads the next video.
 * isAdvertise links the two paths so that only one video offer is pending at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Basics;
using SeldaDex.Views;
using SeldaDex.Services;
using SeldaDex.Services.Events;
using SeldaDex.Services.Broadcast;

public class GamePauseWindow : ViewWindow
{
    public const string WINDOW_IDENTIFIER = "GamePauseWindow";

    //内部控件引用
    Selectable windowContentSelect;
    Button resumeButton;
    Button advertiseButton;
    Button exitButton;

    //内部变量
    WindowCallbackProcessor callbackProcessor = null;
    bool isAdvertise = false;

    protected override void LoadMembers()
    {
        base.LoadMembers();
        this.callbackProcessor = new WindowCallbackProcessor();
    }

    protected override void LoadViews()
    {
        base.LoadViews();
        this.windowContentSelect = this.FindComponent<Selectable>("WindowContent");
        this.resumeButton = this.FindComponent<Button>("WindowContent/ButtonArea/ResumeButton");
        this.advertiseButton = this.FindComponent<Button>("WindowContent/ButtonArea/AdvertiseButton");
        this.exitButton = this.FindComponent<Button>("WindowContent/ButtonArea/ExitButton");
        ExtraFunctions.SetupButtonListener(resumeButton, OnResumeButtonClick);
        ExtraFunctions.SetupButtonListener(advertiseButton, OnAdvertiseButtonClick);
        ExtraFunctions.SetupButtonListener(exitButton, OnExitButtonClick);
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        // Confirm results registered under the ConfirmWindow name are routed here. This only works
        // because HandleEvent forwards every event to the processor.
        this.callbackProcessor.RegisterWindowCallback("ConfirmWindow", OnConfirmWindowCallback);
        // Only RewardVideo broadcasts reach ReceiveBroadcast.
        BroadcastFilter receiveFilter = new BroadcastFilter("RewardVideo");
        RegisterBroadcastReceiver(receiveFilter, ReceiveBroadcast);
    }

    protected override void HandleEvent(EventMessage e)
    {
        base.HandleEvent(e);
        this.callbackProcessor.ProcessEvent(e);
    }

    protected override void BeforeWindowShow()
    {
        // Pairs with ResumeGame in OnAfterHide, so the game stays paused for exactly the time the
        // window is up.
        GameSystem.PauseGame();
    }

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();
        // A reward video is loaded each time the window opens, so the advertise button has one
        // ready.
        AnalysisManager.Instance.LoadRewardVideoAdvertise();
        // On a gamepad the resume button gets focus so it can be navigated to. Otherwise the
        // content container takes selection instead of a button.
        if (GameSystem.IsCurrentGamePad())
        {
            this.resumeButton.Select();
        }
        else
        {
            this.windowContentSelect.Select();
        }
    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();
        GameSystem.ResumeGame();
    }

    //回调处理
    private void OnConfirmWindowCallback(EventMessage e)
    {
        // This runs for every confirm result, including the video offer, and gives gamepad focus
        // back to the exit button.
        if (GameSystem.IsCurrentGamePad())
        {
            this.exitButton.Select();
        }
        if (e.GetExtra<bool>("ConfirmResult") && e.GetExtra<string>("ConfirmContent") == "ConfirmGameExit")
        {
           // The window is still open here and OnAfterHide's ResumeGame has not run. Execution
           // state and full time scale are therefore set by hand before ExitGame.
           GameSystem.Instance.isGameExecute = true;
            Time.timeScale = 1.0f;
            GameSystem.ExitGame();
        }
        // A declined video offer sends no RewardVideo broadcast, so the advertise button is freed
        // here.
        if (!e.GetExtra<bool>("ConfirmResult") && e.GetExtra<string>("ConfirmContent") == "ConfirmRewardVideo")
        {
            this.isAdvertise = false;
        }
    }

    //交互逻辑
    private void OnResumeButtonClick()
    {
        // Selection moves off the resume button before the window is dismissed.
        this.windowContentSelect.Select();
        this.DismissWindow();
    }

    private void OnAdvertiseButtonClick()
    {
        // isAdvertise blocks a second confirm request until a RewardVideo broadcast or a declined
        // confirm clears it.
        if (!this.isAdvertise)
        {
            this.isAdvertise = true;
            // The last argument is the content key that OnConfirmWindowCallback later compares
            // with ConfirmRewardVideo.
            WindowUtils.RequestConfirmWindow(identifier.TagName, "是否观看视频获得额外魔素？", "ConfirmRewardVideo");
        }
    }

    private void OnExitButtonClick()
    {
        // Unlike the advertise button, there is no guard here, so each click requests another
        // confirm window.
        WindowUtils.RequestConfirmWindow(identifier.TagName, "确认退出游戏？", "ConfirmGameExit");
    }

    //广播消息
    void ReceiveBroadcast(BroadcastInformation msg)
    {
        if(msg.BroadcastAction == "RewardVideo")
        {
            // The reward is granted only when the window is visible and the content is
            // AdvertiseDone. Any other RewardVideo broadcast just clears isAdvertise at the end.
            if(this.isVisible && msg.BroadcastContent == "AdvertiseDone")
            {
                int getValue = 0;
                // The reward shrinks with pauseAdvertiseCount: at count 0 it is 5, at count 1 it
                // is 3, and from count 2 on it is 1. The count is raised after the grant, so the
                // first three videos give 5, 3 and 1.
                if(GameSystem.Instance.pauseAdvertiseCount == 0)
                {
                    getValue = 5;
                }
                else if(GameSystem.Instance.pauseAdvertiseCount == 1)
                {
                    getValue = 3;
                }
                else
                {
                    getValue = 1;
                }
                GameSystem.Instance.dynamicData.ChangePlayerMagicEssence(getValue);
                GameSystem.Instance.pauseAdvertiseCount = GameSystem.Instance.pauseAdvertiseCount + 1;
                WindowUtils.RequestNoticeWindow(identifier.TagName, string.Format("观看视频获得{0}个魔素", getValue));
                // The next video is loaded right away so another offer can be served.
                AnalysisManager.Instance.LoadRewardVideoAdvertise();
            }
            this.isAdvertise = false;
        }
    }
}
