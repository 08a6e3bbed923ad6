/*
 * Game-over dialog: showing it pauses the game and flags game over, then calls GameSystem.GameOver
 * once the show finishes. Restart plays a reward video first. The stage restarts when the
 * RewardVideo broadcast reports the video done, or reports any result other than AdvertiseShow.
 * Exit leaves the game directly, and both paths put Time.timeScale back to 1 first.
 */
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Views;
using SeldaDex.Services.Broadcast;
using SeldaDex.Widgets;
using SeldaDex.Utils;

public class GameOverWindow : ViewWindow
{
    public const string WINDOW_IDENTIFIER = "GameOverWindow";

    private Selectable windowContentSelect;
    private Button restartButton;
    private Button exitButton;

    private bool isAdvertiseShow;

    protected override void LoadViews()
    {
        base.LoadViews();
        windowContentSelect = FindComponent<Selectable>("WindowContent");
        restartButton = FindComponent<Button>("WindowContent/ButtonArea/RestartButton");
        exitButton = FindComponent<Button>("WindowContent/ButtonArea/ExitButton");
        restartButton.SetupButtonListener(OnRestartButtonClick);
        exitButton.SetupButtonListener(OnExitButtonClick);
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        var filter = new BroadcastFilter("RewardVideo");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
    }

    protected override void BeforeWindowShow()
    {
        GameSystem.PauseGame();
        GameSystem.Instance.isGameOver = true;
    }

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();
        if (GameSystem.IsCurrentGamePad())
        {
            // With a gamepad, focus starts on Restart; otherwise the content panel takes the
            // selection.
            restartButton.Select();
        }
        else
        {
            windowContentSelect.Select();
        }
        // The video is loaded here so it can be ready by the time Restart is pressed.
        AnalysisManager.Instance.LoadRewardVideoAdvertise();
    }

    protected override void OnAfterShow()
    {
        base.OnAfterShow();
        GameSystem.GameOver();
    }

    private void OnRestartButtonClick()
    {
        // The flag lets only the first press start a video; later presses do nothing.
        if (!isAdvertiseShow)
        {
            AnalysisManager.Instance.ShowRewardVideoAdvertise();
            isAdvertiseShow = true;
        }
    }

    private void OnStageRestart()
    {
        GameSystem.Instance.dynamicData.PlayerResetState();        
        GameSystem.Instance.isGameExecute = true;
        Time.timeScale = 1.0f;
        GameSystem.ResetStage();
    }

    private void OnExitButtonClick()
    {
        GameSystem.Instance.isGameExecute = true;
        Time.timeScale = 1.0f;
        GameSystem.ExitGame();
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if(msg.BroadcastAction == "RewardVideo")
        {
            // Results arriving while the window is hidden are ignored.
            if(isVisible)
            {
                if (msg.BroadcastContent == "AdvertiseDone")
                {
                    OnStageRestart();
                }
                else if (msg.BroadcastContent != "AdvertiseShow")
                {
                    LogUtils.LogError("Game Over Advertise Error");
                    OnStageRestart();
                }
            }
        }
    }
}
