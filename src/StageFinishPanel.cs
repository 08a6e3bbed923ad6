/*
 * Shows a finish button once the stage ends and then hands over to the stage clear window. The
 * panel hides itself in PostLoad. It appears on a "StageOperate"/"StageFinish" broadcast only when
 * it is hidden and not animating. A click hides it again and requests the clear window under the
 * panel's own tag.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Services.Broadcast;
using SeldaDex.Views;

public class StageFinishPanel : BaseView
{
    public const string OBJECT_IDENTIFIER = "StageFinishPanel";
    #region 界面成员
    private Button finishButton;
    #endregion

    protected override void LoadViews()
    {
        base.LoadViews();
        finishButton = FindComponent<Button>("FinishButton");
        finishButton.SetupButtonListener(OnGameFinishClick);
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        BroadcastFilter filter = new BroadcastFilter("StageOperate");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
        HideView(true);
    }

    #region 界面交互
    private void OnGameFinishClick()
    {
        HideView(false);
        WindowUtils.RequestStageClearWindow(identifier.TagName);
    }
    #endregion

    #region 消息
    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        string action = msg.BroadcastAction;
        string content = msg.BroadcastContent;

        if (action == "StageOperate")
        {
            if (content == "StageFinish")
            {
                // Skipping while visible or animating stops repeated finish broadcasts from
                // restarting the show.
                if (!isVisible && !IsAnimating)
                {
                    ShowView(false);
                }
            }
        }
    }
    #endregion
}
